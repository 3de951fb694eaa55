/*
 * Maps the view VwCad_RegraTributariaNcm, whose definition is named by the SQL resource in the
 * Table attribute. Each row ties an NCM to an optional tax rule and an optional CEST, with an Ex
 * TIPI code and a package quantity.
 */
namespace PelnoDex.Domain.Entities.Cadastro.EFD
{
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
    using Veltatec.Data.Framework.Attributes;

    [Table(Name = "VwCad_RegraTributariaNcm", Description = "View de Regras Tributárias por NCM", IsView = true, Resource = "View.VwCad_RegraTributariaNcm.sql")]
    public class RegraTributariaNcmVW : PelnoDexEntity
    {
        /// <summary>
        /// Id is the only CompositeKeyPart declared. It has a public setter, unlike the protected
        /// setter on RegraTributariaVO.Id.
        /// </summary>
        [CompositeKeyPart, Column(Name = "cRegraTributariaNcm", Header = "Id")]
        public double? Id { get; set; }

        /// <summary>
        /// This is the only reference here without IsNullable, so every row is expected to carry an
        /// NCM.
        /// </summary>
        [BelongsTo(Name = "cNCM", ForeignKey = "cNCM")]
        public EfdNcmVO Ncm { get; set; }

        [BelongsTo(Name = "cRegraTributaria", ForeignKey = "cRegraTributaria", IsNullable = true)]
        public RegraTributariaVO RegraTributaria { get; set; }

        [BelongsTo(Name = "cCest", ForeignKey = "cCest", IsNullable = true)]
        public EfdCestVO Cest { get; set; }

        [Column(Name = "ExTipi", Header = "Ex. TIPI", IsNullable = true)]
        public string ExTipi { get; set; }

        [Column(Name = "QtdProdutoEmbalagem", Header = "Qtd Embalagens")]
        public int QtdProdutoEmbalagem { get; set; }
    }
}
