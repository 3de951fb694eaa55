using System;
using System.Linq;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using Veltatec.Win.UI.Theme;

namespace Veltatec.Win.UI.Utils
{
    /// <summary>
    /// Message boxes, required-field checks, focus moves, sizing and icon recolouring shared by the
    /// screens.
    /// </summary>
    public static class ControlUtils
    {
        #region Mensagens

        public static void ShowError(IWin32Window owner, string msg)
            => PMessageBox.ShowError(owner, msg);

        public static void ShowError(IWin32Window owner, Exception ex)
            => PMessageBox.ShowError(owner, ex);

        public static void ShowError(string msg)
            => PMessageBox.ShowError(msg);

        public static void ShowWarning(IWin32Window owner, string msg)
            => PMessageBox.ShowWarning(owner, msg);

        public static void ShowInformation(IWin32Window owner, string msg)
            => PMessageBox.ShowInformation(owner, msg);

        public static void Beep()
            => System.Media.SystemSounds.Beep.Play();

        /// <summary>
        /// Asks for one value; a password char masks the typing. The value keeps what the user
        /// typed only when OK is chosen.
        /// </summary>
        public static DialogResult InputBox(IWin32Window owner, string title, string prompt, ref string value)
            => InputBox(owner, title, prompt, '\0', ref value);

        public static DialogResult InputBox(IWin32Window owner, string title, string prompt, char passwordChar, ref string value)
        {
            using (var form = new Form())
            using (var lblPrompt = new Label { Text = prompt, AutoSize = true, Location = new Point(10, 10) })
            using (var txtValue = new TextBox { Text = value, PasswordChar = passwordChar, Location = new Point(10, 35), Width = 300 })
            using (var btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(154, 70) })
            using (var btnCancel = new Button { Text = "Cancelar", DialogResult = DialogResult.Cancel, Location = new Point(235, 70) })
            {
                form.Text = title;
                form.ClientSize = new Size(320, 105);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ShowInTaskbar = false;
                form.Controls.AddRange(new Control[] { lblPrompt, txtValue, btnOk, btnCancel });
                form.AcceptButton = btnOk;
                form.CancelButton = btnCancel;

                var result = form.ShowDialog(owner);

                if (result == DialogResult.OK)
                    value = txtValue.Text;

                return result;
            }
        }

        #endregion

        #region Validação

        /// <summary>
        /// Warns and focuses the field when it is blank; masked fields count only letters and
        /// digits.
        /// </summary>
        public static bool FieldIsNull(this Control control, string controlName)
        {
            var text = control is PTextBox pTextBox && pTextBox.ContemMascara() ? pTextBox.UnmaskedText : control.Text;

            if (!string.IsNullOrWhiteSpace(text))
                return false;

            ShowWarning(control.FindForm(), $"Campo '{GetLabelText(controlName)}' é obrigatório o preenchimento.");
            control.Focus();
            return true;
        }

        public static bool FieldIsNull(this Control control, Label label)
            => FieldIsNull(control, label.Text);

        /// <summary>
        /// Blank or zero counts as empty; a negative number only when positive values are asked
        /// for.
        /// </summary>
        public static bool NumericFieldIsNull(PTextBox textBox, Label label, bool isPositivo)
            => NumericFieldIsNull(textBox, label.Text, isPositivo);

        public static bool NumericFieldIsNull(PTextBox textBox, string controlName, bool isPositivo)
        {
            if (FieldIsNull(textBox, controlName))
                return true;

            var valor = textBox.ToDecimal();

            if (valor != 0 && (!isPositivo || valor > 0))
                return false;

            ShowWarning(textBox.FindForm(), $"Campo '{GetLabelText(controlName)}' deve ter um valor {(isPositivo ? "maior que zero" : "diferente de zero")}.");
            textBox.Focus();
            return true;
        }

        /// <summary>
        /// True when the field holds a number that is allowed: zero only when isPermiteZero.
        /// </summary>
        public static bool ValidarNumericField(PTextBox textBox, Label label, bool isPermiteZero)
        {
            if (FieldIsNull(textBox, label))
                return false;

            var valor = textBox.ToDecimal();

            if (valor > 0 || (isPermiteZero && valor == 0))
                return true;

            ShowWarning(textBox.FindForm(), $"Valor do campo '{GetLabelText(label.Text)}' inválido.");
            textBox.Focus();
            return false;
        }

        /// <summary>
        /// Checks the text boxes inside the container; the first with a validation error is
        /// warned about and focused.
        /// </summary>
        public static bool ValidarCamposNoContainer(this Control container)
        {
            foreach (Control control in container.Controls)
            {
                if (control is PTextBox textBox && textBox.Enabled && textBox.Visible)
                {
                    textBox.ValidateTextValue();

                    if (!string.IsNullOrEmpty(textBox.ValidationError))
                    {
                        ShowWarning(container.FindForm(), textBox.ValidationError);
                        textBox.Focus();
                        return false;
                    }
                }
                else if (!ValidarCamposNoContainer(control))
                {
                    return false;
                }
            }

            return true;
        }

