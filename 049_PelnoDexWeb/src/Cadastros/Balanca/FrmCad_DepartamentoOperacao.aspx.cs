/*
 * Binds the code and name text boxes of a DepartamentoVO edit page to the entity's Id and Nome
 * when the master raises its form-load event; no manual fill or save handlers are attached here.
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
	public class FrmCad_DepartamentoOperacao : WPCadastroOperacao
	{
		protected PPanel pnlPrincipal;
		protected PTextBox txtCodigo;
		protected PTextBox txtNome;

		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			Master.OnFrmLoad += Master_OnFrmLoad;
		}

		private void Master_OnFrmLoad(FrmLoadEventArgs args)
		{
			// The new instance is only a target for the lambdas that tell SetDataColumn which
			// entity property each text box binds to.
			DepartamentoVO entityInstance = new DepartamentoVO();
			this.txtCodigo.SetDataColumn(() => entityInstance.Id);
			this.txtNome.SetDataColumn(() => entityInstance.Nome);
		}

		public new WMCadastroOperacao Master
		{
			get { return (WMCadastroOperacao)base.Master; }
		}
	}
}
