using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The attendances' list (FrmAtendimentos) through the started site: a seller's open attendance
    /// is cancelled from it ("Cancelar Atendimento", its reason window confirmed with a note); a sold
    /// attendance (a counter sale made as ConferenciaPaginasTests makes it) is refused.
    /// </summary>
    public class AtendimentosPaginasTests : IClassFixture<SiteFixture>
    {
        private const string NOVO = "/Operacoes/Atendimento/FrmNovoAtendimento.aspx?TabId=tabPanelPrincipal";

        private const string CAMPO = "ctl00$ctl00$ctl00$contentGenerico$contentGenerico$contentPrincipal$";

        private readonly SiteFixture site;

        private static bool reiniciado;

        public AtendimentosPaginasTests(SiteFixture site)
        {
            this.site = site;
            ConferenciaPaginasTests.Cadastrar();
            if (!reiniciado)
                site.Reiniciar();
            reiniciado = true;
        }

        /// <summary>The attendances' list as its menu opens it, with the given attendance selected ("cAtendimento|cEmpresa|").</summary>
        private static Dictionary<string, string> Lista(Navegador navegador, string atendimento, out string lista)
        {
            var pagina = OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '~/Operacoes/Atendimento/FrmAtendimentos.aspx'").Single();
            lista = OperacoesPaginasTests.Endereco("~/Operacoes/Atendimento/FrmAtendimentos.aspx", pagina[0]);
            navegador.Abrir(lista);
            Assert.Null(PaginaCadastro.Falha(navegador));
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "rowSelectionModelGridPanel_gridPanelConsultaControl")] = atendimento + "|1|";
            return campos;
        }

        [Fact]
        public void AtendimentoAbertoCanceladoEVendidoRecusado()
        {
            var navegador = PaginaCadastro.Entrar(site.Url);
            string venda = ConferenciaPaginasTests.Vender(navegador);
            string vendido = ConferenciaPaginasTests.Consultar($"SELECT cAtendimento FROM TbOpr_Venda WHERE cVenda = {venda}").Single();
            // the seller's new attendance, open
            navegador.Abrir(NOVO);
            navegador.Clicar(NOVO, CAMPO + "btnConfirmarAcesso", new Dictionary<string, string> { [CAMPO + "txtVendedor"] = "6", [CAMPO + "txtSenha"] = "4321" });
            string aberto = ConferenciaPaginasTests.Consultar("SELECT MAX(cAtendimento) FROM TbOpr_Atendimento WHERE cVendedor = 6 AND Estado = 1").Single();

            // "Cancelar Atendimento" on the open one: its reason window confirmed with a note
            var campos = Lista(navegador, aberto, out string lista);
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "menuCancelar"), campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            string selecao = PaginaCadastro.Controle(navegador, "rowSelectionModelGridPanel_gridPanelConsultaControl");
            campos = PaginaCadastro.Campos(navegador);
            campos[selecao] = aberto + "|1|";
            campos[PaginaCadastro.Controle(navegador, "txtObservacao")] = "CLIENTE DESISTIU";
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "btnConfirmarDesistenciaMotivo"), campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            Assert.Equal(new[] { "100|1" }, ConferenciaPaginasTests.Consultar($"SELECT Estado, cUsuarioCancelamento FROM TbOpr_Atendimento WHERE cAtendimento = {aberto}"));

            // the sold one: refused, left as it is
            campos = Lista(navegador, vendido, out lista);
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "menuCancelar"), campos);
            Assert.Contains("Não é possível cancelar um atendimento que não está aberto.", navegador.Scripts);
            Assert.Equal(new[] { "15" }, ConferenciaPaginasTests.Consultar($"SELECT Estado FROM TbOpr_Atendimento WHERE cAtendimento = {vendido}"));
        }
    }
}
