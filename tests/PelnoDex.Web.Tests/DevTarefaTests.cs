/*
 * Each test gets a new instance, so the constructor's rows are in place before every test. The
 * constructor creates a user, a project and a developer, and clears the tasks of project 41.
 * Incluir logs in and posts the inclusion form with a given deadline date. The tests then read
 * TbDev_Tarefa and TbOpr_NotificacaoUsuarioLog back to check what the page saved and who it
 * notified. One test inserts a pre-request and its history directly, then checks the dates its
 * operation page shows in the history grid.
 */
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// A development task entered through FrmTarefaIncluir as the task list opens it: the project,
    /// the developer, the deadline and the duration typed, "Confirmar" saves the task assigned to the
    /// developer and notifies him and the user under the tasks' menu; without a deadline, refused.
    /// </summary>
    [Collection("Operacoes")]
    public class DevTarefaTests
    {
        private const string PAGINA = "/Operacoes/Dev/FrmTarefaIncluir.aspx";

        private readonly SiteFixture site;

        public DevTarefaTests(SiteFixture site)
        {
            this.site = site;
            // INSERT IGNORE lets the seed rows survive repeated runs without duplicate-key
            // failures. The DELETE runs before every test, so Assert.Single and Assert.Empty only
            // see this test's task. Developer 42 is tied to user 4101, which is why 4101 gets the
            // second notification.
            OperacoesPaginasTests.Executar(
                "INSERT IGNORE INTO TbCad_Usuario (cUsuario, Nome, Login) VALUES (4101, 'JOAO DEV', 'joaodev')",
                "INSERT IGNORE INTO TbEgn_Projeto (cProjeto, Nome) VALUES (41, 'PORTAL DO CLIENTE')",
                "INSERT IGNORE INTO TbEgn_Desenvolvedor (cDesenvolvedor, Nome, cUsuario) VALUES (42, 'JOAO DEV', 4101)",
                "DELETE FROM TbDev_Tarefa WHERE cProjeto = 41");
        }

        private Navegador Incluir(string prazo)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            navegador.Abrir(PAGINA);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);

            // The deadline is posted as two fields: "2026-12-21" plus "18:00" is stored as
            // DataHoraPrazo 2026-12-21 18:00, as checked further down. txtDuracao "6" becomes
            // HorasDuracao 6.
            OperacoesPaginasTests.Clicar(navegador, PAGINA, "btnConfirmar", new Dictionary<string, string>
            {
                ["txtProjeto"] = "41", ["txtDesenvolvedor"] = "42", ["txtDataPrazo"] = prazo, ["txtHoraPrazo"] = "18:00",
                ["txtDuracao"] = "6", ["txtObservacao"] = "TELA DE BOLETOS"
            });
            return navegador;
        }

        [Fact]
        public void TarefaIncluidaFicaAtribuidaAoDesenvolvedorQueEAvisado()
        {
            var navegador = Incluir("2026-12-21");

            Assert.Contains("Tarefa incluída.", Regex.Unescape(navegador.Html));
            var tarefa = OperacoesPaginasTests.Consultar("SELECT cTarefa, Estado, cDesenvolvedor, cUsuarioDelegador, HorasDuracao, DataHoraPrazo, Observacao FROM TbDev_Tarefa WHERE cProjeto = 41");
            Assert.Single(tarefa);
            // The columns are read by index: 1 Estado, 2 cDesenvolvedor, 3 cUsuarioDelegador, 4
            // HorasDuracao, 5 DataHoraPrazo, 6 Observacao. Each cast unboxes, so it throws if the
            // column comes back as another type.
            Assert.Equal(1, (int)tarefa[0][1]);
            Assert.Equal(42m, (decimal)tarefa[0][2]);
            Assert.Equal(1m, (decimal)tarefa[0][3]);
            Assert.Equal(6, (int)tarefa[0][4]);
            Assert.Equal(new System.DateTime(2026, 12, 21, 18, 0, 0), (System.DateTime)tarefa[0][5]);
            Assert.Equal("TELA DE BOLETOS", tarefa[0][6]);

            // The developer and the user who entered it, each under the tasks' menu.
            var avisos = OperacoesPaginasTests.Consultar($"SELECT cUsuarioDestinatario, cMenu, Mensagem FROM TbOpr_NotificacaoUsuarioLog WHERE Mensagem LIKE '%Tarefa [{tarefa[0][0]}]%' ORDER BY cUsuarioDestinatario");
            // The query orders by recipient, so row 0 is user 1, who entered the task, and row 1
            // is the developer's user 4101.
            Assert.Equal(2, avisos.Count);
            Assert.Equal(1m, (decimal)avisos[0][0]);
            Assert.Equal(4101m, (decimal)avisos[1][0]);
            Assert.All(avisos, a => Assert.Equal(358m, (decimal)a[1]));
            // Only the developer's message is checked. It starts with the project's name, then the
            // task id that the LIKE above matched.
            Assert.StartsWith("Projeto [PORTAL DO CLIENTE]: Tarefa [", (string)avisos[1][2]);
        }

        [Fact]
        public void HistoricoDaPreSolicitacaoMostraSuaPrevisao()
        {
            // Pre-request 4401 with one history entry made on 02/03/2026 09:30, its forecast for 15/04/2026 14:00.
            OperacoesPaginasTests.Executar("SET SESSION sql_mode = ''", "SET SESSION foreign_key_checks = 0",
                "INSERT IGNORE INTO TbOpr_Operacao (cOperacao, cEmpresa, cUsuario, Descricao, Data, Hora) VALUES (4401, 1, 1, 'PRE-SOLICITACAO', '2026-03-02', '09:30:00')",
                "INSERT IGNORE INTO TbDev_PreSolicitacaoMudanca (cPreSolicitacaoMudanca, cOperacao, cProjeto, Estado, Observacao) VALUES (4401, 4401, 41, 0, 'TELA DE BOLETOS')",
                "INSERT IGNORE INTO TbDev_PreSolicitacaoMudancaHistorico (cPreSolicitacaoMudancaHistorico, cPreSolicitacaoMudanca, EstadoAnterior, EstadoNovo, cOperacao, Data, Hora, DataHora, DataPrevisao, HoraPrevisao) " +
                "VALUES (4401, 4401, 0, 1, 4401, '2026-03-02', '09:30:00', '2026-03-02 09:30:00', '2026-04-15', '14:00:00')");
            var navegador = OperacoesPaginasTests.Entrar(site);

            // The page takes its key encrypted with EncryptUtils. The encrypted text is
            // URL-encoded so it passes intact in the query string.
            navegador.Abrir("/Operacoes/Dev/FrmPreSolicitacaoMudancaOperacao.aspx?PrimaryKey=" + WebUtility.UrlEncode(Veltatec.Base.Utils.EncryptUtils.Encrypt("4401")));

            // The history grid's row: Data, then Previsão.
            Assert.Contains("3:'02/03/2026 - 09:30',4:'15/04/2026'", navegador.Html);
        }

        [Fact]
        public void TarefaSemPrazoERecusada()
        {
            // An empty deadline date is posted with the other fields still filled, so only the
            // deadline triggers the refusal.
            var navegador = Incluir("");

            Assert.Contains("O prazo não pode ser vazio.", Regex.Unescape(navegador.Html));
            // Nothing is saved for project 41, because the constructor cleared its tasks
            // beforehand.
            Assert.Empty(OperacoesPaginasTests.Consultar("SELECT cTarefa FROM TbDev_Tarefa WHERE cProjeto = 41"));
        }
    }
}
