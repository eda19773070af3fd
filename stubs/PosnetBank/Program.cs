// Stand-in for the bank's servers, which can't be had here: one HTTP server on 127.0.0.1 that plays
// both ends of the bank for one merchant key, with the scheme written at the top of ykb3ds.c.
//   POST /3dsecure  posnetData, posnetData2, sign (what the customer's browser posts): checks the
//                   sign, decodes the request and answers MerchantPacket, BankPacket and Sign, form
//                   encoded, as the bank posts them back to the merchant.
//   POST /tran      xmldata (what C_Posnet.DoTran sends): approves an oostrandata request whose
//                   packets and sign this server issued, once; declines any other.
// Usage: PosnetBank.exe PORT KEY
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;

namespace PosnetBank
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string key = args[1];
            Dictionary<string, string> issued = new Dictionary<string, string>();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Posnet bank stand-in listening on http://127.0.0.1:" + args[0] + "/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                var form = HttpUtility.ParseQueryString(body);
                string answer;
                try
                {
                    answer = context.Request.Url.AbsolutePath == "/tran"
                        ? Transaction(key, issued, form["xmldata"])
                        : ThreeDSecure(key, issued, form["posnetData"], form["posnetData2"] ?? "", form["sign"]);
                }
                catch (Exception e)
                {
                    context.Response.StatusCode = 400;
                    answer = e.Message;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        static string ThreeDSecure(string key, Dictionary<string, string> issued, string data, string data2, string sign)
        {
            // posnetid;mid;tid;trantype;amount;currency;instalments;xid;name
            string[] rqst = Decode(key, data ?? "").Split(new[] { ';' }, 9);
            if (rqst.Length < 9 || Mac(key, string.Join(";", rqst[0], rqst[1], rqst[2], data, data2)) != sign)
            {
                throw new Exception("request data or sign is not valid");
            }
            string ccno = data2.Length > 0 ? Decode(key, data2).Split(';')[0] : "";
            long amount = long.Parse(rqst[4]);
            // The bank's own: one point for each 100 of the amount, worth 1 each, and a full 3-D
            // Secure authentication.
            string merchantPacket = Encode(key, string.Join(";", rqst[1], rqst[2], rqst[4], rqst[5], rqst[6], rqst[7],
                (amount / 100).ToString(), (amount / 100).ToString(), "Y", "1", "Authenticated"));
            string bankPacket = Encode(key, rqst[7] + ";" + ccno);
            string packetSign = Mac(key, merchantPacket + ";" + bankPacket);
            issued[packetSign] = rqst[1] + ";" + rqst[2] + ";" + merchantPacket + ";" + bankPacket;
            return "MerchantPacket=" + merchantPacket + "&BankPacket=" + bankPacket + "&Sign=" + packetSign;
        }

        static string Transaction(string key, Dictionary<string, string> issued, string xmldata)
        {
            XmlDocument rqst = new XmlDocument();
            rqst.LoadXml(xmldata);
            XmlNode tran = rqst.SelectSingleNode("/posnetRequest/oostrandata");
            string code = "1", text = "unknown transaction";
            if (tran != null)
            {
                string sign = tran["sign"].InnerText, packets;
                string sent = rqst.SelectSingleNode("/posnetRequest/mid").InnerText + ";"
                    + rqst.SelectSingleNode("/posnetRequest/tid").InnerText + ";"
                    + tran["merchantData"].InnerText + ";" + tran["bankData"].InnerText;
                if (issued.TryGetValue(sign, out packets) && packets == sent)
                {
                    issued.Remove(sign);
                    code = "0";
                    text = "approved";
                }
            }
            return "<posnetResponse><approved>" + (code == "0" ? "1" : "0") + "</approved><respCode>" + code
                + "</respCode><respText>" + text + "</respText></posnetResponse>";
        }

        static string Encode(string key, string plain)
        {
            StringBuilder hex = new StringBuilder();
            byte[] bytes = Encoding.UTF8.GetBytes(plain);
            for (int i = 0; i < bytes.Length; i++)
            {
                hex.Append((bytes[i] ^ (byte)key[i % key.Length]).ToString("X2"));
            }
            return hex.ToString();
        }

        static string Decode(string key, string hex)
        {
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = (byte)(Convert.ToByte(hex.Substring(2 * i, 2), 16) ^ (byte)key[i % key.Length]);
            }
            return Encoding.UTF8.GetString(bytes);
        }

        static string Mac(string key, string text)
        {
            ulong hash = 14695981039346656037UL;
            foreach (byte b in Encoding.UTF8.GetBytes(key + text + key))
            {
                hash = unchecked((hash ^ b) * 1099511628211UL);
            }
            return hash.ToString("X16");
        }
    }
}
