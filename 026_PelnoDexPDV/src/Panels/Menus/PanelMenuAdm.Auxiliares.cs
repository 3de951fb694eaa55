/*
 * Helpers for the administration menu panel: confirmation dialogs owned by FrmMain, error logging,
 * paying a top-up by cheque, reprinting a looked-up sale and the e-Pharma actions. The four
 * e-Pharma button handlers all go through RunEpharmaClick, so any exception becomes an error
 * message instead of leaving the click handler. EpharmaCancelarVenda splits its failures: an
 * unknown NSU throws, while a refused cancellation comes back as text.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Extensions;
using PelnoDex.PDV.Extensions;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Business.Operacoes.Epharma;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.Epharma;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Forms.Consultas.Venda;
using PelnoDex.PDV.Forms.Pagamento;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Forms.Venda;
using PelnoDex.PDV.Gui.Panels;

namespace PelnoDex.PDV.Panels.Menus
{
    public partial class PanelMenuAdm : PanelGenericoVenda
    {
        private bool ConfirmProcessMessageBoxYesNo(string text) => ConfirmProcessMessageBoxYesNo("Atenção", text);

        /// <summary>
        /// Question icon. ConfirmMessageBoxYesNo is the same dialog with a warning icon and a fixed
        /// title.
        /// </summary>
        private bool ConfirmProcessMessageBoxYesNo(string title, string text)
            => PMessageBox.Show(FrmMain, text, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;

        private bool ConfirmMessageBoxYesNo(string text)
            => PMessageBox.Show(FrmMain, text, "Atenção", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;

        /// <summary>
        /// Only this dialog goes through InvokeIfRequired, so it may be called off the UI thread.
        /// It returns the whole result so that Cancel can be told apart from No.
        /// </summary>
        private DialogResult ConfirmMessageBoxYesNoCancel(string text)
            => FrmMain.InvokeIfRequired(form => PMessageBox.Show(form, text, "Atenção", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question));

        /// <summary>
        /// Writes the error to the system log under the class and method it happened in; the
        /// message is the one shown to the operator.
        /// </summary>
        private static void LogException(Type type, MethodBase method, Exception ex, out string message)
        {
            // The text is built from the exception before it is logged and handed back through
            // message.
            message = ExceptionUtils.GetMessages(ex);
            ex.Log(type, method);
        }

        /// <summary>
        /// The cheque paying a top-up; null when the operator cancels it.
        /// </summary>
        private EfetuaPagamentoBusinessArgs BuildPagamentoCheque(FrmPagamentoCheque frm, decimal valor)
            => frm.EfetuarPagamento(FrmMain, valor, out var args) ? args : null;

        /// <summary>
        /// Reprints of a sale picked from the sales lookup.
        /// </summary>
        private void ReimpressoesClick()
        {
            // The supervisor prompt appears only when the sales setting requires it. A failed or
            // cancelled authentication stops the reprint here.
            if (AppConfig.Venda.IsRequerSenhaSupervisorReimpressoesVenda &&
                !FrmAutenticaPessoa.AutenticarSupervisor("Reimpressões", "Consulta de Vendas", SupervisorCredencialEnum.ReimpressaoVenda))
                return;

            // Nothing is shown when the lookup is cancelled or ends without a sale id.
            if (!FrmVenda.EfetuarConsultaParaReimpressao(out var vendaId) || vendaId == null)
                return;

            FrmPainelImpressoesExtras.MostrarImpresoes(vendaId.Value);
        }

        private void MenuEpharmaClick()
        {
            // The e-Pharma action panel opens relative to its menu button.
            GetPanelEpharmaAcoes().Show(btnMenuEpharma);
        }

        /// <summary>
        /// Cancels the e-Pharma sale and authorization of the transaction with the NSU given;
        /// returns the failure message, or null.
        /// </summary>
        private string EpharmaCancelarVenda(string nsuHost)
        {
            var epharmaTransacao = new EpharmaTransacaoVO();
            // Only the transaction's Id and its sale's Id are loaded.
            var autorizacao = EpharmaBusiness.GetTransacaoAutorizacaoByNSUHost(nsuHost, ExpressionList.New(() => epharmaTransacao.Id, () => epharmaTransacao.Venda.Id));
            // An unknown NSU, or a transaction without a sale, throws instead of returning a
            // message, so RunEpharmaClick shows it as an error.
            if (autorizacao?.Venda?.Id == null)
                throw new InvalidOperationException($"NSU Host '{nsuHost}' inválido.");

            // The out message is returned only when the cancellation fails. Success gives null.
            return CancelarVendaEpharma(nsuHost, autorizacao.Venda, out var msg) ? null : msg;
        }

        private void BtnEpharmaConsultarSaldo_Click(object sender, EventArgs e) => RunEpharmaClick(EpharmaConsultarSaldoClick);

        private void BtnEpharmaConsultarAutorizacao_Click(object sender, EventArgs e) => RunEpharmaClick(EpharmaConsultarAutorizacaoClick);

        private void BtnEpharmaCancelarAutorizacao_Click(object sender, EventArgs e) => RunEpharmaClick(EpharmaCancelarAutorizacaoClick);

        private void BtnEpharmaCancelarVenda_Click(object sender, EventArgs e) => RunEpharmaClick(EpharmaCancelarVendaClick);

        private void RunEpharmaClick(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }
    }
}
