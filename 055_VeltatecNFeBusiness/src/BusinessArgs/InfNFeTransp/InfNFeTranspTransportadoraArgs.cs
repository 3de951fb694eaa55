/*
 * Carrier identification and location as plain strings with no validation.
 */
namespace Veltatec.NFe.Business.BusinessArgs.InfNFeTransp
{
    public class InfNFeTranspTransportadoraArgs
    {
        public string CnpjCpf { get; set; }
        public string Nome { get; set; }
        public string Ie { get; set; }
        public string Endereco { get; set; }
        public string MunicipioNome { get; set; }
        public string Uf { get; set; }
    }
}
