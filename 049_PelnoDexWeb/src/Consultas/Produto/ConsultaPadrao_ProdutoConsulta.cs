/*
 * Sets up a product lookup screen on a shared consultation master control. At page load it
 * subscribes handlers to that control's events, and the control later calls them to build filters,
 * grid columns and a row command. Filters are added when the control raises its after-XML hook and
 * are limited to the logged-in company. Columns and ordering are set in the after-prepare-grid
 * hook. The free-text search-all box is widened with product ids whose reference description
 * starts with the typed text, and the row command opens a widgets tab for the selected packaging.
 */
namespace PelnoDex.Web.Consultas.Produto
{
    using System.Web;
using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Linq;
    using System.Web.UI;

    using Ext.Net;

    using Veltatec.Base.Utils;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Enum;
    using Veltatec.Data.Framework.Filtering;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Data.Framework.SqlCommand;
    using Veltatec.Domain.Contracts.Contracts;

    using PelnoDex.Business.Preferencias.Usuario.Cadastro;
    using PelnoDex.Domain.Entities.Cadastro.Produto;
    using PelnoDex.Domain.Entities.Cadastro.Seguranca;
    using PelnoDex.Domain.Entities.Cadastro.Tabelas;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Entity.Rendering;
    using PelnoDex.Web.UI.Rendering;
    using PelnoDex.Web.UI.Utils;
    using Veltatec.Data.Utils;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;

    /// <summary>
    /// Page logic for the product consultation, built on the shared consultation page and master
    /// passed in through the constructor.
    /// </summary>
    public class ConsultaPadrao_ProdutoConsulta : ConsultaCadastroPadrao
    {
        public ConsultaPadrao_ProdutoConsulta(WPCadastro page, WMCadastro master)
            : base(page, master) { }

        /// <summary>
        /// Only wires handlers and grid settings; filters and columns are created later, when the
        /// master control raises the subscribed events.
        /// </summary>
        public override void PageLoadLogic()
        {
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += new Action(CadastroConsulta_PrepareGridFiltersAfterXml);
            Master.CadastroConsulta.AferPrepareGrid += new UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(CadastroConsulta_AfterPrepareGrid);

            Master.CadastroConsulta.GridPanel.AlterCriteriaFilterAll += new Action<IEntityManager, IEntity, Disjunction>(CadastroConsulta_AlterCriteriaFilterAll);

            Master.CadastroConsulta.GridPanel.DirectEvents.Command.Event += new ComponentDirectEvent.DirectEventHandler(CadastroConsulta_Command);

            // Raw mode sends the evaluated client expression, the clicked record's primary key,
            // rather than the literal text; CadastroConsulta_Command reads it back under the same
            // "primaryKey" name.
            Master.CadastroConsulta.GridPanel.DirectEvents.Command.ExtraParams.Add(new Parameter("primaryKey", "record.data.primaryKey", Ext.Net.ParameterMode.Raw));

            // The actions menu is hidden, so the image command column added in
            // CadastroConsulta_AfterPrepareGrid is this grid's row action.
            Master.CadastroConsulta.MenuAcoes.Visible = false;
        }

