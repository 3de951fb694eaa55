namespace Veltatec.Api.Boleto.Client.Models
{
    /// <summary>
    /// Classe de response da API OPR_DSYS
    /// </summary>
    public class OprSysResp
    {
        /// <summary>
        /// Status da API Veltatec (0 - Falha ou 1 - Sucesso).
        /// </summary>
        public int? status { get; set; }

        /// <summary>
        /// Descrição do erro ocorrido para retorno status API igual a 0 (zero).
        /// </summary>
        public string descricao { get; set; }

        /// <summary>
        /// Código de identificação do cedente
        /// </summary>
        public string ideClient { get; set; }

        /// <summary>
        /// Código de identificação da carteira
        /// </summary>
        public string ideCarteira { get; set; }
        
        /// <summary>
        /// Código de identificador único gerado pelo gateway de API
        /// </summary>
        public string ideBoleto { get; set; }

        /// <summary>
        /// Nosso número de boleto registrado.
        /// </summary>
        public string nossoNumero { get; set; }

        /// <summary>
        /// Código de barras.
        /// </summary>
        public string codigoBarras { get; set; }

        /// <summary>
        /// Linha digitável
        /// </summary>
        public string linhaDigitavel { get; set; }

        /// <summary>
        /// PDF do boleto codificado em base64.
        /// </summary>
        public string pdf { get; set; }
        
        /// <summary>
        /// QR Code de acordo com o pdf do boleto.
        /// </summary>
        public string qrCode { get; set; }

        /// <summary>
        /// Código do copia cola de acordo com o pdf do boleto.
        /// </summary>
        public string copiaCola { get; set; }

        /// <summary>
        /// Atributo não utilizado.
        /// </summary>
        public string statusAPI { get; set; }
    }
}
