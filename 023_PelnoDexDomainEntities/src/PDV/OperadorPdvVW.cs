using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.PDV
{
    /// <summary>
    /// Users that operate points of sale, one row per user.
    /// </summary>
    [Table(Name = "VwCad_OperadorPDV", Description = "Cadastro de Operadores de PDV", IsView = true, Resource = "View.VwCad_OperadorPDV.sql")]
    public class OperadorPdvVW : PelnoDexEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cUsuario")]
        public double UsuarioId { get; set; }
    }
}
