using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

// The tests share Config.xml in the working directory, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelreNor.Tests
{
    // Runs the library where a client runs it: with the shipped Config.xml in the working directory,
    // and under Mono with a registry of the tests' own instead of the machine's.
    public abstract class WelreNorTest
    {
        // Made-up encoded key values: the checks run on them, and no key can pass.
        protected const string Modulus = "BCDEFGHJKLMN";
        protected const string PublicKey = "KLMNPQRS";

        static WelreNorTest()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string registry = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "test-registry");
            if (Directory.Exists(registry))
                Directory.Delete(registry, true);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
        }

        protected static string NewProductId()
        {
            return Guid.NewGuid().ToString("N");
        }

        protected static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
