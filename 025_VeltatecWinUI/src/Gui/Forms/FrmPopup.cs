/*
 * Borderless popup base form: subclasses put their content in pnlContent, above a confirm/cancel
 * bottom bar. New<T> builds a subclass, passing its constructor arguments. When an anchor control
 * is given, the form moves on Load so its top-left corner sits just below that control on screen.
 * ShowDialog<T> positions the form the same way, using the parameterless constructor, then shows
 * it modally and disposes it. The constructor wires Cancel to close with DialogResult.Cancel.
 * Confirm gets no handler here and is exposed to subclasses through BtnConfirmar.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Veltatec.Win.UI.Constants;
using Veltatec.Win.UI.Gui.Forms;
using Veltatec.Win.UI.Gui.UserControls.Bars;

namespace Veltatec.Win.UI.Gui.Forms
{
    public class FrmPopup : FrmGenerico
    {
        protected Panel pnlMain;
        protected Panel pnlContent;
        protected UcConfirmCancelBottomBar bottomBar;

        private IContainer components = null;

        /// <summary>
        /// The caller owns the returned form, which is neither shown nor disposed here. Positioning
        /// waits for Load so it runs only when the form is actually displayed.
        /// </summary>
        public static T New<T>(Control control, params object[] args) where T : FrmPopup
        {
            Type type = typeof(T);
            // Activator picks the constructor whose parameters match args, so args must fit one of
            // T's public constructors.
            T form = (T)Activator.CreateInstance(type, args);
            if (form == null)
            {
                throw (new Exception($"Invalid type: {type.FullName}"));
            }
            form.Load += ((sender, e) =>
            {
                // With no anchor control, the form keeps whatever location it already has.
                if (control == null) return;
                Form frm = (Form)sender;
                Point loc = frm.Location;
                try
                {
                    // If converting the control's origin to screen coordinates throws, the catch
                    // reassigns the location read beforehand, so the form stays put.
                    loc = control.PointToScreen(Point.Empty);
                    // Adding the control's height places the popup directly under it. For example,
                    // a control at screen (200,150) with Height 24 puts the form at (200,174).
                    loc.Y += control.Height;
                    frm.Location = loc;
                }
                catch
                {
                    frm.Location = loc;
                }
            });
            return form;
        }
        /// <summary>
        /// Builds the form through T's parameterless constructor and needs no arguments.
        /// </summary>
        public static DialogResult ShowDialog<T>(Control control) where T : FrmPopup
        {
            Type type = typeof(T);
            T form = (T)type.Assembly.CreateInstance(type.FullName);
            if (form == null)
            {
                throw (new Exception($"Invalid type: {type.FullName}"));
            }
            try
            {
                form.Load += ((sender, e) =>
                {
                    if (control == null) return;
                    Form frm = (Form)sender;
                    Point loc = frm.Location;
                    try
                    {
                        loc = control.PointToScreen(Point.Empty);
                        loc.Y += control.Height;
                        frm.Location = loc;
                    }
                    catch
                    {
                        frm.Location = loc;
                    }
                });
                // Blocks until the form closes. The finally disposes it on every path, so callers
                // get only the DialogResult, not the form's state.
                return form.ShowDialog();
            }
            finally
            {
                form.Dispose();
            }
        }

        /// <summary>
        /// Resolved through bottomBar, so it is usable only after InitializeComponent has created
        /// that bar.
        /// </summary>
        protected Button BtnConfirmar
        {
            get { return bottomBar.GetBtnConfirmar(); }
        }

        protected Button BtnCancelar
        {
            get { return bottomBar.GetBtnCancelar(); }
        }


        public FrmPopup()
        {
            InitializeComponent();
            // The order matters: InitComponent reaches bottomBar through BtnCancelar, and
            // bottomBar is null until InitializeComponent runs.
            InitComponent();
        }

        private void InitComponent()
        {
            BtnCancelar.Click += new EventHandler(BtnCancelar_Click);
        }

        private void BtnCancelar_Click(object sender, EventArgs e)
        {
            // The result is set before closing so a ShowDialog caller receives Cancel.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// pnlMain fills the form inside a 1-pixel padding and bottomBar docks to its bottom.
        /// pnlContent is added first, so the bar is docked before it and the content fills the
        /// remaining space.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlMain = new Panel();
            this.bottomBar = new UcConfirmCancelBottomBar();
            this.pnlContent = new Panel();
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.pnlContent);
            this.pnlMain.Controls.Add(this.bottomBar);
            this.pnlMain.Dock = DockStyle.Fill;
            this.pnlMain.Location = new Point(1, 1);
            this.pnlMain.Margin = new Padding(0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Padding = new Padding(10);
            this.pnlMain.Size = new Size(491, 258);
            this.pnlMain.TabIndex = 2;
            // 
            // bottomBar
            // 
            this.bottomBar.Dock = DockStyle.Bottom;
            this.bottomBar.Location = new Point(10, 202);
            this.bottomBar.Margin = new Padding(0);
            this.bottomBar.Name = "bottomBar";
            this.bottomBar.TabIndex = 1;
            // 
            // pnlContent
            // 
            this.pnlContent.Dock = DockStyle.Fill;
            this.pnlContent.Location = new Point(10, 10);
            this.pnlContent.Margin = new Padding(0);
            this.pnlContent.Name = "pnlContent";
            this.pnlContent.Size = new Size(471, 192);
            this.pnlContent.TabIndex = 0;
            // 
            // FrmPopup
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.ClientSize = new Size(493, 260);
            this.Controls.Add(this.pnlMain);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "FrmPopup";
            this.Padding = new Padding(1);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
