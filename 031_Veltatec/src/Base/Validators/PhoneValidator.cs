/*
 * Accepts phone numbers of at least ten characters, after removing spaces, made only of digits,
 * parentheses, hyphens and plus signs. The one-argument constructor validates immediately.
 */
using System.Text.RegularExpressions;

namespace Veltatec.Base.Validators {
    public class PhoneValidator : Validator {
        public PhoneValidator()
        {
        }

        public PhoneValidator(string phone)
        {
            Value = phone;
            Validate();
        }

        public sealed override bool Validate()
        {
            if (Value == null)
                return false;

            // "(11) 9999-9999" becomes "(11)9999-9999", 13 characters, and passes.
            var number = Value.ToString().Replace(" ", string.Empty);

            // The null and short-input exits do not set Valid.
            if (number.Length < 10)
                return false;
            Valid = Regex.IsMatch(number, @"^[0-9()\-\+]+$");

            return Valid;
        }
    }
}
