using System;
using System.IO;
using System.Net;
using System.Web.Services;
using System.Web.Services.Protocols;
using GardeVik;
using Xunit;

namespace Backend.Tests
{
    [WebServiceBinding(Name = "Test")]
    public class TestPort : SoapHttpClientProtocol
    {
    }

    // Reaches the protected members, as the API's service clients do.
    public class TestServiceClient : ServiceClient<TestPort>
    {
        public NetworkCredential Credentials()
        {
            TestPort port = new TestPort();
            configureNetworkCredentials(port);
            return (NetworkCredential)port.Credentials;
        }

        public string Signature(long time)
        {
            return getSignature(time);
        }
    }

    // Builds a client in a domain of its own, whose configuration file lacks rolePass.
    public class MissingSettingProbe : MarshalByRefObject
    {
        public string ConstructorErrors()
        {
            StringWriter errors = new StringWriter();
            Console.SetError(errors);
            new TestServiceClient();
            return errors.ToString();
        }
    }

    public class GardeVikTests
    {
        [Fact]
        public void CredentialsAndSignatureComeFromTheSettings()
        {
            TestServiceClient client = new TestServiceClient();
            NetworkCredential credentials = client.Credentials();
            Assert.Equal("role", credentials.UserName);
            Assert.Equal("pass", credentials.Password);
            // MD5 of "ab1700".
            Assert.Equal("36d7b4599e9d98f1e40eb33e652ba240", client.Signature(1700));
        }

        [Fact]
        public void AMissingSettingIsReportedByTheConstructor()
        {
            string config = Path.GetTempFileName();
            File.WriteAllText(config, "<configuration><appSettings><add key='apiKey' value='a'/><add key='secretKey' value='b'/><add key='roleName' value='role'/></appSettings></configuration>");
            AppDomain domain = AppDomain.CreateDomain("missing", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                MissingSettingProbe probe = (MissingSettingProbe)domain.CreateInstanceAndUnwrap(typeof(MissingSettingProbe).Assembly.FullName, typeof(MissingSettingProbe).FullName);
                Assert.Contains("validateAuthConfig", probe.ConstructorErrors());
            }
            finally
            {
                AppDomain.Unload(domain);
                File.Delete(config);
            }
        }
    }
}
