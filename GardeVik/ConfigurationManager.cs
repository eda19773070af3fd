namespace GardeVik
{
    using System.Collections.Specialized;

    public class ConfigurationManager
    {
        /// <summary>
        /// <p>reads the authentication parameters from the appSettings of the calling program's configuration file</p>
        /// </summary>
        /// <returns>parameters; a key that is not set stays null</returns>
        /// 
        public static AuthConfig getAuthParameters()
        {
            NameValueCollection settings = System.Configuration.ConfigurationManager.AppSettings;
            AuthConfig authConfig = new AuthConfig();
            authConfig.ApiKey = settings["apiKey"];
            authConfig.SecretKey = settings["secretKey"];
            authConfig.RoleName = settings["roleName"];
            authConfig.RolePass = settings["rolePass"];
            return authConfig;
        }
    }
}
