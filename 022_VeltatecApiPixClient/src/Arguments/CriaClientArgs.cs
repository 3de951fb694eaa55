/*
 * Carries only the Cnpj, which CriarClient sends as cpfCnpj.
 */
namespace Veltatec.Api.Pix.Client.Arguments
{
    public class CriaClientArgs : BaseArgs
    {
        internal CriaClientArgs() : base()
        {
        }

        public CriaClientArgs(string cnpj) : base(cnpj)
        {
        }
    }
}
