namespace Veltatec.Api.Boleto.Client.Models
{
    /// <summary>
    /// Classe de Request da API OPR_DSYS
    /// </summary>
    public class OprSysReq
    {
        /// <summary>
        /// CPF ou CNPJ do cedente.
        /// </summary>
        public string cpfCnpj { get; set; }

        /// <summary>
        /// Código de identificação do gestor na API (gerado na criação do cedente).
        /// </summary>
        public string ideClient { get; set; }

        /// <summary>
        /// Corpo da requisição, devidamente codificado em base64. Nela, para esse caso, será transitada a carteira criada.
        /// </summary>
        public string json { get; set; }
    }
}
