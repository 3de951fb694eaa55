using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Operador
{
    /// <summary>
    /// These flags control what this operator receives in a load. ToString shows the operator id.
    /// </summary>
    public class OperadorCarga : Entity
    {
        [Column("cOperador")]
        public double OperadorId { get; set; }
        public bool IsReceberConfiguracoes { get; set; }
        public bool IsReceberProdutos { get; set; }
        public bool IsReceberClientes { get; set; }
        public bool IsRecebimentoParcial { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => this.OperadorId.ToString();
    }
}
