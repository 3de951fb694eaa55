/*
 * Maps rows of the temporary object ##SPEDIcms_Embalagens, flagged IsView and IsNotDefinition,
 * keyed by one required string Ean column.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(IsView = true, IsNotDefinition = true, Name = "##SPEDIcms_Embalagens", Description = "Tabela temporária de embalagens do SPED Contribuicoes")]
    public class SPEDIcms_EmbalagensTempVO : PelnoDexEntity
    {
        [CompositeKeyPart]
        [Column(Name = "Ean", IsNullable = false)]
        public string Ean { get; set; }
    }
}
