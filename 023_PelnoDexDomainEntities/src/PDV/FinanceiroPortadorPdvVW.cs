namespace PelnoDex.Domain.Entities.PDV
{
    using Veltatec.Data.Framework.Attributes;
    using PelnoDex.Domain.Contracts;

    /// <summary>
    /// The bearers of receivables (TbCad_FinanceiroPortador), as the PDV server sends them.
    /// </summary>
    [Table(Name = "VwCad_FinanceiroPortadorPDV", Description = "TbCad_FinanceiroPortador", IsView = true, Resource = "View.VwCad_FinanceiroPortadorPDV.sql")]
    public class FinanceiroPortadorPdvVW : PelnoDexEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cPortador")]
        public double Id { get; set; }

        [Column(Name = "Descricao")]
        public string Descricao { get; set; }
    }
}
