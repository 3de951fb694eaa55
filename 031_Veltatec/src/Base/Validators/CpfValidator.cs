/*
 * Validates an 11-digit CPF by recomputing its two check digits with mod-11 weights. Dots and
 * hyphens are removed, and strings of one repeated digit are rejected. The first digit uses
 * weights 10 to 2 over nine digits, and the second uses 11 to 2 over those nine plus the first.
 * The string-argument constructor runs Validate and stores the outcome in Valid.
 */
using Veltatec.Base.Utils;

namespace Veltatec.Base.Validators {
    public class CpfValidator : Validator {
        public static bool IsValid(string cpf)
        {
            return new CpfValidator(cpf).Validate();
        }

        public CpfValidator()
        {
        }

        public CpfValidator(string cpf)
        {
            Value = cpf;
            Validate();
        }

        public sealed override bool Validate()
        {
            var mult1 = new[] {10, 9, 8, 7, 6, 5, 4, 3, 2};
            var mult2 = new[] {11, 10, 9, 8, 7, 6, 5, 4, 3, 2};
            // A null Value throws NullReferenceException here.
            var cpf = Value.ToString().Trim();

            cpf = cpf.Replace(".", "").Replace("-", "");

            // Repeated-digit strings would otherwise satisfy the checksum, so they are rejected
            // first.
            if (cpf.Equals("0".Replicate(11)) || cpf.Equals("1".Replicate(11)) || cpf.Equals("2".Replicate(11)) ||
                cpf.Equals("3".Replicate(11)) || cpf.Equals("4".Replicate(11)) || cpf.Equals("5".Replicate(11)) ||
                cpf.Equals("6".Replicate(11)) || cpf.Equals("7".Replicate(11)) || cpf.Equals("8".Replicate(11)) ||
                cpf.Equals("9".Replicate(11))) {
                Valid = false;
                return Valid;
            }

            // This exit leaves Valid unchanged.
            if (cpf.Length != 11)
                return false;

            var tempCpf = cpf.Substring(0, 9);
            var total = 0;

            for (var i = 0; i < 9; i++)
                total += int.Parse(tempCpf[i].ToString()) * mult1[i];

            var rest = total % 11;
            // A first total of 162 leaves 8, so the first digit is 3; a second total of 204 leaves
            // 6, so the second is 5.
            if (rest < 2) rest = 0;
            else rest = 11 - rest;

            var digit = rest.ToString();
            tempCpf += digit;
            total = 0;

            for (var i = 0; i < 10; i++)
                total += int.Parse(tempCpf[i].ToString()) * mult2[i];

            rest = total % 11;
            if (rest < 2) rest = 0;
            else rest = 11 - rest;

            digit += rest.ToString();

            // Since the length is 11, this compares exactly the last two digits.
            Valid = cpf.EndsWith(digit);

            return Valid;
        }
    }
}
