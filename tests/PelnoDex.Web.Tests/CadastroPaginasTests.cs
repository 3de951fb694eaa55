using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The register pages (Cadastros) through the started site, behind the login.
    /// </summary>
    public class CadastroPaginasTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// The refusal of a list page whose grid the catalogue configures only for the pages named after
        /// an entity (TbSys_Page.SearchConfig is the maker's data, not in the repository).
        /// </summary>
        private const string SEM_CONFIGURACAO = "Esta página não possui um XML de configuração e não está marcada como Específica.";

        /// <summary>
        /// Pages of the catalogue that can't open, with the reason.
        /// </summary>
        private static readonly Dictionary<string, string> RECUSADAS = new Dictionary<string, string>
        {
            // Named by the catalogue, not in the site (no page of that name anywhere).
            ["/Cadastros/EFD/FrmCentralRegraTributaria.aspx"] = "404",
            ["/Cadastros/EFD/Tabelas/FrmCad_EFD_ClassificacaoTributaria.aspx"] = "404",
            ["/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_IBS_CBS.aspx"] = "404",
            ["/Cadastros/Financeiro/Credenciado/FrmCad_CredenciadoConsulta.aspx"] = "404",
            ["/Cadastros/Financeiro/FrmCad_FinanceiroCarteira.aspx"] = "404",
            ["/Cadastros/Financeiro/FrmCad_FinanceiroRedeCartao.aspx"] = "404",
            ["/Cadastros/Financeiro/FrmCad_FinanceiroTipoDocumento.aspx"] = "404",
            ["/Cadastros/Fornecedor/FrmCad_ContabilistaPessoaFisica.aspx"] = "404",
            ["/Cadastros/Fornecedor/FrmCad_ContabilistaPessoaJuridica.aspx"] = "404",
            ["/Cadastros/Pessoa/FrmCad_ClientePessoaFinanceiro.aspx"] = "404",
            ["/Cadastros/Pessoa/FrmCad_PessoaFisicaTrabalhoProfissaoFuncao.aspx"] = "404",
            ["/Cadastros/PostoCombustivel/FrmConsulta_ProdutoAnp.aspx"] = "404",
            ["/Cadastros/Produto/FrmReajustePreco.aspx"] = "404",
            ["/Cadastros/Tabelas/FrmCad_PessoaFoneOperadora.aspx"] = "404",
            ["/Cadastros/Tabelas/FrmCad_UF.aspx"] = "404",
            // Named after no entity: the catalogue gives them no search configuration.
            ["/Cadastros/Cliente/Consultas/FrmCad_ClienteConsultaVO.aspx"] = SEM_CONFIGURACAO,
            ["/Cadastros/Produto/FrmCad_FormacaoPrecoSimples.aspx"] = SEM_CONFIGURACAO,
        };

        private readonly SiteFixture site;

        public CadastroPaginasTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void CadaPaginaDeCadastroDoCatalogoAbreOuRecusaPeloMotivoDado()
        {
            // The list pages, as the menu opens them; the edit forms open from their list page.
            var navegador = PaginaCadastro.Entrar(site.Url);
            var paginas = PaginaCadastro.Paginas("/Cadastros/").Where(x => !x.Value.EndsWith("Operacao.aspx")).ToList();
            var abertas = new List<string>();
            var falhas = new List<string>();
            foreach (var pagina in paginas)
            {
                navegador.Abrir($"{pagina.Value}?PageId={pagina.Key}");
                string falha = PaginaCadastro.Falha(navegador);
                if (falha == null)
                    abertas.Add(pagina.Value);
                else if (!(RECUSADAS.TryGetValue(pagina.Value, out string motivo) && falha.Contains(motivo)))
                    falhas.Add(pagina.Value + ": " + falha);
            }

            Assert.True(falhas.Count == 0, string.Join("\n", falhas));
            // The pages that build their grid in code open (the catalogue marks them specific).
            Assert.Contains("/Cadastros/Produto/Tabelas/FrmCad_ProdutoGrupo.aspx", abertas);
            Assert.Contains("/Cadastros/Financeiro/FrmCad_FinanceiroPortador.aspx", abertas);
            Assert.Contains("/Cadastros/Pessoa/FrmCad_Pessoa.aspx", abertas);
            // A page the catalogue configures by its entity opens.
            Assert.Contains("/Cadastros/Tabelas/FrmCad_PessoaFoneTipo.aspx", abertas);
        }
    }
}
