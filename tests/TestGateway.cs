using Stubs.Gateway;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// The tests share files, the console and environment variables, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOLNOTEC.Tests
{
    /// <summary>
    /// Starts the gateway stand-in on the sample data, with the key and login the tests use.
    /// </summary>
    internal static class TestGateway
    {
        public const string Key = "k3y", User = "admin", Password = "secret";
        public const string Porch = "64f1a0c2e01b7d3a90000101", Garage = "64f1a0c2e01b7d3a90000102", Yard = "64f1a0c2e01b7d3a90000103";

        public static GatewayServer Start(int port = 0) => GatewayServer.Start(Path.Combine(AppContext.BaseDirectory, "sample-data.json"), port, Key, User, Password);

        /// <summary>
        /// A loopback port where nothing answers.
        /// </summary>
        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Waits until the condition holds, for at most the given seconds.
        /// </summary>
        public static bool Eventually(Func<bool> condition, double seconds = 5)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end) return false;
                Thread.Sleep(100);
            }
            return true;
        }
    }
}
