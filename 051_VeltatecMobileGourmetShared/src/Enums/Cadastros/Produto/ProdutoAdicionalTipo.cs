/*
 * Add-on kinds with explicitly fixed numbers 0 to 2, kept stable when serialized.
 */
namespace Veltatec.Mobile.Gourmet.Shared.Enums.Cadastros.Produto
{
    public enum ProdutoAdicionalTipo
    {
        Adicional = 0,
        Removedor = 1,
        Modificador = 2
    }
}
