/*
 * Shell page that surrounds a report with a toolbar. An iframe panel loads FrmPrintReport with the
 * same query string. The print button prints that iframe. The email button opens a dynamically
 * created email control. When the email is sent, the control calls back for the attachment: either
 * the logged PDF found through the GUID the browser reports, or a PDF regenerated from the query
 * string. The hidden field carries the logged uid from the email click to the attachment callback.
 */
using System;
using System.Net.Mail;
using System.Web.Script.Serialization;
using System.Web.UI;
using Veltatec.Base.Utils;
using Ext.Net;
using FastReport.Data;
using FastReport.Web;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Web.Gui.Controls.Operacao.Email;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using System.IO;
using PelnoDex.Business.Reports;
using PelnoDex.Web.Util;
using ReportArgs = PelnoDex.Web.Util.ReportArgs;
using PelnoDex.Business.Preferencias.Usuario.Email;
using PelnoDex.Web.UI.Utils;
using Parameter = Ext.Net.Parameter;


namespace PelnoDex.Web.Relatorios
{
    public partial class FrmShellReport : WPGenerica
    {
        #region Propriedades

        /// <summary>
        /// The control is created in Page_Load on every request, including postbacks, so its events
        /// can be handled.
        /// </summary>
        protected PelnoDex.Web.Gui.Controls.Operacao.Email.UcEmailOperacao ucEmailOperacao { get; set; }
        double ReportId { get; set; }

        #endregion

        #region Eventos

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            this.btnEnviarEmail.IconCls = "css-class-btnEnviarEmail";
            this.btnEnviarEmail.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(btnEnviarEmail_Click);

            // In Raw mode, getReportGuide() runs in the browser and its result is posted as the
            // reportGuide parameter.
            this.btnEnviarEmail.DirectEvents.Click.ExtraParams.Add(new Parameter("reportGuide", "getReportGuide()", ParameterMode.Raw));

            this.ReportId = ConvertibleUtils.ToDouble(this.Request.QueryString["ReportId"]);
            // Registers the client-side getReportGuide function for the iframe, using the same
            // frame name the print handler uses.
            ControlUtils.Call(String.Format(ReportLogUtils.getReportGuideJS, (this.pnlContent.ClientID + "_IFrame")));

            this.btnVoltar.IconCls = "css-class-btnVoltar";

            this.btnImprimir.DirectClick += new ComponentDirectEvent.DirectEventHandler(btnImprimir_DirectClick);

            //Dynamics
            ucEmailOperacao = new UcEmailOperacao(false);
            ucEmailOperacao.ID = "ucMailOperacaoShell";
            ucEmailOperacao.AdicionarAnexo = new Action<MailMessage>(ucEmailOperacao_AdicionarAnexo);
            ucEmailOperacao.EmailFinalizado = new Action(ucEmailOperacao_EmailFinalizado);
            // The control must be in the page tree before IsMostrarEmail and any DirectEvent reach
            // it.
            pnlGenerico.Controls.Add(ucEmailOperacao);

            // If the user lacks permission, the email button is hidden; a failure only raises a
            // notification and the page keeps loading.
            IsMostrarEmail();

