/*
 * Drives the duplicata page of a receivable invoicing through the site. The constructor reuses
 * FaturamentoReceberPaginasTests on the same site to insert a note and open its invoicing page.
 * AbrirDuplicata clicks through to the duplicata page, opens it in a newly logged-in session and
 * fills in its form. One test simulates and then confirms, checking the invoicing header and
 * instalment rows saved for that note. The other confirms a value above what the page allows and
 * expects a refusal with nothing saved.
 */
using System.Collections.Generic;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The receivables invoicing in duplicata (FrmOperacaoFaturamentoReceberDuplicata on the master
    /// WMOperacaoFaturamentoReceberDocumento), loaded by the return-invoicing tab of an own NF-e as
    /// FaturamentoReceberPaginasTests opens it: the instalments are simulated and confirmed, and the
    /// master page saves the invoicing with its instalments.
    /// </summary>
    public class FaturamentoReceberDuplicataTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture site;
        private readonly FaturamentoReceberPaginasTests faturamento;

        public FaturamentoReceberDuplicataTests(SiteFixture site)
        {
            this.site = site;
            faturamento = new FaturamentoReceberPaginasTests(site);
            // duplicata in two instalments, 30 days apart, with the cost centre its receivable takes
            OperacoesPaginasTests.Executar(
                "INSERT IGNORE INTO TbCad_FinanceiroMeioPagamento (cMeioPagamento, Descricao, Dinheiro, Prazo) VALUES (4, 'DUPLICATA', 0, 1)",
                "INSERT IGNORE INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, cMeioPagamento, Descricao, QtdeParcelas, DiasEntreParcelas, UsaMaxParcelas, Venda, cCentroCusto) VALUES (4, 4, '30/60', 2, 30, 0, 1, 51)");
        }

        /// <summary>The duplicata page of note 'numero' as the invoicing page loads it, its form filled with the method and 'valor'.</summary>
        private Navegador AbrirDuplicata(int numero, string valor, out string duplicata, out Dictionary<string, string> campos)
        {
            // Each test uses its own note number, so the rows each one checks belong to it alone.
            FaturamentoReceberPaginasTests.InserirNota(numero);
            var navegador = faturamento.AbrirFaturamento(numero, out string pagina);
            // Posts the invoicing page's own fields with its duplicata button, which leads to the
            // duplicata page.
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "btnDuplicata"), PaginaCadastro.Campos(navegador));
            duplicata = FaturamentoReceberPaginasTests.Carregada(navegador, "FrmOperacaoFaturamentoReceberDuplicata");
            var painel = OperacoesPaginasTests.Entrar(site);
            painel.Abrir(duplicata);
            Assert.Null(PaginaCadastro.Falha(painel));
            campos = PaginaCadastro.Campos(painel);
            // The page opens with 20,00 as the value, and ValorAcimaDoTotalNaoEhLancado shows it
            // is also the highest value accepted.
            Assert.Equal("20,00", campos[PaginaCadastro.Controle(painel, "txtValor")]);
            campos[PaginaCadastro.Controle(painel, "TxtFormaPagamento")] = "4";
            campos[PaginaCadastro.Controle(painel, "txtParcelas")] = "2";
            // The value is set last, in the page's comma-decimal format.
            campos[PaginaCadastro.Controle(painel, "txtValor")] = valor;
            return painel;
        }

        [Fact]
        public void DuplicataSimuladaEmDuasParcelasEhLancada()
        {
            var painel = AbrirDuplicata(711, "20,00", out string duplicata, out var campos);
            painel.Clicar(duplicata, PaginaCadastro.Controle(painel, "btnSimular"), campos);
            Assert.Null(PaginaCadastro.Falha(painel));

            // The fields in the simulate response take precedence. Any field that response no
            // longer returns keeps the value first posted, so the confirmation carries the header
            // and the simulated instalments together.
            var valores = PaginaCadastro.Campos(painel);
            foreach (var campo in campos)
                if (!valores.ContainsKey(campo.Key))
                    valores[campo.Key] = campo.Value;
            painel.Clicar(duplicata, PaginaCadastro.Controle(painel, "btnConfirmar"), valores);

            // An empty Scripts means the page raised no alert.
            Assert.Equal("", painel.Scripts);
            Assert.Equal("4|2|20.00", OperacoesPaginasTests.Consultar("SELECT CONCAT(cFormaPagamento, '|', QtdParcelas, '|', ValorFatura) FROM TbOpr_OperacaoFaturamentoReceber WHERE cOperacao = 711")[0][0]);
            // COUNT comes back as a long and SUM as a decimal, hence 2L and 20.00m.
            Assert.Equal(new object[] { 2L, 20.00m }, OperacoesPaginasTests.Consultar("SELECT COUNT(*), SUM(p.Valor) FROM TbOpr_OperacaoFaturamentoReceberParcela p JOIN TbOpr_OperacaoFaturamentoReceber f ON f.cOperacaoFaturamento = p.cOperacaoFaturamento WHERE f.cOperacao = 711")[0]);
        }

        [Fact]
        public void ValorAcimaDoTotalNaoEhLancado()
        {
            var painel = AbrirDuplicata(712, "25,00", out string duplicata, out var campos);

            // Confirmed straight away, without simulating; the value alone is enough for the
            // refusal.
            painel.Clicar(duplicata, PaginaCadastro.Controle(painel, "btnConfirmar"), campos);

            Assert.Contains("O valor não pode ser maior que 20,00.", painel.Scripts);
            Assert.Empty(OperacoesPaginasTests.Consultar("SELECT * FROM TbOpr_OperacaoFaturamentoReceber WHERE cOperacao = 712"));
        }
    }
}
