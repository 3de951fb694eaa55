using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The receivables invoicing pages (Operacoes/FaturamentoReceber) as the site serves them: what they
    /// invoice is an own NF-e's operation. The own invoices' list (its menu entry) opens a row by "Editar"
    /// on FrmNotaFiscalPropriaOperacao, whose return-invoicing tab loads FrmOperacaoFaturamentoReceber for
    /// the note's operation (an authorised note: the financial entries are generated there); its cash
    /// button loads FrmOperacaoFaturamentoReceberDinheiro, which saves the payment, and "Gerar Financeiro"
    /// writes the cash movement through OperacaoFaturamentoReceberBusiness.
    /// </summary>
    public class FaturamentoReceberPaginasTests : IClassFixture<SiteFixture>
    {
        private const string LISTA = "~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropria.aspx";

        private readonly SiteFixture site;

        public FaturamentoReceberPaginasTests(SiteFixture site)
        {
            this.site = site;
            if (preparado == site)
                return;
            OperacoesPaginasTests.Executar(
                "SET SESSION foreign_key_checks = 0",
                // the default price table the operation page needs (a preference, read when the site starts)
                "INSERT IGNORE INTO TbCad_TabelaPreco (cTabelaPreco, Descricao) VALUES (1, 'VAREJO')",
                "INSERT INTO TbCad_EmpresaParametroConfig (cEmpresaParametro, cEmpresa, Value) SELECT cEmpresaParametro, 1, '1' FROM TbSys_EmpresaParametro WHERE `Key` = 'TabelaPrecoPadrao'",
                // cash, its term, a cost centre and the treasury the refund leaves from
                "INSERT IGNORE INTO TbCad_FinanceiroMeioPagamento (cMeioPagamento, Descricao, Dinheiro, Prazo) VALUES (1, 'DINHEIRO', 1, 0)",
                "INSERT IGNORE INTO TbCad_FinanceiroFormaPagamento (cFormaPagamento, cMeioPagamento, Descricao, QtdeParcelas, DiasEntreParcelas, UsaMaxParcelas, Venda) VALUES (1, 1, 'A VISTA', 1, 0, 0, 1)",
                "INSERT IGNORE INTO TbCad_FinanceiroCentroCusto (cCentroCusto, Descricao) VALUES (51, 'DEVOLUCOES')",
                "INSERT IGNORE INTO TbCad_FinanceiroTesouraria (cTesouraria, cEmpresa, Descricao, Ativo) VALUES (1, 1, 'COFRE', 1)",
                // the customer and the return of a sale (an entry CFOP)
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (3, 'MARIA CLIENTE', '15877516663', 'F')",
                "INSERT IGNORE INTO TbCad_PessoaFisica (cPessoa) VALUES (3)",
                "INSERT IGNORE INTO TbCad_Cliente (cCliente, cPessoa) VALUES (3, 3)",
                "INSERT IGNORE INTO TbCad_NotaFiscalModelo (cNotaFiscalModelo, Descricao) VALUES ('55', 'NOTA FISCAL ELETRONICA')",
                "INSERT IGNORE INTO TbCad_EFD_CFOP (cCfop, Descricao, IsEntrada, IsDevolucao) VALUES (1202, 'DEVOLUCAO DE VENDA', 1, 1)");
            site.Reiniciar();
            preparado = site;
        }

        private static SiteFixture preparado;

        /// <summary>The customer's return invoice 'numero' of 20,00, authorised, with its operation.</summary>
        internal static void InserirNota(int numero)
        {
            OperacoesPaginasTests.Executar(
                "INSERT INTO TbOpr_Operacao (cOperacao, cEmpresa, cUsuario, Descricao, Data, Hora) VALUES (" + numero + ", 1, 1, 'NOTA FISCAL', NOW(), CURTIME())",
                "INSERT INTO TbOpr_NotaFiscalPropria (Numero, cEmpresa, cNotaFiscalModelo, Serie, cOperacao, cCfop, DataEmissao, DataLancamento, DataSaida, Estado, Motivo, " +
                "Finalidade, PresencaComprador, TransportadoraModalidadeFrete, cDestinatarioPessoa, DestinatarioNomeRazao, DestinatarioCpfCnpj, TotalProdutosValor, TotalNotaValor) VALUES (" +
                numero + ", 1, '55', '1', " + numero + ", 1202, NOW(), NOW(), NOW(), 3, '', 4, 1, 9, 3, 'MARIA CLIENTE', '15877516663', 20.00, 20.00)");
        }

        /// <summary>
        /// Logs in, edits the note from its row of the list and activates its return-invoicing tab:
        /// the invoicing page as the tab loads it (its address), opened.
        /// </summary>
        internal Navegador AbrirFaturamento(int numero, out string faturamento)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            string lista = OperacoesPaginasTests.Endereco(LISTA, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + LISTA + "'")[0][0]);
            navegador.Abrir(lista);
            Assert.Null(PaginaCadastro.Falha(navegador));
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "consulta$rowSelectionModelGridPanel_gridPanelConsultaControl")] = numero + "|1|55|1|";
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "btnEditar"), campos);
            var aba = Regex.Match(navegador.Html, @"addTab\([^,]*, '[^']*', '[^']*', 'https?://[^/]*([^']*)'");
            Assert.True(aba.Success, "the list opens the note's operation page");
            string operacao = WebUtility.HtmlDecode(aba.Groups[1].Value);
            navegador.Abrir(operacao);
            Assert.Null(PaginaCadastro.Falha(navegador));

            // the tab (a panel: no field of its own) is named as its sibling, the note's key
            string chave = PaginaCadastro.Controle(navegador, "hiddenNotaPrimaryKey");
            navegador.Disparar(operacao, chave.Substring(0, chave.LastIndexOf('$') + 1) + "pnlFaturamentoDevolucao", "Activate", PaginaCadastro.Campos(navegador));
            faturamento = Carregada(navegador, "FrmOperacaoFaturamentoReceber");
            var pagina = OperacoesPaginasTests.Entrar(site);
            pagina.Abrir(faturamento);
            Assert.Null(PaginaCadastro.Falha(pagina));
            return pagina;
        }

        /// <summary>The address of the page the answer loads into a panel.</summary>
        internal static string Carregada(Navegador navegador, string pagina)
        {
            var url = Regex.Match(navegador.Html, "\\.load\\(\\{\"url\":\"[^\"]*?(/Operacoes/FaturamentoReceber/" + pagina + "\\.aspx[^\"]*)\"");
            Assert.True(url.Success, pagina + " is loaded");
            return Regex.Unescape(url.Groups[1].Value);
        }

        private static void GerarFinanceiro(Navegador navegador, string faturamento)
        {
            var campos = PaginaCadastro.Campos(navegador);
            campos["Confirmacao"] = "true";
            navegador.Clicar(faturamento, PaginaCadastro.Controle(navegador, "btnGerarFinanceiro"), campos);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
        }

        [Fact]
        public void DevolucaoFaturadaEmDinheiroSaiDaTesouraria()
        {
            InserirNota(701);
            var navegador = AbrirFaturamento(701, out string faturamento);

            navegador.Clicar(faturamento, PaginaCadastro.Controle(navegador, "btnDinheiro"), PaginaCadastro.Campos(navegador));
            string dinheiro = Carregada(navegador, "FrmOperacaoFaturamentoReceberDinheiro");
            var painel = OperacoesPaginasTests.Entrar(site);
            painel.Abrir(dinheiro);
            Assert.Null(PaginaCadastro.Falha(painel));
            var valores = PaginaCadastro.Campos(painel);
            Assert.Equal("20,00", valores[PaginaCadastro.Controle(painel, "txtValor")]);
            valores[PaginaCadastro.Controle(painel, "txtTesouraria")] = "1";
            valores[PaginaCadastro.Controle(painel, "txtCentroCusto")] = "51";
            painel.Clicar(dinheiro, PaginaCadastro.Controle(painel, "btnConfirmar"), valores);
            Assert.Null(PaginaCadastro.Falha(painel));
            Assert.Equal(new object[] { -20.00m, false }, OperacoesPaginasTests.Consultar("SELECT ValorFatura, IsGerado FROM TbOpr_OperacaoFaturamentoReceber WHERE cOperacao = 701")[0]);

            navegador.Abrir(faturamento);
            GerarFinanceiro(navegador, faturamento);

            Assert.Contains("Financeiro gerado com sucesso.", Regex.Unescape(navegador.Html));
            Assert.Equal(new object[] { true, true }, OperacoesPaginasTests.Consultar("SELECT IsConfirmado, IsGerado FROM TbOpr_OperacaoFaturamentoReceber WHERE cOperacao = 701")[0]);
            Assert.Equal(20.00m, OperacoesPaginasTests.Consultar("SELECT SUM(Debito) FROM TbOpr_FinanceiroTesourariaMovimentacaoEspecie WHERE cTesouraria = 1 AND cCentroCusto = 51 AND cOperacao = 701")[0][0]);
        }

        [Fact]
        public void SemPagamentoLancadoNaoGeraFinanceiro()
        {
            InserirNota(702);
            var navegador = AbrirFaturamento(702, out string faturamento);

            GerarFinanceiro(navegador, faturamento);

            Assert.Contains("Não existe nenhum faturamento para esta operação.", navegador.Scripts);
            Assert.Empty(OperacoesPaginasTests.Consultar("SELECT * FROM TbOpr_FinanceiroTesourariaMovimentacaoEspecie WHERE cOperacao = 702"));
        }
    }
}
