/*
 * Lists reclassificação fiscal records in a consultation grid and opens an operation page for them
 * in new tabs. OnInit adds the Incluir and Editar action menu items. Page_Load then sets the
 * titles and subscribes the grid's preparation handlers, which define the filters, columns,
 * ordering and entity type the grid queries. Both menu handlers build a URL to the same operation
 * page that carries the encrypted entity type name, the encrypted selected key when editing, and
 * the operation code. An exception in a handler is shown to the user as a message box instead of
 * propagating.
 */
using Veltatec.Base.Utils;
using PelnoDex.Core;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;

namespace PelnoDex.Web.Cadastros.EFD
{
    public partial class FrmCad_ReclassificacaoFiscal : WPGenerica
    {
        /// <summary>
        /// Base loading runs first. The grid is then tied to the nested master page and to this
        /// page's two preparation handlers, and HiddenPreFilters is handed to the grid panel as its
        /// hidden pre-filter field.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.Title = "Reclassificaçao Fiscal";
            GridConsulta.Master = (System.Web.UI.MasterPage)Master.Master;
            GridConsulta.PrepareGrid += GridConsultaPrepareGrid;
            GridConsulta.PrepareGridFilters += GridConsultaPrepareGridFilters;

            GridConsulta.GridPanel.HiddenPreFilters = HiddenPreFilters;

            lblTitulo.Text = "Reclassificaçao Fiscal";
        }

        /// <summary>
        /// The menu items are created during init, so they exist before later page events are
        /// processed. The fixed IDs identify each item.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            #region Incluir
            //Incluir
            var menuIncluir = new PMenuItem();
            menuIncluir.ID = "menuIncluir";
            menuIncluir.Text = "Incluir";
            menuIncluir.IconCls = "css-class-btnIncluir";
            menuIncluir.DirectEvents.Click.Event += menuIncluir_Click;
            GridConsulta.AddMenuItemAcoes(menuIncluir);
            #endregion

            #region Editar
            //Editar
            var menuEditar = new PMenuItem();
            menuEditar.ID = "menuEditar";
            menuEditar.Text = "Editar";
            menuEditar.IconCls = "css-class-btnEditar";
            menuEditar.DirectEvents.Click.Event += menuEditar_Click;
            GridConsulta.AddMenuItemAcoes(menuEditar);
            #endregion
        }

        void menuIncluir_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // The page registry is looked up by virtual path, and the entry's Url becomes the
                // base of the query string.
                var pagina = PelnoDex.Core.Repository.Paginas["~/Cadastros/EFD/FrmCad_ReclassificacaoFiscalOperacao.aspx"];
                // Uses the constant tab key "ReclassificacaoFiscal". Editing appends the selected
                // key to it instead, so each record gets a key of its own.
                ControlUtils.ShowTabCadOperacao(
                            GridConsulta.TabPanel.ClientID,
                            "ReclassificacaoFiscal",
                            "Reclassificação Fiscal",
                            Page,
                            String.Format("{0}?EntityFullName={1}&Operacao={2}",
                                    pagina.Url, EncryptUtils.Encrypt(typeof(ReclassificacaoFiscalVO).FullName),
                                        OperacaoTipoEnum.Incluir.GetValueAsString()));
            }
            catch (Exception erro)
            {
                ControlUtils.ShowMessageBox(erro.Message);
            }
        }

        void menuEditar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var itens = GridConsulta.GetSelectedId;
                // A null result means no row is selected. Throwing here sends the message through
                // the catch below to the message box, and no tab is opened.
                if (itens == null)
                {
                    throw new Exception("É necessário selecionar um produto.");
                }

                var pagina = PelnoDex.Core.Repository.Paginas["~/Cadastros/EFD/FrmCad_ReclassificacaoFiscalOperacao.aspx"];
                // Both the tab key and the title include the selected key. The title passes it
                // through StringUtils.RemoveSimbols, while the URL carries it encrypted as
                // EntityKeyValues.
                ControlUtils.ShowTabCadOperacao(
                            GridConsulta.TabPanel.ClientID,
                            "ReclassificacaoFiscal" + itens,
                            "Reclassificação Fiscal - " + StringUtils.RemoveSimbols(itens),
                            Page,
                            String.Format("{0}?EntityKeyValues={1}&EntityFullName={2}&Operacao={3}",
                                    pagina.Url, EncryptUtils.Encrypt(itens), EncryptUtils.Encrypt(typeof(ReclassificacaoFiscalVO).FullName),
                                        OperacaoTipoEnum.Editar.GetValueAsString()));
            }
            catch (Exception erro)
            {
                ControlUtils.ShowMessageBox(erro.Message);
            }
        }

        private void GridConsultaPrepareGridFilters()
        {
            // The fresh instance serves only so the lambdas below can name property paths.
            var entityInstance = new ReclassificacaoFiscalVO();

            GridConsulta.GridPanel.InitFilters(entityInstance, false, false, false);
            // Embalagem matches the packaging Id exactly, while Descrição and EAN below use Like
            // comparisons.
            GridConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Id, Veltatec.Data.Framework.Enum.OperatorEnum.Igual, "Embalagem");
            GridConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.Descricao, Veltatec.Data.Framework.Enum.OperatorEnum.Like, "Descrição");
            GridConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Ean, Veltatec.Data.Framework.Enum.OperatorEnum.Like, "EAN");
        }

        private void GridConsultaPrepareGrid(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            var entityInstance = new ReclassificacaoFiscalVO();

            // Results are ordered by packaging Id descending, so the highest Ids are listed first.
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderByDesc.NewList(() => entityInstance.ProdutoEmbalagem.Id);

            args.GridPanel.HasPagination = true;
            // The five column widths are 20, 25, 15, 45 and 15, a total of 120.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Header = "Embalagem", Width = 20 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Ean, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Header = "Ean", Width = 25 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Produto.Id, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Header = "Produto", Width = 15 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Produto.Descricao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Header = "Descrição", Width = 45 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.ProdutoUnidade.Sigla, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Header = "UN", Width = 15 });

            // The same instance whose property paths defined the columns becomes the search
            // entity, and its runtime type becomes the grid's entity type.
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            // Overwrites the master title with the search configuration's title.
            Master.Title = args.GridPanel.SearchConfig.Title;
        }


        /// <summary>
        /// Hides the base Master with a typed version. The explicit cast throws
        /// InvalidCastException if the page runs under a different master type.
        /// </summary>
        public new WMGenericDefault Master
        {
            get
            {
                return (WMGenericDefault)base.Master;
            }
        }

    }
}
