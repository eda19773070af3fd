/*
 * Database helpers over SQL Server that each build a fresh SqlConnection from the given connection
 * string, run caller-supplied SQL text and close the connection in a finally block. Scalar,
 * non-query and DataSet-filling methods hand back raw results, BindComboListe fills a
 * DropDownList, and the Kayit methods run inserts, updates and deletes, reporting success or SQL
 * errors in an HtmlGenericControl or rethrowing when messages are off. Several methods switch the
 * current thread's culture to tr-TR, which stays set for later work on that thread. The SQL runs
 * as given, with no parameters added.
 */
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Threading;
using System.Globalization;

namespace QUABETO.Utils
{
    public class MyDbUnit
    {
        /// <summary>
        /// Returns the first cell of the first row as a boolean: a nonzero number or "True" gives
        /// true, and no rows, a null result, gives false.
        /// </summary>
        public bool CheckScalarRecordSet(string DegConn, string DegSQL)
        {
            bool answer;
            SqlConnection myConn;
            SqlCommand myComm;

            myConn = new SqlConnection(DegConn);
            myComm = new SqlCommand();

            myComm.CommandType = CommandType.Text;
            myComm.CommandText = DegSQL;
            myComm.Connection = myConn;


            // Open comes before try, so a failed open throws without reaching Close; once the
            // connection is open, the finally closes it even if the query throws.
            myConn.Open();

            try
            {
                answer = Conversions.ToBoolean(myComm.ExecuteScalar());
            }
            finally
            {
                myConn.Close();
            }

            if (answer)
            {
                answer = true;
            }
            else
            {
                answer = false;
            }

            return answer;

        }
        /// <summary>
        /// Returns the first cell of the first row as the provider gives it: null when there are no
        /// rows, DBNull.Value when that cell is SQL NULL.
        /// </summary>
        public object ReturnScalarRecordSet(string DegConn, string DegSQL)
        {


            object answer;
            SqlConnection myConn;
            SqlCommand myComm;

            myConn = new SqlConnection(DegConn);
            myComm = new SqlCommand();
            // Sets the calling thread's culture to tr-TR and leaves it set, so later number and
            // date formatting on this thread follows Turkish rules.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR");


            myComm.CommandType = CommandType.Text;
            myComm.CommandText = DegSQL;
            myComm.Connection = myConn;

            myConn.Open();
            try
            {
                answer = myComm.ExecuteScalar();
            }
            finally
            {
                myConn.Close();
            }

