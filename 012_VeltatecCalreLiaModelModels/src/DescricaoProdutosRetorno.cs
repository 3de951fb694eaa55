/*
 * Same shape as ALTERADOSRet, built from the shared Cabecalho and Produto.
 */
namespace Veltatec.CalreLia.Model.Models
{
    public class DescricaoProdutosRetorno
    {
        public Cabecalho cabecalho { get; set; }
        public Produto[] produto { get; set; }
    }

    
}
