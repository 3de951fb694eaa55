/*
 * Validates e-mail addresses in two stages. Cheap position checks on '@' and the following dot
 * come first, then a full regular expression. Valid is reset to false at the start, so every early
 * exit leaves it false. Unlike the other validators, Validate is not sealed.
 */
using System.Text.RegularExpressions;
using static Veltatec.Base.Utils.StringUtils;

namespace Veltatec.Base.Validators {
    public class EmailValidator : Validator {
        public EmailValidator()
        {
        }

        public EmailValidator(string email)
        {
            Value = email;
            Validate();
        }

        public override bool Validate()
        {
            Valid = false;

            if (Value == null)
                return Valid;

            var email = Value.ToString();

            if (email.IsEmpty())
                return Valid;

            var iArroba = email.IndexOf('@');
            // Rejects a missing '@' and an '@' in the first position.
            if (iArroba <= 0)
                return Valid;

            var iPonto = email.IndexOf('.', iArroba);

            // Requires at least one character between '@' and the first dot after it, so "a@.com"
            // fails.
            if (iPonto - 1 <= iArroba)
                return Valid;

            // A dot as the last character, as in "a@b.", is rejected.
            if (iPonto + 1 >= email.Length)
                return Valid;

            var pontoEmail = email.Substring(iPonto + 1, 1);
            // Two dots in a row right after the first dot, as in "a@b..com", are rejected.
            if (pontoEmail == ".")
                return Valid;

            // The pattern is written in lowercase and matched without regard to case.
            const string uriPattern = @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z";
            Valid = Regex.IsMatch(email, uriPattern, RegexOptions.IgnoreCase);
            return Valid;
        }
    }
}
