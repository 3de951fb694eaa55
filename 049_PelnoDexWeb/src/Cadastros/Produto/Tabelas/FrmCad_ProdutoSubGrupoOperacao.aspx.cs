/*
 * Edit form for a product subgroup. On the master's form-load event, it binds the code and
 * description to ProdutoSubGrupoVO. It also sets up the Grupo lookup field with its description
 * box, search page and shared trigger handlers.
 */
using System;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Cadastros.Produto.Tabelas
{
	public class FrmCad_ProdutoSubGrupoOperacao : WPCadastroOperacao
	{
		#region Controls

			protected PPanel pnlPrincipal;
			protected PTextBox txtCodigo;
			protected CompositeField cpfGrupo;
			protected PEntitySearchField txtGrupo;
			protected PTextBox txtGrupoDescricao;
			protected PTextBox txtDescricao;

		#endregion

		#region Properties

			public new WMCadastroOperacao Master => (WMCadastroOperacao)base.Master;

		#endregion

		#region Methods

			protected override void Page_Load(object sender, EventArgs e)
			{
				base.Page_Load(sender, e);
				Master.OnFrmLoad += Master_OnFrmLoad;
			}

			private void Master_OnFrmLoad(Arguments.FrmLoadEventArgs args)
			{
				ProdutoSubGrupoVO entityInstance = new ProdutoSubGrupoVO();

				txtCodigo.SetDataColumn(() => entityInstance.Id);

				// Grupo follows the same lookup pattern: its code goes in txtGrupo and its text in
				// txtGrupoDescricao.
				txtGrupo.SetDataColumn(() => entityInstance.Grupo);
				txtGrupo.DefaultTextControl = txtGrupoDescricao;
				txtGrupo.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoGrupo.aspx";
				txtGrupo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
				txtGrupo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
				// Runs just before the group search window opens and sets IsSearchOnly to false,
				// so the window is not limited to search-only mode.
				txtGrupo.WinConsultaBeforeShow += e => e.IsSearchOnly = false;

				txtDescricao.SetDataColumn(() => entityInstance.Descricao);
			}

		#endregion
	}
}
