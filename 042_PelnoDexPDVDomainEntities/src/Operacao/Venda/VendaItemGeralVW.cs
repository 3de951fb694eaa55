/*
 * Binds the general sale item view to the item shape it inherits from VendaItemVW and adds no
 * members of its own.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VwOpr_VendaItemGeral", Description = "Itens de Venda")]
    public class VendaItemGeralVW : VendaItemVW
    {
	}
}
