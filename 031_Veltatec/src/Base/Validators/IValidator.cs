/*
 * Validator contract: it holds a value and a Valid flag, and Validate returns a boolean result.
 */
namespace Veltatec.Base.Validators
{
    public interface IValidator
    {
        object Value { get; set; }
        bool Valid { get; set; }

        bool Validate();
    }
}
