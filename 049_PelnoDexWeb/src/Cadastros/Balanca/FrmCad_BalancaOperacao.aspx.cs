/*
 * Binds the fields of a BalancaVO edit page when the master raises its form-load event. Code and
 * name map to entity properties, and the department field is a search field paired with a text box
 * for its description and with a lookup page.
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

using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Enumeradores;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Liberacao.Model;
using PelnoDex.Web.UI.Entity.Extensions;
using Veltatec.Common.Collections;
using Veltatec.Base.Utils;
using System.Linq.Expressions;

namespace PelnoDex.Web.Cadastros.Balanca
{
	public class FrmCad_BalancaOperacao : WPCadastroOperacao
	{
		protected PPanel pnlPrincipal;
		protected PTextBox txtCodigo;
		protected PTextBox txtNome;
		protected Ext.Net.CompositeField CompositeField4;
		protected PEntitySearchField txtDepartamento;
		protected PTextBox txtDepartamentoDescricao;

		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			Master.OnFrmLoad += Master_OnFrmLoad;
		}

		private void Master_OnFrmLoad(FrmLoadEventArgs args)
		{
			// The new instance only serves as a target for the lambdas that tell SetDataColumn
			// which property each control binds to.
			BalancaVO entityInstance = new BalancaVO();
			this.txtCodigo.SetDataColumn(() => entityInstance.Id);
			this.txtNome.SetDataColumn(() => entityInstance.Nome);

			this.txtDepartamento.SetDataColumn(() => entityInstance.Departamento);
			// Pairs the search field with its description box and points lookups at the department
			// page; trigger clicks and special keys go to the shared consulta handlers in
			// UserControlsExtension.
			this.txtDepartamento.DefaultTextControl = this.txtDepartamentoDescricao;
			this.txtDepartamento.ConsultaUrl = "~/Cadastros/Balanca/FrmCad_Departamento.aspx";
			((Ext.Net.TriggerField)this.txtDepartamento).DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
			((Ext.Net.TriggerField)this.txtDepartamento).DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
		}


		public new WMCadastroOperacao Master
		{
			get { return (WMCadastroOperacao)base.Master; }
		}
	}
}
