/*
 * Maps the Estornos table to an entity holding only its generated key and a link to a UsuarioVO.
 */
namespace Safe.Domain.Entities.Cadastro.Financeiro
{
    using Veltatec.Data.Framework.Attributes;

    using Safe.Domain.Contracts;
    using Safe.Domain.Entities.Cadastro.Seguranca;


    /// <summary>
    /// No DefaultText override is declared, so the display text comes from SafeEntity unchanged.
    /// </summary>
    [Table(Name = "Estornos", Description = "Tabela de cadastro  de estorno")]
    public class FinanceiroEstornoVO : SafeEntity
    {

        /// <summary>
        /// Código do Estorno
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código", Description = "Código do Estorno")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Código do usuário
        /// </summary>
        [BelongsTo(Name = "Usuario", ForeignKey = "Codigo", Header = "Usuário", Description = "Código do usuário")]
        public UsuarioVO Usuario { get; set; }


    }

}
