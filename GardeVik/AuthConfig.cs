namespace GardeVik
{
    /**
 * 
 * Authentication parameters of the GardeVikAPIService clients.
 * 
*/
    public class AuthConfig
    {
        public string ApiKey { get; set; }
        public string SecretKey { get; set; }
        public string RoleName { get; set; }
        public string RolePass { get; set; }
    }
}
