/*
 * Declares the native entry points of the 3-D Secure communication DLL that the request-building
 * and response-checking code in this module calls. Every parameter is an ANSI string marshalled as
 * VBByRefStr. The native side can therefore write into it, and the changed text is copied back
 * into the caller's variable. An output only has room for what the caller put there beforehand, so
 * callers fill each output string with a buffer of the expected length first. Each function
 * returns a short status, and the callers treat only 0 as success.
 */
using Microsoft.VisualBasic;







namespace _PosnetDotNetTDSOOSModule
{
  /// <summary>
  /// Holds only extern declarations, so nothing here keeps state; the DLL is located and loaded by
  /// the runtime on the first call to any of these functions.
  /// </summary>
  static class M_YKB_POSNET_3DS_Communication_DLL
  {

    /// <summary>
    /// Builds the merchant's encrypted request block from the merchant identifiers, cardholder
    /// name, transaction type, amount, currency, installment count, xid and key, and writes it into
    /// requestdata. ExactSpelling means the export must carry exactly this name, with no A or W
    /// suffix tried. SetLastError lets a caller read the native error through
    /// Marshal.GetLastWin32Error after the call. The caller in this module passes a 3000-character
    /// buffer as requestdata.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("YKB POSNET 3DSECURE Communication DLL", CharSet = System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
    public static extern short YKB_3DS_CreateTranRequestData(
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string posnetid,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string mid,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string tid,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string cardholdername,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string trantype,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string amount,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string currencycode,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string instnumber,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string xid,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string key,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string requestdata);


    /// <summary>
    /// Encrypts the card number, expiry date and CVV with the merchant key into a second request
    /// block written to requestdata. It is called only when a card number is supplied; otherwise
    /// that block stays empty.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("YKB POSNET 3DSECURE Communication DLL", CharSet = System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
    public static extern short YKB_3DS_CreateTranRequestData2(
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string ccno,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string expdate,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string cvv,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string key,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string requestdata);



    /// <summary>
    /// Produces a signature over both request blocks together with the posnet, merchant and
    /// terminal identifiers and the key, written into sign. requestdata2 may be an empty string
    /// when no card block was built. The caller supplies a 300-character buffer for sign.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("YKB POSNET 3DSECURE Communication DLL", CharSet = System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
    public static extern short YKB_3DS_GenerateSign(
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string posnetid,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string mid,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string tid,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string requestdata,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string requestdata2,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string key,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string sign);

    /// <summary>
    /// Verifies the merchant and bank packets returned after the 3-D Secure step against sign, then
    /// writes the resolved fields into the remaining parameters, from amount through errormessage.
    /// Each of those must arrive presized, which the caller does with lengths of 12, 3, 2, 20, 9,
    /// 12, 20, 20, 500 and 255 in parameter order. username and password are passed as empty
    /// strings by the caller.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("YKB POSNET 3DSECURE Communication DLL", CharSet = System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
    public static extern short YKB_3DS_CheckAndResolveMerchantData(
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string mid,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string tid,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string username,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string password,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string key,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string encmerchpacket,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string encbankpacket,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string sign,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string amount,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string currencycode,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string instnumber,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string xid,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string point,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string pointtl,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string tds_txstatus,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string tds_mdstatus,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string tds_mderrormessage,
         [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string errormessage);

  }
}
