/*
 * Extends a TEF card response with discount, withdrawal and a count of pending PinPad
 * confirmations, and can be built from a plain RespostaTefResult.
 */
namespace PelnoDex.PDV.BusinessResult
{
    public class RespostaTefCrtResult : RespostaTefResult
    {
        public decimal Desconto { get; set; }

        public decimal Saque { get; set; }

        /// <summary>
        /// Número de respostas pendentes de confirmação no PinPad
        /// </summary>
        public int RespostasPendentes { get; set; }

        /// <summary>
        /// Zeroes all three additions explicitly; these are also the language defaults.
        /// </summary>
        public RespostaTefCrtResult()
        {
            this.Desconto = 0m;
            this.Saque = 0m;
            this.RespostasPendentes = 0;
        }

        /// <summary>
        /// Copies all sixteen base properties after zeroing the additions, so a converted response
        /// reports no discount, withdrawal or pending answers. Erros is shared by reference with
        /// the source.
        /// </summary>
        public RespostaTefCrtResult(RespostaTefResult resposta)
            : this()
        {
            this.FormaPagamento = resposta.FormaPagamento;
            this.RedeCartao = resposta.RedeCartao;
            this.BandeiraCartao = resposta.BandeiraCartao;
            this.QuantidadeParcelas = resposta.QuantidadeParcelas;
            this.NrAutorizacao = resposta.NrAutorizacao;
            this.NrNsu = resposta.NrNsu;
            this.NrCartao = resposta.NrCartao;
            this.Rede = resposta.Rede;
            this.Administradora = resposta.Administradora;
            this.Fone = resposta.Fone;
            this.ImagemComprovante1aVia = resposta.ImagemComprovante1aVia;
            this.ImagemComprovante2aVia = resposta.ImagemComprovante2aVia;
            this.ImagemArquivo = resposta.ImagemArquivo;
            this.ModalidaPagamentoTef = resposta.ModalidaPagamentoTef;
            this.Erros = resposta.Erros;
            this.EndToEndPix = resposta.EndToEndPix;
        }
    }
}
