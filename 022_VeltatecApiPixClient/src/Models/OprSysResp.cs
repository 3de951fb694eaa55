namespace Veltatec.Api.Pix.Client.Models
{
    /// <summary>
    /// Reply shape shared by every resource; PixHelper accepts only status 1, and a missing status
    /// counts as failure. Amounts arrive as text, and empty text is read as 0.
    /// </summary>
    public class OprSysResp
    {
        public int? status { get; set; }
        public string descricao { get; set; }
        public string ideClient { get; set; }
        public string ideAccount { get; set; }

        public string idePix { get; set; }

        public string endToEndId { get; set; }
        public string qrCode { get; set; }

        public string statusAPI { get; set; }
        public string valorPago { get; set; }
        public string valorDevol { get; set; }
        
    }
}
