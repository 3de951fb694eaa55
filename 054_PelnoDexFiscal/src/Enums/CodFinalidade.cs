/*
 * Purpose code, Original 0 or Substituto 1, with no Description attribute.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum CodFinalidade {
        Original = 0,
        Substituto = 1,
    }
}
