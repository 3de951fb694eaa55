/*
 * Drives the register pages of several areas through the site in a logged-in session. Most tests
 * use PaginaCadastro's helpers to include records, read the list, search it and delete from it.
 * The label tests instead open the edit form through AbrirInclusao and post a multipart request
 * with a layout file attached. Refusals are checked through the alert scripts or HTML the page
 * returns, together with the absence of destroy(), which appears after every successful
 * confirmation in these tests.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The other areas' registers (Seguranca, Fornecedor, Sistema, Atendimento, Empresa) through their
    /// pages as the site serves them, behind the login: included through the edit form, shown by the
    /// list and its search, deleted through the list; a refusal the page's code checks for.
    /// </summary>
    public class CadastroAreasOutrasTests : IClassFixture<CadastroSiteFixture>
    {
        private const string USUARIOS = "/Cadastros/Seguranca/FrmCad_Usuario.aspx";

        private const string ETIQUETAS = "/Cadastros/Sistema/Etiqueta/FrmCad_Etiqueta.aspx";

        private readonly Navegador navegador;

        public CadastroAreasOutrasTests(CadastroSiteFixture site)
        {
            navegador = PaginaCadastro.Entrar(site.Url);
        }

        /// <summary>
        /// Opens the edit form as the list's "Incluir" action does: its path (the tab's URL), the
        /// form open in the navigator.
        /// </summary>
        private string AbrirInclusao(string lista)
        {
            // Loading the list first gives the hidden fields and control ids that the Incluir
            // click must post back.
            navegador.Abrir(lista);
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "btnIncluir"), PaginaCadastro.Campos(navegador));
            // The click answers with a script that opens the form in a tab. The regex takes the
            // fourth argument of addTab, an absolute URL, and keeps only the path after the host,
            // so the form opens on the same site.
            string formulario = Regex.Match(navegador.Html, @"addTab\([^,]*, '[^']*', '[^']*', 'https?://[^/]*([^']*)'").Groups[1].Value;
            navegador.Abrir(formulario);
            Assert.Null(PaginaCadastro.Falha(navegador));
            return formulario;
        }

        [Fact]
        public void SegurancaUsuarioIncluidoApareceNaListaESuaPesquisaEExclusaoRecusadaOMantem()
        {
            // IncluirEListar leaves the list open in navegador, so its HTML holds the new user.
            PaginaCadastro.IncluirEListar(navegador, USUARIOS, new Dictionary<string, string> { ["txtNome"] = "CAIXA NOTURNO", ["txtLogin"] = "caixa2", ["txtSenha"] = "9876", ["txtEmpresa"] = "1", ["chkAtivo"] = "on" });
            Assert.Contains("'CAIXA NOTURNO'", navegador.Html);

            // The list's "Nome" filter (its search-all box looks at the active flag alone).
            string lista = PaginaCadastro.Lista(USUARIOS);
            var campos = PaginaCadastro.Campos(navegador);
            // The filter field's name follows the grid's naming for the Nome column of UsuarioVO.
            campos["_1__0__UsuarioVO__Nome"] = "NOTURNO";
            // The store's id is derived from the selection model's client id by swapping the
            // prefix, and the store is then posted a Refresh:0:100 with the filter set.
            string store = PaginaCadastro.Controle(navegador, "rowSelectionModelGridPanel_gridPanelConsultaControl").Replace("rowSelectionModelGridPanel", "storeGridPanel");
            navegador.Postar(lista, store, "Refresh:0:100", campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            Assert.Contains("<td>CAIXA NOTURNO</td>", navegador.Html);
            // The fixture's own user must drop out of the rows, which shows the filter was applied
            // and not just the full list returned.
            Assert.DoesNotContain(SiteFixture.USUARIO, navegador.Html);

            // Its deletion from the list is refused by the database: the settings its form stored
            // for it (seller, cash register...) name it. The user stays listed.
            navegador.Abrir(lista);
            // Selecionar builds the posted fields with the named row selected, and
            // confirmaExclusao answers the deletion prompt.
            campos = PaginaCadastro.Selecionar(navegador, "CAIXA NOTURNO");
            campos["confirmaExclusao"] = "true";
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "btnExcluir"), campos);
            // The refusal surfaces in the page's scripts as the database's foreign key name.
            Assert.Contains("FK_TbCad_UsuarioParametroConfig_cUsuario", navegador.Scripts);
            navegador.Abrir(lista);
            Assert.Contains("'CAIXA NOTURNO'", navegador.Html);
        }

        [Fact]
        public void SegurancaUsuarioSemEmpresaPadraoERecusado()
        {
            // No company is given, so the save must be refused and the form must stay open.
            PaginaCadastro.Incluir(navegador, PaginaCadastro.Lista(USUARIOS), new Dictionary<string, string> { ["txtNome"] = "ESTOQUISTA", ["txtLogin"] = "estoque", ["txtSenha"] = "1111" });

            Assert.Contains("Preencha a empresa padrão.", navegador.Scripts);
            Assert.DoesNotContain("destroy();", navegador.Html);
        }

        [Fact]
        public void FornecedorTipoIncluidoApareceNaListaESuaPesquisaEExcluidoSai()
        {
            const string lista = "/Cadastros/Fornecedor/Tabelas/FrmCad_FornecedorTipo.aspx";
            // DISTRIBUIDOR is the control row that the search must exclude and the deletion must
            // leave.
            PaginaCadastro.IncluirEListar(navegador, lista, new Dictionary<string, string> { ["txtDescricao"] = "DISTRIBUIDOR" });
            string linhas = PaginaCadastro.IncluirEListar(navegador, lista, new Dictionary<string, string> { ["txtDescricao"] = "FABRICANTE" });
            Assert.Contains("'FABRICANTE'", linhas);

            // Pesquisar runs the list's search-all box for the given value type and returns the
            // rows; FABRIC matches only FABRICANTE.
            linhas = PaginaCadastro.Pesquisar(navegador, PaginaCadastro.Lista(lista), "FornecedorTipoVO", "FABRIC");
            Assert.Contains("<td>FABRICANTE</td>", linhas);
            Assert.DoesNotContain("DISTRIBUIDOR", linhas);

            linhas = PaginaCadastro.ExcluirEListar(navegador, lista, "FABRICANTE");
            Assert.DoesNotContain("'FABRICANTE'", linhas);
            Assert.Contains("'DISTRIBUIDOR'", linhas);
        }

        [Fact]
        public void SistemaEtiquetaIncluidaComSeuArquivoApareceNaListaESuaPesquisaEExcluidaSai()
        {
            // The label's layout file, as the browser sends a file of a type it doesn't know.
            string lista = PaginaCadastro.Lista(ETIQUETAS);
            // Two labels are included the same way so the search has one to exclude; each pass
            // opens a fresh form.
            foreach (string descricao in new[] { "GONDOLA PEQUENA", "PRATELEIRA" })
            {
                string formulario = AbrirInclusao(lista);
                var campos = PaginaCadastro.Campos(navegador);
                campos[PaginaCadastro.Controle(navegador, "txtTitulo")] = "ETIQUETA " + descricao;
                campos[PaginaCadastro.Controle(navegador, "txtDescricao")] = descricao;
                // TipoDoAnexo sets the file part's content type; octet-stream is what a browser
                // sends for an extension it doesn't know, such as .frx.
                navegador.TipoDoAnexo = "application/octet-stream";
                // Anexar posts the form as multipart, with the file under the upload control's
                // name, as a click on btnConfirmar would.
                navegador.Anexar(formulario, PaginaCadastro.Controle(navegador, "btnConfirmar"), campos, PaginaCadastro.Controle(navegador, "txtEtiquetaFileUpload"), "gondola.frx", Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><Report/>"));
                Assert.Null(PaginaCadastro.Falha(navegador));
                Assert.Contains("destroy();", navegador.Html);
            }
            navegador.Abrir(lista);
            Assert.Contains("'GONDOLA PEQUENA'", navegador.Html);

            // GONDOLA matches only the first label's description.
            string linhas = PaginaCadastro.Pesquisar(navegador, lista, "EtiquetaVO", "GONDOLA");
            Assert.Contains("<td>GONDOLA PEQUENA</td>", linhas);
            Assert.DoesNotContain("PRATELEIRA", linhas);

            // Like IncluirEListar, ExcluirEListar is given the page path, while Pesquisar and
            // navegador.Abrir take the address that PaginaCadastro.Lista builds from it.
            linhas = PaginaCadastro.ExcluirEListar(navegador, ETIQUETAS, "GONDOLA PEQUENA");
            Assert.DoesNotContain("'GONDOLA PEQUENA'", linhas);
            Assert.Contains("'PRATELEIRA'", linhas);
        }

        [Fact]
        public void SistemaEtiquetaComArquivoQueNaoEEtiquetaERecusada()
        {
            // A text file is sent as the label's layout.
            string formulario = AbrirInclusao(PaginaCadastro.Lista(ETIQUETAS));
            // Only the title is filled in, so the refusal checked below concerns the file.
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtTitulo")] = "ETIQUETA BALCAO";
            // The file part is sent as text/plain with plain text as its content.
            navegador.TipoDoAnexo = "text/plain";
            navegador.Anexar(formulario, PaginaCadastro.Controle(navegador, "btnConfirmar"), campos, PaginaCadastro.Controle(navegador, "txtEtiquetaFileUpload"), "balcao.txt", Encoding.UTF8.GetBytes("ETIQUETA"));

            // The page's message is matched exactly as the page writes it.
            Assert.Contains("O arquivo não é um etiqueta.", navegador.Scripts);
            Assert.DoesNotContain("destroy();", navegador.Html);
        }

        [Fact]
        public void AtendimentoComandaIncluidaApareceNaListaESuaPesquisaEExcluidaSai()
        {
            const string lista = "/Cadastros/Atendimento/FrmCad_Comanda.aspx";
            // Each table gets a code, company, description and number; MESA VARANDA is the row
            // that the search and deletion must leave alone.
            PaginaCadastro.IncluirEListar(navegador, lista, new Dictionary<string, string> { ["txtCodigo"] = "41", ["txtEmpresa"] = "1", ["txtDescricao"] = "MESA VARANDA", ["txtNumero"] = "41" });
            string linhas = PaginaCadastro.IncluirEListar(navegador, lista, new Dictionary<string, string> { ["txtCodigo"] = "42", ["txtEmpresa"] = "1", ["txtDescricao"] = "MESA SALAO", ["txtNumero"] = "42" });
            Assert.Contains("'MESA SALAO'", linhas);

            // MESA S matches MESA SALAO but not MESA VARANDA.
            linhas = PaginaCadastro.Pesquisar(navegador, PaginaCadastro.Lista(lista), "ComandaVO", "MESA S");
            Assert.Contains("<td>MESA SALAO</td>", linhas);
            Assert.DoesNotContain("VARANDA", linhas);

            linhas = PaginaCadastro.ExcluirEListar(navegador, lista, "MESA SALAO");
            Assert.DoesNotContain("'MESA SALAO'", linhas);
            Assert.Contains("'MESA VARANDA'", linhas);
        }

        [Fact]
        public void EmpresaSemEnderecoERecusada()
        {
            // The company's form (legal person, addresses, phones) confirmed with its CNPJ and
            // names and no address.
            PaginaCadastro.Incluir(navegador, PaginaCadastro.Lista("/Cadastros/Empresa/FrmCad_Empresa.aspx"), new Dictionary<string, string> { ["txtCNPJ"] = "45543915000181", ["txtRazao"] = "FILIAL CENTRO LTDA", ["txtFantasia"] = "FILIAL CENTRO" });

            // The message is checked in the whole HTML, not only in the scripts.
            Assert.Contains("É obrigatório cadastrar um endereço.", navegador.Html);
            Assert.DoesNotContain("destroy();", navegador.Html);
        }
    }
}