            return answer;
        }
        /// <summary>
        /// Runs a statement that returns no rows and discards the affected-row count;
        /// ExecNonQuerySql below takes the same steps.
        /// </summary>
        public void ExecSql(string DegConn, string DegSQL)
        {

            SqlConnection myConn;
            SqlCommand myComm;

            myConn = new SqlConnection(DegConn);
            myComm = new SqlCommand();

            myComm.CommandType = CommandType.Text;
            myComm.CommandText = DegSQL;
            myComm.Connection = myConn;

            myConn.Open();
            try
            {
                myComm.ExecuteNonQuery();
            }
            finally
            {
                myConn.Close();
            }
        }
        public void ExecNonQuerySql(string DegConn, string DegSQL)
        {


            SqlConnection myConn;
            SqlCommand myComm;

            myConn = new SqlConnection(DegConn);
            myComm = new SqlCommand();

            myComm.CommandType = CommandType.Text;
            myComm.CommandText = DegSQL;
            myComm.Connection = myConn;

            myConn.Open();
            try
            {
                myComm.ExecuteNonQuery();
            }
            finally
            {
                myConn.Close();
            }
        }
        /// <summary>
        /// Fills the table named DegDsString in the caller's DataSet with the query's rows,
        /// creating the table if it is not there yet.
        /// </summary>
        public void FillDataAdapter(string DegConn, DataSet DegDs, string DegDsString, string DegSQL)
        {
            SqlDataAdapter MyDataAdapter;
            SqlConnection myConn;
            SqlCommand myComm;

            myConn = new SqlConnection(DegConn);
            myComm = new SqlCommand();

            MyDataAdapter = new SqlDataAdapter();
            // Both formatting and UI culture switch to tr-TR for the rest of this thread's work.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("tr-TR");

            myComm.CommandType = CommandType.Text;
            myComm.CommandText = DegSQL;
            myComm.Connection = myConn;

            // Because the connection is already open, Fill uses it and leaves it open, so the
            // Close in the finally is what releases it.
            myConn.Open();

            MyDataAdapter.SelectCommand = myComm;
            try
            {
                MyDataAdapter.Fill(DegDs, DegDsString);
            }
            finally
            {
                myConn.Close();
            }
        }
        /// <summary>
        /// Binds the query's rows to DDList, with column Txt for display text and column Val for
        /// values. With FirstItem true, an empty item is inserted at index 0 after binding, so the
        /// bind does not replace it.
        /// </summary>
        public void BindComboListe(string DegConn, string Sql, DropDownList DDList, string Txt, string Val, bool FirstItem = false)
        {
            DataSet ds;


            SqlConnection Conn;
            SqlDataAdapter da;

            Conn = new SqlConnection(DegConn);
            da = new SqlDataAdapter(Sql, Conn);
            ds = new DataSet();

            //$ CList = Combo List
            da.Fill(ds, "CList");
            DDList.DataSource = ds.Tables["CList"].DefaultView;
            DDList.DataTextField = Txt;
            DDList.DataValueField = Val;


            // DataBind rebuilds the list's items from the table, so earlier items are dropped
            // unless AppendDataBoundItems is set on the list.
            DDList.DataBind();
            if (FirstItem)
                DDList.Items.Insert(0, new ListItem(""));
            // Fill opened and closed the connection itself because it found it closed, so this
            // Close has no further effect; it is not reached if Fill or DataBind throws.
            Conn.Close();
        }

        /// <summary>
        /// Runs SqlStr and reports the outcome in Message, in navy on success and red on a
        /// SqlException. With ShowMsg false nothing is written and the SqlException is rethrown;
        /// with ShowMsg true it is only shown. Other exception types pass through unchanged.
        /// </summary>
        public void KayitGir(string ConnStr, string SqlStr, System.Web.UI.HtmlControls.HtmlGenericControl Message, bool ShowMsg = true)
        {
            SqlCommand MyCommand;
            SqlConnection MyConnection;

            MyConnection = new SqlConnection(ConnStr);
            MyCommand = new SqlCommand(SqlStr, MyConnection);
            MyCommand.Connection.Open();

            try
            {
                MyCommand.ExecuteNonQuery();

                if (ShowMsg)
                {
                    Message.InnerHtml = "Yeni Kayıt Eklendi";
                    Message.Style["color"] = "Navy";
                }
            }
            catch (SqlException e)
            {
                // Records the exception in the VB Err object, and ClearProjectError below resets
                // it, so Err does not carry this error past the handler.
                ProjectData.SetProjectError(e);
                if (ShowMsg)
                {
                    // Error 2627 is SQL Server's PRIMARY KEY or UNIQUE violation and is reported
                    // as a duplicate record; any other SQL error gets the generic failure message.
                    if (e.Number == 2627)
                    {
                        Message.InnerHtml = "Hata: Kayıt Daha Önce Girilmiş !";
                    }
                    else
                    {
                        Message.InnerHtml = "Hata: Kayıt Oluşturulamadı, Tüm Alanları Kontrol Ediniz !";
                    }
                    Message.Style["color"] = "red";
                }
                ProjectData.ClearProjectError();

                // A bare throw rethrows the original exception and keeps its stack trace.
                if (!ShowMsg)
                    throw;
            }
            finally
            {
                MyCommand.Connection.Close();
            }
        }

