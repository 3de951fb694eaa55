// Stand-in for a CompanyTec (or Hiro) pump controller on TCP: the "(body[checksum])" text protocol
// of deliveries (&A, &A67 with attendant identification, &I, &LR), prices (&U) and attendant
// cards (?A80, ?I88, ?LF, ?F27G, ?FFFA), answered from the forecourt's state.
using System;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace PumpControllers
{
    public class CompanyTecServer : TcpServer
    {
        private const string SEM_CARTAO = "0000000000000000";
        private readonly Forecourt forecourt;

        public CompanyTecServer(Forecourt forecourt, int port = 0) : base(port)
        {
            this.forecourt = forecourt;
        }

        protected override void Atender(NetworkStream stream)
        {
            var buffer = new byte[1024];
            var recebido = new StringBuilder();
            int n;
            while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                recebido.Append(Encoding.ASCII.GetString(buffer, 0, n));
                int fim;
                while ((fim = recebido.ToString().IndexOf(')')) >= 0)
                {
                    var quadro = recebido.ToString(0, fim + 1);
                    recebido.Remove(0, fim + 1);
                    var inicio = quadro.IndexOf('(');
                    string resposta;
                    lock (forecourt.Sync)
                        resposta = Responder(quadro.Substring(inicio + 1, quadro.Length - inicio - 2));
                    if (resposta != null)
                    {
                        var bytes = Encoding.ASCII.GetBytes(resposta);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
        }

        /// <summary>
        /// The reply to one command, or null for the commands that get none (&amp;I, ?I88).
        /// </summary>
        private string Responder(string comando)
        {
            if (comando == "&A" || comando == "&A67")
            {
                var a = forecourt.Pendentes.FirstOrDefault();
                if (a == null) return "(0)";
                return comando == "&A" ? Quadro(Registro(a)) : Quadro("F" + Registro(a) + (a.Cartao ?? SEM_CARTAO) + "0000" + "00");
            }
            if (comando == "&I")
            {
                if (forecourt.Pendentes.Count > 0) forecourt.Pendentes.RemoveAt(0);
                return null;
            }
            if (comando.StartsWith("&LR"))
            {
                var numero = int.Parse(comando.Substring(3, 4));
                var a = forecourt.Historico.FirstOrDefault(x => x.Numero % 10000 == numero);
                return a == null ? "(0)" : Quadro(Registro(a));
            }
            if (comando.StartsWith("&U"))
            {
                var bico = comando.Substring(2, 2);
                var b = forecourt.GetBico(int.Parse(bico));
                if (b == null) return "(U?b)";
                b.Preco = int.Parse(comando.Substring(6, 4).Trim()) / 100m;
                return "(U" + bico + ")";
            }
            if (comando == "?A80")
            {
                if (forecourt.CartoesLidos.Count == 0) return "(0)";
                var c = forecourt.CartoesLidos.Peek();
                return Quadro("A" + c.Cartao + c.Bico.Numero.ToString("D2") + c.DataHora.ToString("MMddHHmm") + "000000");
            }
            if (comando == "?I88")
            {
                if (forecourt.CartoesLidos.Count > 0) forecourt.CartoesLidos.Dequeue();
                return null;
            }
            if (comando.StartsWith("?LF"))
            {
                var slot = int.Parse(comando.Substring(3, 6));
                var cartao = slot < forecourt.Cartoes.Count ? forecourt.Cartoes[slot] : null;
                return Quadro("LF" + slot.ToString("D6") + forecourt.Cartoes.Count.ToString("D6") + (cartao ?? SEM_CARTAO) + new string('0', 18));
            }
            if (comando.StartsWith("?F27G"))
                return Quadro("FG" + forecourt.GravarCartao(comando.Substring(5, 16)).ToString("D6") + new string('0', 40));
            if (comando.StartsWith("?FFFA"))
            {
                var slot = int.Parse(comando.Substring(23, 6));
                forecourt.ApagarCartao(slot);
                return Quadro("FA" + slot.ToString("D6") + new string('0', 40));
            }
            return "(?)";
        }

        /// <summary>
        /// The 48 characters of a delivery: money (2 decimals), volume (3), unit price (3), the status
        /// byte telling those decimals, nozzle, day, hour, minute, month, number, totaliser (2), reserve.
        /// </summary>
        private static string Registro(Abastecimento a)
        {
            return Digitos(a.Total, 2, 6) + Digitos(a.Volume, 3, 6) + Digitos(a.Preco, 3, 4) + "3E" + "0000"
                + a.Bico.Numero.ToString("D2") + a.DataHora.ToString("ddHHmmMM", CultureInfo.InvariantCulture)
                + (a.Numero % 10000).ToString("D4") + Digitos(a.Encerrante, 2, 10) + "00";
        }

        private static string Digitos(decimal valor, int decimais, int tamanho)
        {
            var inteiro = (long)Math.Round(valor * (decimal)Math.Pow(10, decimais), MidpointRounding.AwayFromZero);
            return (inteiro % (long)Math.Pow(10, tamanho)).ToString("D" + tamanho);
        }

        private static string Quadro(string corpo) => "(" + corpo + Checksum(corpo) + ")";

        /// <summary>
        /// The last two hex digits of the sum of the bytes, as the controller writes them.
        /// </summary>
        public static string Checksum(string corpo)
        {
            var soma = Encoding.ASCII.GetBytes(corpo).Sum(b => (int)b).ToString("X");
            return soma.Length > 2 ? soma.Substring(soma.Length - 2) : soma;
        }
    }
}
