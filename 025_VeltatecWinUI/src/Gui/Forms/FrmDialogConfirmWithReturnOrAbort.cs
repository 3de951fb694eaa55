/*
 * Base dialog with a header bar, a content panel and a bottom bar of Confirmar, Voltar and
 * Abortar, assembled by FrmDialogLayout.Montar. Voltar and Abortar go through Fechar, so
 * ShowDialog returns Cancel or Abort; Confirmar gets no handler here. F12 maps to Confirmar and
 * Escape to Voltar, so Escape goes back rather than aborting, and Abortar has no key.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Gui.UserControls.Bars;

namespace Veltatec.Win.UI.Gui.Forms
{
    /// <summary>
    /// Dialog with Confirmar, Voltar and Abortar. Confirmar is left to the derived form; Voltar
    /// closes with Cancel and Abortar with Abort.
    /// </summary>
    public class FrmDialogConfirmWithReturnOrAbort : FrmGenerico
    {
        protected Panel pnlMain = new Panel();
        protected UcHeaderBar titleBar = new UcHeaderBar();
        protected Panel pnlContent = new Panel();
        protected UcConfirmReturnAbortBottomBar bottomBar = new UcConfirmReturnAbortBottomBar();

        [Browsable(false)]
        public PButton BtnConfirmar => bottomBar.GetBtnConfirmar();

        [Browsable(false)]
        public PButton BtnVoltar => bottomBar.GetBtnVoltar();

        [Browsable(false)]
        public PButton BtnAbortar => bottomBar.GetBtnAbortar();

        public string Title
        {
            get => titleBar.Title;
            set => Text = titleBar.Title = value;
        }

        public FrmDialogConfirmWithReturnOrAbort()
        {
            FrmDialogLayout.Montar(this, pnlMain, titleBar, pnlContent, bottomBar);
            BtnVoltar.Click += (sender, e) => Fechar(DialogResult.Cancel);
            BtnAbortar.Click += (sender, e) => Fechar(DialogResult.Abort);
        }

        private void Fechar(DialogResult dialogResult)
        {
            // Set before Close because ShowDialog returns whatever DialogResult holds when the
            // form closes.
            DialogResult = dialogResult;
            Close();
        }

        protected override void CreateDefaultActionsKeys()
        {
            AddNewActionKey(BtnConfirmar, Keys.F12, true);
            AddNewActionKey(BtnVoltar, Keys.Escape, true);
        }
    }
}
