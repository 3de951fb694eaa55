/*
 * Maps the view VwOpr_OperadorCargaPDV, built from the resource named in the attribute, to one row
 * per operator with flags for what that operator's PDV still has to receive.
 */
namespace PelnoDex.Domain.Entities.PDV
{
    using Veltatec.Data.Framework.Attributes;
    using PelnoDex.Domain.Contracts;

    /// <summary>
    /// The load each PDV operator has pending (TbOpr_OperadorCargaPDV), as the PDV server reads it.
    /// </summary>
    [Table(Name = "VwOpr_OperadorCargaPDV", Description = "TbOpr_OperadorCargaPDV", IsView = true, Resource = "View.VwOpr_OperadorCargaPDV.sql")]
    public class OperadorCargaPdvVW : PelnoDexEntity
    {
        /// <summary>
        /// The single key part: rows are told apart by operator alone.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cOperador")]
        public double OperadorId { get; set; }

        [Column(Name = "IsReceberConfiguracoes")]
        public bool IsReceberConfiguracoes { get; set; }

        [Column(Name = "IsReceberProdutos")]
        public bool IsReceberProdutos { get; set; }

        [Column(Name = "IsReceberClientes")]
        public bool IsReceberClientes { get; set; }

        [Column(Name = "IsRecebimentoParcial")]
        public bool IsRecebimentoParcial { get; set; }
    }
}
