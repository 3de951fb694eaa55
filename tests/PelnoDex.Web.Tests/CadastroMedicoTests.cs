using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The physician register (CentralCredito) through its pages as the site serves them, behind the
    /// login: a physician included through the edit form that the list page opens, shown by the list
    /// and deleted through it; a physician without an address refused as the form says; the
    /// accredited person's form, with the same address control, opens.
    /// </summary>
    public class CadastroMedicoTests : IClassFixture<CadastroSiteFixture>
    {
        private const string LISTA = "/Cadastros/CentralCredito/FrmCad_MedicoPessoaFisica.aspx";
        private readonly Navegador navegador;

        public CadastroMedicoTests(CadastroSiteFixture site)
        {
            navegador = PaginaCadastro.Entrar(site.Url);
        }

        /// <summary>
        /// Opens the list's edit form (Incluir), types the person's CPF and runs the form's CPF search
        /// (its trigger); gives the form's path.
        /// </summary>
        private string AbrirFormulario(string cpf)
        {
            string lista = PaginaCadastro.Lista(LISTA);
            navegador.Abrir(lista);
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "btnIncluir"), PaginaCadastro.Campos(navegador));
            string formulario = Regex.Match(navegador.Html, @"addTab\([^,]*, '[^']*', '[^']*', 'https?://[^/]*([^']*)'").Groups[1].Value;
            navegador.Abrir(formulario);
            Assert.Null(PaginaCadastro.Falha(navegador));
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtCPF")] = cpf;
            navegador.Disparar(formulario, PaginaCadastro.Controle(navegador, "txtCPF"), "TriggerClick", campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            return formulario;
        }

        [Fact]
        public void MedicoDeUmaPessoaCadastradaIncluidoApareceNaListaEExcluidoSai()
        {
            // A person already registered, with her default address and her default (mobile) phone.
            PaginaCadastro.Executar("SET SESSION sql_mode = ''; SET SESSION foreign_key_checks = 0; " +
                "INSERT INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa, DataInclusao) VALUES (70, 'ANA MEDICA', '52998224725', 'F', '2026-01-01'); " +
                "INSERT INTO TbCad_PessoaFisica (cPessoa) VALUES (70); " +
                "INSERT INTO TbCad_PessoaEndereco (cEndereco, cPessoa, CEP, Descricao, Numero, Padrao) VALUES (70, 70, '80020310', 'RUA DAS CLINICAS', '10', 1); " +
                "INSERT INTO TbCad_PessoaFoneTipo (cFoneTipo, Descricao) VALUES (70, 'CELULAR'); " +
                "INSERT INTO TbCad_PessoaFone (cFone, cPessoa, cFoneTipo, Fone, Padrao) VALUES (70, 70, 70, '41999995555', 1)");

            // Her CPF found, the form asks whether to take her record: yes; then the CRM is confirmed.
            string formulario = AbrirFormulario("52998224725");
            var campos = PaginaCadastro.Campos(navegador);
            campos["aproveitarCadastroExistente"] = "true";
            navegador.Chamar(formulario, Regex.Match(navegador.Html, @"ctl00[\w$]*\$contentResourceManager\$").Value + "resourceManagerGenericoBase", "PerguntarCadastrarNovaPessoa", campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtCRM")] = "12345";
            campos[PaginaCadastro.Controle(navegador, "txtEspecialidade")] = "CARDIOLOGIA";
            campos[PaginaCadastro.Controle(navegador, "txtRGDataEmissao")] = "2010-05-20";
            navegador.Clicar(formulario, PaginaCadastro.Controle(navegador, "btnConfirmar"), campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            Assert.Contains("destroy();", navegador.Html);

            // The physician stored for her person with the CRM; the list shows him by his code.
            var medico = OperacoesPaginasTests.Consultar("SELECT cMedico, CRM, Especialidade FROM TbCad_Medico WHERE cPessoa = 70");
            Assert.Equal(new object[] { 1m, "12345", "CARDIOLOGIA" }, medico.Single());
            navegador.Abrir(PaginaCadastro.Lista(LISTA));
            Assert.Contains("{0:'1',primaryKey:'1|'}", navegador.Html);

            // Deleted from the list (the row selected, Excluir confirmed), he leaves it; the person stays.
            string linhas = PaginaCadastro.ExcluirEListar(navegador, LISTA, "1");
            Assert.DoesNotContain("primaryKey:'1|'", linhas);
            Assert.Empty(OperacoesPaginasTests.Consultar("SELECT cMedico FROM TbCad_Medico"));
            Assert.Single(OperacoesPaginasTests.Consultar("SELECT cPessoa FROM TbCad_Pessoa WHERE cPessoa = 70"));
        }

        [Fact]
        public void FormularioDeCredenciadoComSeusUsuariosAbreDaLista()
        {
            // The accredited person's form holds the address control and the grid of its users.
            string lista = PaginaCadastro.Lista("/Cadastros/CentralCredito/FrmCad_CredenciadoPessoaFisica.aspx");
            navegador.Abrir(lista);
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "btnIncluir"), PaginaCadastro.Campos(navegador));
            navegador.Abrir(Regex.Match(navegador.Html, @"addTab\([^,]*, '[^']*', '[^']*', 'https?://[^/]*([^']*)'").Groups[1].Value);

            Assert.Null(PaginaCadastro.Falha(navegador));
            PaginaCadastro.Controle(navegador, "cadUsuario$entityDependenciesGrid$EntityGridUnpersistent$hiddenCommandList");
        }

        [Fact]
        public void MedicoSemEnderecoERecusado()
        {
            // A new person (a valid CPF no one has) confirmed with no address.
            string formulario = AbrirFormulario("11144477735");
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtNome")] = "JOAO MEDICO";
            campos[PaginaCadastro.Controle(navegador, "txtCRM")] = "54321";
            navegador.Clicar(formulario, PaginaCadastro.Controle(navegador, "btnConfirmar"), campos);

            Assert.Contains("É obrigatório cadastrar um endereço.", navegador.Html);
            Assert.DoesNotContain("destroy();", navegador.Html);
        }
    }
}
