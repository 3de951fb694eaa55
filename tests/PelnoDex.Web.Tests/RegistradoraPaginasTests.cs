/*
 * Exercises the cash register and treasury pages over HTTP and checks what they write in the
 * database, always around treasury 81, register 81 and bank account 81 of company 1. The
 * constructor runs before each test: it seeds shared rows, leaves treasury 81 with a single 500
 * credit, closes any open session of register 81, and writes the user and company parameters. Each
 * test therefore starts with 500 in the safe and no open register. Every page step goes through
 * Confirmar, which logs in anew, opens the page by its catalogue id and posts the button.
 * Aberturas, MovimentosRegistradora and SaldoTesouraria then read back the open sessions, the
 * register's movements and the safe's balance.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Veltatec.Base.Utils;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The cash register and the treasury through their operation pages as the site serves them,
    /// behind the contract check: the register opened with cash taken from the treasury
    /// (FrmAberturaRegistradora), cash moved back to the treasury (FrmTransferenciaRegistradoraParaTesouraria),
    /// the register closed with its counted cash going to the treasury (FrmEncerramentoRegistradora), and
    /// cash moved from the treasury into an open register (FrmTransferenciaTesourariaParaRegistradora) or
    /// into a bank account (FrmTransferenciaTesourariaParaContaBancaria), never out of another company's treasury.
    /// </summary>
    [Collection("Operacoes")]
    public class RegistradoraPaginasTests
    {
        /// <summary>
        /// The register password as typed: the seeded register row stores it through
        /// EncryptUtils.Encrypt, while the opening and closing pages receive this plain form in
        /// txtSenha.
        /// </summary>
        private const string SENHA = "8181";

        private readonly SiteFixture site;

        public RegistradoraPaginasTests(SiteFixture site)
        {
            this.site = site;
            // xUnit builds a new instance for each test, so this reset runs before every test. The
            // delete of treasury 81's movements must precede the insert of movement 9081, which
            // then stays the only one; the update closes sessions an earlier test left open. The
            // user and company parameters are deleted and inserted again, so they never end up
            // duplicated.
            OperacoesPaginasTests.Executar(
                "INSERT IGNORE INTO TbCad_FinanceiroCentroCusto (cCentroCusto, Descricao) VALUES (81, 'TRANSFERENCIAS')",
                "INSERT IGNORE INTO TbCad_FinanceiroTesouraria (cTesouraria, cEmpresa, Descricao, Ativo) VALUES (81, 1, 'COFRE CAIXAS', 1)",
                "INSERT IGNORE INTO TbCad_FinanceiroRegistradora (cRegistradora, cEmpresa, Descricao, Senha, IsPDV, Ativo) VALUES (81, 1, 'CAIXA 81', '" + EncryptUtils.Encrypt(SENHA) + "', 0, 1)",
                // the safe's cash, and no session of the register left open by an earlier run
                "DELETE FROM TbOpr_FinanceiroTesourariaMovimentacaoEspecie WHERE cTesouraria = 81",
                "INSERT IGNORE INTO TbCad_FinanceiroBanco (cBanco, Descricao) VALUES (1, 'BANCO DO BRASIL')",
                "INSERT IGNORE INTO TbCad_FinanceiroContaBancaria (cContaBancaria, Descricao, cBanco, Agencia, NumeroConta, cEmpresa, Ativo) VALUES (81, 'CONTA DEPOSITOS', 1, '8181-1', '81818-1', 1, 1)",
                "INSERT IGNORE INTO TbOpr_Operacao (cOperacao, cEmpresa, cUsuario, Descricao, Data, Hora) VALUES (9081, 1, 1, 'FUNDO DO COFRE', NOW(), CURTIME())",
                "INSERT INTO TbOpr_FinanceiroTesourariaMovimentacaoEspecie (cTesourariaMovimentacaoEspecie, cEmpresa, cOperacao, cTesouraria, cCentroCusto, Data, Hora, Credito, Debito) VALUES (9081, 1, 9081, 81, 81, CURDATE(), CURTIME(), 500, 0)",
                "UPDATE TbOpr_FinanceiroRegistradoraAbertura SET IsEncerrada = 1, DataEncerramento = CURDATE() WHERE cRegistradora = 81",
                // the user chooses any register and makes transfers without asking a supervisor; the company's transfer cost centres
                "DELETE C FROM TbCad_UsuarioParametroConfig C INNER JOIN TbSys_UsuarioParametro P ON P.cUsuarioParametro = C.cUsuarioParametro WHERE C.cUsuario = 1 AND P.`Key` IN ('IsTodasRegistradoras', 'RealizarTransferenciaFinanceira', 'PedirSupervisorInclusaoRegistradora')",
                "INSERT INTO TbCad_UsuarioParametroConfig (cUsuarioParametro, cUsuario, cEmpresa, Value) SELECT cUsuarioParametro, 1, 1, IF(`Key` = 'PedirSupervisorInclusaoRegistradora', 'False', 'True') FROM TbSys_UsuarioParametro " +
                "WHERE `Key` IN ('IsTodasRegistradoras', 'RealizarTransferenciaFinanceira', 'PedirSupervisorInclusaoRegistradora')",
                "DELETE C FROM TbCad_EmpresaParametroConfig C INNER JOIN TbSys_EmpresaParametro P ON P.cEmpresaParametro = C.cEmpresaParametro WHERE C.cEmpresa = 1 AND P.`Key` IN ('CentroCustoTransferenciaTesourariaRegistradora', 'CentroCustoTransferenciaRegistradoraTesouraria', 'CentroCustoTransferenciaTesourariaContaBancaria')",
                "INSERT INTO TbCad_EmpresaParametroConfig (cEmpresaParametro, cEmpresa, Value) SELECT cEmpresaParametro, 1, '81' FROM TbSys_EmpresaParametro WHERE `Key` IN ('CentroCustoTransferenciaTesourariaRegistradora', 'CentroCustoTransferenciaRegistradoraTesouraria', 'CentroCustoTransferenciaTesourariaContaBancaria')");
            // Reiniciar restarts the site so it loads the parameters written above. The static
            // flag limits the restart to the first construction in the test process, since later
            // constructors write the same values.
            if (!reiniciado)
                site.Reiniciar();
            reiniciado = true;
        }

        /// <summary>
        /// Static, so it is shared by every instance of this class for the rest of the test
        /// process.
        /// </summary>
        private static bool reiniciado;

        /// <summary>Opens the page as the menu's tab does and posts a click of a control with the given fields.</summary>
        private Navegador Confirmar(string url, string botao, Dictionary<string, string> campos)
        {
            // A fresh browser and login on each call, so no page state carries from one step to
            // the next. The URL is spliced into the SQL text, so it must contain no quote, and
            // [0][0] assumes the catalogue holds the page.
            var navegador = OperacoesPaginasTests.Entrar(site);
            object pageId = OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + url + "'")[0][0];
            string pagina = OperacoesPaginasTests.Endereco(url, pageId);
            navegador.Abrir(pagina);
            // Both posts must answer 200; whether the operation succeeded or was refused is read
            // from the messages in the returned HTML.
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            OperacoesPaginasTests.Clicar(navegador, pagina, botao, campos);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            return navegador;
        }

        private Navegador AbrirRegistradora(string valor)
        {
            // Amounts are written with a decimal comma, as "100,00", and the opening takes the
            // register, the treasury it draws from, the amount and the register password.
            return Confirmar("~/Operacoes/Financeiro/Registradora/FrmAberturaRegistradora.aspx", "btnAbrir", new Dictionary<string, string>
            {
                ["txtRegistradora"] = "81", ["txtTesouraria"] = "81", ["txtValorAbertura"] = valor, ["txtSenha"] = SENHA
            });
        }

        private static decimal SaldoTesouraria()
        {
            // Credits minus debits over all of treasury 81's movements, which is 500 right after
            // the reset. The cast needs a non-null sum, which the seeded credit provides.
            return (decimal)OperacoesPaginasTests.Consultar("SELECT SUM(Credito - Debito) FROM TbOpr_FinanceiroTesourariaMovimentacaoEspecie WHERE cTesouraria = 81")[0][0];
        }

        private static string[] MovimentosRegistradora(object abertura)
        {
            // Each movement of one opening as "credit|debit" with invariant formatting, in key
            // order; for example, a 100 opening credit reads "100.00|0.00".
            return OperacoesPaginasTests.Consultar("SELECT Credito, Debito FROM TbOpr_FinanceiroRegistradoraMovimentacaoEspecie WHERE cRegistradoraAbertura = " + abertura + " ORDER BY cRegistradoraMovimentacaoEspecie")
                .Select(l => string.Join("|", l.Select(c => System.Convert.ToString(c, CultureInfo.InvariantCulture)))).ToArray();
        }

        private static List<object[]> Aberturas()
        {
            // Only register 81's sessions not yet closed; since the constructor closes them all, a
            // test sees only the sessions it opened.
            return OperacoesPaginasTests.Consultar("SELECT cRegistradoraAbertura, SaldoInicial FROM TbOpr_FinanceiroRegistradoraAbertura WHERE cRegistradora = 81 AND IsEncerrada = 0");
        }

        [Fact]
        public void AbertaComDinheiroDaTesourariaTransferidaDeVoltaEEncerrada()
        {
            // Worked figures: opening with 100 takes it from the 500 in the safe, leaving 400;
            // returning 40 brings the safe to 440; closing sends the counted 60, giving 500 again.
            var navegador = AbrirRegistradora("100,00");
            Assert.Contains("Registradora aberta com sucesso.", Regex.Unescape(navegador.Html));
            var aberturas = Aberturas();
            Assert.Single(aberturas);
            object abertura = aberturas[0][0];
            Assert.Equal(100m, (decimal)aberturas[0][1]);
            Assert.Equal(400m, SaldoTesouraria());

            navegador = Confirmar("~/Operacoes/Financeiro/Registradora/FrmTransferenciaRegistradoraParaTesouraria.aspx", "btnConfirmar", new Dictionary<string, string>
            {
                ["txtRegistradora"] = "81", ["txtTesouraria"] = "81", ["txtValor"] = "40,00", ["txtObservacao"] = "SANGRIA"
            });
            Assert.Contains("Transferência realizada com sucesso.", Regex.Unescape(navegador.Html));
            Assert.Equal(440m, SaldoTesouraria());

            // the closing: the counted cash (the other kinds counted as zero, which the page asks to confirm) goes to the safe
            var encerramento = new Dictionary<string, string>
            {
                ["txtAberturaEncerramento"] = System.Convert.ToString(abertura), ["txtTesouraria"] = "81", ["txtDinheiro"] = "60,00", ["txtSenha"] = SENHA
            };
            const string URL = "~/Operacoes/Financeiro/Registradora/FrmEncerramentoRegistradora.aspx";
            navegador = Confirmar(URL, "btnConfirmar", encerramento);
            // The first confirm stops at the page's question about kinds counted as zero. The
            // answer is sent by calling the resource manager's ChecarEncerrarRegistradoraPDV with
            // "resposta" true and the same fields under their posted names. The manager's prefix
            // is read from the page because it carries the master pages' names.
            Assert.Contains("Alguns valores estão conferidos como zero", Regex.Unescape(navegador.Html));
            string pagina = OperacoesPaginasTests.Endereco(URL, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + URL + "'")[0][0]);
            var campos = encerramento.ToDictionary(c => OperacoesPaginasTests.Nome(navegador, c.Key), c => c.Value);
            campos["resposta"] = "true";
            navegador.Chamar(pagina, Regex.Match(navegador.Html, @"ctl00[\w$]*\$contentResourceManager\$").Value + "resourceManagerGenericoBase", "ChecarEncerrarRegistradoraPDV", campos);

            Assert.Contains("Registradora encerrada com sucesso.", Regex.Unescape(navegador.Html));
            Assert.Empty(Aberturas());
            // Besides the 100 opening credit, the 40 transfer and the 60 closing debit, the
            // closing leaves a fourth row of zero, so the session holds four movements in key
            // order.
            Assert.Equal(new[] { "100.00|0.00", "0.00|40.00", "0.00|60.00", "0.00|0.00" }, MovimentosRegistradora(abertura));
            Assert.Equal(500m, SaldoTesouraria());
        }

        [Fact]
        public void TransferenciaDeValorNegativoParaATesourariaERecusada()
        {
            // The opening only prepares the test; its session is read back so that the movement
            // check can find it.
            AbrirRegistradora("100,00");
            object abertura = Aberturas()[0][0];

            var navegador = Confirmar("~/Operacoes/Financeiro/Registradora/FrmTransferenciaRegistradoraParaTesouraria.aspx", "btnConfirmar", new Dictionary<string, string>
            {
                ["txtRegistradora"] = "81", ["txtTesouraria"] = "81", ["txtValor"] = "-40,00", ["txtObservacao"] = "SANGRIA"
            });

            // Nothing is written on either side: the register keeps only its opening credit, and
            // the safe stays at 400, which is 500 less the opening.
            Assert.Contains("O valor deve ser maior que zero.", Regex.Unescape(navegador.Html));
            Assert.Equal(new[] { "100.00|0.00" }, MovimentosRegistradora(abertura));
            Assert.Equal(400m, SaldoTesouraria());
        }

        [Fact]
        public void TesourariaTransfereParaARegistradoraAberta()
        {
            // An opening of 0 still writes a zero credit row, which is why the movement list
            // starts with "0.00|0.00".
            AbrirRegistradora("0");
            object abertura = Aberturas()[0][0];

            var navegador = Confirmar("~/Operacoes/Financeiro/Tesouraria/FrmTransferenciaTesourariaParaRegistradora.aspx", "btnConfirmar", new Dictionary<string, string>
            {
                ["txtTesouraria"] = "81", ["txtRegistradora"] = "81", ["txtValor"] = "70,00", ["txtObservacao"] = "TROCO"
            });

            Assert.Contains("Transferência realizada com sucesso.", Regex.Unescape(navegador.Html));
            Assert.Equal(new[] { "0.00|0.00", "70.00|0.00" }, MovimentosRegistradora(abertura));
            // 500 less the 70 sent to the register gives 430, and the register shows the 70 as its
            // second, credit row.
            Assert.Equal(430m, SaldoTesouraria());
        }

        [Fact]
        public void TransferenciaDaTesourariaDeOutraEmpresaParaARegistradoraERecusada()
        {
            // a safe of another company, with cash
            OperacoesPaginasTests.Executar("SET SESSION foreign_key_checks = 0",
                "INSERT IGNORE INTO TbCad_Empresa (cEmpresa, cPessoa, Contrato) VALUES (2, 82, '')",
                "INSERT IGNORE INTO TbCad_FinanceiroTesouraria (cTesouraria, cEmpresa, Descricao, Ativo) VALUES (82, 2, 'COFRE FILIAL', 1)",
                "DELETE FROM TbOpr_FinanceiroTesourariaMovimentacaoEspecie WHERE cTesouraria = 82",
                "INSERT INTO TbOpr_FinanceiroTesourariaMovimentacaoEspecie (cTesourariaMovimentacaoEspecie, cEmpresa, cOperacao, cTesouraria, cCentroCusto, Data, Hora, Credito, Debito) VALUES (9082, 2, 9081, 82, 81, CURDATE(), CURTIME(), 500, 0)");
            // The finally removes company 2 even when an assertion fails; safe 82 and its movement
            // are left in place.
            try
            {
                AbrirRegistradora("0");
                object abertura = Aberturas()[0][0];

                var navegador = Confirmar("~/Operacoes/Financeiro/Tesouraria/FrmTransferenciaTesourariaParaRegistradora.aspx", "btnConfirmar", new Dictionary<string, string>
                {
                    ["txtTesouraria"] = "82", ["txtRegistradora"] = "81", ["txtValor"] = "70,00", ["txtObservacao"] = "TROCO"
                });

                // The refusal leaves the register with only its zero opening row, and safe 82 with
                // its single seeded movement.
                Assert.Contains("Não é possível realizar uma transferência de uma tesouraria de outra empresa.", Regex.Unescape(navegador.Html));
                Assert.Equal(new[] { "0.00|0.00" }, MovimentosRegistradora(abertura));
                Assert.Single(OperacoesPaginasTests.Consultar("SELECT cTesourariaMovimentacaoEspecie FROM TbOpr_FinanceiroTesourariaMovimentacaoEspecie WHERE cTesouraria = 82"));
            }
            finally
            {
                OperacoesPaginasTests.Executar("DELETE FROM TbCad_Empresa WHERE cEmpresa = 2");
            }
        }

        [Fact]
        public void TesourariaTransfereParaAContaBancaria()
        {
            // No open register is needed. Moving 120 from safe 81 leaves 380, and the account's
            // newest movement is a 120 credit naming treasury 81, converted to double so it
            // compares with 81d whatever numeric type the column returns.
            var navegador = Confirmar("~/Operacoes/Financeiro/Tesouraria/FrmTransferenciaTesourariaParaContaBancaria.aspx", "btnConfirmar", new Dictionary<string, string>
            {
                ["txtTesouraria"] = "81", ["txtContaBancaria"] = "81", ["txtValor"] = "120,00", ["txtObservacao"] = "DEPOSITO"
            });

            Assert.Contains("Transferência realizada com sucesso.", Regex.Unescape(navegador.Html));
            Assert.Equal(380m, SaldoTesouraria());
            var conta = OperacoesPaginasTests.Consultar("SELECT Credito, Debito, cTesouraria FROM TbOpr_FinanceiroContaBancariaMovimentacaoEspecie WHERE cContaBancaria = 81 ORDER BY cContaBancariaMovimentacaoEspecie DESC");
            Assert.Equal(new object[] { 120m, 0m, 81d }, new object[] { conta[0][0], conta[0][1], System.Convert.ToDouble(conta[0][2]) });
        }

        [Fact]
        public void TransferenciaDeValorNegativoParaAContaBancariaERecusada()
        {
            var navegador = Confirmar("~/Operacoes/Financeiro/Tesouraria/FrmTransferenciaTesourariaParaContaBancaria.aspx", "btnConfirmar", new Dictionary<string, string>
            {
                ["txtTesouraria"] = "81", ["txtContaBancaria"] = "81", ["txtValor"] = "-120,00", ["txtObservacao"] = "DEPOSITO"
            });

            // The negative amount is refused, so the safe keeps its full 500.
            Assert.Contains("O valor deve ser maior que zero.", Regex.Unescape(navegador.Html));
            Assert.Equal(500m, SaldoTesouraria());
        }

        [Fact]
        public void AberturaComMaisQueOSaldoDaTesourariaERecusada()
        {
            // 900 is more than the 500 in the safe, so the opening is refused: no session is
            // opened and the balance is unchanged.
            var navegador = AbrirRegistradora("900,00");

            Assert.Contains("Saldo insuficiente na tesouraria.", Regex.Unescape(navegador.Html));
            Assert.Empty(Aberturas());
            Assert.Equal(500m, SaldoTesouraria());
        }
    }
}
