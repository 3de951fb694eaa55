using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The e-mails page (Operacoes/Email/FrmEmail) as its menu entry opens it, behind the login: its
    /// grid lists the e-mails of the user's company (its pre-filter) and its search narrows them; a
    /// "Reenvio" with no e-mail selected is refused (the resending itself needs an SMTP server, and the
    /// repository has no local receiver).
    /// </summary>
    [Collection("Operacoes")]
    public class EmailPaginasTests
    {
        private const string URL = "~/Operacoes/Email/FrmEmail.aspx";

        private readonly SiteFixture site;

        public EmailPaginasTests(SiteFixture site)
        {
            this.site = site;
            // two e-mails of the company and one of another company
            OperacoesPaginasTests.Executar("SET SESSION foreign_key_checks = 0",
                "INSERT IGNORE INTO TbOpr_Email (cEmailEnviado, cEmpresa, EmailFrom, EmailTo, EmailSubject, EmailBody, cUsuarioEnvio, DataEnvio, isEnviado) VALUES " +
                "(9101, 1, 'loja@exemplo.com', 'maria@exemplo.com', 'Boleto de novembro', 'Segue o boleto.', 1, '2026-11-10 09:00:00', 1), " +
                "(9102, 1, 'loja@exemplo.com', 'joao@exemplo.com', 'Pedido confirmado', 'Seu pedido foi confirmado.', 1, '2026-11-11 10:00:00', 1), " +
                "(9103, 2, 'filial@exemplo.com', 'ana@exemplo.com', 'Boleto da filial', 'Segue o boleto.', 1, '2026-11-12 11:00:00', 1)");
        }

        private string Abrir(Navegador navegador)
        {
            string pagina = OperacoesPaginasTests.Endereco(URL, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + URL + "'")[0][0]);
            navegador.Abrir(pagina);
            Assert.Null(PaginaCadastro.Falha(navegador));
            return pagina;
        }

        [Fact]
        public void ListaOsEmailsDaEmpresaEAPesquisaOsFiltra()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            string pagina = Abrir(navegador);

            string linhas = Regex.Match(navegador.Html, @"addBulkGrid\([^;]*;").Value;
            Assert.Contains("'Boleto de novembro'", linhas);
            Assert.Contains("'Pedido confirmado'", linhas);
            Assert.DoesNotContain("'Boleto da filial'", linhas);

            linhas = PaginaCadastro.Pesquisar(navegador, pagina, "EmailVW", "maria@exemplo.com");
            Assert.Contains("Boleto de novembro", linhas);
            Assert.DoesNotContain("Pedido confirmado", linhas);
        }

        [Fact]
        public void ReenvioSemEmailSelecionadoERecusado()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            string pagina = Abrir(navegador);

            OperacoesPaginasTests.Clicar(navegador, pagina, "btnReenvio", new Dictionary<string, string>());

            Assert.Contains("É necessário selecionar uma linha do grid!", navegador.Scripts);
        }
    }
}
