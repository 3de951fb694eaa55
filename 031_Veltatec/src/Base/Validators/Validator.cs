/*
 * Base for the validators: Value holds the input, and Valid holds the last result a subclass's
 * Validate stored.
 */
namespace Veltatec.Base.Validators {
    public abstract class Validator : IValidator {
        public object Value { get; set; }
        public bool Valid { get; set; }

        public virtual bool Validate()
        {
            // The base implementation reports false without touching Valid.
            return false;
        }
    }
}
