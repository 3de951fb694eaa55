/*
 * Exercises the register layer against the shared CadastroFixture database. Each test seeds rows
 * with fixture.Executar, then drives business classes, entity managers, page controls or mobile
 * services the way the site does, and reads results back with fixture.Valor or a criteria query.
 * All tests in the "Cadastro" collection share one fixture, so the rows they expect to find are
 * part of that common data. These include product 10 for packaging 100, product 11, company 1,
 * seller 3 and comanda 7. Saves that span several entities open their own manager and transaction
 * and commit before any assertion reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PelnoDex.Business.Reports;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using Veltatec.Base.Validators;
using PelnoDex.Business.Cadastros.EFD;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Sistema;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Business.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.UI.Entity.Controls;
using Veltatec.Data.Utils;
using Veltatec.Mobile.Gourmet.Web.Exporter;
using Veltatec.Mobile.Gourmet.Web.Importer;
using Veltatec.Mobile.Web.Generic;
using Veltatec.Mobile.Web.Protocols;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The register pages, the look-ups and the mobile services, through the business calls they
    /// make.
    /// </summary>
    [Collection("Cadastro")]
    public class CadastroTests
    {
        /// <summary>
        /// Created once by xUnit for the whole collection, so rows written by one test stay visible
        /// to later ones.
        /// </summary>
        private readonly CadastroFixture fixture;

        public CadastroTests(CadastroFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ProductGroupIsSavedListedAndDeletedAsTheMvcRegisterDoes()
        {
            var grupo = new ProdutoGrupoVO { Descricao = "BEBIDAS" };
            // Saved in its own operation, which assigns grupo.Id for the comparison below.
            grupo.SaveSingleOperation();

            var consulta = new ProdutoGrupoVO();
            // Loads only Id and Descricao, filtered on the exact description; Assert.Single also
            // requires that no other "BEBIDAS" group exists.
            var grupos = consulta.GetAll(ExpressionList.New(() => consulta.Id, () => consulta.Descricao), DetachedCriteria.New(() => consulta.Descricao == "BEBIDAS"));
            Assert.Single(grupos);
            Assert.Equal(grupo.Id, grupos[0].Id);

            grupos[0].DeleteSingleOperation();
            // Counted directly in the table, so the delete is seen as written to the database and
            // not just applied to the loaded object.
            Assert.Equal(0L, Convert.ToInt64(fixture.Valor("SELECT COUNT(*) FROM TbCad_ProdutoGrupo WHERE Descricao = 'BEBIDAS'")));
        }

        [Fact]
        public void ProductRegisterSavesTheProductWithItsPackagingAndTaxableUnit()
        {
            // The NCM and the unit are seeded as rows because the product and packaging refer to
            // them only by key through NewLoaded.
            fixture.Executar("INSERT INTO TbCad_EFD_NCM (cNCM, Descricao) VALUES ('22021000', 'AGUAS MINERAIS')",
                             "INSERT INTO TbCad_ProdutoUnidade (cProdutoUnidade, Descricao, Sigla) VALUES (9001, 'UNIDADE', 'UN')");

            // As the product page saves: the product, its packagings and its taxable packaging in one
            // transaction, then the taxable unit.
            var produto = new ProdutoVO { Descricao = "AGUA MINERAL 500ML", DescricaoVenda = "AGUA 500ML", NCM = EntityUtils.NewLoaded<EfdNcmVO>("22021000") };
            // One manager and one transaction hold every save below, so the product, its packaging
            // and the taxable unit update commit together.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                em.BeginTransaction();
                // Saved first so the packaging below has a product key to point at.
                em.Save(produto);
                var embalagem = new ProdutoEmbalagemVO { Produto = produto, Descricao = "AGUA MINERAL 500ML", Ean = "7890000000209", QtdeEmbalagem = 1, PrecoCompra = 1.25m, ProdutoUnidade = EntityUtils.NewLoaded<ProdutoUnidadeVO>(9001d) };
                em.Save(embalagem);
                // The product and its packaging refer to each other, so the taxable packaging can
                // be set only once the packaging exists.
                produto.ProdutoEmbalagemTributavel = embalagem;
                // Second save, limited to the ProdutoEmbalagemTributavel property.
                em.Save(produto, () => produto.ProdutoEmbalagemTributavel);
                // Runs inside the same transaction after the taxable packaging is set; the
                // assertions expect the packaging's EAN 7890000000209 and price 1.25 copied onto
                // the product row.
                ProdutoBusiness.AtualizarUnidadeTributavelProdutos(em);
                em.CommitTransaction();
            }

            var consulta = new ProdutoEmbalagemVO();
            // Looked up by packaging EAN, loading the product's description and NCM through the
            // Produto path, so the join from packaging to product to NCM is checked.
            var embalagens = consulta.GetAll(ExpressionList.New(() => consulta.Produto.Id, () => consulta.Produto.Descricao, () => consulta.Produto.NCM.Id),
                                             DetachedCriteria.New(() => consulta.Ean == "7890000000209"));
            Assert.Equal(produto.Id, Assert.Single(embalagens).Produto.Id);
            Assert.Equal("AGUA MINERAL 500ML", embalagens[0].Produto.Descricao);
            Assert.Equal("22021000", embalagens[0].Produto.NCM.Id);
            // The product's taxable unit is its taxable packaging's.
            Assert.Equal("7890000000209", fixture.Valor($"SELECT EANUnidadeTributavel FROM TbCad_Produto WHERE cProduto = {produto.Id}"));
            Assert.Equal(1.25m, Convert.ToDecimal(fixture.Valor($"SELECT PrecoCompraUnidadeTributavel FROM TbCad_Produto WHERE cProduto = {produto.Id}")));
        }

        [Fact]
        public void ProductRegisterRefusesAMissingOrMalformedNcm()
        {
            var validator = new NcmValidator();

            // An empty NCM is refused with this exact message.
            Assert.Equal("O NCM do produto deve ser informado.", Assert.Throws<Exception>(() => validator.ValidateNcm("")).Message);
            // A seven-digit code is refused as well; the eight-digit one below passes, which here
            // means only that it throws nothing.
            Assert.Throws<Exception>(() => validator.ValidateNcm("2203000"));
            validator.ValidateNcm("22030000");
        }

        [Fact]
        public void SavingATaxRuleMarksTheProductsOfItsPackagingsChanged()
        {
            // Tax rule 5 is attached to packaging 100, and every product's DataAlteracao is
            // cleared so that any date found afterwards was written by the call under test.
            fixture.Executar("INSERT INTO TbCad_RegraTributaria (cRegraTributaria, cEmpresa, Descricao) VALUES (5, 1, 'TRIBUTADO')",
                             "UPDATE TbCad_ProdutoEmbalagem SET cRegraTributaria = 5 WHERE cProdutoEmbalagem = 100",
                             "UPDATE TbCad_Produto SET DataAlteracao = NULL");

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                em.BeginTransaction();
                // Given only the rule's key. The assertions expect product 10, which owns
                // packaging 100, to get a date, and product 11 to stay NULL.
                RegraTributariaBusiness.AtualizarDataAlteracaoProdutos(em, EntityUtils.NewLoaded<RegraTributariaVO>(5d));
                em.CommitTransaction();
            }

            // IsType tells a written date apart from DBNull, which is how a NULL column comes
            // back.
            Assert.IsType<DateTime>(fixture.Valor("SELECT DataAlteracao FROM TbCad_Produto WHERE cProduto = 10"));
            Assert.IsType<DBNull>(fixture.Valor("SELECT DataAlteracao FROM TbCad_Produto WHERE cProduto = 11"));
        }

        [Fact]
        public void EntitySearchFieldFindsTheProductsWhoseTextHoldsTheTypedValue()
        {
            var produto = new ProdutoVO();
            // The product's default text expressions as full access paths, used as the columns the
            // query loads.
            var caminhos = produto.DefaultTextExpressions.GetFullQualifiedAccessPaths();

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(produto))
            {
                // The field's own operator and match mode (Contains, EXACT).
                var criteria = PEntitySearchField.GetDetachedCriteriaGenericStatic(em, produto, "CERV", null, null, null, OperatorEnum.Contains, MatchModeEnum.EXACT, null);
                // First page of at most 10 rows; with the seeded data only product 10 holds "CERV"
                // in its text, so the ids must be exactly {10}.
                var encontrados = em.Query(produto, caminhos, criteria, 0, 10).ToList<IEntity>();

                Assert.Equal(new double?[] { 10 }, encontrados.Select(x => ((ProdutoVO)x).Id));
            }
        }

        [Fact]
        public void ChangingAPrerequisiteClearsTheFilledFieldThatDependsOnIt()
        {
            // The dependent field shows no description text box of its own.
            var dependente = new PEntitySearchField { Text = "10" };
            // campo is the prerequisite of dependente; clearing it must blank the dependent's
            // Text.
            var campo = new PEntitySearchField { RequisitedByControl = dependente };

            // Called with a null argument, and the dependent's Text is still expected to be
            // cleared.
            campo.ClearRequisiteFor(null);

            Assert.True(string.IsNullOrEmpty(dependente.Text));
        }

        [Fact]
        public void EmptyEntitySearchFieldGivesNoEntityWithKeysAsLoaded()
        {
            // A field with no text yields null, not an entity whose keys are empty.
            Assert.Null(new PEntitySearchField().GetEntityOnlyWithKeysAsLoaded<ProdutoEmbalagemVO>());
        }

        [Fact]
        public void CustomerRegisterSavesThePersonAndFindsItByCpf()
        {
            // As the customer page saves: the person, its individual's row, then the customer.
            var pessoa = new PessoaVO { TipoPessoa = "F", NomeRazao = "JOAO DA SILVA", ApelidoFantasia = "JOAO", CpfCnpj = "52998224725", RgIe = "1234567", DataInclusao = DateTime.Now };
            // The customer wraps an individual, which wraps the person; none of the three has an
            // id yet.
            var cliente = new ClientePessoaFisicaVO { PessoaFisica = new PessoaFisicaVO { Pessoa = pessoa } };
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                em.BeginTransaction();
                // Saved in dependency order (person, individual, customer), so each owner is
                // written after the row its foreign key points at.
                em.Save(pessoa);
                em.Save(cliente.PessoaFisica);
                em.Save(cliente);
                em.CommitTransaction();
            }

            var consulta = new ClientePessoaFisicaVO();
            // Searched by CPF through the two-level PessoaFisica.Pessoa path, which also loads the
            // person's name.
            var clientes = consulta.GetAll(ExpressionList.New(() => consulta.Id, () => consulta.PessoaFisica.Pessoa.NomeRazao),
                                           DetachedCriteria.New(() => consulta.PessoaFisica.Pessoa.CpfCnpj == "52998224725"));
            Assert.Equal(cliente.Id, Assert.Single(clientes).Id);
            Assert.Equal("JOAO DA SILVA", clientes[0].PessoaFisica.Pessoa.NomeRazao);
        }

        [Fact]
        public void PersonRegisterRefusesAWrongCpf()
        {
            // The first number passes the CPF check; the same number with its last digit lowered
            // by one fails.
            Assert.True("52998224725".ValidarCpf());
            Assert.False("52998224724".ValidarCpf());
        }

        [Fact]
        public void AReportIsPrintedToPdfWithItsParameters()
        {
            // A fixed folder under the temp path; it is created if absent, and the template is
            // overwritten on each run.
            string pasta = Path.Combine(Path.GetTempPath(), "pelnodex-web-rpt");
            Directory.CreateDirectory(pasta);
            // A minimal template that declares the parameters ReportDescription and Filtro and
            // prints "[ReportDescription]: [Filtro]" in its title band.
            File.WriteAllText(Path.Combine(pasta, "Produtos.frx"),
                "<Report><Dictionary><Parameter Name=\"ReportDescription\" DataType=\"System.String\"/><Parameter Name=\"Filtro\" DataType=\"System.String\"/></Dictionary>" +
                "<ReportPage Name=\"Page1\"><ReportTitleBand Name=\"Titulo\" Height=\"20\"><TextObject Name=\"Texto\" Text=\"[ReportDescription]: [Filtro]\"/></ReportTitleBand></ReportPage></Report>");
            // Path is relative and is combined with the folder passed to LoadReport.
            var relatorio = new RelatorioVO { Descricao = "PRODUTOS CADASTRADOS", Path = "Produtos.frx" };

            // Only Filtro comes from the caller; the expected text shows ReportDescription taking
            // the report's Descricao, giving "PRODUTOS CADASTRADOS: BEBIDAS".
            using (var report = ReportBusinessUtils.LoadReport(pasta, relatorio, new Dictionary<string, ParameterItem> { ["Filtro"] = new ParameterItem { Value = "BEBIDAS" } }))
            using (var pdf = ReportBusinessUtils.ReportToPDFStream(report))
            {
                // Latin-1 maps every byte to one character, so binary PDF content decodes without
                // error and any plain text in it can be searched.
                string texto = Encoding.GetEncoding("iso-8859-1").GetString(pdf.ToArray());
                Assert.StartsWith("%PDF", texto);
                Assert.Contains("PRODUTOS CADASTRADOS: BEBIDAS", texto);
            }

            // A parameter that the template does not declare is refused.
            var erro = Assert.Throws<Exception>(() => ReportBusinessUtils.LoadReport(pasta, relatorio, new Dictionary<string, ParameterItem> { ["cCliente"] = new ParameterItem { Value = "1" } }));
            // Loading fails because the template declares no cCliente parameter.
            Assert.StartsWith("O parametro [cCliente] não está presente no relatório", erro.Message);
        }

        [Fact]
        public void HomeWidgetsAreTheUsersShownOnesInItsPositionsOrTheWidgetsOwn()
        {
            // A page of its own (the updater loads the system's pages and widgets).
            fixture.Executar("INSERT INTO TbCad_Usuario (cUsuario, Nome, Login) VALUES (9001, 'OPERADOR', 'operador')",
                             "INSERT INTO TbSys_Page (cPage, Descricao) VALUES (9005, 'HOME TESTE')",
                             "INSERT INTO TbSys_Widget (cWidget, Descricao, Coluna, Position, cPage, Componente) VALUES " +
                             "(9001, 'RESUMO DE COMANDAS', 2, 3, 9005, 'widget-resumo-comanda'), (9002, 'CONTAS A RECEBER', 1, 1, 9005, 'widget-contas-receber'), (9003, 'AGENDA', 1, 2, 9005, 'widget-agenda')",
                             "INSERT INTO TbCad_UsuarioAcessoWidget (cUsuarioAcessoWidget, cUsuario, cWidget, Permissao) VALUES (9021, 9001, 9001, 1), (9022, 9001, 9002, 1), (9023, 9001, 9003, 1)",
                             "INSERT INTO TbSys_UsuarioWidgetConfig (cUsuarioAcessoWidget, cUsuario, cWidget, Exibir, ColumnIndex, Position) VALUES " +
                             "(9021, 9001, 9001, 1, NULL, NULL), (9022, 9001, 9002, 1, 0, 5), (9023, 9001, 9003, 0, 0, 0)");

            // User 9001 on page 9005. Widget 9003 has Exibir 0 in its config. Widget 9001 has a
            // NULL column and position in its config, while 9002 has 0 and 5.
            var widgets = WidgetBusiness.GetWidgetModelList(WidgetBusiness.GetWidgetConfig(EntityUtils.NewLoaded<UsuarioVO>(9001d), 9005));

            // The model items' type is not named here, so title, col and rol are read by
            // reflection.
            object Valor(object widget, string nome) => widget.GetType().GetProperty(nome).GetValue(widget);
            // AGENDA is left out because its config hides it.
            Assert.Equal(new object[] { "RESUMO DE COMANDAS", "CONTAS A RECEBER" }, widgets.Select(x => Valor(x, "title")));
            // RESUMO DE COMANDAS has no configured column or position and falls back to the
            // widget's own 2 and 3. CONTAS A RECEBER takes its config's 0 and 5 over its own 1 and
            // 1.
            Assert.Equal(new object[] { 2, 0 }, widgets.Select(x => Valor(x, "col")));
            Assert.Equal(new object[] { 3, 5 }, widgets.Select(x => Valor(x, "rol")));
        }

        [Fact]
        public void WaiterLocksAComanda()
        {
            // The assertion reads comanda 7, the last argument.
            var result = new PelnoDexImporter().BloquearComanda(1, 3, 7);

            // Success is reported as an empty Erro string, not null.
            Assert.Equal(string.Empty, result.Erro);
            Assert.Equal(1, Convert.ToInt32(fixture.Valor("SELECT IsBloqueado FROM TbCad_Comanda WHERE cComanda = 7")));
        }

        [Fact]
        public void WaitersComandasAreRefusedToASellerLinkedToNoUser()
        {
            // The message names seller '3', the second argument; the shared data has no user
            // linked to that seller.
            var result = new PelnoDexExporter().GetAllComandas(1, 3, "");

            Assert.Contains("O vendedor '3' não está vinculado a nenuhm usuário nas preferências de atendimento.", result.Erro);
            // No comandas come back alongside the error.
            Assert.Equal(0, result.Count);
        }

        [Fact]
        public void MobileServicesRefuseAWrongPassword()
        {
            // Credentials travel in the SOAP header object, here with a wrong password.
            var servico = new GenericServices { UserCredentialsSoapHeader = new UserCredentials { Usuario = "veltatec", Senha = "senha-errada", Empresa = 1 } };

            // A failed login gives false rather than throwing.
            Assert.False(servico.IsAuthenticatedSemEmpresa());
        }

        [Fact]
        public void CollectorCountIsRefusedToACompanyWithoutTheBalanceModule()
        {
            // Company 1 in the shared data lacks the balance collector module.
            Assert.False(ModuloBusiness.HasModulo(EntityUtils.NewLoaded<EmpresaVO>(1d), ModuloBusiness.MODULO_COLETOR_BALANCO));
        }
    }
}
