// Stand-in for the TEF Dial standard manager (GP): runs it on an exchange folder for one card.
using System;
using System.Threading;

namespace TefDial
{
    public static class Program
    {
        /// <summary>Arguments: exchange folder, card number, card limit.</summary>
        public static void Main(string[] args)
        {
            using (var gp = new GerenciadorPadrao(args[0], args[1], decimal.Parse(args[2], System.Globalization.CultureInfo.InvariantCulture)))
            {
                gp.Iniciar();
                Console.WriteLine($"TEF Dial manager on {args[0]} (set OpenAC.Net.TEF.Diretorio to it)");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
