/*
 * Shared base for charge operations: PixKey, IdeClient and IdeAccount are copied into each charge
 * request.
 */
namespace Veltatec.Api.Pix.Client.Arguments
{
    public class CobrancaArgs : BaseArgs
    {
        internal CobrancaArgs() : base()
        {
        }

        public CobrancaArgs(string cnpj) : base(cnpj)
        {
        }

        public string PixKey { get; set; }
        public string IdeClient { get; set; }
        public string IdeAccount { get; set; }
    }
}
