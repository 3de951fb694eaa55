using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    /// <summary>
    /// One row with the card details of a sale payment; the payment alone is the key, so each
    /// payment has at most one card row.
    /// </summary>
    [Table(Name = "TbOpr_VendaPagamentoCartao",
        Description = "Tabela de Pagamentos de Venda - Cartão Crédito/Débito")]
    public class VendaPagamentoCartaoVO : PdvEntity
    {
        /// <summary>
        /// The key part is the payment relation, so this row is only addressed through its payment.
        /// </summary>
        [BelongsTo(Name = "cVendaPagamento",
            ForeignKey = "cVendaPagamento",
            IsNullable = false,
            Lazy = false)]
        [CompositeKeyPart]
        public VendaPagamentoVO VendaPagamento { get; set; }

        #region [ Rede/Administradora ]

        /// <summary>
        /// Network and brand relations may be null; the plain-text Rede and Administradora fields
        /// hold the names as received.
        /// </summary>
        [BelongsTo(Name = "cRedeCartao",
            ForeignKey = "cRedeCartao",
            IsNullable = true,
            Lazy = false)]
        public FinanceiroRedeCartaoVO RedeCartao { get; set; }

        /// <summary>
        /// Null when no brand is registered for the transaction.
        /// </summary>
        [BelongsTo(Name = "cBandeiraCartao",
            ForeignKey = "cBandeiraCartao",
            IsNullable = true,
            Lazy = false)]
        public FinanceiroBandeiraCartaoVO BandeiraCartao { get; set; }
        #endregion

        /// <summary>
        /// Quantidade de Parcelas do Pagamento
        /// </summary>
        [Column(Name = "QtdeParcelas",
            Header = "Parcelas")]
        public int QuantidadeParcelas { get; set; }

        /// <summary>
        /// Número de Autorização do Cartão
        /// </summary>
        [Column(Name = "NrAutorizacao",
            Header = "Nr. Autorização",
            Length = 20)]
        public string NrAutorizacao { get; set; }

        /// <summary>
        /// Número do Doc (NSU)
        /// </summary>
        [Column(Name = "NrDoc",
            Header = "Nr. Doc.",
            Length = 60)]
        public string NrDoc { get; set; }

        /// <summary>
        /// Último 4 dígitos do número do Cartão
        /// </summary>
        [Column(Name = "NrCartao",
            Header = "Nr. Cartão",
            Length = 60)]
        public string NrCartao { get; set; }

        /// <summary>
        /// Rede do Cartão alfanumérica
        /// </summary>
        [Column(Name = "Rede",
            Header = "Nome Rede Cartão",
            Length = 60)]
        public string Rede { get; set; }

        /// <summary>
        /// Nome da Administradora do Cartão
        /// </summary>
        [Column(Name = "Administradora",
            Header = "Nome Adm Cartão",
            Length = 60)]
        public string Administradora { get; set; }


        /// <summary>
        /// Fone da Rede Cartão relacionado à transação
        /// </summary>
        [Column(Name = "Fone",
            Header = "Fone",
            Length = 15)]
        public string Fone { get; set; }

        /// <summary>
        /// Buffer texto resultado da transação
        /// </summary>
        [Column(Name = "ImagemArquivo",
            Header = "Buffer resposta")]
        public string ImagemArquivo { get; set; }

        /// <summary>
        /// Imagem do Comprovante - 1a Via
        /// </summary>
        [Column(Name = "ImagemComprovante1",
            Header = "Imagem do Comprovante 1a Via")]
        public string ImagemComprovante1aVia { get; set; }

        /// <summary>
        /// Imagem do Comprovante - 2a Via - Estabelecimento ou Lojista
        /// </summary>
        [Column(Name = "ImagemComprovante2",
            Header = "Imagem do Comprovante 2a Via")]
        public string ImagemComprovante2aVia { get; set; }

        /// <summary>
        /// True when the payment went through TEF, in which case the buffer and receipt images are
        /// filled.
        /// </summary>
        [Column(Name = "IsTef",
            Header = "É TEF?")]
        public bool IsTef { get; set; }
    }
}
