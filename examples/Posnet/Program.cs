// A 3-D Secure payment through C_PosnetOOSTDS against the bank's stand-in (stubs/PosnetBank).
// Usage: Posnet.Example.exe BANK_URL KEY, e.g. http://127.0.0.1:8090 10,10,10,10,10,10,10,10
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Web;
using _PosnetDotNetTDSOOSModule;

class Program
{
    static int Main(string[] args)
    {
        C_PosnetOOSTDS posnet = new C_PosnetOOSTDS();
        posnet.SetMid("6706598320");
        posnet.SetTid("67005551");
        posnet.SetPosnetID("1010");
        posnet.SetKey(args[1]);
        // DoTran posts the final transaction to this URL, while the 3-D Secure step below posts to
        // args[0] + "/3dsecure" directly.
        posnet.SetURL(args[0] + "/tran");

        if (!posnet.CreateTranRequestDatas("Ali Veli", "1250", "TL", "00", "YKB_0000080603143050", "Sale", "4506349116608409", "0703", "000"))
        {
            Console.WriteLine("CreateTranRequestDatas failed: " + posnet.GetResponseCode() + " " + posnet.GetResponseText());
            return 1;
        }

        // The customer's browser posts the three values to the bank's 3-D Secure page.
        NameValueCollection form = new NameValueCollection();
        form["posnetData"] = posnet.GetPosnetData();
        form["posnetData2"] = posnet.GetPosnetData2();
        form["sign"] = posnet.GetSign();
        NameValueCollection back;
        using (WebClient browser = new WebClient())
        {
            back = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(browser.UploadValues(args[0] + "/3dsecure", form)));
        }

        bool approved = posnet.ConnectAndDoTDSTransaction(back["MerchantPacket"], back["BankPacket"], back["Sign"]);
        Console.WriteLine("amount: " + posnet.GetAmount() + " " + posnet.GetCurrencyCode());
        Console.WriteLine("xid: " + posnet.GetXID());
        Console.WriteLine("3-D Secure status: " + posnet.GetTDSTXStatus() + ", md status " + posnet.GetTDSMDStatus() + " (" + posnet.GetTDSMDErrorMessage() + ")");
        Console.WriteLine(approved ? "result: approved" : "result: declined " + posnet.GetResponseCode() + " " + posnet.GetResponseText());
        // The exit code is 0 only when the bank approved; the failures this program reports give
        // 1.
        return approved ? 0 : 1;
    }
}
