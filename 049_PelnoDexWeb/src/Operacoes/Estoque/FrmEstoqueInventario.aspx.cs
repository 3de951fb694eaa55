/*
 * Lists stock inventory counts in a query grid and adds action menu items to create, redate,
 * cancel and open item entry for the selected count. Creating and editing share one modal window.
 * The hidden field holds the encrypted key of the count being edited, or is cleared for a new one,
 * and the confirm button reads it back to choose between insert and update. New counts are saved
 * together with a freshly generated operation inside one transaction. Grid columns and filters are
 * built in handlers that Page_Load subscribes to the consulta control's PrepareGrid and
 * PrepareGridFilters events.
 */
#pragma warning disable 1591

using System;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;

namespace PelnoDex.Web.Operacoes.Estoque
{
	
	/// <summary>
	/// The protected fields at the end of the class are the page's controls, and every handler
	/// below reaches the window, date box, hidden fields and grid through them.
	/// </summary>
	public class FrmEstoqueInventario : PelnoDex.Web.Gui.Web.Pages.WPGenerica
	{
		
		/// <summary>
		/// The action menu items are created here on every request, so the menu is rebuilt before
		/// any handler on the page runs.
		/// </summary>
		protected override void OnInit(global::System.EventArgs e)
		{
            base.OnInit(e);

            PMenuItem menuIncluirInventario = new PMenuItem();
            menuIncluirInventario.ID = "menuIncluirInventario";
            menuIncluirInventario.Text = "Lançar Inventário";
            menuIncluirInventario.IconCls = "css-class-btnIncluir";
            // Each menu item's click is a server-side direct event routed to one of the private
            // handlers below.
            menuIncluirInventario.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuLancarInventario_Click);
            this.consulta.AddMenuItemAcoes(menuIncluirInventario);

            PMenuItem menuEditarInventario = new PMenuItem();
            menuEditarInventario.ID = "menuEditarInventario";
            menuEditarInventario.Text = "Editar Inventário";
            menuEditarInventario.IconCls = "css-class-btnEditar";
            menuEditarInventario.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuEditarInventario_Click);
            this.consulta.AddMenuItemAcoes(menuEditarInventario);

