/*
 * Add-on kinds numbered 0–2; an unset field reads as Adicional.
 */
namespace PelnoDex.Domain.Enums.Produto
{
    public enum ProdutoAdicionalTipoEnum
    {
        Adicional = 0,
        Removedor = 1,
        Modificador = 2,
    }
}
