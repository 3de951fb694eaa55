/*
 * Describes one payment line of a sale. It belongs to a VendaVO and a FinanceiroFormaPagamentoVO,
 * and may point to a client, a change payment method and a bank account. It carries the amounts, a
 * sequence number and Pix identifiers. VendaPagamentoPixVW derives from it, and
 * VendaPagamentoParcelaVO refers back to it for installments. DefaultText combines the sequence
 * with the payment form's description.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "TbOpr_VendaPagamento", Description = "Tabela de Pagamentos de Venda")]
    public class VendaPagamentoVO : PdvEntity
    {
        #region Referencias

        /// <summary>
        /// Venda and FormaPagamento are marked as composite key parts, while Id is also marked as
        /// the incremental key.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cVenda",
                   ForeignKey = "cVenda",
                   IsNullable = false,
                   Lazy = false)]
        public VendaVO Venda { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cFormaPagamento",
                   ForeignKey = "cFormaPagamento",
                   IsNullable = false,
                   Lazy = false)]
        public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }

        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", IsNullable = true, Lazy = false)]
        public ClienteVO Cliente { get; set; }

        /// <summary>
        /// Name and ForeignKey differ here: the column is cMeioPagamentoTroco, while the key it
        /// refers to is named cMeioPagamento.
        /// </summary>
        [BelongsTo(Name = "cMeioPagamentoTroco", ForeignKey = "cMeioPagamento", IsNullable = true, Lazy = false)]
        public FinanceiroMeioPagamentoVO MeioPagamentoTroco { get; set; }

        [BelongsTo(Name = "cContaBancaria", ForeignKey = "cContaBancaria", IsNullable = true, Lazy = false)]
        public FinanceiroContaBancariaVO ContaBancaria { get; set; }

        #endregion

        #region Propriedades

        [IncrementalKey]
        [Column(Name = "cVendaPagamento", Header = "Código")]
        public double? Id { get; protected set; }

        [Column(Name = "Sequencia", Header = "Sequência")]
        public int Sequencia { get; set; }

        /// <summary>
        /// Valor and ValorIntegral are stored separately, and nothing in this class relates one to
        /// the other.
        /// </summary>
        [Column(Name = "Valor", Header = "Valor")]
        public decimal Valor { get; set; }

        [Column(Name = "ValorIntegral", Header = "Valor Integral")]
        public decimal ValorIntegral { get; set; }

        [Column(Name = "PagamentoConcretizado", Header = "O Pagamento foi Concretizado na Impressora?",
               Default = false)]
        public bool PagamentoConcretizado { get; set; }

        [Column(Name = "IdOrigemControle", Header = "ID Troco Origem", IsNullable = true)]
        public string IdOrigemControle { get; set; }

        /// <summary>
        /// The column name is IdOrigemAtendimentoFatura, which differs from the property name.
        /// </summary>
        [Column(Name = "IdOrigemAtendimentoFatura", Header = "ID Atendimento Faturamento Origem", IsNullable = true)]
        public string IdOrigemAtendimentoFaturamento { get; set; }

        /// <summary>
        /// IsPix and IsPixEstornado are plain flags. IdePix and EndToEndIdPix are nullable, so a
        /// payment that is not Pix can leave them null.
        /// </summary>
        [Column(Name = "IsPix", Header = "É Pix?")]
        public bool IsPix { get; set; }

        [Column(Name = "DescricaoPagador", Header = "Descrição/Pagador", Length = 60, IsNullable = true)]
        public string DescricaoPagador { get; set; }

        [Column(Name = "IdePix", Header = "Ide Pix", Length = 100, IsNullable = true)]
        public string IdePix { get; set; }

        [Column(Name = "EndToEndIdPix", Header = "EndToEndId Pix", Length = 100, IsNullable = true)]
        public string EndToEndIdPix { get; set; }

        [Column(Name = "IsPixEstornado", Header = "É Pix Estornado?")]
        public bool IsPixEstornado { get; set; }
        
        #endregion
        
        #region Sobrecargas

        public override string DefaultText { 
            get
            { 
                // Needs both a FormaPagamento and a non-empty Descricao. With Sequencia 2 and
                // Descricao "Dinheiro" the text is "2 - Dinheiro"; otherwise the base text is
                // used.
                return FormaPagamento == null || string.IsNullOrEmpty(FormaPagamento.Descricao) ?
                    base.DefaultText :
                    Sequencia + " - " + FormaPagamento.Descricao; 
            }
        }
        
        #endregion

        #region Construtores

        public VendaPagamentoVO() : base() { }
        #endregion
    }
}
