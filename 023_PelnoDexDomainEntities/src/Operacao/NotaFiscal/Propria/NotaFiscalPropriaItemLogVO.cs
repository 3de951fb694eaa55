/*
 * Stores a history of status entries for items of own-issued invoices. Each entry links the item
 * and the user involved and records an integer NF-e state, a full timestamp and an optional note
 * of up to 1000 characters.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria
{
    [Table(Name = "TbOpr_NotaFiscalPropriaItemLog", Description = "Tabela de Log dos Items de Notas Fiscais Própria")]
    public class NotaFiscalPropriaItemLogVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cNotaFiscalPropriaItemLog", Header = "Código")]
        public double? Id { get; protected set;}

        [BelongsTo(Name = "cNotaFiscalPropriaItem", ForeignKey = "cNotaFiscalPropriaItem", Description = "Nota Fiscal Item Própria")]
        public NotaFiscalPropriaItemVO NotaFiscalPropriaItem { get; set; }

        /// <summary>
        /// Kept as a plain int rather than an enum and defaults to 0.
        /// </summary>
        [Column(Name = "EstadoNFe", Header = "Estado NFe", Default = 0)]
        public int EstadoNFe { get; set; }

        /// <summary>
        /// IsOnlyDatePart is false, so the time of day is stored as well as the date.
        /// </summary>
        [Column(Name = "Data", Header = "Data", IsOnlyDatePart = false)]
        public DateTime Data { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Usuário")]
        public UsuarioVO Usuario { get; set; }

        [Column(Name = "Observacao", Header = "Observacao", Description = "Observacao da Promoção", IsNullable = true, Length = 1000)]
        public string Observacao { get; set; }
    }
}
