/*
 * Issuer data held as strings, with an address object created in the constructor and exposed
 * get-only, so it is filled in place and is never null.
 */
namespace Veltatec.NFe.Business.BusinessArgs
{
    public class InfNFeEmitArgs
    {
        public string CnpjCpf { get; set; }
        public string Nome { get; set; }
        public string Fantasia { get; set; }
        public InfNFeEmitDestEnderArgs Endereco { get; }
        public string Ie { get; set; }
        public string IeSt { get; set; }
        public string Im { get; set; }
        public string Cnae { get; set; }
        public string Crt { get; set; }
        public InfNFeEmitArgs()
        {
            this.Endereco = new InfNFeEmitDestEnderArgs();
        }
    }
}
