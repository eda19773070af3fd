/*
 * Text helpers for Turkish input: MyChar trims a string, maps Latin-1 look-alikes and the i/ı pair
 * to their Turkish forms and then upper-cases it, while DDAktar appends every item of one
 * DropDownList to another.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web;
using System.Data.SqlClient;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace QUABETO.Utils
{
    public class MyStringUnit
    {
        public string MyChar(string DegStr)
        {
            //$ ASCII kodlularini cevirir
            string MyChar = "";

            int X;
            string character;
            int MyLen;

            // The length is taken before trimming, so the loop may run past the trimmed end; Mid
            // returns an empty string there, which matches no case.
            MyLen = Strings.Len(DegStr);
            DegStr = Strings.Trim(DegStr); //$ bosluklari siler

            MyChar = DegStr;
            for (X = 1; X <= MyLen; X++)
            {
                character = Strings.Mid(DegStr, X, 1);
                if (character == "ð")
                {
                    StringType.MidStmtStr(ref MyChar, X, 1, "ğ");
                }
                else if (character == "Ð")
                {
                    StringType.MidStmtStr(ref MyChar, X, 1, "Ğ");
                }
                else if (character == "þ")
                {
                    StringType.MidStmtStr(ref MyChar, X, 1, "ş");
                }
                else if (character == "Þ")
                {
                    StringType.MidStmtStr(ref MyChar, X, 1, "Ş");
                }
                else if (character == "ı")
                {
                    StringType.MidStmtStr(ref MyChar, X, 1, "I");
                }
                else if (character == "i")
                {
                    StringType.MidStmtStr(ref MyChar, X, 1, "İ");
                }
            }
            MyChar = Strings.UCase(MyChar);
            return MyChar;

        }
        public void DDAktar(DropDownList Src, DropDownList Dest)
        {
            //$Bir DropDownList'den Digerine Aktarir
            int sayac;
            // Items already in Dest are kept. Each source item is added by its text, then its
            // value is copied onto the new last item, because Add(string) sets the value to the
            // text.
            for (sayac = 0; sayac <= (Src.Items.Count - 1); sayac++)
            {
                Dest.Items.Add(Src.Items[sayac].Text);
                Dest.Items[Dest.Items.Count - 1].Value = Src.Items[sayac].Value;
            }
        }
    }
}