        private static string GetLabelText(string text)
            => (text ?? string.Empty).Replace("&", string.Empty).Trim().TrimEnd(':');

        #endregion

        #region Foco e teclado

        /// <summary>
        /// Moves the focus as the Tab key would: a form to its next control, a container without
        /// the focus to its first control, any other control to the one after it.
        /// </summary>
        public static void SendTab(this Control control)
        {
            if (control is Form form)
            {
                form.SelectNextControl(form.ActiveControl, true, true, true, true);
                return;
            }

            if (!control.Focused && control.SelectNextControl(null, true, true, true, false))
                return;

            (control.FindForm() ?? control.Parent)?.SelectNextControl(control, true, true, true, true);
        }

        /// <summary>
        /// Selects the text of the focused text box inside the container.
        /// </summary>
        public static void SelectAllFocusedTextBox(Control container)
        {
            foreach (Control control in container.Controls)
            {
                if (control is TextBoxBase textBox && textBox.Focused)
                {
                    textBox.SelectAll();
                    return;
                }

                SelectAllFocusedTextBox(control);
            }
        }

        /// <summary>
        /// Hands the key to the control's own OnKeyDown, as if it had been pressed there.
        /// </summary>
        public static void InvokeKeyDownMethod(Control control, KeyEventArgs e)
        {
            if (control == null)
                return;

            typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(control, new object[] { e });
        }

        public static void CloseFormWhenEscapeKeyPress(this Form form, KeyPressEventArgs e, DialogResult dialogResult = DialogResult.Cancel)
        {
            if (e.KeyChar != (char)Keys.Escape)
                return;

            e.Handled = true;
            form.DialogResult = dialogResult;
            form.Close();
        }

        #endregion

        #region Tamanho

        /// <summary>
        /// Turns AutoSize on for the control and every container above it, so the form grows with
        /// its content.
        /// </summary>
        /// <summary>
        /// Keeps only the digits typed in the box; the caret stays after the digits before it.
        /// </summary>
        public static void OnlyNumber(this TextBoxBase textBox)
        {
            var texto = textBox.Text;
            var digitos = new string(texto.Where(char.IsDigit).ToArray());
            if (digitos == texto)
                return;

            var posicao = texto.Substring(0, Math.Min(textBox.SelectionStart, texto.Length)).Count(char.IsDigit);
            textBox.Text = digitos;
            textBox.SelectionStart = posicao;
        }

        public static void SetAutoSizeModelWhithAllParents(this Control control, AutoSizeMode autoSizeMode = AutoSizeMode.GrowAndShrink)
        {
            for (var c = control; c != null; c = c.Parent)
            {
                c.AutoSize = true;

                switch (c)
                {
                    case Form form: form.AutoSizeMode = autoSizeMode; break;
                    case UserControl userControl: userControl.AutoSizeMode = autoSizeMode; break;
                    case Panel panel: panel.AutoSizeMode = autoSizeMode; break;
                }
            }
        }

        public static void ControlsChangeEnabled(this Control container, bool enabled)
        {
            foreach (Control control in container.Controls)
                control.Enabled = enabled;
        }

        public static void SetMinimumSizeFromCurrentSize(this Control control)
            => control.MinimumSize = control.Size;

        #endregion

        #region Imagens

        public static Icon ExtractAssociatedIcon(Type type)
            => Icon.ExtractAssociatedIcon(type.Assembly.Location);

        /// <summary>
        /// Paints every visible pixel of the image in the colour, keeping its transparency; the
        /// default colour is the current theme's.
        /// </summary>
        public static Bitmap ApplyColorSubstitution(this Image image, Color color)
        {
            // An image absent from the resources stays absent.
            if (image == null)
                return null;
            var bitmap = new Bitmap(image);

            for (var x = 0; x < bitmap.Width; x++)
            {
                for (var y = 0; y < bitmap.Height; y++)
                {
                    var pixel = bitmap.GetPixel(x, y);

                    if (pixel.A > 0)
                        bitmap.SetPixel(x, y, Color.FromArgb(pixel.A, color));
                }
            }

            return bitmap;
        }

        public static Bitmap ApplyColorSubstitution(this Image image)
            => ApplyColorSubstitution(image, VeltatecColorThemeEnviroment.Tema.ContentBorderColor);

        public static void ApplyColorSubstitution(this ButtonBase button)
        {
            if (button.Image != null)
                button.Image = ApplyColorSubstitution(button.Image);
        }

        #endregion
    }
}
