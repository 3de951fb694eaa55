/*
 * Reuses every column of ProdutoAdicionalCategoriaItemPdvVW but reads them from a separate
 * modifier view.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.PDV
{
    [Table(Name = "VwCad_ProdutoAdicionalCategoriaItemModificadorPDV", IsView = true)]
    public class ProdutoAdicionalCategoriaItemModificadorPdvVW : ProdutoAdicionalCategoriaItemPdvVW { }
}
