/*
 * Drives a 3-D Secure payment in two phases on top of the inherited C_Posnet transaction code.
 * CreateTranRequestDatas calls the native DLL to build the encrypted merchant block, an optional
 * card block and their signature. The bank returns packets, and ConnectAndDoTDSTransaction first
 * verifies and decodes them through CheckAndResolveMerchantData, then hands them to the inherited
 * DoTran. Merchant identity and key live in the inherited merc, so SetKey and SetPosnetID must run
 * before either phase. Outputs of both phases are kept in one shared response object that the
 * getters read, and error codes and messages go to the inherited resp.
 */
using System;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

using _PosnetDotNetModule;


namespace _PosnetDotNetTDSOOSModule
{
  public class C_PosnetOOSTDS : C_Posnet
  {

    /// <summary>
    /// Created and cleared once in the constructor and never reset afterwards, so a field keeps its
    /// value from an earlier call until a later call overwrites it.
    /// </summary>
    C_PosnetOOSTDSResponse oostdsresp;

    /// <summary>
    /// Starts as "0" and is forwarded unchanged with the transaction unless SetPointAmount replaced
    /// it.
    /// </summary>
    string wpAmount;

    public C_PosnetOOSTDS()
    {

      oostdsresp = new C_PosnetOOSTDSResponse();
      wpAmount = "0";
      this.Init();
    
    }

    private void Init()
    {
      oostdsresp.Init();
    }

    /// <summary>
    /// Native outputs come back as whole presized buffers, so everything from the first NUL onward
    /// is dropped and surrounding spaces are trimmed. Strings.InStr is 1-based: for "ABC\0\0" it
    /// returns 4, Left keeps 3 characters and the result is "ABC". Text without a NUL is only
    /// trimmed.
    /// </summary>
    private string RemoveNullChars(string text)
    {
      int charPos;
      charPos = Strings.InStr(text, "\0", CompareMethod.Binary);
      if (charPos > 0)
      {
        text = Strings.Left(text, charPos - 1);
      }
      return Strings.Trim(text);
    }

    public void SetKey(string key)
    {
      // Used by all three native calls, both for building requests and for verifying responses.
      this.merc.key = key;
    }

    public void SetPosnetID(string posnetID)
    {
      // Used when building and signing requests; the verification call does not receive it.
      this.merc.id = posnetID;
    }

    public void SetPointAmount(string wpAmount)
    {
      this.wpAmount = wpAmount;
    }

    /// <summary>
    /// Filled by CreateTranRequestDatas; the data getters below GetPosnetData2 and GetSign are
    /// filled by CheckAndResolveMerchantData.
    /// </summary>
    public string GetPosnetData()
    {
      return oostdsresp.posnetData1;
    }

    public string GetPosnetData2()
    {
      return oostdsresp.posnetData2;
    }

    public string GetSign()
    {
      return oostdsresp.sign;
    }

    public string GetAmount()
    {
      return oostdsresp.amount;
    }

    public string GetXID()
    {
      return oostdsresp.xid;
    }

    public string GetTDSTXStatus()
    {
      return oostdsresp.tdsStatus;
    }

    public string GetTDSMDStatus()
    {
      return oostdsresp.tdsMDStatus;
    }

    public string GetTDSMDErrorMessage()
    {
      return oostdsresp.tdsMessage;
    }

    public string GetCurrencyCode()
    {
      return oostdsresp.currencyCode;
    }