            if (!IsPostBack)
            {
                // The full original query string is forwarded, so the print page receives ReportId
                // and Parameters unchanged.
                String autoLoadUrl = ControlUtils.ResolveUrl(this.Page, "~/Relatorios/FrmPrintReport.aspx", "?" + Request.QueryString?.ToString());
                this.pnlContent.AutoLoad.Url = autoLoadUrl;
                this.pnlContent.AutoLoad.ShowMask = true;
                this.pnlContent.AutoLoad.Mode = LoadMode.IFrame;

                this.btnVoltar.Listeners.Click.Handler = ControlUtils.GetDestroyParentControl("");

                var usuarioLogado = PageUtils.GetUsuarioLogado(Page);

                // A user preference can trigger printing right after the first load, without a
                // click.
                if (PreferenciaUsuarioEmailBusiness.IsAbrirTelaImpressaoBrowserAutomaticamente(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
                {
                    this.btnImprimir.FireEvent("click");
                }
            }
        }

        void IsMostrarEmail()
        {
            try
            {
                string relatorioId = this.Request.QueryString["ReportId"];
                if (!EmailUtils.HasEmailPermisson(relatorioId, PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(Page)))
                {
                    this.btnEnviarEmail.Hidden = true;
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        void btnEnviarEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                string reportGuide = Convert.ToString(e.ExtraParams["reportGuide"]);
                // An empty GUID clears the hidden uid, which makes the attachment step regenerate
                // the PDF rather than reuse a logged one.
                if (!StringUtils.IsEmpty(reportGuide))
                {
                    String reportUid = ReportLogUtils.GetReportUid(reportGuide);
                    this.hiddenReportUid.SetValueCall(reportUid);
                }
                else
                {
                    this.hiddenReportUid.SetValueCall(string.Empty);
                }

                EnviarEmailClick();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        void EnviarEmailClick()
        {
            RelatorioVO relatorio = new RelatorioVO();
            // Only Descricao and Titulo are loaded. If no report matches, the next line throws and
            // the caller shows a notification.
            relatorio = EntityUtils.GetEntityByCriteria<RelatorioVO>(relatorio, ExpressionList.New(() => relatorio.Descricao, () => relatorio.Titulo), DetachedCriteria.New(() => relatorio.Id == ReportId));

            var ue = new EmailOperacaoArgs();
            ue.Subject = relatorio.Titulo;
            ue.Funcao = ConvertibleUtils.ToInteger(MenuId);
            ucEmailOperacao.Show(ue, false);
        }

        void ucEmailOperacao_AdicionarAnexo(MailMessage mailMessage)
        {
            string usuarioLogadoId = PageUtils.GetUsuarioLogado(Page).Id.ToString();
            string empresaLogadaId = PageUtils.GetEmpresaLogada(Page).Id.ToString();

            // Holds the uid stored by btnEnviarEmail_Click; the email control calls this method
            // back later for the attachment.
            var reportUid = this.hiddenReportUid.StatelessValue;
            if (!StringUtils.IsEmpty(reportUid.ToString()))
            {
                // The stored PDF bytes are fetched by company, report id and uid.
                byte[] reportLog = ReportLogUtils.GetReportLog(ConvertibleUtils.ToDouble(empresaLogadaId), this.ReportId, reportUid.ToString());
                EmailUtils.AddAttachment(mailMessage, ReportUtils.ReportTitle(this.ReportId), new MemoryStream(reportLog), "application/pdf");
            }
            else
            {
                ReportArgs args = new ReportArgs(Server);
                // Without a query string, no attachment is added.
                if (Request.QueryString.Count > 0)
                {
                    args.UsuarioLogadoId = usuarioLogadoId;
                    args.EmpresaLogadaId = empresaLogadaId;

                    var rep = ReportUtils.GetReportPrepared(this.Request.QueryString, args, false);

                    EmailUtils.AddAttachment(mailMessage, ReportUtils.ReportTitle(this.ReportId), ReportBusinessUtils.ReportToPDFStream(rep), "application/pdf");
                }
            }
        }

        void ucEmailOperacao_EmailFinalizado()
        {
            try
            {
                ucEmailOperacao.Hide();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        void btnImprimir_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Focusing the frame first makes the browser print the iframe content instead of
                // the shell page.
                ControlUtils.Call(String.Format("window.frames[\"{0}\"].focus();", (this.pnlContent.ClientID + "_IFrame")));
                ControlUtils.Call(String.Format("window.frames[\"{0}\"].print();", (this.pnlContent.ClientID + "_IFrame")));
            }
            catch (Exception error)
            {
                ControlUtils.ShowApplicationError(error.Message);
            }
        }

        #endregion

        #region Métodos

        #endregion

        #region Seletores

        /// <summary>
        /// Gives typed access to the page's WMGenericBase master.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }

        #endregion
    }
}
