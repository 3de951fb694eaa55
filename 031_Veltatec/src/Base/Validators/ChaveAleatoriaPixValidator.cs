/*
 * Checks that a value is exactly 32 letters or digits once spaces and hyphens are removed. The
 * one-argument constructor runs the check at once and stores the result in Valid.
 */
using System.Text.RegularExpressions;

namespace Veltatec.Base.Validators {
    public class ChaveAleatoriaPixValidator : Validator {
        public ChaveAleatoriaPixValidator()
        {
        }

        public ChaveAleatoriaPixValidator(string value)
        {
            Value = value;
            Validate();
        }

        public sealed override bool Validate()
        {
            if (Value == null)
                return false;

            // Stripping hyphens lets a 36-character hyphenated key reduce to 32 characters.
            var number = Value.ToString().Replace(" ", string.Empty);
            number = number.ToString().Replace("-", string.Empty);

            // The null and short-input exits return false without setting Valid, which keeps its
            // previous value.
            if (number.Length < 32)
                return false;
            // The anchored pattern also rejects inputs longer than 32 characters.
            Valid = Regex.IsMatch(number, "^[a-zA-Z0-9]{32}$");

            return Valid;
        }
    }
}
