/*
 * Shows a paged, filterable search grid of product packagings and, when the logged user's stock
 * preference allows it, adds an action menu item that opens the stock-adjustment screen for the
 * selected row. OnInit adds the menu item, and Page_Load then attaches the grid's PrepareGrid and
 * PrepareGridFilters handlers. Each handler builds its columns or filters from a new
 * ProdutoEmbalagemVO, whose property expressions name the fields to use. The click handler reads
 * the selected key, encrypts it and passes it to a client script that opens
 * FrmAjustarEstoqueOperacao.aspx in a new tab, where the key is decrypted again.
 */
using System;
using System.Linq.Expressions;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Domain.Enums.Estoque;
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;

namespace PelnoDex.Web.Operacoes.Estoque
{
    public partial class FrmAjustarEstoque : WPGenerica
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            Master.Title = "Ajuste de Estoque";

            // The grid gets the master page's own master, one level above the WMGenericDefault
            // returned by the Master property below.
            this.GridConsulta.Master = this.Master.Master;
            // Handlers are attached on every request, postbacks included, because event
            // subscriptions are not kept between requests.
            this.GridConsulta.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(this.GridConsultaPrepareGrid);
            this.GridConsulta.PrepareGridFilters += new Action(this.GridConsultaPrepareGridFilters);
            // The grid panel uses the page's hidden field to hold its pre-filters.
            this.GridConsulta.GridPanel.HiddenPreFilters = this.HiddenPreFilters;

            this.lblTitulo.Text = "Ajuste de Estoque";
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            #region[ Gerar menu para abrir tela de operação ]
            UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);
            // The menu item exists only when the preference check for the logged company and user
            // passes; otherwise this screen offers no way to open the adjustment.
            if (PreferenciaUsuarioEstoqueBusiness.IsAjustarEstoque(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
            {
                PMenuItem menuItem = new PMenuItem();
                menuItem.ID = "menuAjustarEstoque";
                menuItem.Text = "Ajustar Estoque";
                menuItem.IconCls = "css-class-btnEditar";
                // An Ext.Net direct event, so the click runs menuAjustarEstoque_Click on the
                // server.
                menuItem.DirectEvents.Click.Event += menuAjustarEstoque_Click;
                this.GridConsulta.AddMenuItemAcoes(menuItem);
            }
            #endregion
        }

        void menuAjustarEstoque_Click(object sender, DirectEventArgs e)
        {
            try
            {
                string pk = this.GridConsulta.GetSelectedId;
                // GetSelectedId is null when no row is selected; the exception is caught below and
                // shown as a message box rather than escaping.
                if (pk == null)
                {
                    throw new Exception("É necessário selecionar um produto.");
                }
                // Placeholders: {0} is the tab panel's client id, {1} the grid's, {2} the
                // encrypted key, used in the tab id and the PrimaryKey parameter, and {3} the
                // plain key, used only in the title. For key 15 the tab title is 'Ajustar Estoque
                // - 15'. Doubled braces print literal braces for the JavaScript object.
                string scriptChild = string.Format(@"addTabById('{0}', 'ajusteEstoque:{2}', 'Ajustar Estoque - {3}', 'FrmAjustarEstoqueOperacao.aspx', true, false, {{ TabId : '{0}', GridId : '{1}', PrimaryKey : '{2}' }});", this.GridConsulta.TabPanel.ClientID, this.GridConsulta.GridPanel.ClientID, Veltatec.Base.Utils.EncryptUtils.Encrypt(pk), pk);
                ControlUtils.Call(scriptChild);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        #region [ Grid Consulta ]

        /// <summary>
        /// Registers the search filters on the grid panel, all bound to properties of one
        /// ProdutoEmbalagemVO instance.
        /// </summary>
        private void GridConsultaPrepareGridFilters()
        {
            ProdutoEmbalagemVO entityInstance = new ProdutoEmbalagemVO();
            this.GridConsulta.GridPanel.InitFilters(entityInstance, false, false, false);
            // The packaging id matches exactly, while description and EAN match any value
            // containing the typed text.
            this.GridConsulta.GridPanel.AddFilter(() => entityInstance.Id, Veltatec.Data.Framework.Enum.OperatorEnum.Equal, "Embalagem");
            this.GridConsulta.GridPanel.AddFilter(() => entityInstance.Produto.Descricao, Veltatec.Data.Framework.Enum.OperatorEnum.Contains, "Descrição");
            this.GridConsulta.GridPanel.AddFilter(() => entityInstance.Ean, Veltatec.Data.Framework.Enum.OperatorEnum.Contains, "EAN");
            // Extra filters over the product's classification fields (brand, group, subgroup,
            // section, family, line).
            this.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.Produto.Marca, "Marca", false, null, null, false, false);
            this.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.Produto.Grupo, "Grupo", false, null, null, false, false);
            this.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.Produto.SubGrupo, "SubGrupo", false, null, null, false, false);
            this.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.Produto.Secao, "Seção", false, null, null, false, false);
            this.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.Produto.Familia, "Família", false, null, null, false, false);
            this.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.Produto.Linha, "Linha", false, null, null, false, false);
        }

        /// <summary>
        /// Builds the result grid: sort order, pagination and five columns, each bound through a
        /// property expression on the same entity instance.
        /// </summary>
        private void GridConsultaPrepareGrid(UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            ProdutoEmbalagemVO entityInstance = new ProdutoEmbalagemVO();

            // Results come sorted by packaging id, highest first.
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderByDesc.NewList(() => entityInstance.Id);
            args.GridPanel.HasPagination = true;
            ControlUtils.AddColumn(
                configure: args.GridPanel.SearchConfig,
                expression: () => entityInstance.Id,
                columnMetaData: new ColumnMetaData
                {
                    Header = "Embalagem",
                    Width = 20
                }
                );
            ControlUtils.AddColumn(
                configure: args.GridPanel.SearchConfig,
                expression: () => entityInstance.Ean,
                columnMetaData: new ColumnMetaData
                {
                    Header = "Ean",
                    Width = 25
                }
                );
            // The product id is shown next to the packaging id, so one product can appear on
            // several rows, one per packaging.
            ControlUtils.AddColumn(
                configure: args.GridPanel.SearchConfig,
                expression: () => entityInstance.Produto.Id,
                columnMetaData: new ColumnMetaData
                {
                    Header = "Produto",
                    Width = 15
                }
                );
            ControlUtils.AddColumn(
                configure: args.GridPanel.SearchConfig,
                expression: () => entityInstance.Produto.Descricao,
                columnMetaData: new ColumnMetaData
                {
                    Header = "Descrição",
                    Width = 45
                }
                );
            ControlUtils.AddColumn(
                configure: args.GridPanel.SearchConfig,
                expression: () => entityInstance.ProdutoUnidade.Sigla,
                columnMetaData: new ColumnMetaData
                {
                    Header = "UN",
                    Width = 15
                }
                );

            // The same instance whose expressions defined the columns becomes the search entity,
            // and its runtime type becomes the grid's entity type.
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            // The page title is taken from the search configuration's Title.
            Master.Title = args.GridPanel.SearchConfig.Title;
        }

        #endregion[ Grid Consulta ]

        /// <summary>
        /// Hides the inherited Master with a typed cast; the cast throws if the page runs under a
        /// master of another type.
        /// </summary>
        public WMGenericDefault Master
        {
            get
            {
                return (WMGenericDefault)base.Master;
            }
        }
    }
}
