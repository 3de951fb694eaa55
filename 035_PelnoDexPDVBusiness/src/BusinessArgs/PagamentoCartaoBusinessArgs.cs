using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;

namespace PelnoDex.PDV.Business.BusinessArgs
{
    /// <summary>
    /// Groups the data of a card-style payment: payment form, card network and brand, instalment
    /// count, authorization, NSU and card numbers, network and administrator names, phone, receipt
    /// and file images as strings, and flags marking the payment as TEF or Pix.
    /// </summary>
    public class PagamentoCartaoBusinessArgs
    {
        public FinanceiroFormaPagamentoVO FormaPagamento { get; set; }
        public FinanceiroRedeCartaoVO RedeCartao { get; set; }
        public FinanceiroBandeiraCartaoVO BandeiraCartao { get; set; }
        public int QuantidadeParcelas { get; set; }
        public string NrAutorizacao { get; set; }
        public string NrNsu { get; set; }
        public string NrCartao { get; set; }
        public string Rede { get; set; }
        public string Administradora { get; set; }
        public string Fone { get; set; }
        public string ImagemComprovante1aVia { get; set; }
        public string ImagemComprovante2aVia { get; set; }
        public string ImagemArquivo { get; set; }

        public bool IsTef { get; set; }

        public bool IsPix { get; set; }
        /// <summary>
        /// Pix end-to-end identifier; this class sets no rule linking it to IsPix, so whoever fills
        /// it keeps the two consistent.
        /// </summary>
        public string EndToEndIdPix { get; set; }
    }
}
