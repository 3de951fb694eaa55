/*
 * Holds one prerequisite check: the text control that was checked, whether the check passed, and
 * the value read from it.
 */
using Ext.Net;

namespace PelnoDex.Web.UI.Entity
{
    public class PreRequisiteResult
    {
        public string Value { get; set; }

        public TextFieldBase Control { get; set; }

        public bool IsSatisfied { get; set; }

        public PreRequisiteResult(TextFieldBase control, bool isSatisfied, string value)
        {
            Control = control;
            IsSatisfied = isSatisfied;
            Value = value;
        }
    }
}
