using System.Linq;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The deliveries (FrmEntrega, FrmEntregaOperacao) belong to the "Entrega" module, which comes from
    /// the company's contract: the company without contract sees the sales list (FrmVenda) without its
    /// "Entrega" action, from which a sale's deliveries are opened, and the deliveries' list without
    /// the action that starts a new one.
    /// </summary>
    [Collection("Operacoes")]
    public class AtendimentoEntregaPaginasTests
    {
        private readonly SiteFixture site;

        public AtendimentoEntregaPaginasTests(SiteFixture site)
        {
            this.site = site;
        }

        private static string Endereco(string pagina)
        {
            return OperacoesPaginasTests.Endereco("~" + pagina, PaginaCadastro.Paginas(pagina).Single(x => x.Value == pagina).Key);
        }

        [Fact]
        public void EntregaDeUmaVendaSemOModuloNaoSeAbre()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);

            navegador.Abrir(Endereco("/Operacoes/Atendimento/FrmVenda.aspx"));
            Assert.Null(PaginaCadastro.Falha(navegador));
            Assert.Contains("menuConferencia", navegador.Html);
            Assert.DoesNotContain("menuEntrega", navegador.Html);

            navegador.Abrir(Endereco("/Operacoes/Atendimento/Entrega/FrmEntrega.aspx"));
            Assert.Null(PaginaCadastro.Falha(navegador));
            Assert.Contains("menuConcluirEntrega", navegador.Html);
            Assert.DoesNotContain("menuNovaEntrega", navegador.Html);
        }
    }
}
