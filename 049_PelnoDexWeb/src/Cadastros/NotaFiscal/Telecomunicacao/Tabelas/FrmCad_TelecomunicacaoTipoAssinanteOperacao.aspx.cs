/*
 * Edit form for TipoAssinanteTelecomunicacaoVO: Page_Load subscribes Master_OnFrmLoad to the
 * master's OnFrmLoad event, and that handler ties the code and description boxes to Id and
 * Descricao.
 */
using System;
using Ext.Net;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Telecomunicacao;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Cadastros.NotaFiscal.Telecomunicacao.Tabelas
{
	public partial class FrmCad_TelecomunicacaoTipoAssinanteOperacao : WPCadastroOperacao
	{
		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			//Páginas de operação/gerenciamento necessitam de ciclo de vida de controles na ordem entidade --> usuário
			Master.OnFrmLoad += new FrmLoadEventHandler(Master_OnFrmLoad);
		}

		#region ANTES -> MANIPULAÇÃO DE CONTROLES DE USUÁRIO COM BASE NA ENTIDADE

		/// <summary>
		/// The new entity instance only lets the lambdas name its properties; it is never saved or
		/// read here.
		/// </summary>
		private void Master_OnFrmLoad(FrmLoadEventArgs args)
		{
			//Obtém entidade e controla sua inicialização
			TipoAssinanteTelecomunicacaoVO entityInstance = new TipoAssinanteTelecomunicacaoVO();

			txtCodigo.SetDataColumn(() => entityInstance.Id);
			txtDescricao.SetDataColumn(() => entityInstance.Descricao);
		}

		#endregion

		#region PAGE/MASTER

		/// <summary>
		/// Null when the master is not WMCadastroOperacao, which makes the subscription in
		/// Page_Load throw.
		/// </summary>
		new public WMCadastroOperacao Master { get { return base.Master as WMCadastroOperacao; } }

		#endregion
	}
}
