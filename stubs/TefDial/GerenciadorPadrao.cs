// Stand-in for the TEF Dial standard manager (GP) and the card network behind it: it watches the
// exchange folder's REQ for "IntPos.001", acknowledges each request with "IntPos.Sts" in RESP and
// answers a sale (CRT) with "IntPos.001" in RESP. The card presented has a credit limit: a sale is
// approved while the limit left (less the sales approved and not cancelled) covers it, and declined
// otherwise; a confirmation (CNF) settles an approved sale, a cancellation (NCN) gives its amount back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TefDial
{
    public class GerenciadorPadrao : IDisposable
    {
        private readonly string req, resp;
        private readonly string cartao;
        private readonly CancellationTokenSource fim = new CancellationTokenSource();
        private readonly Dictionary<string, decimal> pendentes = new Dictionary<string, decimal>();
        private decimal limite;
        private int nsu, autorizacao;

        public string Rede { get; set; } = "REDE";
        public string Bandeira { get; set; } = "VISA";

        /// <summary>The limit left on the card: its limit less what is approved and not cancelled.</summary>
        public decimal Disponivel => limite - pendentes.Values.Sum();

        public GerenciadorPadrao(string diretorio, string cartao, decimal limite)
        {
            req = Path.Combine(diretorio, "REQ");
            resp = Path.Combine(diretorio, "RESP");
            Directory.CreateDirectory(req);
            Directory.CreateDirectory(resp);
            this.cartao = cartao;
            this.limite = limite;
        }

        public void Iniciar()
        {
            Task.Run(async () =>
            {
                var arquivo = Path.Combine(req, "IntPos.001");
                while (!fim.IsCancellationRequested)
                {
                    if (File.Exists(arquivo))
                    {
                        var campos = File.ReadAllLines(arquivo).Where(l => l.Length > 10)
                            .GroupBy(l => l.Substring(0, 7)).ToDictionary(g => g.Key, g => g.First().Substring(10));
                        File.Delete(arquivo);
                        Escrever("IntPos.Sts", campos["000-000"], campos["001-000"]);
                        Atender(campos);
                    }
                    await Task.Delay(50);
                }
            });
        }

        private void Atender(Dictionary<string, string> campos)
        {
            var id = campos["001-000"];
            switch (campos["000-000"])
            {
                case "CRT":
                    var valor = decimal.Parse(campos["003-000"]) / 100;
                    if (valor <= 0 || valor > Disponivel)
                    {
                        Escrever("IntPos.001", "CRT", id, "003-000 = " + campos["003-000"], "009-000 = FF", "030-000 = TRANSACAO NEGADA - LIMITE INSUFICIENTE");
                        return;
                    }
                    var nsuSale = (++nsu).ToString("D6");
                    pendentes[nsuSale] = valor;
                    var pan = cartao.Substring(0, 6) + new string('*', cartao.Length - 10) + cartao.Substring(cartao.Length - 4);
                    Escrever("IntPos.001", "CRT", id, "002-000 = " + campos["002-000"], "003-000 = " + campos["003-000"], "009-000 = 0",
                        "010-000 = " + Rede, "011-000 = 10", "012-000 = " + nsuSale, "013-000 = " + (++autorizacao).ToString("D6"),
                        "018-000 = 1", "027-000 = " + nsuSale, "030-000 = TRANSACAO APROVADA", "040-000 = " + Bandeira, "740-000 = " + pan,
                        "028-000 = 2", "029-001 = \"" + Rede + " - " + Bandeira + "\"", "029-002 = \"VALOR: " + valor.ToString("0.00") + " NSU: " + nsuSale + "\"");
                    return;
                case "CNF":
                    if (pendentes.TryGetValue(campos["012-000"], out var confirmado))
                    {
                        limite -= confirmado;
                        pendentes.Remove(campos["012-000"]);
                    }
                    return;
                case "NCN":
                    pendentes.Remove(campos["012-000"]);
                    return;
            }
        }

        private void Escrever(string nome, string header, string id, params string[] campos)
        {
            var tmp = Path.Combine(resp, nome + ".tmp");
            File.WriteAllLines(tmp, new[] { "000-000 = " + header, "001-000 = " + id }.Concat(campos).Concat(new[] { "999-999 = 0" }));
            File.Delete(Path.Combine(resp, nome));
            File.Move(tmp, Path.Combine(resp, nome));
        }

        public void Dispose() => fim.Cancel();
    }
}
