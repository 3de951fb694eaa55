/*
 * Names the charge to refund and the amount, which is sent as a two-decimal string.
 */
namespace Veltatec.Api.Pix.Client.Arguments
{
    public class EstornaCobrancaArgs : CobrancaArgs
    {
        internal EstornaCobrancaArgs() : base()
        {
        }

        public EstornaCobrancaArgs(string cnpj) : base(cnpj)
        {
        }

        public string IdePix { get; set; }
        public decimal ValorDevolvido { get; set; }
    }
}
