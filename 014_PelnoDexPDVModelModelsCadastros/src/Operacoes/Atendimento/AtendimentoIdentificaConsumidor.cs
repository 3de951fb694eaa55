using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.Atendimento
{
    /// <summary>
    /// The consumer a PDV identifies on an attendance (tab): the customer when known, else the data
    /// to register or update one, with the tab, seller and operator the identification is made for.
    /// </summary>
    public class AtendimentoIdentificaConsumidor : Entity
    {
        public double? ClienteId { get; set; }
        public string CpfCnpj { get; set; }
        public string NomeRazao { get; set; }
        public string RgIe { get; set; }
        public string IeProdutor { get; set; }
        public double? EnderecoId { get; set; }
        public string EnderecoTipo { get; set; }
        public string Endereco { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string Cep { get; set; }
        public double? MunicipioId { get; set; }
        public string Email { get; set; }
        public string Fone { get; set; }
        public byte[] Imagem { get; set; }
        public double? ComandaId { get; set; }
        public double VendedorId { get; set; }
        public double OperadorId { get; set; }
    }
}
