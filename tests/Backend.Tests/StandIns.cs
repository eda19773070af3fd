/*
 * Starts the bank and TDS server programs inside this test process, each on its own loopback port,
 * and exposes their addresses. Each Lazy calls Start at most once, on the first read of BankUrl or
 * SqlConnection.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Backend.Tests
{
    // Starts each stand-in once, as the README does (its Main with a port and its argument), on a
    // background thread of the test run, and waits until its port answers.
    static class StandIns
    {
        public const string PosnetKey = "K3yK3yK3y";

        static readonly Lazy<int> bankPort = new Lazy<int>(() => Start(PosnetBank.Program.Main, PosnetKey));

        /// <summary>
        /// A new GUID in the database path gives each test process an empty file.
        /// </summary>
        static readonly Lazy<int> tdsPort = new Lazy<int>(() => Start(TdsServer.Program.Main, Path.Combine(Path.GetTempPath(), "backend-tests-" + Guid.NewGuid() + ".db")));

        public static string BankUrl
        {
            get { return "http://127.0.0.1:" + bankPort.Value; }
        }

        public static string SqlConnection
        {
            get { return "Data Source=127.0.0.1," + tdsPort.Value + ";User ID=sa;Password=test"; }
        }

        /// <summary>
        /// Binds port 0 to get a free port, releases it and passes it to Main on a background
        /// thread. It then polls every 100 ms and rethrows after the 51st failed connect, about
        /// five seconds.
        /// </summary>
        static int Start(Action<string[]> main, string argument)
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            new Thread(() => main(new[] { port.ToString(), argument })) { IsBackground = true }.Start();
            for (int tries = 0; ; tries++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    return port;
                }
                catch (SocketException)
                {
                    if (tries == 50)
                    {
                        throw;
                    }
                    Thread.Sleep(100);
                }
            }
        }
    }
}
