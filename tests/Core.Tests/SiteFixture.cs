using SiteStub;
using System;
using System.Net;
using System.Net.Sockets;
using Xunit;

// The tests share the config folder (settings, cookies) and the stand-in site, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Core.Tests
{
    /// <summary>
    /// The stand-in site on a free loopback port, with BILI_HOST pointed at it.
    /// </summary>
    public sealed class SiteFixture : IDisposable
    {
        private readonly SiteServer server = new SiteServer();

        public SiteFixture()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Environment.SetEnvironmentVariable("BILI_HOST", server.Start(port));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("BILI_HOST", null);
            server.Dispose();
        }
    }

    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }
}
