/*
 * Base dialog whose layout FrmDialogLayout.Montar assembles from a main panel, a header bar, a
 * content panel and an OK-only bottom bar. Clicking OK sets DialogResult.OK and closes, and the
 * default action keys bind both F12 and Escape to that same button.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Gui.UserControls.Bars;

namespace Veltatec.Win.UI.Gui.Forms
{
    /// <summary>
    /// Dialog with a title bar, a content panel and a single OK button.
    /// </summary>
    public class FrmDialog : FrmGenerico
    {
        protected Panel pnlMain = new Panel();
        protected UcHeaderBar titleBar = new UcHeaderBar();
        protected Panel pnlContent = new Panel();
        protected UcOkBottomBar bottomBar = new UcOkBottomBar();

        [Browsable(false)]
        public PButton BtnOk => bottomBar.GetBtnOk();

        public string Title
        {
            get => titleBar.Title;
            // Sets the window caption and the header bar title to the same text.
            set => Text = titleBar.Title = value;
        }

        public FrmDialog()
        {
            FrmDialogLayout.Montar(this, pnlMain, titleBar, pnlContent, bottomBar);
            BtnOk.Click += BtnOk_Click;
        }

        /// <summary>
        /// Virtual so derived forms can act first; an override that does not call base leaves the
        /// form open.
        /// </summary>
        protected virtual void BtnOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        protected override void CreateDefaultActionsKeys()
        {
            AddNewActionKey(BtnOk, Keys.F12, true);
            AddNewActionKey(BtnOk, Keys.Escape, true);
        }
    }
}
