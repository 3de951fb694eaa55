/*
 * Turns amounts into percentages and writes money amounts as uppercase Portuguese words in reais
 * and centavos. The percentage helpers share one pattern: decimal overloads cast to double, the
 * double overload does the arithmetic, and MathUtils.Round trims the result to the requested
 * places (two when none are given) before it is cast back to decimal. ToExtenso pads the amount
 * into fixed three-digit groups and has EscreverParte spell each group from 0 to 999. It then adds
 * scale words, connectors and the currency names around them.
 */
namespace Veltatec.Base.Utils
{
    using System;

    public static class FinancialsUtils
    {
        public static decimal GetRealValue(this double originalValue, double percentualValue)
        {
            return originalValue.GetRealValue(percentualValue, 2);
        }

        public static decimal GetRealValue(this decimal originalValue, decimal percentualValue)
        {
            return originalValue.GetRealValue(percentualValue, 2);
        }

        public static decimal GetRealValue(this double originalValue, double percentualValue, int decimals)
        {
            // Gives the percentage of a value as original times percent over 100; for example, 250
            // and 12 give 3000 / 100 = 30 before rounding.
            return (decimal)MathUtils.Round((originalValue * percentualValue) / 100, decimals);
        }

        public static decimal GetRealValue(this decimal originalValue, decimal percentualValue, int decimals)
        {
            // The value goes through double, so a decimal input keeps only the precision a double
            // holds before it is rounded.
            return ((double)originalValue).GetRealValue((double)percentualValue, decimals);
        }

        /// <summary>
        /// Get percentual between <see cref="partValue"/> and <see cref="totalValue"/>
        /// </summary>
        /// <param name="totalValue">Total</param>
        /// <param name="partValue">Part</param>
        /// <param name="decimals">Decimals</param>
        /// <returns>Percentual value</returns>
        public static decimal GetPercentualValue(this double totalValue, double partValue, int decimals)
        {
            // A zero total returns zero instead of dividing by zero.
            if (totalValue == 0)
                return decimal.Zero;
            // Gives the part as a percent of the total; for example, part 50 of total 200 gives
            // 5000 / 200 = 25.
            return (decimal)(MathUtils.Round((partValue * 100) / totalValue, decimals));
        }

        public static decimal GetPercentualValue(this decimal totalValue, decimal partValue)
        {
            return totalValue.GetPercentualValue(partValue, 2);
        }

        public static decimal GetPercentualValue(this decimal totalValue, decimal partValue, int decimals)
        {
            return ((double)totalValue).GetPercentualValue((double)partValue, decimals);
        }

        /// <summary>
        /// Escreve o valor monetário por extenso
        /// </summary>
        /// <param name="value">valor a ser convertido</param>
        /// <returns>String com o valor por extenso</returns>
        /// <example>ToExtenso(1382153.55); 
        /// Retorna: UM MILHÃO, TREZENTOS E OITENTA E DOIS MIL, CENTO E CINQUENTA E TRÊS REAIS E CINQUENTA E CINCO CENTAVOS</example>
        public static string ToExtenso(decimal value)
        {
            // The decimal is converted to double, so the range check and formatting of the double
            // overload decide the result.
            return FinancialsUtils.ToExtenso((double)value);
        }

