/*
 * Maps one cheque installment in TbFin_ChequeParcelaPagar, keyed by the overridden
 * DocumentoParcelaPagar link. It is tied to its ChequeContratoPagarVO through
 * cDocumentoContratoPagar. Unlike the card contract, the bank, agency and account here are
 * declared without IsNullable. The cheque number is explicitly non-nullable, and only the issuer
 * fields and phone are declared nullable.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cheque
{
    [Table(Name = "TbFin_ChequeParcelaPagar", Description = "Tabela de Parcelas de Cheque Financeiro")]
    public class ChequeParcelaPagarVO : DocumentoParcelaPagarImpl
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cDocumentoParcelaPagar", ForeignKey = "cDocumentoParcelaPagar", Description = "Código da Parcela do Cheque", Lazy = true)]
        public override DocumentoParcelaPagarVO DocumentoParcelaPagar { get; set; }

        [BelongsTo(Name = "cDocumentoContratoPagar", ForeignKey = "cDocumentoContratoPagar", Description = "Código do Cheque", Lazy = true)]
        public ChequeContratoPagarVO ChequeContratoPagar { get; set; }

        /// <summary>
        /// The bank link sets no IsNullable, whereas the bank on the card contract sets IsNullable
        /// = true.
        /// </summary>
        [BelongsTo(Name = "cBanco", ForeignKey = "cBanco", Description = "Banco da Conta Bancária", Lazy = true)]
        public FinanceiroBancoVO Banco { get; set; }

        /// <summary>
        /// Agencia and NumeroConta here hold up to 20 characters and default to an empty string.
        /// </summary>
        [Column(Name = "Agencia", Header = "Agência", Description = "Descrição da Agência da Conta Bancária", Length = 20, Default = "")]
        public string Agencia { get; set; }

        [Column(Name = "NumeroConta", Header = "Número da Conta", Description = "Descrição do Número da Conta Bancária", Length = 20, Default = "")]
        public string NumeroConta { get; set; }

        /// <summary>
        /// Stored as a string, so leading zeros and non-digit characters are kept exactly as given.
        /// </summary>
        [Column(Name = "NumeroCheque", Header = "Número", Description = "Número do Cheque", IsNullable = false)]
        public string NumeroCheque { get; set; }

        /// <summary>
        /// Emitente, CpfCnpjEmitente and Fone describe who issued the cheque, and each is nullable.
        /// </summary>
        [Column(Name = "Emitente", Header = "Emitente", Description = "Emitente do Cheque", IsNullable = true)]
        public string Emitente { get; set; }

        [Column(Name = "CpfCnpjEmitente", Header = "CPF/CNPJ do Emitente", Description = "CPF/CNPJ do Emitente do Cheque", IsNullable = true)]
        public string CpfCnpjEmitente { get; set; }

        [Column(Name = "Fone", Header = "Fone", Description = "Fone", IsNullable = true)]
        public string Fone { get; set; }
    }
}
