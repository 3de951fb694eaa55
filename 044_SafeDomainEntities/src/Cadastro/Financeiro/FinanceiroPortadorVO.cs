/*
 * Maps the Portador table to a record with a generated key, a required description of up to 60
 * characters and an Alt_Data change date. The date is a non-nullable DateTime, so a record whose
 * date was never set holds DateTime.MinValue in memory.
 */
namespace Safe.Domain.Entities.Cadastro.Financeiro
{
    using Veltatec.Data.Framework.Attributes;

    using Safe.Domain.Contracts;

    using System;

    /// <summary>
    /// The Id setter is protected, so only the mapping layer or a subclass can assign the key.
    /// </summary>
    [Table(Name = "Portador", Description = "Tabela de Cadastro de Portador")]
    public class FinanceiroPortadorVO : SafeEntity
    {

        /// <summary>
        /// Código do Financeiro Portador
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código", Description = "Código do Financeiro Portador")]
        public double? Id { get; protected set; }
        /// <summary>
        /// Descrição do Financeiro Portador
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Financeiro Portador", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        /// <summary>
        /// Data da alteração do Financeiro Portador
        /// </summary>
        [Column(Name = "Alt_Data", Header = "Data da Alteração", Description = "Data da alteração do Financeiro Portador", IsNullable = false, Length = 60)]
        public DateTime DataAlteracao { get; set; }


        /// <summary>
        /// Gives the description as the display text wherever the entity is listed.
        /// </summary>
        public override string DefaultText
        {
            get
            {
                // If Descricao is null, the text falls back to SafeEntity; an empty string is
                // returned unchanged.
                return Descricao ?? base.DefaultText;
            }

        }
    }
}
