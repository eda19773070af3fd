// A service client built on ServiceClient<P> with the settings of App.config: it configures a
// SOAP client's credentials and prints the user name and the signature for the current time.
// Nothing here calls a server.
using System;
using System.Net;
using System.Web.Services;
using System.Web.Services.Protocols;
using GardeVik;

// The shape of a generated SOAP proxy; its server is never called here.
[WebServiceBinding(Name = "DemoService")]
class DemoServicePort : SoapHttpClientProtocol
{
}

class DemoServiceClient : ServiceClient<DemoServicePort>
{
    public void Show()
    {
        DemoServicePort client = new DemoServicePort();
        configureNetworkCredentials(client);
        Console.WriteLine("user name: " + ((NetworkCredential)client.Credentials).UserName);
        long time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        Console.WriteLine("signature at " + time + ": " + getSignature(time));
    }

    static void Main()
    {
        new DemoServiceClient().Show();
    }
}
