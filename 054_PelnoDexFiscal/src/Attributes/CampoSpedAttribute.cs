/*
 * Turns one record property into the text of a SPED field, driven by settings for field kind,
 * maximum length, decimal places, exact-width padding, whether the field is required, and a
 * description used in error messages. GetValorFormatado is the entry point. It takes the owning
 * Registro, the reflected property and that property's current value, converts the value according
 * to its runtime type, optionally pads it, and then applies the length limit. A missing required
 * value, or a type it cannot handle, raises InvalidOperationException naming the property and the
 * record.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Veltatec.Base.Utils;
using PelnoDex.Fiscal;

namespace PelnoDex.Fiscal.Attributes {
    public class CampoSpedAttribute : Attribute {
        public TipoCampo Tipo { get; set; }

        public int Tamanho { get; set; }

        public int Decimais { get; set; }

        public bool PreencherQuantidadeExata { get; set; }

        public bool Obrigatorio { get; set; }

        public string Descricao { get; set; }

        /// <summary>
        /// Defaults are a character field, maximum length 255, no padding, required, and 2
        /// decimals, so a bare [CampoSped] rejects a null value.
        /// </summary>
        public CampoSpedAttribute() {
            Tipo = TipoCampo.Caractere;
            Tamanho = 255;
            PreencherQuantidadeExata = false;
            Obrigatorio = true;
            Decimais = 2;
        }

        public string GetValorFormatado(Registro registro, PropertyInfo property, object value) {
            // A null value returns null only for optional fields; a required field throws here. A
            // boxed non-nullable decimal such as VL_REC is never null, so it always passes this
            // check.
            if (value == null) {
                if (Obrigatorio) throw new InvalidOperationException("O campo [" + Formatar() + "] do registro [" + GetRegistro() + "] é obrigatório.");
                return null;
            }

            string valorFormatado;

            // Type checks run on the boxed runtime value in this order. Decimals go through
            // FormatDecimal with the pt-BR culture and Decimais places, and dates use ddMMyyyy, so
            // 5 March 2021 becomes "05032021". Any other type that is not an enum, such as long or
            // double, reaches the throw.
            if (value is string) valorFormatado = string.Format("{0}", value);
            else if (value is decimal) valorFormatado = FormaterUtils.FormatDecimal(value, Veltatec.Base.Utils.CultureUtils.PT_BR, Decimais, false);
            else if (value is int) valorFormatado = string.Format("{0}", value);
            else if (value is DateTime) valorFormatado = string.Format("{0:ddMMyyyy}", value);
            else if (TypeUtils.GetPureType(property.PropertyType).IsEnum) {
                var enumValue = (Enum)value;
                valorFormatado = GetDescription(enumValue);
            } else throw new InvalidOperationException("O tipo da propridade [" + Formatar() + "] é inválido para a definição do registro [" + GetRegistro() + "].");

            // Padding to Tamanho happens before the length limit: Numerico fields pad on the left
            // with "0", and every other kind pads on the right with " ".
            if (PreencherQuantidadeExata) {
                if (Tipo == TipoCampo.Numerico) valorFormatado = StringUtils.PadLeft(valorFormatado, Tamanho, "0");
                else valorFormatado = StringUtils.PadRight(valorFormatado, Tamanho, " ");
            }

            // StringUtils.StrMax with Tamanho is the last step, applied after any padding.
            return StringUtils.StrMax(valorFormatado, Tamanho);

            // Both local helpers only build error text: the property name, plus Descricao when it
            // is set, and the record's type name followed by its ToString.
            string Formatar() {
                var propriedade = property.Name;

                if (!string.IsNullOrEmpty(Descricao)) propriedade += ": " + Descricao;

                return propriedade;
            }

            string GetRegistro() {
                return string.Format("{0}: {1}", registro.GetType().Name, registro);
            }
        }

        /// <summary>
        /// Falls back to EnumUtils.GetValueAsString when no Description is found, while
        /// IndicadorTipoConta.Analitica, for example, yields its Description "A".
        /// </summary>
        private string GetDescription(Enum value) {
            var item = EnumUtils.GetDescriptionAttribute(value);
            return (item == null) ? EnumUtils.GetValueAsString(value) : item.Description;
        }
    }
}
