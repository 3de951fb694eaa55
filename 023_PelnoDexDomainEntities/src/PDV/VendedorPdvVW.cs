/*
 * Maps the view VwCad_VendedorPDV, built from the resource named in the attribute, to one row per
 * seller with the company, the password and the card identifiers the PDV reads.
 */
namespace PelnoDex.Domain.Entities.PDV
{
    using Veltatec.Data.Framework.Attributes;
    using PelnoDex.Domain.Contracts;

    /// <summary>
    /// The company's sellers the PDV receives, with their password and card.
    /// </summary>
    [Table(Name = "VwCad_VendedorPDV", Description = "TbCad_Vendedor", IsView = true, Resource = "View.VwCad_VendedorPDV.sql")]
    public class VendedorPdvVW : PelnoDexEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cVendedor")]
        public double Id { get; set; }

        /// <summary>
        /// Only cVendedor is a key part; cEmpresa is an ordinary column.
        /// </summary>
        [Column(Name = "cEmpresa")]
        public double EmpresaId { get; set; }

        [Column(Name = "Descricao")]
        public string Descricao { get; set; }

        [Column(Name = "Senha")]
        public string Senha { get; set; }

        [Column(Name = "CartaoID")]
        public string CartaoId { get; set; }

        [Column(Name = "CartaoRegistroId")]
        public string CartaoRegistroId { get; set; }
    }
}
