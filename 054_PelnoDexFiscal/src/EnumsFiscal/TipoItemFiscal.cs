/*
 * Item-type classification with twelve members numbered 0 to 11, contiguous. With no Description,
 * their text comes from EnumUtils.GetValueAsString.
 */
namespace PelnoDex.Fiscal.EnumsFiscal {
    public enum TipoItemFiscal : int {
        MercadoriaRevenda = 0,
        MateriaPrima = 1,
        Embalagem = 2,
        ProdutoProcesso = 3,
        ProdutoAcabado = 4,
        Subproduto = 5,
        ProdutoIntermediario = 6,
        MaterialConsumo = 7,
        AtivoImobilizado = 8,
        Servicos = 9,
        OutrosInsumos = 10,
        Outras = 11
    }
}
