/*
 * Record-level description attribute that only passes its text to DescriptionAttribute, as used on
 * RegistroM810.
 */
using System.ComponentModel;

namespace PelnoDex.Fiscal.Attributes {
    public class RegistroAttribute : DescriptionAttribute {
        public RegistroAttribute(string description) : base(description) {}
    }
}
