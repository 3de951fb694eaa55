/*
 * Product type: similar 0, generic 1, brand 2.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum TipoProduto {
        Similar = 0,
        Generico = 1,
        Marca = 2
    }
}
