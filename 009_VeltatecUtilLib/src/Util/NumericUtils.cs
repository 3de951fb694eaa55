/*
 * Converts strings to numbers and numbers to strings in the pt-BR and en-US cultures, and spells
 * out monetary amounts in Portuguese words. The public FormatDouble and FormatNumber overloads fix
 * the culture at pt-BR and go through private overloads to doFormat, which builds a standard
 * format string such as "F2" or "N2". ToExtenso pads the amount to fifteen integer digits plus two
 * cents digits, cuts it into groups of three, spells each group with EscreverParte, and then joins
 * them with scale words, the currency words REAL or REAIS and CENTAVO or CENTAVOS.
 */
using System;
using System.Globalization;

namespace Veltatec.Util.Lib.Util
{
    public static class NumericUtils
    {
        /// <summary>
        /// Both cultures are built once and shared by every call; pt-BR uses ',' for decimals and
        /// '.' for grouping, and en-US the reverse.
        /// </summary>
        private static readonly CultureInfo ptBR = new CultureInfo("pt-BR");
        private static readonly CultureInfo enUS = new CultureInfo("en-US");

        public static double StrToDouble(string valueString)
        {
            // An empty string is read as zero, so "" gives 0 while "1.487,98" gives 1487.98; a
            // null argument throws when Equals is called on it.
            valueString = (valueString.Equals("") ? "0" : valueString);
            return Convert.ToDouble(valueString, ptBR);
        }

        /// <summary>
        /// Converte uma string para um double sendo que o separador de decimais tem que ser o '.'
        /// </summary>
        /// <param name="valueString">exemplo "1487.98"</param>
        /// <returns></returns>
        public static double StrToDoubleUs(string valueString)
        {
            valueString = valueString.Equals("") ? "0" : valueString;
            // Same empty-to-zero rule as StrToDouble, but "1,487.98" parses with ',' as the group
            // separator.
            return Convert.ToDouble(valueString, enUS);
        }

        public static string StrDecimalFormatUS(double valueDouble, int valueDecimals)
        {
            // Fixed-point output without grouping, rounded to the given digits: 1487.987 with 2
            // decimals gives "1487.99".
            var d = string.Format("F{0}", valueDecimals);
            return valueDouble.ToString(d, enUS);
        }

        private static string doFormat(string strFormat, object value, int decimals, Culture culture)
        {
            var format = string.Format("{0}{1}", strFormat, decimals);
            // en-US is the fallback for any Culture value other than the two handled cases.
            var cultureInfo = enUS;
            switch (culture)
            {
                case Culture.ptBR:
                    cultureInfo = ptBR;
                    break;
                case Culture.enUS:
                    cultureInfo = enUS;
                    break;
            }
            return Convert.ToDouble(value).ToString(format, cultureInfo);
        }

        private static string FormatDouble(object value, int decimals, Culture culture)
        {
            return doFormat("F", value, decimals, culture);
        }

        /// <summary>
        /// Converte no formato padr?o 9.999,99 sendo que a quantidade de nove quem determina é o param value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="decimals"></param>
        /// <returns></returns>
        public static string FormatDouble(object value, int decimals)
        {
            // "F" format in pt-BR has no group separator: 1234.5 with 2 decimals gives "1234,50".
            return FormatDouble(value, decimals, Culture.ptBR);
        }

        private static string FormatNumber(object value, int decimals, Culture culture)
        {
            return doFormat("N", value, decimals, culture);
        }

        /// <summary>
        /// Converte no formato padr?o 9.999,99 sendo que a quantidade de nove quem determina é o param value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="decimals"></param>
        /// <returns></returns>
        public static string FormatNumber(object value, int decimals)
        {
            // "N" format in pt-BR adds grouping: 1234.5 with 2 decimals gives "1.234,50".
            return FormatNumber(value, decimals, Culture.ptBR);
        }

        public static decimal ToDecimalPercent(decimal percentual)
        {
            // Turns a percentage into a fraction, so 15 becomes 0.15.
            return percentual / 100m;
        }

