/*
 * Names the charge by IdePix, which status queries send and failure messages quote.
 */
namespace Veltatec.Api.Pix.Client.Arguments
{
    public class ConsultaCobrancaArgs : CobrancaArgs
    {
        internal ConsultaCobrancaArgs() : base()
        {
        }

        public ConsultaCobrancaArgs(string cnpj) : base(cnpj)
        {
        }

        public string IdePix { get; set; }
    }
}
