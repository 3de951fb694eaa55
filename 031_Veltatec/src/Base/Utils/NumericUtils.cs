/*
 * Parses and formats doubles with fixed pt-BR or en-US cultures, and spells out monetary amounts
 * in Portuguese words. The private DoFormat builds a standard format such as N2 and picks the
 * culture from the Culture enum; the public wrappers fix pt-BR. ToExtenso pads the amount to 15
 * integer digits plus two cents digits and walks it in three-digit groups. EscreverParte spells
 * each group, and ToExtenso appends the scale words, connectors and currency names between them.
 */
using System;
using System.Globalization;

namespace Veltatec.Base.Utils
{
    public static class NumericUtils
    {
        /// <summary>
        /// These cultures are created once and shared by every method, so parsing and output do not
        /// follow the thread's current culture.
        /// </summary>
        static readonly CultureInfo ptBR = new CultureInfo("pt-BR");
        static readonly CultureInfo enUS = new CultureInfo("en-US");

        public static Double StrToDouble(this String valueString)
        {
            // Null or empty input counts as 0. pt-BR reads the comma as the decimal separator and
            // the point as grouping, so 1.234,5 gives 1234.5, and malformed text throws
            // FormatException.
            valueString = (String.IsNullOrEmpty(valueString) ? "0" : valueString);
            return Convert.ToDouble(valueString, ptBR);
        }
        public static Double StrToDoubleUs(String valueString)
        {
            // Same as StrToDouble but with en-US: 1,234.5 gives 1234.5.
            valueString = (String.IsNullOrEmpty(valueString) ? "0" : valueString);
            return Convert.ToDouble(valueString, enUS);
        }

        public static String StrDecimalFormatUS(double valueDouble, int valueDecimals)
        {
            var format = String.Format("F{0}", valueDecimals);
            // F gives fixed decimals with a point and no grouping: 1234.567 with 2 gives 1234.57.
            return valueDouble.ToString(format, enUS);
        }

        private static String DoFormat(String strFormat, Object value, Int32 decimals, Culture culture)
        {
            // strFormat is a standard numeric specifier and decimals is its precision, so N with 2
            // gives N2.
            var format = String.Format("{0}{1}", strFormat, decimals);
            var culturePT_BR = enUS;
            // Any Culture value other than ptBR falls back to en-US.
            switch (culture)
            {
                case Culture.ptBR:
                    culturePT_BR = ptBR;
                    break;
                case Culture.enUS:
                    culturePT_BR = enUS;
                    break;
            }
            return Convert.ToDouble(value).ToString(format, culturePT_BR);
        }

        private static String FormatDouble(Object value, Int32 decimals, Culture culture)
        {
            return DoFormat("F", value, decimals, culture);
        }

        public static String FormatDouble(Object value, Int32 decimals)
        {
            // 1234.5 with 2 gives 1234,50: fixed decimals, a comma separator and no grouping.
            return FormatDouble(value, decimals, Culture.ptBR);
        }

        private static String FormatNumber(Object value, Int32 decimals, Culture culture)
        {
            return DoFormat("N", value, decimals, culture);
        }

