/*
 * Loads and saves the settings of automatic comanda printing: on/off, company, number of attempts
 * and timeout. On first load the first stored record fills the form. Confirming starts the service
 * when the box is checked and stops it otherwise. It then copies the form onto the stored record,
 * or onto a new one, and saves it only if the attempt count is at least 1.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Servico.Comanda;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using System;
using System.Linq;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.Recursos;
using PelnoDex.Web.Recursos.Contracts;

namespace PelnoDex.Web.Operacoes.Servicos.Comanda
{
	public partial class FrmImpressaoComandaAutomatico : WPGenerica
	{
		#region Page.Load
		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);
			btnConfirmar.DirectClick += btnConfirmar_Click;

			var entityInstance = new ImpressaoComandaAutomaticoVO();

			txtEmpresa.SetDataColumn(() => entityInstance.Empresa);
			txtEmpresa.DefaultTextControl = txtEmpresaDescricao;
			txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
			txtEmpresa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
			txtEmpresa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

			txtNumeroTentativas.SetDataColumn(() => entityInstance.NumeroTentativas);
			txtTimeout.SetDataColumn(() => entityInstance.Timeout);

			if (!IsPostBack)
			{
				btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
				btnVoltar.IsBlockScreen = false;

				var impressaoComandaAutomatico = new ImpressaoComandaAutomaticoVO();

				// Asks only for the columns the form shows. Empresa.Id is among them so the
				// company search below has a key to look up.
				impressaoComandaAutomatico = EntityUtils.GetAll(impressaoComandaAutomatico, ExpressionList.New(() => impressaoComandaAutomatico.IsAtivo, () => impressaoComandaAutomatico.Empresa.Id,
					() => impressaoComandaAutomatico.Empresa.PessoaJuridica.Pessoa.NomeRazao, () => impressaoComandaAutomatico.NumeroTentativas, () => impressaoComandaAutomatico.Timeout), 1).FirstOrDefault();

				if (impressaoComandaAutomatico != null)
				{
					txtEmpresa.SearchEntity(impressaoComandaAutomatico.Empresa);

					if (impressaoComandaAutomatico.IsAtivo)
					{
						chkImpressaoComandaAutomatico.Checked = true;
					}

					txtNumeroTentativas.SetTextValue(impressaoComandaAutomatico.NumeroTentativas);
					txtTimeout.SetTextValue(impressaoComandaAutomatico.Timeout);
				}
			}
		}
		#endregion

		#region Events
		void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
		{
			try
			{
				IServicoAutomatico servicoAutomatico = VeltatecServiceManager.Get<Recursos.Comanda.ImpressaoComandaAutomatico>();
				if (chkImpressaoComandaAutomatico.Checked)
				{
					servicoAutomatico.Executar();
				}
				else
				{
					servicoAutomatico.Parar();
				}

				ImpressaoComandaAutomaticoVO impressaoComandaAutomaticoVO = new ImpressaoComandaAutomaticoVO();

				// Re-reads the stored record so the new values land on it; null gives a new
				// instance.
				impressaoComandaAutomaticoVO = EntityUtils.GetAll(impressaoComandaAutomaticoVO, ExpressionList.New(() => impressaoComandaAutomaticoVO.IsAtivo, () => impressaoComandaAutomaticoVO.Empresa.PessoaJuridica.Pessoa.NomeRazao), 1).FirstOrDefault();

				if (impressaoComandaAutomaticoVO == null)
				{
					impressaoComandaAutomaticoVO = new ImpressaoComandaAutomaticoVO();
				}

				// Only a source for the expression that tells GetEntity to load just the company
				// Id.
				EmpresaVO empresaVO = new EmpresaVO();
				impressaoComandaAutomaticoVO.IsAtivo = chkImpressaoComandaAutomatico.Checked;
				impressaoComandaAutomaticoVO.Empresa = txtEmpresa.GetEntity<EmpresaVO>(ExpressionList.New(() => empresaVO.Id));
				int numeroTentalivas = txtNumeroTentativas.GetIntegerValue();
				int timeout = txtTimeout.GetIntegerValue();

				// For example, an entry of 0 resets the field to "1", focuses it and throws, so
				// nothing is saved. The service has already been started or stopped by then. The
				// timeout has no range check and is stored as entered.
				if (numeroTentalivas < 1)
				{
					txtNumeroTentativas.Text = "1";
					txtNumeroTentativas.Focus();
					throw new Exception("Número de tentativas deve ser ao menos 1");
				}

				impressaoComandaAutomaticoVO.NumeroTentativas = numeroTentalivas;
				impressaoComandaAutomaticoVO.Timeout = timeout;

				EntityUtils.SaveSingleOperation(impressaoComandaAutomaticoVO);
			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Typed view of the master page; the cast throws if the master is not a WMGenericBase.
		/// </summary>
		public WMGenericBase Master { get { return (WMGenericBase)base.Master; } }

		#endregion
	}
}