            PMenuItem menuLancarItens = new PMenuItem();
            menuLancarItens.ID = "menuLancarItens";
            menuLancarItens.Text = "Lançar Itens";
            menuLancarItens.IconCls = "css-class-btnEditar";
            menuLancarItens.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuLancarItens_Click);
            this.consulta.AddMenuItemAcoes(menuLancarItens);

            PMenuItem menuCancelarInventario = new PMenuItem();
            menuCancelarInventario.ID = "menuCancelarInventario";
            menuCancelarInventario.Text = "Cancelar Inventário";
            menuCancelarInventario.IconCls = "css-class-btnCancelar";
            menuCancelarInventario.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuCancelarInventario_Click);
            // In Raw mode the parameter is sent as the result of the client-side confirmar(...)
            // call rather than as literal text, so the handler receives the user's answer.
            menuCancelarInventario.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("Confirmacao", "confirmar('Deseja realmente cancelar esse inventário?')", Ext.Net.ParameterMode.Raw));
            this.consulta.AddMenuItemAcoes(menuCancelarInventario);
        }

        protected override void Page_Load(global::System.Object sender, global::System.EventArgs e)
        {
            try
            {                
                base.Page_Load(sender, e);
                this.consulta.Master = this.Master.Master;
                // PrepareGrid routes to ConsultaFrmLoad, which builds the columns, and
                // PrepareGridFilters routes to consulta_PrepareGridFilters.
                this.consulta.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(this.ConsultaFrmLoad);
                this.consulta.PrepareGridFilters += new global::System.Action(this.consulta_PrepareGridFilters);
                // Hands the page's hidden field to the grid panel as the holder for its
                // pre-filters.
                this.consulta.GridPanel.HiddenPreFilters = this.hiddenPreFilters;
                this.btnConfirmarInventario.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.btnConfirmarInventario_Click);
                // Cancel only hides the window on the client, so it makes no server call and saves
                // nothing.
                this.btnCancelarInventario.Listeners.Click.Handler += ExtHelper.Hide(this.windowInventario);
                // Sets the confirm button as the component that follows the date box, so keyboard
                // entry moves from the date straight to confirming.
                this.txtDataPrevisao.SetNextFocusComponent(this.btnConfirmarInventario);
            }
            catch (global::System.Exception err)
            {
                // Setup failures are shown as an application message instead of escaping the page.
                ControlUtils.ShowApplicationError(err.Message);
            }
        }

        private void menuCancelarInventario_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // Any answer other than the exact string "true", such as a declined prompt,
                // returns without changing anything.
                var confirmacao = e.ExtraParams["Confirmacao"];
                if (confirmacao != "true")
                    return;

                EstoqueInventarioVO estoqueInventario = new EstoqueInventarioVO();
                // Loads only the Id of the grid's selected row, looked up by its key; the fresh
                // instance serves as the template for the expression list and criteria.
                estoqueInventario = EntityUtils.GetEntityByCriteria<EstoqueInventarioVO>(estoqueInventario, ExpressionList.New(() => estoqueInventario.Id), DetachedCriteria.NewFromKeys<EstoqueInventarioVO>(estoqueInventario, this.consulta.GetSelectedId));

                UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);
                // The cancelled state, the current time and the logged user are stamped together,
                // so the grid shows who cancelled the count and when.
                estoqueInventario.Estado = EstoqueInventarioEstadoEnum.Cancelado;
                estoqueInventario.DataHora = DateTime.Now;
                estoqueInventario.Usuario = usuarioLogado;
                // The expressions name the properties to persist: state, timestamp and user.
                EntityUtils.SaveSingleOperation(estoqueInventario, () => estoqueInventario.Estado, () => estoqueInventario.DataHora, () => estoqueInventario.Usuario);
                // Reloading makes the grid show the new state at once.
                this.consulta.ReloadGrid();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the window for a new count.
        /// </summary>
        private void menuLancarInventario_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                this.windowInventario.LimpaTodosOsCamposNoContainer();
                // Clearing the key makes btnConfirmarInventario take its create branch.
                this.hiddenInvetario.StatelessValue = null;
                this.windowInventario.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void menuEditarInventario_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // Valida o id
                if (this.consulta.GetSelectedId == null)
                    throw new Exception("É necessário selecionar um inventário.");

                // Carrega a vo
                EstoqueInventarioVO estoqueInventario = new EstoqueInventarioVO();
                // Only Data is fetched, because the date is the only editable field in the window.
                estoqueInventario = this.consulta.GetSelectedEntity<EstoqueInventarioVO>(ExpressionList.New(() => estoqueInventario.Data));

                this.windowInventario.LimpaTodosOsCamposNoContainer();
                this.txtDataPrevisao.SetTextValue(estoqueInventario.Data);
                // Storing the encrypted id makes btnConfirmarInventario take its update branch for
                // this count.
                this.hiddenInvetario.StatelessValue = this.consulta.GetSelectedId.Encrypt();
                this.windowInventario.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens item entry for the selected count in a new tab of the grid's tab panel.
        /// </summary>
        private void menuLancarItens_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                if (this.consulta.GetSelectedId == null)
                    throw new Exception("É necessário selecionar um inventário.");

                EstoqueInventarioVO estoqueInventario = new EstoqueInventarioVO();
                // Estado is loaded for the guard below, and Data is loaded for the tab title.
                estoqueInventario = EntityUtils.GetEntityByCriteria<EstoqueInventarioVO>(estoqueInventario, ExpressionList.New(() => estoqueInventario.Estado, () => estoqueInventario.Data), DetachedCriteria.NewFromKeys<EstoqueInventarioVO>(estoqueInventario, this.consulta.GetSelectedId));

                // Any state other than Valido is rejected, so cancelled counts cannot receive
                // items.
                if (estoqueInventario.Estado != EstoqueInventarioEstadoEnum.Valido)
                    throw new Exception("Apenas inventários válidos podem conter itens.");

                // Looks up the item page by its application-relative path; its Id and Url feed the
                // query strings and the tab.
                var page = PelnoDex.Core.Repository.Paginas["~/Operacoes/Estoque/FrmEstoqueInventarioItem.aspx"];

                // The item page receives the count's encrypted primary key and the page id.
                var queryStrings = QueryStringArray.New(
                    QueryString.New("InventarioPrimaryKey", estoqueInventario.PrimaryKey.Encrypt()),
                    QueryString.New(QUERY_STRING_PAGE_ID, page.Id.FormatInteger()));

                // The tab title is "Inventário - " followed by the formatted count date.
                ControlUtils.AddTab(this.Page, this.consulta.TabPanel.ClientID, null, "Inventário - " + estoqueInventario.Data.FormatDate(), page.Url, queryStrings);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Validates the date, enforces one count per company and date, then inserts or updates
        /// inside a transaction.
        /// </summary>
        private void btnConfirmarInventario_Click(object sender, global::System.EventArgs e)
        {
            try
            {
                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);
                // This is empty when the window was opened through Lançar Inventário and holds the
                // edited count's key when it was opened through Editar Inventário.
                String keyInventario = this.hiddenInvetario.Value.FormatString().Decrypt();

                // The date is checked before any database access, and focus is returned to the
                // date box so the user can correct it.
                if (this.txtDataPrevisao.GetDateTime() == null)
                {
                    this.txtDataPrevisao.Focus();
                    throw new Exception("Insira a data do inventário.");
                }

                // The null case was already rejected above, so the conversion always has a value.
                DateTime data = ((DateTime?)this.txtDataPrevisao.GetDateTime()).ToDateTime();
                EstoqueInventarioVO estoqueInventario = new EstoqueInventarioVO();
                // Fetches the Ids of every count of the logged company on the chosen date,
                // whatever its state, so even a cancelled count blocks that date.
                var listInventario = EntityUtils.GetAll<EstoqueInventarioVO>(estoqueInventario, ExpressionList.New(() => estoqueInventario.Id), DetachedCriteria.New(() => estoqueInventario.Empresa.Id == empresa.Id, () => estoqueInventario.Data == data));
                // The one-count-per-date rule is checked when creating and when redating. The
                // count being edited does not conflict with itself.
                bool existeOutroInventario = false;
                // For example, when count K is edited but keeps its date, the list holds only K
                // and the flag stays false. When the new date is already used by count J, J
                // differs from K and the save is refused. When creating, any row at all sets the
                // flag.
                foreach (var item in listInventario)
                    if (keyInventario.IsEmpty() || item.PrimaryKey != keyInventario)
                        existeOutroInventario = true;
                if (existeOutroInventario)
                {
                    this.txtDataPrevisao.Focus();
                    throw new Exception("Já existe um inventário com essa data.");
                }

                // The entity manager is disposed by the using block whether the save succeeds or
                // fails.
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        // The operation and the count are written in one transaction, so a failure
                        // leaves neither saved.
                        em.BeginTransaction();

                        // Salva os dados na tabela de Inventario
                        if (keyInventario.IsEmpty())
                        {
                            // Gerar Operação
                            OperacaoVO operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                            operacao.Descricao = string.Format("Inventário de Estoque");
                            // The operation is saved first so the new count can reference it.
                            em.Save(operacao);

                            estoqueInventario = new EstoqueInventarioVO();
                            estoqueInventario.Empresa = empresa;
                            estoqueInventario.Operacao = operacao;
                            estoqueInventario.Usuario = usuario;
                            estoqueInventario.Data = data;
                            estoqueInventario.DataHora = DateTime.Now;
                            // New counts start as Valido, which menuLancarItens_Click requires
                            // before items can be entered.
                            estoqueInventario.Estado = EstoqueInventarioEstadoEnum.Valido;
                            em.Save(estoqueInventario);
                        }
                        else
                        {
                            estoqueInventario = new EstoqueInventarioVO();
                            // The count is re-read through the same entity manager, so the read
                            // takes part in the open transaction.
                            estoqueInventario = EntityUtils.GetEntityByCriteria<EstoqueInventarioVO>(em, estoqueInventario, ExpressionList.New(() => estoqueInventario.Id), DetachedCriteria.NewFromKeys<EstoqueInventarioVO>(estoqueInventario, keyInventario));

                            estoqueInventario.Usuario = usuario;
                            estoqueInventario.Data = data;
                            estoqueInventario.DataHora = DateTime.Now;
                            // Saving an edit sets the state back to Valido, so redating a
                            // cancelled count makes it valid again.
                            estoqueInventario.Estado = EstoqueInventarioEstadoEnum.Valido;
                            // Only the four listed properties are written, so Empresa and Operacao
                            // keep their stored values.
                            em.Save(estoqueInventario, () => estoqueInventario.Usuario, () => estoqueInventario.Data, () => estoqueInventario.DataHora, () => estoqueInventario.Estado);
                        }

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        // The exception is rethrown after the rollback, so the outer catch shows
                        // the message and the window stays open.
                        throw;
                    }
                }

                // The window is hidden and the grid reloaded only after a successful commit.
                this.windowInventario.Hide();
                this.consulta.ReloadGrid();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void consulta_PrepareGridFilters()
        {
            EstoqueInventarioVO entityInstance = new EstoqueInventarioVO();

            // Resets the grid's filters to those of the inventory entity before the specific
            // filters below are added.
            this.consulta.GridPanel.InitFilters(entityInstance, false, false, false);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Id, "Pedido", true);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Estado, "Estado");
            // The date filter uses equality, so it matches only counts on exactly that date.
            this.consulta.GridPanel.AddFilter(() => entityInstance.Data, OperatorEnum.Equal, "Data");
            // Applies the company control for the logged user to the grid.
            EmpresaUtils.ControleGridUsuarioPorEmpresa(this.consulta.GridPanel);
        }

        private void ConsultaFrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            // Entidades
            EstoqueInventarioVO entityInstance = new EstoqueInventarioVO();

            // Configura o serachConfig
            args.GridPanel.SearchConfig.Title = "Inventário de Estoque";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.StorePrimary.AutoLoad = true;
            // Rows are sorted by count date.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Data);

            // Colunas
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Empresa.Id, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Header = "Empresa", Width = 15, Renderer = new PelnoDex.Web.UI.Rendering.IntegerRenderer() });
            // Data is rendered with DateRenderer, and Empresa.Id and Estado use the integer and
            // enum renderers in their own columns.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Data, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Width = 20, Header = "Data", Renderer = new PelnoDex.Web.UI.Rendering.DateRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Usuario.Nome, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Header = "Usuário", Width = 30 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Header = "Estado", Width = 30, Renderer = new PelnoDex.Web.UI.Rendering.EnumRenderer() });

            // The master page title mirrors the grid title.
            this.Master.Title = args.GridPanel.SearchConfig.Title;
        }

        /// <summary>
        /// Shadows the base Master with a typed cast, which throws InvalidCastException if the page
        /// runs under any other master type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)base.Master; }
        }

        protected global::Ext.Net.BorderLayout layoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowInventario;

        protected global::Ext.Net.Toolbar WindowToolbar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarInventario;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarInventario;

        /// <summary>
        /// Holds the encrypted key of the count being edited, or nothing when a new count is being
        /// created.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenInvetario;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataPrevisao;

        /// <summary>
        /// Given to the grid panel in Page_Load as its pre-filter holder.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;

    }
}
