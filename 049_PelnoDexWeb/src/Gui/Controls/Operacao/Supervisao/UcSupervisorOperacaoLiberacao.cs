/*
 * Shows a modal window in which a supervisor types a password to approve or reject one pending
 * liberation request, with a grid listing that request's items. OnInit builds every control in
 * code and adds the window, and OnLoad stops the grid from loading by itself and registers its
 * column setup. The host must assign HiddenLiberacaoKey and the grid's HiddenPreFilters before
 * calling VerificarLiberacoes, which stores the request key in the hidden field, filters and fills
 * the grid, and opens the window. A later button click reloads the request from that key, answers
 * and saves it, closes the window and invokes OperacaoFinalizada.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using PelnoDex.Domain.Entities.Cadastro.Supervisao;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Web.Gui.Controls.Generic;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Utils;

namespace PelnoDex.Web.Gui.Controls.Operacao.Supervisao
{
    [ToolboxData("<{0}:UcSupervisorOperacaoLiberacao runat=\"server\" />")]
    public class UcSupervisorOperacaoLiberacao : CustomUserControl
    {
        /// <summary>
        /// Cache behind OperacaoLiberacao. It stays null until the setter runs or the getter loads
        /// it from the hidden key during the current request.
        /// </summary>
        protected SupervisorOperacaoLiberacaoVO operacaoLiberacao;

        public List<SupervisorOperacaoLiberacaoItemVO> usuarioOperacaoLiberacaoItems { get; set; }

        /// <summary>
        /// Must be assigned before VerificarLiberacoes, which throws when it is null. Its value
        /// carries the encrypted request key between requests.
        /// </summary>
        public PHidden HiddenLiberacaoKey { get; set; }

        public PWindow Window { get; set; }

        public UcGridPanel GridPanel { get; set; }

        public PTextBox txtSenhaSupervisor { get; set; }

        public PButton btnLiberar { get; set; }

        public PButton btnRejeitar { get; set; }

        /// <summary>
        /// Invoked after an accept or a reject is committed and the window is closed; if it is left
        /// null, nothing is called.
        /// </summary>
        public Action OperacaoFinalizada { get; set; }
        
        #region "Properties"

        /// <summary>
        /// Returns the cached entity when there is one. Otherwise it loads the entity through
        /// GetEntityByKeys from the decrypted hidden key, or returns null when no key is stored.
        /// </summary>
        public SupervisorOperacaoLiberacaoVO OperacaoLiberacao
        {
            get
            {
                if (operacaoLiberacao == null && LiberacaoKey != null)
                {
                    operacaoLiberacao = operacaoLiberacao.GetEntityByKeys(LiberacaoKey);
                    return operacaoLiberacao;
                }
                else if (operacaoLiberacao == null && LiberacaoKey == null) return null;
                else return operacaoLiberacao;

            }
            set
            {
                if (value == null) LiberacaoKey = null;
                else
                {
                    operacaoLiberacao = value;
                    // Writing the primary key to the hidden field is what lets a later button
                    // click, handled on a new control instance, find the same request.
                    LiberacaoKey = operacaoLiberacao.PrimaryKey;
                }
            }
        }

        protected string LiberacaoKey
        {
            get
            {
                // A null or empty hidden value means no request is stored, so OperacaoLiberacao
                // returns null instead of loading.
                if (string.IsNullOrEmpty((string)HiddenLiberacaoKey.StatelessValue)) return null;

                return ((string)HiddenLiberacaoKey.StatelessValue).Decrypt();
            }
            set
            {
                HiddenLiberacaoKey.StatelessValue = value.Encrypt();
            }
        }

        #endregion

        public UcSupervisorOperacaoLiberacao()
        {
            usuarioOperacaoLiberacaoItems = new List<SupervisorOperacaoLiberacaoItemVO>();
        }

        /// <summary>
        /// Order matters here. SetLayoutControls creates Window and the buttons, so Controls.Add
        /// and BindControl would hit null references if they ran before it.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            SetLayoutControls();
            Controls.Add(Window);

            this.btnRejeitar.BindControl(txtSenhaSupervisor);
            this.btnLiberar.BindControl(txtSenhaSupervisor);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // AutoLoad is turned off so the grid stays empty until PrepareLiberacaoItems adds the
            // request-id pre-filter and calls FillData.
            GridPanel.StorePrimary.AutoLoad = false;
            GridPanel.PrepareGrid += new ConsultaEventHandler(InitGridPanel);
            // Focus passes from the password box to Liberar, and every Show of the window sets
            // focus on the password box through ExtHelper.SetFocus.
            txtSenhaSupervisor.NextComponentFocus = btnLiberar;
            Window.Listeners.Show.Handler += ExtHelper.SetFocus(txtSenhaSupervisor, 200);
        }

        /// <summary>
        /// Configura os controle pela execução no código ao invés de criá-los no arquivo ascx.
        /// </summary>
        private void SetLayoutControls()
        {
            #region "Window"

            // The window starts hidden and modal. It opens only through Show, which
            // PrepareLiberacaoItems calls once a request is loaded.
            Window = new PWindow();
            Window.ID = "Window";
            Window.Title = "Liberação";
            Window.Width = 550;
            Window.Height = 400;
            Window.Modal = true;
            Window.Hidden = true;
            Window.Maximized = true;
            Window.Layout = "FitLayout";
            Window.Cls = "css-class-window-supervisao-operacao";


            // In the border layout, the password panel goes in the north region and the items grid
            // fills the center.
            Ext.Net.BorderLayout layout = new Ext.Net.BorderLayout();
            layout.ID = "layout";

            #region "Panel de Entrada De Dados"

            PPanel panel = new PPanel();
            panel.ID = "panel";
            panel.Title = "";
            panel.AutoHeight = true;
            panel.Padding = 5;
            panel.Border = false;
            panel.Layout = "FormLayout";
            panel.Defaults.Add(new Ext.Net.Parameter("LabelStyle", "text-align: right;", Ext.Net.ParameterMode.Value));

            #region "Menu"

            Ext.Net.Toolbar topBar = new Ext.Net.Toolbar();
            topBar.ID = "topBar";
            panel.TopBar.Add(topBar);

            #endregion

            #region "Controles de Entrada De Dados"

            this.txtSenhaSupervisor = new PTextBox();
            this.txtSenhaSupervisor.ID = "txtSenhaSupervisor";
            this.txtSenhaSupervisor.FieldLabel = "Senha";
            this.txtSenhaSupervisor.Width = 150;
            // The password input type masks what the supervisor types; the click handlers read the
            // text on the server.
            txtSenhaSupervisor.InputType = Ext.Net.InputType.Password;

            panel.ContentControls.Add(this.txtSenhaSupervisor);
            #endregion

            #endregion

            #region "Panel Grid"

            GridPanel = new UcGridPanel();
            GridPanel.ID = "gridPanel";
            GridPanel.Layout = "FitLayout";
            GridPanel.Border = false;

            GridPanel.BottomBar.ForEach(x => x.Hidden = true);
            // Rows are typed as SupervisorOperacaoLiberacaoItemVO, and InitGridPanel sets this
            // again when the grid prepares.
            GridPanel.EntityType = typeof(SupervisorOperacaoLiberacaoItemVO);
            #endregion

            #region "Botões"

            this.btnLiberar = new PButton();
            this.btnLiberar.ID = "btnLiberar";
            this.btnLiberar.Text = "Liberar";
            this.btnLiberar.Flat = true;
            this.btnLiberar.IconCls = "css-class-btnConfirmar";
            // DirectClick runs btnLiberar_Click on the server through an Ext.Net direct event.
            this.btnLiberar.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.btnLiberar_Click);


            this.btnRejeitar = new PButton();
            this.btnRejeitar.ID = "btnRejeitar";
            this.btnRejeitar.Text = "Rejeitar";
            this.btnRejeitar.Flat = true;
            this.btnRejeitar.IconCls = "css-class-icon-excluir";
            this.btnRejeitar.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.btnRejeitar_Click);
            // Rejeitar is added first, so it comes before Liberar in the toolbar.
            topBar.Items.Add(btnRejeitar);
            topBar.Items.Add(btnLiberar);

            #endregion

            layout.North.Items.Add(panel);
            layout.Center.Items.Add(GridPanel);

            Window.ContentControls.Add(layout);

            #endregion
        }

        /// <summary>
        /// Verificar se a operação possui alguma liberação pendente
        /// </summary>
        public void VerificarLiberacoes(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            // The password box is emptied each time a new request is checked, so a previous
            // supervisor's password is not reused.
            txtSenhaSupervisor.Clear();

            if (HiddenLiberacaoKey == null)
                throw new Exception("Impossível inicializar controle de liberações.");
            
            if (GridPanel.HiddenPreFilters == null)
                throw new Exception("Impossível inicializar controle de liberações.");
            
            // Assigning through the property stores the key in the hidden field. A null request
            // leaves the window hidden and the grid unfilled.
            OperacaoLiberacao = operacaoLiberacao;
            
            if (OperacaoLiberacao != null)
            { 
                PrepareLiberacaoItems();
            }
        }

        #region "Buttons"

        private void btnLiberar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            // The typed password is encrypted and matched against stored Senha values. Only
            // Usuario.Id is selected for the supervisor found, and that object then feeds the
            // access check and the saved response.
            var senha = txtSenhaSupervisor.Text.Encrypt();
            var usuarioLogado = PageUtils.GetUsuarioLogado(Page);

            var supervisor = new SupervisorOperacionalVO();
            supervisor = supervisor.GetEntityByCriteria(ExpressionList.New(() => supervisor.Usuario.Id), DetachedCriteria.New(() => supervisor.Senha == senha));

            if (supervisor.IsNotNull())
            {
                // OperacaoLiberacao is reloaded here from the hidden key. A request already marked
                // Respondida is refused, so it cannot be answered twice.
                if (!OperacaoLiberacao.Respondida)
                {
                    // The supervisor must hold every access the request needs, as decided by
                    // SupervisorOperacaoLiberacaoBusiness.HasSupervisorTodosAcessos.
                    if (SupervisorOperacaoLiberacaoBusiness.HasSupervisorTodosAcessos(supervisor, OperacaoLiberacao))
                    {
                        AceitarLiberacao(supervisor);
                    }
                    else ControlUtils.ShowMessageBox("Este supervisor não possui os privilégios necessários para esta liberação.");
                }
                else ControlUtils.ShowMessageBox("Esta liberação ja foi respondida.");

            }
            else ControlUtils.ShowMessageBox("Supervisor inválido.");
            
        }
        
        private void btnRejeitar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            // Runs the same lookup and checks as btnLiberar_Click, ending in RejeitarLiberacao.
            var senha = txtSenhaSupervisor.Text.Encrypt();
            var usuarioLogado = PageUtils.GetUsuarioLogado(Page);
            
            var supervisor = new SupervisorOperacionalVO();
            supervisor = supervisor.GetEntityByCriteria(ExpressionList.New(() => supervisor.Usuario.Id), DetachedCriteria.New(() => supervisor.Senha == senha));

            if (supervisor.IsNotNull())
            {
                if (!OperacaoLiberacao.Respondida)
                {
                    if (SupervisorOperacaoLiberacaoBusiness.HasSupervisorTodosAcessos(supervisor, OperacaoLiberacao))
                    {
                        RejeitarLiberacao(supervisor);
                    }
                    else ControlUtils.ShowMessageBox("Este supervisor não possui os privilégios necessários para esta liberação.");
                }
                else ControlUtils.ShowMessageBox("Esta liberação ja foi respondida.");
            }
        }


        /// <summary>
        /// Aceitar liberação feita por supervisão de operações
        /// </summary>
        protected void AceitarLiberacao(SupervisorOperacionalVO supervisor)
        {
            // The save runs in its own transaction and names only the five response properties
            // listed.
            using (IEntityManager emLiberacao = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                emLiberacao.BeginTransaction();
                var operacaoLiberacao = OperacaoLiberacao;
                operacaoLiberacao.Respondida = true;
                operacaoLiberacao.Liberada = true;
                // DateTime.Now records the server's local time of the answer.
                operacaoLiberacao.DataResposta = DateTime.Now;
                operacaoLiberacao.SupervisorResposta = supervisor;
                operacaoLiberacao.UsuarioResposta = supervisor.Usuario;
                emLiberacao.Save(operacaoLiberacao, () => operacaoLiberacao.Respondida, () => operacaoLiberacao.Liberada, () => operacaoLiberacao.SupervisorResposta, () => operacaoLiberacao.UsuarioResposta, () => operacaoLiberacao.DataResposta);
                emLiberacao.CommitTransaction();

                ControlUtils.ShowMessageBox("Liberação aceita.");
                // Close clears the hidden key and hides the window before OperacaoFinalizada runs,
                // so the callback finds no stored request.
                Close();

                if (OperacaoFinalizada != null)
                {
                    OperacaoFinalizada();
                }
                
            }
        }


        /// <summary>
        /// Rejeitar liberação feita por supervisão de operações
        /// </summary>
        protected void RejeitarLiberacao(SupervisorOperacionalVO supervisor)
        {
            using (IEntityManager emLiberacao = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                emLiberacao.BeginTransaction();
                var operacaoLiberacao = OperacaoLiberacao;
                operacaoLiberacao.Respondida = true;
                // Liberada false is the only difference from AceitarLiberacao; Respondida true
                // still blocks any later answer.
                operacaoLiberacao.Liberada = false;
                operacaoLiberacao.DataResposta = DateTime.Now;
                operacaoLiberacao.SupervisorResposta = supervisor;
                operacaoLiberacao.UsuarioResposta = supervisor.Usuario;
                emLiberacao.Save(operacaoLiberacao, () => operacaoLiberacao.Respondida, () => operacaoLiberacao.Liberada, () => operacaoLiberacao.SupervisorResposta, () => operacaoLiberacao.UsuarioResposta, () => operacaoLiberacao.DataResposta);
                emLiberacao.CommitTransaction();

                ControlUtils.ShowMessageBox("Liberação rejeitada.");
                Close();

                if (OperacaoFinalizada != null)
                {
                    OperacaoFinalizada();
                }
            }
        }

        #endregion


        /// <summary>
        /// Limpar operação liberação
        /// </summary>
        public void ClearOperacaoLiberacao()
        { 
            // Resets the stored key through both setters and empties the item list. Close calls
            // this so that an answered request is not kept.
            LiberacaoKey = "";
            OperacaoLiberacao = null;
            this.usuarioOperacaoLiberacaoItems.Clear();
        }


        #region "GridPanel"

        /// <summary>
        /// PrepareGrid handler. It points both search and quick search at
        /// SupervisorOperacaoLiberacaoItemVO, keeps AutoLoad off, and defines the single Descricao
        /// column, 650 wide, headed Liberações.
        /// </summary>
        private void InitGridPanel(ConsultaEventArgs args)
        {
            var entity = new SupervisorOperacaoLiberacaoItemVO();

            args.GridPanel.SearchConfig.EntityInstance = entity; //Entidade que será utilizada na parte da consulta.
            args.GridPanel.EntityType = entity.GetType(); // Entidade que será utilizada na parte da pesquisa rápida.
            args.GridPanel.StorePrimary.AutoLoad = false;

            args.GridPanel.SearchConfig.AddColumn(() => entity.Descricao, new ColumnMetaData { Width = 650, Alignment = Ext.Net.Alignment.Left, Header = "Liberações" });
        }

        #endregion

        #region "Window"

        public void Show()
        {
            Window.Show();
        }

        /// <summary>
        /// Montar itens de liberação que será apresentado no grid
        /// </summary>
        private void PrepareLiberacaoItems()
        {
            Window.Title = string.Format("Liberação - {0}", LiberacaoKey.OnlyNumericChars());

            var entity = new SupervisorOperacaoLiberacaoItemVO();

            // Adiciona os pre-filtros da consulta
            GridPanel.AddPreFilter(() => entity.SupervisorOperacaoLiberacao.Id, this.OperacaoLiberacao.Id);

            // Preenche a grid de acordo com os pre-filtros de consulta
            GridPanel.FillData(new PaginationConfig(GridPanel), true, false);

            Show();
        }

        /// <summary>
        /// Close forgets the request as well as hiding the window. Hide keeps the key, so a later
        /// click can still answer the same request.
        /// </summary>
        public void Close()
        {
            ClearOperacaoLiberacao();
            Window.Hide();
        }

        public void Hide()
        {
            Window.Hide();
        }
        #endregion

    }
}
