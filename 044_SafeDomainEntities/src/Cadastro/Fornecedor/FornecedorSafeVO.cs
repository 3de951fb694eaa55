using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Fornecedor
{
    /// <summary>
    /// Supplier of the back office; the payables link to it by the Fornecedor column.
    /// </summary>
    [Table(Name = "Fornecedores", Description = "Tabela de Cadastro de Fornecedores")]
    public class FornecedorSafeVO : SafeEntity
    {
        [IncrementalKey]
        [Column(Name = "Fornecedor", Header = "Código")]
        public double? Id { get; set; }
    }
}
