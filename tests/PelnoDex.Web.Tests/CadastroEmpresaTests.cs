using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The company register through its pages as the site serves them, behind the login: the
    /// company's address and phone added through the popups of its form's grids, the company shown
    /// by the list and its search, then deleted through the list; a new company, whose form sets no
    /// contract, refused by the database.
    /// </summary>
    public class CadastroEmpresaTests : IClassFixture<CadastroSiteFixture>
    {
        private const string EMPRESAS = "/Cadastros/Empresa/FrmCad_Empresa.aspx";

        private readonly Navegador navegador;

        public CadastroEmpresaTests(CadastroSiteFixture site)
        {
            navegador = PaginaCadastro.Entrar(site.Url);
        }

        /// <summary>
        /// Opens the list's form by the given action (with the given row selected, if any), gives its path.
        /// </summary>
        private string AbrirFormulario(string acao, string linha = null)
        {
            string lista = PaginaCadastro.Lista(EMPRESAS);
            navegador.Abrir(lista);
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, acao), linha == null ? PaginaCadastro.Campos(navegador) : PaginaCadastro.Selecionar(navegador, linha));
            string formulario = System.Net.WebUtility.HtmlDecode(Regex.Match(navegador.Html, @"addTab\([^,]*, '[^']*', '[^']*', 'https?://[^/]*([^']*)'").Groups[1].Value);
            navegador.Abrir(formulario);
            Assert.Null(PaginaCadastro.Falha(navegador));
            return formulario;
        }

        /// <summary>
        /// Adds a row to the grid of the form's given control as the user does: its "Incluir" opens
        /// the popup, whose fields (by control id) are posted with a click of its "Confirmar".
        /// </summary>
        private void AdicionarNaGrade(string formulario, string controle, IDictionary<string, string> valores)
        {
            navegador.Clicar(formulario, PaginaCadastro.Controle(navegador, controle + "$entityDependenciesGrid$btnIncluir"), PaginaCadastro.Campos(navegador));
            Assert.Null(PaginaCadastro.Falha(navegador));
            var campos = PaginaCadastro.Campos(navegador);
            foreach (var valor in valores)
                campos[PaginaCadastro.Controle(navegador, controle + "$entityDependenciesGrid$" + valor.Key)] = valor.Value;
            navegador.Clicar(formulario, PaginaCadastro.Controle(navegador, controle + "$entityDependenciesGrid$BtnConfirmar"), campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
        }

        /// <summary>
        /// The address and the phone through the popups, then the form confirmed.
        /// </summary>
        private void ConfirmarComEnderecoEFone(string formulario, IDictionary<string, string> valores)
        {
            AdicionarNaGrade(formulario, "cadPessoaEndereco", new Dictionary<string, string> { ["txtEndereco"] = "RUA XV DE NOVEMBRO", ["txtNumero"] = "100", ["txtCep"] = "80020310" });
            Assert.Contains("RUA XV DE NOVEMBRO", Regex.Match(navegador.Html, @"addGrid\([^;]*;").Value);
            PaginaCadastro.Executar("INSERT IGNORE INTO TbCad_PessoaFoneTipo (cFoneTipo, Descricao) VALUES (80, 'COMERCIAL')");
            AdicionarNaGrade(formulario, "cadPessoaFone", new Dictionary<string, string> { ["txtFone"] = "(41) 3333-4444", ["txtTipoFone"] = "80" });

            var campos = PaginaCadastro.Campos(navegador);
            foreach (var valor in valores)
                campos[PaginaCadastro.Controle(navegador, valor.Key)] = valor.Value;
            navegador.Clicar(formulario, PaginaCadastro.Controle(navegador, "btnConfirmar"), campos);
        }

        [Fact]
        public void EmpresaComEnderecoEFoneDaGradeApareceNaListaESuaPesquisaEExcluida()
        {
            // A company (as the database updater's company form writes it, its contract empty) with
            // no address nor phone yet.
            PaginaCadastro.Executar("SET SESSION sql_mode = ''; SET SESSION foreign_key_checks = 0; " +
                "INSERT INTO TbCad_Pessoa (cPessoa, NomeRazao, ApelidoFantasia, CpfCnpj, TipoPessoa, DataInclusao) VALUES (80, 'FILIAL CENTRO LTDA', 'FILIAL CENTRO', '45543915000181', 'J', '2026-01-01'); " +
                "INSERT INTO TbCad_PessoaJuridica (cPessoa, DataFundacao) VALUES (80, '2010-05-20'); " +
                "INSERT INTO TbCad_Empresa (cEmpresa, cPessoa, Contrato) VALUES (2, 80, '')");

            ConfirmarComEnderecoEFone(AbrirFormulario("btnEditar", "FILIAL CENTRO"), new Dictionary<string, string>());
            Assert.Null(PaginaCadastro.Falha(navegador));
            Assert.Contains("destroy();", navegador.Html);
            Assert.Equal(new object[] { "RUA XV DE NOVEMBRO", "100", "80020310", true }, OperacoesPaginasTests.Consultar("SELECT Descricao, Numero, CEP, Padrao FROM TbCad_PessoaEndereco WHERE cPessoa = 80").Single());
            Assert.Equal(new object[] { "4133334444", true }, OperacoesPaginasTests.Consultar("SELECT Fone, Padrao FROM TbCad_PessoaFone WHERE cPessoa = 80").Single());

            string lista = PaginaCadastro.Lista(EMPRESAS);
            navegador.Abrir(lista);
            Assert.Contains("'FILIAL CENTRO LTDA'", navegador.Html);

            // The list's "Razão" filter (its search-all box looks at no text column).
            var campos = PaginaCadastro.Campos(navegador);
            campos["_2__0__EmpresaVO__PessoaJuridica__Pessoa__NomeRazao"] = "FILIAL";
            string store = PaginaCadastro.Controle(navegador, "rowSelectionModelGridPanel_gridPanelConsultaControl").Replace("rowSelectionModelGridPanel", "storeGridPanel");
            navegador.Postar(lista, store, "Refresh:0:100", campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            string linhas = navegador.Html;
            Assert.Contains("<td>FILIAL CENTRO LTDA</td>", linhas);
            Assert.DoesNotContain("Comercio Exemplo", linhas);

            // Deleted from the list (the row selected, Excluir confirmed), it leaves it.
            linhas = PaginaCadastro.ExcluirEListar(navegador, EMPRESAS, "FILIAL CENTRO");
            Assert.DoesNotContain("FILIAL CENTRO", linhas);
            Assert.Empty(OperacoesPaginasTests.Consultar("SELECT cEmpresa FROM TbCad_Empresa WHERE cEmpresa = 2"));
        }

        [Fact]
        public void EmpresaNovaSemContratoERecusadaPeloBanco()
        {
            // A new company through the same form and popups: the form gives the company no contract
            // (the column is required), so the database refuses its row and the form stays open.
            ConfirmarComEnderecoEFone(AbrirFormulario("btnIncluir"), new Dictionary<string, string> { ["txtCNPJ"] = "11444777000161", ["txtRazao"] = "FILIAL NORTE LTDA", ["txtFantasia"] = "FILIAL NORTE", ["txtDataFundacao"] = "2012-03-01" });

            Assert.Contains(@"Column \'Contrato\' cannot be null", navegador.Html);
            Assert.DoesNotContain("destroy();", navegador.Html);
        }
    }
}
