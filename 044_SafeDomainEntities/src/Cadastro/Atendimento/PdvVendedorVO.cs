/*
 * Adds two optional identification columns, with declared lengths of 50 and 20, to the Vendedor
 * table mapped by VendedorVO.
 */
using Veltatec.Data.Framework.Attributes;

namespace Safe.Domain.Entities.Cadastro.Atendimento
{
    [Table(Name = "Vendedor")]
    public class PdvVendedorVO : VendedorVO
    {
        [Column(Name = "CartaoID", Header = "Identificação", Length = 50, IsNullable = true)]
        public string CartaoID { get; set; }

        [Column(Name = "CartaoRegistroID", Header = "Registro Identificação", Length = 20, IsNullable = true)]
        public string CartaoRegistroID { get; set; }
    }
}
