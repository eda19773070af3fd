// Stand-in for Microsoft.VisualBasic.Compatibility.VB6.FixedLengthString: only the members that
// PosnetDotNetTDSOOSModule calls. A new string holds that many spaces, so a native call
// handed its Value sees the buffer's size.
namespace Microsoft.VisualBasic.Compatibility.VB6
{
    public class FixedLengthString
    {
        private readonly string value;

        public FixedLengthString(int MaxChars)
        {
            value = new string(' ', MaxChars);
        }

        public string Value
        {
            get { return value; }
        }

        public override string ToString()
        {
            return value;
        }
    }
}
