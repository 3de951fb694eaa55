using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Cliente
{
    /// <summary>
    /// The customers as the PDV keeps them (its TbCad_Cliente), read from the view the SAFE
    /// repositories export them from.
    /// </summary>
    [Table(Name = "VwClientesPDV", Description = "TbCad_Cliente", IsView = true)]
    public class PdvClienteVW : SafeEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cCliente")]
        public double Id { get; set; }

        [Column(Name = "NomeRazao")]
        public string NomeRazao { get; set; }

        [Column(Name = "CpfCnpj")]
        public string CpfCnpj { get; set; }

        [Column(Name = "RgIe")]
        public string RgIe { get; set; }

        [Column(Name = "Fone")]
        public string Fone { get; set; }
    }
}
