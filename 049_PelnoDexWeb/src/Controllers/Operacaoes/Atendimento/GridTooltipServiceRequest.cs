/*
 * Holds the values a client posts to ask for a grid tooltip for one record.
 */
namespace PelnoDex.Web.Controllers.Operacaoes.Atendimento {
    public class GridTooltipServiceRequest {
        public string PrimaryKey { get; set; }
        public string TooltipMethod { get; set; }
        public string ExtraParams { get; set; }

        public bool IsRawResponse { get; set; }
    }
}
