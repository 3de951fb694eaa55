/*
 * Base dialog laid out by FrmDialogLayout.Montar with a header bar, a content panel and a
 * Confirmar/Cancelar bottom bar. Only Cancelar is wired here, closing with DialogResult.Cancel;
 * this class gives Confirmar no handler, so a derived form attaches one and sets the result
 * itself. F12 is bound to Confirmar and Escape to Cancelar.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Constants;
using Veltatec.Win.UI.Gui.UserControls.Bars;

namespace Veltatec.Win.UI.Gui.Forms
{
    /// <summary>
    /// Dialog with a title bar, a content panel and Confirmar/Cancelar buttons. Confirmar is left
    /// to the derived form; Cancelar closes with Cancel.
    /// </summary>
    public class FrmDialogConfirm : FrmGenerico
    {
        /// <summary>
        /// A const, so its value is copied from Consts.CONTENT_FONT_SIZE at compile time.
        /// </summary>
        public const float CONTENT_FONT_SIZE = Consts.CONTENT_FONT_SIZE;

        protected Panel pnlMain = new Panel();
        protected UcHeaderBar titleBar = new UcHeaderBar();
        protected Panel pnlContent = new Panel();
        protected UcConfirmCancelBottomBar bottomBar = new UcConfirmCancelBottomBar();

        [Browsable(false)]
        public PButton BtnConfirmar => bottomBar.GetBtnConfirmar();

        [Browsable(false)]
        public PButton BtnCancelar => bottomBar.GetBtnCancelar();

        public string Title
        {
            get => titleBar.Title;
            // Sets the window caption and the header bar title to the same text.
            set => Text = titleBar.Title = value;
        }

        public FrmDialogConfirm()
        {
            FrmDialogLayout.Montar(this, pnlMain, titleBar, pnlContent, bottomBar);
            BtnCancelar.Click += BtnCancelar_Click;
        }

        private void BtnCancelar_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void CreateDefaultActionsKeys()
        {
            AddNewActionKey(BtnConfirmar, Keys.F12, true);
            AddNewActionKey(BtnCancelar, Keys.Escape, true);
        }
    }
}
