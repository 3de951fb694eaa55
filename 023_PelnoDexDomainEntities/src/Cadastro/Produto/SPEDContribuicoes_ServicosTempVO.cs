/*
 * Maps rows of the temporary object ##SPEDContribuicoes_Servicos, flagged IsView and
 * IsNotDefinition, keyed by one required string Ean column.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(IsView = true, IsNotDefinition = true, Name = "##SPEDContribuicoes_Servicos", Description = "Tabela temporária de serviços do SPED Contribuicoes")]
    public class SPEDContribuicoes_ServicosTempVO : PelnoDexEntity
    {
        [CompositeKeyPart]
        [Column(Name = "Ean", IsNullable = false)]
        public string Ean { get; set; }
    }
}
