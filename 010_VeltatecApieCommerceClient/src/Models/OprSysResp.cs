/*
 * Hub response: status 1 means success, descricao explains a failure, and json holds the payload.
 */
namespace Veltatec.Api.eCommerce.Client.Models
{
    public class OprSysResp
    {
        public int status { get; set; }

        public string descricao { get; set; }

        public string json { get; set; }
    }
}
