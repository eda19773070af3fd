/*
 * Exercises the QUABETO.Utils helpers against a live SQL server reached through
 * StandIns.SqlConnection, and against ASP.NET controls built in memory. Database tests create
 * their own tables on that shared server. They check both returned values and the messages written
 * into an HtmlGenericControl. The session test copies the test assemblies into a temporary site
 * folder and runs SessionProbe inside a hosted ASP.NET domain, where a real request context
 * exists. The other tests check HTML output, control clearing, passwords, character mapping, list
 * copying and file lookup without a database.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using QUABETO.Utils;
using Xunit;

namespace Backend.Tests
{
    // Runs inside an ASP.NET application domain, where Response.Redirect works.
    public class SessionProbe : MarshalByRefObject
    {
        /// <summary>
        /// Builds a request for default.aspx that writes into a throwaway StringWriter, attaches a
        /// new in-process cookie session and sets ActiveUsers to 3 before calling SessionKontrol.
        /// Status code, redirect target and counter come back as one string, which crosses the
        /// app-domain boundary by value; the test expects "302 /Login.aspx 2", so the counter drops
        /// by one.
        /// </summary>
        public string NewSession()
        {
            HttpContext context = new HttpContext(new SimpleWorkerRequest("default.aspx", "", new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // SessionKontrol receives only the target page, so the context reaches it through
            // HttpContext.Current, which has to be set before the call.
            HttpContext.Current = context;
            context.Application["ActiveUsers"] = 3;
            new MyCommonUnit().SessionKontrol("Login.aspx");
            return context.Response.StatusCode + " " + context.Response.RedirectLocation + " " + context.Application["ActiveUsers"];
        }
    }

    public class QUABETOUtilsTests
    {
        /// <summary>
        /// The first read of this property starts the database server, so the first test
        /// constructed pays the startup wait.
        /// </summary>
        readonly string conn = StandIns.SqlConnection;
        readonly MyDbUnit db = new MyDbUnit();

        [Fact]
        public void QueriesStatementsAndBindingRunOnTheServer()
        {
            // All tests in a run share one database file, so each test uses its own table names;
            // creating an existing name again would fail.
            db.ExecNonQuerySql(conn, "CREATE TABLE renk (kod INTEGER PRIMARY KEY, ad NVARCHAR(20), oran FLOAT)");
            db.ExecSql(conn, "INSERT INTO renk VALUES (1, 'Mavi', 0.5), (2, 'Kırmızı', NULL)");
            // The expected count is written as 2L because Assert.Equal compares the boxed scalar
            // by type as well as value.
            Assert.Equal(2L, db.ReturnScalarRecordSet(conn, "SELECT COUNT(*) FROM renk"));
            Assert.True(db.CheckScalarRecordSet(conn, "SELECT COUNT(*) FROM renk WHERE ad = 'Mavi'"));
            Assert.False(db.CheckScalarRecordSet(conn, "SELECT COUNT(*) FROM renk WHERE ad = 'Sarı'"));

            DataSet ds = new DataSet();
            db.FillDataAdapter(conn, ds, "renk", "SELECT kod, ad, oran FROM renk ORDER BY kod");
            // The NULL ratio in row two must arrive as DBNull.Value, not as a C# null.
            Assert.Equal(0.5, ds.Tables["renk"].Rows[0]["oran"]);
            Assert.Equal("Kırmızı", ds.Tables["renk"].Rows[1]["ad"]);
            Assert.Equal(DBNull.Value, ds.Tables["renk"].Rows[1]["oran"]);

            DropDownList list = new DropDownList();
            // With the last argument true the list gets an empty first item, so the two rows land
            // at indexes 1 and 2, and item 2 carries kod 2 as its value.
            db.BindComboListe(conn, "SELECT kod, ad FROM renk ORDER BY kod", list, "ad", "kod", true);
            Assert.Equal(new[] { "", "Mavi", "Kırmızı" }, new[] { list.Items[0].Text, list.Items[1].Text, list.Items[2].Text });
            Assert.Equal("2", list.Items[2].Value);

            // A query on a missing table escapes ExecNonQuerySql as a SqlException instead of
            // being reported.
            Assert.Throws<SqlException>(() => db.ExecNonQuerySql(conn, "SELECT * FROM yok"));
        }

        [Fact]
        public void RecordChangesReportTheirMessages()
        {
            // Each record call below writes its outcome into this span's InnerHtml, so each
            // assertion reads the message of the call just before it.
            HtmlGenericControl message = new HtmlGenericControl("span");
            db.ExecNonQuerySql(conn, "CREATE TABLE il (kod INTEGER PRIMARY KEY, ad NVARCHAR(20)); CREATE TABLE ilce (ad NVARCHAR(20), il INTEGER REFERENCES il(kod))");
            db.KayitGir(conn, "INSERT INTO il VALUES (6, 'Ankara')", message);
            Assert.Equal("Yeni Kayıt Eklendi", message.InnerHtml);
            // Reusing primary key 6 makes this insert fail, and KayitGir reports it as a red
            // duplicate message instead of throwing.
            db.KayitGir(conn, "INSERT INTO il VALUES (6, 'Ankara')", message);
            Assert.Equal("Hata: Kayıt Daha Önce Girilmiş !", message.InnerHtml);
            Assert.Equal("red", message.Style["color"]);
            // With false as the fourth argument, the same duplicate insert throws instead of
            // writing a message.
            Assert.Throws<SqlException>(() => db.KayitGir(conn, "INSERT INTO il VALUES (6, 'Ankara')", message, false));
            // Province 99 does not exist, so the foreign key rejects the row and a more general
            // failure message appears.
            db.KayitGir(conn, "INSERT INTO ilce VALUES ('Çankaya', 99)", message);
            Assert.Equal("Hata: Kayıt Oluşturulamadı, Tüm Alanları Kontrol Ediniz !", message.InnerHtml);

            db.KayitGir1(conn, new SqlCommand("INSERT INTO ilce VALUES ('Çankaya', 6)", new SqlConnection(conn)), message);
            Assert.Equal("Kayıt Güncellendi", message.InnerHtml);
            DataGrid grid = new DataGrid { EditItemIndex = 0 };
            // Changing key 6 would orphan the district row that now references it, so the update
            // fails with the update-failure message.
            db.KayitUpd(conn, new SqlCommand("UPDATE il SET kod = 7", new SqlConnection(conn)), message, grid);
            Assert.Equal("Hata: Kayıt Güncellenemedi, Tüm Alanları Kontrol Ediniz !", message.InnerHtml);
            // A successful update resets the grid's EditItemIndex from 0 to -1.
            db.KayitUpd(conn, new SqlCommand("UPDATE il SET ad = 'ANKARA'", new SqlConnection(conn)), message, grid);
            Assert.Equal(-1, grid.EditItemIndex);

            // A province that still has districts cannot be deleted; once the districts are gone,
            // the delete reports success.
            db.KayitSil(conn, "DELETE FROM il WHERE kod = 6", message);
            Assert.Equal("Hata: Kayıda Bağlı Detay Bilgiler Mevcut, Kayıt Silinemez !", message.InnerHtml);
            db.KayitSil(conn, "DELETE FROM ilce", message);
            Assert.Equal("Kayıt Silindi", message.InnerHtml);
        }

        [Fact]
        public void SessionKontrolRedirectsANewSession()
        {
            // The GUID-named folder keeps runs apart, and its bin folder receives every DLL from
            // the test output so the hosted domain can load SessionProbe and QUABETO.Utils.
            string site = Path.Combine(Path.GetTempPath(), "backend-site-" + Guid.NewGuid());
            Directory.CreateDirectory(Path.Combine(site, "bin"));
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                File.Copy(file, Path.Combine(site, "bin", Path.GetFileName(file)));
            }
            // CreateApplicationHost starts a separate ASP.NET app domain rooted at the site folder
            // and returns a proxy, which is why SessionProbe derives from MarshalByRefObject.
            SessionProbe probe = (SessionProbe)ApplicationHost.CreateApplicationHost(typeof(SessionProbe), "/", site);
            Assert.Equal("302 /Login.aspx 2", probe.NewSession());
        }

        [Fact]
        public void ExcelBoslukWritesTheTextInANavyFont()
        {
            StringWriter text = new StringWriter();
            new MyCommonUnit().ExcelBosluk(new HtmlTextWriter(text), "Toplam");
            // The exact markup includes a newline after the label text and an empty anchor after
            // the font element.
            Assert.Equal("<font color=\"navy\" size=\"150pt\"><label>Toplam" + Environment.NewLine + "</label><br></font><a></a>", text.ToString());
        }

        [Fact]
        public void ClearTextBoxAndClearDdlBoxClearOnlyTheirKind()
        {
            Panel form = new Panel();
            TextBox box = new TextBox { Text = "dolu" };
            DropDownList list = new DropDownList();
            list.Items.Add("bir");
            list.Items.Add("iki");
            list.SelectedIndex = 1;
            form.Controls.Add(box);
            form.Controls.Add(list);

            // Both controls sit inside a Panel, so the helpers walk the container's children.
            // Resetting the list to 1 between calls shows that each helper touches only its own
            // control type.
            new MyCommonUnit().ClearDdlBox(form);
            Assert.Equal("dolu", box.Text);
            Assert.Equal(0, list.SelectedIndex);
            list.SelectedIndex = 1;
            new MyCommonUnit().ClearTextBox(form);
            Assert.Equal("", box.Text);
            Assert.Equal(1, list.SelectedIndex);
        }

        [Fact]
        public void PasswordsAreEighteenDigitsOrLetters()
        {
            MyCommonUnit common = new MyCommonUnit();
            // Both generators share one object-to-object signature; true should give eighteen
            // digits and false eighteen letters.
            foreach (Func<object, object> generate in new Func<object, object>[] { common.generatePassword, common.generatePasswordforDuWebDers })
            {
                Assert.Matches("^[0-9]{18}$", (string)generate(true));
                Assert.Matches("^[A-Za-z]{18}$", (string)generate(false));
            }
        }

        [Fact]
        public void MyCharTurnsWindows1252ReadingsIntoTurkishCapitals()
        {
            // The spaces around the input are gone from the result, so MyChar trims as well as
            // mapping each letter to its Turkish capital; "?" passes through.
            Assert.Equal("ĞĞŞŞIİ?", new MyStringUnit().MyChar(" ðÐþÞıi? "));
        }

        [Fact]
        public void DDAktarCopiesTextsAndValues()
        {
            DropDownList source = new DropDownList(), dest = new DropDownList();
            source.Items.Add(new ListItem("Ankara", "6"));
            source.Items.Add(new ListItem("İzmir", "35"));
            dest.Items.Add(new ListItem("Bursa", "16"));
            // DDAktar appends: Bursa stays at index 0, and the copied items follow at indexes 1
            // and 2 with their values intact.
            new MyStringUnit().DDAktar(source, dest);
            Assert.Equal(3, dest.Items.Count);
            Assert.Equal("İzmir", dest.Items[2].Text);
            Assert.Equal("35", dest.Items[2].Value);
        }

        [Fact]
        public void FileExistsLooksForPathNumberAndFormat()
        {
            string folder = Path.GetTempPath();
            // A random six-digit name makes a leftover file unlikely; the expected file name is
            // the number followed directly by the format.
            int number = new Random().Next(100000, 999999);
            Assert.False(new MySystemUnit().FileExists(number, folder, ".jpg"));
            File.WriteAllText(Path.Combine(folder, number + ".jpg"), "");
            Assert.True(new MySystemUnit().FileExists(number, folder, ".jpg"));
            File.Delete(Path.Combine(folder, number + ".jpg"));
        }
    }
}
