/*
 * Maps a card contract row in TbFin_CartaoContratoPagar, keyed by its DocumentoContratoPagarVO
 * link in the same way as the boleto, cheque and duplicata contracts. Besides the key, it holds a
 * card brand, a bank, account text and an authorization number, and each of these is declared
 * IsNullable = true.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao
{
    [Table(Name = "TbFin_CartaoContratoPagar", Description = "Tabela de Cartões Financeiros")]
    public class CartaoContratoPagarVO : PelnoDexPersistableEntity
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cDocumentoContratoPagar", ForeignKey = "cDocumentoContratoPagar", Description = "Código do Cartão", Lazy = true)]
        public DocumentoContratoPagarVO DocumentoContratoPagar { get; set; }

        /// <summary>
        /// The brand link is not marked Lazy, unlike the bank link below. CartaoParcelaPagarVO also
        /// carries its own brand column.
        /// </summary>
        [BelongsTo(Name = "cBandeiraCartao", ForeignKey = "cBandeiraCartao", Description = "Código da Bandeira do Cartao", IsNullable = true)]
        public FinanceiroBandeiraCartaoVO BandeiraCartao { get; set; }

        [BelongsTo(Name = "cBanco", ForeignKey = "cBanco", Description = "Banco da Conta Bancária", IsNullable = true, Lazy = true)]
        public FinanceiroBancoVO Banco { get; set; }

        /// <summary>
        /// Agencia and NumeroConta are limited to 20 characters and default to an empty string
        /// while still accepting null.
        /// </summary>
        [Column(Name = "Agencia", Header = "Agência", Description = "Descrição da Agência da Conta Bancária", IsNullable = true, Length = 20, Default = "")]
        public string Agencia { get; set; }

        [Column(Name = "NumeroConta", Header = "Número da Conta", Description = "Descrição do Número da Conta Bancária", IsNullable = true, Length = 20, Default = "")]
        public string NumeroConta { get; set; }

        [Column(Name = "NumeroAutorizacao", Header = "Número de Autorização", Description = "Número de Autorizacao", IsNullable = true)]
        public string NumeroAutorizacao { get; set; }
    }
}
