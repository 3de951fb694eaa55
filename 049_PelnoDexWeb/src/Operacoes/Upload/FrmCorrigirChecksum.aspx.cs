/*
 * Shows how many stored files exist and how many lack a checksum, and lets the user recompute
 * checksums. Page_Load wires the back button, fills both counts and attaches the correction
 * button's handler. The click asks for confirmation, and the Yes/No answer comes back through the
 * CorrigirChecksum direct method. The checkbox picks the scope: every file when checked, otherwise
 * only files missing a checksum.
 */
using Veltatec.Base.Utils;
using Ext.Net;
using PelnoDex.Business.Utils;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;
using System.Web.UI;

namespace PelnoDex.Web.Operacoes.Upload
{
    public partial class FrmCorrigirChecksum : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                AtualizarInformacoes();

                btnCorrigirChecksum.DirectEvents.Click.Event += btnCorrigirChecksum_Click;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void AtualizarInformacoes()
        {
            lblTotalArquivos.Text = FormaterUtils.FormatInteger(ChecksumUtils.TotalArquivos());
            lblArquivosFaltandoChecksum.Text = FormaterUtils.FormatInteger(ChecksumUtils.TotalArquivosSemCheckSum());
        }

        private void btnCorrigirChecksum_Click(object sender, DirectEventArgs e)
        {
            string msg;
            if (chkCorrigirTodos.Checked)
            {
                msg = "Todos os arquivos serão verificados, esse processo pode levar muito tempo. Deseja continuar?";
            }
            else
            {
                msg = "Todos os aquivos que não possuem checksum serão corrigidos, esse processo pode levar algum tempo. Deseja continuar?";
            }

            // No correction happens here; the answer arrives later as the boolean argument of
            // CorrigirChecksum.
            MessageUtils.ConfirmYesNo("Atenção", msg, CorrigirChecksum);
        }

        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Upload", ShowMask =true )]
        public void CorrigirChecksum(bool result)
        {
            try
            {
                // A No answer returns at once, so the counts are not refreshed.
                if (!result) return;

                // The argument is negated: an unchecked box passes true, which limits the run to
                // files without a checksum, as the confirmation text says.
                var qtdCorrigido =  ChecksumUtils.CorrigirChecksumAll(!chkCorrigirTodos.Checked);

                ControlUtils.ShowNotification($"{qtdCorrigido} arquivo(s) corrigido(s).", Icon.Accept);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }

            // Runs after success or a caught error, so the labels show the current state either
            // way.
            AtualizarInformacoes();
        }

        public new PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master;
            }
        }
    }
}
