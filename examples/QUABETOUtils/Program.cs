// MyDbUnit against a SQL Server (here the stand-in stubs/TdsServer), then MyChar and
// generatePassword of the given input.
// Usage: QUABETOUtils.Example.exe CONNECTION_STRING TEXT DIGITS_ONLY(true|false)
using System;
using System.Text;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using QUABETO.Utils;

class Program
{
    static void Main(string[] args)
    {
        Console.OutputEncoding = new UTF8Encoding(false);
        string conn = args[0];
        MyDbUnit db = new MyDbUnit();
        HtmlGenericControl message = new HtmlGenericControl("span");

        db.ExecNonQuerySql(conn, "DROP TABLE IF EXISTS sehir; CREATE TABLE sehir (kod INTEGER PRIMARY KEY, ad NVARCHAR(50))");
        // KayitGir takes only SQL text, so these constants stand in the statements.
        foreach (string sql in new[] {
            "INSERT INTO sehir (kod, ad) VALUES (34, 'İstanbul')",
            "INSERT INTO sehir (kod, ad) VALUES (6, 'Ankara')",
            "INSERT INTO sehir (kod, ad) VALUES (34, 'İstanbul')" })
        {
            db.KayitGir(conn, sql, message);
            Console.WriteLine(sql + " -> " + message.InnerHtml);
        }

        DropDownList list = new DropDownList();
        db.BindComboListe(conn, "SELECT kod, ad FROM sehir ORDER BY kod", list, "ad", "kod");
        foreach (ListItem item in list.Items)
        {
            Console.WriteLine("item: " + item.Value + " " + item.Text);
        }

        Console.WriteLine("MyChar: " + new MyStringUnit().MyChar(args[1]));
        Console.WriteLine("generatePassword: " + new MyCommonUnit().generatePassword(bool.Parse(args[2])));
    }
}
