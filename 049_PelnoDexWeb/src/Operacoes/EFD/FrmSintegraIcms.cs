/*
 * Builds a page that takes a date range and returns a Sintegra text file for the logged-in company
 * as a download. ConfigureControls recreates the button on each load. Its click handler gets the
 * whole file content as one string from SintegraBusiness.GerarSintegra and writes it to a cleared
 * response, showing an error instead when generation fails.
 */
using System;
using System.Collections.Generic;

using PelnoDex.Domain.Entities.Cadastro.Tabelas;

using PelnoDex.Business.Operacoes.EFD;
using PelnoDex.Business.Cadastros.Sistema;

using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Utils;

using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;

using Veltatec.Base.Utils;

using Ext.Net;
using DirectEventHandler = Ext.Net.ComponentDirectEvent.DirectEventHandler;

using PelnoDex.Fiscal.EnumsFiscal;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;

namespace PelnoDex.Web.Operacoes.EFD
{
	public class FrmSintegraIcms : WPGenerica
	{
		#region FIELDS

		/// <summary>
		/// Kept as a field because ConfigureControls creates it again on each request.
		/// </summary>
		private PButton btnGerarSintegra;

		protected Viewport viewPort;
		protected PTabPanel tabPanel;
		protected PPanel panelRealizarRemessa;
		protected Toolbar toolbarPrintBoleto;
		protected PDateBox txtDataInicial;
		protected PDateBox txtDataFinal;
		protected PHidden HiddenRemessa;

		#endregion

		#region PROPERTIES

		/// <summary>
		/// Exposes the master page's button list.
		/// </summary>
		public List<PButton> Buttons
		{
			get { return this.Master.Buttons; }
		}

		#endregion
		#region PAGE

		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			try
			{
				// Runs on every request, postbacks included, so the posted-back click finds its
				// handler.
				this.ConfigureControls();

				if (!this.IsPostBack)
				{
					// Both dates default to today, so the initial range is a single day.
					txtDataInicial.SetTextValue(DateTime.Now);
					txtDataFinal.SetTextValue(DateTime.Now);
				}
			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		#endregion

		#region METHODS

		private void ConfigureControls()
		{
			this.btnGerarSintegra = new PButton
			{
				Text = "Gerar Sintegra",
				IconCls = "css-class-btn-Remessa",
				StyleSpec = "margin-top:7px;",
			};
			// Upload mode lets the response be a file download.
			this.btnGerarSintegra.DirectEvents.Click.IsUpload = true;
			this.btnGerarSintegra.DirectClick += new ComponentDirectEvent.DirectEventHandler(this.BtnBaixarGerarSintegraClick);

			this.toolbarPrintBoleto.Items.Add(this.btnGerarSintegra);
		}

		private void BtnBaixarGerarSintegraClick(object sender, DirectEventArgs e)
		{
			try
			{
				EmpresaVO empresaVO = PageUtils.GetEmpresaLogada(this.Page);
				EmpresaVW empresa = EmpresaBusiness.GetEmpresa(empresaVO.Id.ToDouble(), null);
				DateTime dataInicial = txtDataInicial.GetDateTime().ToDateTime(), dataFinal = txtDataFinal.GetDateTime().ToDateTime();
				// The whole file is built in memory as one string before any output is written.
				string conteudoArquivo = SintegraBusiness.GerarSintegra(empresa, dataInicial, dataFinal, 3, 1);
				
				// Clears buffered output so the download contains only the generated text.
				this.Response.Clear();
				this.Response.ClearHeaders();
				this.Response.ClearContent();
				this.Response.ContentType = "text/plain";
				this.Response.AddHeader("content-disposition", "attachment;filename=\"Sintegra.txt\"");
				this.Response.Write(conteudoArquivo);
				this.Response.End();
			}
			catch (Exception ex)
			{
				// No file is sent when generation fails.
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		#endregion

		#region MASTER

		/// <summary>
		/// The cast throws InvalidCastException when the master is of another type.
		/// </summary>
		public WMGenericBase Master
		{
			get { return (WMGenericBase)this.Page.Master; }
		}

		#endregion
	}
}
