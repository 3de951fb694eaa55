/*
 * Maps the CentroCustoGrupo table, the group level that FinanceiroCentroCustoSubGrupoVO points to
 * through its Grupo reference. Its key has a protected setter, so callers outside the type
 * hierarchy cannot assign it.
 */
namespace Safe.Domain.Entities.Cadastro.Financeiro
{
    using Veltatec.Data.Framework.Attributes;

    using Safe.Domain.Contracts;


    /// <summary>
    /// Descricao is limited to 80 characters.
    /// </summary>
    [Table(Name = "CentroCustoGrupo", Description = "Tabela de Cadastro de Grupo de Centro de Custo")]
    public class FinanceiroCentroCustoGrupoVO : SafeEntity
    {

        /// <summary>
        /// Código do Grupo de Centro de Custo
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código", Description = "Código do Grupo de Centro de Custo")]
        public double? Id { get; protected set; }
        /// <summary>
        /// Descrição do Grupo de Centro de Custo
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Grupo de Centro de Custo", Length = 80)]
        public string Descricao { get; set; }


        public override string DefaultText
        {
            get
            {
                // Falls back to the base text only when Descricao is null; an empty string is
                // returned as is, because ?? checks for null alone.
                return Descricao ?? base.DefaultText;
            }

        }
    }

}
