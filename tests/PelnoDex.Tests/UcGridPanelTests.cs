/*
 * Tests a list page's grid control by building small ASP.NET pages around it, running each for one
 * request through PaginaHost and checking the HTML it writes. Each page sets up its grid's columns
 * and filters in OnInit. In OnLoadComplete it may call RefreshData, as the paging toolbar or
 * search box would, and writes the resulting total into a marker paragraph the tests read. Other
 * tests cover a cached page grid configuration, a pre-filter sent out and read back through a
 * hidden field, a detail grid that deletes queued rows when the parent person is saved, and the
 * grid's JSON row builder. All tests share the Business collection's database, so rows one test
 * inserts stay there for later tests.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Globalization;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Ext.Net;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Core;
using PelnoDex.Web.UI.Enum;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Master.Pages;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Serialization.Serializable;
using Veltatec.Data.Framework.SqlCommand;
using Xunit;

namespace PelnoDex.Tests
{
    /// <summary>
    /// A list page's grid over the product brands on MariaDB (5 rows), two to a page: the page
    /// loads the first page itself; asking for a later page or a search text runs the store's
    /// refresh as the paging toolbar and the "filter all" box do.
    /// </summary>
    [Collection("Business")]
    public class UcGridPanelTests
    {
        /// <summary>
        /// The collection fixture is shared by every test in the "Business" collection; the seeded
        /// brands and any rows a test adds live until the collection ends.
        /// </summary>
        private readonly BusinessFixture fixture;

        public UcGridPanelTests(BusinessFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// PaginaHost.Executar passes its extra arguments to this constructor through
        /// Activator.CreateInstance, so (0, null) means the first page with no search.
        /// </summary>
        public class ListaMarcasPage : BasePage
        {
            /// <summary>
            /// inicio is the zero-based start row handed to RefreshData: with two rows a page, 4
            /// selects the third page.
            /// </summary>
            private readonly int inicio;
            private readonly string filtro;
            private UcGridPanel grid;
            private readonly System.Web.UI.WebControls.Literal total = new System.Web.UI.WebControls.Literal();
            /// <summary>
            /// Protected and not readonly, so a subclass can set it in its constructor before
            /// OnInit copies it into the grid's PageId.
            /// </summary>
            protected int pageId;

            public ListaMarcasPage(int inicio, string filtro)
            {
                // The pt-BR culture makes the renderers write decimals with a comma, as in the
                // expected "1,50".
                Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
                this.inicio = inicio;
                this.filtro = filtro;
            }

            protected override void OnInit(EventArgs e)
            {
                // This one instance is the search's EntityInstance and the root of every column,
                // order and filter expression below.
                var marca = new ProdutoMarcaVO();
                // Five brands at two a page give three pages, holding 2, 2 and 1 rows.
                grid = new UcGridPanel { ID = "grdMarcas", EntityType = typeof(ProdutoMarcaVO), PageSize = 2, PageId = pageId };
                // The order by Id fixes each page's rows: brands 1-2, then 3-4, then 5.
                grid.PrepareGrid += args =>
                {
                    args.GridPanel.SearchConfig.EntityInstance = marca;
                    args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => marca.Id);
                    ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => marca.Id, new ColumnMetaData { Header = "Código", Width = 10, Renderer = new IntegerRenderer() });
                    ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => marca.Descricao, new ColumnMetaData { Header = "Descrição", Width = 40, Renderer = new TextRenderer() });
                    ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => marca.ComissaoNaVendaPercentual, new ColumnMetaData { Header = "Comissão(%)", Width = 10, Renderer = new DoubleRenderer() });
                };
                // addToFilterAll puts the description in the "filter all" search, which
                // OnLoadComplete fills from filtro.
                grid.PrepareGridFilters += () =>
                {
                    grid.InitFilters(marca);
                    grid.AddFilter(() => marca.Descricao, "Descrição", addToFilterAll: true);
                };

                // The search bar over the grid, as the list control builds it
                var barra = new Toolbar { ID = "topBar" };
                // SetButtonPesquisar fills these through ref; the tests never read them.
                PButton filtros = null, perfil = null, atualizar = null, aplicar = null;
                Menu pesquisar = null, pesquisarPerfil = null;
                var painel = new Panel { ID = "pnlConsulta" };
                painel.TopBar.Add(barra);
                painel.Items.Add(grid);

                var form = new HtmlForm { ID = "form1" };
                form.Controls.Add(new ResourceManager { ID = "resourceManager" });
                form.Controls.Add(painel);
                form.Controls.Add(total);
                Controls.Add(form);
                // The search buttons are added to the panel's top bar after the form, the panel
                // and the grid are all in the page.
                grid.SetButtonPesquisar(barra, ref filtros, ref perfil, ref atualizar, ref pesquisar, ref pesquisarPerfil, ref aplicar);
                base.OnInit(e);
            }

            protected override void OnLoadComplete(EventArgs e)
            {
                base.OnLoadComplete(e);
                // The grid reports the row count it found in args.Total, which is written into the
                // page below.
                var args = new StoreRefreshDataEventArgs();
                // The parameter key is the "filter all" access path for the entity type's name,
                // matching the search box's field.
                if (filtro != null)
                    args.Parameters.Add(new Parameter(FilterUtils.GetFilterAccessPathAll(typeof(ProdutoMarcaVO).Name), filtro));
                // The first page with no search comes from the page's own load. Only a later start
                // or a search text runs RefreshData. For example, inicio 4 with limit 2 returns
                // brand 5 alone.
                if (inicio > 0 || filtro != null)
                    grid.RefreshData(inicio, 2, SortDirection.Default, "", args);
                // Gives the tests a fixed marker for the total. When no refresh ran, it holds
                // whatever args.Total started with.
                total.Text = "<p id=\"total\">" + args.Total + "</p>";
            }
        }

        [Fact]
        public void FirstPageHoldsTwoOfTheFiveBrands()
        {
            // The first page is sent inside an addBulkGrid script, with 5 as the full count.
            string html = PaginaHost.Executar<ListaMarcasPage>("FrmCad_ProdutoMarca.aspx", 0, null);

            // The first page goes to the browser with the page, each cell through its column's renderer
            Assert.Contains("addBulkGrid('grdMarcas', [ {0:'1',1:'Acme',2:'0,00',primaryKey:'1|'},{0:'2',1:'Bom Sabor',2:'1,50',primaryKey:'2|'}], 5);", html);
            // The headers are HTML-encoded, so accented letters show up as character references.
            Assert.Contains("<th>C&#243;digo</th><th>Descri&#231;&#227;o</th><th>Comiss&#227;o(%)</th>", html);
            Assert.Contains("<option value=\"2\" selected=\"selected\">", html);
        }

        [Fact]
        public void LaterPageHoldsTheRest()
        {
            string html = PaginaHost.Executar<ListaMarcasPage>("FrmCad_ProdutoMarca.aspx", 4, null);
            // Only the markup from the first table onward is checked, so text earlier in the page
            // cannot affect the DoesNotContain checks.
            string tabela = html.Substring(html.IndexOf("<table>"));

            // The third page of two holds the fifth brand alone, of five in all
            Assert.Contains("<td>5</td><td>Dona Benta</td><td>3,25</td>", tabela);
            Assert.DoesNotContain("Acme", tabela);
            Assert.Contains("<p id=\"total\">5</p>", html);
        }

        [Fact]
        public void SearchTextKeepsTheMatchingBrands()
        {
            // "Bom" matches brand 2 "Bom Sabor" and brand 4 "Bom Preço", so the expected total is
            // 2.
            string html = PaginaHost.Executar<ListaMarcasPage>("FrmCad_ProdutoMarca.aspx", 0, "Bom");
            string tabela = html.Substring(html.IndexOf("<table>"));

            // The "filter all" box searches the description: two brands of five
            Assert.Contains("<td>2</td><td>Bom Sabor</td><td>1,50</td>", tabela);
            Assert.Contains("<td>4</td><td>Bom Pre&#231;o</td><td>0,00</td>", tabela);
            Assert.DoesNotContain("Acme", tabela);
            Assert.DoesNotContain("Dona Benta", tabela);
            Assert.Contains("<p id=\"total\">2</p>", html);
        }

        /// <summary>
        /// The brands grid on catalogue page 1, whose grid configuration (the description alone)
        /// an earlier request left in the cached page record, for user 1, whose saved layout names
        /// none of the grid's columns.
        /// </summary>
        public class ListaMarcasConfiguradaPage : ListaMarcasPage
        {
            /// <summary>
            /// The parameterless constructor lets Executar run with no extra arguments; base(0,
            /// null) means the first page with no refresh.
            /// </summary>
            public ListaMarcasConfiguradaPage() : base(0, null)
            {
                // Set before OnInit, so the grid is created with PageId 1 and reads that page's
                // record.
                pageId = 1;
            }

            protected override void OnInit(EventArgs e)
            {
                // Attaches an in-process session to the request so that Session can hold the
                // user's code.
                SessionStateUtility.AddHttpSessionStateToContext(Context, new HttpSessionStateContainer("s", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
                // User 1 is the TbCad_Usuario row the test inserts, and its saved layout '{}'
                // names no column.
                Session[SessionNameEnum.UsuarioCodigo.ToString()] = "1";
                Repository.Usuarios = Repository.Usuarios ?? new Dictionary<string, UsuarioVO>();
                var marca = new ProdutoMarcaVO();
                // Puts a grid configuration on cached page 1, keyed by the description's full
                // access path plus "___0". The test expects only the description column to show.
                Repository.PaginasById[pageId].GridConfig = "{\"" + ExpressionProcessor.GetFullQualifiedAccessPath(() => marca.Descricao) + "___0\":{\"ConfigVisible\":0}}";
                base.OnInit(e);
            }
        }

        [Fact]
        public void LaterRequestTakesThePagesGridConfigurationFromTheCache()
        {
            // INSERT IGNORE lets these rows already exist from an earlier test or run without
            // causing a failure.
            fixture.Execute("INSERT IGNORE INTO TbCad_Usuario (cUsuario, Nome, Login, Senha, Ativo) VALUES (1, 'Caixa', 'caixa', '', 1)",
                "INSERT IGNORE INTO TbSys_UsuarioGridConfig (cUsuario, cPage, GridConfigMetaData) VALUES (1, 1, '{}')");
            string html = PaginaHost.Executar<ListaMarcasConfiguradaPage>("FrmCad_ProdutoMarca.aspx");

            // The page's configuration shows the description alone
            Assert.Contains("<th>Descri&#231;&#227;o</th>", html);
            Assert.DoesNotContain("<th>C&#243;digo</th>", html);
        }

        /// <summary>
        /// The brands grid with a pre-filter kept in its hidden field: the first request sets it
        /// (brand 2 only) and shows the field's value; a later request gets the value back as the
        /// browser posts it.
        /// </summary>
        public class ListaMarcasPreFiltradaPage : BasePage
        {
            /// <summary>
            /// Null on the first request; on a later one, this is the hidden field value as the
            /// browser posts it back.
            /// </summary>
            private readonly string valorPostado;
            private UcGridPanel grid;
            private readonly PHidden preFiltros = new PHidden { ID = "hiddenPreFilters" };
            private readonly System.Web.UI.WebControls.Literal saida = new System.Web.UI.WebControls.Literal();
            private readonly ProdutoMarcaVO marca = new ProdutoMarcaVO();

            public ListaMarcasPreFiltradaPage(string valorPostado)
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
                this.valorPostado = valorPostado;
            }

            protected override void OnInit(EventArgs e)
            {
                // The grid keeps its pre-filters in preFiltros. IgnoreClearPreFiltersOnRefresh
                // keeps them in force through the RefreshData call below.
                grid = new UcGridPanel { ID = "grdMarcas", EntityType = typeof(ProdutoMarcaVO), PageSize = 2, HiddenPreFilters = preFiltros, IgnoreClearPreFiltersOnRefresh = true };
                grid.PrepareGrid += args =>
                {
                    args.GridPanel.SearchConfig.EntityInstance = marca;
                    args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => marca.Id);
                    ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => marca.Id, new ColumnMetaData { Header = "Código", Width = 10, Renderer = new IntegerRenderer() });
                    ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => marca.Descricao, new ColumnMetaData { Header = "Descrição", Width = 40, Renderer = new TextRenderer() });
                };
                // The grid has no column filters; InitFilters only sets the entity they would use.
                grid.PrepareGridFilters += () => grid.InitFilters(marca);

                var form = new HtmlForm { ID = "form1" };
                form.Controls.Add(new ResourceManager { ID = "resourceManager" });
                form.Controls.Add(preFiltros);
                form.Controls.Add(grid);
                form.Controls.Add(saida);
                Controls.Add(form);
                base.OnInit(e);
            }

            protected override void OnLoad(EventArgs e)
            {
                // Sets the posted value in OnLoad, before base.OnLoad, as if it had come from the
                // form.
                if (valorPostado != null)
                    preFiltros.SetValueCall(valorPostado);
                base.OnLoad(e);
            }

            protected override void OnLoadComplete(EventArgs e)
            {
                base.OnLoadComplete(e);
                // Only the first request adds the pre-filter (brand 2). A later request gets it
                // only from the value posted back.
                if (valorPostado == null)
                    grid.AddPreFilter(() => marca.Id == 2);
                var args = new StoreRefreshDataEventArgs();
                grid.RefreshData(0, 2, SortDirection.Default, "", args);
                // StatelessValue is the serialized pre-filter list the grid wrote; the test
                // extracts it and posts it back.
                saida.Text = "<p id=\"total\">" + args.Total + "</p><p id=\"prefiltro\">" + preFiltros.StatelessValue + "</p>";
            }
        }

        [Fact]
        public void PreFilterComesBackOnlyAsTheGridWroteIt()
        {
            string html = PaginaHost.Executar<ListaMarcasPreFiltradaPage>("FrmCad_ProdutoMarca.aspx", (string)null);
            // Group 1 holds the text between the prefiltro tags, which is empty if the paragraph
            // is missing.
            string valor = System.Text.RegularExpressions.Regex.Match(html, "<p id=\"prefiltro\">([^<]*)</p>").Groups[1].Value;

            // The value the grid wrote, posted back, keeps the grid to brand 2
            html = PaginaHost.Executar<ListaMarcasPreFiltradaPage>("FrmCad_ProdutoMarca.aspx", valor);
            Assert.Contains("<p id=\"total\">1</p>", html);
            Assert.Contains("<td>2</td><td>Bom Sabor</td>", html);

            // A list of pre-filters the grid did not write is not read
            string outro = Veltatec.Serialization.Serializers.BinarySerializer.Base64StringSerialize(new List<AbstractExpression>());
            // A serialized empty list the grid did not write makes the page fail, and
            // ExecutarNoDominio raises that failure as InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => PaginaHost.Executar<ListaMarcasPreFiltradaPage>("FrmCad_ProdutoMarca.aspx", outro));
        }

        /// <summary>
        /// A person's e-mails in a detail grid, as the person pages hold them: the grid's part
        /// that the page's markup would make, with the rows it keeps between requests.
        /// </summary>
        public class GradeEmails : UcGridUnpersistentBase
        {
            public GradeEmails()
            {
                var email = new PessoaEmailVO();
                EntityInstance = email;
                // The father column links each email row to its person through Pessoa.
                SetFatherDataColumn(() => email.Pessoa);
            }

            /// <summary>
            /// Members the test does not use are stubs. The hidden fields and the serialized
            /// collection are real objects that start empty.
            /// </summary>
            public override MasterPage Master { get; set; }
            public override PHidden HiddenCommandList { get; set; } = new PHidden();
            public override PHidden HiddenEntitiesToDelete { get; set; } = new PHidden();
            public override string FatherEntityKeyValuesSerialized { get; set; }
            public override EntitySerializableObjectCollection EntitySerializedCollection { get; set; } = new EntitySerializableObjectCollection();
            public override RowSelectionModel RowSelModel => null;
            public override ItemsCollection<Component> ToolBarItems { get; set; }
            public override void ClearData() { }
            public override void LoadEntities(SearchConfig configure) { }
            public override void LoadEntities(IEnumerable<PelnoDexEntity> entities) { }
            public override void LoadEntitiesWhenEmpty(IEnumerable<PelnoDexEntity> entities) { }
            public override event LoadGridEventHandler OnLoadGrid { add { } remove { } }
            public override event CriteriaEventHandler OnSetCriteria { add { } remove { } }
            public override event Func<IEntity, IEnumerable<Expression<Func<object>>>> OnGetExpressions { add { } remove { } }
            public override event EventHandler OnStoreChangeEvent { add { } remove { } }
            public override void PrepareGridData() { }
            public override EntitySerializableObject AddGrid(string id, IEntity entityInstance) => null;
            public override EntitySerializableObject UpdateGrid(string id, IEntity entityInstance) => null;
        }

        public class CadastroEmails : UcGridUnpersistentBaseControl
        {
            private readonly GradeEmails grade = new GradeEmails();
            /// <summary>
            /// The control's detail grid is this single GradeEmails instance, created with the
            /// control.
            /// </summary>
            public override UcGridUnpersistentBase EntityGridUnpersistent => grade;

            public override DetachedCriteria GetCriteria(IEntity fatherEntity)
            {
                var entity = new PessoaEmailVO();
                // Selects the father person's emails. The parent is cast to PessoaVO, so passing
                // any other entity type throws.
                return EntityUtils.GetCriteria(() => entity.Pessoa.Id == ((PessoaVO)fatherEntity).Id);
            }

            protected override void LoadGrid(LoadGridEventArgs args) { }
        }

        [Fact]
        public void RowDeletedFromADetailGridIsDeletedWhenThePersonIsSaved()
        {
            // Adds two emails for person 7, the natural person the fixture seeds.
            fixture.Execute("INSERT INTO TbCad_PessoaEmail (cEmail, cPessoa, Email) VALUES (31, 7, 'maria@exemplo.com.br'), (32, 7, 'vendas@exemplo.com.br')");

            // The delete button takes the row out of the grid's rows and queues its key
            var cadastro = new CadastroEmails();
            // Queues email 31 for deletion in the key format the delete button writes, with
            // nothing else changed.
            cadastro.HiddenEntitiesToDelete.StatelessValue = "31|@";
            var email = new PessoaEmailVO();
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                em.BeginTransaction();
                // Saving the parent (person 7) inside the transaction applies the queued deletion.
                // The checks below run after the commit.
                cadastro.SaveEntity(em, new PessoaVO { Id = 7 });
                em.CommitTransaction();

                // The queued email 31 is gone, while the other row of the same person, email 32,
                // is kept.
                Assert.Null(EntityUtils.GetEntityByCriteria(em, email, DetachedCriteria.New(() => email.Id == 31)));
                Assert.NotNull(EntityUtils.GetEntityByCriteria(em, email, DetachedCriteria.New(() => email.Id == 32)));
            }
        }

        [Fact]
        public void RowsForTheGridAreAnArrayWithNoTrailingComma()
        {
            var linhas = new Dictionary<string, Dictionary<string, object>>
            {
                { "1|", new Dictionary<string, object> { { "Info", "Pago" }, { "Valor", "10,00" } } },
                { "2|", new Dictionary<string, object> { { "Info", "Baixado" }, { "Valor", "5,50" } } },
            };

            // Only the inner dictionaries are written, not their keys. Each becomes
            // {Name:'value'}, the objects are comma-separated in insertion order, and the array
            // opens with "[ " and has no trailing comma.
            Assert.Equal("[ {Info:'Pago',Valor:'10,00'},{Info:'Baixado',Valor:'5,50'}]", UcGridPanel.GetJsonData(linhas));
        }
    }
}
