using System;
using System.IO;
using System.Linq;
using Veltatec.NFe.Business.BusinessArgs;
using Veltatec.NFe.Client.Helpers;
using Xunit;

namespace Veltatec.NFe.Monitor.Tests
{
    /// <summary>
    /// One round of the service over the ERP database: a pending invoice to authorise, one the
    /// authority refuses, one to cancel and a range of two numbers to void; and what the round
    /// must leave in the database and on disk.
    /// </summary>
    public class Rodada
    {
        private readonly MonitorFixture fixture;
        private readonly string chave, chaveCancelar;
        private readonly int autorizar, rejeitar, cancelar;

        public Rodada(MonitorFixture fixture)
        {
            this.fixture = fixture;
            // A pending invoice (issued in contingency, with its signed XML)
            string xml;
            (chave, autorizar, xml) = fixture.GerarNFe();
            fixture.InserirNota(autorizar, Estados.Contingencia, chave, xml);
            // One whose XML was changed after signing: the authority refuses it
            var (chaveAlterada, numeroAlterado, xmlAlterado) = fixture.GerarNFe();
            rejeitar = numeroAlterado;
            fixture.InserirNota(rejeitar, Estados.Contingencia, chaveAlterada, xmlAlterado.Replace("NOTA FISCAL EMITIDA EM AMBIENTE DE HOMOLOGACAO", "NOTA FISCAL ALTERADA DEPOIS DA ASSINATURA"));
            // One the authority authorised, waiting for its cancellation
            string xmlCancelar;
            (chaveCancelar, cancelar, xmlCancelar) = fixture.GerarNFe();
            var autorizacao = fixture.Servico.AutorizarNFe(new EnviarNFeArgs { Modelo = "55", Serie = "1", Numero = Convert.ToString(cancelar), Chave = chaveCancelar, XmlNFe = xmlCancelar }, fixture.Certificado);
            fixture.InserirNota(cancelar, Estados.ProntaParaEnvioCancelamento, chaveCancelar, xmlCancelar, autorizacao.NFeProcXml.OuterXml, autorizacao.nProt, autorizacao.Mensagem);
            // A range of two numbers never used
            fixture.InserirNota(900, Estados.ProntaParaEnvioInutilizacao);
            fixture.InserirNota(901, Estados.ProntaParaEnvioInutilizacao);
        }

        private string Pasta(string tipo) => Path.Combine(fixture.Pasta, tipo, MonitorFixture.Cnpj, DateTime.Now.ToString("yyyy.MM"));

        private static bool Arquivo(string pasta, string padrao) => Directory.Exists(pasta) && Directory.GetFiles(pasta, padrao).Any();

        /// <summary>
        /// Waits for every invoice to reach its end state and for the DANFE; gives the states and
        /// files when they don't.
        /// </summary>
        public string Aguardar()
        {
            var pronto = MonitorFixture.Aguardar(() =>
                fixture.Estado(autorizar) == Estados.Autorizada &&
                fixture.Estado(rejeitar) == Estados.Rejeitada &&
                fixture.Estado(cancelar) == Estados.Cancelada &&
                fixture.Estado(900) == Estados.Inutilizada &&
                fixture.Estado(901) == Estados.Inutilizada &&
                Arquivo(Pasta("DanfeDestinatario"), "*-" + chave + ".PDF"), 180);
            return pronto ? null : string.Join(" ", new[] { autorizar, rejeitar, cancelar, 900, 901 }.Select(n => n + ":" + fixture.Estado(n)))
                + " " + string.Join(" ", Directory.GetFiles(fixture.Pasta, "*", SearchOption.AllDirectories));
        }

        public void Conferir()
        {
            var autorizada = fixture.Nota(autorizar);
            Assert.Matches("^141[0-9]{12}$", (string)autorizada["NumeroProtocolo"]);
            Assert.Contains("<protNFe", (string)autorizada["XmlProcesso"]);
            Assert.True(Arquivo(Pasta("XmlDestinatario"), "NFe" + MonitorFixture.Cnpj + "-S001-*-" + chave + ".XML"));
            Assert.Equal(1, fixture.Contar("SELECT COUNT(*) FROM TbOpr_Email WHERE EmailSubject = 'NF-e " + chave + "'"));

            Assert.Contains("297", (string)fixture.Nota(rejeitar)["Motivo"]);

            Assert.NotNull(fixture.Nota(cancelar)["NumeroProtocoloCancelamento"]);
            Assert.True(Arquivo(Pasta("XmlDestinatario"), "*-" + chaveCancelar + "-CancEvento.XML"));

            Assert.Contains("<ProcInutNFe", (string)fixture.Nota(900)["XmlInutilizacao"]);
            Assert.True(Arquivo(Pasta("XmlDestinatario"), "*-000000901-InutEvento.XML"));
        }
    }
}