    /// <summary>
    /// Each output is presized to the buffer length the DLL writes into, and the DLL call follows.
    /// All outputs are stripped even on failure, so resp.errormessage is readable either way. The
    /// method returns true only for status 0; any other status is stored as text in resp.errorcode,
    /// for example 3 becomes "3".
    /// </summary>
    public bool CheckAndResolveMerchantData(string merchantData, string bankData, string sign)
    {

      oostdsresp.amount = new Microsoft.VisualBasic.Compatibility.VB6.FixedLengthString(12).ToString();
      oostdsresp.currencyCode = new Microsoft.VisualBasic.Compatibility.VB6.FixedLengthString(3).ToString();
      this.resp.instcount = new Microsoft.VisualBasic.Compatibility.VB6.FixedLengthString(2).ToString();
      oostdsresp.xid = new Microsoft.VisualBasic.Compatibility.VB6.FixedLengthString(20).ToString();

      this.resp.totalPoint = new Microsoft.VisualBasic.Compatibility.VB6.FixedLengthString(9).ToString();
      this.resp.totalPointAmount = new Microsoft.VisualBasic.Compatibility.VB6.FixedLengthString(12).ToString();

      oostdsresp.tdsStatus = new Microsoft.VisualBasic.Compatibility.VB6.FixedLengthString(20).ToString();
      oostdsresp.tdsMDStatus = new Microsoft.VisualBasic.Compatibility.VB6.FixedLengthString(20).ToString();
      oostdsresp.tdsMessage = new Microsoft.VisualBasic.Compatibility.VB6.FixedLengthString(500).ToString();

      this.resp.errormessage = new Microsoft.VisualBasic.Compatibility.VB6.FixedLengthString(255).ToString();

      short errcode;
      // Passed empty to the DLL; no credentials come from this class.
      string userName = "";
      string password = "";
      // merchantData, bankData and sign are parameters here, so anything the DLL writes into them
      // does not reach the caller's variables.
      errcode = M_YKB_POSNET_3DS_Communication_DLL.YKB_3DS_CheckAndResolveMerchantData(ref this.merc.mid, ref this.merc.tid, ref userName, ref password, ref this.merc.key, ref merchantData, ref bankData, ref sign, ref oostdsresp.amount, ref oostdsresp.currencyCode, ref this.resp.instcount, ref oostdsresp.xid, ref this.resp.totalPoint, ref this.resp.totalPointAmount, ref oostdsresp.tdsStatus, ref oostdsresp.tdsMDStatus, ref oostdsresp.tdsMessage, ref this.resp.errormessage);

      oostdsresp.amount = RemoveNullChars(oostdsresp.amount);
      oostdsresp.currencyCode = RemoveNullChars(oostdsresp.currencyCode);
      this.resp.instcount = RemoveNullChars(this.resp.instcount);
      oostdsresp.xid = RemoveNullChars(oostdsresp.xid);
      this.resp.totalPoint = RemoveNullChars(this.resp.totalPoint);
      this.resp.totalPointAmount = RemoveNullChars(this.resp.totalPointAmount);
      oostdsresp.tdsStatus = RemoveNullChars(oostdsresp.tdsStatus);
      oostdsresp.tdsMDStatus = RemoveNullChars(oostdsresp.tdsMDStatus);
      oostdsresp.tdsMessage = RemoveNullChars(oostdsresp.tdsMessage);
      this.resp.errormessage = RemoveNullChars(this.resp.errormessage);

      if (errcode == 0)
      {
        return true;
      }
      else
      {
        this.resp.errorcode = Conversions.ToString(errcode);
        return false;
      }
    }

