using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// A reversed sale's refund billed through the started site: the sale reversed with all its
    /// items as EstornoVendaPaginaTests does it, then the cashier's pre-sales page (FrmPreVenda,
    /// "Confirmar Faturamento Estorno" on the reversal's row) opens its billing
    /// (FrmEstornoRealizarFaturamentoPagar), whose billing tab (FrmOperacaoFaturamentoPagar) enters the
    /// refund in cash (FrmOperacaoFaturamentoPagarDinheiro) or as a voucher
    /// (FrmOperacaoFaturamentoPagarVale) before the billing is confirmed.
    /// </summary>
    public class EstornoFaturamentoPagarPaginaTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture site;

        public EstornoFaturamentoPagarPaginaTests(SiteFixture site)
        {
            this.site = site;
            // The sale's data as EstornoVendaPaginaTests writes them, a cost centre for refunds and
            // the vouchers' payment means.
            new EstornoVendaPaginaTests(site);
            OperacoesPaginasTests.Executar("SET SESSION sql_mode = ''", "INSERT IGNORE INTO TbCad_FinanceiroCentroCusto (cCentroCusto, Descricao) VALUES (12, 'DEVOLUCOES')",
                "INSERT IGNORE INTO TbCad_FinanceiroMeioPagamento (cMeioPagamento, Descricao, Dinheiro, Prazo, Cartao, Cheque, Vale) VALUES (7, 'VALE', 0, 0, 0, 0, 1)",
                "INSERT IGNORE INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, cMeioPagamento, Descricao, QtdeParcelas, DiasEntreParcelas, UsaMaxParcelas) VALUES (7, 7, 'VALE', 1, 0, 0)");
            if (!reiniciado)
                site.Reiniciar();
            reiniciado = true;
        }

        private static bool reiniciado;

        private const string ESTOQUE = "SELECT EstoqueAtual FROM TbCad_ProdutoEstoque WHERE cProdutoEmbalagem = 200 AND cEmpresa = 1";

        private static string[] Consultar(string sql)
        {
            return OperacoesPaginasTests.Consultar(sql).Select(l => string.Join("|", l.Select(v => System.Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)))).ToArray();
        }

        /// <summary>The page a panel of the open page loads (its address on the site).</summary>
        private static string Carregada(Navegador navegador, string pagina)
        {
            var url = Regex.Match(navegador.Html, "\\.load\\(\\{\"url\":\"[^\"]*?(" + Regex.Escape(pagina) + "[^\"]*)\"");
            Assert.True(url.Success, pagina + " is loaded: " + navegador.Scripts + PaginaCadastro.Falha(navegador));
            return Regex.Unescape(url.Groups[1].Value);
        }

        /// <summary>
        /// A sale of two coffees (25.00) whose coupon the fiscal printer issued (its state as the
        /// PDV leaves it), reversed with all its items; the reversal's billing page as the cashier
        /// opens it from the pre-sales page; the sale's id.
        /// </summary>
        private static string AbrirFaturamento(Navegador navegador, out string faturamento)
        {
            string venda = EstornoVendaPaginaTests.Vender(navegador);
            // A sale left Concluída is billed back through a return NF-e of its ECF coupon (the
            // page's EstornarVendaECF); one of the fiscal printer (Emitido Cupom Fiscal) is refunded
            // through the payment kinds entered.
            OperacoesPaginasTests.Executar($"UPDATE TbOpr_Venda SET Estado = 3 WHERE cVenda = {venda}");
            string operacao = EstornoVendaPaginaTests.Estornar(navegador, venda);
            var campos = PaginaCadastro.Campos(navegador);
            campos["value"] = "true";
            navegador.Chamar(operacao, Regex.Match(navegador.Html, @"ctl00[\w$]*\$contentResourceManager\$").Value + "resourceManagerGenericoBase", "menuEstornarTodos_Click", campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            string estorno = Consultar($"SELECT cOperacao FROM TbOpr_VendaEstorno WHERE cVenda = {venda}").Single();

            var pagina = OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '~/Operacoes/Atendimento/FrmPreVenda.aspx'").Single();
            string lista = OperacoesPaginasTests.Endereco("~/Operacoes/Atendimento/FrmPreVenda.aspx", pagina[0]);
            navegador.Abrir(lista);
            Assert.Null(PaginaCadastro.Falha(navegador));
            campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "GridConsultaEstorno$rowSelectionModelGridPanel_gridPanelConsultaControl")] = estorno + "|1|";
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "menuConfirmarFaturamentoEstorno"), campos);
            var aba = Regex.Match(navegador.Html, @"addTab\([^,]*, '[^']*', '[^']*', 'https?://[^/]*([^']*)'");
            Assert.True(aba.Success, "the pre-sales page opens the billing: " + navegador.Scripts + PaginaCadastro.Falha(navegador));
            faturamento = WebUtility.HtmlDecode(Regex.Unescape(aba.Groups[1].Value));
            Assert.Contains("/Operacoes/Estorno/Faturamento/FrmEstornoRealizarFaturamentoPagar.aspx?", faturamento);
            navegador.Abrir(faturamento);
            Assert.Null(PaginaCadastro.Falha(navegador));
            return venda;
        }

        /// <summary>
        /// The billing page's billing tab (FrmOperacaoFaturamentoPagar) and the page of a payment
        /// kind it opens (its button): that page opened, its address.
        /// </summary>
        private static string Lancar(Navegador navegador, string faturamento, string botao, string pagina)
        {
            string painel = PaginaCadastro.Controle(navegador, "btnConfirmar").Replace("btnConfirmar", "pnlFaturamento");
            navegador.Disparar(faturamento, painel, "Activate", PaginaCadastro.Campos(navegador));
            string pagar = Carregada(navegador, "/Operacoes/FaturamentoPagar/FrmOperacaoFaturamentoPagar.aspx");
            navegador.Abrir(pagar);
            Assert.Null(PaginaCadastro.Falha(navegador));
            navegador.Clicar(pagar, PaginaCadastro.Controle(navegador, botao), PaginaCadastro.Campos(navegador));
            string endereco = Carregada(navegador, "/Operacoes/FaturamentoPagar/" + pagina);
            navegador.Abrir(endereco);
            Assert.Null(PaginaCadastro.Falha(navegador));
            return endereco;
        }

        private static void Confirmar(Navegador navegador, string faturamento)
        {
            navegador.Abrir(faturamento);
            var campos = PaginaCadastro.Campos(navegador);
            campos["Confirmacao"] = "true";
            navegador.Clicar(faturamento, PaginaCadastro.Controle(navegador, "btnConfirmar"), campos);
        }

        [Fact]
        public void EstornoFaturadoEmDinheiroSaiDaRegistradoraEDevolveOEstoque()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            string venda = AbrirFaturamento(navegador, out string faturamento);

            // The whole refund in cash, from the user's register (preselected)
            string dinheiro = Lancar(navegador, faturamento, "btnDinheiro", "FrmOperacaoFaturamentoPagarDinheiro.aspx");
            var campos = PaginaCadastro.Campos(navegador);
            Assert.Equal("3", campos[PaginaCadastro.Controle(navegador, "txtRegistradora")]);
            campos[PaginaCadastro.Controle(navegador, "txtCentroCusto")] = "12";
            campos[PaginaCadastro.Controle(navegador, "txtValor")] = "25,00";
            navegador.Clicar(dinheiro, PaginaCadastro.Controle(navegador, "btnConfirmar"), campos);
            Assert.Null(PaginaCadastro.Falha(navegador));

            decimal estoque = decimal.Parse(Consultar(ESTOQUE).Single(), System.Globalization.CultureInfo.InvariantCulture);
            Confirmar(navegador, faturamento);
            Assert.Contains("Faturamento realizado com sucesso.", navegador.Scripts);

            string estorno = $"(SELECT cOperacao FROM TbOpr_VendaEstorno WHERE cVenda = {venda})";
            Assert.Equal(new[] { "2" }, Consultar($"SELECT Estado FROM TbOpr_VendaEstorno WHERE cVenda = {venda}"));
            Assert.Equal(new[] { "True|25.00" }, Consultar($"SELECT IsConfirmado, ValorFatura FROM TbOpr_OperacaoFaturamento WHERE cOperacao = {estorno}"));
            Assert.Equal(new[] { "-25.00" }, Consultar($"SELECT M.Credito - M.Debito FROM TbOpr_FinanceiroRegistradoraMovimentacaoEspecie M INNER JOIN TbOpr_OperacaoPagamento P ON P.cOperacaoPagamento = M.cOperacaoPagamento AND P.cEmpresa = M.cEmpresa WHERE P.cOperacao = {estorno}"));
            // The two coffees returned to the stock
            Assert.Equal(estoque + 2, decimal.Parse(Consultar(ESTOQUE).Single(), System.Globalization.CultureInfo.InvariantCulture));
        }

        [Fact]
        public void EstornoFaturadoEmValeGeraOValeDoCliente()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            string venda = AbrirFaturamento(navegador, out string faturamento);

            string vale = Lancar(navegador, faturamento, "btnVale", "FrmOperacaoFaturamentoPagarVale.aspx");
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtCentroCusto")] = "12";
            campos[PaginaCadastro.Controle(navegador, "txtValor")] = "25,00";
            navegador.Clicar(vale, PaginaCadastro.Controle(navegador, "btnConfirmar"), campos);
            Assert.Null(PaginaCadastro.Falha(navegador));

            Confirmar(navegador, faturamento);
            Assert.Contains("Faturamento realizado com sucesso.", navegador.Scripts);

            string estorno = $"(SELECT cOperacao FROM TbOpr_VendaEstorno WHERE cVenda = {venda})";
            Assert.Equal(new[] { "2" }, Consultar($"SELECT Estado FROM TbOpr_VendaEstorno WHERE cVenda = {venda}"));
            Assert.Equal(new[] { "True|25.00" }, Consultar($"SELECT IsConfirmado, ValorFatura FROM TbOpr_OperacaoFaturamento WHERE cOperacao = {estorno}"));
            // The customer's voucher for the refund
            Assert.Equal(new[] { "2|25.00" }, Consultar("SELECT cPessoaDestino, ValorVale FROM TbOpr_FinanceiroValeCredito ORDER BY cValeCredito DESC LIMIT 1"));
        }

        [Fact]
        public void EstornoSemFaturamentoLancadoERecusado()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            string venda = AbrirFaturamento(navegador, out string faturamento);
            string estoque = Consultar(ESTOQUE).Single();

            Confirmar(navegador, faturamento);

            Assert.Contains("O valor lançado não atingiu o valor total da operação.", navegador.Scripts);
            Assert.Equal(new[] { "0" }, Consultar($"SELECT Estado FROM TbOpr_VendaEstorno WHERE cVenda = {venda}"));
            Assert.Equal(new[] { estoque }, Consultar(ESTOQUE));
        }
    }
}
