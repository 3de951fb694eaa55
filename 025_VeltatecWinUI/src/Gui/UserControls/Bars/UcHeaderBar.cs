/*
 * Draws a custom title bar: a title label plus minimize, maximize and close buttons in a
 * five-column table, the title column taking the spare width. A left mouse-down on the title or on
 * empty bar space releases capture and sends the parent form a caption mouse-down, letting Windows
 * run its own window drag. Each button acts on the form found with FindForm, raising
 * MinimizeClick, MaximizeClick or CloseClick before changing the form, and the Perform* methods
 * run the same handlers. SetColorTheme paints the bar and buttons from the theme and gives the
 * close button a red hover. The constructor builds 20x20 white icons from resources and shows only
 * the close button by default.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Veltatec.Win.UI.Enums;
using Veltatec.Win.UI.Theme;
using Veltatec.Win.UI.Utils;

namespace Veltatec.Win.UI.Gui.UserControls.Bars
{
    public class UcHeaderBar : UserControl, IComponentTitleBar
    {
        /// <summary>
        /// WM_NCLBUTTONDOWN with HT_CAPTION makes Windows treat the click as on the form's caption,
        /// which starts its native move loop.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;

        public const int HT_CAPTION = 0x2;

        public const int WM_LBUTTONDOWN = 0x0201;

        #region Private Fields

        /// <summary>
        /// Backing fields; the setters for the three box flags also toggle the matching button's
        /// visibility.
        /// </summary>
        private bool closeBox;

        private bool maximizeBox;

        private bool minimizeBox;

        private bool moveParentForm;

        #endregion

        #region Private Readonly Fields

        /// <summary>
        /// Both maximize-button images are kept so BtnMaximizar_Click can swap them as the window
        /// state changes.
        /// </summary>
        private readonly Bitmap imgMaximizar;

        private readonly Bitmap imgRestaurar;

        #endregion

        #region Public Events

        /// <summary>
        /// Raised from LblTitle_Click with the label as sender.
        /// </summary>
        public event EventHandler Click;

        #endregion

        #region Public Properties

        [Category("Appearance")]
        public string Title
        {
            get => lblTitle.Text;
            set => lblTitle.Text = value;
        }

        [Category("Appearance")]
        public new Color ForeColor
        {
            get => lblTitle.ForeColor;
            set => lblTitle.ForeColor = value;
        }

        [Category("Appearance")]
        public bool CloseBox
        {
            get => closeBox;
            set => SetCloseBox(value);
        }

        [Category("Appearance")]
        public bool MaximizeBox
        {
            get => maximizeBox;
            set => SetMaximizeBox(value);
        }


        [Category("Appearance")]
        public bool MinimizeBox
        {
            get => minimizeBox;
            set => SetMinimizeBox(value);
        }

        [Category("Appearance")]
        public bool MoveParentForm
        {
            get => moveParentForm;
            set => SetMoveParentForm(value);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Stretches the source onto a new 20x20 bitmap, whatever its aspect ratio, then returns
        /// ControlUtils.ApplyColorSubstitution of it with white, so every icon shares one size and
        /// colour.
        /// </summary>
        private Bitmap ResizeBitmap(Bitmap bmp)
        {
            var newBitmap = new Bitmap(20, 20);
            using (var g = Graphics.FromImage(newBitmap))
            {
                g.DrawImage(bmp, 0, 0, 20, 20);
            }

            return ControlUtils.ApplyColorSubstitution(newBitmap, Color.White);
        }

        private void SetCloseBox(bool value)
        {
            closeBox = value;
            btnFechar.Visible = closeBox;
        }

        private void SetMaximizeBox(bool value)
        {
            maximizeBox = value;
            btnMaximizar.Visible = maximizeBox;
        }

        private void SetMinimizeBox(bool value)
        {
            minimizeBox = value;
            btnMinimizar.Visible = minimizeBox;
        }

        private void SetMoveParentForm(bool value)
        {
            moveParentForm = value;
        }

        #endregion

        #region Public Properties

        [Category("Appearance")]
        public ColorThemeEnum ColorTheme
        {
            get => colorThemeEnum;
            set => SetColorTheme(value);
        }

        #endregion

        #region Private Fields

        private ColorThemeEnum colorThemeEnum;

        #endregion

        #region Constructor

        public UcHeaderBar()
        {
            InitializeComponent();

            // Later replaced by SetColorTheme with the theme's HeaderBarBackColor.
            BackColor = Color.Black;
            lblTitle.ForeColor = Color.White;

            imgMaximizar = ResizeBitmap(Properties.Resources.ImgBtnMaximizar);
            imgRestaurar = ResizeBitmap(Properties.Resources.ImgBtnRestaurar);

            // Text is cleared so only the image shows; the designer texts "X", "|" and "_" stand
            // in where no image is set.
            btnFechar.Text = string.Empty;
            btnFechar.Image = ResizeBitmap(Properties.Resources.ImgBtnFechar);
            btnFechar.ImageAlign = ContentAlignment.MiddleCenter;

            btnMaximizar.Text = string.Empty;
            btnMaximizar.Image = imgMaximizar;
            btnMaximizar.ImageAlign = ContentAlignment.MiddleCenter;

            btnMinimizar.Text = string.Empty;
            btnMinimizar.Image = ResizeBitmap(Properties.Resources.ImgBtnMinimizar);
            btnMinimizar.ImageAlign = ContentAlignment.MiddleCenter;

            // Theme first, then defaults: close visible, maximize and minimize hidden, dragging
            // on.
            SetColorTheme(ColorThemeEnum.Black);

            // Nota, as propriedades MaximizeBox e MinimizeBox esconde os respectivos botões do formulário
            CloseBox = true;
            MaximizeBox = false;
            MinimizeBox = false;
            MoveParentForm = true;
        }

        #endregion

        #region Windows Event Handlers

        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        private static extern bool ReleaseCapture();

        //---------------------------------------------------------------------

        private void LblTitle_MouseDown(object sender, MouseEventArgs e)
        {
            // Also wired to pnlLayout.MouseDown, so empty bar space drags too. Releasing the mouse
            // capture the control took on mouse-down lets the form's non-client handling take over
            // the drag.
            if (e.Button == MouseButtons.Left && MoveParentForm)
            {
                ReleaseCapture();
                var form = FindForm();
                if (form != null)
                {
                    SendMessage(form.Handle, WM_NCLBUTTONDOWN, UcHeaderBar.HT_CAPTION, 0);
                }
            }
        }

        //---------------------------------------------------------------------

        private void BtnFechar_Click(object sender, EventArgs e)
        {
            // CloseClick is raised while the form is still open; setting DialogResult to Cancel
            // first means a ShowDialog caller gets Cancel.
            var form = FindForm();
            if (form != null)
            {
                CloseClick?.Invoke(this, EventArgs.Empty);
                form.DialogResult = DialogResult.Cancel;
                form.Close();
            }
        }

        //---------------------------------------------------------------------

        private void BtnMaximizar_Click(object sender, EventArgs e)
        {
            // The event fires before the state changes, so handlers see the old WindowState. The
            // icon shown is the action the next click performs: restore while maximized, maximize
            // otherwise.
            var form = FindForm();
            if (form != null)
            {
                MaximizeClick?.Invoke(this, EventArgs.Empty);
                if (form.WindowState == FormWindowState.Maximized)
                {
                    form.WindowState = FormWindowState.Normal;
                    btnMaximizar.Image = imgMaximizar;
                }
                else
                {
                    form.WindowState = FormWindowState.Maximized;
                    btnMaximizar.Image = imgRestaurar;
                }
            }
        }

        //---------------------------------------------------------------------

        private void BtnMinimizar_Click(object sender, EventArgs e)
        {
            // Handlers run before the form is minimized; nothing happens when there is no parent
            // form.
            var form = FindForm();
            if (form != null)
            {
                MinimizeClick?.Invoke(this, EventArgs.Empty);
                form.WindowState = FormWindowState.Minimized;
            }
        }

        #endregion

        #region Inherited Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Generated by Designer

        private IContainer components = null;
        private Label lblTitle;
        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private System.Windows.Forms.Button btnFechar;
        private System.Windows.Forms.Button btnMaximizar;
        private System.Windows.Forms.Button btnMinimizar;

        private void InitializeComponent()
        {
            lblTitle = new Label();
            pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            btnMinimizar = new System.Windows.Forms.Button();
            btnMaximizar = new System.Windows.Forms.Button();
            btnFechar = new System.Windows.Forms.Button();
            pnlLayout.SuspendLayout();
            SuspendLayout();
            // 
            // lblTitle
            // 
            lblTitle.AutoSize = true;
            lblTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            lblTitle.Location = new Point(0, 0);
            lblTitle.Margin = new System.Windows.Forms.Padding(0);
            lblTitle.Name = "lblTitle";
            lblTitle.Size = new Size(37, 32);
            lblTitle.TabIndex = 0;
            lblTitle.Text = "TITLE";
            lblTitle.TextAlign = ContentAlignment.MiddleLeft;
            lblTitle.Click += LblTitle_Click;
            lblTitle.MouseDown += LblTitle_MouseDown;
            // 
            // pnlLayout
            // 
            pnlLayout.BackColor = System.Drawing.Color.Transparent;
            pnlLayout.ColumnCount = 5;
            pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            pnlLayout.Controls.Add(lblTitle, 0, 0);
            pnlLayout.Controls.Add(btnMinimizar, 2, 0);
            pnlLayout.Controls.Add(btnMaximizar, 3, 0);
            pnlLayout.Controls.Add(btnFechar, 4, 0);
            pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlLayout.Location = new System.Drawing.Point(0, 0);
            pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            pnlLayout.Name = "pnlLayout";
            pnlLayout.RowCount = 1;
            pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            pnlLayout.Size = new System.Drawing.Size(429, 32);
            pnlLayout.TabIndex = 2;
            pnlLayout.MouseDown += LblTitle_MouseDown;
            // 
            // btnMinimizar
            // 
            btnMinimizar.Dock = System.Windows.Forms.DockStyle.Right;
            btnMinimizar.FlatAppearance.BorderSize = 0;
            btnMinimizar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnMinimizar.Location = new System.Drawing.Point(309, 0);
            btnMinimizar.Margin = new System.Windows.Forms.Padding(0);
            btnMinimizar.Name = "btnMinimizar";
            btnMinimizar.Size = new System.Drawing.Size(40, 32);
            btnMinimizar.TabIndex = 1;
            btnMinimizar.TabStop = false;
            btnMinimizar.Text = "_";
            btnMinimizar.UseVisualStyleBackColor = true;
            btnMinimizar.Click += BtnMinimizar_Click;
            // 
            // btnMaximizar
            // 
            btnMaximizar.Dock = System.Windows.Forms.DockStyle.Right;
            btnMaximizar.FlatAppearance.BorderSize = 0;
            btnMaximizar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnMaximizar.Location = new System.Drawing.Point(349, 0);
            btnMaximizar.Margin = new System.Windows.Forms.Padding(0);
            btnMaximizar.Name = "btnMaximizar";
            btnMaximizar.Size = new System.Drawing.Size(40, 32);
            btnMaximizar.TabIndex = 2;
            btnMaximizar.TabStop = false;
            btnMaximizar.Text = "|";
            btnMaximizar.UseVisualStyleBackColor = true;
            btnMaximizar.Click += BtnMaximizar_Click;
            // 
            // btnFechar
            // 
            btnFechar.Dock = System.Windows.Forms.DockStyle.Right;
            btnFechar.FlatAppearance.BorderSize = 0;
            btnFechar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnFechar.Location = new System.Drawing.Point(389, 0);
            btnFechar.Margin = new System.Windows.Forms.Padding(0);
            btnFechar.Name = "btnFechar";
            btnFechar.Size = new System.Drawing.Size(40, 32);
            btnFechar.TabIndex = 3;
            btnFechar.TabStop = false;
            btnFechar.Text = "X";
            btnFechar.UseVisualStyleBackColor = true;
            btnFechar.Click += BtnFechar_Click;
            // 
            // UcHeaderBar
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(pnlLayout);
            Margin = new System.Windows.Forms.Padding(0);
            Name = "UcHeaderBar";
            Size = new Size(429, 32);
            Tag = "1";
            pnlLayout.ResumeLayout(false);
            pnlLayout.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
        #region Events

        /// <summary>
        /// Raised only when FindForm finds a parent form.
        /// </summary>
        public event EventHandler<EventArgs> MaximizeClick;
        public event EventHandler<EventArgs> MinimizeClick;
        public event EventHandler<EventArgs> CloseClick;

        /// <summary>
        /// Gerencia o evento de clique no título.
        /// </summary>
        private void LblTitle_Click(object sender, EventArgs e)
        {
            Click?.Invoke(sender, e);
        }

        #endregion


        #region Interface Implementation

        /// <summary>
        /// Runs the same handler as a real click, with the button as sender, so events, form
        /// changes and icon swaps match.
        /// </summary>
        public void PerformMaximizeClick()
        {
            BtnMaximizar_Click(btnMaximizar, EventArgs.Empty);
        }

        public void PerformMinimizeClick()
        {
            BtnMinimizar_Click(btnMinimizar, EventArgs.Empty);
        }

        public void PerformCloseClick()
        {
            BtnFechar_Click(btnFechar, EventArgs.Empty);
        }

        /// <summary>
        /// Exposes the close button itself, for example so a caller can change it.
        /// </summary>
        public Button GetCloseButton() => btnFechar;

        #endregion

        /// <summary>
        /// The close button's hover and checked colours are first copied from the minimize button,
        /// then set to red unless the header is already red, in which case red would not stand out.
        /// </summary>
        private void SetColorTheme(ColorThemeEnum colorThemeEnum)
        {
            this.colorThemeEnum = colorThemeEnum;
            var theme = new VeltatecColorTheme(colorThemeEnum);

            BackColor = theme.HeaderBarBackColor;

            btnFechar.BackColor = theme.HeaderBarBackColor;
            btnMaximizar.BackColor = theme.HeaderBarBackColor;
            btnMinimizar.BackColor = theme.HeaderBarBackColor;

            btnFechar.FlatAppearance.MouseOverBackColor = btnMinimizar.FlatAppearance.MouseOverBackColor;
            btnFechar.FlatAppearance.CheckedBackColor = btnMinimizar.FlatAppearance.CheckedBackColor;

            if (theme.HeaderBarBackColor != Color.Red)
            {
                btnFechar.FlatAppearance.MouseOverBackColor = Color.Red;
                btnFechar.FlatAppearance.CheckedBackColor = Color.Red;
            }

            // The font is set on the layout panel; child controls without their own font inherit
            // it, including the title label.
            pnlLayout.Font = new Font(Font.Name, 9.75f, FontStyle.Bold);
        }
    }
}
