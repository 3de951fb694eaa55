using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The boletos' return page (Operacoes/Financeiro/ContasReceber/Boleto/FrmRetornos, opened by the
    /// boletos' list "Retorno" action at its URL): the bank's CNAB 240 return file for a slip of the
    /// Banco do Brasil agreement is sent and settles the slip's title.
    /// </summary>
    [Collection("Operacoes")]
    public class BoletoRetornoPaginasTests
    {
        private const string RETORNOS = "/Operacoes/Financeiro/ContasReceber/Boleto/FrmRetornos.aspx";

        private readonly SiteFixture site;

        public BoletoRetornoPaginasTests(SiteFixture site)
        {
            this.site = site;
            // The payer, the account and its agreement 40 (settlement code 06, CNAB 240) of the remittance test
            new BoletoRemessaPaginasTests(site);
            // The cash payment term the receipt is made in; title 000124 of 150.00 (cost centre 11), its slip issued (its nosso número as the remittance writes it: agreement
            // and document) and already sent
            OperacoesPaginasTests.Executar("SET SESSION sql_mode = ''", "SET SESSION foreign_key_checks = 0",
                "INSERT IGNORE INTO TbCad_FinanceiroDocumentoSituacao (cDocumentoSituacao, Descricao, Liquidado) VALUES (2, 'LIQUIDADO', 1)",
                "INSERT IGNORE INTO TbCad_FinanceiroCentroCusto (cCentroCusto, Descricao) VALUES (11, 'RECEBIMENTOS')",
                "INSERT IGNORE INTO TbCad_FinanceiroMeioPagamento (cMeioPagamento, Descricao, Dinheiro, Prazo) VALUES (1, 'DINHEIRO', 1, 0)",
                "INSERT IGNORE INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, cMeioPagamento, Descricao, QtdeParcelas, DiasEntreParcelas, UsaMaxParcelas, Venda) VALUES (1, 1, 'A VISTA', 1, 0, 0, 1)",
                "INSERT IGNORE INTO TbFin_DocumentoContratoReceber (cDocumentoContratoReceber, cEmpresa, cCliente, QuantidadeParcelas, ValorTotal, ValorPorParcela, DataEmissao, HoraEmissao, " +
                "DataVencimento, HoraVencimento, cDocumentoSituacao, Persisted) VALUES (71, 1, 30, 1, 150.00, 150.00, '2026-11-20', '10:00:00', '2027-01-10', '10:00:00', 1, 1)",
                "INSERT IGNORE INTO TbFin_DocumentoParcelaReceber (cDocumentoParcelaReceber, cEmpresa, cDocumentoContratoReceber, Parcela, ValorCapitalTotal, ValorRestante, DataEmissao, HoraEmissao, " +
                "DataVencimento, HoraVencimento, cDocumentoSituacao, NumeroDocumento, cCentroCusto, cOperacaoGeradora, Persisted) VALUES (71, 1, 71, 1, 150.00, 150.00, '2026-11-20', '10:00:00', '2027-01-10', '10:00:00', 1, '000124', 11, 70, 1)",
                "INSERT IGNORE INTO TbFin_BoletoParcelaReceber (cDocumentoParcelaReceber, cDocumentoContratoReceber, cEmpresa, cCedente, NossoNumero, IsEnviadoRemessa, IsRemessaAlteracao, IsRemessaBaixa, Persisted) " +
                "VALUES (71, 71, 1, 40, '12345670000000124', 1, 0, 0, 1)");
        }

        /// <summary>A 240-position record: its start, then values at their (0-based) positions.</summary>
        private static string Registro(string inicio, params (int Posicao, string Valor)[] campos)
        {
            var linha = new StringBuilder(inicio.PadRight(240));
            foreach (var campo in campos)
                linha.Remove(campo.Posicao, campo.Valor.Length).Insert(campo.Posicao, campo.Valor);
            return linha.ToString();
        }

        /// <summary>Opens the page, chooses agreement 40 and sends the file with "Efetivar Retorno".</summary>
        private Navegador Efetivar(byte[] arquivo)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            navegador.Abrir(RETORNOS);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtCedente")] = "40";
            var botao = Regex.Match(navegador.Html, "__doPostBack\\(&#39;([^&]*)&#39;[^>]*>Efetivar Retorno<");
            Assert.True(botao.Success, "the page has its Efetivar Retorno button");
            navegador.Anexar(RETORNOS, botao.Groups[1].Value, campos, PaginaCadastro.Controle(navegador, "fileUploadRetorno"), "CB0101.RET", arquivo);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            return navegador;
        }

        [Fact]
        public void RetornoDeLiquidacaoLiquidaOTitulo()
        {
            // The bank's return: segment T (settlement 06 of the slip, its document, due date and value, no fees)
            // and segment U (150.00 paid on 10/12/2026, credited on 11/12/2026)
            var arquivo = string.Join("\r\n",
                Registro("00100000"), Registro("00100011T01"),
                Registro("0010001300001T 06", (37, "12345670000000124"), (58, "000124"), (73, "10012027"), (81, "000000000015000"), (198, "000000000000000")),
                Registro("0010001300002U 06", (77, "000000000015000"), (92, "000000000015000"), (137, "10122026"), (145, "11122026")),
                Registro("00100015", (17, "000004")), Registro("00199999", (17, "000001000006"))) + "\r\n";

            var navegador = Efetivar(Encoding.ASCII.GetBytes(arquivo));

            Assert.Contains("Retorno processado com sucesso.", navegador.Scripts);
            // The title is settled; the return holds the file and its settled value
            Assert.Equal(2L, Convert.ToInt64(OperacoesPaginasTests.Consultar("SELECT cDocumentoSituacao FROM TbFin_DocumentoParcelaReceber WHERE cDocumentoParcelaReceber = 71").Single()[0]));
            var retorno = OperacoesPaginasTests.Consultar("SELECT ValorLiquidado, ValorArquivo, ArquivoNome FROM TbFin_BoletoRetorno WHERE cCedente = 40").Single();
            Assert.Equal(new object[] { 150m, 150m, "CB0101.RET" }, new[] { Convert.ToDecimal(retorno[0]), Convert.ToDecimal(retorno[1]), retorno[2] });
        }

        [Fact]
        public void ArquivoVazioERecusado()
        {
            var navegador = Efetivar(new byte[0]);

            Assert.Contains("Selecione um arquivo retorno válido.", navegador.Scripts);
        }
    }
}
