/*
 * When a row in the master page's consultation grid is selected, the page looks up that client's
 * name by the selected record key. It then renders a modal, maximized window that loads a widget
 * page for the same record in an iframe. Page_Load attaches the handler to the grid's RowSelect
 * direct event and hides the actions button. The selected record ID links the two steps, because
 * it is used both to fetch the client and as the PrimaryKey query parameter.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ext.Net;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Relatorio;
using PelnoDex.Business;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using System.Linq.Expressions;

namespace PelnoDex.Web.Mobile.Consulta.Cliente
{
    public partial class FrmCad_ClienteConsulta : PelnoDex.Web.Gui.Web.Pages.WPCadastro
    {                
        #region Propriedades
        /// <summary>
        /// Re-types the inherited Master as WMCadastro so that CadastroConsulta can be reached; the
        /// cast throws if the page runs under a different master type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMCadastro Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMCadastro)base.Master; }
        }
        #endregion

        #region Métodos

        /// <summary>
        /// Evento de carregamento da página
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            
            // Adicionando eventos aos componentes html
            this.Master.CadastroConsulta.GridPanel.RowSelect += new global::Ext.Net.ComponentDirectEvent.DirectEventHandler(this.Grid_RowSelected);

            //Esconde o botão de ações
            this.Master.CadastroConsulta.btnAcoes.Visible = false;
            
        }

        /// <summary>
        /// Funcao executada para inclusão dos códigos na seleção de um registro
        /// </summary>
        private void Grid_RowSelected(object sender, EventArgs e)
        {
            Master.CadastroConsulta.GridPanel.PrepareDataControls();
            // Takes the first selection model as a row model; the as-cast yields null if it is
            // another type.
            RowSelectionModel selectedModel = this.Master.CadastroConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;


            // A SelectedIndex below zero means no row is selected, and then no window is built.
            if (selectedModel.SelectedIndex >= 0)
            {
                string key = selectedModel.SelectedRecordID;

                //Pega cliente
                ClienteVO cliente = new ClienteVO();
                // Asks only for Pessoa.NomeRazao of the client whose keys match the selected
                // record ID, and FirstOrDefault returns null when none matches.
                cliente = EntityUtils.GetAll(cliente, ExpressionList.New(() => cliente.Pessoa.NomeRazao), DetachedCriteria.NewFromKeys(cliente, key)).FirstOrDefault();


                string widgetPageId = "200";
                PelnoDex.Web.UI.Entity.Controls.PWindow window = new PelnoDex.Web.UI.Entity.Controls.PWindow();
                window.ID = "Window";
                // The window title is the client's name.
                window.Title = cliente.Pessoa.NomeRazao;
                window.Width = 550;
                window.Height = 400;
                window.Modal = true;
                window.Hidden = false;
                // Maximized makes the window fill the view, so the 550 by 400 size is not what is
                // shown at first.
                window.Maximized = true;

                PelnoDex.Web.UI.Entity.Controls.PPanel panelPrincipal = new PelnoDex.Web.UI.Entity.Controls.PPanel();
                panelPrincipal.ID = "panel";
                panelPrincipal.Title = "";
                panelPrincipal.AutoHeight = true;
                panelPrincipal.Padding = 5;
                panelPrincipal.Border = false;
                window.Items.Add(panelPrincipal);

                // For example, a selected record ID of "15" gives a URL ending in
                // "?WidgetPageId=200&PrimaryKey=15", and the ID is concatenated as it is.
                window.AutoLoad.Url = "~/Mobile/Sistema/FrmExibirWidgets.aspx?WidgetPageId=" + widgetPageId + "&PrimaryKey=" + selectedModel.SelectedRecordID;
                window.AutoLoad.Mode = LoadMode.IFrame;
                // Renders the window into the page form during the direct event.
                window.Render(this.Form);
            }
        }
        #endregion
    }
}