        /// <summary>
        /// Escreve um double por extenso em português
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToExtenso(this decimal value)
        {
            // The decimal is cast to double before spelling, so the decimal and double overloads
            // share one path.
            return ToExtenso((double) value);
        }
        public static string ToExtenso(this double value)
        {
            // Only amounts above zero and below one quadrillion fit the fifteen integer digits;
            // anything else returns this message text rather than throwing.
            if (value <= 0 | value >= 1000000000000000)
                return "Value not suported.";
            else
            {
                // Rounds to cents and gives an 18-character string: characters 0 to 14 are the
                // integer digits, 15 is the current culture's decimal separator and 16 to 17 are
                // the cents, so 1234.56 becomes "000000000001234.56".
                var strValue = value.ToString("000000000000000.00");
                var extensoParte = string.Empty;
                // Visits the groups at 0, 3, 6, 9 and 12 (trillions down to units) and finally at
                // 15, where the separator plus the cents, such as ".56", is parsed in the same
                // culture as a fraction that EscreverParte scales back to 56.
                for (var i = 0; i <= 15; i += 3)
                {
                    extensoParte += EscreverParte(Convert.ToDecimal(strValue.Substring(i, 3)));
                    if (i == 0 & extensoParte != string.Empty)
                    {
                        // A scale word is added only once some text exists; " E " follows it when
                        // any lower group is non-zero, so 1001 produces "UM MIL E UM".
                        if (Convert.ToInt32(strValue.Substring(0, 3)) == 1)
                            extensoParte += " TRILHÃO" + (Convert.ToDecimal(strValue.Substring(3, 12)) > decimal.Zero ? " E " : string.Empty);
                        else if (Convert.ToInt32(strValue.Substring(0, 3)) > 1)
                            extensoParte += " TRILHÕES" + (Convert.ToDecimal(strValue.Substring(3, 12)) > decimal.Zero ? " E " : string.Empty);
                    }
                    else if (i == 3 & extensoParte != string.Empty)
                    {
                        if (Convert.ToInt32(strValue.Substring(3, 3)) == 1)
                            extensoParte += " BILHÃO" + (Convert.ToDecimal(strValue.Substring(6, 9)) > decimal.Zero ? " E " : string.Empty);
                        else if (Convert.ToInt32(strValue.Substring(3, 3)) > 1)
                            extensoParte += " BILHÕES" + (Convert.ToDecimal(strValue.Substring(6, 9)) > decimal.Zero ? " E " : string.Empty);
                    }
                    else if (i == 6 & extensoParte != string.Empty)
                    {
                        if (Convert.ToInt32(strValue.Substring(6, 3)) == 1)
                            extensoParte += " MILHÃO" + (Convert.ToDecimal(strValue.Substring(9, 6)) > decimal.Zero ? " E " : string.Empty);
                        else if (Convert.ToInt32(strValue.Substring(6, 3)) > 1)
                            extensoParte += " MILHÕES" + (Convert.ToDecimal(strValue.Substring(9, 6)) > decimal.Zero ? " E " : string.Empty);
                    }
                    else if (i == 9 & extensoParte != string.Empty)
                        if (Convert.ToInt32(strValue.Substring(9, 3)) > 0)
                            extensoParte += " MIL" + (Convert.ToDecimal(strValue.Substring(12, 3)) > decimal.Zero ? " E " : string.Empty);
                    // When the thousands and units groups were both zero the text ends in a scale
                    // word, so " DE" is inserted before the currency word; 1000000 becomes "UM
                    // MILHÃO DE REAIS". The length check keeps the eight-character look-backs in
                    // range.
                    if (i == 12)
                    {
                        if (extensoParte.Length > 8)
                            if (extensoParte.Substring(extensoParte.Length - 6, 6) == "BILHÃO" | extensoParte.Substring(extensoParte.Length - 6, 6) == "MILHÃO")
                                extensoParte += " DE";
                            else if (extensoParte.Substring(extensoParte.Length - 7, 7) == "BILHÕES" | extensoParte.Substring(extensoParte.Length - 7, 7) == "MILHÕES" | extensoParte.Substring(extensoParte.Length - 8, 7) == "TRILHÕES")
                                extensoParte += " DE";
                            else if (extensoParte.Substring(extensoParte.Length - 8, 8) == "TRILHÕES")
                                extensoParte += " DE";
                        // The currency word depends on the whole integer part: exactly 1 gives
                        // REAL, above 1 gives REAIS, and 0 adds nothing, so 0.50 reads "CINQUENTA
                        // CENTAVOS".
                        if (Convert.ToInt64(strValue.Substring(0, 15)) == 1)
                            extensoParte += " REAL";
                        else if (Convert.ToInt64(strValue.Substring(0, 15)) > 1)
                            extensoParte += " REAIS";
                        // The " E " before the cents is added only if reais text precedes it.
                        if (Convert.ToInt32(strValue.Substring(16, 2)) > 0 && extensoParte != string.Empty)
                            extensoParte += " E ";
                    }
                    // A positive amount below half a cent rounds to "0.00" and passes through
                    // every step without adding words, giving an empty result.
                    if (i == 15)
                        if (Convert.ToInt32(strValue.Substring(16, 2)) == 1)
                            extensoParte += " CENTAVO";
                        else if (Convert.ToInt32(strValue.Substring(16, 2)) > 1)
                            extensoParte += " CENTAVOS";
                }
                // For 1234.56 the result is "UM MIL E DUZENTOS E TRINTA E QUATRO REAIS E CINQUENTA
                // E SEIS CENTAVOS".
                return extensoParte;
            }
        }

