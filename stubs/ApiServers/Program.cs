// Stand-in for the vendor's REST servers: runs them all on one localhost port.
using System;
using System.Threading;

namespace ApiServers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8085;
            using (var server = new ApiServer(port))
            {
                server.Start();
                Console.WriteLine($"Veltatec API stand-in on http://127.0.0.1:{port} (set VeltatecApiHost to it)");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
