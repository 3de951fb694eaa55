/*
 * Adapts the library's generic lookup form to the PDV. The constructor applies the default icon,
 * the configured font family and the free-text search flag. The lifecycle overrides hide the
 * parent panel while the form is shown and restore it on close. The flag is read from this form's
 * preferences when the form is built and written back when a close goes ahead, so the user's
 * choice carries over to the next opening. The exception helpers log first and then show either a
 * warning or an error.
 */
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.Forms;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Utils;
using Veltatec.Win.UI.Helpers;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelnoDex.PDV.Gui.Forms
{
    public class FrmConsulta<T> : Veltatec.Win.UI.Gui.Forms.FrmConsulta<T> where T : PdvEntity
    {
        /// <summary>
        /// Preference key that the constructor reads and OnFormClosing writes; both must use the
        /// same key for the free-text flag to round-trip.
        /// </summary>
        private const string CONSULTA_POR_TEXTO_LIVRE_SECTION = "ConsultaPorTextoLivre";

        public FrmConsulta()
        {
            Icon = SistemaUtils.GetDefaultIcon();

            createDefaultActionsKeys = true;

            HideParentPanel = SistemaHelper.GetIsFrmFundoVisible();
            IsConsultaPorTextoLivre = GetIsConsultaPorTextoLivre();
            // Only the font family is replaced; each control keeps its current size, and the
            // search label is also made bold.
            Font = new Font(GetFoneName(), Font.Size);
            pnlMain.Font = new Font(GetFoneName(), pnlMain.Font.Size);
            DataGrid.Font = new Font(GetFoneName(), DataGrid.Font.Size);
            DataGridPagination.Font = new Font(GetFoneName(), DataGrid.Font.Size);
            LblPesquisa.Font = new Font(GetFoneName(), LblPesquisa.Font.Size, FontStyle.Bold);
        }


        protected override void Dispose(bool disposing)
        {
            DataGrid?.Dispose();
            base.Dispose(disposing);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (CenterForm)
            {
                PdvControlUtils.CenterForm(this);
            }
        }

        protected override void OnShown(EventArgs e)
        {
            PdvControlUtils.HideParentPanel(this, HideParentPanel);
            base.OnShown(e);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // base.OnFormClosing runs the FormClosing handlers, which may set e.Cancel; the parent
            // panel is restored and the preference saved only when closing goes ahead.
            base.OnFormClosing(e);

            if (!e.Cancel)
            {
                PdvControlUtils.ShowParentPanel(this, HideParentPanel);
                AppConfig.FormPreferences.WriteValue(this, CONSULTA_POR_TEXTO_LIVRE_SECTION, IsConsultaPorTextoLivre);
            }
        }

        protected void ShowWarning(Exception ex)
        {
            LogHelper.GravarLogTask(ex, SistemaLogTipoEnum.Debug);
            this.InvokeIfRequired(form => ControlUtils.ShowWarning(form, ex.Message));
        }

        protected void ShowError(Exception ex)
        {
            GravarLogTask(ex, SistemaLogTipoEnum.Debug);
            this.InvokeIfRequired(form => PdvControlUtils.ShowError(form, ex.Message));
        }

        protected void AnalisarExcecao(Exception ex)
        {
            // Cancellation is dropped silently; InvalidOperationException and its subclasses
            // become warnings; anything else, for example an ArgumentException, is logged and
            // shown as an error.
            if (ex is OperationCanceledException)
                return;

            var iex = ex as InvalidOperationException;

            if (iex != null)
            {
                ShowWarning(iex);
                return;
            }

            ShowError(ex);
        }

        protected void GravarLogTask(Exception ex, SistemaLogTipoEnum tipoLog = SistemaLogTipoEnum.Debug)
        {
            LogHelper.GravarLogTask(ex, tipoLog);
        }

        private bool GetIsConsultaPorTextoLivre()
        {
            try
            {
                var defaultValue = AppConfig.Sistema.IsPesquisaTextoLivre;
                return AppConfig.FormPreferences.ReadValue(this, CONSULTA_POR_TEXTO_LIVRE_SECTION, defaultValue);
            }
            catch
            {
                return false;
            }
        }

        protected string GetFoneName()
        {
            return AppConfig.Preferences.FontName;
        }
    }
}
