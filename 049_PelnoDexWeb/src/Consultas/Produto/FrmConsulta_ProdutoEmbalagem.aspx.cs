/*
 * Builds a search page that lists product packaging records in a paged grid hosted by the master
 * page's CadastroConsulta control. Page_Load subscribes two handlers to that control: one declares
 * the filter fields and the other declares the ordering, paging and columns. Both handlers work on
 * the same Master.CadastroConsulta grid panel. Each builds its own throwaway ProdutoEmbalagemVO so
 * that lambdas such as () => entityInstance.Produto.Marca can name the property paths to filter or
 * show. Errors in either handler are reported to the user rather than rethrown.
 */
using System;
using ext = Ext.Net;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Business.Sistema;

namespace PelnoDex.Web.Consultas.Produto
{
    public partial class FrmConsulta_ProdutoEmbalagem : WPCadastro
    {
        /// <summary>
        /// Hides the base Master with a typed view so CadastroConsulta can be reached directly; the
        /// cast throws InvalidCastException if the page is ever bound to a master that is not a
        /// WMCadastro.
        /// </summary>
        public new WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Runs in PreInit, after the base call, so the locking grid view is set on the request
            // context before the page's controls are initialized.
            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Subscriptions are made on every load because each request gets a new page instance.
            // They must be attached before CadastroConsulta raises these events, or the grid would
            // get no filters or columns.
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += new Action(PrepareGridFiltersAfterXml);
            Master.CadastroConsulta.AferPrepareGrid += new ConsultaEventHandler(AfterPrepareGrid);
        }

        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                // The instance is only a template: its property paths are read through the lambdas
                // below, so its field values are never used for filtering.
                var entityInstance = new ProdutoEmbalagemVO();

                Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);

                EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);

                // Adds the main filters: product, packaging Id with Like, and description and EAN
                // with Contains.
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Produto, "Produto", true);

                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, OperatorEnum.Like, "Embalagem");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao, OperatorEnum.Contains, "Descrição", true);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Ean, OperatorEnum.Contains, "EAN", true);

                // Extra filters point at related entities, or at nested properties reached through
                // Produto and RegraTributaria, rather than at plain fields of the packaging.
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoUnidade, "Unidade");
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.RegraTributaria, "Regra Tr.");

                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.Produto.Marca, "Marca");
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.Produto.Grupo, "Grupo");
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.Produto.SubGrupo, "SubGrupo");
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.Produto.Secao, "Seção");
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.Produto.Familia, "Família");
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.Produto.Linha, "Linha");
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.Produto.Modelo, "Modelo");
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.Produto.Cor, "Cor");
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.Produto.NCM, "NCM");

                // The grade filters are offered only when the logged-in company has the
                // "Confeccoes" module; for other companies these three filters are never
                // registered.
                if (PageUtils.GetEmpresaLogada(Page).HasModulo("Confeccoes"))
                {
                    Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.GradeColuna.Grade, "Grade");
                    Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.GradeColuna, "Grade Coluna");
                    Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.GradeLinha, "Grade Linha");
                }

                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.RegraTributaria.CstIcmsSaida, "CST ICMS");
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.RegraTributaria.CstPisSaida, "CST PIS");
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.RegraTributaria.CstCofinsSaida, "CST COFINS");

                // Both status filters get a preset value and FilterConfig.IsConsiderOnFilterAll.
                // The values differ in polarity, true for Produto.Ativo and false for IsInativo,
                // because one property names the active state and the other the inactive state.
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Produto.Ativo, "Prod. Ativo", false, new object[] { true }, "ProdAtivo", false, new FilterConfig() { IsConsiderOnFilterAll = true });

                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.IsInativo, "Emb. Inativa", false, new Object[] { false }, "EmbAtivo", false, new FilterConfig() { IsConsiderOnFilterAll = true });
            }
            catch (Exception ex)
            {
                // Only the message is shown and the exception is swallowed, so filters registered
                // before the failure stay in place and the page keeps rendering.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                // A separate template instance from the filter handler. Here it is also handed to
                // SearchConfig.EntityInstance, and its runtime type becomes the grid's EntityType.
                var entityInstance = new ProdutoEmbalagemVO();

                // Sets the title on the master's own master, one level above WMCadastro.
                Master.Master.Title = "Consulta de Produtos";

                // Results are sorted by packaging Id and fetched 100 rows per page. For example,
                // 250 matches give three pages of 100, 100 and 50.
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;
                args.GridPanel.SearchConfig.UseClientSideRenderer = true;

                // The inactive flag is shown as a narrow, centred icon column. The image renderer
                // with the red-cross CSS class is wrapped in a ConditionalJavascriptRenderer.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsInativo, new ColumnMetaData
                {
                    Header = "Ina.",
                    ConfigLabel = "Ativo Bullet",
                    Width = 40,
                    Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-RedCross")),
                    Alignment = Ext.Net.Alignment.Center
                });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData
                {
                    Header = "Embalagem",
                    Width = 100
                });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Produto.Id, new ColumnMetaData
                {
                    Header = "Produto",
                    Width = 80
                });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Ean, new ColumnMetaData
                {
                    Header = "Ean",
                    Width = 120
                });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData
                {
                    Header = "Descrição",
                    Width = 300
                });

                // Shows the unit's Sigla, one level into ProdutoUnidade, rather than the unit
                // entity itself.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoUnidade.Sigla, new ColumnMetaData
                {
                    Header = "UN",
                    Width = 60
                });

                // AddColumnExtra is used for secondary columns such as model, colour, brand, grade
                // and rule. AddColumn is used for the core ones: embalagem, product, EAN,
                // description, unit, NCM and purchase price.
                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.Produto.Modelo, new ColumnMetaData
                {
                    Header = "Modelo",
                    Width = 100
                });

                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.Produto.Cor, new ColumnMetaData
                {
                    Header = "Cor",
                    Width = 100
                });

                // NCM is shown by its Id, and brand further down by its Descricao.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Produto.NCM.Id, new ColumnMetaData
                {
                    Header = "NCM",
                    Width = 80
                });

                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.Produto.Marca.Descricao, new ColumnMetaData
                {
                    Header = "Marca",
                    Width = 100
                });

                // The purchase price is formatted by DecimalFlexRenderer and left-aligned, unlike
                // the centred inactive icon.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoCompra, new ColumnMetaData
                {
                    Header = "Pr. Compra",
                    Width = 100,
                    Renderer = new DecimalFlexRenderer(),
                    Alignment = Ext.Net.Alignment.Left
                });

                // Grade is reached through GradeColuna.Grade, two levels deep, while Coluna and
                // Linha come straight from the packaging's GradeColuna and GradeLinha.
                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.GradeColuna.Grade.Descricao, new ColumnMetaData
                {
                    Header = "Grade",
                    Width = 100
                });

                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.GradeColuna.Descricao, new ColumnMetaData
                {
                    Header = "Coluna",
                    Width = 100
                });

                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.GradeLinha.Descricao, new ColumnMetaData
                {
                    Header = "Linha",
                    Width = 100
                });

                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.RegraTributaria.Id, new ColumnMetaData
                {
                    Header = "Regra",
                    Width = 50
                });
            }
            catch (Exception ex)
            {
                // As in the filter handler, a failure keeps the columns added so far and shows
                // only the exception message.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
    }
}
