/*
 * Maps the VwCrValeCredito source, described as a view, onto a read model of vale credit
 * documents. Each row carries its original amount and its remaining amount.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;
using System;

namespace Safe.Domain.Entities.Operacao.ContasReceber
{
    [Table(Name = "VwCrValeCredito", Description = "View de Contas Receber - Vale")]
    public class CrValeCreditoVW : SafeEntity
    {
        /// <summary>
        /// Id is get-only and has no IncrementalKey, unlike CRCreditoVO. It cannot be changed after
        /// construction, and the class defines no key generation for it.
        /// </summary>
        [Column(Name = "Cod", Description = "Código do Documento")]
        public double Id { get; }

        [Column(Name = "Cliente", Header = "Cliente")]
        public double Cliente { get; set; }

        [Column(Name = "Venda", Header = "Venda")]
        public double? Venda { get; set; }

        [Column(Name = "Emissao", Header = "Emissão")]
        public DateTime Emissao { get; set; }

        [Column(Name = "Obs", Header = "Observações")]
        public string Observacoes { get; set; }

        [Column(Name = "ValorVale", Header = "Valor do Documento")]
        public decimal ValorVale { get; set; }

        [Column(Name = "NumeroDocumento", Header = "Nr. Documento", Length = 20)]
        public string NumeroDocumento { get; set; }

        [Column(Name = "ControleOrigem", Header = "Código/Controle Origem")]
        public double? ControleOrigem { get; set; }

        [Column(Name = "ValorOrigem", Header = "Valor Origem")]
        public decimal ValorOrigem { get; set; }

        /// <summary>
        /// ValorRestante holds whatever the source supplies, and nothing here derives it from
        /// ValorOrigem or ValorVale.
        /// </summary>
        [Column(Name = "ValorRestante", Header = "Valor Restante")]
        public decimal ValorRestante { get; set; }
    }
}
