using System;
using System.IO;
using System.Linq;
using Veltatec.NFe.Business.BusinessArgs;
using Veltatec.NFe.Client.Helpers;
using Xunit;

namespace Veltatec.NFe.Monitor.Tests
{
    /// <summary>
    /// The monitor started with no arguments: the service host runs its round over the ERP
    /// database and the SEFAZ stand-in until it is stopped.
    /// </summary>
    [Collection(MonitorCollection.Nome)]
    public class ServicoTests
    {

        private readonly MonitorFixture fixture;

        public ServicoTests(MonitorFixture fixture)
        {
            this.fixture = fixture;
        }

        private string Pasta(string tipo) => Path.Combine(fixture.Pasta, tipo, MonitorFixture.Cnpj, DateTime.Now.ToString("yyyy.MM"));

        private static bool Arquivo(string pasta, string padrao) => Directory.Exists(pasta) && Directory.GetFiles(pasta, padrao).Any();

        [Fact]
        public void ServicoAutorizaCancelaInutilizaERegistraRejeicao()
        {
            // A pending invoice (issued in contingency, with its signed XML)
            var (chave, autorizar, xml) = fixture.GerarNFe();
            fixture.InserirNota(autorizar, Estados.Contingencia, chave, xml);
            // One whose XML was changed after signing: the authority refuses it
            var (chaveAlterada, rejeitar, xmlAlterado) = fixture.GerarNFe();
            fixture.InserirNota(rejeitar, Estados.Contingencia, chaveAlterada, xmlAlterado.Replace("NOTA FISCAL EMITIDA EM AMBIENTE DE HOMOLOGACAO", "NOTA FISCAL ALTERADA DEPOIS DA ASSINATURA"));
            // One the authority authorised, waiting for its cancellation
            var (chaveCancelar, cancelar, xmlCancelar) = fixture.GerarNFe();
            var autorizacao = fixture.Servico.AutorizarNFe(new EnviarNFeArgs { Modelo = "55", Serie = "1", Numero = Convert.ToString(cancelar), Chave = chaveCancelar, XmlNFe = xmlCancelar }, fixture.Certificado);
            fixture.InserirNota(cancelar, Estados.ProntaParaEnvioCancelamento, chaveCancelar, xmlCancelar, autorizacao.NFeProcXml.OuterXml, autorizacao.nProt, autorizacao.Mensagem);
            // A range of two numbers never used
            fixture.InserirNota(900, Estados.ProntaParaEnvioInutilizacao);
            fixture.InserirNota(901, Estados.ProntaParaEnvioInutilizacao);

            using (var monitor = fixture.Iniciar())
            {
                var pronto = MonitorFixture.Aguardar(() =>
                    fixture.Estado(autorizar) == Estados.Autorizada &&
                    fixture.Estado(rejeitar) == Estados.Rejeitada &&
                    fixture.Estado(cancelar) == Estados.Cancelada &&
                    fixture.Estado(900) == Estados.Inutilizada &&
                    fixture.Estado(901) == Estados.Inutilizada &&
                    Arquivo(Pasta("DanfeDestinatario"), "*-" + chave + ".PDF"), 180);
                Assert.True(pronto, string.Join(" ", new[] { autorizar, rejeitar, cancelar, 900, 901 }.Select(n => n + ":" + fixture.Estado(n)))
                    + " " + string.Join(" ", Directory.GetFiles(fixture.Pasta, "*", SearchOption.AllDirectories)) + "\n" + monitor.Saida);
                Assert.True(monitor.Parar(), monitor.Saida);
                Assert.Contains("Tarefa Autorização da NF-e parada", monitor.Saida);
            }

            var autorizada = fixture.Nota(autorizar);
            Assert.Matches("^141[0-9]{12}$", (string)autorizada["NumeroProtocolo"]);
            Assert.Contains("<protNFe", (string)autorizada["XmlProcesso"]);
            Assert.True(Arquivo(Pasta("XmlDestinatario"), "NFe" + MonitorFixture.Cnpj + "-S001-*-" + chave + ".XML"));
            Assert.Equal(1, fixture.Contar("SELECT COUNT(*) FROM TbOpr_Email WHERE EmailSubject = 'NF-e " + chave + "'"));

            Assert.Contains("297", (string)fixture.Nota(rejeitar)["Motivo"]);

            var cancelada = fixture.Nota(cancelar);
            Assert.NotNull(cancelada["NumeroProtocoloCancelamento"]);
            Assert.True(Arquivo(Pasta("XmlDestinatario"), "*-" + chaveCancelar + "-CancEvento.XML"));

            Assert.Contains("<ProcInutNFe", (string)fixture.Nota(900)["XmlInutilizacao"]);
            Assert.True(Arquivo(Pasta("XmlDestinatario"), "*-000000901-InutEvento.XML"));
        }
    }
}
