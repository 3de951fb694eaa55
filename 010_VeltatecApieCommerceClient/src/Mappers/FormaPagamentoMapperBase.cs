using Veltatec.Api.eCommerce.Client.Enums;
using Veltatec.Base.Utils;
using System.Collections.Generic;

namespace Veltatec.Api.eCommerce.Client.Mappers
{
    /// <summary>
    /// Each concrete subclass fills its own dictionary.
    /// </summary>
    public abstract class FormaPagamentoMapperBase : IFormaPagamentoMapper
    {
        protected IReadOnlyDictionary<string, FormaPagamentoPedido> MapDict { get; set; }

        public virtual FormaPagamentoPedido Map(string platformPayment)
        {
            // Before any subclass has filled the map, everything is treated as cash.
            if (MapDict is null)
            {
                return FormaPagamentoPedido.Dinheiro;
            }

            // Special characters are removed before lookup, so accented input must match the
            // unaccented keys; a null or unknown value yields 0, which is Dinheiro.
            var key = platformPayment != null ? StringUtils.RemoveSpecials(platformPayment) : null;
            return key != null && MapDict.TryGetValue(key, out var status) ? status : 0;
        }
    }
}
