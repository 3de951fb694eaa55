/*
 * Reads the full supplier mapping from a view instead of the table, adding no fields.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Cadastro.Fornecedor.Views
{
    [Table(Name = "VwCad_Fornecedor", Description = "Fornecedores", IsView = true, Resource = "View.VwCad_Fornecedor.sql")]
    public class FornecedorVW : FornecedorVO
    {
    }
}
