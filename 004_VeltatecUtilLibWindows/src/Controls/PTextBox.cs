/*
 * A masked text box that formats, completes and validates its input according to a DataType,
 * paints its own border and colors its background by state. Setting DataType picks a mask, the
 * Text getter strips mask literals for non-date types, and the setter runs FormatText. On Leave
 * the text is reformatted. On Validating, partial dates, times and CEPs are first completed, then
 * checked, and any error goes through SetValidationError to the ErrorProvider and the error color.
 * Typed values go in through SetValue and come out through GetValue and the ValueAs helpers, all
 * parsed with one fixed culture.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Veltatec.Util.Lib.Windows.Controls
{
    public partial class PTextBox : MaskedTextBox, IInputBox
    {
        #region Constants
        /// <summary>
        /// Checked in WndProc so the custom border is drawn over the frame after the native paint
        /// of each WM_PAINT.
        /// </summary>
        const int WM_PAINT = 0xF;
        /// <summary>
        /// These redraw flags are combined in SetBorderColor and OnSizeChanged so the frame is
        /// invalidated as well as the client area, which makes WndProc repaint the border.
        /// </summary>
        const int RDW_INVALIDATE = 0x0001;
        const int RDW_IUPDATEDOWN = 0x0100;
        const int RDW_FRAME = 0x0400;

        /// <summary>
        /// The one culture used for every parse and format here, including the decimal separator
        /// that OnKeyPress substitutes.
        /// </summary>
        private readonly CultureInfo culture = CultureUtils.PT_BR;
        #endregion
        #region Dll Import
        /// <summary>
        /// Returns a device context for the whole window, frame included, so the border can be
        /// drawn outside the client area; each one taken must be given back with ReleaseDC.
        /// </summary>
        [DllImport("User32.dll")]
        static extern IntPtr GetWindowDC(IntPtr hWnd);

        [DllImport("User32.dll")]
        static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("User32.dll")]
        static extern bool RedrawWindow(IntPtr hWnd, IntPtr lprc, IntPtr hrgn, uint flags);

        #endregion
        #region Variables
        private Color borderColor = Color.Silver;
        /// <summary>
        /// Backing field for DataType. Only assignments through the property rebuild the mask, so
        /// direct writes here leave the old mask in place.
        /// </summary>
        private DataType dataType;
        private readonly ErrorProvider errorProvider;
        /// <summary>
        /// Taken from the culture once in the constructor; Convert.ToChar needs the separator
        /// string to be exactly one character.
        /// </summary>
        private readonly char numberDecimalSeparator;
        /// <summary>
        /// Set in OnKeyDown and read in OnKeyPress for the same keystroke, which relies on KeyDown
        /// arriving before KeyPress.
        /// </summary>
        private bool isDecimalKeyCode;
        #endregion
        #region Properties
        /// <summary>
        /// Cor do controle
        /// </summary>
        public Color ColorEnabled { get; set; }
        /// <summary>
        /// Cor do campo quando em foco
        /// </summary>
        public Color ColorFocused { get; set; } = Color.FromArgb(255, 250, 210);
        /// <summary>
        /// Cor quando validação está com problema
        /// </summary>
        public Color ColorError { get; set; } = Color.FromArgb(255, 198, 186);
        /// <summary>
        /// Cor da borda do controle
        /// </summary>
        public Color BorderColor
        {
            get { return borderColor; }
            // The setter also forces a frame redraw, and reading Handle there creates the window
            // handle if it does not exist yet.
            set { SetBorderColor(value); }
        }
        /// <summary>
        /// Cor da borda quando em foco
        /// </summary>
        public Color BorderColorFocused { get; set; } = Color.Silver;
        /// <summary>
        /// Largura da borda
        /// </summary>
        public int BorderWidth { get; set; } = 1;
        /// <summary>
        /// Tamanho máximo do texto do campo
        /// </summary>
        public int TextMaxLength { get; set; }
        /// <summary>
        /// Total de casas decimais
        /// </summary>
        public int Decimals { get; set; } = 2;
        /// <summary>
        /// Informa se o campo é obrigatório
        /// </summary>
        public bool IsRequired { get; set; }
        /// <summary>
        /// Seleciona todo o texto ao receber o foco
        /// </summary>
        public bool IsSelctAllOnEnter { get; set; }
        /// <summary>
        /// Retorna a mensagem de erro da validação
        /// </summary>
        public string ValidationError { get; private set; }
        /// <summary>
        /// Muda o foco para o próximo campo ao clicar ENTER
        /// </summary>
        public bool IsEnterTab { get; set; }

        public double NumericValue => GetNumericValue();
        public decimal DecimalValue => GetDecimalValue();

        /// <summary>
        /// Tipo de dado do campo
        /// </summary>
        public DataType DataType
        {
            get { return dataType; }
            set { SetDataType(value); }
        }

        /// <summary>
        /// Hides the base ReadOnly so the background is recomputed. This path ignores
        /// ValidationError, so an error tint is replaced by the focused or normal color.
        /// </summary>
        public new bool ReadOnly
        {
            get => base.ReadOnly;
            set
            {
                base.ReadOnly = value;

                if (!Enabled)
                    BackColor = SystemColors.Control;
                else
                    BackColor = Focused ? ColorFocused : ColorEnabled;
            }
        }

        /// <summary>
        /// Both directions transform the value, so reading Text right after setting it can differ
        /// from what was assigned, for example digits only under a CPF mask.
        /// </summary>
        public override string Text
        {
            get { return GetText(); }
            set { SetText(value); }
        }

        /// <summary>
        /// Retorna o texto sem máscara
        /// </summary>
        public string UnmaskedText { get => GetUnmaskedText(); }

        #endregion
        #region Constructor
        public PTextBox()
        {
            DoubleBuffered = true;
            // Captures the background at construction; this becomes the color restored on losing
            // focus or clearing an error.
            ColorEnabled = BackColor;
            IsEnterTab = true;
            IsSelctAllOnEnter = true;
            // With no border style, WndProc draws nothing until BorderStyle is set to FixedSingle.
            BorderStyle = BorderStyle.None;

            errorProvider = new ErrorProvider();
            numberDecimalSeparator = Convert.ToChar(culture.NumberFormat.NumberDecimalSeparator);

            // Validation runs on the Validating event, which this control handles itself.
            Validating += PTextBox_Validating;
        }
        #endregion
        #region Override Methods
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            try
            {
                // Enter is consumed and focus moves forward to the next tab stop, nested controls
                // included, without wrapping past the last control.
                if (e.KeyChar == '\r' && IsEnterTab)
                {
                    e.Handled = true;
                    FindForm()?.SelectNextControl(this, true, true, true, false);
                    return;
                }

                // Only the numeric keypad decimal key is rewritten, so the keypad key always
                // inserts the culture's separator whatever character the keyboard layout gives it.
                if (isDecimalKeyCode && e.KeyChar != numberDecimalSeparator)
                    e.KeyChar = numberDecimalSeparator;
            }
            catch { e.Handled = false; }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Recomputed on every key down, so the flag never carries over from an earlier keypad
            // press.
            isDecimalKeyCode = e.KeyCode == Keys.Decimal;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            try
            {
                // Any edit clears a pending error, so the error tint lasts only until the user
                // changes the text.
                if (!StringUtils.IsEmpty(ValidationError))
                    SetValidationError(string.Empty);

                // Text here goes through GetText, so under a non-date mask the length counts
                // digits only. For example, with TextMaxLength 5 and six characters typed, the
                // text is cut to five and the caret placed after them. Assigning Text runs
                // FormatText and raises TextChanged again, and that second pass returns here.
                if (TextMaxLength <= 0 || Text.Length <= TextMaxLength)
                    return;

                Text = Text.Substring(0, TextMaxLength);
                SelectionStart = TextMaxLength;
            }
            catch { SetValidationError(string.Empty); }
            finally
            {
                // Runs even after the catch, so a focused control keeps the focus color whatever
                // happened above.
                if (Focused && BackColor != ColorFocused)
                    BackColor = ColorFocused;
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);

            try
            {
                // Selects everything only when there is content. With a mask, the text must hold
                // digits, so an empty mask with only literals or blanks is not selected.
                if (IsSelctAllOnEnter)
                {
                    if (!StringUtils.IsEmpty(Mask))
                    {
                        var s = StringUtils.OnlyNumericChars(Text);

                        if (!StringUtils.IsEmpty(s))
                            SelectAll();
                    }
                    else if (!StringUtils.IsEmpty(Text))
                        SelectAll();
                }

                    // A pending error keeps its color while focused; otherwise the focus color is
                    // applied, and disabled controls get the system control color.
                    if (!Enabled)
                        BackColor = SystemColors.Control;
                    else
                        BackColor = string.IsNullOrEmpty(ValidationError) ? ColorFocused : ColorError;
            }
            catch { BackColor = string.IsNullOrEmpty(ValidationError) ? ColorFocused : ColorError; }
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);

            // On losing focus, the error color wins over ColorEnabled, so an invalid field stays
            // marked.
            if (!Enabled)
                BackColor = SystemColors.Control;
            else
                BackColor = string.IsNullOrEmpty(ValidationError) ? ColorEnabled : ColorError;
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);

            // Drops the Phone mask when the field is entered so the raw digits can be edited;
            // MascararFone is what sets the Phone type again.
            try { LimparMascaraSeNecessario(); }
            catch { }
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);

            // Kept so a formatting failure puts the text back unchanged. The assignment below runs
            // FormatText a second time through the setter, so its output must survive being
            // formatted again.
            var txtOriginal = Text;

            try { Text = FormatText(Text); }
            catch { Text = txtOriginal; }
        }

        private void SetBorderColor(Color value)
        {
            borderColor = value;
            // Setting the color alone does not repaint the frame, so the window is invalidated
            // here to trigger WndProc.
            RedrawWindow(Handle, IntPtr.Zero, IntPtr.Zero, RDW_INVALIDATE | RDW_IUPDATEDOWN | RDW_FRAME);
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            // The border is drawn only for FixedSingle style, a positive width and a
            // non-transparent color; every other message or setting keeps the native look.
            if (m.Msg != WM_PAINT || BorderColor == Color.Transparent || BorderStyle != BorderStyle.FixedSingle || BorderWidth <= 0)
                return;

            IntPtr hDC = GetWindowDC(Handle);

            if (hDC == IntPtr.Zero)
                return;

            Color borderColor;

            // Focus takes priority over the disabled state, and the disabled state over the
            // configured BorderColor.
            if (Focused)
                borderColor = this.BorderColorFocused;
            else if (!Enabled)
                borderColor = Color.DarkGray;
            else
                borderColor = this.BorderColor;

            using (Graphics g = Graphics.FromHdc(hDC))
            {
                using (var pen = new Pen(borderColor, BorderWidth))
                    g.DrawRectangle(pen, 0, 0, Width - BorderWidth, Height - BorderWidth);

                ReleaseDC(Handle, hDC);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // A resize changes the frame, so it is invalidated here for the border to be redrawn
            // at the new size.
            RedrawWindow(Handle, IntPtr.Zero, IntPtr.Zero, RDW_INVALIDATE | RDW_IUPDATEDOWN | RDW_FRAME);
        }
        #endregion
        #region Events
        private void PTextBox_Validating(object sender, CancelEventArgs e)
        {
            // Never sets e.Cancel, so a validation error only marks the field and does not keep
            // focus in it.
            try { ValidateTextValue(); }
            catch { SetValidationError(string.Empty); }
        }
        #endregion
        #region Methods
        private string GetText()
        {
            // Date and time types keep their literals because CompletarDataHora and
            // ValidarDateHora rely on the space between the date and the time, a 13-character
            // ddMMyyyy HHmm string once '/' and ':' are removed.
            if (!string.IsNullOrEmpty(Mask)
                && dataType != DataType.DateTime
                && dataType != DataType.Date
                && dataType != DataType.TimeHHmm
                && dataType != DataType.TimeHHmmss)
                return StringUtils.OnlyNumericChars(base.Text);

            return base.Text;
        }

        private string GetUnmaskedText()
        {
            // Unlike GetText, this strips every masked type, dates included, which is what the
            // date parsing in GetValue and ToDateTime expects.
            if (!string.IsNullOrEmpty(Mask))
                return StringUtils.OnlyNumericChars(base.Text);

            return base.Text;
        }

        private void SetText(string value)
        {
            base.Text = FormatText(value);
        }

        private string FormatText(string value)
        {
            // Null and empty text both become an empty string before any type-specific handling.
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            switch (dataType)
            {
                // Numeric types are parsed and reformatted, so text that fails to parse becomes a
                // formatted zero, because the To helpers return 0 on failure.
                case DataType.Int: return FormaterUtils.FormatInteger(ToInteger(value));
                case DataType.Decimal: return FormaterUtils.FormatNumber(ToDecimal(value), culture, Decimals, 0, true);
                case DataType.Dbl: return FormaterUtils.FormatNumber(ToDouble(value), culture, Decimals, 0, true);
                case DataType.Cnpj:
                case DataType.Cpf:
                case DataType.Cep:
                case DataType.Phone:
                    // Document types keep only digits; the mask then lays them out with its own
                    // literals.
                    return StringUtils.OnlyNumericChars(value);
            }

            return value;
        }

        public void SetValue(object value)
        {
            switch (value)
            {
                // Dates and times are written as bare digits straight to base.Text, bypassing
                // FormatText, so the mask supplies the separators. Any other data type throws.
                case DateTime dt:
                    if (dataType == DataType.Date)
                        base.Text = dt.ToString("ddMMyyyy", culture);
                    else if (dataType == DataType.DateTime)
                        base.Text = dt.ToString("ddMMyyyy HHmm", culture);
                    else
                        throw CreateException(value);

                    return;
                case TimeSpan ts:
                    if (dataType == DataType.TimeHHmm)
                        base.Text = ts.ToString(@"hhmm", culture);
                    else if (dataType == DataType.TimeHHmmss)
                        base.Text = ts.ToString(@"hhmmss", culture);
                    else
                        throw CreateException(value);

                    return;
            }

            // Values that are not dates or times are formatted by data type. Numeric types also
            // skip FormatText because they assign base.Text directly.
            switch (dataType)
            {
                case DataType.Int:
                    base.Text = FormaterUtils.FormatInteger(value);
                    break;
                case DataType.Decimal:
                    base.Text = FormaterUtils.FormatNumber(value, culture, Decimals, 0, true);
                    break;
                case DataType.Dbl:
                    base.Text = FormaterUtils.FormatDoubleOrLong(value, culture, Decimals);
                    break;
                default:
                    // Other types go through the Text setter, so FormatText still applies, such as
                    // stripping non-digits from a tax ID. Written in the control's culture, which
                    // reads it back (a currency amount).
                    Text = Convert.ToString(value, culture);
                    break;
            }
        }

        public T GetValue<T>()
        {
            // An empty unmasked text returns default(T), which for nullable T is null; the ValueAs
            // helpers rely on this to fall back to their default.
            if (string.IsNullOrEmpty(UnmaskedText))
                return default;

            switch (dataType)
            {
                // Each branch boxes the parsed type, so T must match it exactly or as its nullable
                // form. A Decimal field read as double throws InvalidCastException.
                case DataType.Decimal: return (T)(object)ToDecimal(Text);
                case DataType.Dbl: return (T)(object)ToDouble(Text);
                case DataType.Int: return (T)(object)ToInteger(Text);
                case DataType.Date:
                // Date and DateTime both parse the unmasked digits, and ToDateTime chooses the
                // layout from the data type; time types fall through to the checks on T below.
                case DataType.DateTime: return (T)(object)ToDateTime(UnmaskedText);
            }

            // For the remaining data types, the requested T decides how Text is parsed.
            var type = typeof(T);

            if (type.In(typeof(short), typeof(int), typeof(long), typeof(short?), typeof(int?), typeof(long?)))
            {
                if (string.IsNullOrEmpty(Text))
                    return default;

                return (T)(object)ToInteger(Text);
            }
            else if (type.In(typeof(decimal), typeof(decimal?)))
            {
                if (string.IsNullOrEmpty(Text))
                    return default;

                return (T)(object)ToDecimal(Text);
            }
            else if (type.In(typeof(double), typeof(double?)))
            {
                if (string.IsNullOrEmpty(Text))
                    return default;

                return (T)(object)ToDouble(Text);
            }

            // Any other T gets the text itself, which only succeeds when T is string or object.
            return (T)(object)Text;
        }

        public int ValueAsInt(int defaultValue = 0)
        {
            // Null comes back only for empty text. Text that fails to parse gives 0, not
            // defaultValue: with "abc" in a Default field and defaultValue 5, the result is 0.
            var val = GetValue<int?>();

            return val.HasValue ? val.Value : defaultValue;
        }

        public double ValueAsDouble(double defaultValue = 0)
        {
            var val = GetValue<double?>();

            return val.HasValue ? val.Value : defaultValue;
        }
        public decimal ValueAsDecimal(decimal defaultValue = 0)
        {
            var val = GetValue<decimal?>();

            return val.HasValue ? val.Value : defaultValue;
        }
        public DateTime? ValueAsDateTime(DateTime? defaultValue = default)
        {
            DateTime? val = GetValue<DateTime?>();

            // DateTime.MinValue is what ToDateTime returns on an empty or unparseable value, so it
            // is mapped to defaultValue too.
            if (val.HasValue && val.Value != DateTime.MinValue)
                return val.Value;

            return defaultValue;
        }

        private void SetDataType(DataType value)
        {
            // Assigning the current type does nothing, so the Phone mask, which depends on the
            // text length when it is chosen, is not recomputed until the type changes.
            if (dataType == value)
                return;

            dataType = value;
            SetMask();
        }

        private void SetMask()
        {
            // Overwrite mode makes typed digits replace mask placeholders; ResetMask puts the
            // default mode back.
            InsertKeyMode = InsertKeyMode.Overwrite;

            switch (dataType)
            {
                case DataType.Cep:
                    // Document masks are applied only when the text is empty or all digits;
                    // otherwise the mask is removed so the text is not forced into it.
                    if (!IsValidNumericMask())
                        ResetMask();
                    else
                        Mask = @"00000\-000";
                    break;
                case DataType.Cnpj:
                    if (!IsValidNumericMask())
                        ResetMask();
                    else
                        Mask = @"00\.000\.000\/0000\-00";
                    break;
                case DataType.Cpf:
                    if (!IsValidNumericMask())
                        ResetMask();
                    else
                        Mask = @"000\.000\.000\-00";
                    break;
                case DataType.Phone:
                    if (!IsValidNumericMask())
                        ResetMask();
                    else if (Text.Length == 8)
                        Mask = @"0000\-0000";
                    else if (Text.Length == 9)
                        Mask = @"00000\-0000";
                    else if (Text.Length == 11)
                        Mask = @"(00)00000\-0000";
                    else
                        Mask = @"(99)0000\-0000";
                    break;
                case DataType.Date:
                    // Date and time masks are applied without the numeric check used for the
                    // document types.
                    Mask = @"00/00/0000";
                    break;
                case DataType.TimeHHmm:
                    Mask = @"00:00";
                    break;
                case DataType.TimeHHmmss:
                    Mask = @"00:00:00";
                    break;
                case DataType.DateTime:
                    Mask = @"00/00/0000 00:00";
                    break;
                default:
                    ResetMask();
                    break;

            }
        }

        public void MascararCpfCnpj()
        {
            var num = StringUtils.OnlyNumericChars(Text);

            // Exactly 14 digits selects Cnpj; any other count, zero included, selects Cpf.
            DataType = num.Length == 14
                ? DataType.Cnpj
                : DataType.Cpf;
        }

        public void MascararFone()
        {
            // Phone is set only when there is at least one digit, so an empty field keeps its
            // current type.
            if (StringUtils.OnlyNumericChars(Text).Length > 0)
                DataType = DataType.Phone;
        }

        public void LimparMascara()
            => DataType = DataType.Default;

        public bool ContemMascara()
            => !string.IsNullOrEmpty(Mask);

        public double ToDouble()
            => ToDouble(Text);

        private double ToDouble(string value)
        {
            // NumberStyles.Number accepts a sign and group separators. A failed parse returns 0,
            // so invalid text cannot be told apart from zero.
            if (!double.TryParse(value, NumberStyles.Number, culture, out var result))
                return 0;

            return result;
        }

        public decimal ToDecimal()
            => ToDecimal(Text);

        private decimal ToDecimal(string value)
        {
            if (!decimal.TryParse(value, NumberStyles.Number, culture, out var result))
                return 0;

            return result;
        }

        private int ToInteger(string value)
        {
            // Only a decimal point is allowed: no sign and no group separators. Digits after the
            // separator must be zero, so 12 followed by the separator and 00 gives 12, while the
            // same with 5 fails and gives 0.
            if (!int.TryParse(value, NumberStyles.AllowDecimalPoint, culture, out var result))
                return 0;

            return result;
        }

        public DateTime ToDateTime()
            => ToDateTime(UnmaskedText);

        public DateTime ToDateTime(string value)
        {
            // DateTime.MinValue is the failure value for empty and unparseable input alike.
            if (value.IsEmpty())
                return DateTime.MinValue;

            if (dataType == DataType.Date)
            {
                if (!value.DateTimeTryParse("ddMMyyyy", culture, out DateTime data))
                    return DateTime.MinValue;

                return data;
            }

            // Every type other than Date uses the date-and-time layout with the space removed,
            // twelve digits of ddMMyyyyHHmm.
            if (!value.Replace(" ", "").DateTimeTryParse("ddMMyyyyHHmm", culture, out DateTime dataHora))
                return DateTime.MinValue;

            return dataHora;
        }

        private void SetValidationError(string error)
        {
            // Repeating the same message does nothing, so the ErrorProvider and the colors are
            // touched only when the state changes.
            if (ValidationError == error)
                return;

            ValidationError = error;

            errorProvider.SetError(this, error);

            // The error is still recorded and shown by the ErrorProvider when the control is
            // disabled, but its background is left alone.
            if (!Enabled)
                return;

            if (!string.IsNullOrEmpty(error))
                BackColor = ColorError;
            else
                BackColor = Focused ? ColorFocused : ColorEnabled;
        }

        public void ValidateTextValue()
        {
            // Starts clean, so a field that is now valid loses any earlier error.
            SetValidationError(string.Empty);

            if (IsRequired)
            {
                // Under a mask, only letters and digits count toward the required check, so
                // literals and blank placeholders alone still read as empty.
                var tmpText = StringUtils.IsEmpty(Mask) ? Text.Trim() : StringUtils.OnlyAlphaNumericChars(Text).Trim();

                if (StringUtils.IsEmpty(tmpText))
                {
                    SetValidationError($"Campo '{Name}' é obrigatório o preenchimento.");
                    return;
                }
            }

            // Optional empty fields pass; the checks below assume there is text.
            if (StringUtils.IsEmpty(Text))
                return;

            switch (dataType)
            {
                // TimeHHmmss and every type not listed here get no content check beyond the
                // required test.
                case DataType.TimeHHmmss:
                    return;
                case DataType.Cnpj:
                    ValidarCnpj();
                    return;
                case DataType.Cpf:
                    ValidarCpf();
                    return;
                case DataType.Cep:
                    // The Complete steps run first so partial entries are filled in before their
                    // length and format are checked.
                    CompletarCep();
                    ValidarCep();
                    return;
                case DataType.Date:
                    CompletarData();
                    ValidarData();
                    return;
                case DataType.TimeHHmm:
                    CompletarHora();
                    ValidarHora();
                    return;
                case DataType.DateTime:
                    CompletarDataHora();
                    ValidarDateHora();
                    return;
                case DataType.Dbl:
                    ValidarDouble();
                    return;
            }
        }

        private void ValidarDouble()
        {
            // Text containing anything other than digits, '.', ',' or '/' is replaced by "0"
            // without setting an error, and the setter then formats that zero.
            if (!Regex.IsMatch(Text, @"^[0-9\.\,\/]+$"))
                Text = "0";
        }
        private void ValidarCnpj()
        {
            SetValidationError(string.Empty);

            var cnpjNum = StringUtils.OnlyNumericChars(Text);

            if (StringUtils.IsEmpty(cnpjNum))
                return;

            // The digit count is checked before the checksum so the message reports the wrong
            // length, not a generic invalid value.
            if (cnpjNum.Length != 14)
            {
                SetValidationError(string.Format("Quantidade de digítos '{0}' é inválida para o CNPJ.", cnpjNum.Length));
                return;
            }

            if (!CnpjValidator.IsValid(cnpjNum))
                SetValidationError(string.Format("CNPJ '{0}' inválido.", FormaterUtils.FormatCnpj(cnpjNum)));
        }
        private void ValidarCpf()
        {
            SetValidationError(string.Empty);

            var cpfNum = StringUtils.OnlyNumericChars(Text);

            if (StringUtils.IsEmpty(cpfNum))
                return;

            // Same order as ValidarCnpj, with 11 digits expected.
            if (cpfNum.Length != 11)
            {
                SetValidationError(string.Format("Quantidade de digítos '{0}' é inválida para o CPF.", cpfNum.Length));
                return;
            }

            if (!CpfValidator.IsValid(cpfNum))
                SetValidationError(string.Format("CPF '{0}' inválido.", FormaterUtils.FormatCpf(cpfNum)));
        }

        private void CompletarCep()
        {
            var str = StringUtils.OnlyNumericChars(Text);

            if (str.Length == 8 || str.IsEmpty())
                return;

            // The first five digits are padded right to five, and the rest to three. For example,
            // "12345" becomes "12345000", "123" becomes "12300000" and "1234567" becomes
            // "12345670".
            var str1 = str.Length >= 5 ? str.Substring(0, 5) : str;
            var str2 = str.Length >= 6 ? str.Substring(5) : "0";

            Text = str1.PadRight(5, '0') + str2.PadRight(3, '0');
        }

        private void ValidarCep()
        {
            SetValidationError(string.Empty);

            var cepNum = StringUtils.OnlyNumericChars(Text);

            if (StringUtils.IsEmpty(cepNum))
                return;

            if (cepNum.Length != 8)
                SetValidationError(string.Format("Quantidade de digítos '{0}' é inválida para o CEP.", cepNum.Length));
        }

        private void CompletarData()
        {
            var str = StringUtils.OnlyNumericChars(Text);
            int day;
            int month;
            int year;

            if (str.Length == 8 || str.IsEmpty())
                return;

            // A single digit is taken as the day, and three digits as a two-digit day plus a
            // one-digit month. For "053", the day is 5 and the month is 3.
            day = str.Length >= 2 ? Convert.ToInt32(str.Substring(0, 2)) : Convert.ToInt32(str);
            month = str.Length >= 4 ? Convert.ToInt32(str.Substring(2, 2)) : str.Length == 3 ? Convert.ToInt32(str.Substring(2)) : 0;
            year = str.Length >= 6 ? Convert.ToInt32(str.Substring(4)) : 0;

            // Six digits mean a two-digit year, which takes its century from the current year, so
            // "24" becomes the current century followed by 24.
            if (str.Length == 6 && year > 0)
                year = Convert.ToInt32(DateTime.Now.ToString("yyyy").Substring(0, 2) + year.ToString(culture).PadLeft(2, '0'));

            // A day of zero replaces the entry with today's date as FormatDate renders it. A
            // missing month takes both the current month and year, and a missing year takes the
            // current year, so "05" becomes day 5 of the current month.
            if (day == 0)
            {
                Text = FormaterUtils.FormatDate(DateTime.Now);
            }
            else
            {
                if (month == 0)
                {
                    month = DateTime.Now.Month;
                    year = DateTime.Now.Year;
                }
                else if (year == 0)
                    year = DateTime.Now.Year;

                Text = day.ToString(culture).PadLeft(2, '0') + month.ToString(culture).PadLeft(2, '0') + year.ToString(culture).PadLeft(4, '0');
            }
        }

        private void ValidarData()
        {
            SetValidationError(string.Empty);

            var txtData = StringUtils.OnlyNumericChars(Text);

            if (StringUtils.IsEmpty(txtData))
                return;

            // Both checks run, so for a bad length that also fails to parse, the parse message
            // replaces the length message.
            if (txtData.Length != 8)
                SetValidationError(string.Format("Quantidade de digítos '{0}' é inválida para a data.", txtData.Length));

            if (!txtData.DateTimeTryParse())
                SetValidationError(string.Format("Data '{0}' inválida.", txtData));

        }

        private void CompletarHora()
        {
            var str = StringUtils.OnlyNumericChars(Text);
            int hour;
            int minutes;

            if (str.Length == 4 || str.IsEmpty())
                return;

            // One digit is the hour, and three digits are a two-digit hour plus one minute digit.
            // "9" becomes "0900", but "93" becomes "9300", which ValidarHora then rejects.
            hour = str.Length >= 2 ? Convert.ToInt32(str.Substring(0, 2)) : Convert.ToInt32(str);
            minutes = str.Length >= 4 ? Convert.ToInt32(str.Substring(2, 2)) : str.Length == 3 ? Convert.ToInt32(str.Substring(2)) : 0;

            // An hour of zero is replaced by the current time.
            if (hour == 0)
                Text = FormaterUtils.FormatTime(DateTime.Now, "HH:mm");
            else
                Text = hour.ToString(culture).PadLeft(2, '0') + minutes.ToString(culture).PadLeft(2, '0');
        }

        private void ValidarHora()
        {
            SetValidationError(string.Empty);

            var txtHora = StringUtils.OnlyNumericChars(Text);

            if (StringUtils.IsEmpty(txtHora))
                return;

            // Unlike ValidarData, the else makes the length message and the parse message
            // exclusive.
            if (txtHora.Length != 4)
                SetValidationError(string.Format("Quantidade de digítos '{0}' é inválida a hora.", txtHora.Length));
            else if (!txtHora.DateTimeTryParse("HHmm"))
                SetValidationError(string.Format("Hora '{0}' inválida.", txtHora));
        }

        private void CompletarDataHora()
        {
            // Removing '/' and ':' keeps the space, so a complete value is 13 characters and
            // fields sit at fixed offsets: day 0 to 1, month 2 to 3, year 4 to 7, hour 9 to 10 and
            // minutes 11 to 12.
            var data = Text.Replace("/", "").Replace(":", "");
            int day;
            int month;
            int year;
            int hour;
            int minutes;

            if (data.Length == 13 || data.IsEmpty())
                return;

            day = Convert.ToInt32(data.Substring(0, 2).Trim().PadLeft(2, '0'));
            month = Convert.ToInt32(data.Substring(2, 2).Trim().PadLeft(2, '0'));
            year = Convert.ToInt32(data.Substring(4, 4).Trim().PadLeft(4, '0'));

            // A year typed with only two digits is expanded with the current century, the same as
            // in CompletarData.
            if (data.Substring(4, 4).Trim().Length == 2 && year > 0)
                year = Convert.ToInt32(DateTime.Now.ToString("yyyy").Substring(0, 2) + year.ToString(culture).PadLeft(2, '0'));

            if (day == 0)
                Text = FormaterUtils.FormatDate(DateTime.Now) + FormaterUtils.FormatTime(DateTime.Now, "HH:mm");
            else
            {
                if (month == 0)
                {
                    month = DateTime.Now.Month;
                    year = DateTime.Now.Year;
                }
                else if (year == 0)
                    year = DateTime.Now.Year;

                hour = Convert.ToInt32(data.Substring(9, 2).Trim().PadLeft(2, '0'));
                minutes = data.Length >= 13 ? Convert.ToInt32(data.Substring(11, 2)) : data.Length == 12 ? Convert.ToInt32(data.Substring(11)) : 0;

                // An hour of zero takes the current time in its place, while the completed date
                // part is kept.
                if (hour == 0)
                {
                    Text = day.ToString(culture).PadLeft(2, '0') +
                           month.ToString(culture).PadLeft(2, '0') +
                           year.ToString(culture).PadLeft(4, '0') +
                           FormaterUtils.FormatTime(DateTime.Now, "HH:mm");
                }
                else
                {
                    Text = day.ToString(culture).PadLeft(2, '0') +
                           month.ToString(culture).PadLeft(2, '0') +
                           year.ToString(culture).PadLeft(4, '0') +
                           hour.ToString(culture).PadLeft(2, '0') +
                           minutes.ToString(culture).PadLeft(2, '0');
                }
            }
        }

        private void ValidarDateHora()
        {
            SetValidationError(string.Empty);

            var s = Text.Replace("/", "").Replace(":", "");

            if (StringUtils.IsEmpty(s))
                return;

            // Both checks run, so a parse failure message replaces a length message.
            if (s.Length != 13)
                SetValidationError(string.Format("Quantidade de digítos '{0}' é inválida para a data/hora", s.Length));

            if (!s.DateTimeTryParse("ddMMyyyy HHmm"))
                SetValidationError(string.Format("Data/Hora '{0}' inválida.", s));
        }

        private void LimparMascaraSeNecessario()
        {
            switch (dataType)
            {
                // Only Phone has its mask removed on entry; every other type keeps its mask while
                // editing.
                case DataType.Phone: LimparMascara(); break;
            }
        }

        private InvalidOperationException CreateException(object value)
        {
            return new InvalidOperationException($"Valor '{value}' inválido para o tipo de dado: {dataType}.");
        }

        private bool IsValidNumericMask()
        {
            // Empty text counts as numeric so that a new, empty field receives its document mask.
            if (Text.Length == 0)
                return true;

            return StringUtils.HasOnlyNumericChars(Text);
        }

        private void ResetMask()
        {
            InsertKeyMode = InsertKeyMode.Default;
            // With Mask empty, GetText and GetUnmaskedText return the raw text unchanged.
            Mask = string.Empty;
        }
        #endregion
    }
}
