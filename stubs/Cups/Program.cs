// Stand-in for the CUPS print server (cupsd), run on its own: Cups.exe [port] [folder].
using System;
using System.Threading;

namespace Cups
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var porta = args.Length > 0 ? int.Parse(args[0]) : CupsServer.PortaPadrao;
            using (var servidor = new CupsServer(porta, args.Length > 1 ? args[1] : null))
            {
                Console.WriteLine($"Impressora {CupsServer.Impressora} em {servidor.Url} (CUPS_SERVER=127.0.0.1:{porta})");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
