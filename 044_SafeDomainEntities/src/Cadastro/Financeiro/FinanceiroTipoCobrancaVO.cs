/*
 * Maps the TipoCobranca table to a record with a generated key, a description of up to 80
 * characters and an Alt_Data change date. The date is a non-nullable DateTime, so an unset value
 * holds DateTime.MinValue.
 */
namespace Safe.Domain.Entities.Cadastro.Financeiro
{

    using Veltatec.Data.Framework.Attributes;

    using Safe.Domain.Contracts;

    using System;


    /// <summary>
    /// Unlike most entities here, Descricao has no IsNullable = false, so a null description is
    /// allowed by the mapping.
    /// </summary>
    [Table(Name = "TipoCobranca", Description = "Tabela de Tipos de cobrança")]
    public class FinanceiroTipoCobrancaVO : SafeEntity
    {

        /// <summary>
        /// Código do tipo de Cobrança
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código", Description = "Código do tipo de Cobrança")]
        public double? Id { get; protected set; }
        /// <summary>
        /// Descricao do tipo de Cobrança
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descricao do tipo de Cobrança", Length = 80)]
        public string Descricao { get; set; }

        /// <summary>
        /// Da do tipo de Cobrança
        /// </summary>
        [Column(Name = "Alt_Data", Header = "Data de alteração", Description = "Da do tipo de Cobrança")]
        public DateTime DataAlteracao { get; set; }




        public override string DefaultText
        {
            get
            {
                // Falls back to SafeEntity's text when Descricao is null, which the mapping allows
                // here.
                return Descricao ?? base.DefaultText;
            }

        }
    }

}
