/*
 * Groups the query data and the prescription data as two optional child elements; either one is
 * omitted when null.
 */
namespace PelnoDex.PDV.Epharma.Model
{
    public class InformacaoConsultaReceita
    {
        public InformacaoConsulta? InformacaoConsulta { get; set; }

        public InformacaoReceita? InformacaoReceita { get; set; }
    }
}
