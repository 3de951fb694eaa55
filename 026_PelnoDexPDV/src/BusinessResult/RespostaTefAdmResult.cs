/*
 * Extends a TEF response with mobile top-up details and a withdrawal amount, and can be built from
 * a plain RespostaTefResult by copying its fields.
 */
namespace PelnoDex.PDV.BusinessResult
{
    public class RespostaTefAdmResult : RespostaTefResult
    {
        public bool IsRecargaCelular { get; set; }

        /// <summary>
        /// Documento de Recarga
        /// </summary>
        public string NrDoc { get; set; }

        /// <summary>
        /// Celular que será realizada a recarga
        /// </summary>
        public string Celular { get; set; }

        /// <summary>
        /// Operadora que receberá o crédito
        /// </summary>
        public string Operadora { get; set; }
        public decimal ValorRecarga { get; set; }

        public decimal ValorSaque { get; set; }

        /// <summary>
        /// Recomputed on each read; for example, a top-up of 20.00 plus a withdrawal of 50.00 gives
        /// 70.00.
        /// </summary>
        public decimal ValorTotalOperacao => ValorRecarga + ValorSaque;

        public RespostaTefAdmResult()
        {
            this.ValorRecarga = 0m;
            this.ValorSaque = 0m;
        }

        /// <summary>
        /// Chains to the parameterless constructor so both amounts start at zero, then copies all
        /// sixteen base properties. The top-up fields stay unset, and Erros is shared by reference,
        /// so appending through either object changes the same builder.
        /// </summary>
        public RespostaTefAdmResult(RespostaTefResult resposta)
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
