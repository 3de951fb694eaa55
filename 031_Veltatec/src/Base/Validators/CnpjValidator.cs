/*
 * Validates a 14-digit CNPJ by recomputing its two check digits with mod-11 weights. Dots, hyphens
 * and slashes are removed first, and strings made of one repeated digit are rejected. The first
 * digit comes from the first 12 digits; the second comes from those 12 plus the computed first
 * digit. The string-argument constructor runs Validate and stores the outcome in Valid.
 */
using Veltatec.Base.Utils;

namespace Veltatec.Base.Validators {
    public class CnpjValidator : Validator {
        public static bool IsValid(string cnpj)
        {
            return new CnpjValidator(cnpj).Validate();
        }

        public CnpjValidator()
        {
        }

        public CnpjValidator(string cnpj)
        {
            Value = cnpj;
            Validate();
        }

        public sealed override bool Validate()
        {
            var cnpj = Value?.ToString().Trim();

            if (string.IsNullOrEmpty(cnpj)) return false;

            // The weights for the first and second check digits; mult2 has one extra leading
            // weight for the appended digit.
            var mult1 = new[] {5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2};
            var mult2 = new[] {6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2};

            cnpj = cnpj.Replace(".", "").Replace("-", "").Replace("/", "");

            // Repeated-digit strings such as fourteen zeros would otherwise pass the checksum, so
            // they are rejected outright.
            if (cnpj.Equals("0".Replicate(14)) || cnpj.Equals("1".Replicate(14)) || cnpj.Equals("2".Replicate(14)) ||
                cnpj.Equals("3".Replicate(14)) || cnpj.Equals("4".Replicate(14)) || cnpj.Equals("5".Replicate(14)) ||
                cnpj.Equals("6".Replicate(14)) || cnpj.Equals("7".Replicate(14)) || cnpj.Equals("8".Replicate(14)) ||
                cnpj.Equals("9".Replicate(14))) {
                Valid = false;
                return Valid;
            }

            // This exit leaves Valid unchanged.
            if (cnpj.Length != 14)
                return false;

            var tempCnpj = cnpj.Substring(0, 12);
            var total = 0;

            for (var i = 0; i < 12; i++)
                total += int.Parse(tempCnpj[i].ToString()) * mult1[i];


            var rest = total % 11;
            // A remainder of 0 or 1 gives digit 0; otherwise the digit is 11 minus the remainder.
            // A total of 102 leaves 3, giving 8.
            if (rest < 2) rest = 0;
            else rest = 11 - rest;

            var digit = rest.ToString();
            tempCnpj += digit;
            total = 0;

            for (var i = 0; i < 13; i++)
                total += int.Parse(tempCnpj[i].ToString()) * mult2[i];

            rest = total % 11;
            if (rest < 2) rest = 0;
            else rest = 11 - rest;

            digit += rest.ToString();

            // With a length of 14, EndsWith compares exactly the two check digits.
            Valid = cnpj.EndsWith(digit);

            return Valid;
        }
    }
}
