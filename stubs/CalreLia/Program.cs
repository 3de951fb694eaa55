// Stand-in for the CalreLia tax-rule service: serves a catalogue file until Enter is pressed.
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace CalreLia
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Uso: CalreLia.exe catalogo.json [porta]");
                return;
            }

            var porta = args.Length > 1 ? int.Parse(args[1]) : 8095;
            using (var server = new CalreLiaServer(porta))
            {
                server.Grupos.Merge(JArray.Parse(File.ReadAllText(args[0])));
                Console.WriteLine("CalreLia local em " + server.Url + " (Enter encerra).");
                Console.ReadLine();
            }
        }
    }
}
