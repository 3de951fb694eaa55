/*
 * Base for loading indicators. Subclasses register their labels with SetLblTitle and
 * SetLblMessage, and Title and ShowMessage then write to them through InvokeIfRequired, so the
 * text goes to the control's own thread. With no label registered, these calls change nothing.
 */
using System;
using System.Windows.Forms;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.Controls;

namespace Veltatec.Win.UI.Gui.UserControls.Loaders
{
    public class Loader : UserControl, ILoader
    {
        private Label _lblTitle;
        private Label _lblMessage;

        public virtual void Title(string title)
            => _lblTitle?.InvokeIfRequired(control => control.Text = title);

        public void ShowMessage() => ShowMessage(string.Empty);

        public virtual void ShowMessage(string msg)
        {
            // Handles pending window messages before the new text is set.
            Application.DoEvents();

            // Examples: null or whitespace gives "Aguarde..."; "Salvando." ends in '.' and stays;
            // "carregando, aguarde" contains lowercase "aguarde" and stays (the match is
            // case-sensitive); "carregando" becomes "Carregando, aguarde...".
            var texto = string.IsNullOrWhiteSpace(msg)
                ? "Aguarde..."
                : msg[msg.Length - 1] == '.'
                    ? msg
                    : msg.Contains("aguarde")
                        ? msg
                        : UpperCaseFirstChar(msg) + ", aguarde...";

            _lblMessage?.InvokeIfRequired(control => control.Text = texto);
        }

        protected void SetLblTitle(Label lblTitle)
        {
            _lblTitle = lblTitle;
        }

        protected void SetLblMessage(Label lblMessage)
        {
            _lblMessage = lblMessage;
        }

        /// <summary>
        /// Upper-cases only the first character with the current culture; empty or null input gives
        /// an empty string.
        /// </summary>
        private static string UpperCaseFirstChar(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            return char.ToUpper(text[0]) + text.Substring(1);
        }
    }
}
