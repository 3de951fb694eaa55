using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Cliente
{
    /// <summary>
    /// An account a cheque was drawn on before by the same CPF/CNPJ, offered to fill a new cheque.
    /// BancoId is the bank code as the bank search box loads it.
    /// </summary>
    public class ClienteHistoricoCheque : Entity
    {
        public string BancoId { get; set; }
        public string Agencia { get; set; }
        public string NumeroConta { get; set; }
        public string NomeRazao { get; set; }
        public string Fone { get; set; }
    }
}