        public static string ToExtenso(double value)
        {
            // Zero, negative amounts and amounts of a quadrillion or more get a fixed message
            // instead of words, so the integer part always fits fifteen digits.
            if (value <= 0 || value >= 1E15)
                return "Valor não suportado.";

            // The format gives fifteen zero-padded integer digits, the decimal separator at index
            // 15 and the cent digits at 16 and 17, so 1382153.55 becomes 000000001382153.55.
            var dinheiro = value.ToString("000000000000000.00");
            var extenso = string.Empty;
            // The loop runs for i = 0, 3, 6, 9, 12 and 15: five integer groups from trillions down
            // to units, then a last chunk made of the separator plus the two cent digits.
            for (var i = 0; !(i > 15); i += 3)
            {
                // Each group is spelled and appended, and a zero group adds nothing.
                extenso += FinancialsUtils.EscreverParte(Convert.ToDecimal(dinheiro.Substring(i, 3)));
                if (i == 0 && extenso != string.Empty)
                {
                    // A scale word follows only when its own group is nonzero, singular for
                    // exactly one; billions and millions work the same way, and thousands always
                    // use MIL. An " E " follows when any lower integer digit is nonzero, so
                    // 1000500 reads UM MILHÃO E QUINHENTOS.
                    if (Convert.ToInt32(dinheiro.Substring(0, 3)) == 1)
                        extenso += " TRILHÃO" + (Convert.ToDecimal(dinheiro.Substring(3, 12)) > 0m
                                                     ? " E "
                                                     : string.Empty);
                    else
                        if (Convert.ToInt32(dinheiro.Substring(0, 3)) > 1)
                            extenso += " TRILHÕES" + (Convert.ToDecimal(dinheiro.Substring(3, 12)) > 0m
                                                          ? " E "
                                                          : string.Empty);
                }
                else
                    if (i == 3 && extenso != string.Empty)
                    {
                        if (Convert.ToInt32(dinheiro.Substring(3, 3)) == 1)
                            extenso += " BILHÃO" + (Convert.ToDecimal(dinheiro.Substring(6, 9)) > 0m
                                                        ? " E "
                                                        : string.Empty);
                        else
                            if (Convert.ToInt32(dinheiro.Substring(3, 3)) > 1)
                                extenso += " BILHÕES" + (Convert.ToDecimal(dinheiro.Substring(6, 9)) > 0m
                                                             ? " E "
                                                             : string.Empty);
                    }
                    else
                        if (i == 6 && extenso != string.Empty)
                        {
                            if (Convert.ToInt32(dinheiro.Substring(6, 3)) == 1)
                                extenso += " MILHÃO" + (Convert.ToDecimal(dinheiro.Substring(9, 6)) > 0m
                                                            ? " E "
                                                            : string.Empty);
                            else
                                if (Convert.ToInt32(dinheiro.Substring(6, 3)) > 1)
                                    extenso += " MILHÕES" + (Convert.ToDecimal(dinheiro.Substring(9, 6)) > 0m
                                                                 ? " E "
                                                                 : string.Empty);
                        }
                        else
                            if (i == 9 && extenso != string.Empty)
                                if (Convert.ToInt32(dinheiro.Substring(9, 3)) > 0)
                                    extenso += " MIL" + (Convert.ToDecimal(dinheiro.Substring(12, 3)) > 0m
                                                             ? " E "
                                                             : string.Empty);
                // After the units group, the integer part is closed with the currency name.
                if (i == 12)
                {
                    // The length guard keeps the suffix checks in range. A text that ends in a
                    // bare MILHÃO, BILHÃO, MILHÕES, BILHÕES or TRILHÕES gets " DE", so 2000000
                    // yields DOIS MILHÕES DE REAIS, while one ending in MIL does not.
                    if (extenso.Length > 8)
                        if (extenso.Substring(extenso.Length - 6, 6) == "BILHÃO" | extenso.Substring(extenso.Length - 6, 6) == "MILHÃO")
                        {
                            extenso += " DE";
                        }
                        else
                            if (extenso.Substring(extenso.Length - 7, 7) == "BILHÕES" |
                                extenso.Substring(extenso.Length - 7, 7) == "MILHÕES" |
                                extenso.Substring(extenso.Length - 8, 7) == "TRILHÕES")
                            {
                                extenso += " DE";
                            }
                            else
                                if (extenso.Substring(extenso.Length - 8, 8) == "TRILHÕES")
                                    extenso += " DE";
                    // REAL is used only when the integer part is exactly 1. A zero integer part
                    // gets no currency word at all, so 0.50 reads CINQUENTA CENTAVOS.
                    if (Convert.ToInt64(dinheiro.Substring(0, 15)) == 1L)
                        extenso += " REAL";
                    else
                        if (Convert.ToInt64(dinheiro.Substring(0, 15)) > 1L)
                            extenso += " REAIS";
                    // The connector before the cents is added only if integer words already exist.
                    if (Convert.ToInt32(dinheiro.Substring(16, 2)) > 0 && extenso != string.Empty)
                        extenso += " E ";
                }
                // At the last chunk EscreverParte has already spelled the cents, and CENTAVO or
                // CENTAVOS follows, or nothing when the cents are zero.
                if (i == 15)
                    if (Convert.ToInt32(dinheiro.Substring(16, 2)) == 1)
                        extenso += " CENTAVO";
                    else
                        if (Convert.ToInt32(dinheiro.Substring(16, 2)) > 1)
                            extenso += " CENTAVOS";
            }
            return extenso;
        }

