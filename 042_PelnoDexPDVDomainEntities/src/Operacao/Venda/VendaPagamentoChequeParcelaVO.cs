using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using System;
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    /// <summary>
    /// One row per cheque instalment; the payment and the instalment number are the key parts.
    /// </summary>
    [Table(Name = "TbOpr_VendaPagamentoChequeParc",
        Description = "Tabela de Pagamentos de Venda - Cheque")]
    public class VendaPagamentoChequeParcelaVO : PdvEntity
    {
        /// <summary>
        /// Marked as a key part, as on the card entity; together with Parcela it forms the key.
        /// </summary>
        [BelongsTo(Name = "cVendaPagamento",
            ForeignKey = "cVendaPagamento",
            IsNullable = false,
            Lazy = false)]
        [CompositeKeyPart]
        public VendaPagamentoVO VendaPagamento { get; set; }

        /// <summary>
        /// The instalment number must be unique within its payment, since both are marked key
        /// parts.
        /// </summary>
        [Column(Name = "Parcela", Header = "Parcela")]
        [CompositeKeyPart]
        public int Parcela { get; set; }

        /// <summary>
        /// Emission and due dates are not nullable, so both must be set before saving.
        /// </summary>
        [Column(Name = "Emissao",
            Header = "Emissão")]
        public DateTime Emissao { get; set; }

        [Column(Name = "Vencimento",
            Header = "Vencimento")]
        public DateTime Vencimento { get; set; }

        [Column(Name = "Valor", Header = "Valor")]
        public decimal Valor { get; set; }

        /// <summary>
        /// A bank is required for every instalment.
        /// </summary>
        [BelongsTo(Name = "cBanco",
            ForeignKey = "cBanco",
            IsNullable = false,
            Lazy = false)]
        public FinanceiroBancoVO Banco { get; set; }

        [Column(Name = "Agencia",
            Header = "Nr. Agência",
            Length = 20)]
        public string Agencia { get; set; }

        [Column(Name = "NumeroConta",
            Header = "Nr. Conta",
            Length = 20)]
        public string NumeroConta { get; set; }

        [Column(Name = "NumeroCheque",
            Header = "Nr. Cheque",
            Length = 20)]
        public string NumeroCheque { get; set; }

        /// <summary>
        /// Length 14 fits a CNPJ with digits only, so the value must be stored without a mask.
        /// </summary>
        [Column(Name = "TitularCpfCnpj",
            Header = "CPF/Cnpj do Titular",
            Length = 14)]
        public string TitularCpfCnpj { get; set; }

        [Column(Name = "TitularNome",
            Header = "Nome/Razão do Titular",
            Length = 60)]
        public string TitularNome { get; set; }

        [Column(Name = "TitularFone",
            Header = "Fone do Titular",
            Length = 15)]
        public string TitularFone { get; set; }

        /// <summary>
        /// Shows the due date, formatted, as the instalment's text.
        /// </summary>
        public override string DefaultText => Veltatec.Base.Utils.FormaterUtils.FormatDate(Vencimento);
    }
}