        public static String FormatNumber(Object value, Int32 decimals)
        {
            // 1234.5 with 2 gives 1.234,50, with pt-BR grouping.
            return FormatNumber(value, decimals, Culture.ptBR);
        }
        public static Decimal ToDecimalPercent(Decimal percentual)
        {
            // Turns a percentage into a factor: 15 gives 0.15.
            return percentual / 100m;
        }
        public static String ToExtenso(this Decimal value)
        {
            // The value goes through double, so digits beyond double precision may be lost.
            return ToExtenso((Double)value);
        }
        public static String ToExtenso(this Double value)
        {
            // Zero, negatives and values of 10^15 or more return a fixed message instead of words
            // or an exception.
            if (value <= 0 | value >= 1000000000000000)
                return "Value not suported.";

            // The text has fifteen integer digits, the current culture's decimal separator at
            // index 15, and two cents digits at 16 and 17; 1234.56 becomes 000000000001234.56.
            String strValue = value.ToString("000000000000000.00");
            String extenso = String.Empty;

            // Offsets 0, 3, 6, 9 and 12 read the trillion, billion, million, thousand and unit
            // groups. Offset 15 reads the separator plus the cents, which parses below 1 and is
            // scaled by 100 in EscreverParte. Each scale word gets a trailing E only when some
            // lower group is non-zero.
            for (Int32 i = 0; i <= 15; i += 3)
            {
                extenso += EscreverParte(Convert.ToDecimal(strValue.Substring(i, 3)));
                // extenso is cumulative, so a zero group can still see non-empty text; the inner
                // value checks stop such a group from adding a scale word.
                if (i == 0 && extenso != String.Empty)
                {
                    if (Convert.ToInt32(strValue.Substring(0, 3)) == 1)
                        extenso += " TRILHÃO" + (Convert.ToDecimal(strValue.Substring(3, 12)) > 0 ? " E " : String.Empty);
                    else if (Convert.ToInt32(strValue.Substring(0, 3)) > 1)
                        extenso += " TRILHÕES" + (Convert.ToDecimal(strValue.Substring(3, 12)) > 0 ? " E " : String.Empty);
                }
                else if (i == 3 && extenso != String.Empty)
                {
                    if (Convert.ToInt32(strValue.Substring(3, 3)) == 1)
                        extenso += " BILHÃO" + (Convert.ToDecimal(strValue.Substring(6, 9)) > 0 ? " E " : String.Empty);
                    else if (Convert.ToInt32(strValue.Substring(3, 3)) > 1)
                        extenso += " BILHÕES" + (Convert.ToDecimal(strValue.Substring(6, 9)) > 0 ? " E " : String.Empty);
                }
                else if (i == 6 && extenso != String.Empty)
                {
                    if (Convert.ToInt32(strValue.Substring(6, 3)) == 1)
                        extenso += " MILHÃO" + (Convert.ToDecimal(strValue.Substring(9, 6)) > 0 ? " E " : String.Empty);
                    else if (Convert.ToInt32(strValue.Substring(6, 3)) > 1)
                        extenso += " MILHÕES" + (Convert.ToDecimal(strValue.Substring(9, 6)) > 0 ? " E " : String.Empty);
                }
                else if (i == 9 && extenso != String.Empty)
                    if (Convert.ToInt32(strValue.Substring(9, 3)) > 0)
                        extenso += " MIL" + (Convert.ToDecimal(strValue.Substring(12, 3)) > 0 ? " E " : String.Empty);

                // After the unit group, a text that ends in a million-or-larger scale word gets DE
                // before the currency, so 1000000 reads UM MILHÃO DE REAIS. The length guard keeps
                // the Substring offsets non-negative. REAL or REAIS follows the whole-number part,
                // and E links it to any cents.
                if (i == 12)
                {
                    if (extenso.Length > 8)
                        if (extenso.Substring(extenso.Length - 6, 6) == "BILHÃO" || extenso.Substring(extenso.Length - 6, 6) == "MILHÃO")
                            extenso += " DE";
                        else if (extenso.Substring(extenso.Length - 7, 7) == "BILHÕES" || extenso.Substring(extenso.Length - 7, 7) == "MILHÕES" ||
                            extenso.Substring(extenso.Length - 8, 7) == "TRILHÕES")
                            extenso += " DE";
                        else if (extenso.Substring(extenso.Length - 8, 8) == "TRILHÕES")
                            extenso += " DE";

                    if (Convert.ToInt64(strValue.Substring(0, 15)) == 1)
                        extenso += " REAL";
                    else if (Convert.ToInt64(strValue.Substring(0, 15)) > 1)
                        extenso += " REAIS";

                    if (Convert.ToInt32(strValue.Substring(16, 2)) > 0 && extenso != String.Empty)
                        extenso += " E ";
                }
                // 1234.56 ends as UM MIL E DUZENTOS E TRINTA E QUATRO REAIS E CINQUENTA E SEIS
                // CENTAVOS. 0.5 gives only CINQUENTA CENTAVOS, because neither REAIS nor E is
                // added without a whole part.
                if (i == 15)
                    if (Convert.ToInt32(strValue.Substring(16, 2)) == 1)
                        extenso += " CENTAVO";
                    else if (Convert.ToInt32(strValue.Substring(16, 2)) > 1)
                        extenso += " CENTAVOS";
            }

            return extenso;
        }

