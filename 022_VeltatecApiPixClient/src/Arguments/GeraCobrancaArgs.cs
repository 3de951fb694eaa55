/*
 * Gives the amount and note for a new charge; failure messages show the note only when it is not
 * empty.
 */
namespace Veltatec.Api.Pix.Client.Arguments
{
    public class GeraCobrancaArgs : CobrancaArgs
    {
        internal GeraCobrancaArgs() : base()
        {
        }

        public GeraCobrancaArgs(string cnpj) : base(cnpj)
        {
        }

        public decimal Valor { get; set; }
        public string Obs { get; set; }
    }
}
