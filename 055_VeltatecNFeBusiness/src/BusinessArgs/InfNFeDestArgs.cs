/*
 * Recipient data, with an address object that is built in the constructor and is get-only, so
 * callers fill its fields instead of assigning a new one.
 */
using Veltatec.NFe.Model.InfNFe;
using Destinatario = Veltatec.NFe.Model.InfNFe.Destinatario;

namespace Veltatec.NFe.Business.BusinessArgs
{
    public class InfNFeDestArgs
    {
        public string CpfCnpj { get; set; }
        public string Nome { get; set; }
        public InfNFeEmitDestEnderArgs Endereco { get; }
        public string Ie { get; set; }
        public string Im { get; set; }
        public string IsUf { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Stays NaoContribuinte unless the caller sets another indicator.
        /// </summary>
        public Destinatario.IndicadorIeDestinatario IndIeDestinatario { get; set; } = Destinatario.IndicadorIeDestinatario.NaoContribuinte;

        public InfNFeDestArgs()
        {
            this.Endereco = new InfNFeEmitDestEnderArgs();
        }
    }
}
