// Stand-in for the fuel-pump controllers: runs the CompanyTec/Hiro controller and the EZ forecourt
// server on localhost over one forecourt. Lines on the standard input (or --abastecer arguments)
// play the pumps: "abastecer <bico> <litros> [cartao]", "cartao <bico> <cartao>".
using System;
using System.Globalization;
using System.Threading;

namespace PumpControllers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int companyTecPort = 2001, ezPort = 5123;
            var forecourt = new Forecourt(4, 5.89m);
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--companytec") companyTecPort = int.Parse(args[i + 1]);
                else if (args[i] == "--ez") ezPort = int.Parse(args[i + 1]);
                else if (args[i] == "--abastecer") Executar(forecourt, ("abastecer " + args[i + 1].Replace(':', ' ')).Split(' '));
            }
            using (var companyTec = new CompanyTecServer(forecourt, companyTecPort))
            using (var ez = new EZServer(forecourt, ezPort))
            {
                companyTec.Start();
                ez.Start();
                Console.WriteLine($"CompanyTec/Hiro controller on 127.0.0.1:{companyTec.Port}, EZ server on 127.0.0.1:{ez.Port}");
                string linha;
                while ((linha = Console.ReadLine()) != null)
                {
                    try { Executar(forecourt, linha.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)); }
                    catch (Exception ex) { Console.WriteLine(ex.Message); }
                }
                Thread.Sleep(Timeout.Infinite);
            }
        }

        private static void Executar(Forecourt forecourt, string[] comando)
        {
            if (comando.Length >= 3 && comando[0] == "abastecer")
            {
                var a = forecourt.Abastecer(int.Parse(comando[1]), decimal.Parse(comando[2], CultureInfo.InvariantCulture), comando.Length > 3 ? comando[3] : null);
                Console.WriteLine($"Abastecimento {a.Numero}: bico {a.Bico.Numero:D2}, {a.Volume} L x {a.Preco} = {a.Total}, encerrante {a.Encerrante}");
            }
            else if (comando.Length == 3 && comando[0] == "cartao")
                forecourt.ApresentarCartao(int.Parse(comando[1]), comando[2]);
        }
    }
}