    /// <summary>
    /// Makes three native calls in order: merchant block, optional card block, then signature. The
    /// first failure returns false with resp.errorcode set and resp.errormessage holding that
    /// call's unstripped buffer, and later steps do not run. On success posnetData1, posnetData2
    /// and sign are all set.
    /// </summary>
    public bool CreateTranRequestDatas(string custName, string amount, string currencyCode, string instnumber, string xid, string trantype, string ccno = "", string expdate = "", string cvc = "")
    {

      C_PosnetOOSTDSRequest oostdsrqst = new C_PosnetOOSTDSRequest();

      oostdsrqst.custName = custName;
      oostdsrqst.amount = amount;
      oostdsrqst.currencyCode = currencyCode;
      oostdsrqst.instnumber = instnumber;
      oostdsrqst.xid = xid;
      oostdsrqst.trantype = trantype;
      // Null card fields become "", so the Length check below cannot throw and the marshaller
      // receives a real string.
      if (ccno == null)
        oostdsrqst.ccno = "";
      else
        oostdsrqst.ccno = ccno;
      if (expdate == null)
        oostdsrqst.expdate = "";
      else
        oostdsrqst.expdate = expdate;
      if (cvc == null)
        oostdsrqst.cvc = "";
      else
        oostdsrqst.cvc = cvc;

      short errcode;
      // Sets aside 3000 characters of room for the encrypted merchant block written back by the
      // DLL.
      Microsoft.VisualBasic.Compatibility.VB6.FixedLengthString bankdata = new Microsoft.VisualBasic.Compatibility.VB6.FixedLengthString(3000);
      string bankdata_temp;

      bankdata_temp = bankdata.Value;

      errcode = M_YKB_POSNET_3DS_Communication_DLL.YKB_3DS_CreateTranRequestData(ref this.merc.id, ref this.merc.mid, ref this.merc.tid, ref oostdsrqst.custName, ref oostdsrqst.trantype, ref oostdsrqst.amount, ref oostdsrqst.currencyCode, ref oostdsrqst.instnumber, ref oostdsrqst.xid, ref this.merc.key, ref bankdata_temp);

      if (errcode == 0)
      {
        oostdsresp.posnetData1 = RemoveNullChars(bankdata_temp);
      }
      else
      {
        this.resp.errorcode = Conversions.ToString(errcode);
        this.resp.errormessage = bankdata_temp;
        return false;
      }

      // Card data is encrypted only when a card number is given. Otherwise posnetData2 is "", so a
      // card block from an earlier call is not signed again.
      oostdsresp.posnetData2 = "";
      if (oostdsrqst.ccno.Length > 0) {


        // A fresh 3000-character buffer is needed because bankdata_temp now holds the first result
        // and could be shorter.
        Microsoft.VisualBasic.Compatibility.VB6.FixedLengthString bankdata2 = new Microsoft.VisualBasic.Compatibility.VB6.FixedLengthString(3000);

        bankdata_temp = bankdata2.Value;


        errcode = M_YKB_POSNET_3DS_Communication_DLL.YKB_3DS_CreateTranRequestData2(ref oostdsrqst.ccno, ref oostdsrqst.expdate, ref oostdsrqst.cvc, ref this.merc.key, ref bankdata_temp);

        if (errcode == 0)
        {
          oostdsresp.posnetData2 = RemoveNullChars(bankdata_temp);
        }
        else
        {
          this.resp.errorcode=Conversions.ToString(errcode);
          this.resp.errormessage = bankdata_temp;
          return false;
        }

      }

      // The signature buffer is 300 characters; a longer signature would not fit.
      Microsoft.VisualBasic.Compatibility.VB6.FixedLengthString signdata = new Microsoft.VisualBasic.Compatibility.VB6.FixedLengthString(300);
      string signdata_temp;

      signdata_temp = signdata.Value;

      // Signs the stored blocks, so the sign always matches the posnetData1 and posnetData2 that
      // the getters return.
      errcode = M_YKB_POSNET_3DS_Communication_DLL.YKB_3DS_GenerateSign(ref this.merc.id, ref this.merc.mid, ref this.merc.tid, ref oostdsresp.posnetData1, ref oostdsresp.posnetData2, ref this.merc.key, ref signdata_temp);

      if (errcode == 0)
      {

        oostdsresp.sign = RemoveNullChars(signdata_temp);

      }
      else
      {
        this.resp.errorcode = Conversions.ToString(errcode);
        this.resp.errormessage = signdata_temp;
        return false;
      }

      return true;
    }

    /// <summary>
    /// Verification must succeed first. On failure the method returns false with resp already
    /// holding the error, and nothing is sent. Otherwise the original packets plus the point amount
    /// go to DoTran under the "oostrandata" name, and its result is returned.
    /// </summary>
    public bool ConnectAndDoTDSTransaction(string merchantData, string bankData, string sign)
    {
      if (this.CheckAndResolveMerchantData(merchantData, bankData, sign) == false)
      {
        return false;
      }
      C_PosnetRequest posrqst = new C_PosnetRequest();
      posrqst.merchantData = merchantData;
      posrqst.bankData = bankData;
      posrqst.sign = sign;
      posrqst.wpAmount = wpAmount;

      return this.DoTran(posrqst, "oostrandata");
    }
  }

  /// <summary>
  /// Holds one call's inputs so they can be passed by ref to the DLL without touching the caller's
  /// strings.
  /// </summary>
  public class C_PosnetOOSTDSRequest
  {
    public string ccno;
    public string expdate;
    public string cvc;
    public string xid;
    public string amount;
    public string currencyCode;
    public string instnumber;
    public string trantype;
    public string custName;
  }


  /// <summary>
  /// Shared result holder; the constructor calls Init, so no field starts as null.
  /// </summary>
  public class C_PosnetOOSTDSResponse
  {
    public C_PosnetOOSTDSResponse()
    {
      this.Init();
    }


    public void Init()
    {
      posnetData1 = "";
      posnetData2 = "";
      sign = "";
      amount = "";
      currencyCode = "";
      xid = "";
      tdsStatus = "";
      tdsMDStatus = "";
      tdsMessage = "";
    }

    public string posnetData1;
    public string posnetData2;
    public string sign;
    public string amount;
    public string currencyCode;
    public string xid;
    public string tdsStatus;
    public string tdsMDStatus;
    public string tdsMessage;
  }
}
