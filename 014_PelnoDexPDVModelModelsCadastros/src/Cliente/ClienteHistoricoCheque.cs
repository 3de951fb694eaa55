using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Cliente
{
    /// <summary>
    /// A cheque a customer paid with before, with the account it came from.
    /// </summary>
    public class ClienteHistoricoCheque : Entity
    {
        public string NomeRazao { get; set; }
        public string Fone { get; set; }
        [Column("cBanco")]
        public double? BancoId { get; set; }
        public string Agencia { get; set; }
        public string NumeroConta { get; set; }
    }
}
