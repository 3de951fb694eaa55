/*
 * Serves as a base form that gives derived forms shared keyboard handling and message-box helpers.
 * The constructor builds the layout with KeyPreview on, so the form sees key presses before its
 * focused control, and then subscribes the key handler. Enter is consumed and the form is passed
 * to ControlUtils.SendTab, while Escape closes the form only while IsEscClose is true. The Show
 * helpers send every message to PMessageBox with a fixed caption and icon, and the exception and
 * stack-trace overloads funnel into the string ShowError.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Veltatec.Win.UI;

namespace PelnoDex.Update.Database.Forms.Generic
{
    public class FrmGeneric : Form
    {
        public bool IsEscClose { get; set; }

        public FrmGeneric()
        {
            InitializeComponent();
            KeyPress += FrmGeneric_OnKeyPress;
            // Escape closes the form by default; a derived form can set this to false to keep the
            // form open on Escape.
            IsEscClose = true;

        }

        public void FrmGeneric_OnKeyPress(Object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 13)
            {
                // Marking the key as handled stops the Enter character from also reaching the
                // focused control.
                e.Handled = true;
                Veltatec.Win.UI.Utils.ControlUtils.SendTab(this);
            }
            else if (e.KeyChar == 27 && IsEscClose)
            {
                e.Handled = true;
                Close();
            }
        }

        protected void ShowWarning(String text)
        {
            Veltatec.Win.UI.Gui.CustomMessageBox.PMessageBox.Show(this, text, "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        protected void ShowInformation(String text)
        {
            Veltatec.Win.UI.Gui.CustomMessageBox.PMessageBox.Show(this, text, "Informação", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        protected void ShowError(String text)
        {
            Veltatec.Win.UI.Gui.CustomMessageBox.PMessageBox.Show(this, text, "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        protected void ShowError(Exception ex)
        {
            ShowError(ex.Message);
        }

        protected void ShowError(String message, String stackTrace)
        {
            // The message and stack trace are joined by a newline into a single text for the error
            // box.
            ShowError(message + Environment.NewLine + stackTrace);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components = null;

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(247, 40);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = Properties.Resources.veltatec_icon_1;
            this.KeyPreview = true;
            this.Name = "FrmGeneric";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FrmGeneric";
            this.ResumeLayout(false);
        }
    }
}
