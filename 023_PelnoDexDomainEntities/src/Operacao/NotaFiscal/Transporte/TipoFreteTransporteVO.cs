/*
 * Lookup entity for freight types in TbCad_TipoFreteTransporte, holding a generated key with no
 * public setter and a description of up to 200 characters.
 */
using Veltatec.Base;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Transporte
{
    [Table(Name = "TbCad_TipoFreteTransporte", Description = "Tabela de Tipo Frete Transporte")]
    public class TipoFreteTransporteVO : PelnoDexEntity
    {
        #region Fields

        [IncrementalKey]
        [Column(Name = "cTipoFreteTransporte", Header = "Código", Description = "Código de Tipo Frete Transporte")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Tipo Frete Transporte", Length = 200)]
        public string Descricao { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Uses Descricao as the display text, so an entity with no description yields null.
        /// </summary>
        public override string DefaultText => Descricao;

        #endregion
    }
}
