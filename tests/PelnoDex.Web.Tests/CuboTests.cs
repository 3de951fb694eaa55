using System.Collections.Generic;
using System.Net;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The BI cube viewer (Operacoes/BI/FrmCubeViewer) as the started site serves it, behind the contract
    /// check. No Analysis Services server can be reached here (the AMO stand-in's Connect fails as an
    /// unreachable server's does), so the site holds no cubes and the main page builds no cube menu entry:
    /// the page opens from its catalogue entry, without a cube, and its pivot grid has no fields.
    /// </summary>
    [Collection("Operacoes")]
    public class CuboTests
    {
        private const string PAGINA = "~/Operacoes/BI/FrmCubeViewer.aspx";

        private readonly SiteFixture site;

        public CuboTests(SiteFixture site)
        {
            this.site = site;
        }

        private Navegador Abrir(out string endereco)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            endereco = OperacoesPaginasTests.Endereco(PAGINA, OperacoesPaginasTests.Consultar($"SELECT cPage FROM TbSys_Page WHERE Url = '{PAGINA}'")[0][0]);
            navegador.Abrir(endereco);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            return navegador;
        }

        [Fact]
        public void AnaliseSemCamposERecusada()
        {
            var navegador = Abrir(out string endereco);
            Assert.Contains("<table id=\"pivotGrid\"", navegador.Html);

            navegador.Clicar(endereco, "btnSalvarAnalise", new Dictionary<string, string> { ["cmbAnalise"] = "Vendas por mês" });
            Assert.Contains("A há campos selecionados para a análise.", navegador.Scripts);
            Assert.Empty(OperacoesPaginasTests.Consultar("SELECT * FROM TbCad_UsuarioCuboAnalise WHERE NomeAnalise = 'Vendas por mês'"));
        }

        [Fact]
        public void NomeDeAnaliseDeOutroCuboERecusado()
        {
            OperacoesPaginasTests.Executar("INSERT INTO TbCad_UsuarioCuboAnalise (cUsuarioCuboAnalise, cUsuario, NomeCubo, NomeAnalise, Analise) VALUES (1, 1, 'Vendas', 'Mensal', '{}')");
            var navegador = Abrir(out string endereco);

            navegador.Clicar(endereco, "btnSalvarAnalise", new Dictionary<string, string> { ["cmbAnalise"] = "Mensal" });
            Assert.Contains("Já existe uma análise com esse nome.", navegador.Scripts);
        }
    }
}
