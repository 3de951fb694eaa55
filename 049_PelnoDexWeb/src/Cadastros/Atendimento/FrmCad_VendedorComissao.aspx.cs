/*
 * Lists seller commission records in a shared search grid (consulta) and opens a separate
 * operation page to include, edit or view them, or deletes the selected one. OnInit builds the
 * four action menu items; Page_Load hooks the grid's column and filter callbacks, gives it the
 * hidden pre-filter field and the operation page URL, and reads TabId. Include, Edit and Detail
 * open that page in a tab, with encrypted query parameters for the operation type and, for Edit
 * and Detail, the selected record id. Delete first asks a Yes/No question, then removes the
 * commission and its child rows in one transaction and reloads the grid. Errors are caught and
 * shown as messages instead of being rethrown to the page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Ext.Net;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Web.Cadastros.Atendimento
{
    public partial class FrmCad_VendedorComissao : WPCadastro
    {
        protected Ext.Net.BorderLayout layoutPrincipal1;

        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlGenerico;
        /// <summary>
        /// Handed to the grid panel in Page_Load as its pre-filter holder.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;
        protected PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;

        /// <summary>
        /// Filled from the TabId query string on every load.
        /// </summary>
        public string TabPanelId { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Gives the grid the outer master page, the master of this page's master, reached
            // through the typed Master property below.
            consulta.Master = this.Master.Master;
            // ConsultaFrmLoad sets up columns, ordering and paging when the grid asks for them;
            // consulta_PrepareGridFilters supplies the searchable fields.
            consulta.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(ConsultaFrmLoad);
            consulta.PrepareGridFilters += new Action(consulta_PrepareGridFilters);
            consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;
            consulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Atendimento/FrmCad_VendedorComissaoOperacao.aspx";
            this.TabPanelId = this.Request.QueryString["TabId"];
        }
        /// <summary>
        /// The menu items are created on every request, postbacks included, so each click's
        /// DirectEvent still finds its server handler.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            MenuItem menuIncluir = new MenuItem
            {
                ID = "menuIncluir",
                Text = "Incluir Comissão",
                IconCls = "css-class-btnIncluir"
            };
            menuIncluir.DirectEvents.Click.Event += menuIncluir_DirectClick;
            consulta.AddMenuItemAcoes(menuIncluir);

            MenuItem menuEditar = new MenuItem
            {
                ID = "btnEditar",
                Text = "Editar",
                IconCls = "css-class-btnEditar"
            };
            menuEditar.DirectEvents.Click.Event += menuEditar_DirectClick;
            consulta.AddMenuItemAcoes(menuEditar);

            MenuItem menuDetalhar = new MenuItem
            {
                ID = "btnDetalhar",
                Text = "Detalhar",
                IconCls = "css-class-btnDetalhar",
            };
            menuDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;
            consulta.AddMenuItemAcoes(menuDetalhar);

            MenuItem menuExcluir = new MenuItem
            {
                ID = "btnExcluir",
                Text = "Excluir",
                IconCls = "css-class-btnExcluir",
            };
            menuExcluir.DirectEvents.Click.ExtraParams.Add(new Parameter("Confirmacao", String.Format("confirmar('')"), ParameterMode.Raw));
            // The click shows a Yes/No confirmation on the client, and the answer is sent to the
            // btnConfirmarExcluir_Click direct method.
            menuExcluir.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente excluir essa Comissão?", btnConfirmarExcluir_Click);
            consulta.AddMenuItemAcoes(menuExcluir);

        }

        /// <summary>
        /// Called from the client with the confirmation answer. A No (false) returns without
        /// deleting anything.
        /// </summary>
        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Cadastros.Atendimento")]
        public void btnConfirmarExcluir_Click(bool result)
        {
            try
            {
                if (!result)
                {
                    return;
                }

                excluirVendedorComissao();

            }
            catch (Exception ex)
            {
                // excluirVendedorComissao already catches its own errors, so this catch only sees
                // failures outside that call.
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        protected void menuIncluir_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // The operation page is looked up by its path in the page repository, and its
                // registered Url is used to build the link.
                PageVO paginaVendedorComissaoOperacao = PelnoDex.Core.Repository.Paginas["~/Cadastros/Atendimento/FrmCad_VendedorComissaoOperacao.aspx"];

                // Include sends no PrimaryKey. The operation type is encrypted, while TabId is the
                // grid's tab panel client id in plain text.
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Comissão Vendedor", this.Page, string.Format("{0}?OperacaoTipo={1}&TabId={2}",
                    paginaVendedorComissaoOperacao.Url,
                    EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Incluir)),
                    consulta.TabPanel.ClientID), true);


            }
            catch (Exception ex) { ControlUtils.ShowApplicationError(ex.Message); }
        }
        protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // The selection model is read before the count check, but its SelectedRecordID is
                // used only after exactly one row is confirmed.
                RowSelectionModel sm = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                // Zero or several selected rows throw here. The catch below shows the message as
                // an application error, and no tab is opened.
                if (consulta.GetSelectedCount != 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }

                PageVO paginaVendedorComissaoOperacao = PelnoDex.Core.Repository.Paginas["~/Cadastros/Atendimento/FrmCad_VendedorComissaoOperacao.aspx"];

                // The selected record id and the operation type are encrypted; TabId and the
                // inherited MenuId are sent as plain text.
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Comissão Vendedor", this.Page, string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}&TabId={3}&MenuId={4}",
                                paginaVendedorComissaoOperacao.Url,
                                EncryptUtils.Encrypt(sm.SelectedRecordID),
                                EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Editar)),
                                consulta.TabPanel.ClientID, MenuId), true);

            }
            catch (Exception ex) { ControlUtils.ShowApplicationError(ex.Message); }
        }
        /// <summary>
        /// Same flow as menuEditar_DirectClick; only the operation type sent, Detalhar, differs.
        /// </summary>
        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {

                RowSelectionModel sm = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (consulta.GetSelectedCount != 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }

                PageVO paginaVendedorComissaoOperacao = PelnoDex.Core.Repository.Paginas["~/Cadastros/Atendimento/FrmCad_VendedorComissaoOperacao.aspx"];

                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Comissão Vendedor", this.Page, string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}&TabId={3}&MenuId={4}",
                                paginaVendedorComissaoOperacao.Url,
                                EncryptUtils.Encrypt(sm.SelectedRecordID),
                                EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Detalhar)),
                                consulta.TabPanel.ClientID, MenuId), true);

            }
            catch (Exception ex) { ControlUtils.ShowApplicationError(ex.Message); }
        }
        protected void excluirVendedorComissao()
        {
            try
            {
                // One entity manager and one transaction cover all three deletes, so either all of
                // them take effect or none does.
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();

                        VendedorComissaoVO vendedorComissao = new VendedorComissaoVO();

                        // Reads the single selected grid row as a commission entity, asking the
                        // grid only for its Id.
                        vendedorComissao = consulta.GetSelectedEntity<VendedorComissaoVO>(ExpressionList.New(() => vendedorComissao.Id));

                        // These empty instances only name the entity types for the criteria-based
                        // deletes below.
                        VendedorComissaoListaVO vendedorComissaoLista = new VendedorComissaoListaVO();
                        VendedorComissaoNivelVO vendedorComissaoNivel = new VendedorComissaoNivelVO();

                        // The list and level rows that point to this commission are removed before
                        // the commission itself, so no child row is left referring to a deleted
                        // commission.
                        em.Delete(vendedorComissaoLista, DetachedCriteria.New(() => vendedorComissaoLista.VendedorComissao.Id == vendedorComissao.Id));
                        em.Delete(vendedorComissaoNivel, DetachedCriteria.New(() => vendedorComissaoNivel.VendedorComissao.Id == vendedorComissao.Id));
                        em.Delete(vendedorComissao);

                        em.CommitTransaction();

                        // Reloads only after the commit succeeds, so the grid shows the rows as
                        // they are after the delete.
                        consulta.ReloadGrid();
                    }
                    catch
                    {
                        // Undoes any deletes already done in this transaction, then rethrows so
                        // the outer catch shows the error.
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        private void consulta_PrepareGridFilters()
        {
            try
            {

                var entityInstance = new VendedorComissaoVO();

                // The filter set is bound to the commission entity type before any field is added.
                this.consulta.GridPanel.InitFilters(entityInstance);
                // Code, description and the two dates become the searchable fields. Company is
                // shown as a column but is not offered here.
                this.consulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
                this.consulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição");
                this.consulta.GridPanel.AddFilter(() => entityInstance.DataInicial, "Data Inicial");
                this.consulta.GridPanel.AddFilter(() => entityInstance.DataFinal, "Data Final");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            try
            {
                var entityInstance = new VendedorComissaoVO();

                args.GridPanel.SearchConfig.Title = "Consulta de Pontos de Venda";
                // Rows are sorted by Id, and with pagination each page holds up to 100 rows.
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Empresa, new ColumnMetaData { Header = "Empresa", Width = 5, Alignment = Alignment.Left });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData { Header = "Código", Width = 5, Alignment = Alignment.Left });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData { Header = "Descrição", Width = 50 });
                // Both date columns use DateRenderer to format the value in the grid.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataInicial, new ColumnMetaData
                {
                    Header = "Data Inicial",
                    Width = 5,
                    Renderer = new DateRenderer()
                });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataFinal, new ColumnMetaData
                {
                    Header = "Data Final",
                    Width = 5,
                    Renderer = new DateRenderer()
                });
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Hides the base Master with a typed one. The cast throws if the page's master is not a
        /// WMGenericDefault.
        /// </summary>
        public new Gui.Master.Pages.WMGenericDefault Master
        {
            get { return (Gui.Master.Pages.WMGenericDefault)base.Master; }
        }
    }
}
