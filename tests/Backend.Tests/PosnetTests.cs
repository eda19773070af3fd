using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Web;
using _PosnetDotNetTDSOOSModule;
using Xunit;

namespace Backend.Tests
{
    public class PosnetTests
    {
        static C_PosnetOOSTDS Merchant(string key)
        {
            C_PosnetOOSTDS posnet = new C_PosnetOOSTDS();
            posnet.SetMid("6706598320");
            posnet.SetTid("67005551");
            posnet.SetPosnetID("1010");
            posnet.SetKey(key);
            posnet.SetURL(StandIns.BankUrl + "/tran");
            return posnet;
        }

        // Builds the request and posts it to the bank's 3-D Secure page, as the customer's browser
        // does; returns what the bank posts back.
        static NameValueCollection Pay(C_PosnetOOSTDS posnet, string xid)
        {
            // If the request can't be built, the test stops here rather than failing later on the
            // bank's reply.
            Assert.True(posnet.CreateTranRequestDatas("Ali Veli", "1250", "TL", "03", xid, "Sale", "4506349116608409", "0703", "000"));
            NameValueCollection form = new NameValueCollection();
            form["posnetData"] = posnet.GetPosnetData();
            form["posnetData2"] = posnet.GetPosnetData2();
            form["sign"] = posnet.GetSign();
            using (WebClient browser = new WebClient())
            {
                return HttpUtility.ParseQueryString(Encoding.UTF8.GetString(browser.UploadValues(StandIns.BankUrl + "/3dsecure", form)));
            }
        }

        [Fact]
        public void APaymentRunsThroughTheThreeJobs()
        {
            C_PosnetOOSTDS posnet = Merchant(StandIns.PosnetKey);
            NameValueCollection back = Pay(posnet, "XID00000000000000001");

            // Checking the packets does not use them up: the ConnectAndDoTDSTransaction call below
            // still gets the bank's single approval for them.
            Assert.True(posnet.CheckAndResolveMerchantData(back["MerchantPacket"], back["BankPacket"], back["Sign"]));
            // These values come back from the merchant packet: "1250" and "TL" as they were sent,
            // and "Y" and "1" as the bank's 3-D Secure result.
            Assert.Equal("1250", posnet.GetAmount());
            Assert.Equal("TL", posnet.GetCurrencyCode());
            Assert.Equal("XID00000000000000001", posnet.GetXID());
            Assert.Equal("Y", posnet.GetTDSTXStatus());
            Assert.Equal("1", posnet.GetTDSMDStatus());

            Assert.True(posnet.ConnectAndDoTDSTransaction(back["MerchantPacket"], back["BankPacket"], back["Sign"]));

            // Without a card number, the earlier card block is not kept.
            Assert.True(posnet.CreateTranRequestDatas("Ali Veli", "1250", "TL", "00", "XID00000000000000005", "Sale"));
            Assert.Equal("", posnet.GetPosnetData2());
        }

        [Fact]
        public void AnEmptyKeyFailsWithAResponseText()
        {
            C_PosnetOOSTDS posnet = Merchant("");
            // No card details are given here, so the empty key is the only missing value. The
            // module refuses to build the request and reports code "1".
            Assert.False(posnet.CreateTranRequestDatas("Ali Veli", "1250", "TL", "00", "XID00000000000000002", "Sale"));
            Assert.Equal("1", posnet.GetResponseCode());
            Assert.StartsWith("key and every field are required", posnet.GetResponseText());
        }

        [Fact]
        public void AChangedSignOrAnotherMerchantIsRefused()
        {
            C_PosnetOOSTDS posnet = Merchant(StandIns.PosnetKey);
            NameValueCollection back = Pay(posnet, "XID00000000000000003");
            string sign = back["Sign"];
            // Only the first character changes, "A" to "B" and anything else to "A". For example,
            // "3F…" becomes "AF…", so the sign keeps its length and hex form but no longer
            // matches.
            string changed = (sign[0] == 'A' ? "B" : "A") + sign.Substring(1);

            Assert.False(posnet.ConnectAndDoTDSTransaction(back["MerchantPacket"], back["BankPacket"], changed));
            Assert.Equal("sign does not match", posnet.GetResponseText());

            // The merchant packet carries the mid and tid it was issued for, so changing only the
            // tid on the same object is enough for the packet to be refused.
            posnet.SetTid("67005552");
            Assert.False(posnet.CheckAndResolveMerchantData(back["MerchantPacket"], back["BankPacket"], sign));
            Assert.Equal("merchant packet is for another mid or tid", posnet.GetResponseText());
        }

        [Fact]
        public void ADeclinedOrUnreachableTransactionGivesItsCodeAndText()
        {
            C_PosnetOOSTDS posnet = Merchant(StandIns.PosnetKey);
            NameValueCollection back = Pay(posnet, "XID00000000000000004");
            Assert.True(posnet.ConnectAndDoTDSTransaction(back["MerchantPacket"], back["BankPacket"], back["Sign"]));

            // The bank completes a transaction once.
            Assert.False(posnet.ConnectAndDoTDSTransaction(back["MerchantPacket"], back["BankPacket"], back["Sign"]));
            Assert.Equal("1", posnet.GetResponseCode());
            Assert.Equal("unknown transaction", posnet.GetResponseText());

            // The test expects nothing to answer on port 1. DoTran turns the connection failure
            // into code "0" with the exception's message as the text.
            posnet.SetURL("http://127.0.0.1:1/tran");
            Assert.False(posnet.ConnectAndDoTDSTransaction(back["MerchantPacket"], back["BankPacket"], back["Sign"]));
            Assert.Equal("0", posnet.GetResponseCode());
            Assert.NotEmpty(posnet.GetResponseText());
        }
    }
}
