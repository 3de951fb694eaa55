/*
 * Allows scale use only when the product is sellable by kilo and a nonzero scale model is
 * configured.
 */
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.PDV.Helpers
{
    public static class BalancaHelper
    {
        public static bool PodeAcionarBalanca(ProdutoVO produto)
        {
            return ProdutoBusiness.PodeVenderPorKilo(produto) && Config.AppConfig.Balanca.Modelo != 0U;
        }
    }
}
