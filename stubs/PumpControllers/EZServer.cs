// Stand-in for the EZ forecourt server: the calls of the EZ client library (stubs/EZClient) as text
// lines "Function arg..." answered "result value...", over the forecourt's deliveries and hoses.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;

namespace PumpControllers
{
    public class EZServer : TcpServer
    {
        public const int OK = 0;
        public const int HANDLE_INVALIDO = 2;
        public const int BLOQUEADO = 3;
        /// <summary>Delivery status of a finished delivery nobody has locked.</summary>
        public const int LIVRE = -1;
        public const int TRAVADO = 1;

        private readonly Forecourt forecourt;

        public EZServer(Forecourt forecourt, int port = 0) : base(port)
        {
            this.forecourt = forecourt;
        }

        protected override void Atender(NetworkStream stream)
        {
            var reader = new StreamReader(stream);
            var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" };
            string linha;
            while ((linha = reader.ReadLine()) != null)
            {
                var partes = linha.Split(' ');
                var args = partes.Skip(1).Select(p => int.TryParse(p, out var i) ? i : 0).ToArray();
                lock (forecourt.Sync)
                    writer.WriteLine(Responder(partes[0], args, partes));
            }
        }

        private string Responder(string funcao, int[] args, string[] partes)
        {
            switch (funcao)
            {
                case "GetDeliveriesCount":
                    return OK + " " + forecourt.Pendentes.Count;
                case "GetDeliveryByOrdinal":
                    return args[0] < 1 || args[0] > forecourt.Pendentes.Count ? HANDLE_INVALIDO.ToString() : OK + " " + forecourt.Pendentes[args[0] - 1].Numero;
                case "GetDeliveryProperties":
                {
                    var a = forecourt.Pendentes.FirstOrDefault(x => x.Numero == args[0]);
                    if (a == null) return HANDLE_INVALIDO.ToString();
                    var cartao = long.TryParse(a.Cartao, out var c) && c <= int.MaxValue ? c : -1;
                    return string.Join(" ", OK, a.Bico.Numero, a.Bico.Bomba, Texto(a.Volume), Texto(a.Preco), Texto(a.Total),
                        a.DataHora.Ticks, a.Bloqueado ? TRAVADO : LIVRE, cartao, Texto(a.Encerrante));
                }
                case "LockDelivery":
                {
                    var a = forecourt.Pendentes.FirstOrDefault(x => x.Numero == args[0]);
                    if (a == null) return HANDLE_INVALIDO.ToString();
                    if (a.Bloqueado) return BLOQUEADO.ToString();
                    a.Bloqueado = true;
                    return OK.ToString();
                }
                case "ClearDelivery":
                    return forecourt.Pendentes.RemoveAll(x => x.Numero == args[0]) == 0 ? HANDLE_INVALIDO.ToString() : OK.ToString();
                case "GetHosesCount":
                    return OK + " " + forecourt.Bicos.Count;
                case "GetHoseByOrdinal":
                    return args[0] < 1 || args[0] > forecourt.Bicos.Count ? HANDLE_INVALIDO.ToString() : OK + " " + forecourt.Bicos[args[0] - 1].Numero;
                case "SetHosePrice":
                {
                    var b = forecourt.GetBico(args[0]);
                    if (b == null) return HANDLE_INVALIDO.ToString();
                    b.Preco = decimal.Parse(partes[2], CultureInfo.InvariantCulture);
                    return OK.ToString();
                }
            }
            return HANDLE_INVALIDO.ToString();
        }

        private static string Texto(decimal valor) => valor.ToString(CultureInfo.InvariantCulture);
    }
}
