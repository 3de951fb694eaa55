using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.Financeiro.Vale
{
    /// <summary>
    /// A voucher found by its control number, with the value still to be used. Its text is the
    /// control number, which the PDV compares with the one typed.
    /// </summary>
    public class ValeChecagemValidadeResponse : Entity
    {
        public string ControleId { get; set; }
        public decimal ValorRestante { get; set; }

        public override string ToString() => this.ControleId;
    }
}
