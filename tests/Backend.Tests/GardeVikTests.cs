/*
 * Tests that ServiceClient<P> takes its credentials and signature from appSettings. Each test
 * writes a configuration file, builds a client inside a fresh AppDomain that uses that file
 * through SettingsProbe, and gets back the user name, the password, the signature for time 1700
 * and anything written to standard error. One test expects all four settings to reach the
 * credentials and the signature. The other expects creating the client to throw when rolePass is
 * missing.
 */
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

    // Builds a client in a domain of its own, whose configuration file the test writes, so that
    // nothing else in the test run has read the settings first.
    public class SettingsProbe : MarshalByRefObject
    {
        public string[] Run()
        {
            StringWriter errors = new StringWriter();
            // Standard error is captured so that the first test can check that building the client
            // wrote nothing there.
            Console.SetError(errors);
            TestServiceClient client = new TestServiceClient();
            NetworkCredential credentials = client.Credentials();
            return new[] { credentials.UserName, credentials.Password, client.Signature(1700), errors.ToString() };
        }
    }

    public class GardeVikTests
    {
        static string[] WithSettings(string settings)
        {
            string config = Path.GetTempFileName();
            File.WriteAllText(config, "<configuration><appSettings>" + settings + "</appSettings></configuration>");
            // ApplicationBase is the test's own directory, so the new domain can load this
            // assembly; ConfigurationFile makes that domain read its appSettings from the
            // temporary file.
            AppDomain domain = AppDomain.CreateDomain("settings", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                // SettingsProbe derives from MarshalByRefObject, so Run executes in the new domain
                // and only the string array comes back. An exception thrown there reaches this
                // caller, and the second test depends on that.
                return ((SettingsProbe)domain.CreateInstanceAndUnwrap(typeof(SettingsProbe).Assembly.FullName, typeof(SettingsProbe).FullName)).Run();
            }
            finally
            {
                // The domain is unloaded and the temporary file deleted even when Run throws.
                AppDomain.Unload(domain);
                File.Delete(config);
            }
        }

        const string ApiKeyAndSecret = "<add key='apiKey' value='a'/><add key='secretKey' value='b'/>";

        [Fact]
        public void CredentialsAndSignatureComeFromTheSettings()
        {
            string[] client = WithSettings(ApiKeyAndSecret + "<add key='roleName' value='role'/><add key='rolePass' value='pass'/>");
            Assert.Equal("role", client[0]);
            Assert.Equal("pass", client[1]);
            // MD5 of "ab1700".
            Assert.Equal("36d7b4599e9d98f1e40eb33e652ba240", client[2]);
            // An empty string means nothing was written to standard error while the client was
            // built and used.
            Assert.Equal("", client[3]);
        }

        [Fact]
        public void AMissingSettingIsReportedByTheConstructor()
        {
            // Assert.Throws<Exception> passes only for that exact type, so a subclass such as
            // ConfigurationErrorsException would fail the test.
            Exception e = Assert.Throws<Exception>(() => WithSettings(ApiKeyAndSecret + "<add key='roleName' value='role'/>"));
            Assert.Equal("Please enter rolePass as a authentication parameter", e.Message);
        }
    }
}
