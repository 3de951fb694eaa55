/*
 * Maps the temporary object ##SPEDIcms_Produtos, flagged IsView and IsNotDefinition, keyed by one
 * required Id that is a non-nullable double rather than a string.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(IsView = true, IsNotDefinition = true, Name = "##SPEDIcms_Produtos", Description = "Tabela temporária de embalagens do SPED Contribuicoes")]
    public class SPEDIcms_ProdutosTempVO : PelnoDexEntity
    {
        [CompositeKeyPart]
        [Column(Name = "Id", IsNullable = false)]
        public double Id { get; set; }
    }
}
