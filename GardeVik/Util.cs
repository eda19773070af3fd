namespace GardeVik
{
    using System.Security.Cryptography;
    using System.Text;

    public class Util
    {
        /// <summary>
        /// <p>returns the MD5 hash of the UTF-8 bytes of the input as 32 lowercase hex digits</p>
        /// </summary>
        /// 
        public static string getMd5Hash(string input)
        {
            StringBuilder hash = new StringBuilder();
            using (MD5 md5 = MD5.Create())
            {
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(input)))
                {
                    hash.Append(b.ToString("x2"));
                }
            }
            return hash.ToString();
        }
    }
}
