/*
 * Holds a validation message with display settings; both constructors set Bottom to -60 and
 * ShowMassage to true, and the message constructor chains to apply them first.
 */
namespace PelnoDex.Web.UI.Validation
{
    public class ValidationNotification
    {
        public string Message { get; set; }

        public bool ShowMassage { get; set; }

        public int Bottom { get; set; }

        public ValidationNotification()
        {
            Bottom = -60;
            ShowMassage = true;
        }

        public ValidationNotification(string message)
            : this()
        {
            Message = message;
        }
    }
}
