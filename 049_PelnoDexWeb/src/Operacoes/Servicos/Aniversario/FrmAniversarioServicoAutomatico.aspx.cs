/*
 * Loads and saves the configuration of the automatic birthday service, and starts or stops that
 * service. On first load the page reads the first stored configuration record with its company's
 * name and fills the main switch, the e-mail and Ralbeto switches, the check time, the subject,
 * the body, the Ralbeto message and the company. Later requests only redo the control bindings and
 * the confirm handler. Confirming starts or stops the service from the switches, then writes every
 * form value onto the stored record, or onto a new one if none exists, and saves it.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Servico.Aniversario;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Recursos;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Linq;
using PelnoDex.Web.Recursos.Contracts;

namespace PelnoDex.Web.Operacoes.Servicos.Aniversario
{
	public partial class FrmAniversarioServicoAutomatico : WPGenerica
	{
		#region Constants
		/// <summary>
		/// Shown in a browser alert when the client check that runs before the confirm request
		/// reports that the e-mail body editor is in HTML source mode.
		/// </summary>
		public const string htmlModeMessage = "Desative o modo de edição de HTML no editor de corpo do E-mail para confirmar";
		#endregion

		#region Page.Load	
		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);
			// Wired on every request, postbacks included, because ASP.NET does not keep server
			// event handlers between requests.
			btnConfirmar.DirectClick += btnConfirmar_Click;

			// Used only as a template for the binding expressions below; no data is read from it.
			var entityInstance = new AniversarioServicoAutomaticoVO();

			txtEmpresa.SetDataColumn(() => entityInstance.Empresa);
			txtEmpresa.DefaultTextControl = txtEmpresaDescricao;
			txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
			txtEmpresa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
			txtEmpresa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

			txtHoraVerificacao.SetDataColumn(() => entityInstance.HoraVerificacao);

			if (!IsPostBack)
			{
				// This script runs in the browser before the confirm request. Returning false
				// cancels that request, and the unblock and enable calls leave the screen and the
				// button usable so the user can switch modes and retry.
				btnConfirmar.DirectEvents.Click.Before += @"
                var isHtmlMode = validateHtmleditorMode();
                    if (isHtmlMode) {
                        alert('" + htmlModeMessage + @"');
                        unblockScreen();
                        " + btnConfirmar.ClientID + @".enable();
                        return false;
                    }
                ";

				btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
				btnVoltar.IsBlockScreen = false;

				var aniversarioServicoAutomatico = new AniversarioServicoAutomaticoVO();
				// Takes the first result or null, so an empty table leaves every field at its
				// default.
				aniversarioServicoAutomatico = EntityUtils.GetAll(aniversarioServicoAutomatico, ExpressionList.New(() => aniversarioServicoAutomatico, () => aniversarioServicoAutomatico.Empresa.PessoaJuridica.Pessoa.NomeRazao), 1).FirstOrDefault();

				// A switch stays unchecked when there is no record or when its flag is false.
				if (aniversarioServicoAutomatico != null && aniversarioServicoAutomatico.IsAtivo)
					chkAtivarAniversario.Checked = true;
				if (aniversarioServicoAutomatico != null && aniversarioServicoAutomatico.IsAtivoEmail)
					chkAtivarAniversarioEmail.Checked = true;
				if (aniversarioServicoAutomatico != null && aniversarioServicoAutomatico.IsAtivoRalbeto)
					chkAtivarAniversarioRalbeto.Checked = true;

				if (aniversarioServicoAutomatico != null)
				{
					txtHoraVerificacao.SelectedTime = aniversarioServicoAutomatico.HoraVerificacao;
					htmlCorpo.Text = aniversarioServicoAutomatico.Corpo;
					txtAssunto.SetTextValue(aniversarioServicoAutomatico.Assunto);
					txtMensagemRalbeto.SetTextValue(aniversarioServicoAutomatico.MensagemRalbeto);
					txtEmpresa.SetTextValue(aniversarioServicoAutomatico.Empresa);
				}
			}
		}

		#endregion

		#region Events
		void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
		{
			try
			{
				// The service is fetched up front because it is either started or stopped in every
				// case.
				IServicoAutomatico servicoAutomatico = VeltatecServiceManager.Get<Recursos.Aniversario.AniversarioServicoAutomatico>();
				// The job runs only if the main switch and at least one channel are on. For
				// example, main switch on with e-mail and RALBETO both off stops the job.
				if (chkAtivarAniversario.Checked && (chkAtivarAniversarioEmail.Checked || chkAtivarAniversarioRalbeto.Checked))
				{
					servicoAutomatico.Executar();
				}
				else
				{
					servicoAutomatico.Parar();
				}

				AniversarioServicoAutomaticoVO aniversarioServicoAutomaticoVO = new AniversarioServicoAutomaticoVO();

				// Reads the stored record again so the form values are written onto it. When there
				// is none, a new instance is filled instead.
				aniversarioServicoAutomaticoVO = EntityUtils.GetAll(aniversarioServicoAutomaticoVO, ExpressionList.New(() => aniversarioServicoAutomaticoVO), 1).FirstOrDefault();

				if (aniversarioServicoAutomaticoVO == null)
				{
					aniversarioServicoAutomaticoVO = new AniversarioServicoAutomaticoVO();
				}

				aniversarioServicoAutomaticoVO.IsAtivo = chkAtivarAniversario.Checked;
				aniversarioServicoAutomaticoVO.IsAtivoEmail = chkAtivarAniversarioEmail.Checked;
				aniversarioServicoAutomaticoVO.IsAtivoRalbeto = chkAtivarAniversarioRalbeto.Checked;
				aniversarioServicoAutomaticoVO.HoraVerificacao = txtHoraVerificacao.GetTime().ToTime();
				aniversarioServicoAutomaticoVO.Corpo = htmlCorpo.Text;
				aniversarioServicoAutomaticoVO.Assunto = txtAssunto.Text;
				aniversarioServicoAutomaticoVO.MensagemRalbeto = txtMensagemRalbeto.Text;
				aniversarioServicoAutomaticoVO.Empresa = txtEmpresa.GetEntity<EmpresaVO>();

				// The service has already been started or stopped at this point, so if this save
				// throws, the service state and the stored flags can differ.
				EntityUtils.SaveSingleOperation(aniversarioServicoAutomaticoVO);
			}
			catch (Exception ex)
			{
				// Only the message reaches the user; the exception does not propagate past this
				// handler.
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		#endregion

		#region Properties
		/// <summary>
		/// Hides the base Master with a typed view; the cast throws if the page's master is not a
		/// WMGenericBase.
		/// </summary>
		public WMGenericBase Master { get { return (WMGenericBase)base.Master; } }

		#endregion
	}
}
