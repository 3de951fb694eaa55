using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The customer block/release page (FrmClienteBloqueioLiberacao) as its menu entry opens it: a
    /// blocked customer chosen in its window and confirmed is released (the open block closed, a
    /// release recorded on a new operation); confirming with no customer is refused. The customers' list
    /// (FrmCad_ClienteConsulta, over ClienteVW) marks the customer blocked, then released.
    /// </summary>
    [Collection("Operacoes")]
    public class ClienteBloqueioLiberacaoPaginaTests
    {
        private const string PAGINA = "~/Operacoes/Cliente/FrmClienteBloqueioLiberacao.aspx";

        private readonly SiteFixture site;

        public ClienteBloqueioLiberacaoPaginaTests(SiteFixture site)
        {
            this.site = site;
            // A customer blocked by an earlier operation, its block still open
            OperacoesPaginasTests.Executar(
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (7101, 'CARLA BLOQUEADA', '52998224725', 'F')",
                "INSERT IGNORE INTO TbCad_PessoaFisica (cPessoa) VALUES (7101)",
                "INSERT IGNORE INTO TbCad_Cliente (cCliente, cPessoa) VALUES (7101, 7101)",
                "INSERT IGNORE INTO TbOpr_Operacao (cOperacao, cEmpresa, cUsuario, Descricao, Data, Hora) VALUES (7101, 1, 1, 'Bloqueio de Cliente', CURDATE(), CURTIME())",
                "INSERT IGNORE INTO TbOpr_ClienteBloqueioLiberacao (cOperacao, cEmpresa, cCliente, Bloqueado) VALUES (7101, 1, 7101, 1)",
                // The page's menu entry (its title comes from it), granted to the user
                "INSERT IGNORE INTO TbSys_MenuPrincipal (cMenu, Descricao, Nivel, IsSistema, IsMenu, IsRestringido, cPage, QueryString, IsMobile) " +
                "SELECT 7101, 'Bloqueio/Liberação de Cliente', '99.71.01', 0, 1, 0, cPage, '', 0 FROM TbSys_Page WHERE Url = '" + PAGINA + "'",
                "INSERT IGNORE INTO TbCad_UsuarioAcessoMenu (cUsuario, cMenu, Permissao) VALUES (1, 7101, 1)");
        }

        /// <summary>Logs in, opens the page from its menu entry and confirms its window with the given customer.</summary>
        private Navegador Confirmar(string cliente)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            var pagina = OperacoesPaginasTests.Endereco(PAGINA, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + PAGINA + "'").Single()[0]) + "&MenuId=7101";
            navegador.Abrir(pagina);
            Assert.True(PaginaCadastro.Falha(navegador) == null, PaginaCadastro.Falha(navegador));
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtCliente")] = cliente;
            campos[PaginaCadastro.Controle(navegador, "txtHistorico")] = "PAGOU O ATRASADO";
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "btnConfirmar"), campos);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            return navegador;
        }

        /// <summary>The customer's row in the customers' list as its search shows it.</summary>
        private static string NaConsulta(Navegador navegador)
        {
            const string CONSULTA = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
            var pagina = OperacoesPaginasTests.Endereco(CONSULTA, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + CONSULTA + "'").Single()[0]);
            navegador.Abrir(pagina);
            Assert.True(PaginaCadastro.Falha(navegador) == null, PaginaCadastro.Falha(navegador));
            return Regex.Match(PaginaCadastro.Pesquisar(navegador, pagina, "ClienteVW", "CARLA BLOQUEADA"), @"<tr>((?!</tr>).)*CARLA BLOQUEADA.*?</tr>", RegexOptions.Singleline).Value;
        }

        private static string[] Registros()
        {
            return OperacoesPaginasTests.Consultar("SELECT B.Bloqueado, B.DataEncerramento IS NULL, B.Historico, O.Descricao FROM TbOpr_ClienteBloqueioLiberacao B " +
                "INNER JOIN TbOpr_Operacao O ON O.cOperacao = B.cOperacao AND O.cEmpresa = B.cEmpresa WHERE B.cCliente = 7101 ORDER BY B.cOperacao")
                .Select(l => string.Join("|", l)).ToArray();
        }

        [Fact]
        public void ClienteBloqueadoELiberado()
        {
            Assert.Contains("RedCircle", NaConsulta(OperacoesPaginasTests.Entrar(site)));

            var navegador = Confirmar("7101");

            Assert.True(navegador.Scripts.Contains("Cliente liberado com sucesso!"), navegador.Scripts + PaginaCadastro.Falha(navegador));
            Assert.Equal(new[] { "True|0||Bloqueio de Cliente", "False|1|PAGOU O ATRASADO|Liberação de Cliente" }, Registros());
            Assert.Contains("BlueCircle", NaConsulta(navegador));
        }

        [Fact]
        public void SemClienteERecusado()
        {
            var antes = Registros();

            var navegador = Confirmar("");

            Assert.Contains("É necessário selecionar o cliente!", navegador.Scripts);
            Assert.Equal(antes, Registros());
        }
    }
}