        /// <summary>
        /// Executes a caller-built command on the connection already attached to it, so
        /// SqlCmd.Connection must be set and closed on entry: Open throws on an already-open
        /// connection. The finally closes it again.
        /// </summary>
        public void KayitGir1(string ConnStr, SqlCommand SqlCmd, System.Web.UI.HtmlControls.HtmlGenericControl Message, bool ShowMsg = true)
        {

            SqlCmd.Connection.Open();
            try
            {
                SqlCmd.ExecuteNonQuery();

                if (ShowMsg)
                {
                    Message.InnerHtml = "Kayıt Güncellendi";
                    Message.Style["color"] = "Navy";
                }
            }
            catch (SqlException e)
            {
                ProjectData.SetProjectError(e);
                if (ShowMsg)
                {
                    if (e.Number == 2627)
                    {
                        Message.InnerHtml = "Hata: Kayıt Daha Önce Girilmiş !";
                    }
                    else
                    {
                        Message.InnerHtml = "Hata: Kayıt Oluşturulamadı, Tüm Alanları Kontrol Ediniz !";
                    }
                    Message.Style["color"] = "red";
                }
                ProjectData.ClearProjectError();

                if (!ShowMsg)
                    throw;
            }
            finally
            {
                SqlCmd.Connection.Close();
            }
        }

        public void KayitUpd(string ConnStr, SqlCommand SqlCmd, System.Web.UI.HtmlControls.HtmlGenericControl Message, DataGrid dg, bool ShowMsg = true)
        {

            SqlCmd.Connection.Open();
            try
            {
                SqlCmd.ExecuteNonQuery();
                if (ShowMsg)
                {
                    Message.InnerHtml = "Kayıt Güncellendi";
                    Message.Style["color"] = "Navy";
                }
                // Set only after ExecuteNonQuery succeeds, which takes the grid out of edit mode;
                // a failing update leaves the edited row in edit mode.
                dg.EditItemIndex = -1;

            }
            catch (SqlException e)
            {
                ProjectData.SetProjectError(e);
                if (ShowMsg)
                {
                    if (e.Number == 2627)
                    {
                        Message.InnerHtml = "Hata: Kayıt Daha Önce Girilmiş !";
                    }
                    else
                    {
                        Message.InnerHtml = "Hata: Kayıt Güncellenemedi, Tüm Alanları Kontrol Ediniz !";
                    }
                    Message.Style["color"] = "red";
                }
                ProjectData.ClearProjectError();

                if (!ShowMsg)
                    throw;
            }
            finally
            {
                SqlCmd.Connection.Close();
            }
        }

        /// <summary>
        /// Runs a delete statement with the same message, colour and rethrow rules as KayitGir.
        /// </summary>
        public void KayitSil(string ConnStr, string SqlStr, System.Web.UI.HtmlControls.HtmlGenericControl Message, bool ShowMsg = true)
        {
            SqlCommand MyCommand;
            SqlConnection MyConnection;
            MyConnection = new SqlConnection(ConnStr);
            MyCommand = new SqlCommand(SqlStr, MyConnection);
            MyCommand.Connection.Open();
            try
            {
                MyCommand.ExecuteNonQuery();
                if (ShowMsg)
                {
                    Message.InnerHtml = "Kayıt Silindi";
                    Message.Style["color"] = "Navy";
                }
            }
            catch (SqlException e)
            {
                ProjectData.SetProjectError(e);
                if (ShowMsg)
                {
                    // Error 547 is SQL Server's constraint conflict, as when other rows still
                    // refer to this record through a foreign key, and it gets the
                    // dependent-details message.
                    if (e.Number == 547)
                    {
                        Message.InnerHtml = "Hata: Kayıda Bağlı Detay Bilgiler Mevcut, Kayıt Silinemez !";
                    }
                    else
                    {
                        Message.InnerHtml = "Hata: Kayıt Silinemedi !";
                    }
                    Message.Style["color"] = "red";
                }
                ProjectData.ClearProjectError();

                if (!ShowMsg)
                    throw;
            }
            finally
            {
                MyCommand.Connection.Close();
            }

        }
    }
}
