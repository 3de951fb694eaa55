/*
 * Drives the stock count ("balanço") screen for the logged-in company: a grid lists counts, and
 * action menus open them, edit them, move them through their states or print a divergence report.
 * OnInit builds the menu items and the release control, and Page_Load then wires their handlers
 * and the grid's setup callbacks, so that order must hold. The create/edit window shares state
 * with its menu handlers through hiddenBalanco. That field is empty for a new count and holds the
 * encrypted key of the count being edited, which btnConfirmarBalanco_Click reads to choose between
 * insert and update inside one transaction. Reverting is split in two: menuReverterBalanco_Click
 * validates and asks for supervisor release, and the release control's LiberacaoAceita event later
 * runs ReverterBalanco.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Usuario;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Models.Report;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.ViewModels.Generic;
using System;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Operacoes.Estoque
{
	/// <summary>
	/// Every handler reports failures by catching the exception and showing its message in the UI,
	/// so validation is done by throwing exceptions with user-facing text.
	/// </summary>
	public class FrmEstoqueBalanco : WPGenerica
	{
		#region Controls

        protected Ext.Net.BorderLayout layoutPrincipal1;
		protected PWindow windowBalanco;
        protected Ext.Net.Toolbar WindowToolbar;
        protected PButton btnConfirmarBalanco;
        protected PButton btnCancelarBalanco;
        /// <summary>
        /// Holds the encrypted primary key of the count open in windowBalanco. Null or empty means
        /// the window is creating a new count.
        /// </summary>
        protected PHidden hiddenBalanco;
        /// <summary>
        /// Handed to OperacaoLiberacaoControl in Page_Load as its key holder.
        /// </summary>
        protected PHidden hiddenLiberacaoKeys;
        /// <summary>
        /// Given to the release control's grid as its pre-filter holder in Page_Load.
        /// </summary>
        protected PHidden hiddenLiberacaoPreFilters;

        protected PDateBox txtDataPrevisao;
        protected PTextArea txtObservacao;
        /// <summary>
        /// Pre-filter holder for the main grid, attached in Page_Load.
        /// </summary>
        protected PHidden hiddenPreFilters;

        protected PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;

        #endregion
        #region Properties

        /// <summary>
        /// Created in OnInit, not declared in markup, so it exists before Page_Load subscribes to
        /// its LiberacaoAceita event and assigns its hidden fields.
        /// </summary>
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }
        #endregion
        #region Methods

        protected override void OnPreInit(EventArgs e)
		{
			base.OnPreInit(e);
			// Runs before OnInit, so the grid setting is in place before the controls and menus
			// are built.
			UcGridPanel.SetLockingGridView(Context);
		}
		
		/// <summary>
		/// Menu items are built on every request, so their direct-event handlers can be resolved on
		/// postbacks too. The last three items exist only for balance supervisors.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
            PMenuItem menuAdicionar = new PMenuItem()
            {
                ID = "menuIncluirBalanco",
                Text = "Lançar Balanço",
                IconCls = "css-class-btnIncluir",
            };
            // A direct event posts back to the server at once, with no confirmation, unlike the
            // supervisor items below.
            menuAdicionar.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(menuLancarBalanco_Click);
            consulta.AddMenuItemAcoes(menuAdicionar);

            PMenuItem menuEditarBalanco = new PMenuItem()
            {
                ID = "menuEditarBalanco",
                Text = "Editar Balanço",
                IconCls = "css-class-btnEditar",
            };
            menuEditarBalanco.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(menuEditarBalanco_Click);
            consulta.AddMenuItemAcoes(menuEditarBalanco);

            PMenuItem menuLancarItens = new PMenuItem()
            {
                ID = "menuLancarItens",
                Text = "Lançar Itens",
                IconCls = "css-class-Adicionais",
            };
            menuLancarItens.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(menuLancarItens_Click);
            consulta.AddMenuItemAcoes(menuLancarItens);

            PMenuItem menuDetalharItens = new PMenuItem()
            {
                ID = "menuDetalharItens",
                Text = "Detalhar Itens",
                IconCls = "css-class-btnDetalhar",
            };
            menuDetalharItens.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(menuDetalharItens_Click);
            consulta.AddMenuItemAcoes(menuDetalharItens);

            // Hiding these items is only a UI gate. menuCancelarBalanco_Click repeats the
            // supervisor check on the server.
            if (PreferenciaUsuarioEstoqueBusiness.IsSupervisorBalanco(PageUtils.GetEmpresaLogada(Page), Page.GetUsuarioLogado()))
            {
                PMenuItem menuReverterBalanco = new PMenuItem()
                {
                    ID = "menuReverterBalanco",
                    Text = "Reverter Balanço",
                    IconCls = "css-class-menu-Return",
                };
                // The Yes/No dialog runs on the client, and the chosen answer reaches the
                // DirectMethod as its bool result. A "No" arrives as false and the handler returns
                // without doing anything.
                menuReverterBalanco.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente reverter esse balanço?", menuReverterBalanco_Click);
                consulta.AddMenuItemAcoes(menuReverterBalanco);

                PMenuItem menuCancelarBalanco = new PMenuItem()
                {
                    ID = "menuCancelarBalanco",
                    Text = "Cancelar Balanço",
                    IconCls = "css-class-btnCancelar",
                };
                menuCancelarBalanco.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente cancelar esse balanço?", menuCancelarBalanco_Click);
                consulta.AddMenuItemAcoes(menuCancelarBalanco);

                PMenuItem menuImprimirBalanco = new PMenuItem()
                {
                    ID = "menuImprimirBalanco",
                    Text = "Imprimir Divergências",
                    IconCls = "css-class-icon-print",
                };
                menuImprimirBalanco.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja gerar relatório de Divergências do Balanço?", menuImprimirBalanco_Click);
                consulta.AddMenuItemAcoes(menuImprimirBalanco);
            }

            OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            // Added to layoutPrincipal1 at runtime so it takes part in the page's control tree and
            // events.
            layoutPrincipal1.Controls.Add(OperacaoLiberacaoControl);

            // Moves keyboard focus from the note field to the confirm button, so the form can be
            // finished from the keyboard.
            txtObservacao.SetNextFocusComponent(btnConfirmarBalanco);
        }
        
        /// <summary>
        /// Opens the window in insert mode. Clearing hiddenBalanco is what makes
        /// btnConfirmarBalanco_Click create a new row rather than update the last edited one.
        /// </summary>
        private void menuLancarBalanco_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                ControlUtils.LimpaTodosOsCamposNoContainer(windowBalanco);

                hiddenBalanco.StatelessValue = null;
                windowBalanco.Show();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Fills the window from the selected row and switches it to edit mode by storing the row's
        /// encrypted key in hiddenBalanco.
        /// </summary>
        private void menuEditarBalanco_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                if (consulta.GetSelectedId == null)
                    throw new Exception("É necessário selecionar um Balanço.");

                EstoqueBalancoVO estoqueBalancoVO = new EstoqueBalancoVO();
                // Reads only Data, Estado and Observacao from the grid's selected entity. Other
                // properties of the result are not filled in.
                estoqueBalancoVO = consulta.GetSelectedEntity<EstoqueBalancoVO>(ExpressionList.New(() => estoqueBalancoVO.Data, () => estoqueBalancoVO.Estado, () => estoqueBalancoVO.Observacao));

                // Only open (Aberto) counts can be edited. Concluded, cancelled or reverted ones
                // are rejected here.
                if (estoqueBalancoVO.Estado != EstoqueBalancoEstadoEnum.Aberto)
                    throw new Exception("Apenas Balanços abertos podem ser Editados.");

                ControlUtils.LimpaTodosOsCamposNoContainer(windowBalanco);

                txtDataPrevisao.SetTextValue(estoqueBalancoVO.Data);
                txtObservacao.SetTextValue(estoqueBalancoVO.Observacao);

                hiddenBalanco.StatelessValue = EncryptUtils.Encrypt(consulta.GetSelectedId);
                windowBalanco.Show();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Opens the item-entry page for the selected count in a new tab, after reloading Estado
        /// and Data from the database by the selected key.
        /// </summary>
        private void menuLancarItens_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                if (consulta.GetSelectedId == null)
                    throw new Exception("É necessário selecionar um balanço.");

                EstoqueBalancoVO estoqueBalanco = new EstoqueBalancoVO();
                estoqueBalanco = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(estoqueBalanco, ExpressionList.New(() => estoqueBalanco.Estado,() => estoqueBalanco.Data), DetachedCriteria.NewFromKeys(estoqueBalanco, consulta.GetSelectedId));

                // Items can only be entered while the count is open. menuDetalharItens_Click has
                // no such check.
                if (estoqueBalanco.Estado != EstoqueBalancoEstadoEnum.Aberto)
                    throw new Exception("Apenas Balanços abertos podem lançar itens.");

                // Looks up the item page's registration so its Id can be passed as the page-id
                // query value.
                PageVO page = Repository.Paginas["~/Operacoes/Estoque/FrmEstoqueBalancoItem.aspx"];

                // The count's key is passed encrypted. The item page receives no TipoOperacao
                // value here, while the detail view sends "Detalhar".
                QueryStringArray querys = QueryStringArray.New
                (
                    QueryString.New("BalancoPrimaryKey", EncryptUtils.Encrypt(estoqueBalanco.PrimaryKey)),
                    QueryString.New(QUERY_STRING_PAGE_ID, page.Id.FormatInteger())
                );

                // Tab title is "Balanço - " followed by the formatted count date. The tab is added
                // inside the grid's own TabPanel.
                ControlUtils.AddTab(Page, consulta.TabPanel.ClientID, null, "Balanço - " + estoqueBalanco.Data.FormatDate(), page.Url, querys);
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Opens the same item page as menuLancarItens_Click for a count in any state, adding
        /// TipoOperacao=Detalhar to the query string.
        /// </summary>
        private void menuDetalharItens_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                if (consulta.GetSelectedId == null)
                    throw new Exception("É necessário selecionar um balanço.");

                EstoqueBalancoVO estoqueBalanco = new EstoqueBalancoVO();
                estoqueBalanco = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(estoqueBalanco, ExpressionList.New(() => estoqueBalanco.Estado, () => estoqueBalanco.Data), DetachedCriteria.NewFromKeys(estoqueBalanco, consulta.GetSelectedId));

                PageVO page = Repository.Paginas["~/Operacoes/Estoque/FrmEstoqueBalancoItem.aspx"];

                QueryStringArray querys = QueryStringArray.New
                (
                    QueryString.New("BalancoPrimaryKey", EncryptUtils.Encrypt(estoqueBalanco.PrimaryKey)),
                    QueryString.New(QUERY_STRING_PAGE_ID, page.Id.FormatInteger()),
                    QueryString.New("TipoOperacao", "Detalhar")
                );

                ControlUtils.AddTab(Page, consulta.TabPanel.ClientID, null, "Balanço - " + estoqueBalanco.Data.FormatDate(), page.Url, querys);
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Validates a revert request and then hands it to the supervisor release control. Nothing
        /// is reverted here. ReverterBalanco runs only when the release control raises
        /// LiberacaoAceita.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Estoque", ShowMask = true)]
        public void menuReverterBalanco_Click(bool result)
        {
            try
            {
                if (!result)
                    return;

                if (consulta.GetSelectedId == null)
                    throw new Exception("É necessário selecionar um balanço.");

                EstoqueBalancoVO estoqueBalancoModel = new EstoqueBalancoVO();
                EstoqueBalancoVO estoqueBalancoVO = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(estoqueBalancoModel, ExpressionList.New(() => estoqueBalancoModel.Id, () => estoqueBalancoModel.Empresa.Id, () => estoqueBalancoModel.DataHora, () => estoqueBalancoModel.Estado), DetachedCriteria.NewFromKeys(estoqueBalancoModel, consulta.GetSelectedId));

                // The Revertido test comes first so an already reverted count gets its own message
                // instead of the generic "must be concluded" one.
                if (estoqueBalancoVO.Estado == EstoqueBalancoEstadoEnum.Revertido)
                    throw new Exception("O balanço já foi Revertido.");
                else if (estoqueBalancoVO.Estado != EstoqueBalancoEstadoEnum.Concluido)
                    throw new Exception("Só é possivel Reverter um balanço concluido.");

                EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(this.Page);

                // Finds the company's most recent count that is not cancelled, ordered by DataHora
                // descending with a limit of one. For example, with a concluded count at 10:00 and
                // an open one at 11:00, the 11:00 count is the latest, so reverting the 10:00
                // count is refused.
                EstoqueBalancoVO ultimoEstoqueBalancoVO = Veltatec.Data.Utils.EntityUtils.GetAll(estoqueBalancoModel, ExpressionList.New(() => estoqueBalancoModel.Id, () => estoqueBalancoModel.Empresa.Id, () => estoqueBalancoModel.DataHora), DetachedCriteria.New(() => estoqueBalancoModel.Estado != EstoqueBalancoEstadoEnum.Cancelado, () => estoqueBalancoModel.Empresa.Id == empresaLogada.Id), Veltatec.Data.Framework.SqlCommand.OrderByDesc.New(() => estoqueBalancoModel.DataHora), 1).FirstOrDefault();
                // A null result lets the request go on. Otherwise only the latest non-cancelled
                // count may be reverted.
                if (ultimoEstoqueBalancoVO != null && ultimoEstoqueBalancoVO.Id != estoqueBalancoVO.Id)
                    throw new Exception("Só é possivel Reverter a última operação de balanço.");

                // Clears earlier release requests so that only the revert request just built is
                // checked.
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.AddLiberacao(PelnoDex.Business.Operacoes.Supervisao.SupervisorOperacaoLiberacaoBusiness.ReverterBalancoEstoque(estoqueBalancoVO));
                // Starts the release check. On acceptance the control raises LiberacaoAceita,
                // which Page_Load bound to ReverterBalanco.
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }
                
        /// <summary>
        /// Handler for the release control's LiberacaoAceita event. It does not use the grid
        /// selection. It reloads the company's most recent concluded count by DataHora and reverts
        /// that one.
        /// </summary>
        public void ReverterBalanco()
        {
            try
            {
                EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(this.Page);

                EstoqueBalancoVO estoqueBalancoModel = new EstoqueBalancoVO();
                // Filters on Estado == Concluido and the logged-in company, newest DataHora first,
                // one row. Only Id and Empresa.Id are loaded.
                EstoqueBalancoVO estoqueBalanco = Veltatec.Data.Utils.EntityUtils.GetAll(estoqueBalancoModel, ExpressionList.New(() => estoqueBalancoModel.Id, () => estoqueBalancoModel.Empresa.Id), DetachedCriteria.New(() => (int)estoqueBalancoModel.Estado == (int)EstoqueBalancoEstadoEnum.Concluido, () => estoqueBalancoModel.Empresa.Id == empresaLogada.Id), Veltatec.Data.Framework.SqlCommand.OrderByDesc.New(() => estoqueBalancoModel.DataHora), 1).FirstOrDefault();

                if (estoqueBalanco == null)
                    throw new Exception("Nenhum balanço foi finalizado ainda.");

                // Stock reversal is delegated to EstoqueBusiness.BalancoReverter. Only after it
                // returns without throwing is the state changed below.
                EstoqueBusiness.BalancoReverter(estoqueBalanco, PageUtils.GetEmpresaLogada(this.Page), Page.GetUsuarioLogado());

                estoqueBalanco.Estado = EstoqueBalancoEstadoEnum.Revertido;
                // Saves only the Estado column, so the other properties, which were never loaded,
                // are not written back.
                Veltatec.Data.Utils.EntityUtils.SaveSingleOperation(estoqueBalanco, () => estoqueBalanco.Estado);
                 
                ControlUtils.ShowMessageBox("O Estoque foi revertido com sucesso.", null);

                // Reloads the grid so the count shows its new Revertido state.
                consulta.ReloadGrid();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }
        
        /// <summary>
        /// Cancels the selected count after a confirmed Yes. Only open counts qualify, and the user
        /// must be a balance supervisor.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Estoque", ShowMask = true)]
        public void menuCancelarBalanco_Click(bool result)
        {
            try
            {
                if (!result)
                    return;

                if (consulta.GetSelectedId == null)
                    throw new Exception("É necessário selecionar um balanço.");

                EstoqueBalancoVO estoqueBalancoModel = new EstoqueBalancoVO();
                EstoqueBalancoVO estoqueBalanco = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(estoqueBalancoModel, ExpressionList.New(() => estoqueBalancoModel.Id,() => estoqueBalancoModel.Estado), DetachedCriteria.NewFromKeys(estoqueBalancoModel, consulta.GetSelectedId));

                // Concluded or reverted counts cannot be cancelled. Cancelled counts are also
                // skipped by the "latest count" query in menuReverterBalanco_Click.
                if (estoqueBalanco.Estado != EstoqueBalancoEstadoEnum.Aberto)
                    throw new Exception("Apenas Balanços Abertos Podem Ser Cancelados.");

                // Checked on the server again because a DirectMethod can be called from the client
                // even when the menu item was not rendered.
                if (!PreferenciaUsuarioEstoqueBusiness.IsSupervisorBalanco(PageUtils.GetEmpresaLogada(Page), Page.GetUsuarioLogado()))
                    throw new Exception("Usuário sem permissão para cancelar balanço.");

                UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);

                // Cancellation records who cancelled and when by overwriting DataHora and Usuario.
                // This also changes the count's place in DataHora-ordered queries.
                estoqueBalanco.Estado = EstoqueBalancoEstadoEnum.Cancelado;
                estoqueBalanco.DataHora = DateTime.Now;
                estoqueBalanco.Usuario = usuarioLogado;
                // Writes only Estado, DataHora and Usuario. The log entry is written after that
                // save, through a separate call.
                Veltatec.Data.Utils.EntityUtils.SaveSingleOperation(estoqueBalanco, () => estoqueBalanco.Estado, () => estoqueBalanco.DataHora, () => estoqueBalanco.Usuario);
                EstoqueBusiness.BalancoCanceladoLog(estoqueBalanco, estoqueBalanco.Empresa, usuarioLogado);

                consulta.ReloadGrid();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Opens the divergence report for the selected count in the main tab panel. The report is
        /// chosen by EstoqueBusiness.GetBalancoDivergenciaReport, and this page supplies only its
        /// parameters.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Estoque", ShowMask = true)]
        public void menuImprimirBalanco_Click(bool result)
        {
            try
            {
                if (!result)
                    return;

                if (consulta.GetSelectedId == null)
                    throw new Exception("É necessário selecionar um balanço.");

                EstoqueBalancoVO estoqueBalancoModel = new EstoqueBalancoVO();
                EstoqueBalancoVO estoqueBalanco = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(estoqueBalancoModel, ExpressionList.New(() => estoqueBalancoModel.Id, () => estoqueBalancoModel.Empresa.Id), DetachedCriteria.NewFromKeys(estoqueBalancoModel, consulta.GetSelectedId));

                RelatorioVO relatorioModel = EstoqueBusiness.GetBalancoDivergenciaReport();

                AddTabParamentersViewModel addTabParameters = new AddTabParamentersViewModel();

                // WebReport
                var reportParameters = new ReportPreFiltersModelView();
                // The report receives the company id as cEmpresa and the count id as
                // cEstoqueBalanco.
                reportParameters.Add("cEmpresa", estoqueBalanco.Empresa.Id);
                reportParameters.Add("cEstoqueBalanco", estoqueBalanco.Id);
                addTabParameters.Add("reportParameters", reportParameters);

                // The parameters are serialized to JSON and posted with the new report tab, not
                // placed in the URL.
                string jsonAddTabParameters = PelnoDex.Web.UI.Entity.Converters.VeltatecJsonMediaTypeFormatter.Serialize(addTabParameters);

                // Builds a client script that adds a tab with id "R" plus the report id to
                // tabPanelPrincipal and loads Relatorios/FrmLoadReport.aspx with that ReportId.
                // The tab id comes from the report, so printing the same report again uses the
                // same tab id.
                string addTabRelatorio = ControlUtils.ConfigureScriptAddTabRelatorioPrincipalPost(Page.Request, "R" + relatorioModel.Id, relatorioModel.Titulo, string.Format("~/{0}/FrmLoadReport.aspx?ReportId={1}", "Relatorios", relatorioModel.Id), "tabPanelPrincipal", jsonAddTabParameters);
                ControlUtils.Call(addTabRelatorio);
            }
            catch (Exception exception)
            {
                // Errors from this handler appear as a notification, not as the application-error
                // dialog used by the other handlers.
                ControlUtils.ShowNotificationError(exception, null);
            }
        }

        #endregion
        #region Eventos

        /// <summary>
        /// Event wiring is repeated on every request, including direct-event postbacks, because
        /// handlers are not kept between requests. Without it the release acceptance, grid setup
        /// and confirm button would not fire.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
		{
			try
			{
				base.Page_Load(sender, e);
                OperacaoLiberacaoControl.LiberacaoAceita += ReverterBalanco;
                OperacaoLiberacaoControl.HiddenLiberacaoKey = hiddenLiberacaoKeys;
                OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = hiddenLiberacaoPreFilters;

                // Gives the grid control the outer master page, two levels up.
                consulta.Master = Master.Master;
                consulta.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(ConsultaFrmLoad);
                consulta.PrepareGridFilters += consulta_PrepareGridFilters;
                consulta.GridPanel.HiddenPreFilters = hiddenPreFilters;

                btnConfirmarBalanco.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnConfirmarBalanco_Click);
                // Cancel only hides the window on the client and makes no server call. Values
                // typed in the window stay until the next Lançar or Editar clears them.
                btnCancelarBalanco.Listeners.Click.Handler += ExtHelper.Hide(windowBalanco);
            }
			catch (Exception exception)
			{
				ControlUtils.ShowNotificationError(exception, null);
			}
		}

        /// <summary>
        /// Saves the window as a new count or as an edit of an existing one. When hiddenBalanco
        /// decrypts to an empty string, a new count and a new operation are inserted.
        /// </summary>
        private void btnConfirmarBalanco_Click(object sender, EventArgs e)
        {
            try
            {
                EmpresaVO empresa = this.Page.GetEmpresaLogada();
                UsuarioVO usuario = this.Page.GetUsuarioLogado();

                // FormatString turns a missing value into a string before decryption, so the
                // insert branch below is chosen with StringUtils.IsEmpty.
                String id = EncryptUtils.Decrypt(hiddenBalanco.Value.FormatString());

                // The date is required. Focus is moved to it before throwing, so the user lands on
                // the missing field.
                if (txtDataPrevisao.GetDateTime() == null)
                {
                    txtDataPrevisao.Focus();
                    throw new Exception("Insira a data do balanço.");
                }
                // Safe to convert because the null case was rejected just above.
                DateTime dia = txtDataPrevisao.GetDateTime().ToDateTime();

                EstoqueBalancoVO estoqueBalanco = new EstoqueBalancoVO();
                // Loads the ids of every open count of the logged-in company, with no limit on
                // rows.
                System.Collections.Generic.IList<EstoqueBalancoVO> buscaBalancoAberto = Veltatec.Data.Utils.EntityUtils.GetAll(estoqueBalanco, ExpressionList.New(() => estoqueBalanco.Id), DetachedCriteria.New(() => (int)estoqueBalanco.Estado == (int)EstoqueBalancoEstadoEnum.Aberto, () => estoqueBalanco.Empresa.Id == empresa.Id));
                // Enforces at most one open count per company, and only on insert. Editing an
                // already open count passes, since that count is itself the open one.
                if ((buscaBalancoAberto.Count > 0) && (StringUtils.IsEmpty(id)))
                {
                    this.txtDataPrevisao.Focus();
                    throw new Exception("Já existe um Balanço aberto.");
                }


                // All writes below share one entity manager and transaction, so the operation, the
                // count and the log entry are committed or rolled back together.
                using (IEntityManager manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
                {
                    try
                    {
                        manager.BeginTransaction();

                        if (StringUtils.IsEmpty(id))
                        {
                            // A new operation is generated and saved first so that the new count
                            // can reference it through Operacao.
                            OperacaoVO operacaoModel = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                            operacaoModel.Descricao = "Balanço de Estoque";
                            manager.Save(operacaoModel);

                            estoqueBalanco = new EstoqueBalancoVO();
                            estoqueBalanco.Empresa = empresa;
                            estoqueBalanco.Operacao = operacaoModel;
                            estoqueBalanco.Usuario = usuario;
                            estoqueBalanco.Data = dia;
                            estoqueBalanco.DataHora = DateTime.Now;
                            // New counts always start in the Aberto state.
                            estoqueBalanco.Estado = EstoqueBalancoEstadoEnum.Aberto;
                            estoqueBalanco.Observacao = txtObservacao.Text;
                            manager.Save(estoqueBalanco);
                        }
                        else
                        {                           
                            estoqueBalanco = new EstoqueBalancoVO();
                            // Reloads the count through the same manager, inside the transaction,
                            // loading only its Id before the fields are overwritten.
                            estoqueBalanco = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(manager, estoqueBalanco, ExpressionList.New(() => estoqueBalanco.Id), DetachedCriteria.NewFromKeys(estoqueBalanco, id));
                            estoqueBalanco.Usuario = usuario;
                            estoqueBalanco.Data = dia;
                            estoqueBalanco.DataHora = DateTime.Now;
                            estoqueBalanco.Estado = EstoqueBalancoEstadoEnum.Aberto;
                            estoqueBalanco.Observacao = txtObservacao.Text;
                            // Only these five columns are updated. Empresa and Operacao keep their
                            // stored values.
                            manager.Save(estoqueBalanco, () => estoqueBalanco.Usuario, () => estoqueBalanco.Data, () => estoqueBalanco.DataHora, () => estoqueBalanco.Observacao, () => estoqueBalanco.Estado);
                        }

                        // The open-count log is written inside the same transaction, so a failed
                        // log write also undoes the save.
                        EstoqueBusiness.BalancoAbertoLog(manager, estoqueBalanco, empresa, usuario);

                        manager.CommitTransaction();
                    }
                    catch
                    {
                        manager.RollbackTransaction();
                        // The rollback is followed by a rethrow so the outer catch shows the
                        // message. The window stays open because Hide is skipped.
                        throw;
                    }
                }

                // Reached only after a successful commit.
                windowBalanco.Hide();
                consulta.ReloadGrid();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Defines the grid's search filters for counts.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            EstoqueBalancoVO entityInstance = new EstoqueBalancoVO();

            this.consulta.GridPanel.InitFilters(entityInstance, false, false, false);
            // The company filter uses a longer overload than the other filters. Its extra
            // arguments are passed as they stand.
            this.consulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            // The count's Id is offered as a filter labelled "Pedido".
            this.consulta.GridPanel.AddFilter(() => entityInstance.Id, "Pedido", true);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Estado, "Estado", false);
            // The Between operator makes the date filter a from-to range.
            this.consulta.GridPanel.AddFilter(() => entityInstance.Data, OperatorEnum.Between, "Data", false);

            PelnoDex.Web.Util.EmpresaUtils.ControleGridUsuarioPorEmpresa(consulta.GridPanel);
        }

		/// <summary>
		/// PrepareGrid callback that sets the grid title, the entity, auto-loading, the default
		/// order and the columns.
		/// </summary>
		private void ConsultaFrmLoad(ConsultaEventArgs args)
		{
			EstoqueBalancoVO entityInstance = new EstoqueBalancoVO();

            args.GridPanel.SearchConfig.Title = "Balanço de Estoque";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.StorePrimary.AutoLoad = true;

            // Default order is Data ascending, with Id breaking ties between counts on the same
            // date.
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.Data, () => entityInstance.Id);
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData { Sortable = true, Header = "Código", Width = 80, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Empresa.Id, new ColumnMetaData { Sortable = true, Header = "Empresa", Width = 80, Renderer = new IntegerRenderer() });
			// The Data and Observacao columns are the only ones without Sortable set.
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Data, new ColumnMetaData { Header = "Data", Width = 100, Renderer = new DateRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Usuario.Nome, new ColumnMetaData { Sortable = true, Header = "Usuário", Width = 300, Renderer = new TextRenderer() });
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Observacao, new ColumnMetaData { Header = "Observação", Width = 400, Renderer = new TextRenderer() });
            // EnumRenderer shows the Estado value of each row.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new ColumnMetaData { Sortable = true, Header = "Estado", Width = 100, Renderer = new EnumRenderer() });

            // Reuses the grid title as the page title, so changing one changes both.
            Master.Title = args.GridPanel.SearchConfig.Title;
		}
		#endregion
		#region Propriedades

		/// <summary>
		/// Hides the base Master property with a typed cast to WMGenericDefault. If the page is
		/// given a different master, the cast throws when Page_Load or ConsultaFrmLoad reads it.
		/// </summary>
		public new WMGenericDefault Master
		{
			get { return (WMGenericDefault)base.Master; }
		}
		#endregion
    }
}
