/*
 * A text box that trims input to TextMaxLength, changes its background for focus, read-only state
 * and validation errors, and paints its own border. Validating flags an empty required field
 * through an ErrorProvider, and any later edit clears that error. After each WM_PAINT the border
 * is drawn on the window DC. BorderColor changes and resizes force a frame redraw so the border is
 * repainted.
 */
using Veltatec.Base.Utils;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Veltatec.Util.Lib.Windows.Controls {

	public class PMemoBox : TextBox, IInputBox {
		private readonly ErrorProvider errorProvider;
		private const Int32 WM_PAINT = 0xF;
		private const Int32 RDW_INVALIDATE = 0x1;
		private const Int32 RDW_IUPDATEDOWN = 0x100;
		private const Int32 RDW_FRAME = 0x400;
		private Color borderColor = Color.Silver;
		public Color ColorEnabled { get; set; }
		public Color ColorFocused { get; set; } = Color.FromArgb(255, 250, 210);
		public Color ColorError { get; set; } = Color.FromArgb(255, 198, 186);
		public Color BorderColor { get => borderColor; set => SetBorderColor(value); }
		public Color BorderColorFocused { get; set; } = Color.Silver;
		public Int32 BorderWidth { get; set; } = 1;
		public Int32 TextMaxLength { get; set; }
		public Boolean IsRequired { get; set; }
		public String ValidationError { get; private set; }

		/// <summary>
		/// Changing ReadOnly only updates ColorEnabled, the resting colour restored on focus loss
		/// or error clearing, not the current BackColor.
		/// </summary>
		public new Boolean ReadOnly {
			get {
				return base.ReadOnly;
			}
			set {
				base.ReadOnly = value;
				this.ColorEnabled = value ? SystemColors.Control : SystemColors.Window;
			}
		}

		[DllImport("User32.dll")]
		private static extern IntPtr GetWindowDC(IntPtr hWnd);

		[DllImport("User32.dll")]
		private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		[DllImport("User32.dll")]
		private static extern Boolean RedrawWindow(IntPtr hWnd, IntPtr lprc, IntPtr hrgn, UInt32 flags);

		public PMemoBox() {
			// The initial BackColor becomes the resting colour.
			ColorEnabled = BackColor;
			BorderStyle = BorderStyle.FixedSingle;
			errorProvider = new ErrorProvider();
			Validating += PTextBox_Validating;
		}

		protected override void OnTextChanged(EventArgs e) {
			base.OnTextChanged(e);
			if (!StringUtils.IsEmpty(ValidationError)) {
				SetValidationError(String.Empty);
			}
			// Truncation applies only when TextMaxLength is positive, e.g. limit 5 turns pasted
			// "abcdefg" into "abcde" with the caret at 5; assigning Text re-enters this method,
			// which then returns early.
			if (Text.Length <= TextMaxLength || TextMaxLength <= 0) {
				return;
			}
			Text = Text.Substring(0, TextMaxLength);
			SelectionStart = TextMaxLength;
		}

		protected override void OnGotFocus(EventArgs e) {
			base.OnGotFocus(e);
			if (!StringUtils.IsEmpty(Text)) {
				SelectAll();
			}
			if (!Enabled) {
				return;
			}
			BackColor = ColorFocused;
		}

		protected override void OnLostFocus(EventArgs e) {
			base.OnLostFocus(e);
			if (!Enabled) {
				return;
			}
			BackColor = ColorEnabled;
		}

		// Trigger o redraw para exibir a borda personalizada
		private void SetBorderColor(Color value) {
			borderColor = value;
			_ = RedrawWindow(Handle, IntPtr.Zero, IntPtr.Zero, RDW_INVALIDATE | RDW_IUPDATEDOWN | RDW_FRAME);
		}

		// Desenha a borda do TextBox com base nas configurações de cores 
		// e espessura (BorderWidth).
		protected override void WndProc(ref Message m) {
			// The base paint runs first so the border is drawn over it.
			base.WndProc(ref m);
			if (m.Msg != WM_PAINT) {
				return;
			}
			if (BorderColor == Color.Transparent) {
				return;
			}
			if (BorderStyle != BorderStyle.FixedSingle) {
				return;
			}
			if (BorderWidth <= 0) {
				return;
			}

			// The window DC includes the non-client frame, so (0,0) is the outer corner.
			IntPtr hDC = GetWindowDC(Handle);
			if (hDC == IntPtr.Zero) {
				return;
			}
			Color penColor;
			// Focus takes priority over the disabled colour.
			if (Focused) {
				penColor = BorderColorFocused;
			} else if (!Enabled) {
				penColor = Color.DarkGray;
			} else {
				penColor = BorderColor;
			}
			using (Graphics g = Graphics.FromHdc(hDC)) {
				using (Pen borderPen = new Pen(penColor, BorderWidth)) {
					// The rectangle is shrunk by BorderWidth to keep the pen inside the window,
					// e.g. 100x20 with width 1 spans 0..99 by 0..19.
					g.DrawRectangle(
						borderPen,
						0,
						0,
						Width - BorderWidth,
						Height - BorderWidth
					);
				}
			}
			// The DC from GetWindowDC is returned with ReleaseDC after the Graphics is disposed.
			_ = ReleaseDC(Handle, hDC);
		}

		protected override void OnSizeChanged(EventArgs e) {
			base.OnSizeChanged(e);
			_ = RedrawWindow(Handle, IntPtr.Zero, IntPtr.Zero, RDW_INVALIDATE | RDW_IUPDATEDOWN | RDW_FRAME);
		}

		/// <summary>
		/// An exception during validation clears the error; e.Cancel is never set, so focus can
		/// still leave.
		/// </summary>
		private void PTextBox_Validating(Object sender, CancelEventArgs e) {
			try {
				ValidateTextValue();
			} catch {
				SetValidationError(String.Empty);
			}
		}

		public void ValidateTextValue() {
			if (!IsRequired) {
				return;
			}
			String text = Text.Trim();
			if (!StringUtils.IsEmpty(text)) {
				return;
			}
			// Because of Trim, whitespace-only text counts as empty.
			SetValidationError("Esse campo é requerido");
		}

		private void SetValidationError(String error) {
			if (ValidationError == error) {
				return;
			}
			ValidationError = error;
			errorProvider.SetError(this, error);
			// A disabled control keeps its current background.
			if (Enabled) {
				BackColor = StringUtils.IsEmpty(error) ? ColorEnabled : ColorError;
			}
		}
	}
}
