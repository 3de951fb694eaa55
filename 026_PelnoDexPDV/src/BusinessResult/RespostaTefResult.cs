/*
 * Carries the outcome of a TEF transaction: payment form, card network and brand, installments,
 * authorization and NSU numbers, receipt images, modality, errors and Pix end-to-end id.
 */
using PelnoDex.PDV.Business.Enums;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using System.Text;

namespace PelnoDex.PDV.BusinessResult
{
    public class RespostaTefResult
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


        /// <summary>
        /// Nullable, so a response can carry no modality at all.
        /// </summary>
        public ModalidaPagamentoTefEnum? ModalidaPagamentoTef { get; set; }

        /// <summary>
        /// Not created here, so it stays null until a builder is assigned.
        /// </summary>
        public StringBuilder Erros { get; set; }

        public string EndToEndPix { get; set; }
    }
}
