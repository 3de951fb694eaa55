/*
 * Sends an OFX statement to the reconciliation page and checks receipt movement 9070 and the OFX
 * transactions stored for account 70. A last test checks that the credit inclusion page refuses an
 * amount above its maximum. INSERT IGNORE keeps rows left by earlier test instances, so the
 * constructor also marks movement 9070 as not reconciled and deletes the account's stored
 * transactions. Every test therefore starts unreconciled with no transactions. Extrato builds the
 * file, Conciliar uploads it through the page, and Conciliacao reads the movement back as one
 * string.
 */
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The bank reconciliation page (Operacoes/Financeiro/ContaBancaria/FrmConciliacaoViaOfx) as the
    /// site serves it: the bank's OFX statement of an account sent with "Efetuar Conciliação", its
    /// transactions kept and matched to the account's received movements of the same day and value;
    /// and the inclusion page (FrmInclusaoContaBancaria), which refuses an amount above its maximum.
    /// </summary>
    [Collection("Operacoes")]
    public class FinanceiroBancoPaginasTests
    {
        /// <summary>
        /// The address has no "~"; it is used both to open the page and as the target of the
        /// upload's postback.
        /// </summary>
        private const string CONCILIACAO = "/Operacoes/Financeiro/ContaBancaria/FrmConciliacaoViaOfx.aspx";

        private readonly SiteFixture site;

        /// <summary>
        /// An empty sql_mode lets the inserts leave columns out, which then take their type's empty
        /// value.
        /// </summary>
        public FinanceiroBancoPaginasTests(SiteFixture site)
        {
            this.site = site;
            // Account 70 of bank 1 (branch 3456-7, account 98765-4) and a receipt of 150.00 credited to it on 16/11/2026, not yet reconciled
            OperacoesPaginasTests.Executar("SET SESSION sql_mode = ''", "SET SESSION foreign_key_checks = 0",
                "INSERT IGNORE INTO TbCad_FinanceiroBanco (cBanco, Descricao) VALUES (1, 'BANCO DO BRASIL')",
                "INSERT IGNORE INTO TbCad_FinanceiroContaBancaria (cContaBancaria, Descricao, cBanco, Agencia, NumeroConta, cEmpresa, Ativo) VALUES (70, 'CONTA OFX', 1, '3456-7', '98765-4', 1, 1)",
                "INSERT IGNORE INTO TbOpr_Operacao (cOperacao, cEmpresa, cUsuario, Descricao, Data, Hora) VALUES (9070, 1, 1, 'RECEBIMENTO', '2026-11-16', '10:00:00')",
                "INSERT IGNORE INTO TbOpr_OperacaoRecebimento (cOperacaoRecebimento, cOperacao, Valor) VALUES (9070, 9070, 150.00)",
                "INSERT IGNORE INTO TbOpr_FinanceiroContaBancariaMovimentacaoEspecie (cContaBancariaMovimentacaoEspecie, cEmpresa, cContaBancaria, cOperacao, cOperacaoRecebimento, Data, Hora, Credito, Debito) " +
                "VALUES (9070, 1, 70, 9070, 9070, '2026-11-16', '10:00:00', 150.00, 0)",
                "UPDATE TbOpr_FinanceiroContaBancariaMovimentacaoEspecie SET IsConciliado = 0, NumeroReferenciaOfx = NULL, DataExtrato = NULL WHERE cContaBancariaMovimentacaoEspecie = 9070",
                "DELETE FROM TbOpr_FinanceiroContaBancariaTransacaoOfx WHERE cContaBancaria = 70");
        }

        /// <summary>An OFX 1.x statement of the given bank for account 70, one credit of 150.00 on 16/11/2026, then the given transactions.</summary>
        private static byte[] Extrato(string banco, string outras = "")
        {
            // The banco value fills BANKID, and the branch and account match account 70's Agencia
            // and NumeroConta. The fixed transaction's REFNUM and MEMO are the reference and
            // history that reconciliation is expected to store. The outras text goes after that
            // transaction, before the list closes.
            return Encoding.ASCII.GetBytes("OFXHEADER:100\r\nDATA:OFXSGML\r\nVERSION:102\r\n\r\n<OFX><BANKMSGSRSV1><STMTTRNRS><STMTRS><CURDEF>BRL\r\n" +
                "<BANKACCTFROM><BANKID>" + banco + "<BRANCHID>3456-7<ACCTID>98765-4<ACCTTYPE>CHECKING</BANKACCTFROM>\r\n" +
                "<BANKTRANLIST><DTSTART>20261116<DTEND>20261116\r\n" +
                "<STMTTRN><TRNTYPE>CREDIT<DTPOSTED>20261116<TRNAMT>150.00<FITID>2026111601<REFNUM>DOC150<MEMO>DEPOSITO CLIENTE</STMTTRN>\r\n" + outras +
                "</BANKTRANLIST></STMTRS></STMTTRNRS></BANKMSGSRSV1></OFX>\r\n");
        }

        /// <summary>Opens the page, chooses account 70 and sends the statement with "Efetuar Conciliação".</summary>
        private Navegador Conciliar(byte[] arquivo)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            navegador.Abrir(CONCILIACAO);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtContaBancaria")] = "70";
            // The button is found by the postback call in its HTML-encoded onclick, where &#39; is
            // a quote and the label's accents are character entities. Group 1 is the event target
            // the upload posts to.
            var botao = Regex.Match(navegador.Html, "__doPostBack\\(&#39;([^&]*)&#39;[^>]*>Efetuar Concilia&#231;&#227;o<");
            Assert.True(botao.Success, "the page has its Efetuar Conciliação button");
            // The file goes in the field named by the upload control, together with the page's
            // fields and the chosen account.
            navegador.Anexar(CONCILIACAO, botao.Groups[1].Value, campos, PaginaCadastro.Controle(navegador, "fileUploadExtratoOfx"), "EXTRATO.OFX", arquivo);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            return navegador;
        }

        private static string[] Conciliacao()
        {
            // Dates are formatted as yyyy-MM-dd and every other value goes through
            // Convert.ToString, so a true flag reads "True" and a reconciled row looks like
            // "True|DOC150|" followed by the date.
            return OperacoesPaginasTests.Consultar("SELECT IsConciliado, NumeroReferenciaOfx, DataExtrato FROM TbOpr_FinanceiroContaBancariaMovimentacaoEspecie WHERE cContaBancariaMovimentacaoEspecie = 9070")
                .Select(l => string.Join("|", l.Select(c => c is System.DateTime d ? d.ToString("yyyy-MM-dd") : System.Convert.ToString(c)))).ToArray();
        }

        [Fact]
        public void ExtratoOfxConciliaORecebimentoDoDia()
        {
            // Bank "1" is account 70's cBanco, so the statement is accepted.
            var navegador = Conciliar(Extrato("1"));

            Assert.Contains("Conciliação efetuada com sucesso.", navegador.Scripts);
            Assert.Equal(new[] { "True|DOC150|2026-11-16" }, Conciliacao());
            var transacao = OperacoesPaginasTests.Consultar("SELECT NumeroReferencia, Valor, Historico FROM TbOpr_FinanceiroContaBancariaTransacaoOfx WHERE cContaBancaria = 70").Single();
            Assert.Equal(new object[] { "DOC150", 150m, "DEPOSITO CLIENTE" }, transacao);
        }

        [Fact]
        public void ExtratoComReferenciaRepetidaConciliaORecebimentoDoDia()
        {
            // A second credit of 80.00 repeats the reference DOC150 with another FITID. Both
            // transactions are kept, and the 150.00 receipt is still the one reconciled.
            var navegador = Conciliar(Extrato("1", "<STMTTRN><TRNTYPE>CREDIT<DTPOSTED>20261116<TRNAMT>80.00<FITID>2026111602<REFNUM>DOC150<MEMO>DEPOSITO CLIENTE</STMTTRN>\r\n"));

            Assert.Contains("Conciliação efetuada com sucesso.", navegador.Scripts);
            Assert.Equal(new[] { "True|DOC150|2026-11-16" }, Conciliacao());
            Assert.Equal(2, OperacoesPaginasTests.Consultar("SELECT cContaBancariaTransacao FROM TbOpr_FinanceiroContaBancariaTransacaoOfx WHERE cContaBancaria = 70").Count);
        }

        [Fact]
        public void ExtratoDeOutroBancoERecusado()
        {
            // Bank 237 is not account 70's bank 1. The page refuses the statement, so no
            // transaction is stored for the account.
            var navegador = Conciliar(Extrato("237"));

            Assert.Contains("Código do banco '237' informado no arquivo de extrato OFX não pertence à conta bancária selecionada.", navegador.Scripts);
            Assert.Empty(OperacoesPaginasTests.Consultar("SELECT cContaBancariaTransacao FROM TbOpr_FinanceiroContaBancariaTransacaoOfx WHERE cContaBancaria = 70"));
        }

        [Fact]
        public void InclusaoAcimaDoValorMaximoERecusada()
        {
            const string URL = "/Operacoes/Financeiro/ContaBancaria/FrmInclusaoContaBancaria.aspx";
            OperacoesPaginasTests.Executar("INSERT IGNORE INTO TbCad_FinanceiroCentroCusto (cCentroCusto, Descricao) VALUES (11, 'RECEBIMENTOS')");
            var navegador = OperacoesPaginasTests.Entrar(site);
            // a credit page opened with a maximum of 100,00; 150,00 typed
            string pagina = URL + "?IsDebito=false&TabId=tabPanelPrincipal&PageId=" + PaginaCadastro.Paginas(URL).First().Key + "&ValorMaximo=" + WebUtility.UrlEncode(Veltatec.Base.Utils.EncryptUtils.Encrypt("100"));
            navegador.Abrir(pagina);
            Assert.Null(PaginaCadastro.Falha(navegador));

            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmar", new System.Collections.Generic.Dictionary<string, string>
            {
                ["txtContaBancaria"] = "70", ["txtCentroCusto"] = "11", ["txtValor"] = "150,00", ["txtData"] = "2026-11-17"
            });

            Assert.Contains("Valor máximo: 100,00.", Regex.Unescape(navegador.Html));
            // Movement 9070 is left out, so any row found here would be a credit this inclusion
            // wrote.
            Assert.Empty(OperacoesPaginasTests.Consultar("SELECT Credito FROM TbOpr_FinanceiroContaBancariaMovimentacaoEspecie WHERE cContaBancaria = 70 AND cContaBancariaMovimentacaoEspecie <> 9070"));
        }
    }
}
