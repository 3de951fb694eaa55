/*
 * Maps the VwPdaContasReceber view onto receivable rows. Each row carries the linked seller and
 * customer objects as well as the raw seller code.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;
using Safe.Domain.Entities.Cadastro.Atendimento;
using Safe.Domain.Entities.Cadastro.Cliente;
using System;

namespace Safe.Domain.Entities.Operacao.ContasReceber
{
    [Table(Name = "VwPdaContasReceber", IsView = true)]
    public class PdaContasReceberVW : SafeEntity
    {
        [IncrementalKey]
        [Column(Name = "Cod")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Both relations here set Lazy to false, unlike the lazy customer links in ChequesVO and
        /// ContasReceberVO. The seller relation names Codigo as its foreign key, while CVendedor
        /// below maps the Vendedor column directly.
        /// </summary>
        [BelongsTo(Name = "Vendedor", ForeignKey = "Codigo", Lazy = false, IsNullable = true)]
        public VendedorVO Vendedor { get; set; }

        [Column(Name = "Vendedor", Header = "Id Vendedor")]
        public double CVendedor { get; set; }

        [Column(Name = "Tipo")]
        public int Tipo { get; set; }

        [BelongsTo(Name = "Cliente", ForeignKey = "Cliente", Lazy = false, IsNullable = true)]
        public ClienteSafeVO ClienteSafe { get; set; }

        [Column(Header = "Emissao", Name = "NumeroDocumento", Length = 80)]
        public string NumeroDocumento { get; set; }

        [Column(Header = "Emissao", Name = "Emissao")]
        public DateTime Emissao { get; set; }

        [Column(Header = "Vencimento", Name = "Vencimento", Length = 80)]
        public DateTime Vencimento { get; set; }

        [Column(Header = "Valor", Name = "Valor")]
        public decimal Valor { get; set; }
    }
}
