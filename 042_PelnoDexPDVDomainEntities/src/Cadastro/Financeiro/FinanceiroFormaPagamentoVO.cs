/*
 * Describes a payment form, mapped to TbCad_FinanceiroFormaPagamento: instalment count and
 * spacing, formula, surcharge and permission flags. Unlike its sibling records, it holds a full
 * FinanceiroMeioPagamentoVO through a non-lazy BelongsTo reference on cMeioPagamento.
 * GetMeioPagamentoDescricao reads the description through that reference.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro
{
    [Table(Name = "TbCad_FinanceiroFormaPagamento", Description = "Formas de Pagamento")]
    public class FinanceiroFormaPagamentoVO : PdvEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cFormaPagamento", Header = "Código")]
        public double? Id { get; set; }

        [Column(Name = "Descricao", Header = "Descricao", Length = 40, IsNullable = true)]
        public string Descricao { get; set; }

        /// <summary>
        /// May be null, as IsNullable allows, so reading its members directly needs a null check;
        /// GetMeioPagamentoDescricao already does one.
        /// </summary>
        [BelongsTo(Name = "cMeioPagamento", ForeignKey = "cMeioPagamento", Header = "Meio Pagamento", IsNullable = true, Lazy = false)]
        public FinanceiroMeioPagamentoVO MeioPagamento { get; set; }

        [Column(Name = "QtdeParcelas", Header = "Quantidade Parcelas")]
        public int QuantidadeParcelas { get; set; }

        [Column(Name = "DiasEntreParcelas", Header = "Dias Entre Parcelas")]
        public int DiasEntreParcelas { get; set; }

        [Column(Name = "Mensal", Header = "Mensal")]
        public bool Mensal { get; set; }

        [Column(Name = "Formula", Header = "Formula", Length = 100, IsNullable = true)]
        public string Formula { get; set; }

        [Column(Name = "UsaMaxParcelas", Header = "Usa Max Parcelas")]
        public bool UsaMaxParcelas { get; set; }

        [Column(Name = "AcrescimoPercentual", Header = "Acrescimo Percentual")]
        public decimal AcrescimoPercentual { get; set; }

        [Column(Name = "RequerSenhaSuper", Header = "Requer Senha Super")]
        public bool RequerSenhaSuper { get; set; }

        [Column(Name = "PermitePrecoAtacado", Header = "Permite Preco Atacado")]
        public bool PermitePrecoAtacado { get; set; }

        /// <summary>
        /// IsCartaoDebito and IsCartaoCredito are separate columns, so both may be true or both
        /// false at once.
        /// </summary>
        [Column(Name = "CartaoDebito", Header = "Is Cartao Debito")]
        public bool IsCartaoDebito { get; set; }

        [Column(Name = "CartaoCredito", Header = "Is Cartao Credito")]
        public bool IsCartaoCredito { get; set; }

        /// <summary>
        /// Returns null both when no means of payment is attached and when the attached one has a
        /// null Descricao, so a null result cannot tell the two apart.
        /// </summary>
        public string GetMeioPagamentoDescricao() => MeioPagamento?.Descricao;

        public override string DefaultText
            => Descricao ?? base.DefaultText;
    }
}