        private static string EscreverParte(decimal valor)
        {
            // Spells a single group from 1 to 999 in Portuguese capitals; zero or less yields an
            // empty string, so empty groups add nothing.
            if (valor <= decimal.Zero)
                return string.Empty;
            else
            {
                var strValor = string.Empty;
                // Only the cents group arrives as a fraction such as 0.56; multiplying by 100
                // turns it into 56 so it spells like any other group.
                if (valor > decimal.Zero & valor < decimal.One)
                    valor = valor * 100;
                var strNumero = valor.ToString("000");
                var intNumero = Convert.ToInt32(strNumero.Substring(0, 1));
                int intNumero2 = Convert.ToInt32(strNumero.Substring(1, 1)),
                    intNumero3 = Convert.ToInt32(strNumero.Substring(2, 1));
                // Exactly 100 is "CEM", while 101 to 199 start with "CENTO".
                if (intNumero == 1)
                    strValor += intNumero2 + intNumero3 == 0 ? "CEM" : "CENTO";
                else if (intNumero == 2)
                    strValor += "DUZENTOS";
                else if (intNumero == 3)
                    strValor += "TREZENTOS";
                else if (intNumero == 4)
                    strValor += "QUATROCENTOS";
                else if (intNumero == 5)
                    strValor += "QUINHENTOS";
                else if (intNumero == 6)
                    strValor += "SEISCENTOS";
                else if (intNumero == 7)
                    strValor += "SETECENTOS";
                else if (intNumero == 8)
                    strValor += "OITOCENTOS";
                else if (intNumero == 9)
                    strValor += "NOVECENTOS";
                // A tens digit of 1 picks a single word for 10 to 19, and the units step below is
                // then skipped; " E " joins it to the hundreds when there are any.
                if (intNumero2 == 1)
                {
                    if (intNumero3 == 0)
                        strValor += (intNumero > 0 ? " E " : string.Empty) + "DEZ";
                    else if (intNumero3 == 1)
                        strValor += (intNumero > 0 ? " E " : string.Empty) + "ONZE";
                    else if (intNumero3 == 2)
                        strValor += (intNumero > 0 ? " E " : string.Empty) + "DOZE";
                    else if (intNumero3 == 3)
                        strValor += (intNumero > 0 ? " E " : string.Empty) + "TREZE";
                    else if (intNumero3 == 4)
                        strValor += (intNumero > 0 ? " E " : string.Empty) + "QUATORZE";
                    else if (intNumero3 == 5)
                        strValor += (intNumero > 0 ? " E " : string.Empty) + "QUINZE";
                    else if (intNumero3 == 6)
                        strValor += (intNumero > 0 ? " E " : string.Empty) + "DEZESSEIS";
                    else if (intNumero3 == 7)
                        strValor += (intNumero > 0 ? " E " : string.Empty) + "DEZESSETE";
                    else if (intNumero3 == 8)
                        strValor += (intNumero > 0 ? " E " : string.Empty) + "DEZOITO";
                    else if (intNumero3 == 9)
                        strValor += (intNumero > 0 ? " E " : string.Empty) + "DEZENOVE";
                }
                else if (intNumero2 == 2)
                    strValor += (intNumero > 0 ? " E " : string.Empty) + "VINTE";
                else if (intNumero2 == 3)
                    strValor += (intNumero > 0 ? " E " : string.Empty) + "TRINTA";
                else if (intNumero2 == 4)
                    strValor += (intNumero > 0 ? " E " : string.Empty) + "QUARENTA";
                else if (intNumero2 == 5)
                    strValor += (intNumero > 0 ? " E " : string.Empty) + "CINQUENTA";
                else if (intNumero2 == 6)
                    strValor += (intNumero > 0 ? " E " : string.Empty) + "SESSENTA";
                else if (intNumero2 == 7)
                    strValor += (intNumero > 0 ? " E " : string.Empty) + "SETENTA";
                else if (intNumero2 == 8)
                    strValor += (intNumero > 0 ? " E " : string.Empty) + "OITENTA";
                else if (intNumero2 == 9)
                    strValor += (intNumero > 0 ? " E " : string.Empty) + "NOVENTA";
                // " E " goes before the units word only when the tens digit is not 1, the units
                // digit is not zero and something was already written, so 5 reads "CINCO" and 234
                // reads "DUZENTOS E TRINTA E QUATRO".
                if (strNumero.Substring(1, 1) != "1" & intNumero3 != 0 & strValor != string.Empty)
                    strValor += " E ";
                if (strNumero.Substring(1, 1) != "1")
                    if (intNumero3 == 1)
                        strValor += "UM";
                    else if (intNumero3 == 2)
                        strValor += "DOIS";
                    else if (intNumero3 == 3)
                        strValor += "TRÊS";
                    else if (intNumero3 == 4)
                        strValor += "QUATRO";
                    else if (intNumero3 == 5)
                        strValor += "CINCO";
                    else if (intNumero3 == 6)
                        strValor += "SEIS";
                    else if (intNumero3 == 7)
                        strValor += "SETE";
                    else if (intNumero3 == 8)
                        strValor += "OITO";
                    else if (intNumero3 == 9)
                        strValor += "NOVE";
                // For example 115 becomes "CENTO E QUINZE" and 100 becomes "CEM".
                return strValor;
            }
        }
    }
}
