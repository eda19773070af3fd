namespace GardeVik
{
    /**
 * 
 * Service Client encapsulates common tasks to all GardeVikAPIService clients.
 * 
*/
    using System;
    using System.Net;
    using System.Web.Services.Protocols;

    public class ServiceClient<P>
    {
        protected AuthConfig authConfig;

        public ServiceClient()
        {
            try
            {
                // If loading or validation throws, the stack trace goes to standard error and
                // construction fails with that exception.
                authConfig = ConfigurationManager.getAuthParameters();
                validateAuthConfig();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// <p>configures network credentials includes role name as a username and role pass as a password</p>
        /// </summary>
        /// <param name="client"> client instance</param>
        /// 
        protected void configureNetworkCredentials(SoapHttpClientProtocol client)
        {
            client.Credentials = new NetworkCredential(this.authConfig.RoleName, this.authConfig.RolePass);
        }

        /// <summary>
        /// <p> returns signature which depends on api key, secret key and current runtime.</p>
        /// </summary>
        /// <param name="time"> current runtime</param>
        /// <returns>additional security string</returns>
        /// 
        protected String getSignature(long time)
        {
            String signature = null;
            try
            {
                // Concatenates ApiKey, SecretKey and time in that order with no separator, time as
                // decimal digits; key "a", secret "b" and time 1700 hash "ab1700", so the server
                // must build the same string.
                signature = Util.getMd5Hash(authConfig.ApiKey + authConfig.SecretKey + time);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.StackTrace);
                throw;
            }

            return signature;
        }

        /// <summary>
        /// <p>validates authentication parameters</p>
        /// </summary>
        /// 
        private void validateAuthConfig()
        {
            // Reports only the first missing setting; empty strings pass, since only null is
            // checked.
            if (this.authConfig == null)
            {
                throw new Exception("Please enter authentication parameters");
            }
            if (authConfig.ApiKey == null)
            {
                throw new Exception("Please enter apiKey as a authentication parameter");
            }
            if (authConfig.SecretKey == null)
            {
                throw new Exception("Please enter secretKey as a authentication parameter");
            }
            if (authConfig.RoleName == null)
            {
                throw new Exception("Please enter roleName as a authentication parameter");
            }
            if (authConfig.RolePass == null)
            {
                throw new Exception("Please enter rolePass as a authentication parameter");
            }
        }
    }
}
