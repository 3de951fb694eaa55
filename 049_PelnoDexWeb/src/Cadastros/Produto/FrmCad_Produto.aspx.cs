/*
 * Adds a price-formation action to the product screen. On load, a menu item is placed in the
 * master's actions menu. Clicking it opens FrmCad_FormacaoPrecoOperacao.aspx in a tab for the
 * product selected in the grid, passing the product id encrypted. Any error, including having no
 * row selected, is shown as an application error.
 */
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls;

namespace PelnoDex.Web.Cadastros.Produto
{
    public class FrmCad_Produto : WPCadastro
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            PMenuItem menuFormacaoPreco = new PMenuItem();
            menuFormacaoPreco.ID = "menuFormacaoPreco";
            menuFormacaoPreco.Text = "Formação de Preço";
            menuFormacaoPreco.IconCls = "css-class-btnEditar";
            // The click is handled on the server through an Ext.NET DirectEvent, so the handler
            // can read the grid selection and then push script to the browser.
            menuFormacaoPreco.DirectEvents.Click.Event += this.menuFormacaoPrecoClick;
            Master.CadastroConsulta.AddMenuItemAcoes(menuFormacaoPreco);
        }

        private void menuFormacaoPrecoClick(object sender, DirectEventArgs e)
        {
            try
            {
                var id = Master.CadastroConsulta.GetSelectedId;

                if (id == null)
                {
                    // With no row selected, this throw lands in the catch below, so the user sees
                    // the message and no tab opens.
                    throw new Exception("É necessário selecionar uma linha do grid.");
                }

                var menuItem = (PMenuItem)sender;

                // Doubled braces emit literal braces, so the client call gets a JavaScript object
                // whose Produto key carries the encrypted id.
                var result = $"addTabById('{Master.CadastroConsulta.TabPanel.ClientID}', '{menuItem.ID}{1}', '{1}', 'FrmCad_FormacaoPrecoOperacao.aspx', true, false, {{ Produto:'{EncryptUtils.Encrypt(id)}' }});";

                ControlUtils.Call(result);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        public new WMCadastro Master => (WMCadastro)base.Master;
    }
}
