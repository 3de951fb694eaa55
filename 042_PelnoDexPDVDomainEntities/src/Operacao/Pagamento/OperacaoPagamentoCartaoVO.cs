/*
 * Represents a card payment entry built on the generic payment. It adds its own table and key
 * column, installment number, count and due date, network and brand links, authorization, document
 * and card numbers, network and administrator names, receipt images for two copies, and flags for
 * credit, TEF and Pix.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using System;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Pagamento
{
    [Table(Name = "TbOpr_PagamentoCartao", Description = "Tabela de Pagamentos - Cartão Crédito/Débito")]
    public class OperacaoPagamentoCartaoVO : OperacaoPagamentoGenericVO
    {
        /// <summary>
        /// Overrides the base virtual Id so this class can name its own key column; the setter
        /// stays protected.
        /// </summary>
        [IncrementalKey, Column(Name = "cPagamentoCartao", Header = "Código")]
        public override double? Id { get; protected set; }

        /// <summary>
        /// QuantidadeParcelas and Parcela are plain ints; nothing here checks that Parcela lies
        /// within 1..QuantidadeParcelas.
        /// </summary>
        [Column(Name = "QtdeParcelas", Header = "Parcelas")]
        public int QuantidadeParcelas { get; set; }

        [Column(Name = "Parcela", Header = "Parcela")]
        public int Parcela { get; set; }

        [Column(Name = "Vencimento", Header = "Vencimento")]
        public DateTime Vencimento { get; set; }

        /// <summary>
        /// RedeCartao and BandeiraCartao are nullable links, kept alongside the free-text Rede and
        /// Administradora columns.
        /// </summary>
        [BelongsTo(Name = "cRedeCartao", ForeignKey = "cRedeCartao", IsNullable = true, Lazy = false)]
        public FinanceiroRedeCartaoVO RedeCartao { get; set; }

        [BelongsTo(Name = "cBandeiraCartao", ForeignKey = "cBandeiraCartao", IsNullable = true, Lazy = false)]
        public FinanceiroBandeiraCartaoVO BandeiraCartao { get; set; }
        [Column(Name = "NrAutorizacao", Header = "Nr. Autorização", Length = 20)]
        public string NrAutorizacao { get; set; }
        [Column(Name = "NrDoc", Header = "Nr. Doc.", Length = 60)]
        public string NrDoc { get; set; }
        [Column(Name = "NrCartao", Header = "Nr. Cartão", Length = 60)]
        public string NrCartao { get; set; }
        [Column(Name = "Rede", Header = "Nome Rede Cartão", Length = 60)]
        public string Rede { get; set; }
        [Column(Name = "Administradora", Header = "Nome Adm Cartão", Length = 60)]
        public string Administradora { get; set; }
        [Column(Name = "Fone", Header = "Fone", Length = 15)]
        public string Fone { get; set; }
        /// <summary>
        /// The two receipt images are stored as strings with no length limit, unlike the other text
        /// columns.
        /// </summary>
        [Column(Name = "ImagemComprovante1", Header = "Imagem do Comprovante 1a Via")]
        public String ImagemComprovante1aVia { get; set; }
        [Column(Name = "ImagemComprovante2", Header = "Imagem do Comprovante 2a Via")]
        public String ImagemComprovante2aVia { get; set; }

        // Se eh credito ou debito
        [Column(Name = "IsCredito", Header = "O Pagamento é Cartão Crédito?")]
        public bool IsCredito { get; set; }
        // Se eh tef ou manual
        [Column(Name = "IsTef", Header = "O Pagamento é em TEF?")]
        public bool IsTef { get; set; }

        /// <summary>
        /// This is a separate flag on a card payment; nothing here relates it to the Pix payment
        /// class.
        /// </summary>
        [Column(Name = "IsPix", Header = "É Pix?")]
        public bool IsPix { get; set; }
    }
}
