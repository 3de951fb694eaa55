using System.Collections.Generic;
using System.Text.RegularExpressions;
using Veltatec.Base.Utils;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The supervision release page as the site serves it: a pending request selected in its list
    /// and answered ("Responder") with the supervisor's password in the release window.
    /// </summary>
    [Collection("Operacoes")]
    public class SupervisaoLiberacaoPaginasTests
    {
        private const string URL = "~/Operacoes/Supervisao/FrmSupervisaoLiberacao.aspx";

        private readonly SiteFixture site;

        public SupervisaoLiberacaoPaginasTests(SiteFixture site)
        {
            this.site = site;
            // The user is a supervisor (password 4321) allowed to release the kind 970 but not 971;
            // request 970 asks for the kind 970, request 971 for the kind 971, both unanswered.
            OperacoesPaginasTests.Executar(
                "SET FOREIGN_KEY_CHECKS = 0",
                "INSERT IGNORE INTO TbCad_SupervisorTipoLiberacaoItem (cSupervisorTipoLiberacaoItem, Descricao, TypeCode, Operator) VALUES (970, 'SAIDA DE ESTOQUE SUPERVISIONADA', 3, 0), (971, 'CANCELAR VENDA', 3, 0)",
                "REPLACE INTO TbCad_SupervisorOperacional (cUsuario, Senha) VALUES (1, '" + EncryptUtils.Encrypt("4321") + "')",
                "REPLACE INTO TbCad_SupervisorAcessoLiberacao (cUsuario, cSupervisorTipoLiberacaoItem, Permissao) VALUES (1, 970, 1)",
                "DELETE FROM TbOpr_SupervisorOperacaoLiberacaoItem WHERE cSupervisorOperacaoLiberacao IN (970, 971) OR cSupervisoroOperacaoLiberacaoItem IN (970, 971)",
                "DELETE FROM TbOpr_SupervisorOperacaoLiberacao WHERE cSupervisorOperacaoLiberacao IN (970, 971)",
                "INSERT INTO TbOpr_SupervisorOperacaoLiberacao (cSupervisorOperacaoLiberacao, cEmpresa, cUsuarioRequisitou, Data, Respondida, Liberada, Observacao) VALUES " +
                "(970, 1, 1, NOW(), 0, 0, 'SAIDA SUPERVISIONADA 970'), (971, 1, 1, NOW(), 0, 0, 'CANCELAMENTO 971')",
                "INSERT INTO TbOpr_SupervisorOperacaoLiberacaoItem (cSupervisoroOperacaoLiberacaoItem, cSupervisorOperacaoLiberacao, Descricao, cSupervisorTipoLiberacaoItem, Value) VALUES " +
                "(970, 970, 'Saida de Estoque no valor total de [30,00]', 970, '1'), (971, 971, 'Cancelar a venda 5', 971, '5')",
                "SET FOREIGN_KEY_CHECKS = 1");
        }

        /// <summary>
        /// The list opened from its menu entry (the unanswered requests), the row showing the text
        /// selected and its "Responder" clicked; then the supervisor's password posted with a click of "Liberar".
        /// </summary>
        private Navegador Liberar(string texto)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            string lista = OperacoesPaginasTests.Endereco(URL, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + URL + "'")[0][0]);
            navegador.Abrir(lista);
            Assert.Null(PaginaCadastro.Falha(navegador));
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "btnResponder"), PaginaCadastro.Selecionar(navegador, texto));
            Assert.Null(PaginaCadastro.Falha(navegador));
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtSenhaSupervisor")] = "4321";
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "btnLiberar"), campos);
            return navegador;
        }

        private static object[] Resposta(int liberacao) =>
            OperacoesPaginasTests.Consultar("SELECT Respondida, Liberada, cUsuarioResposta FROM TbOpr_SupervisorOperacaoLiberacao WHERE cSupervisorOperacaoLiberacao = " + liberacao)[0];

        [Fact]
        public void PedidoPendenteLiberadoPeloSupervisor()
        {
            var navegador = Liberar("SAIDA SUPERVISIONADA 970");

            Assert.Contains("Liberação aceita.", Regex.Unescape(navegador.Html));
            Assert.Equal(new object[] { true, true, 1d }, new[] { (object)System.Convert.ToBoolean(Resposta(970)[0]), System.Convert.ToBoolean(Resposta(970)[1]), System.Convert.ToDouble(Resposta(970)[2]) });
        }

        [Fact]
        public void SupervisorSemOAcessoDoPedidoNaoLibera()
        {
            var navegador = Liberar("CANCELAMENTO 971");

            Assert.Contains("Este supervisor não possui os privilégios necessários para esta liberação.", Regex.Unescape(navegador.Html));
            Assert.False(System.Convert.ToBoolean(Resposta(971)[0]));
        }
    }
}
