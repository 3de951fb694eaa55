// Stand-in for the SEFAZ NF-e web services: runs the local server until Enter is pressed.
using System;

namespace Sefaz
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var porta = args.Length > 0 ? int.Parse(args[0]) : 18543;
            using (var server = new SefazServer(porta))
            {
                Console.WriteLine("SEFAZ local em " + server.Url + " (Enter encerra).");
                Console.ReadLine();
            }
        }
    }
}
