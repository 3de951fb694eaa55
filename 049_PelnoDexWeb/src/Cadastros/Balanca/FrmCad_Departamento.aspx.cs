/*
 * Adds a "Produtos" action to the inherited listing. Page_Load builds the menu item and adds it to
 * the master's CadastroConsulta actions on every request. A click encrypts the selected row's key
 * and asks the client to open FrmCad_DepartamentoProduto.aspx in a tab.
 */
using System;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.Util;
using PelnoDex.Domain.Entities.Cadastro.Balanca;

namespace PelnoDex.Web.Cadastros.Balanca
{
	public class FrmCad_Departamento : WPCadastro
	{
		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);


			///// Acoes
			PMenuItem menuDepartamentoProduto = new PMenuItem();
			menuDepartamentoProduto.ID = "menuDepartamentoProdutos";
			menuDepartamentoProduto.Text = "Produtos";
			menuDepartamentoProduto.IconCls = "css-class-btnEditar";
			menuDepartamentoProduto.DirectEvents.Click.Event += menuDepartamentoProdutos_Click;
			Master.CadastroConsulta.AddMenuItemAcoes(menuDepartamentoProduto);
		}

		private void menuDepartamentoProdutos_Click(object sender, Ext.Net.DirectEventArgs e)
		{
			try
			{
				string primaryKey = Master.CadastroConsulta.GetSelectedId;

				// With no row selected, the catch below shows the error and no tab opens.
				if (primaryKey == null)
                {
					throw new Exception("É necessário selecionar uma linha do grid.");
                }

				PMenuItem menu = (PMenuItem)sender;
				// Doubled braces make string.Format emit a literal object; with a tab panel client
				// id tp, the script starts addTabById('tp', 'menuDepartamentoProdutosDepartamento
				// - Produtos', and ends with { PrimaryKey:'<encrypted key>' }).
				string script = string.Format("addTabById('{0}', '{1}{2}', '{2}', 'FrmCad_DepartamentoProduto.aspx', true, false, {{ PrimaryKey:'{3}' }});", Master.CadastroConsulta.TabPanel.ClientID, menu.ID, "Departamento - Produtos", Veltatec.Base.Utils.EncryptUtils.Encrypt(primaryKey));
				ControlUtils.Call(script);
			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		public new WMCadastro Master
		{
			get { return (WMCadastro)base.Master; }
		}
	}
}
