/*
 * Decimal and double rounding and truncation helpers, a division that tolerates a zero divisor,
 * and checks on a decimal's fractional part.
 */
using System;

namespace Veltatec.Base.Utils
{
    public static class MathUtils
    {
        public static Double Round(this Double value, Int32 decimals = 2)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }
        public static Decimal Round(this Decimal value, Int32 decimals = 2)
        {
            // AwayFromZero sends midpoints outward: 2.345m rounds to 2.35 and -2.345m to -2.35,
            // where the default banker's rounding would give 2.34.
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }

        public static Decimal RoundD(this Decimal value, Int32 decimals = 2)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }

        public static Decimal RoundDown(this Decimal value, Double decimals = 2)
        {
            var _decimals = ConvertibleUtils.ToDecimal(Math.Pow(10, decimals));
            // Floor moves toward negative infinity, so 1.239 gives 1.23 but -1.231 gives -1.24.
            return Math.Floor(value * _decimals) / _decimals;
        }

        public static Decimal Truncate(this Decimal value, Int32 decimals = 2)
        {
            String _decimals = "1";
            // Builds 10^decimals as text, so 2 gives 100; past nine decimals the number exceeds
            // Int32 and Convert.ToInt32 throws OverflowException. Truncate cuts toward zero, so
            // 1.239 gives 1.23 and -1.239 gives -1.23.
            for (Int32 _index = 0; _index < decimals; _index++)
            {
                _decimals += "0";
            }
            decimals = Convert.ToInt32(_decimals);
            return Math.Truncate((Decimal)decimals * value) / decimals;
        }

        public static Decimal DivZero(this Decimal value, Decimal divisor, Decimal defaultValue = 100)
        {
            // A zero divisor returns defaultValue, which is 100 unless given, instead of throwing
            // DivideByZeroException.
            if (divisor == 0)
            {
                return defaultValue;
            }
            return value / divisor;
        }

        public static Decimal Proporcional(Decimal quantidadeOriginal, Decimal quantidadeNova, Decimal valor)
        {
            if (quantidadeOriginal == 0)
                return 0;
            // Scales valor by the ratio of the new quantity to the original: 50 for 10 units
            // becomes 20 for 4 units. A zero original quantity yields 0.
            return valor / quantidadeOriginal * quantidadeNova;
        }
        public static Boolean HasDecimals(this Decimal number)
        {
            return number % 1 != 0;
        }
        public static Int32 GetDecimalPlaces(this decimal number)
        {
            // Counts the characters after the first comma, or else after the first point, in the
            // current-culture text. Decimal keeps trailing zeros, so 1.50m gives 2 and 3m gives 0.
            var str = number.FormatString();
            var index = str.IndexOf(",");
            if (index < 0)
                index = str.IndexOf(".");
            if (index < 0)
                return 0;
            return str.Substring(index + 1).Length;
        }
    }
}
