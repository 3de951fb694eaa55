/*
 * Maps the CentroCustoSubGrupo table. Each subgroup can point to a FinanceiroCentroCustoGrupoVO
 * through the Grupo column, and its display text is its description.
 */
namespace Safe.Domain.Entities.Cadastro.Financeiro
{
    using Veltatec.Data.Framework.Attributes;

    using Safe.Domain.Contracts;


    [Table(Name = "CentroCustoSubGrupo", Description = "Tabela de Cadastro de SubGrupo de Centro de Custo")]
    public class FinanceiroCentroCustoSubGrupoVO : SafeEntity
    {

        /// <summary>
        /// Código do SubGrupo de Centro de Custo
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código", Description = "Código do SubGrupo de Centro de Custo")]
        public double? Id { get; protected set; }
        /// <summary>
        /// Descrição do SubGrupo de Centro de Custo
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do SubGrupo de Centro de Custo")]
        public string Descricao { get; set; }

        /// <summary>
        /// The Grupo column holds the foreign key. IsNullable = true lets a subgroup have no group,
        /// so code reading Grupo should expect null.
        /// </summary>
        [BelongsTo(Name = "Grupo", ForeignKey = "Grupo", Header = "Grupo", IsNullable = true)]
        public FinanceiroCentroCustoGrupoVO Grupo { get; set; }


        public override string DefaultText
        {
            get
            {
                // Uses the base text when Descricao is null; an empty description is still
                // returned as is.
                return Descricao ?? base.DefaultText;
            }

        }
    }

}