        private static String EscreverParte(Decimal valor)
        {
            // Spells 1 to 999 from its hundreds, tens and units digits, joining them with E; zero
            // gives an empty string.
            if (valor <= 0)
                return String.Empty;

            String strValor = String.Empty;
            // The cents group arrives as a fraction such as 0.56 and is scaled here to 56.
            if (valor > 0 && valor < 1)
            {
                valor *= 100;
            }
            String strCentenaDezena = valor.ToString("000");
            Int32 intCentena = Convert.ToInt32(strCentenaDezena.Substring(0, 1));
            Int32 intDezena = Convert.ToInt32(strCentenaDezena.Substring(1, 1));
            Int32 intUnidade = Convert.ToInt32(strCentenaDezena.Substring(2, 1));

            // Exactly 100 reads CEM, and any other 1xx starts with CENTO, as in CENTO E UM.
            if (intCentena == 1)
                strValor += (intDezena + intUnidade == 0) ? "CEM" : "CENTO";
            else if (intCentena == 2)
                strValor += "DUZENTOS";
            else if (intCentena == 3)
                strValor += "TREZENTOS";
            else if (intCentena == 4)
                strValor += "QUATROCENTOS";
            else if (intCentena == 5)
                strValor += "QUINHENTOS";
            else if (intCentena == 6)
                strValor += "SEISCENTOS";
            else if (intCentena == 7)
                strValor += "SETECENTOS";
            else if (intCentena == 8)
                strValor += "OITOCENTOS";
            else if (intCentena == 9)
                strValor += "NOVECENTOS";

            // A tens digit of 1 selects the teen words, which already include the unit, so the
            // unit block below skips it; 115 gives CENTO E QUINZE.
            if (intDezena == 1)
            {
                if (intUnidade == 0)
                    strValor += (intCentena > 0 ? " E " : String.Empty) + "DEZ";
                else if (intUnidade == 1)
                    strValor += (intCentena > 0 ? " E " : String.Empty) + "ONZE";
                else if (intUnidade == 2)
                    strValor += (intCentena > 0 ? " E " : String.Empty) + "DOZE";
                else if (intUnidade == 3)
                    strValor += (intCentena > 0 ? " E " : String.Empty) + "TREZE";
                else if (intUnidade == 4)
                    strValor += (intCentena > 0 ? " E " : String.Empty) + "QUATORZE";
                else if (intUnidade == 5)
                    strValor += (intCentena > 0 ? " E " : String.Empty) + "QUINZE";
                else if (intUnidade == 6)
                    strValor += (intCentena > 0 ? " E " : String.Empty) + "DEZESSEIS";
                else if (intUnidade == 7)
                    strValor += (intCentena > 0 ? " E " : String.Empty) + "DEZESSETE";
                else if (intUnidade == 8)
                    strValor += (intCentena > 0 ? " E " : String.Empty) + "DEZOITO";
                else if (intUnidade == 9)
                    strValor += (intCentena > 0 ? " E " : String.Empty) + "DEZENOVE";
            }
            else if (intDezena == 2)
                strValor += (intCentena > 0 ? " E " : String.Empty) + "VINTE";
            else if (intDezena == 3)
                strValor += (intCentena > 0 ? " E " : String.Empty) + "TRINTA";
            else if (intDezena == 4)
                strValor += (intCentena > 0 ? " E " : String.Empty) + "QUARENTA";
            else if (intDezena == 5)
                strValor += (intCentena > 0 ? " E " : String.Empty) + "CINQUENTA";
            else if (intDezena == 6)
                strValor += (intCentena > 0 ? " E " : String.Empty) + "SESSENTA";
            else if (intDezena == 7)
                strValor += (intCentena > 0 ? " E " : String.Empty) + "SETENTA";
            else if (intDezena == 8)
                strValor += (intCentena > 0 ? " E " : String.Empty) + "OITENTA";
            else if (intDezena == 9)
                strValor += (intCentena > 0 ? " E " : String.Empty) + "NOVENTA";

            // A connector precedes the unit only when something has already been written: 234
            // gives DUZENTOS E TRINTA E QUATRO, and 4 gives QUATRO.
            if ((strCentenaDezena.Substring(1, 1) != "1") & (intUnidade != 0) & (strValor != String.Empty))
                strValor += " E ";

            if (strCentenaDezena.Substring(1, 1) != "1")
                if (intUnidade == 1)
                    strValor = strValor + "UM";
                else if (intUnidade == 2)
                    strValor = strValor + "DOIS";
                else if (intUnidade == 3)
                    strValor = strValor + "TRÊS";
                else if (intUnidade == 4)
                    strValor = strValor + "QUATRO";
                else if (intUnidade == 5)
                    strValor = strValor + "CINCO";
                else if (intUnidade == 6)
                    strValor = strValor + "SEIS";
                else if (intUnidade == 7)
                    strValor = strValor + "SETE";
                else if (intUnidade == 8)
                    strValor = strValor + "OITO";
                else if (intUnidade == 9)
                    strValor = strValor + "NOVE";
            return strValor;
        }
    }
}
