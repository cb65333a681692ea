// Stands in for the video site's API, media and QR-login servers, for local runs and tests.
using System;
using System.Threading;

namespace SiteStub
{
    /// <summary>
    /// dotnet run --project stubs/SiteStub -- [port]: serves on 127.0.0.1:port (5080 by default)
    /// and prints its base address, for BILI_HOST; Ctrl+C stops it.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (ManualResetEventSlim stopped = new ManualResetEventSlim())
            using (SiteServer server = new SiteServer())
            {
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stopped.Set();
                };
                Console.WriteLine(server.Start(args.Length > 0 ? int.Parse(args[0]) : 5080));
                stopped.Wait();
            }
        }
    }
}
