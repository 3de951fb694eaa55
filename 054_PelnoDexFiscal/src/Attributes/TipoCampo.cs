/*
 * Field kind read by CampoSpedAttribute: Numerico selects zero left-padding, and Caractere selects
 * space right-padding.
 */
namespace PelnoDex.Fiscal.Attributes {
   public enum TipoCampo {
        Caractere,

        Numerico
    }
}
