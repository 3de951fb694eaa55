using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Veltatec.Win.UI.Constants;
using Veltatec.Win.UI.Theme;
using Veltatec.Win.UI.Utils;

namespace Veltatec.Win.UI.Gui.Forms
{
    /// <summary>
    /// Base of the screens: the library font, centring on the owner and shortcut keys that click
    /// buttons.
    /// </summary>
    public class FrmGenerico : Form
    {
        /// <summary>
        /// Key to button map of AddNewActionKey; a key maps to one button, the last one added.
        /// </summary>
        private readonly IDictionary<Keys, (Button Button, bool Consultar)> actionKeys = new Dictionary<Keys, (Button, bool)>();

        /// <summary>
        /// Set by derived forms, before the form loads, to have the default keys of their buttons
        /// registered.
        /// </summary>
        protected bool createDefaultActionsKeys;

        /// <summary>
        /// Colour of the one-pixel frame drawn around the form.
        /// </summary>
        protected Color borderColor = Color.Silver;

        /// <summary>
        /// Whether the form hides the panel behind it while open; derived forms act on it.
        /// </summary>
        [Browsable(false)]
        public bool HideParentPanel { get; set; }

        /// <summary>
        /// Whether derived forms centre themselves when they load.
        /// </summary>
        [Browsable(false)]
        public bool CenterForm { get; set; } = true;

        [Browsable(false)]
        protected VeltatecColorTheme Tema => VeltatecColorThemeEnviroment.Tema;

        /// <summary>
        /// Called with the theme once it has been applied to the form on load.
        /// </summary>
        protected Action<VeltatecColorTheme> AposAplicarTema;

        public FrmGenerico()
        {
            Font = new Font(Consts.FONT_NAME, Consts.CONTENT_FONT_SIZE);
            KeyPreview = true;
            StartPosition = FormStartPosition.CenterParent;
            KeyPress += (sender, e) => OnFormKeyPress(sender, e);
        }

        /// <summary>
        /// Keys typed on the form; Escape closes it with Cancel.
        /// </summary>
        public virtual void OnFormKeyPress(object sender, KeyPressEventArgs e)
            => this.CloseFormWhenEscapeKeyPress(e);

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            using (var pen = new Pen(borderColor))
                e.Graphics.DrawRectangle(pen, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
        }

        protected override void OnLoad(EventArgs e)
        {
            if (createDefaultActionsKeys)
                CreateDefaultActionsKeys();

            VeltatecColorThemeHelper.AplicarTema(this);
            borderColor = Tema.ContentBorderColor;
            AposAplicarTema?.Invoke(Tema);

            base.OnLoad(e);
        }

        /// <summary>
        /// Registers the keys of the form's standard buttons; forms with a button bar override it.
        /// </summary>
        protected virtual void CreateDefaultActionsKeys()
        {
        }

        /// <summary>
        /// The key clicks the button; with consultar the click happens only while the button is
        /// visible and enabled.
        /// </summary>
        protected void AddNewActionKey(Button button, Keys key, bool consultar)
            => actionKeys[key] = (button, consultar);

        /// <summary>
        /// Key given by its name, such as "D1" or "F12".
        /// </summary>
        protected void AddNewActionKey(Button button, string keyName, bool consultar)
            => AddNewActionKey(button, (Keys)Enum.Parse(typeof(Keys), keyName), consultar);

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (actionKeys.TryGetValue(keyData, out var action)
                && (!action.Consultar || (action.Button.Visible && action.Button.Enabled)))
            {
                action.Button.PerformClick();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
