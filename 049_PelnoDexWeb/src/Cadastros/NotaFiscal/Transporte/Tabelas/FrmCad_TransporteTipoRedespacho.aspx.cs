/*
 * Code-behind for a page whose whole load comes from WPCadastro; the only member it adds exposes
 * the master page as WMCadastro.
 */
using System;

using Ext.Net;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Transporte;
using PelnoDex.Core;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Arguments;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;

namespace PelnoDex.Web.Cadastros.NotaFiscal.Transporte.Tabelas
{
	public class FrmCad_TransporteTipoRedespacho : WPCadastro
	{
		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);
		}

		/// <summary>
		/// Hides the inherited Master; the as cast yields null when the master page is not a
		/// WMCadastro.
		/// </summary>
		new public WMCadastro Master { get { return base.Master as WMCadastro; } }
	}
}
