using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Xml;


namespace _PosnetDotNetModule
{
  /// <summary>
  /// Base of the Posnet modules: the merchant's settings, the last response, and DoTran, which
  /// sends a transaction to the bank's transaction service set by SetURL.
  /// </summary>
  public class C_Posnet
  {

    protected C_PosnetMerchant merc;

    protected C_PosnetResponse resp;

    string url;

    public C_Posnet()
    {
      merc = new C_PosnetMerchant();
      resp = new C_PosnetResponse();
      url = "";
    }

    public void SetMid(string mid)
    {
      this.merc.mid = mid;
    }

    public void SetTid(string tid)
    {
      this.merc.tid = tid;
    }

    public void SetURL(string url)
    {
      this.url = url;
    }

    public string GetResponseCode()
    {
      return resp.errorcode;
    }

    public string GetResponseText()
    {
      return resp.errormessage;
    }

    /// <summary>
    /// Posts the request as xmldata: mid, tid and an element named by tranType that holds the
    /// request's fields. True when the bank's answer says approved; otherwise resp holds the
    /// bank's code and text, or the connection's error.
    /// </summary>
    protected bool DoTran(C_PosnetRequest posrqst, string tranType)
    {
      XmlDocument rqst = new XmlDocument();
      XmlElement root = (XmlElement)rqst.AppendChild(rqst.CreateElement("posnetRequest"));
      root.AppendChild(rqst.CreateElement("mid")).InnerText = merc.mid;
      root.AppendChild(rqst.CreateElement("tid")).InnerText = merc.tid;
      XmlNode tran = root.AppendChild(rqst.CreateElement(tranType));
      tran.AppendChild(rqst.CreateElement("merchantData")).InnerText = posrqst.merchantData;
      tran.AppendChild(rqst.CreateElement("bankData")).InnerText = posrqst.bankData;
      tran.AppendChild(rqst.CreateElement("sign")).InnerText = posrqst.sign;
      tran.AppendChild(rqst.CreateElement("wpAmount")).InnerText = posrqst.wpAmount;

      try
      {
        NameValueCollection form = new NameValueCollection();
        form["xmldata"] = rqst.OuterXml;
        XmlDocument answer = new XmlDocument();
        using (WebClient client = new WebClient())
        {
          answer.LoadXml(Encoding.UTF8.GetString(client.UploadValues(url, form)));
        }
        if (answer.SelectSingleNode("/posnetResponse/approved")?.InnerText == "1")
        {
          return true;
        }
        resp.errorcode = answer.SelectSingleNode("/posnetResponse/respCode")?.InnerText;
        resp.errormessage = answer.SelectSingleNode("/posnetResponse/respText")?.InnerText;
      }
      catch (Exception e)
      {
        resp.errorcode = "0";
        resp.errormessage = e.Message;
      }
      return false;
    }
  }

  public class C_PosnetMerchant
  {
    public string id = "";
    public string mid = "";
    public string tid = "";
    public string key = "";
  }

  public class C_PosnetResponse
  {
    public string instcount = "";
    public string totalPoint = "";
    public string totalPointAmount = "";
    public string errorcode = "";
    public string errormessage = "";
  }

  public class C_PosnetRequest
  {
    public string merchantData;
    public string bankData;
    public string sign;
    public string wpAmount;
  }
}