        /// <summary>
        /// Spells a value from 0 to 999 by splitting its three digits. Zero or less returns empty,
        /// so all-zero groups vanish from the text.
        /// </summary>
        private static string EscreverParte(decimal valor)
        {
            if (valor <= decimal.Zero)
                return string.Empty;
            var str = string.Empty;
            // The cents chunk arrives as a fraction, such as 0.55 parsed from the separator and
            // two digits, so it is scaled by 100 to read 55.
            if (valor > decimal.Zero && valor < decimal.One)
            {
                valor *= 100.00m;
            }

            var reais = valor.ToString("000");
            var centena = Convert.ToInt32(reais.Substring(0, 1));
            var dezena = Convert.ToInt32(reais.Substring(1, 1));
            var unidade = Convert.ToInt32(reais.Substring(2, 1));

            // Exactly 100 is CEM; any other value from 101 to 199 starts with CENTO.
            if (centena == 1)
                // EXTENSO DA CENTENA
                str += dezena + unidade == 0 ? "CEM" : "CENTO";
            else if (centena == 2) str += "DUZENTOS";
            else if (centena == 3) str += "TREZENTOS";
            else if (centena == 4) str += "QUATROCENTOS";
            else if (centena == 5) str += "QUINHENTOS";
            else if (centena == 6) str += "SEISCENTOS";
            else if (centena == 7) str += "SETECENTOS";
            else if (centena == 8) str += "OITOCENTOS";
            else if (centena == 9) str += "NOVECENTOS";

            // Ten to nineteen use single words. A tens word gets " E " in front only after a
            // hundreds word.
            if (dezena == 1)
            {
                // EXTENSO DO "DEZ" PARA VALORES DE 10 A 19
                if (unidade == 0) str += (centena > 0 ? " E " : string.Empty) + "DEZ";
                if (unidade == 1) str += (centena > 0 ? " E " : string.Empty) + "ONZE";
                if (unidade == 2) str += (centena > 0 ? " E " : string.Empty) + "DOZE";
                if (unidade == 3) str += (centena > 0 ? " E " : string.Empty) + "TREZE";
                if (unidade == 4) str += (centena > 0 ? " E " : string.Empty) + "QUATORZE";
                if (unidade == 5) str += (centena > 0 ? " E " : string.Empty) + "QUINZE";
                if (unidade == 6) str += (centena > 0 ? " E " : string.Empty) + "DEZESSEIS";
                if (unidade == 7) str += (centena > 0 ? " E " : string.Empty) + "DEZESSETE";
                if (unidade == 8) str += (centena > 0 ? " E " : string.Empty) + "DEZOITO";
                if (unidade == 9) str += (centena > 0 ? " E " : string.Empty) + "DEZENOVE";
            }
            else if (dezena == 2) str += (centena > 0 ? " E " : string.Empty) + "VINTE";
            else if (dezena == 3) str += (centena > 0 ? " E " : string.Empty) + "TRINTA";
            else if (dezena == 4) str += (centena > 0 ? " E " : string.Empty) + "QUARENTA";
            else if (dezena == 5) str += (centena > 0 ? " E " : string.Empty) + "CINQUENTA";
            else if (dezena == 6) str += (centena > 0 ? " E " : string.Empty) + "SESSENTA";
            else if (dezena == 7) str += (centena > 0 ? " E " : string.Empty) + "SETENTA";
            else if (dezena == 8) str += (centena > 0 ? " E " : string.Empty) + "OITENTA";
            else if (dezena == 9) str += (centena > 0 ? " E " : string.Empty) + "NOVENTA";

            // A units word is joined with " E " only when the tens digit isn't 1 and some word
            // precedes it, so 153 reads CENTO E CINQUENTA E TRÊS.
            if (reais.Substring(1, 1) != "1" & unidade != 0 && str != string.Empty) str += " E ";
            if (reais.Substring(1, 1) != "1")
            {
                // EXTENSO DA UNIDADE
                if (unidade == 1) str += "UM";
                else if (unidade == 2) str += "DOIS";
                else if (unidade == 3) str += "TRÊS";
                else if (unidade == 4) str += "QUATRO";
                else if (unidade == 5) str += "CINCO";
                else if (unidade == 6) str += "SEIS";
                else if (unidade == 7) str += "SETE";
                else if (unidade == 8) str += "OITO";
                else if (unidade == 9) str += "NOVE";
            }
            return str;
        }
    }
}
