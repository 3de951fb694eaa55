/*
 * Maps rows of the temporary object named ##SPEDContribuicoes_Embalagens, flagged IsView and
 * IsNotDefinition, whose single required string Id column is also its key part.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(IsView = true, IsNotDefinition = true, Name = "##SPEDContribuicoes_Embalagens", Description = "Tabela temporária de embalagens do SPED Contribuicoes")]
    public class SPEDContribuicoes_EmbalagensTempVO : PelnoDexEntity
    {
        [CompositeKeyPart]
        [Column(Name = "Id", IsNullable = false)]
        public string Id { get; set; }
    }
}
