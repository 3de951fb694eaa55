/*
 * Records the NF-e access keys that an own-issued invoice references. Each row pairs the parent
 * note with one 44-character key, and both parts form the row's composite key.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Enums.EFD;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria
{
    [Table( Name = "TbOpr_NotaFiscalPropriaReferenciada", Description = "Tabela de Notas Fiscais de Proprias Referenciadas" )]
    public class NotaFiscalPropriaReferenciadaVO : PelnoDexEntity
    {
        [CompositeKeyPart]
        [BelongsTo( Name = "Numero", ForeignKey = "Numero", Description = "Nota Fiscal de Entrada" )]
        public NotaFiscalPropriaVO NotaFiscalPropria { get; set; }

        /// <summary>
        /// A length of 44 matches the NF-e access key. Because the key is part of the composite
        /// key, the same key can be listed only once per note.
        /// </summary>
        [CompositeKeyPart]
        [Column( Name = "Chave", Header = "Chave NFe", Length = 44 )]
        public String Chave { get; set; }
    }
}
