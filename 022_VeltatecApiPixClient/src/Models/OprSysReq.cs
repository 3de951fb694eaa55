/*
 * Single request shape for the charge operations; each one fills only the fields it needs and
 * leaves the rest null. Amounts are two-decimal en-US strings.
 */
namespace Veltatec.Api.Pix.Client.Models
{
    public class OprSysReq
    {
        public string cpfCnpj { get; set; }
        public string pixKey { get; set; }
        public string ideClient { get; set; }
        public string ideAccount { get; set; }
        public string idePix { get; set; }
        public string referencia { get; set; }
        public string tempo { get; set; }
        public string valor { get; set; }
        public string obs { get; set; }
        public string json { get; set; }
    }
}
