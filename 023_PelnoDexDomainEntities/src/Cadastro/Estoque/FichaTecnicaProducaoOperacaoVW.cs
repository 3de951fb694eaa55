/*
 * Maps the view named in the Table attribute, built from its SQL resource, onto the technical
 * sheet operation entity, keeping all inherited columns and adding cVenda.
 */
namespace PelnoDex.Domain.Entities.Cadastro.Estoque
{
    #region usings

    using Veltatec.Data.Framework.Attributes;
    using Veltatec.Domain.Contracts.Contracts.Persistence;
    using Veltatec.Data.Framework.Manager;

    #endregion usings

    /// <summary>
    /// Entidade para Vw Entity
    /// </summary>
    [Table(Name = "VwOpr_FichaTecnicaProducaoOperacao", Description = "View da Ficha Técnica Producao Operacao", IsView = true, Resource = "View.VwOpr_FichaTecnicaProducaoOperacao.sql")]
    public class FichaTecnicaProducaoOperacaoVW : FichaTecnicaProducaoOperacaoVO, IPersisted, IManagedEntity
    {
        /// <summary>
        /// Marked nullable, so rows without a cVenda value load as null.
        /// </summary>
        [Column(Name = "cVenda", Header = "cVenda", IsNullable = true)]
        public System.Nullable<double> Venda { get; set; }
    }
}
