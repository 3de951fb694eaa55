/*
 * Binds PelnoDex web controls to entity properties by reflection through each control's
 * DataColumn.Property. In one direction, SetTextValue and GetMaskedText read the property and
 * format it by the control's TipoDeDado and Mascara. In the other, SetEntityValue and
 * SetEntityValueByPropertyType parse the control's text and write it back, and every entity-first
 * overload only forwards to its control-first twin. Search fields get a trigger-click handler that
 * checks prerequisites and then opens a look-up window, or runs the look-up directly. Typed
 * getters read numbers in pt-BR, and combo helpers fill items from enums keyed by their integer
 * values.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Serialization.Serializers;
using Ext.Net;
using PelnoDex.Common.Sistema;
using PelnoDex.Core;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Delegates.Args;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;

namespace PelnoDex.Web.UI.Entity.Extensions
{
    /// <summary>
    /// Holds no state of its own: each method works only on the control and entity passed in, plus
    /// Repository.Paginas and GlobalObjetos.Sistema, which are read when the look-up window opens.
    /// </summary>
    public static class UserControlsExtension
    {
        public static void SetSearched(this PEntitySearchField field, bool value)
        {
            // Forwards the control's ClientID, so both overloads emit the same client script.
            SetSearched(field.ClientID, value);
        }

        public static void SetSearched(string clientId, bool value)
        {
            // Builds one client statement, "<clientId>.searched = <bool>;", with the boolean
            // written by FormatBoolean, and hands it to ControlUtils.Call.
            ControlUtils.Call(string.Format("{0}.searched = {1};", clientId, value.FormatBoolean()));
        }

        /// <summary>
        /// The field opens its look-up page when its trigger is clicked.
        /// </summary>
        public static void TriggerFieldConsultaClick(this PEntitySearchField field)
        {
            // Ext.Net DirectEvents run this handler on the server when the client trigger is
            // clicked. Each call adds another subscription, so calling this twice on one field
            // runs the handler twice per click.
            field.DirectEvents.TriggerClick.Event += TriggerFieldConsultaClick_Event;
        }

        /// <summary>
        /// The field opens its look-up page on its special key.
        /// </summary>
        public static void TriggerFieldConsultaSpecialKey(this PEntitySearchField field)
        {
            // Same wiring as the click version, but for the special-key DirectEvent; it subscribes
            // the handler that looks up directly without opening a window.
            field.DirectEvents.SpecialKey.Event += TriggerFieldConsultaSpecialKey_Event;
        }

        /// <summary>
        /// Runs the look-up at once with the field's Parent as the container and its
        /// DefaultTextControl as the place for the found text. No prerequisite check is made on
        /// this path, and no window opens.
        /// </summary>
        public static void TriggerFieldConsultaSpecialKey_Event(object sender, DirectEventArgs e)
        {
            var triggerField = sender as PEntitySearchField;

            ControlUtils.EfetuaConsultaOnTriggerTextBox(triggerField.Parent, sender as PEntitySearchField, triggerField.DefaultTextControl);
        }

        /// <summary>
        /// Reached from the click handler when prerequisites are not satisfied, so the direct
        /// look-up gets the same PreRequisiteResult the click computed.
        /// </summary>
        public static void TriggerFieldConsultaBlurPreRequisites_Event(object sender, DirectEventArgs e, PreRequisiteResult preRequisite)
        {
            var triggerField = sender as PEntitySearchField;

            ControlUtils.EfetuaConsultaOnTriggerTextBox(triggerField.Parent, sender as PEntitySearchField, triggerField.DefaultTextControl, preRequisite);
        }

        /// <summary>
        /// Declared on object so it fits the DirectEvent handler signature. The sender must be a
        /// PEntitySearchField; any other sender makes the method do nothing.
        /// </summary>
        public static void TriggerFieldConsultaClick_Event(this object sender, DirectEventArgs e)
        {
            var triggerField = sender as PEntitySearchField;

            if (triggerField != null)
            {
                // Prerequisites are evaluated against the field's Parent. Their Value is later
                // passed to the window, and their IsSatisfied flag picks between the window and
                // the direct look-up.
                var preRequisite = triggerField.GetPreRequisites(triggerField.Parent, triggerField);

                if (preRequisite.IsSatisfied)
                {
                    // Defaults are set before OnWinConsultaBeforeShow is raised, so subscribers
                    // see 830 by 500 and may change the size or the focus flag.
                    var eventArgs = new WinConsultaBeforeShowEventArgs();
                    eventArgs.Width = 830;
                    eventArgs.Height = 500;
                    eventArgs.IsMoveNextFocusOnCloseWindow = true;
                    triggerField.OnWinConsultaBeforeShow(eventArgs);

                    // Applied after the event, so a WindowWidth set on the field wins over any
                    // subscriber. For example, with WindowWidth 600 and no WindowHeight, the
                    // window is 600 wide and keeps the height the event left, 500 by default.
                    if (triggerField.WindowWidth.HasValue)
                    {
                        eventArgs.Width = ConvertibleUtils.ToInteger(triggerField.WindowWidth);
                    }

                    if (triggerField.WindowHeight.HasValue)
                    {
                        eventArgs.Height = ConvertibleUtils.ToInteger(triggerField.WindowHeight);
                    }

                    // The page is found in Repository.Paginas by the field's ConsultaUrl. A null
                    // result shows an application error and stops before any window opens.
                    var page = Repository.Paginas[triggerField.ConsultaUrl];
                    if (page == null)
                    {
                        ControlUtils.ShowApplicationError("Page id not setted.");
                        return;
                    }

                    // by stays empty unless UniqueKeyExpressionList is set. A non-null list must
                    // hold at least one expression, since First throws InvalidOperationException
                    // on an empty sequence; only the first expression's access path is sent.
                    string by = "";
                    if (triggerField.UniqueKeyExpressionList != null)
                    {
                        by = triggerField.UniqueKeyExpressionList.First().GetFullQualifiedAccessPath();
                    }

                    // do carries the client ID of BtnAfterSearch, or an empty string when none is
                    // set.
                    string @do = triggerField.BtnAfterSearch != null ? triggerField.BtnAfterSearch.ClientID : "";

                    eventArgs.IsSearchOnly = true;
                    // The pre-filter conjunction is binary-serialized to a Base64 string so it can
                    // be passed to ShowWindowConsulta as text.
                    var spr = BinarySerializer.Base64StringSerialize(triggerField.GetPreFiltersConjunction());
                    // Arguments go in the order ShowWindowConsulta expects. They include the page
                    // Id as a string, the prerequisite Value, the serialized filters and the final
                    // width and height after event and field overrides. The literal false comes
                    // before the focus flag, followed by by, do, the maximize flag and
                    // ExtraQueryString.
                    ControlUtils.ShowWindowConsulta(triggerField.Page, GlobalObjetos.Sistema.ApplicationName,
                        triggerField.ConsultaUrl, triggerField.ClientID,
                        triggerField.DefaultTextControl.ClientID, Convert.ToString(page.Id), preRequisite.Value, spr, eventArgs.Width, eventArgs.Height, false,
                        eventArgs.IsMoveNextFocusOnCloseWindow, by, @do, triggerField.IsConsultaMaximized, triggerField.ExtraQueryString);
                }
                else
                {
                    // When prerequisites fail, no window opens. The direct look-up runs with the
                    // failed result instead.
                    TriggerFieldConsultaBlurPreRequisites_Event(sender, e, preRequisite);
                }
            }
        }

        public static void LoadEntity(this PEntitySearchField field)
        {
            // Only fields with an EntityFullName are looked up; otherwise the text is left as it
            // is.
            if (field.EntityFullName != null)
            {
                // The text is passed through OnlyNumericChars and written back before the look-up,
                // so the look-up reads the filtered text.
                field.Text = field.Text.OnlyNumericChars();
                ControlUtils.EfetuaConsultaOnTriggerTextBox(field.Parent, field, field.DefaultTextControl);
            }
        }
        #region Mascara texto

        /// <summary>
        /// Has three outcomes. It returns null when the control has no DataColumn, an empty string
        /// when the property value is null, and otherwise the value formatted by TipoDeDado.
        /// </summary>
        public static string GetMaskedText(this IEntityTextControl field, IEntity entityInstance)
        {
            if (field.DataColumn != null)
            {
                object value = field.DataColumn.Property.GetValue(entityInstance, null);

                if (value != null)
                {
                    var formatMask = "{0}";

                    if (field.Mascara != null)
                        formatMask = @"{0:" + System.Text.RegularExpressions.Regex.Escape(field.Mascara.Mask.Replace("9", "0")) + @"}";

                    switch (field.TipoDeDado)
                    {
                        // When the value is a string, the mask has no effect: string does not
                        // implement IFormattable, so the part after the colon is ignored and the
                        // text comes back unchanged.
                        case DataType.AlphaNumeric:
                            value = string.Format(formatMask, value);
                            break;

                        case DataType.Cep:
                        case DataType.Cpf:
                        case DataType.Cnpj:
                        case DataType.Cns:
                            // The empty string is replaced by "0" before Convert.ToInt64.
                            // Converting to a number lets the mask's zero placeholders restore
                            // leading zeros: with mask "99999-999", the value "01310100" becomes
                            // 1310100 and prints as "01310-100".
                            value = string.Format(formatMask, Convert.ToInt64(value.Equals("") ? "0" : value));
                            break;

                        case DataType.Integer:
                        case DataType.Long:
                            value = string.Format(formatMask, Convert.ToInt64(value.Equals("") ? "0" : value));
                            break;

                        case DataType.NumericReal:
                        case DataType.NumericPositive:
                        case DataType.NumericRealPositive:
                            // Parsed as double with "" read as 0, then formatted with the
                            // control's CasasDecimais by FormaterUtils.FormatNumber.
                            value = FormaterUtils.FormatNumber(ConvertibleUtils.ToDouble(value.Equals("") ? "0" : value), field.CasasDecimais);
                            break;

                        case DataType.Date:
                            // Date keeps only the day, month and year, as "dd/MM/yyyy". Datetime
                            // below is converted back to DateTime, and the final Convert.ToString
                            // prints it in the current culture's full date and time format.
                            value = Convert.ToDateTime(value).ToString("dd/MM/yyyy");
                            break;

                        case DataType.Datetime:
                            value = Convert.ToDateTime(value);
                            break;

                        case DataType.Textarea:
                            value = Convert.ToString(value);
                            break;

                        default:
                            // Every other type, such as Letter or Phone, is turned into text and
                            // passed through StrMax with the control's MaxLength.
                            value = Convert.ToString(value).StrMax(field.MaxLength);
                            break;
                    }

                    return Convert.ToString(value);
                }

                return "";
            }

            return null;
        }

        /// <summary>
        /// Formats a value already in hand, without reading an entity. Here null gives an empty
        /// string, and there is no "" guard, so Cep, Cpf, Cnpj, Cns, Integer and Long values must
        /// convert to Int64 (Convert.ToInt64 of "" throws FormatException).
        /// </summary>
        public static string GetMaskedText(this IEntityTextControl field, object value)
        {
            if (value == null)
            {
                return "";
            }

            var formatMask = "{0}";

            if (field.Mascara != null)
                formatMask = @"{0:" + System.Text.RegularExpressions.Regex.Escape(field.Mascara.Mask.Replace("9", "0")) + @"}";

            switch (field.TipoDeDado)
            {
                case DataType.AlphaNumeric:
                    value = string.Format(formatMask, value);
                    break;

                case DataType.Cep:
                case DataType.Cpf:
                case DataType.Cnpj:
                case DataType.Cns:
                    value = string.Format(formatMask, Convert.ToInt64(value));
                    break;

                case DataType.Integer:
                case DataType.Long:
                    value = string.Format(formatMask, Convert.ToInt64(value));
                    break;

                case DataType.NumericReal:
                case DataType.NumericPositive:
                case DataType.NumericRealPositive:
                    value = FormaterUtils.FormatNumber(ConvertibleUtils.ToDouble(value), field.CasasDecimais);
                    break;

                case DataType.Date:
                    // Unlike the entity overload, Date is not cut to "dd/MM/yyyy"; it prints in
                    // the current culture's date and time format, just as Datetime does.
                    value = Convert.ToDateTime(value);
                    break;

                case DataType.Datetime:
                    value = Convert.ToDateTime(value);
                    break;

                case DataType.Textarea:
                    value = Convert.ToString(value);
                    break;

                default:
                    value = Convert.ToString(value).StrMax(field.MaxLength);
                    break;
            }

            return Convert.ToString(value);
        }

        /// <summary>
        /// Same contract as the IEntityTextControl overload (null without a DataColumn, "" for a
        /// null value), with extra handling for empty document numbers, Letter and Phone.
        /// </summary>
        public static string GetMaskedText(this PTextBox field, IEntity entityInstance)
        {
            if (field.DataColumn != null)
            {
                object value = field.DataColumn.Property.GetValue(entityInstance, null);

                if (value != null)
                {
                    var formatMask = "{0}";

                    if (field.Mascara != null)
                        formatMask = @"{0:" + System.Text.RegularExpressions.Regex.Escape(field.Mascara.Mask.Replace("9", "0")) + @"}";

                    switch (field.TipoDeDado)
                    {
                        case DataType.AlphaNumeric:
                            value = string.Format(formatMask, value);
                            break;

                        case DataType.Cep:
                        case DataType.Cpf:
                        case DataType.Cnpj:
                        case DataType.Cns:
                            // A value whose FormatString is empty returns "" here, before
                            // Convert.ToInt64 could turn it into a masked zero such as
                            // "00000-000".
                            if (StringUtils.IsEmpty(value.FormatString()))
                            {
                                return "";
                            }

                            value = string.Format(formatMask, Convert.ToInt64(value.Equals("") ? "0" : value));
                            break;

                        case DataType.Integer:
                        case DataType.Long:
                            value = string.Format(formatMask, Convert.ToInt64(value.Equals("") ? "0" : value));
                            break;

                        case DataType.NumericReal:
                        case DataType.NumericPositive:
                        case DataType.NumericRealPositive:
                            value = FormaterUtils.FormatNumber(ConvertibleUtils.ToDouble(value.Equals("") ? "0" : value), field.CasasDecimais);
                            break;

                        case DataType.Date:
                            value = Convert.ToDateTime(value).ToString("dd/MM/yyyy");
                            break;

                        case DataType.Datetime:
                            value = Convert.ToDateTime(value);
                            break;
                        case DataType.Textarea:
                            value = Convert.ToString(value);
                            break;
                        case DataType.Letter:
                            // Letter text is passed through OnlyAlphaChars.
                            value = Convert.ToString(value).OnlyAlphaChars();
                            break;
                        case DataType.Phone:
                            // The entity must also implement IManagedEntity, or the cast throws
                            // InvalidCastException. While IsLoaded is false, the phone is returned
                            // as the raw string.
                            if (((IManagedEntity)entityInstance).IsLoaded)
                            {
                                // The three tests together mean a length of at most 11. Only such
                                // values go through FormatPhone; longer strings are returned
                                // unformatted.
                                if ((Convert.ToString(value).Length == 10) || (Convert.ToString(value).Length == 11)
                                    || (Convert.ToString(value).Length < 10))
                                {
                                    value = FormaterUtils.FormatPhone(Convert.ToString(value));
                                }
                            }
                            else
                            {
                                value = Convert.ToString(value);
                            }
                            break;
                        default:
                            value = Convert.ToString(value).StrMax(field.MaxLength);
                            break;
                    }
                    return Convert.ToString(value);
                }

                return "";
            }

            return null;
        }

        /// <summary>
        /// Checks in the reverse order of the other overloads but keeps the same results: null
        /// without a DataColumn, string.Empty for a null value.
        /// </summary>
        public static string GetMaskedText(this PTriggerField field, IEntity entityInstance)
        {
            if (field.DataColumn == null)
            {
                return null;
            }

            var value = field.DataColumn.Property.GetValue(entityInstance, null);

            if (value == null)
            {
                return string.Empty;
            }

            string formatMask = "{0}";

            if (field.Mascara != null)
            {
                formatMask = @"{0:" + System.Text.RegularExpressions.Regex.Escape(field.Mascara.Mask.Replace("9", "0")) + @"}";
            }

            switch (field.TipoDeDado)
            {
                case DataType.AlphaNumeric:
                    value = string.Format(formatMask, value);
                    break;

                case DataType.Integer:
                case DataType.Cep:
                case DataType.Cpf:
                case DataType.Cnpj:
                case DataType.Cns:
                case DataType.Long:
                    // All integer-like types go through ToLongOnlyNumbers, so a string keeps only
                    // what OnlyNumber returns and an empty result counts as 0. The mask then adds
                    // the separators back, so the digits 12345678 with mask "99.999-999" print as
                    // "12.345-678".
                    value = string.Format(formatMask, ToLongOnlyNumbers(value));
                    break;

                // NumericReal and NumericRealPositive are formatted as numbers with CasasDecimais.
                case DataType.NumericReal:
                case DataType.NumericRealPositive:
                    value = FormaterUtils.FormatNumber(ConvertibleUtils.ToDouble(value), field.CasasDecimais);
                    break;

                case DataType.Date:
                    value = Convert.ToDateTime(value).ToString("dd/MM/yyyy");
                    break;

                case DataType.Datetime:
                    value = Convert.ToDateTime(value);
                    break;

                case DataType.Textarea:
                    value = Convert.ToString(value);
                    break;

                // NumericPositive is not listed in this overload, so it lands here together with
                // Letter, Phone and other types, and is cut by StrMax.
                default:
                    value = Convert.ToString(value).StrMax(field.MaxLength);
                    break;
            }

            return Convert.ToString(value);
        }

        /// <summary>
        /// The value overload for text boxes. It differs from the entity overloads: Percent is
        /// formatted as a number, dates use FormaterUtils.FormatDate, and Datetime prints only the
        /// time.
        /// </summary>
        public static string GetMaskedText(this PTextBox field, object value)
        {
            if (value == null)
            {
                return "";
            }

            var formatMask = "{0}";

            if (field.Mascara != null)
                formatMask = @"{0:" + System.Text.RegularExpressions.Regex.Escape(field.Mascara.Mask.Replace("9", "0")) + @"}";

            switch (field.TipoDeDado)
            {
                case DataType.AlphaNumeric:
                    value = string.Format(formatMask, value);
                    break;

                case DataType.Cep:
                case DataType.Cpf:
                case DataType.Cnpj:
                case DataType.Cns:
                    // Document numbers are turned into text with FormaterUtils.FormatString before
                    // the mask is applied.
                    value = string.Format(formatMask, FormaterUtils.FormatString(value));
                    break;

                case DataType.Integer:
                case DataType.Long:
                    // Integer and Long text is converted with FormatString and then
                    // ConvertibleUtils.ToLong, so the mask applies to a number and its zero
                    // placeholders work.
                    value = string.Format(formatMask, ConvertibleUtils.ToLong(FormaterUtils.FormatString(value)));
                    break;

                case DataType.NumericReal:
                case DataType.NumericPositive:
                case DataType.NumericRealPositive:
                case DataType.Percent:
                    // Splits CasasDecimais into a part of at most 2 and the rest. With
                    // CasasDecimais 4, FormatNumber gets 2 and 2; with 1, it gets 1 and 0. The
                    // value is parsed with the en-US culture, so a text value must use '.' as its
                    // decimal separator.
                    int casasDecimaisPadrao = CollectionUtils.Min(2, field.CasasDecimais);
                                      
                    value = FormaterUtils.FormatNumber(ConvertibleUtils.ToDouble(value, CultureUtils.EN_US), casasDecimaisPadrao, field.CasasDecimais-casasDecimaisPadrao);
                    break;

                case DataType.Date:
                    value = FormaterUtils.FormatDate(ConvertibleUtils.ToDateTime(value));
                    break;

                case DataType.Datetime:
                    // A TimeSpan is printed with "hh\:mm" and any other value is read as a
                    // DateTime and printed with "HH\:mm". TimeSpan custom formats require the
                    // colon to be escaped, and for DateTime the escape gives a literal colon
                    // instead of the culture's time separator. HH is the 24-hour clock.
                    value = value is TimeSpan ? FormaterUtils.FormatTime((TimeSpan)value, "hh\\:mm") : FormaterUtils.FormatTime(ConvertibleUtils.ToDateTime(value), "HH\\:mm");
                    break;

                case DataType.Textarea:
                    value = Convert.ToString(value);
                    break;

                default:
                    value = Convert.ToString(value).StrMax(field.MaxLength);
                    break;
            }

            return Convert.ToString(value);
        }

        #endregion Mascara texto

        #region Get Value
        /// <summary>
        /// Reads the text as a decimal in pt-BR, where ',' is the decimal separator. Types other
        /// than numeric and Percent return 0.
        /// </summary>
        public static decimal GetDecimalValue(this PTriggerField field, int? decimals = null)
        {
            switch (field.TipoDeDado)
            {
                case DataType.NumericReal:
                case DataType.NumericPositive:
                case DataType.NumericRealPositive:
                    // Rounds to decimals when given, otherwise to CasasDecimais, which must be in
                    // 0..28 for decimal. Math.Round rounds halves to even: with 2 places,
                    // "1.234,567" gives 1234.57 and "2,345" gives 2.34.
                    return Math.Round(ConvertibleUtils.ToDecimal(field.Text, CultureUtils.PT_BR), decimals ?? field.CasasDecimais);
                case DataType.Percent:
                    // Percent is not rounded; it is converted whole by ToDecimalPTBR.
                    return field.Text.ToDecimalPTBR();
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Works like the trigger-field overload except that every non-numeric type is also parsed
        /// with ToDecimalPTBR instead of returning 0.
        /// </summary>
        public static decimal GetDecimalValue(this PTextBox field, int? decimals = null)
        {
            switch (field.TipoDeDado)
            {
                case DataType.NumericReal:
                case DataType.NumericPositive:
                case DataType.NumericRealPositive:
                    return Math.Round(ConvertibleUtils.ToDecimal(field.Text, CultureUtils.PT_BR), decimals ?? field.CasasDecimais);
                case DataType.Percent:
                    return field.Text.ToDecimalPTBR();
                default:
                    return field.Text.ToDecimalPTBR();
            }
        }

        public static decimal? GetDecimalNullValue(this PTextBox field, int? decimals = null)
        {
            // Only null or empty text gives null. Text made of spaces still goes to the parser.
            if (string.IsNullOrEmpty(field.Text))
            {
                return null;
            }

            return field.GetDecimalValue(decimals);
        }

        public static double GetDoubleValue(this PTextBox field)
        {
            switch (field.TipoDeDado)
            {
                case DataType.NumericReal:
                case DataType.NumericPositive:
                case DataType.NumericRealPositive:
                    // Math.Round on double takes 0..15 digits, so a CasasDecimais outside that
                    // range throws ArgumentOutOfRangeException.
                    return Math.Round(ConvertibleUtils.ToDouble(field.Text, CultureUtils.PT_BR), field.CasasDecimais);

                default:
                    return field.Text.ToDoublePTBR();
            }
        }

        public static double? GetDoubleNullValue(this PTextBox field)
        {
            if (string.IsNullOrEmpty(field.Text))
            {
                return null;
            }

            return field.GetDoubleValue();
        }

        /// <summary>
        /// Empty text counts as 0, not as missing; use GetIntegerNullValue to tell the two apart.
        /// </summary>
        public static int GetIntegerValue(this PTextBox field)
        {
            if (string.IsNullOrEmpty(field.Text))
            {
                return 0;
            }

            switch (field.TipoDeDado)
            {
                case DataType.Integer:
                case DataType.Long:
                    // Integer and Long are both read with Convert.ToInt32 in the current culture.
                    // Text with separators throws FormatException, and a Long above 2,147,483,647
                    // throws OverflowException.
                    return Convert.ToInt32(field.Text);
            }

            return field.Text.ToInteger();
        }

        public static int? GetIntegerNullValue(this PTextBox field)
        {
            // Null or empty text gives null; any other text goes to GetIntegerValue.
            if (string.IsNullOrEmpty(field.Text))
            {
                return null;
            }

            return field.GetIntegerValue();
        }
        #endregion Get Value

        #region set entity value by property type

        /// <summary>
        /// An entity-first form for call sites that start from the entity. It forwards to the
        /// control-first overload below.
        /// </summary>
        public static void SetEntityValueByPropertyType(this IEntity entityInstance, PTextBox field)
        {
            field.SetEntityValueByPropertyType(entityInstance);
        }


        /// <summary>
        /// Picks the parsing by the CLR type of the target property rather than by TipoDeDado. A
        /// Nullable&lt;T&gt; property reports TypeCode.Object, and decimal has no case of its own,
        /// so both fall to the default branch and are only converted by ConvertType.
        /// </summary>
        public static void SetEntityValueByPropertyType(this PTextBox field, IEntity entityInstance)
        {
            if (field.DataColumn != null)
            {
                object value;
                switch (Type.GetTypeCode(field.DataColumn.Property.PropertyType))
                {
                    case TypeCode.String:
                        value = field.Text.StrMax(field.MaxLength);
                        break;

                    case TypeCode.Single:
                    case TypeCode.Double:
                        // The text is parsed as a double with its decimal separator kept.
                        value = field.Text.StrToDouble();
                        break;

                    case TypeCode.Byte:
                    case TypeCode.SByte:
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                        // Every integer width is first parsed as Int32 from OnlyAlphaNumericChars,
                        // then turned into the property's own type by ConvertType.
                        value = Convert.ToInt32(field.Text.OnlyAlphaNumericChars());
                        break;

                    case TypeCode.DateTime:
                        // Convert.ToDateTime parses with the current culture.
                        value = Convert.ToDateTime(field.Text);
                        break;

                    default:
                        value = field.Text.StrMax(field.MaxLength);
                        break;
                }

                // The property setter receives the value already converted to its declared type.
                // Without ConvertType, for example, an Int32 written to an Int64 property would
                // make SetValue throw ArgumentException.
                field.DataColumn.Property.SetValue(entityInstance, value.ConvertType(field.DataColumn.Property.PropertyType), null);
            }
        }
        #endregion

        #region Set entity value
        /// <summary>
        /// Each entity-first overload only forwards to the matching control-first SetEntityValue.
        /// </summary>
        public static void SetEntityValue(this IEntity entityInstance, PTextBox field)
        {
            field.SetEntityValue(entityInstance);
        }

        public static void SetEntityValue(this IEntity entityInstance, PTextArea field)
        {
            field.SetEntityValue(entityInstance);
        }

        public static void SetEntityValue(this IEntity entityInstance, PDateBox field)
        {
            field.SetEntityValue(entityInstance);
        }

        public static void SetEntityValue(this IEntity entityInstance, PComboBox field)
        {
            field.SetEntityValue(entityInstance);
        }

        public static void SetEntityValue(this IEntity entityInstance, PCheckBox field)
        {
            field.SetEntityValue(entityInstance);
        }

        public static void SetEntityValue(this IEntity entityInstance, PEntitySearchField field)
        {
            field.SetEntityValue(entityInstance);
        }

        public static void SetEntityValue(this IEntity entityInstance, PTriggerField field)
        {
            field.SetEntityValue(entityInstance);
        }

        public static void SetEntityValue(this PEntitySearchField field, IEntity entityInstance)
        {
            if (field.DataColumn != null)
            {
                // TextFullKey holds the key text. When it is empty, the search is skipped and the
                // property is set to null below.
                string textFullKey = field.TextFullKey;
                IEntity entity = null;

                if (!string.IsNullOrEmpty(textFullKey))
                {
                    // Coloca na entidade a instancia da entidade derivada da tabela referente ao campo
                    Type entityProp = field.DataColumn.Property.PropertyType;
                    // A fresh instance of the property's declared type, created from its assembly
                    // and full name, serves as the template for the query.
                    var entidade = EntityUtils.InitializeEntity<IEntity>(entityProp.Assembly, entityProp.FullName);
                    // Picks the expressions in order. The field's ExpressionList comes first.
                    // Next, when the target entity has DefaultTextExpressions, the template's
                    // DefaultTextExpressions are used. Otherwise the search uses the key criteria
                    // only.
                    if (field.ExpressionList != null)
                    {
                        entity = EntityUtils.GetEntityByCriteria(entidade, field.ExpressionList, DetachedCriteria.NewFromKeys(entidade, textFullKey));
                    }
                    else if (entityInstance.DefaultTextExpressions != null)
                    {
                        entity = EntityUtils.GetEntityByCriteria(entidade, entidade.DefaultTextExpressions, DetachedCriteria.NewFromKeys(entidade, textFullKey));
                    }
                    else
                    {
                        entity = EntityUtils.GetEntityByCriteria(entidade, DetachedCriteria.NewFromKeys(entidade, textFullKey));
                    }
                }

                // Written even when nothing was found, so a failed or empty key clears any entity
                // the property held before.
                field.DataColumn.Property.SetValue(entityInstance, entity, null);

                // The property is read back, so any found entity counts as success. On failure,
                // the field is reset only if the user had typed something.
                if (field.DataColumn.Property.GetValue(entityInstance, null) == null)
                {
                    // Se não achou a entidade e existe texto, limpa o campo
                    if (!string.IsNullOrEmpty(field.Text))
                    {
                        // The fields are cleared and focused first. The message is placed in
                        // DefaultTextControl last, so the Clear calls do not wipe it out.
                        field.Clear();
                        field.DefaultTextControl.Clear();
                        field.ClearRequisiteFor(field.Parent);
                        field.Focus();

                        field.DefaultTextControl.Text = "Registro não encontrado.";
                    }
                }
            }
        }

        public static void SetEntityValue(this PTriggerField field, IEntity entityInstance)
        {
            if (field.DataColumn != null)
            {
                // Writes the text filtered by OnlyNumericChars as a string, without ConvertType,
                // so the property must accept a string; otherwise SetValue throws
                // ArgumentException.
                field.DataColumn.Property.SetValue(entityInstance, field.Text.OnlyNumericChars(), null);
                if (field.DataColumn.Property.GetValue(entityInstance, null) == null)
                {
                    // Se não achou a entidade e existe texto, limpa o campo
                    if (!string.IsNullOrEmpty(field.Text))
                    {
                        field.Clear();
                        field.Focus();
                        // Here the not-found message is written into the field itself, since a
                        // trigger field has no separate text control.
                        field.Text = "Registro não encontrado.";
                    }
                }
            }
        }

        public static void SetEntityValue(this PTextBox field, IEntity entityInstance)
        {
            if (field.DataColumn != null)
            {
                object value;
                // Parses by TipoDeDado. Phone and the document types keep the text from
                // OnlyNumericChars, while Date and Datetime both go through Convert.ToDateTime in
                // the current culture.
                switch (field.TipoDeDado)
                {
                    case DataType.AlphaNumeric: value = field.Text.StrMax(field.MaxLength); break;
                    case DataType.Phone:
                    case DataType.Cep:
                    case DataType.Cpf:
                    case DataType.Cnpj:
                    case DataType.Cns:
                        value = field.Text.OnlyNumericChars();
                        break;
                    case DataType.Integer:
                    case DataType.Long:
                        // Parsed as Int64 from the digits; empty text stores no value.
                        value = StringUtils.IsEmpty(field.Text) ? null : (object)ToLongOnlyNumbers(field.Text);
                        break;
                    case DataType.NumericReal:
                    case DataType.NumericPositive:
                    case DataType.NumericRealPositive:
                        // Numeric types go through StrToDouble; ConvertType below then fits the
                        // result to the property, such as decimal.
                        value = field.Text.StrToDouble();
                        break;
                    case DataType.Date:
                    case DataType.Datetime:
                        value = Convert.ToDateTime(field.Text);
                        break;
                    case DataType.Textarea:
                        value = field.Text.StrMax(field.MaxLength);
                        break;
                    case DataType.Letter:
                        value = field.Text.StrMax(field.MaxLength).OnlyAlphaChars();
                        break;
                    default: value = field.Text.StrMax(field.MaxLength); break;
                }

                // ConvertType is also called when value is null (the empty Integer or Long case),
                // since an extension method can be called on a null receiver.
                field.DataColumn.Property.SetValue(entityInstance, value.ConvertType(field.DataColumn.Property.PropertyType), null);
            }
        }

        public static void SetEntityValue(this PTextArea field, IEntity entityInstance)
        {
            if (field.DataColumn != null)
            {
                object value;
                switch (field.TipoDeDado)
                {
                    case DataType.AlphaNumeric: value = field.Text.StrMax(field.MaxLength); break;
                    case DataType.Phone:
                    case DataType.Cep:
                    case DataType.Cpf:
                    case DataType.Cnpj:
                    case DataType.Cns: value = field.Text.OnlyNumericChars(); break;
                    case DataType.Integer:
                    // Unlike PTextBox, a text area reads Integer and Long with Convert.ToInt32
                    // from OnlyAlphaNumericChars, so values above the Int32 range throw
                    // OverflowException.
                    case DataType.Long: value = Convert.ToInt32(field.Text.OnlyAlphaNumericChars()); break;
                    case DataType.NumericReal:
                    case DataType.NumericPositive:
                    case DataType.NumericRealPositive: value = field.Text.StrToDouble(); break;
                    case DataType.Date:
                    case DataType.Datetime: value = Convert.ToDateTime(field.Text); break;
                    case DataType.Textarea: value = field.Text.StrMax(field.MaxLength); break;
                    default: value = field.Text.StrMax(field.MaxLength); break;
                }

                field.DataColumn.Property.SetValue(entityInstance, value.ConvertType(field.DataColumn.Property.PropertyType), null);
            }
        }

        public static void SetEntityValue(this PDateBox field, IEntity entityInstance)
        {
            if (field.DataColumn != null)
            {
                // An empty box writes null; any other text is parsed by Convert.ToDateTime in the
                // current culture.
                object value = StringUtils.IsEmpty(field.Text) ? (object)null : Convert.ToDateTime(field.Text);
                // The value is written without ConvertType, so the property must accept DateTime,
                // such as DateTime or DateTime?.
                field.DataColumn.Property.SetValue(entityInstance, value, null);
            }
        }

        public static void SetEntityValue(this PComboBox field, IEntity entityInstance)
        {
            if (field.DataColumn != null)
            {
                // Takes the selected item's Value, applies StrMax, then converts it to the
                // property type. With FillFromEnum items the value is the enum number as text,
                // such as "3", which ConvertType turns into the property's type.
                object value = field.SelectedItem.Value.StrMax(field.MaxLength).ConvertType(field.DataColumn.Property.PropertyType);
                field.DataColumn.Property.SetValue(entityInstance, value, null);
            }
        }

        public static void SetEntityValue(this PCheckBox field, IEntity entityInstance)
        {
            if (field.DataColumn != null)
            {
                object value = field.Checked;

                // A string property stores whatever DbTypeUtils.GetSqlStringValue makes of the
                // boolean. Any other property gets the boolean itself, so it must accept bool.
                if (field.DataColumn.Property.PropertyType == typeof(string))
                {
                    field.DataColumn.Property.SetValue(entityInstance, DbTypeUtils.GetSqlStringValue(value, null), null);
                }
                else
                {
                    field.DataColumn.Property.SetValue(entityInstance, value, null);
                }
            }
        }
        #endregion Set entity value

        #region set text value

        public static void SetTextValue(this PEntitySearchField field, IEntity entityInstance)
        {
            // Does nothing for a null entity or a field without EntityFullName. Otherwise
            // SearchEntity fills the field from the entity.
            if (field.EntityFullName != null && entityInstance != null)
            {
                field.SearchEntity(entityInstance);
            }
        }

        public static void SetTextValue(this IEntity entityInstance, PEntitySearchField field)
        {
            field.SetTextValue(entityInstance);
        }

        public static void SetTextValue(this IEntity entityInstance, PTriggerField field)
        {
            field.SetTextValue(entityInstance);
        }


        public static void SetTextValue(this PTextBox field, IEntity entityInstance)
        {
            // Without a DataColumn, GetMaskedText returns null, and that null is written to Text.
            field.Text = field.GetMaskedText(entityInstance);
        }

        public static void SetTextValue(this IEntity entityInstance, PTextBox field)
        {
            field.SetTextValue(entityInstance);
        }

        public static void SetTextValue(this PTextBox field, object value, bool isWithFocus = false)
        {
            // value is typed object, so the PTextBox object overload of GetMaskedText is chosen
            // even when an entity is passed.
            field.Text = field.GetMaskedText(value);
            if (isWithFocus)
            {
                // When asked, the script from SetFocusSelect is run through ControlUtils.Call
                // after the text is set.
                ControlUtils.Call(field.SetFocusSelect());
            }
        }

        public static void SetTextValue(this PTextArea field, string value)
        {
            // Convert.ToString turns a null string into an empty string, so a null value clears
            // the area.
            field.Text = Convert.ToString(value);
        }

        public static void SetTextValue(this PTextArea field, IEntity entityInstance)
        {
            // The cast makes the call use the IEntityTextControl overload of GetMaskedText.
            field.Text = ((IEntityTextControl)field).GetMaskedText(entityInstance);
        }

        public static void SetTextValue(this IEntity entityInstance, PTextArea field)
        {
            field.SetTextValue(entityInstance);
        }

        public static void SetTextValue(this PDateBox field, object value)
        {
            // No date formatting is done here; the value's own Convert.ToString result is written,
            // in the current culture for a DateTime.
            field.Text = Convert.ToString(value);
        }

        public static void SetTextValue(this PDateBox field, IEntity entityInstance)
        {
            if (field.DataColumn != null)
            {
                object value = field.DataColumn.Property.GetValue(entityInstance, null);
                // A null property value returns early and leaves the box's current text in place
                // instead of clearing it.
                if (value == null) return;

                field.Text = DbTypeUtils.GetStringValue(value);
            }
        }

        public static void SetTextValue(this IEntity entityInstance, PDateBox field)
        {
            field.SetTextValue(entityInstance);
        }

        public static void SetTextValue(this PComboBox field, IEntity entityInstance)
        {
            if (field.DataColumn != null)
            {
                // A null string from GetStringValue returns early and keeps the current selection.
                string value = DbTypeUtils.GetStringValue(field.DataColumn.Property.GetValue(entityInstance,null));
                if (value == null)
                {
                    return;
                }

                // With items loaded, the value goes through SetInitValue. A combo without items
                // just shows the text.
                if (field.Items.Count > 0)
                {
                    field.SetInitValue(value);
                }
                else
                {
                    field.Text = value;
                }
            }
        }

        /// <summary>
        /// Selects the item of the value (an enum by its number, as FillFromEnum adds them) and fires
        /// the select event on the client.
        /// </summary>
        public static void SetValueAndFireSelect(this PComboBox field, object value)
        {
            ExtHelper.CallSetValueAndFireSelect(field, DbTypeUtils.GetStringValue(value));
        }

        public static void SetTextValue(this PComboBox field, object value)
        {
            // Same rules as the entity overload, for a value that is already in hand.
            string strValue = DbTypeUtils.GetStringValue(value);

            if (strValue == null)
            {
                return;
            }

            if (field.Items.Count > 0)
            {
                field.SetInitValue(strValue);
            }
            else
            {
                field.Text = strValue;
            }
        }

        public static void SetTextValue(this PTriggerField field, object value)
        {
            // Formats through GetTextValue, whose rules differ from GetMaskedText: document
            // numbers, CEP and phone use dedicated formatters, and Datetime expects a TimeSpan.
            field.Text = GetTextValue(field, value);
        }

        public static void SetTextValue(this PTriggerField field, IEntity entityInstance)
        {
            // Uses the PTriggerField overload of GetMaskedText, so Integer and document types are
            // read through ToLongOnlyNumbers.
            field.Text = field.GetMaskedText(entityInstance);
        }

        public static void SetTextValue(this IEntity entityInstance, PComboBox field)
        {
            field.SetTextValue(entityInstance);
        }
        #endregion set text value

        #region get date

        public static bool HasDateTime(this PDateBox field)
        {
            // Empty text means no date. Other text must parse with Convert.ToDateTime, or
            // FormatException is thrown.
            if (StringUtils.IsEmpty(field.Text))
            {
                return false;
            }

            DateTime date = Convert.ToDateTime(field.Text);

            // DateTime.MinValue is treated as no date.
            if (date == DateTime.MinValue)
            {
                return false;
            }

            return true;
        }

        public static bool DontHasDateTime(this PDateBox field)
        {
            return !field.HasDateTime();
        }

        public static DateTime? GetDateTime(this PDateBox field)
        {
            if (StringUtils.IsEmpty(field.Text))
            {
                return null;
            }

            DateTime date = Convert.ToDateTime(field.Text);

            if (date == DateTime.MinValue)
            {
                return null;
            }

            // Non-empty text gives the parsed date together with the current
            // DateTime.Now.TimeOfDay through DateTimeUtils.CreateDateTime, so two calls can return
            // different times.
            return DateTimeUtils.CreateDateTime(date, DateTime.Now.TimeOfDay);
        }

        #endregion get date

        #region get time

        public static TimeSpan? GetTime(this PTimeBox field)
        {
            if (StringUtils.IsEmpty(field.Text))
            {
                return null;
            }

            // A SelectedTime with negative hours is reported as no time.
            if (field.SelectedTime.Hours < 0)
            {
                return null;
            }

            return field.SelectedTime;
        }

        public static DateTime? GetTime(this PTextBox field)
        {
            if (string.IsNullOrEmpty(field.Text))
            {
                return null;
            }

            // Parsed with the ToDateTime extension; a MinValue result gives null.
            DateTime date = field.Text.ToDateTime();

            if (date == DateTime.MinValue)
            {
                return null;
            }

            return date;
        }

        public static TimeSpan? GetTimeSpan(this PTextBox field)
        {
            if (string.IsNullOrEmpty(field.Text))
            {
                return null;
            }

            DateTime date = field.Text.ToDateTime();

            if (date == DateTime.MinValue)
            {
                return null;
            }

            // Returns only the time part of the parsed value, dropping the date.
            return date.TimeOfDay;
        }
        #endregion get time

        public static T GetValue<T>(this PComboBox field)
        {
            // An empty selection returns default(T): null for reference and nullable types, 0 for
            // numeric types.
            if (StringUtils.IsEmpty(field.SelectedItem.Value))
            {
                return default(T);
            }

            // The value is converted to GetPureType of T and then cast to T. A boxed int can be
            // unboxed to int? this way.
            return (T)ConvertUtils.ConvertType(field.SelectedItem.Value, typeof(T).GetPureType());
        }

        public static void FillFromEnum<T>(this PComboBox field) where T : System.Enum
        {
            // Items are appended, never cleared, so filling twice doubles the list. Enum.GetValues
            // returns members ordered by their numeric value.
            foreach (T enumItem in System.Enum.GetValues(typeof(T)))
            {
                // Each item shows the enum's Description, or the enum's full type name when
                // Description is null. Its value is the member's number as text, so an enum member
                // with value 3 stores "3".
                field.Items.Add(new ListItem(enumItem.Description() ?? typeof(T).ToString(), ConvertibleUtils.ToInteger(enumItem).FormatString()));
            }

            // The first item is selected after filling.
            field.SelectedIndex = 0;
        }

        public static void FillFromEnum(this PComboBox field, Type enumType)
        {
            foreach (System.Enum enumItem in System.Enum.GetValues(enumType))
            {
                field.Items.Add(new ListItem(enumItem.Description() ?? enumType.ToString(), ConvertibleUtils.ToInteger(enumItem).FormatString()));
            }

            field.SelectedIndex = 0;
        }

        public static void FillFromEnumNull<T>(this PComboBox field) where T : System.Enum
        {
            // The "Vazio" item is added first with a null Value, so it sits at index 0, which
            // FillFromEnum then selects.
            field.Items.Add(new ListItem() { Text = "Vazio", Value = null });
            field.FillFromEnum<T>();
        }

        public static void FillFromEnumNull(this PComboBox field, Type enumType)
        {
            field.Items.Add(new ListItem() { Text = "Vazio", Value = null });
            field.FillFromEnum(enumType);
        }

        /// <summary>
        /// Formats a value for any IEntityControl by TipoDeDado, using named formatters where
        /// GetMaskedText would use a mask.
        /// </summary>
        public static string GetTextValue(IEntityControl control, object objectValue)
        {
            string valor;

            switch (control.TipoDeDado)
            {
                case DataType.AlphaNumeric:
                    valor = Convert.ToString(objectValue).StrMax(control.MaxLength);
                    break;

                case DataType.Integer:
                case DataType.Long:
                    valor = Convert.ToString(objectValue).OnlyAlphaNumericChars();
                    break;

                case DataType.NumericReal:
                case DataType.NumericPositive:
                case DataType.NumericRealPositive:
                    // Numeric types are formatted in pt-BR with FormatNumber's defaults; Percent
                    // passes 0 and CasasDecimais as extra arguments.
                    valor = objectValue.FormatNumber(CultureUtils.PT_BR);
                    break;
                
                case DataType.Percent:
                    valor = objectValue.FormatNumber(CultureUtils.PT_BR, 0, control.CasasDecimais);
                    break;

                case DataType.Cpf:
                case DataType.Cnpj:
                case DataType.Cns:
                    // Cpf, Cnpj and Cns all go through FormatCpfCnpj.
                    valor = objectValue.FormatCpfCnpj();
                    break;

                case DataType.Cep:
                    valor = objectValue.FormatCep();
                    break;

                case DataType.Phone:
                    valor = objectValue.FormatPhone();
                    break;

                case DataType.Date:
                    valor = ConvertibleUtils.ToDateTime(objectValue).FormatDate();
                    break;

                case DataType.Datetime:
                    // Datetime requires a boxed TimeSpan. A DateTime throws InvalidCastException,
                    // and null throws NullReferenceException on unboxing.
                    valor = ((TimeSpan)objectValue).FormatTime();
                    break;

                case DataType.Textarea:
                    valor = Convert.ToString(objectValue).StrMax(control.MaxLength);
                    break;

                case DataType.Letter:
                    valor = Convert.ToString(objectValue).StrMax(control.MaxLength).OnlyAlphaChars();
                    break;

                default:
                    valor = Convert.ToString(objectValue).StrMax(control.MaxLength);
                    break;
            }

            return valor;
        }

        public static string GetSelectedId(this PGridPanel grid)
        {
            // The grid's primary selection model must be a RowSelectionModel, or the cast throws
            // InvalidCastException.
            var rowSelection = (RowSelectionModel)grid.SelectionModel.Primary;

            // A negative SelectedIndex means no row is selected and gives null; otherwise the
            // selected row's RecordID is returned.
            if (rowSelection.SelectedIndex < 0)
            {
                return null;
            }

            return rowSelection.SelectedRow.RecordID;
        }

        public static void SetCheckValue(this PCheckBox field, IEntity entityInstance)
        {
            if (field.DataColumn != null)
            {
                // Checked only when the stored value converts to Int16 1. A bool true gives 1 and
                // null gives 0, so a null property leaves the box unchecked.
                field.Checked = Convert.ToInt16(field.DataColumn.Property.GetValue(entityInstance, null)) == 1;
            }
        }

        public static void SetCheckValue(this IEntity entityInstance, PCheckBox field)
        {
            field.SetCheckValue(entityInstance);
        }

        public static void SetValue(this PCheckBox field, object value)
        {
            // Convert.ToBoolean: null gives false, any nonzero number gives true, and "True" or
            // "false" parse by name. Text such as "1" throws FormatException.
            field.Checked = Convert.ToBoolean(value);
        }

        internal static long ToLongOnlyNumbers(object pValue)
        {
            var str = pValue as string;
            // A string goes through OnlyNumber, so text like "12-34" becomes 1234 if OnlyNumber
            // keeps only the digits.
            if (str != null)
            {
                string onlyNumber = str.OnlyNumber();

                if (string.IsNullOrEmpty(onlyNumber))
                {
                    // A string with no digits counts as 0 instead of making Convert.ToInt64 throw
                    // on "".
                    onlyNumber = "0";
                }

                return Convert.ToInt64(onlyNumber);
            }
            // A non-string value goes straight to Convert.ToInt64: a boxed int 42 gives 42, and
            // null gives 0.
            return Convert.ToInt64(pValue);
        }
    }
}
