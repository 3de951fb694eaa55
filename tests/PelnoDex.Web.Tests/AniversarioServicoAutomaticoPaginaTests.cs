using System;
using System.Net;
using System.Threading;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The automatic birthday service's page (Operacoes/Servicos/Aniversario) as its menu entry opens it,
    /// behind the login: "Confirmar" with the service and its e-mail checked starts the service the site
    /// registered when it started, whose round, at the configured minute, queues the birthday e-mail
    /// (subject and body with the person's name) for each customer of the birthday view
    /// (VwCad_Aniversariante) born on today's day and month.
    /// </summary>
    [Collection("Operacoes")]
    public class AniversarioServicoAutomaticoPaginaTests
    {
        private const string URL = "~/Operacoes/Servicos/Aniversario/FrmAniversarioServicoAutomatico.aspx";
        private const string ASSUNTO = "Feliz aniversario, {0}";

        private readonly SiteFixture site;

        public AniversarioServicoAutomaticoPaginaTests(SiteFixture site)
        {
            this.site = site;
            // The system's user (0), the sender of the queued greetings; a customer born on this day
            // 30 years ago and one born tomorrow, both with an e-mail.
            OperacoesPaginasTests.Executar("SET SESSION sql_mode = 'NO_AUTO_VALUE_ON_ZERO'", "SET SESSION foreign_key_checks = 0",
                "INSERT IGNORE INTO TbCad_Usuario (cUsuario, Nome, Login, Ativo) VALUES (0, 'SISTEMA', 'sistema', 1)",
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (9401, 'JOANA ANIVERSARIANTE', '11144477735', 'F'), (9402, 'PEDRO AMANHA', '52998224725', 'F')",
                "DELETE FROM TbCad_PessoaFisica WHERE cPessoa IN (9401, 9402)",
                "INSERT INTO TbCad_PessoaFisica (cPessoa, Sexo, NascimentoData) VALUES (9401, 'F', CURDATE() - INTERVAL 30 YEAR), (9402, 'M', CURDATE() + INTERVAL 1 DAY - INTERVAL 30 YEAR)",
                "INSERT IGNORE INTO TbCad_PessoaEmail (cEmail, cPessoa, Email) VALUES (9401, 9401, 'joana@example.com'), (9402, 9402, 'pedro@example.com')",
                "INSERT IGNORE INTO TbCad_Cliente (cCliente, cPessoa) VALUES (9401, 9401), (9402, 9402)",
                "DELETE FROM TbOpr_Email WHERE Funcao = 370 AND EmailTo IN ('joana@example.com', 'pedro@example.com')",
                "DELETE FROM TbThr_AniversarioServicoAutomatico");
        }

        /// <summary>
        /// The company's sender address (preference SmtpEmail) set or removed; the site reads the
        /// preferences when it starts, so it starts again when they change.
        /// </summary>
        internal static void EmailDaEmpresa(SiteFixture site, bool configurado)
        {
            const string CONFIG = "FROM TbCad_EmpresaParametroConfig C INNER JOIN TbSys_EmpresaParametro P ON P.cEmpresaParametro = C.cEmpresaParametro WHERE C.cEmpresa = 1 AND P.`Key` = 'SmtpEmail'";
            if ((OperacoesPaginasTests.Consultar("SELECT C.Value " + CONFIG).Count > 0) == configurado)
                return;
            if (configurado)
                OperacoesPaginasTests.Executar("INSERT INTO TbCad_EmpresaParametroConfig (cEmpresaParametro, cEmpresa, Value) SELECT cEmpresaParametro, 1, 'loja@example.com' FROM TbSys_EmpresaParametro WHERE `Key` = 'SmtpEmail'");
            else
                OperacoesPaginasTests.Executar("DELETE C " + CONFIG);
            site.Reiniciar();
        }

        /// <summary>
        /// The service switched on (or off) for the company with its e-mail through the page's
        /// "Confirmar"; the hour of checking is the current minute, away from the minute's end (the stored
        /// hour and e-mail switch too, as the service may read them before the page saves them).
        /// </summary>
        private static void Ligar(Navegador navegador, bool ligar)
        {
            if (DateTime.Now.Second > 45)
                Thread.Sleep((61 - DateTime.Now.Second) * 1000);
            string hora = DateTime.Now.ToString("HH:mm");
            OperacoesPaginasTests.Executar("DELETE FROM TbThr_AniversarioServicoAutomatico",
                "INSERT INTO TbThr_AniversarioServicoAutomatico (IsAtivo, IsAtivoEmail, IsAtivoRalbeto, HoraVerificacao, Assunto, Corpo, cEmpresa) " +
                "VALUES (0, " + (ligar ? 1 : 0) + ", 0, '" + hora + "', '" + ASSUNTO + "', 'Parabens, {0}!', 1)");
            string pagina = OperacoesPaginasTests.Endereco(URL, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + URL + "'")[0][0]);
            navegador.Abrir(pagina);
            Assert.Null(PaginaCadastro.Falha(navegador));
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtEmpresa")] = "1";
            campos[PaginaCadastro.Controle(navegador, "txtHoraVerificacao")] = hora;
            campos[PaginaCadastro.Controle(navegador, "txtAssunto")] = ASSUNTO;
            campos[PaginaCadastro.Controle(navegador, "htmlCorpo")] = "Parabens, {0}!";
            if (ligar)
            {
                campos[PaginaCadastro.Controle(navegador, "chkAtivarAniversario")] = "on";
                campos[PaginaCadastro.Controle(navegador, "chkAtivarAniversarioEmail")] = "on";
            }
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "btnConfirmar"), campos);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            Assert.Null(PaginaCadastro.Falha(navegador));
        }

        /// <summary>The first row of the query once the service's round has written it (or null).</summary>
        private static object[] Esperar(string sql)
        {
            for (int i = 0; i < 30; i++)
            {
                var linhas = OperacoesPaginasTests.Consultar(sql);
                if (linhas.Count > 0)
                    return linhas[0];
                Thread.Sleep(500);
            }
            return null;
        }

        [Fact]
        public void AniversarioLigadoPelaPaginaEnfileiraOEmailDoAniversarianteDeHoje()
        {
            EmailDaEmpresa(site, true);
            var navegador = OperacoesPaginasTests.Entrar(site);
            try
            {
                Ligar(navegador, true);

                var email = Esperar("SELECT EmailSubject, EmailBody, EmailFrom, isAutomatico, isEnviado, cUsuarioEnvio FROM TbOpr_Email WHERE Funcao = 370 AND EmailTo = 'joana@example.com'");
                Assert.NotNull(email);
                Assert.Equal("Feliz aniversario, JOANA ANIVERSARIANTE", email[0]);
                Assert.Equal("Parabens, JOANA ANIVERSARIANTE!", email[1]);
                Assert.Contains("loja@example.com", (string)email[2]);
                Assert.Equal("1|0|0", Convert.ToInt32(email[3]) + "|" + Convert.ToInt32(email[4]) + "|" + Convert.ToInt32(email[5]));
                Assert.Empty(OperacoesPaginasTests.Consultar("SELECT cEmailEnviado FROM TbOpr_Email WHERE EmailTo = 'pedro@example.com'"));
                Assert.Equal(1, Convert.ToInt32(OperacoesPaginasTests.Consultar("SELECT IsAtivo AND IsAtivoEmail FROM TbThr_AniversarioServicoAutomatico")[0][0]));
            }
            finally
            {
                Ligar(navegador, false);
            }
            Assert.Equal(0, Convert.ToInt32(OperacoesPaginasTests.Consultar("SELECT IsAtivo FROM TbThr_AniversarioServicoAutomatico")[0][0]));
        }

        [Fact]
        public void EmpresaSemEmailConfiguradoNaoEnfileiraEOErroFicaNoLogDoServico()
        {
            EmailDaEmpresa(site, false);
            OperacoesPaginasTests.Executar("DELETE FROM TbOpr_ServicoErrorLog WHERE CodigoServico = 1");
            var navegador = OperacoesPaginasTests.Entrar(site);
            try
            {
                Ligar(navegador, true);

                Assert.NotNull(Esperar("SELECT cEmpresa FROM TbOpr_ServicoErrorLog WHERE CodigoServico = 1 AND Observacao = 'E-mail de Empresa não configurado.' AND cEmpresa = 1"));
                Assert.Empty(OperacoesPaginasTests.Consultar("SELECT cEmailEnviado FROM TbOpr_Email WHERE EmailTo = 'joana@example.com'"));
            }
            finally
            {
                Ligar(navegador, false);
            }
        }
    }
}
