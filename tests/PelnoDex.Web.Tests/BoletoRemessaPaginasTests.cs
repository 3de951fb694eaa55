using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using MySql.Data.MySqlClient;
using Tests.Shared;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The boletos' remittance page (Operacoes/Financeiro/ContasReceber/Boleto/FrmRemessas), opened
    /// from the receivable boletos' list as its "Remessa" action opens it: the slips of a Banco do
    /// Brasil account are searched into a new remittance, its file generated (CNAB 240) and
    /// downloaded.
    /// </summary>
    [Collection("Operacoes")]
    public class BoletoRemessaPaginasTests
    {
        private const string BOLETOS = "/Operacoes/Financeiro/ContasReceber/Boleto/FrmBoletos.aspx?Q=1&TabId=tabPanelPrincipal&PageId=233";

        private readonly SiteFixture site;

        public BoletoRemessaPaginasTests(SiteFixture site)
        {
            this.site = site;
            Executar(
                // The company's address; the payer, a customer with his address in Curitiba
                "INSERT IGNORE INTO TbCad_UF (cUF, Nome, UF, Sistema) VALUES (41, 'PARANA', 'PR', 1)",
                "INSERT IGNORE INTO TbCad_Municipio (cMunicipio, Nome, UF, cUF, Sistema) VALUES (4106902, 'CURITIBA', 'PR', 41, 1)",
                "INSERT IGNORE INTO TbCad_Bairro (cBairro, Nome) VALUES (1, 'CENTRO')",
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (30, 'JOAO PAGADOR', '52998224725', 'F')",
                "INSERT IGNORE INTO TbCad_PessoaFisica (cPessoa) VALUES (30)",
                "INSERT IGNORE INTO TbCad_PessoaEndereco (cEndereco, cPessoa, CEP, Descricao, Numero, cMunicipio, cBairro, Padrao) VALUES " +
                "(30, 30, '80040000', 'RUA DO PAGADOR', '40', 4106902, 1, 1), (1, 1, '80020310', 'RUA XV DE NOVEMBRO', '100', 4106902, 1, 1)",
                "INSERT IGNORE INTO TbCad_Cliente (cCliente, cPessoa) VALUES (30, 30)",
                // The company's Banco do Brasil account and its slip agreement (wallet 17, CNAB 240, its movement codes);
                // a second agreement on it without them
                "INSERT IGNORE INTO TbCad_FinanceiroBanco (cBanco, Descricao) VALUES (1, 'BANCO DO BRASIL')",
                "INSERT IGNORE INTO TbCad_FinanceiroContaBancaria (cContaBancaria, Descricao, cBanco, Agencia, NumeroConta, cEmpresa, Ativo) VALUES (40, 'CONTA BB', 1, '1234-5', '12345678-9', 1, 1)",
                "INSERT IGNORE INTO TbCad_FinanceiroCedente (cCedente, cContaBancaria, Carteira, CobrancaRegistrada, NumeroConvenio, Instrucao, CodigoRemessa, DiasProtesto, " +
                "CodigoRetornoMovimentoLiquidacao, CodigoRetornoMovimentoInclusao, CodigoRetornoMovimentoAlteracao, CodigoRetornoMovimentoBaixa, Layout, VersaoRemessa, VersaoLoteRemessa) VALUES " +
                "(40, 40, '17', 1, '1234567', '', 5, 0, '06', '01', '31', '02', 0, '083', '042'), (41, 40, '17', 1, '1234567', '', 1, 0, '06', NULL, NULL, NULL, 0, '083', '042')",
                "INSERT IGNORE INTO TbCad_FinanceiroDocumentoSituacao (cDocumentoSituacao, Descricao) VALUES (1, 'ABERTO')",
                // The receivable title: document 000123, one installment of 150.00 due on 10/01/2027, open, with its slip
                "INSERT IGNORE INTO TbOpr_Operacao (cOperacao, cEmpresa, cUsuario, Descricao, Data, Hora) VALUES (70, 1, 1, 'CONTAS A RECEBER', '2026-12-01', '10:00:00')",
                "INSERT IGNORE INTO TbFin_DocumentoContratoReceber (cDocumentoContratoReceber, cEmpresa, cCliente, QuantidadeParcelas, ValorTotal, ValorPorParcela, DataEmissao, HoraEmissao, " +
                "DataVencimento, HoraVencimento, cDocumentoSituacao, Persisted) VALUES (70, 1, 30, 1, 150.00, 150.00, '2026-12-01', '10:00:00', '2027-01-10', '10:00:00', 1, 1)",
                "INSERT IGNORE INTO TbFin_DocumentoParcelaReceber (cDocumentoParcelaReceber, cEmpresa, cDocumentoContratoReceber, Parcela, ValorCapitalTotal, ValorRestante, DataEmissao, HoraEmissao, " +
                "DataVencimento, HoraVencimento, cDocumentoSituacao, NumeroDocumento, cOperacaoGeradora, Persisted) VALUES (70, 1, 70, 1, 150.00, 150.00, '2026-12-01', '10:00:00', '2027-01-10', '10:00:00', 1, '000123', 70, 1)",
                "INSERT IGNORE INTO TbFin_BoletoParcelaReceber (cDocumentoParcelaReceber, cDocumentoContratoReceber, cEmpresa, cCedente, IsEnviadoRemessa, IsRemessaAlteracao, IsRemessaBaixa, Persisted) " +
                "VALUES (70, 70, 1, 40, 0, 0, 0, 1)");
        }

        private static void Executar(params string[] statements)
        {
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Database={SiteFixture.DATABASE};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            {
                connection.Open();
                foreach (var sql in new[] { "SET SESSION sql_mode = ''", "SET SESSION foreign_key_checks = 0" }.Concat(statements))
                    using (var command = new MySqlCommand(sql, connection))
                        command.ExecuteNonQuery();
            }
        }

        /// <summary>The post-back name of the page's button with the given text (the page makes its buttons without ids).</summary>
        private static string Botao(Navegador navegador, string texto)
        {
            var botao = Regex.Match(navegador.Html, "__doPostBack\\(&#39;([^&]*)&#39;[^>]*>" + texto + "<");
            Assert.True(botao.Success, texto + " is on the page");
            return botao.Groups[1].Value;
        }

        /// <summary>
        /// Logs in, opens the boletos' list as its menu entry does and, by its "Remessa" action, the
        /// remittance page in the tab it adds; there the given agreement's slips are searched.
        /// </summary>
        private Navegador Buscar(string cedente, out string remessas)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            navegador.Abrir(BOLETOS);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            navegador.Clicar(BOLETOS, PaginaCadastro.Controle(navegador, "menuRemessa"), PaginaCadastro.Campos(navegador));
            var aba = Regex.Match(navegador.Html, @"addTab\([^,]*, '[^']*', '[^']*', 'https?://[^/]*([^']*)'");
            Assert.True(aba.Success, "the list opens the remittance page");
            remessas = aba.Groups[1].Value;
            navegador.Abrir(remessas);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);

            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtCedente")] = cedente;
            // the titles issued in December 2026
            campos[PaginaCadastro.Controle(navegador, "txtDataEmissaoInicial")] = "2026-12-01";
            campos[PaginaCadastro.Controle(navegador, "txtDataEmissaoFinal")] = "2026-12-31";
            navegador.Clicar(remessas, Botao(navegador, "Buscar Boletos para Remessa"), campos);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            return navegador;
        }

        [Fact]
        public void ArquivoDeRemessaDoBoletoDoTitulo()
        {
            var navegador = Buscar("40", out string remessas);
            Assert.Contains("Remessa gerada com sucesso.", navegador.Scripts);

            // "Gerar Remessa" with the new remittance's slip selected (as the page preselects it), then its download
            var item = OperacoesPaginasTests.Consultar("SELECT cBoletoRemessaItem FROM TbFin_BoletoRemessaItem I INNER JOIN TbFin_BoletoRemessa R ON R.cBoletoRemessa = I.cBoletoRemessa " +
                "WHERE R.cCedente = 40").Single()[0];
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "rowSelectionModelGridPanel_consultaRemessaDetalhes")] = item + "|";
            navegador.Clicar(remessas, Botao(navegador, "Gerar Remessa"), campos);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            Assert.DoesNotContain("alert(", navegador.Scripts);
            navegador.Clicar(remessas, Botao(navegador, "Baixar Remessa"), PaginaCadastro.Campos(navegador));
            Assert.Equal(HttpStatusCode.OK, navegador.Status);

            // The file (CNAB 240), named by the agreement's remittance counter, which moved on; the slip is sent
            var remessa = OperacoesPaginasTests.Consultar("SELECT Arquivo, NomeArquivo, CodigoRemessa, IsConfirmado FROM TbFin_BoletoRemessa WHERE cCedente = 40").Single();
            Assert.Equal(new object[] { "CB5.REM", 5L, true }, new[] { remessa[1], Convert.ToInt64(remessa[2]), Convert.ToBoolean(remessa[3]) });
            Assert.Equal(6L, Convert.ToInt64(OperacoesPaginasTests.Consultar("SELECT CodigoRemessa FROM TbCad_FinanceiroCedente WHERE cCedente = 40").Single()[0]));
            Assert.True(Convert.ToBoolean(OperacoesPaginasTests.Consultar("SELECT IsEnviadoRemessa FROM TbFin_BoletoParcelaReceber WHERE cDocumentoParcelaReceber = 70").Single()[0]));
            string arquivo = (string)remessa[0];
            Assert.StartsWith(arquivo, navegador.Html);
            string[] linhas = arquivo.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(6, linhas.Length);
            Assert.All(linhas, l => Assert.Equal(240, l.Length));

            // File header: the bank, the company's CNPJ, the agreement, branch and account, the company, the file's sequence
            Assert.Equal("001", linhas[0].Substring(0, 3));
            Assert.Equal("0", linhas[0].Substring(7, 1));
            Assert.Equal("211222333000181", linhas[0].Substring(17, 15));
            Assert.Equal("1234567", linhas[0].Substring(32, 20).Trim());
            Assert.Equal("0123450000123456789", linhas[0].Substring(52, 19));
            Assert.Equal("Comercio Exemplo Ltda", linhas[0].Substring(72, 30).Trim());
            Assert.Equal("000005083", linhas[0].Substring(157, 9));
            // Batch header: the company's CNPJ in 15 digits, then the agreement
            Assert.Equal("00100011R01", linhas[1].Substring(0, 11));
            Assert.Equal("2011222333000181", linhas[1].Substring(17, 16));
            Assert.Equal("1234567", linhas[1].Substring(33, 20).Trim());
            Assert.Equal("00000005", linhas[1].Substring(183, 8));

            // Segment P: an inclusion (01) of the title's slip: its nosso número (agreement and document), document,
            // due date, value and issue date
            Assert.Equal("0010001300001P 01", linhas[2].Substring(0, 17));
            Assert.Equal("12345670000000123", linhas[2].Substring(37, 20).Trim());
            Assert.Equal("000123", linhas[2].Substring(62, 15).Trim());
            Assert.Equal("10012027", linhas[2].Substring(77, 8));
            Assert.Equal("000000000015000", linhas[2].Substring(85, 15));
            Assert.Equal("01122026", linhas[2].Substring(109, 8));
            // Segment Q: the payer
            Assert.Equal("0010001300002Q 01", linhas[3].Substring(0, 17));
            Assert.Equal("1000052998224725", linhas[3].Substring(17, 16));
            Assert.Equal("JOAO PAGADOR", linhas[3].Substring(33, 40).Trim());
            Assert.Equal("RUA DO PAGADOR, 40", linhas[3].Substring(73, 40).Trim());
            Assert.Equal("80040000CURITIBA       PR", linhas[3].Substring(128, 25));

            // Trailers: the batch's 4 records, the file's 1 batch and 6 records
            Assert.Equal("00100015         000004", linhas[4].Substring(0, 23));
            Assert.Equal("00199999         000001000006", linhas[5].Substring(0, 29));
        }

        [Fact]
        public void CedenteSemCodigosDeMovimentoERecusado()
        {
            var navegador = Buscar("41", out _);

            Assert.Contains("O código de inclusão de remessas não esta preenchido para este cedente.", navegador.Scripts);
            Assert.Empty(OperacoesPaginasTests.Consultar("SELECT cBoletoRemessa FROM TbFin_BoletoRemessa WHERE cCedente = 41"));
        }
    }
}