        /// <summary>
        /// Builds the filter panel over ProdutoConsultaVW; the lambdas only name property paths, so
        /// the fresh entityInstance is never filled with data.
        /// </summary>
        private void CadastroConsulta_PrepareGridFiltersAfterXml()
        {
            ProdutoConsultaVW entityInstance = new ProdutoConsultaVW();
            EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(Page);

            Master.CadastroConsulta.GridPanel.InitFilters(entityInstance, false, false, false);
            // Pre-filter on the logged-in company's id, so every search, including search-all,
            // returns only that company's rows.
            Master.CadastroConsulta.AddPreFilter(() => entityInstance.Empresa.Id, empresaLogada.Id, true);

            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto, "Produto");
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Id, OperatorEnum.IsEqualTo, "Embalagem", true);
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Descricao, OperatorEnum.StartsWith, "Descrição", true);
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Ean, OperatorEnum.StartsWith, "EAN", true);

            // Secondary filters on lookups of the packaging and its product, plus the packaging
            // preference location, added with AddFilterExtra rather than AddFilter.
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.RegraTributaria, "Regra Tr.");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.ProdutoUnidade, "Unidade");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.Marca, "Marca");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.Grupo, "Grupo");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.SubGrupo, "SubGrupo");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.Secao, "Seção");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.Familia, "Família");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.Linha, "Linha");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagemPreferencia.Localizacao, "Localização");

            // The active-product filter gets the value true and the inactive-packaging filter gets
            // false; IsConsiderOnFilterAll set on both means they also take part in the search-all
            // query.
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.Ativo, "Prod. Ativo", false, new object[] { true }, "ProdAtivo", false, new FilterConfig() { IsConsiderOnFilterAll = true });
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.IsInativo, "Emb. Inativa", false, new object[] { false }, "EmbAtivo", false, new FilterConfig() { IsConsiderOnFilterAll = true });
        }

        private void CadastroConsulta_Command(object sender, DirectEventArgs e)
        {
            // The value arrives as a string from the client; it is the view row's key, not yet the
            // packaging key.
            string primaryKey = e.ExtraParams["primaryKey"];

            ProdutoConsultaVW produtoConsulta = new ProdutoConsultaVW();
            // Loads the view row for that key and selects only ProdutoEmbalagem.Id, which is all
            // that is needed to get the packaging's primary key below.
            produtoConsulta = produtoConsulta.GetEntityByCriteria<ProdutoConsultaVW>(ExpressionList.New(() => produtoConsulta.ProdutoEmbalagem.Id), DetachedCriteria.NewFromKeys(produtoConsulta, primaryKey));

            // Opens or refreshes the "infos" tab with the widget page, passing this page's id as
            // an integer string and the packaging key encrypted.
            PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.LoadTabPage(Master.CadastroConsulta.TabPanel, "infos", "Informações", "~/Sistema/FrmExibirWidgets.aspx",
                QueryStringArray.New(QueryString.New("WidgetPageId", FormaterUtils.FormatInteger(Page.PageId)),
                                     QueryString.New("PrimaryKey", EncryptUtils.Encrypt(produtoConsulta.ProdutoEmbalagem.PrimaryKey))
            ));
        }

        /// <summary>
        /// Adds OR clauses to the search-all criteria, so rows also match when one of the product's
        /// reference descriptions starts with the typed text.
        /// </summary>
        private void CadastroConsulta_AlterCriteriaFilterAll(IEntityManager em, IEntity entityInstance, Disjunction disjunction)
        {
            try
            {
                // Runs only for input of two or more characters: "AB" queries the references,
                // while "A", empty or null text leaves the disjunction unchanged.
                if (Master.CadastroConsulta.GridPanel.TxtFiltroTodos.Text != null && Master.CadastroConsulta.GridPanel.TxtFiltroTodos.Text.Length >= 2)
                {
                    ProdutoConsultaVW entity = (ProdutoConsultaVW)entityInstance;

                    ProdutoReferenciaVO produtoReferencia = new ProdutoReferenciaVO();
                    // Selects only the product id of each ProdutoReferenciaVO whose Descricao
                    // starts with the search text, using the entity manager supplied by the grid.
                    QueryCommand command = QueryCommand.Of(em, produtoReferencia).Select(() => produtoReferencia.Produto.Id).Where(DetachedCriteria.New(() => RestrictionExtensions.IsLike(produtoReferencia.Descricao, Master.CadastroConsulta.GridPanel.TxtFiltroTodos.Text, MatchMode.Start)));
                    IList<ProdutoReferenciaVO> produtoReferenciaList = command.ToList<ProdutoReferenciaVO>();
                    // Each match adds one equality clause. An empty result adds none, and several
                    // references to the same product add the same clause more than once, which
                    // leaves the OR result unchanged.
                    foreach (ProdutoReferenciaVO item in produtoReferenciaList)
                    {
                        disjunction.Add(() => entity.ProdutoEmbalagem.Produto.Id == item.Produto.Id);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Defines title, ordering, entity type, pagination and columns once the grid is prepared;
        /// column order on screen follows the order of the AddColumn calls.
        /// </summary>
        private void CadastroConsulta_AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                ProdutoConsultaVW entityInstance = new ProdutoConsultaVW();

                Master.Master.Title = "Consulta de Produtos";
                // Default sort by packaging id gives pagination a stable order.
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.ProdutoEmbalagem.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;

                // Headerless, fixed 40-wide column that passes the decimal EstoqueAtual to
                // ProdutoRendering.EstoqueBulletRenderer.
                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.EstoqueAtual,
                    new ColumnMetaData()
                    {
                        Header = "",
                        Fixed = true,
                        Width = 40,
                        Renderer = new DelegateRenderer<decimal>(ProdutoRendering.EstoqueBulletRenderer),
                        Alignment = Alignment.Right
                    }, null
                );

                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.ProdutoEmbalagem.Id,
                    new ColumnMetaData()
                    {
                        Header = "Embalagem",
                        Width = 20
                    }, null
                );

                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.ProdutoEmbalagem.Ean,
                    new ColumnMetaData()
                    {
                        Header = "Ean",
                        Width = 25
                    }, null
                );

                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.ProdutoEmbalagem.Produto.Id,
                    new ColumnMetaData()
                    {
                        Header = "Produto",
                        Width = 15
                    }, null
                );

                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.ProdutoEmbalagem.Descricao,
                    new ColumnMetaData()
                    {
                        Header = "Descrição",
                        Width = 45
                    }, null
                );

                // Binds the whole view row, so the renderer receives a ProdutoConsultaVW.
                // ExpressionOrder makes sorting this column sort by EstoqueAtual, since the row
                // object itself has no sortable value.
                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance,
                    new ColumnMetaData()
                    {
                        Header = "Estoque",
                        Width = 20,
                        Renderer = new DelegateRenderer<ProdutoConsultaVW>(ProdutoRendering.EstoqueMinimoRenderer),
                        Alignment = Alignment.Left,
                        ExpressionOrder = () => entityInstance.EstoqueAtual
                    }, null
                );

                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                    new ColumnMetaData()
                    {
                        Header = "UN",
                        Width = 15
                    }, null
                );

                // Location is added through AddColumnExtra, matching the extra location filter
                // above.
                args.GridPanel.SearchConfig.AddColumnExtra(
                    () => entityInstance.ProdutoEmbalagemPreferencia.Localizacao,
                    new ColumnMetaData()
                    {
                        Header = "Localização",
                        Width = 15
                    }, null
                );

                PelnoDex.Domain.Entities.Cadastro.Seguranca.UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);

                // The purchase price column appears only when the stock preference for the
                // logged-in company (read from the session) and user allows it. When it is shown,
                // it sits between "UN" and "Preço".
                if (PreferenciaUsuarioEstoqueBusiness.IsPrecoCompraConsultaProduto(PageUtils.GetEmpresaLogada(HttpContext.Current.Session), usuarioLogado))
                {
                    args.GridPanel.SearchConfig.AddColumn(
                        () => entityInstance.ProdutoEmbalagem.PrecoCompra,
                        new ColumnMetaData()
                        {
                            Header = "Pr. Compra",
                            Width = 20,
                            Renderer = new DoubleRenderer(null),
                            Alignment = Alignment.Left
                        }, null
                    );
                }

                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.PrecoVenda,
                    new ColumnMetaData()
                    {
                        Header = "Preço",
                        Width = 20,
                        Renderer = new DoubleRenderer(null),
                        Alignment = Alignment.Left
                    }, null
                );

                // Image command column whose "consulta" command raises the grid Command direct
                // event handled by CadastroConsulta_Command.
                ImageCommandColumn cmd = ControlUtils.AddImageCommandColumn(args.GridPanel, "", "consultas", 20, false, Alignment.Right);
                ControlUtils.AddImageCommand(cmd, "css-class-iconPesquisar", "consulta");

                // Extra expressions add these fields to the query even where no column is bound to
                // them, such as EstoqueMinimo and EstoqueMaximo, so each loaded row carries them.
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.EstoqueAtual);
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEmbalagem.Descricao);
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEmbalagem.Produto.Descricao);
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEmbalagem.Produto.EstoqueMinimo);
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEmbalagem.Produto.EstoqueMaximo);
            }
            catch (Exception ex)
            {
                // Errors are shown as an application message instead of propagating, so any column
                // steps after the failing one are not added.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
    }
}
