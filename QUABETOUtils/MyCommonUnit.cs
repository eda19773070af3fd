/*
 * Shared helpers for ASP.NET pages: a session check that lowers an application-wide user counter
 * and redirects, a writer for a styled label, two clearers for a container's direct text boxes and
 * drop-down lists, and two 18-character random string generators. The generators take every
 * character from CryptoRnd, which turns four cryptographic random bytes into a float in [0, 1).
 * The class keeps no state of its own; SessionKontrol reads and writes the shared Application
 * store under its lock.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Security.Cryptography;

namespace QUABETO.Utils
{
    public class MyCommonUnit
    {
        public void SessionKontrol(string FrmName)
        {


            // A new session here means the user's earlier session has ended, so the counter in
            // Application state is reduced by one and the user is sent to FrmName.
            if (HttpContext.Current.Session.IsNewSession)
            {
                // Lock serialises the read, subtract and write of the shared counter across
                // requests; without it two concurrent decrements could lose one.
                HttpContext.Current.Application.Lock();
                // A missing counter converts to 0 and becomes -1; checked makes an underflow at
                // int.MinValue throw instead of wrapping.
                HttpContext.Current.Application["ActiveUsers"] = checked(Conversions.ToInteger(HttpContext.Current.Application["ActiveUsers"]) - 1);
                HttpContext.Current.Application.UnLock();
                // Redirect ends the current response, so page code after this call does not run.
                HttpContext.Current.Response.Redirect(FrmName);
            }
        }

        /// <summary>
        /// Writes roughly &lt;font color="navy"
        /// size="150pt"&gt;&lt;label&gt;Text&lt;/label&gt;&lt;br&gt;&lt;/font&gt;&lt;a&gt;&lt;/a&gt;.
        /// Attributes added before RenderBeginTag attach only to that next tag, and Text is written
        /// as given, without HTML encoding.
        /// </summary>
        public void ExcelBosluk(System.Web.UI.HtmlTextWriter hw, string Text)
        {
            hw.AddAttribute("color", "navy");
            hw.AddAttribute("size", "150pt");
            hw.RenderBeginTag(System.Web.UI.HtmlTextWriterTag.Font);
            hw.RenderBeginTag(System.Web.UI.HtmlTextWriterTag.Label);
            hw.WriteLineNoTabs(Text);
            hw.RenderEndTag();
            // The break is written raw after the label closes and before the font closes, so it
            // stays inside the font element.
            hw.Write("<br>");
            hw.RenderEndTag();
            hw.RenderBeginTag(System.Web.UI.HtmlTextWriterTag.A);
            hw.RenderEndTag();
        }
        public void ClearTextBox(System.Web.UI.Control FrmName)
        {
            // Only direct children are visited; text boxes inside nested containers are left as
            // they are.
            foreach (System.Web.UI.Control oControl in FrmName.Controls)
            {
                // The test is on the exact runtime type name, so controls derived from TextBox do
                // not match.
                if (oControl.GetType().ToString().Equals("System.Web.UI.WebControls.TextBox"))
                {
                    ((TextBox)oControl).Text = "";
                }
            }
        }
        public void ClearDdlBox(System.Web.UI.Control FrmName)
        {
            foreach (System.Web.UI.Control oControl in FrmName.Controls)
            {
                // Uses the same exact-type test as ClearTextBox, so derived list types are skipped
                // and the first item is selected only in plain DropDownLists.
                if (oControl.GetType().ToString().Equals("System.Web.UI.WebControls.DropDownList"))
                {
                    ((DropDownList)oControl).SelectedIndex = 0;
                }
            }
        }
        /// <summary>
        /// Returns a uniformly distributed float in [0, 1) drawn from a cryptographic generator.
        /// </summary>
        private static float CryptoRnd()
        {
            byte[] buffer = new byte[4];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(buffer);
            }
            // The top 24 bits are kept because a float has a 24-bit significand, so dividing by
            // 2^24 is exact: the largest input, 0xFFFFFFFF >> 8 = 16777215, gives
            // 16777215/16777216 ≈ 0.99999994, never 1.
            return (BitConverter.ToUInt32(buffer, 0) >> 8) / 16777216f;
        }
        /// <summary>
        /// Builds an 18-character string: all digits when DegNum converts to true, otherwise a mix
        /// of upper- and lower-case ASCII letters. The object-typed locals go through VB late-bound
        /// operators, so the counter, bounds and RndNo stay boxed numbers throughout.
        /// </summary>
        public object generatePassword(object DegNum)
        {
            object counter;
            object firstDigit = 48;
            object lastDigit = 57;
            object firstUpper = 65;
            object length;
            object answer;
            object RndNo;
            object lastUpper = 90;
            object firstLower = 97;
            object lastLower = 122;
            length = 18;
            answer = "";
            // Runs while counter differs from length, so counter takes 0 to 17 and exactly 18
            // characters are appended.
            for (counter = 0; Operators.ConditionalCompareObjectNotEqual(counter, length, false); counter = Operators.AddObject(counter, 1))
            {
                if (Conversions.ToBoolean(DegNum))
                {
                    // Int((57 - 48 + 1) * r + 48) floors to 48..57, the codes of '0' to '9'; r =
                    // 0.35 gives Int(51.5) = 51, which is '3'.
                    RndNo = Conversion.Int(Operators.AddObject(Operators.MultiplyObject(Operators.AddObject(Operators.SubtractObject(lastDigit, firstDigit), 1), CryptoRnd()), firstDigit));
                }
                else
                {
                    // Int(9r + 2) lies in 2..10 and exceeds 4 once 9r + 2 reaches 5, that is r ≥
                    // 1/3, so about two thirds of the letters are upper case and one third lower
                    // case.
                    if (Conversion.Int(9.0f * CryptoRnd() + 2.0f) > 4.0f)
                    {
                        // Int(26r + 65) spans 65..90, 'A' to 'Z'; the lower-case branch below maps
                        // the same way onto 97..122.
                        RndNo = Conversion.Int(Operators.AddObject(Operators.MultiplyObject(Operators.AddObject(Operators.SubtractObject(lastUpper, firstUpper), 1), CryptoRnd()), firstUpper));
                    }
                    else
                    {
                        RndNo = Conversion.Int(Operators.AddObject(Operators.MultiplyObject(Operators.AddObject(Operators.SubtractObject(lastLower, firstLower), 1), CryptoRnd()), firstLower));
                    }
                }
                // AddObject on a string and a char concatenates, so each pass appends the
                // character for RndNo's code.
                answer = Operators.AddObject(answer, Strings.Chr(Conversions.ToInteger(RndNo)));
            }
            return answer;
        }
        /// <summary>
        /// Produces strings under the same rules as generatePassword: 18 characters, the same digit
        /// and letter ranges and the same upper/lower split.
        /// </summary>
        public object generatePasswordforDuWebDers(object DegNum)
        {
            object counter;
            object firstDigit = 48;
            object lastDigit = 57;
            object firstUpper = 65;
            object length;
            object answer;
            object RndNo;
            object lastUpper = 90;
            object firstLower = 97;
            object lastLower = 122;
            length = 18;
            //$ 18 Karakter uzunlugunda Sifre yaratir
            answer = "";
            for (counter = 0; Operators.ConditionalCompareObjectNotEqual(counter, length, false); counter = Operators.AddObject(counter, 1))
            {
                if (Conversions.ToBoolean(DegNum))
                {
                    RndNo = Conversion.Int(Operators.AddObject(Operators.MultiplyObject(Operators.AddObject(Operators.SubtractObject(lastDigit, firstDigit), 1), CryptoRnd()), firstDigit));
                }
                else
                {
                    if (Conversion.Int(9.0f * CryptoRnd() + 2.0f) > 4.0f)
                    {
                        RndNo = Conversion.Int(Operators.AddObject(Operators.MultiplyObject(Operators.AddObject(Operators.SubtractObject(lastUpper, firstUpper), 1), CryptoRnd()), firstUpper));
                    }
                    else
                    {
                        RndNo = Conversion.Int(Operators.AddObject(Operators.MultiplyObject(Operators.AddObject(Operators.SubtractObject(lastLower, firstLower), 1), CryptoRnd()), firstLower));
                    }
                }
                answer = Operators.AddObject(answer, Strings.Chr(Conversions.ToInteger(RndNo)));
            }
            return answer;
        }
    }
}
