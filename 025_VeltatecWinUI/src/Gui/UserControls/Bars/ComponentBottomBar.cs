/*
 * Provides a form's bottom button bar: a four-column table with a filling flow area on the left
 * and three fixed designer buttons (button1–button3) on the right. Callers push extra PButtons and
 * spacer controls into the flow area through AddButton and AddSeparator. Setting ColorTheme walks
 * every nested control and recolours each flat PButton with colours taken from GetTheme, which
 * prefers the environment-wide theme over the one built from ColorTheme. The Paint handler on
 * pnlButtons draws a silver top border while ShowBorder is true.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Enums;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.UserControls.Bars;
using Veltatec.Win.UI.Theme;
using Veltatec.Win.UI.Utils;

namespace Veltatec.Win.UI.Gui.UserControls.Bars
{
    public class ComponentBottomBar : UserControl, IComponentBottomBar
    {
        #region Const Fields

        /// <summary>
        /// Width in pixels given to every button passed to AddButton; the height is copied from
        /// button1 instead, so added buttons line up with the designer row.
        /// </summary>
        protected const int WIDTH = 122;

        #endregion

        #region Private Fields

        /// <summary>
        /// Cached theme. SetColorTheme builds it from the enum, but GetTheme overwrites it with the
        /// environment theme whenever that can be read, so the enum-built value only survives when
        /// that read throws.
        /// </summary>
        private VeltatecColorTheme theme;

        #endregion

        #region Properties

        public ColorThemeEnum ColorTheme
        {
            get => colorThemeEnum;
            set => SetColorTheme(value);
        }

        /// <summary>
        /// Only read by PnlButtons_Paint, and the setter does not invalidate, so a change shows on
        /// the next repaint.
        /// </summary>
        public bool ShowBorder
        {
            get => showBorder;
            set => SetShowBorder(value);
        }

        /// <summary>
        /// Reads and writes pnlButtons.Padding; its designer value of 10 at the top leaves room
        /// above the buttons for the border line.
        /// </summary>
        public Padding ButtonPadding
        {
            get => GetButtonPadding();
            set => SetButtonPadding(value);
        }

        #endregion

        #region Private Fields

        private bool showBorder = true;

        private ColorThemeEnum colorThemeEnum = ColorThemeEnum.Black;

        #endregion

        #region Constructor

        public ComponentBottomBar()
        {
            InitializeComponent();
            // Right-to-left flow plus BringToFront (index 0) in AddButton and AddSeparator puts
            // each new item at the right edge of the flow area, next to button1, shifting earlier
            // items left.
            pnlContent.FlowDirection = FlowDirection.RightToLeft;
        }

        #endregion

        #region Public Methods

        public virtual void AddButton(PButton button)
        {
            if (pnlContent is null)
            {
                return;
            }

            // A 5 px left margin is the gap between consecutive added buttons.
            button.Margin = new Padding(5, 0, 0, 0);
            button.Width = WIDTH;
            button.Height = button1.Height;
            pnlContent.Controls.Add(button);
            button.BringToFront();

            // Recolours right away so buttons added after ColorTheme was set still match the
            // theme.
            AtualizarTemaBotao(button);
        }

        public void AddSeparator(int width)
        {
            // A blank Control used only for its width, as a horizontal gap; with zero margin the
            // gap equals width exactly.
            var lblSeparator = new Control()
            {
                Margin = new Padding(0),
                Width = width
            };

            pnlContent.Controls.Add(lblSeparator);
            lblSeparator.BringToFront();
        }

        public void ConfigureButton(PButton button)
        {
            VeltatecColorThemeHelper.AplicarTemaBotao(button);
        }

        /// <summary>
        /// A null image, as returned by the GetImgBtn* helpers when a resource can't be read,
        /// leaves the button without an image.
        /// </summary>
        protected void ConfigureButton(PButton button, Bitmap image)
        {
            ConfigureButton(button);
            if (image != null)
            {
                button.SetImage(image);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Recolours a single flat PButton, using the same rules as AtualizarTema.
        /// </summary>
        private void AtualizarTemaBotao(PButton button)
        {
            // Only flat buttons are recoloured; any other style is left as it is.
            if (button.FlatStyle != FlatStyle.Flat)
            {
                return;
            }

            var theme = GetTheme();
            button.FlatAppearance.MouseOverBackColor = theme.ButtonMouseOverBackColor;
            // The checked state uses the same colour as hover.
            button.FlatAppearance.CheckedBackColor = theme.ButtonMouseOverBackColor;

            if (button.Image != null)
            {
                button.Image = ControlUtils.ApplyColorSubstitution(button.Image, theme.ContentBorderColor);
            }
        }

        /// <summary>
        /// Recurses into containers that have children, but never into a PButton's own children.
        /// </summary>
        private void AtualizarTema(Control container)
        {
            foreach (Control control in container.Controls)
            {
                if (control is PButton button)
                {
                    AtualizarTemaBotao(button);
                }
                else
                {
                    if (control.Controls.Count > 0)
                    {
                        AtualizarTema(control);
                    }
                }
            }
        }

        #endregion

        #region Property Setters

        private void SetColorTheme(ColorThemeEnum value)
        {
            colorThemeEnum = value;
            theme = new VeltatecColorTheme(value);
            // Runs after the theme field is replaced, though AtualizarTemaBotao reads colours
            // through GetTheme.
            AtualizarTema(this);
        }

        private void SetShowBorder(bool value)
        {
            showBorder = value;
        }

        private Padding GetButtonPadding()
        {
            return pnlButtons == null ? Padding.Empty : pnlButtons.Padding;
        }

        private void SetButtonPadding(Padding value)
        {
            if (pnlButtons != null)
            {
                pnlButtons.Padding = value;
            }
        }

        #endregion

        #region Events

        private void PnlButtons_Paint(object sender, PaintEventArgs e)
        {
            if (showBorder)
            {
                ((Control)sender).DrawTopLine(e.Graphics, Color.Silver, 2f);
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Any exception while reading the resource yields null instead of propagating.
        /// </summary>
        protected Bitmap GetImgBtnConfirmar()
        {
            try
            {
                return Properties.Resources.ImgBtnConfirmar;
            }
            catch
            {
                return null;
            }
        }

        protected Bitmap GetImgBtnCancelar()
        {
            try
            {
                return Properties.Resources.ImgBtnCancelar;
            }
            catch
            {
                return null;
            }
        }

        protected Bitmap GetImgBtnVoltar()
        {
            try
            {
                return Properties.Resources.ImgBtnVoltar;
            }
            catch
            {
                return null;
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

        #region Theme

        /// <summary>
        /// Obtém o tema atual.
        /// </summary>
        private VeltatecColorTheme GetTheme()
        {
            // The prior value is kept so a failed read of the environment theme leaves the cached
            // theme unchanged.
            var currentTheme = theme;

            try
            {
                theme = VeltatecColorThemeEnviroment.Tema;
            }
            catch
            {
                theme = currentTheme;
            }

            return theme;
        }

        #endregion

        #region Generated by Designer

        private IContainer components = null;
        private TableLayoutPanel pnlButtons;
        protected PButton button1;
        protected PButton button2;
        protected PButton button3;
        private System.Windows.Forms.FlowLayoutPanel pnlContent;

        private void InitializeComponent()
        {
            pnlButtons = new TableLayoutPanel();
            pnlContent = new System.Windows.Forms.FlowLayoutPanel();
            button3 = new PButton();
            button2 = new PButton();
            button1 = new PButton();
            pnlButtons.SuspendLayout();
            SuspendLayout();
            // 
            // pnlButtons
            // 
            pnlButtons.AutoSize = true;
            pnlButtons.ColumnCount = 4;
            pnlButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlButtons.ColumnStyles.Add(new ColumnStyle());
            pnlButtons.ColumnStyles.Add(new ColumnStyle());
            pnlButtons.ColumnStyles.Add(new ColumnStyle());
            pnlButtons.Controls.Add(pnlContent, 0, 0);
            pnlButtons.Controls.Add(button3, 3, 0);
            pnlButtons.Controls.Add(button2, 2, 0);
            pnlButtons.Controls.Add(button1, 1, 0);
            pnlButtons.Dock = DockStyle.Fill;
            pnlButtons.Location = new Point(0, 0);
            pnlButtons.Margin = new Padding(0);
            pnlButtons.Name = "pnlButtons";
            pnlButtons.Padding = new Padding(0, 10, 0, 0);
            pnlButtons.RowCount = 1;
            pnlButtons.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlButtons.Size = new Size(459, 46);
            pnlButtons.TabIndex = 2;
            pnlButtons.Paint += PnlButtons_Paint;
            // 
            // pnlContent
            // 
            pnlContent.Dock = DockStyle.Fill;
            pnlContent.Location = new Point(0, 10);
            pnlContent.Margin = new Padding(0, 0, 5, 0);
            pnlContent.Name = "pnlContent";
            pnlContent.Size = new Size(229, 36);
            pnlContent.TabIndex = 3;
            // 
            // button3
            // 
            button3.Dock = DockStyle.Fill;
            button3.Location = new Point(384, 10);
            button3.Margin = new Padding(0);
            button3.Name = "button3";
            button3.Size = new Size(75, 36);
            button3.TabIndex = 2;
            button3.Text = "button3";
            button3.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            button2.Dock = DockStyle.Fill;
            button2.Location = new Point(309, 10);
            button2.Margin = new Padding(0);
            button2.Name = "button2";
            button2.Size = new Size(75, 36);
            button2.TabIndex = 1;
            button2.Text = "button2";
            button2.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            button1.Dock = DockStyle.Fill;
            button1.Location = new Point(234, 10);
            button1.Margin = new Padding(0);
            button1.Name = "button1";
            button1.Size = new Size(75, 36);
            button1.TabIndex = 0;
            button1.Text = "button1";
            button1.UseVisualStyleBackColor = true;
            // 
            // ComponentBottomBar
            // 
            Controls.Add(pnlButtons);
            Name = "ComponentBottomBar";
            Size = new Size(459, 46);
            pnlButtons.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
