using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The credit vouchers' pages as the site serves them: a voucher issued by hand to a customer on
    /// Vale/FrmValeCreditoInserir (the vouchers list's "Incluir", debiting an open register), shown in
    /// the list FrmValeCredito, whose "Pagar Vale em Dinheiro" opens FrmValeCreditoPagamentoDinheiro
    /// to pay it out of a register.
    /// </summary>
    [Collection("Operacoes")]
    public class FinanceiroValePaginasTests
    {
        private const string LISTA = "/Operacoes/Financeiro/Vale/FrmValeCredito.aspx";

        private readonly SiteFixture site;

        public FinanceiroValePaginasTests(SiteFixture site)
        {
            this.site = site;
            // The customer 45 (not blocked), the register 47 open, the cost centre; the user may issue vouchers by hand,
            // pay them and use every register (preferences, read when the site starts)
            OperacoesPaginasTests.Executar("SET SESSION sql_mode = ''", "SET SESSION foreign_key_checks = 0",
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (45, 'LUCIA CLIENTE', '71428793860', 'F')",
                "INSERT IGNORE INTO TbCad_PessoaFisica (cPessoa) VALUES (45)",
                "INSERT IGNORE INTO TbCad_Cliente (cCliente, cPessoa) VALUES (45, 45)",
                "INSERT IGNORE INTO TbOpr_Operacao (cOperacao, cEmpresa, cUsuario, Descricao, Data, Hora) VALUES (9046, 1, 1, 'LIBERACAO DE CLIENTE', NOW(), CURTIME())",
                "INSERT IGNORE INTO TbOpr_ClienteBloqueioLiberacao (cOperacao, cEmpresa, cCliente, Bloqueado) VALUES (9046, 1, 45, 0)",
                "INSERT IGNORE INTO TbCad_FinanceiroCentroCusto (cCentroCusto, Descricao) VALUES (47, 'VALES')",
                "INSERT IGNORE INTO TbCad_FinanceiroRegistradora (cRegistradora, cEmpresa, Descricao, IsPDV, Ativo) VALUES (47, 1, 'CAIXA VALES', 0, 1)",
                "INSERT IGNORE INTO TbOpr_FinanceiroRegistradoraAbertura (cRegistradoraAbertura, cRegistradora, SaldoInicial, cUsuarioAbertura, DataAbertura, HoraAbertura, IsEncerrada) VALUES (47, 47, 0, 1, CURDATE(), CURTIME(), 0)",
                "DELETE C FROM TbCad_UsuarioParametroConfig C INNER JOIN TbSys_UsuarioParametro P ON P.cUsuarioParametro = C.cUsuarioParametro WHERE C.cUsuario = 1 AND P.`Key` IN ('LancarValeManual', 'DocumentoRecebimento', 'IsTodasRegistradoras')",
                "INSERT INTO TbCad_UsuarioParametroConfig (cUsuarioParametro, cUsuario, cEmpresa, Value) SELECT cUsuarioParametro, 1, 1, 'true' FROM TbSys_UsuarioParametro WHERE `Key` IN ('LancarValeManual', 'DocumentoRecebimento', 'IsTodasRegistradoras')");
            if (!reiniciado)
                site.Reiniciar();
            reiniciado = true;
        }

        private static bool reiniciado;

        /// <summary>
        /// A voucher of 50,00 issued to the customer on the list's "Incluir" form, then its row selected in
        /// the list and "Pagar Vale em Dinheiro" clicked: the payment page's address the list opens.
        /// </summary>
        private string LancarEAbrirPagamento(Navegador navegador)
        {
            string lista = PaginaCadastro.Lista(LISTA);
            PaginaCadastro.Incluir(navegador, lista, new Dictionary<string, string>
            {
                ["txtCliente"] = "45", ["txtValorVale"] = "50,00", ["txtRegistradora"] = "47", ["txtCentroCusto"] = "47"
            }, "menuIncluir");
            Assert.Contains("Vale lançado com sucesso.", Regex.Unescape(navegador.Html));

            // the list shows the voucher when searched for by its control number; its row selected, "Pagar Vale em Dinheiro"
            var vale = OperacoesPaginasTests.Consultar("SELECT cValeCredito, IdControle FROM TbOpr_FinanceiroValeCredito WHERE cPessoaDestino = 45 ORDER BY cValeCredito DESC")[0];
            navegador.Abrir(lista);
            Assert.Null(PaginaCadastro.Falha(navegador));
            PaginaCadastro.Pesquisar(navegador, lista, "ValeCreditoVW", System.Convert.ToString(vale[1]));
            Assert.Contains("<td>" + vale[1] + "</td><td>LUCIA CLIENTE</td><td>50,00</td>", navegador.Html);
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "rowSelectionModelGridPanel_gridPanelConsultaControl")] = System.Convert.ToString(vale[0]);
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "menuPagarVale"), campos);
            var pagamento = Regex.Match(Regex.Unescape(navegador.Html), "https?://[^/]*(/Operacoes/Financeiro/Vale/FrmValeCreditoPagamentoDinheiro\\.aspx[^\"']*)");
            Assert.True(pagamento.Success, "the list opens the payment window");
            return WebUtility.HtmlDecode(pagamento.Groups[1].Value);
        }

        private static void Pagar(Navegador navegador, string pagina, string valor)
        {
            navegador.Abrir(pagina);
            Assert.Null(PaginaCadastro.Falha(navegador));
            var campos = PaginaCadastro.Campos(navegador);
            Assert.Equal("50,00", campos[PaginaCadastro.Controle(navegador, "txtValor")]);
            campos[PaginaCadastro.Controle(navegador, "txtRegistradora")] = "47";
            campos[PaginaCadastro.Controle(navegador, "txtCentroCusto")] = "47";
            campos[PaginaCadastro.Controle(navegador, "txtValor")] = valor;
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "btnConfirmar"), campos);
        }

        private static decimal Restante()
        {
            return (decimal)OperacoesPaginasTests.Consultar("SELECT ValorRestante FROM VwOpr_FinanceiroValeCredito WHERE cPessoaDestino = 45 ORDER BY cValeCredito DESC")[0][0];
        }

        [Fact]
        public void ValeLancadoListadoEPagoEmDinheiro()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            string pagina = LancarEAbrirPagamento(navegador);
            Assert.Equal(50m, Restante());

            Pagar(navegador, pagina, "50,00");

            Assert.Contains("Pagamento de vale finalizado com sucesso.", Regex.Unescape(navegador.Html));
            Assert.Equal(0m, Restante());
            // the cash taken out of the open register
            Assert.Equal(50m, (decimal)OperacoesPaginasTests.Consultar("SELECT SUM(Debito) FROM TbOpr_FinanceiroRegistradoraMovimentacaoEspecie WHERE cRegistradoraAbertura = 47")[0][0]);
        }

        [Fact]
        public void PagamentoAcimaDoSaldoERecusado()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            string pagina = LancarEAbrirPagamento(navegador);

            Pagar(navegador, pagina, "80,00");

            Assert.Contains("Este vale não possui R$80,00 de saldo à ser pago.", Regex.Unescape(navegador.Html));
            Assert.Equal(50m, Restante());
        }
    }
}
