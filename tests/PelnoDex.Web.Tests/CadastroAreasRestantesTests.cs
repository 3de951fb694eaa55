/*
 * Exercises register pages of several areas end to end through a logged-in Navegador, checking
 * both what the site sends back (HTML, scripts, grid rows) and what the database holds through
 * OperacoesPaginasTests.Consultar. Most tests drive the PaginaCadastro helpers (IncluirEListar,
 * Pesquisar, ExcluirEListar, Editar); the rest post controls, events and resource-manager calls
 * directly. Seed rows go in through PaginaCadastro.Executar, some with foreign key checks and
 * sql_mode off so only the columns a page reads need filling. A department's products are reached
 * by three private helpers used in order: AbrirProdutosDoDepartamento gives the page path, and
 * IncluirProduto and Listar act on it. All tests in the class share one CadastroSiteFixture, so
 * checks over whole tables hold only because no other test here writes those tables.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Veltatec.Base.Utils;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The registers of the remaining areas (CentralCredito's services, Farmacia, Balanca, the mobile
    /// devices) and the PDV load through their pages as the site serves them, behind the login:
    /// included through the edit form, shown by the list and its search, deleted through the list;
    /// a refusal the page's code checks for.
    /// </summary>
    public class CadastroAreasRestantesTests : IClassFixture<CadastroSiteFixture>
    {
        /// <summary>
        /// The Departamento page, used both to include the department the scales belong to and to
        /// reach a department's products.
        /// </summary>
        private const string DEPARTAMENTOS = "/Cadastros/Balanca/FrmCad_Departamento.aspx";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test logs in with its own session
        /// while the fixture's site is shared.
        /// </summary>
        private readonly Navegador navegador;

        public CadastroAreasRestantesTests(CadastroSiteFixture site)
        {
            navegador = PaginaCadastro.Entrar(site.Url);
        }

        [Fact]
        public void CentralCreditoServicoIncluidoApareceNaListaESuaPesquisaEExcluidoSai()
        {
            const string lista = "/Cadastros/CentralCredito/FrmCad_ServicoCentralCredito.aspx";
            // Amounts are typed with a decimal comma, as the form takes them; "150,50" is read
            // back below as 150.5.
            PaginaCadastro.IncluirEListar(navegador, lista, new Dictionary<string, string> { ["txtDescricao"] = "CONSULTA CARDIOLOGICA", ["txtComissao"] = "10,00", ["txtPreco"] = "150,50" });
            // The second inclusion's list is the one checked, so it shows the first record still
            // listed after another is added.
            string linhas = PaginaCadastro.IncluirEListar(navegador, lista, new Dictionary<string, string> { ["txtDescricao"] = "EXAME DE SANGUE", ["txtPreco"] = "35,00" });
            Assert.Contains("'CONSULTA CARDIOLOGICA'", linhas);
            // The form's own save stores the amounts it parses.
            Assert.Equal(new object[] { 10m, 150.5m }, OperacoesPaginasTests.Consultar("SELECT Comissao, Preco FROM TbCad_ServicoCentralCredito WHERE Descricao = 'CONSULTA CARDIOLOGICA'").Single());

            // The search by "EXAME" must keep only the matching row; its result is checked as
            // table cells, the list as quoted values, as each one renders them.
            linhas = PaginaCadastro.Pesquisar(navegador, PaginaCadastro.Lista(lista), "ServicoCentralCreditoVO", "EXAME");
            Assert.Contains("<td>EXAME DE SANGUE</td>", linhas);
            Assert.DoesNotContain("CARDIOLOGICA", linhas);

            // Deletion selects the row by its shown description; the remaining record shows only
            // the chosen row went.
            linhas = PaginaCadastro.ExcluirEListar(navegador, lista, "EXAME DE SANGUE");
            Assert.DoesNotContain("'EXAME DE SANGUE'", linhas);
            Assert.Contains("'CONSULTA CARDIOLOGICA'", linhas);
        }

        [Fact]
        public void CentralCreditoCredenciadoDeUmaPessoaCadastradaIncluidoApareceNaListaEExcluidoSai()
        {
            // A person already registered, with her default address and her default phone.
            PaginaCadastro.Executar("SET SESSION sql_mode = ''; SET SESSION foreign_key_checks = 0; " +
                "INSERT INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa, DataInclusao) VALUES (80, 'CARLOS CREDENCIADO', '12345678909', 'F', '2026-01-01'); " +
                "INSERT INTO TbCad_PessoaFisica (cPessoa) VALUES (80); " +
                "INSERT INTO TbCad_PessoaEndereco (cEndereco, cPessoa, CEP, Descricao, Numero, Padrao) VALUES (80, 80, '80020310', 'RUA DAS FARMACIAS', '20', 1); " +
                "INSERT INTO TbCad_PessoaFoneTipo (cFoneTipo, Descricao) VALUES (80, 'CELULAR'); " +
                "INSERT INTO TbCad_PessoaFone (cFone, cPessoa, cFoneTipo, Fone, Padrao) VALUES (80, 80, 80, '41988887777', 1)");
            const string lista = "/Cadastros/CentralCredito/FrmCad_CredenciadoPessoaFisica.aspx";
            navegador.Abrir(PaginaCadastro.Lista(lista));
            navegador.Clicar(PaginaCadastro.Lista(lista), PaginaCadastro.Controle(navegador, "btnIncluir"), PaginaCadastro.Campos(navegador));
            // The Incluir button answers with a script that adds a tab; the regex keeps the form's
            // path after the scheme and host so it can be opened on the test site.
            string formulario = Regex.Match(navegador.Html, @"addTab\([^,]*, '[^']*', '[^']*', 'https?://[^/]*([^']*)'").Groups[1].Value;
            navegador.Abrir(formulario);
            Assert.Null(PaginaCadastro.Falha(navegador));

            // Her CPF found by the form's search, the form takes her record (yes to its question) and is confirmed.
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtCPF")] = "12345678909";
            // Typing the CPF alone does not search: the field's TriggerClick event is posted so
            // the page looks up the person already stored with that CPF.
            navegador.Disparar(formulario, PaginaCadastro.Controle(navegador, "txtCPF"), "TriggerClick", campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            campos = PaginaCadastro.Campos(navegador);
            // The answer to the page's question about reusing the existing record goes as this
            // field, and the resource manager's PerguntarCadastrarNovaPessoa method is called
            // directly, its control name built from the prefix found on the page.
            campos["aproveitarCadastroExistente"] = "true";
            navegador.Chamar(formulario, Regex.Match(navegador.Html, @"ctl00[\w$]*\$contentResourceManager\$").Value + "resourceManagerGenericoBase", "PerguntarCadastrarNovaPessoa", campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            campos = PaginaCadastro.Campos(navegador);
            // The RG issue date is the one field filled by hand before confirming.
            campos[PaginaCadastro.Controle(navegador, "txtRGDataEmissao")] = "2010-05-20";
            navegador.Clicar(formulario, PaginaCadastro.Controle(navegador, "btnConfirmar"), campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            // Success is checked by the destroy(); call in the response, together with the stored
            // row below.
            Assert.Contains("destroy();", navegador.Html);

            // The accredited stored for her person; the list shows him by his code; deleted, he leaves it.
            Assert.Equal(new object[] { 1m }, OperacoesPaginasTests.Consultar("SELECT cCredenciado FROM TbCad_Credenciado WHERE cPessoa = 80").Single());
            navegador.Abrir(PaginaCadastro.Lista(lista));
            // The list keys the accredited by his code followed by the separator, so code 1 shows
            // as '1|'; ExcluirEListar then selects him by that code.
            Assert.Contains("primaryKey:'1|'", navegador.Html);
            string linhas = PaginaCadastro.ExcluirEListar(navegador, lista, "1");
            Assert.DoesNotContain("primaryKey:'1|'", linhas);
            // The whole table is checked empty, which holds only because no other test in this
            // class stores accredited.
            Assert.Empty(OperacoesPaginasTests.Consultar("SELECT cCredenciado FROM TbCad_Credenciado"));
        }

        [Fact]
        public void FarmaciaLaboratorioIncluidoApareceNaListaESuaPesquisaEExcluidoSai()
        {
            const string lista = "/Cadastros/Farmacia/FrmCad_FarmaciaLaboratorio.aspx";
            PaginaCadastro.IncluirEListar(navegador, lista, new Dictionary<string, string> { ["txtDescricao"] = "LABORATORIO SUL" });
            string linhas = PaginaCadastro.IncluirEListar(navegador, lista, new Dictionary<string, string> { ["txtDescricao"] = "GENERICOS NORTE" });
            Assert.Contains("'LABORATORIO SUL'", linhas);

            linhas = PaginaCadastro.Pesquisar(navegador, PaginaCadastro.Lista(lista), "FarmaciaLaboratorioVO", "GENERICOS");
            Assert.Contains("<td>GENERICOS NORTE</td>", linhas);
            Assert.DoesNotContain("LABORATORIO SUL", linhas);

            linhas = PaginaCadastro.ExcluirEListar(navegador, lista, "GENERICOS NORTE");
            Assert.DoesNotContain("'GENERICOS NORTE'", linhas);
            Assert.Contains("'LABORATORIO SUL'", linhas);
        }

        [Fact]
        public void FarmaciaMedicamentoAlteradoGuardaAApresentacaoEOLaboratorioDoFormulario()
        {
            // Two laboratories, so the edit can move the medicine from one to the other.
            PaginaCadastro.Executar("INSERT INTO TbCad_FarmaciaLaboratorio (cFarmaciaLaboratorio, Descricao) VALUES (9401, 'LABORATORIO LESTE'), (9402, 'LABORATORIO OESTE')");
            PaginaCadastro.Executar("INSERT INTO TbCad_FarmaciaPrincipioAtivo (cFarmaciaPrincipioAtivo, Descricao) VALUES (9401, 'DIPIRONA')");
            // Inserted without a column list, so the values follow the table's column order; the
            // EAN is the last value.
            PaginaCadastro.Executar("INSERT INTO TbCad_FarmaciaMedicamento VALUES (9401, 9401, 9401, 'DIPIRONA 500MG', 'CAIXA 10 COMPRIMIDOS', 'N', 'P', 'A', 1, 'MS1', 'ANV1', 'P1', " +
                "'2026-01-01', '2026-01-01', '2026-01-01', 10, 10, 10, 10, 8, 8, 8, 8, '7890000000001')");

            // The medicine changed through its edit form: another presentation and laboratory.
            PaginaCadastro.Editar(navegador, "/Cadastros/Farmacia/FrmCad_FarmaciaMedicamento.aspx", "DIPIRONA 500MG", new Dictionary<string, string> { ["txtApresentacao"] = "CAIXA 20 COMPRIMIDOS", ["txtcFarmaciaLaboratorio"] = "9402" });
            Assert.Null(PaginaCadastro.Falha(navegador));
            // A field the edit did not touch must keep its stored value, hence the unchanged EAN
            // in the expected row; codes come back as decimals.
            Assert.Equal(new object[] { "CAIXA 20 COMPRIMIDOS", 9402m, "7890000000001" },
                OperacoesPaginasTests.Consultar("SELECT Apresentacao, cFarmaciaLaboratorio, Ean FROM TbCad_FarmaciaMedicamento WHERE cFarmaciaMedicamento = 9401").Single());
        }

        [Fact]
        public void BalancaDeUmDepartamentoIncluidaApareceNaListaESuaPesquisaEExcluidaSai()
        {
            const string lista = "/Cadastros/Balanca/FrmCad_Balanca.aspx";
            // The department is included through its own page and its code read back, so the
            // scales are tied to a department the site itself made.
            Assert.Contains("'FRIOS'", PaginaCadastro.IncluirEListar(navegador, DEPARTAMENTOS, new Dictionary<string, string> { ["txtNome"] = "FRIOS" }));
            string departamento = OperacoesPaginasTests.Consultar("SELECT cDepartamento FROM TbCad_Departamento WHERE Nome = 'FRIOS'").Single()[0].ToString();

            PaginaCadastro.IncluirEListar(navegador, lista, new Dictionary<string, string> { ["txtNome"] = "BALANCA FRIOS", ["txtDepartamento"] = departamento });
            string linhas = PaginaCadastro.IncluirEListar(navegador, lista, new Dictionary<string, string> { ["txtNome"] = "BALANCA PADARIA", ["txtDepartamento"] = departamento });
            Assert.Contains("'BALANCA FRIOS'", linhas);
            // Both scales must point at that one department.
            Assert.Equal(2, OperacoesPaginasTests.Consultar("SELECT cBalanca FROM TbCad_Balanca WHERE cDepartamento = " + departamento).Count);

            // "BALANCA P" matches only the PADARIA scale, so a search that ignored its text would
            // fail on the FRIOS row.
            linhas = PaginaCadastro.Pesquisar(navegador, PaginaCadastro.Lista(lista), "BalancaVO", "BALANCA P");
            Assert.Contains("<td>BALANCA PADARIA</td>", linhas);
            Assert.DoesNotContain("BALANCA FRIOS", linhas);

            linhas = PaginaCadastro.ExcluirEListar(navegador, lista, "BALANCA PADARIA");
            Assert.DoesNotContain("'BALANCA PADARIA'", linhas);
            Assert.Contains("'BALANCA FRIOS'", linhas);
        }

        /// <summary>
        /// Opens the products of the department that the Departamento list shows with the given name,
        /// as its "Produtos" action opens them; gives the page's path.
        /// </summary>
        private string AbrirProdutosDoDepartamento(string nome)
        {
            string lista = PaginaCadastro.Lista(DEPARTAMENTOS);
            navegador.Abrir(lista);
            // The action is posted with the named row selected, as Selecionar gives the list's
            // fields.
            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "menuDepartamentoProdutos"), PaginaCadastro.Selecionar(navegador, nome));
            // The answer is a script opening FrmCad_DepartamentoProduto in a tab with the
            // department's key as a JavaScript string; the regex takes the page name and that key.
            var aba = Regex.Match(navegador.Html, @"addTabById\([^)]*'(FrmCad_DepartamentoProduto\.aspx)', true, false, \{ PrimaryKey:'([^']*)' \}");
            Assert.True(aba.Success, "the list opens the department's products");
            // Regex.Unescape removes the JavaScript escapes and UrlEncode fits the key to the
            // query string; a key such as 50| goes as 50%7C.
            string pagina = "/Cadastros/Balanca/" + aba.Groups[1].Value + "?PrimaryKey=" + System.Net.WebUtility.UrlEncode(Regex.Unescape(aba.Groups[2].Value));
            navegador.Abrir(pagina);
            Assert.Null(PaginaCadastro.Falha(navegador));
            return pagina;
        }

        /// <summary>
        /// Adds a packaging to the open department page with a scale code, as its window does.
        /// </summary>
        private void IncluirProduto(string pagina, string embalagem, string codigo)
        {
            // The menu click opens the add window; what it answers is not the page's form.
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "menuIncluirProduto"), PaginaCadastro.Campos(navegador));
            // Loaded again so the fields read next come from the page itself, not from the click's
            // response.
            navegador.Abrir(pagina);
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtProdutoEmbalagem")] = embalagem;
            campos[PaginaCadastro.Controle(navegador, "txtCodigoBalanca")] = codigo;
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "btnConfirmarProduto"), campos);
        }

        /// <summary>
        /// Opens the department's products page and loads its grid, as its store does.
        /// </summary>
        private void Listar(string pagina)
        {
            navegador.Abrir(pagina);
            // The store's name is the selection model's with rowSelectionModelGridPanel replaced,
            // e.g. ..._rowSelectionModelGridPanel_gridPanelConsultaControl becomes
            // ..._storeGridPanel_gridPanelConsultaControl.
            string store = PaginaCadastro.Controle(navegador, "rowSelectionModelGridPanel_gridPanelConsultaControl").Replace("rowSelectionModelGridPanel", "storeGridPanel");
            // The rows come in this Refresh post's response, so callers read navegador.Html right
            // after it.
            navegador.Postar(pagina, store, "Refresh:0:100", PaginaCadastro.Campos(navegador));
            Assert.Null(PaginaCadastro.Falha(navegador));
        }

        [Fact]
        public void DepartamentoRecebeProdutoComCodigoDeBalancaRecusaOCodigoRepetidoEOExclui()
        {
            // Department 50 with two products, each with one kilogram packaging (500 and 510) and
            // its own EAN; foreign key checks are off so no other rows are needed.
            PaginaCadastro.Executar("SET SESSION sql_mode = ''; SET SESSION foreign_key_checks = 0; " +
                "INSERT INTO TbCad_Departamento (cDepartamento, Nome) VALUES (50, 'ACOUGUE'); " +
                "INSERT INTO TbCad_Produto (cProduto, Descricao, Ativo) VALUES (50, 'PICANHA', 1), (51, 'ALCATRA', 1); " +
                "INSERT INTO TbCad_ProdutoUnidade (cProdutoUnidade, Descricao, Sigla) VALUES (50, 'QUILOGRAMA', 'KG'); " +
                "INSERT INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, cProdutoUnidade, Descricao, Ean, QtdeEmbalagem) VALUES (500, 50, 50, 'PICANHA KG', '2000500000005', 1), (510, 51, 50, 'ALCATRA KG', '2000510000002', 1)");
            string pagina = AbrirProdutosDoDepartamento("ACOUGUE");

            // Packaging 500 with scale code 101 must raise no alert and leave exactly one stored
            // row.
            IncluirProduto(pagina, "500", "101");
            Assert.DoesNotContain("window.alert", navegador.Scripts);
            Assert.Equal(new object[] { 500m, "101" }, OperacoesPaginasTests.Consultar("SELECT cProdutoEmbalagem, CodigoBalanca FROM TbCad_DepartamentoProduto WHERE cDepartamento = 50").Single());
            Listar(pagina);
            // The grid row shows packaging, scale code, EAN, description and unit abbreviation, in
            // that order.
            Assert.Contains("<td>500</td><td>101</td><td>2000500000005</td><td>PICANHA KG</td><td>KG</td>", navegador.Html);

            // Another packaging with the same scale code in the department is refused.
            IncluirProduto(pagina, "510", "101");
            Assert.Contains("window.alert('Já existe um mesmo código de balança neste departamento.');", navegador.Scripts);
            // Still one row over the whole table: the refused packaging 510 was not stored.
            Assert.Single(OperacoesPaginasTests.Consultar("SELECT cProdutoEmbalagem FROM TbCad_DepartamentoProduto"));

            // Deleted from the grid (the row selected, the deletion confirmed), it leaves the department.
            navegador.Abrir(pagina);
            var campos = PaginaCadastro.Campos(navegador);
            // The row's key is department and packaging, 50 and 500, each followed by '|'.
            campos[PaginaCadastro.Controle(navegador, "rowSelectionModelGridPanel_gridPanelConsultaControl")] = "50|500|";
            // Answers yes to the deletion's confirmation question.
            campos["confirmaExclusao"] = "true";
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "menuExcluirProduto"), campos);
            Assert.Contains("window.alert('Item excluido com sucesso.');", navegador.Scripts);
            Assert.Empty(OperacoesPaginasTests.Consultar("SELECT cProdutoEmbalagem FROM TbCad_DepartamentoProduto"));
        }

        [Fact]
        public void MobileDispositivoIncluidoApareceNaListaEExcluidoSai()
        {
            const string lista = "/Cadastros/Mobile/FrmCad_MobileDispositivo.aspx";
            // Company and user are given by code; the list must show both the model and the IMEI
            // typed.
            string linhas = PaginaCadastro.IncluirEListar(navegador, lista, new Dictionary<string, string> { ["txtEmpresa"] = "1", ["txtUsuario"] = "1", ["txtModelo"] = "COLETOR C60", ["txtEmei"] = "351234567890123" });
            Assert.Contains("'COLETOR C60'", linhas);
            Assert.Contains("'351234567890123'", linhas);

            linhas = PaginaCadastro.ExcluirEListar(navegador, lista, "COLETOR C60");
            Assert.DoesNotContain("'COLETOR C60'", linhas);
        }

        [Fact]
        public void EnvioDeCargaDoPdvEnfileiraACargaDeCadaOperadorNoLugarDaAnterior()
        {
            // The user is the default seller of a PDV register (an operator); a load queued before
            // for another user.
            PaginaCadastro.Executar("SET SESSION sql_mode = ''; SET SESSION foreign_key_checks = 0; " +
                "INSERT INTO TbCad_Vendedor (cVendedor, cUsuario, cEmpresa) VALUES (60, 1, 1); " +
                "INSERT INTO TbCad_FinanceiroRegistradora (cRegistradora, cEmpresa, Descricao, cVendedorPadrao, IsPDV) VALUES (60, 1, 'PDV 01', 60, 1); " +
                "INSERT INTO TbOpr_OperadorCargaPDV (cUsuario, Produtos, Clientes, Configuracoes) VALUES (99, 1, 1, 1)");
            // The address is built from the page's registered path and page id, as its menu entry
            // gives it; Single requires exactly one page registered for the path.
            string pagina = OperacoesPaginasTests.Endereco(PaginaCadastro.Paginas("/Cadastros/PDV/FrmEnviarCargaOperacao.aspx").Single().Value, PaginaCadastro.Paginas("/Cadastros/PDV/FrmEnviarCargaOperacao.aspx").Single().Key);
            navegador.Abrir(pagina);
            Assert.Null(PaginaCadastro.Falha(navegador));

            // Products and clients are checked; settings are left off.
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "chkProdutos")] = "on";
            campos[PaginaCadastro.Controle(navegador, "chkClientes")] = "on";
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "btnConfirmar"), campos);

            Assert.Contains("Envio de carga registrado.", navegador.Html);
            // A single row over the whole table: user 99's earlier load is gone, and user 1's
            // holds the two checked flags with Configuracoes false.
            Assert.Equal(new object[] { 1m, true, true, false }, OperacoesPaginasTests.Consultar("SELECT cUsuario, Produtos, Clientes, Configuracoes FROM TbOpr_OperadorCargaPDV").Single());
        }
    }
}
