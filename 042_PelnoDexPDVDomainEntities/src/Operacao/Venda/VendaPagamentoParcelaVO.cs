/*
 * Describes one installment of a sale payment. It is keyed by its parent VendaPagamentoVO plus the
 * installment number, and holds issue and due dates, an amount, a document number and an optional
 * holder id. DefaultText shows the due date.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using System;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "TbOpr_VendaPagamentoParcela",
           Description = "Tabela de Parcelas de Pagamentos de Venda")]
    public class VendaPagamentoParcelaVO : PdvEntity
    {
        #region Referencias

        /// <summary>
        /// Forms the key together with Parcela. The class has no incremental key, so each
        /// installment is told apart only by this pair.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cVendaPagamento",
                   ForeignKey = "cVendaPagamento",
                   IsNullable = false,
                   Lazy = false)]
        public VendaPagamentoVO VendaPagamento { get; set; }

        #endregion

        #region Propriedades

        [CompositeKeyPart]
        [Column(Name = "Parcela", Header = "Parcela")]
        public int Parcela { get; set; }

        [Column(Name = "Emissao", Header = "Emissão")]
        public DateTime Emissao { get; set; }

        [Column(Name = "Vencimento", Header = "Vencimento")]
        public DateTime Vencimento { get; set; }

        [Column(Name = "Valor", Header = "Valor")]
        public decimal Valor { get; set; }

        [Column(Name = "NumeroDocumento", Header = "Nr. Documento")]
        public string NumeroDocumento { get; set; }

        /// <summary>
        /// Stored as a plain nullable id rather than as a BelongsTo reference like VendaPagamento.
        /// </summary>
        [Column(Name = "cPortador", Header = "Portador", IsNullable = true)]
        public double? PortadorId { get; set; }

        #endregion

        #region Sobrecargas

        /// <summary>
        /// Shows the due date as formatted by FormaterUtils.FormatDate, not the installment number
        /// or the value.
        /// </summary>
        public override string DefaultText => FormaterUtils.FormatDate(this.Vencimento);

        #endregion

        #region Construtores

        public VendaPagamentoParcelaVO()
            : base()
        {
        }

        #endregion
    }
}
