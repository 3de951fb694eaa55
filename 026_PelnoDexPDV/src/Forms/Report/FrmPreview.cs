/*
 * Opens a borderless modal window for a report, sized to match its owner. Escape closes it.
 * KeyPreview lets the form see the key before any focused child control. Both Show overloads
 * create, show and dispose the form within one call.
 */
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Sistema;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Veltatec.Win.UI.Utils;

namespace PelnoDex.PDV.Forms.Report
{
    public class FrmPreview : FrmGenerico
    {
        private readonly FastReport.Report report;
        private IContainer components = null;

        public static void Show(FastReport.Report report)
        {
            // Uses the main form as owner and size reference.
            Show(Global.FrmMain, report);
        }

        /// <summary>
        /// The owner must be non-null, because its Height and Width are read before the dialog
        /// opens.
        /// </summary>
        public static void Show(Form owner, FastReport.Report report)
        {
            using (var frm = new FrmPreview(report))
            {
                // Copies the owner's size; with CenterParent, the preview then covers the owner
                // exactly.
                frm.Height = owner.Height;
                frm.Width = owner.Width;
                frm.ShowDialog(owner);
            }
        }

        public FrmPreview(FastReport.Report report)
            : this()
        {
            this.report = report;
        }

        public FrmPreview()
        {
            InitializeComponent();
        }

        private void FrmPreview_Shown(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception exc)
            {
                ControlUtils.ShowError(this, exc);
            }
        }

        private void FrmPreview_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Handled stops Escape from going further once the form closes itself.
                if (e.KeyCode == Keys.Escape)
                {
                    e.Handled = true;
                    this.Close();
                }
            }
            catch (Exception exc)
            {
                ControlUtils.ShowError(this, exc);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FrmPreview
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 450);
            this.FormBorderStyle = FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "FrmPreview";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "FrmFastReportPreview";
            this.Shown += new EventHandler(this.FrmPreview_Shown);
            this.KeyDown += new KeyEventHandler(this.FrmPreview_KeyDown);
            this.ResumeLayout(false);
        }
    }
}
