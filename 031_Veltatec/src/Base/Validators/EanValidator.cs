/*
 * Adapts EanUtils.ValidarEan to the Validator pattern, storing its result in Valid. A null Value
 * throws NullReferenceException when Value.ToString is called.
 */
using static Veltatec.Base.Utils.EanUtils;

namespace Veltatec.Base.Validators {
    public class EanValidator : Validator {
        public EanValidator()
        {
        }

        public EanValidator(string ean)
        {
            Value = ean;
            Validate();
        }

        public sealed override bool Validate()
        {
            var stringValue = Value.ToString();
            Valid = ValidarEan(stringValue);
            return Valid;
        }
    }
}
