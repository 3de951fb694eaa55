/*
 * Lookup entity for CTe transport types stored in TbCad_TipoCteTransporte, holding only a
 * generated key and a description of up to 200 characters.
 */
using Veltatec.Base;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Transporte
{
    [Table(Name = "TbCad_TipoCteTransporte", Description = "Tabela de Tipo CTe Transporte")]
    public class TipoCteTransporteVO : PelnoDexEntity
    {
        #region Fields

        [IncrementalKey]
        [Column(Name = "cTipoCteTransporte", Header = "Código", Description = "Código de Tipo CTe Transporte")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Tipo CTe Transporte", Length = 200)]
        public string Descricao { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the description as the display text, so a null Descricao yields null.
        /// </summary>
        public override string DefaultText => Descricao;

        #endregion
    }
}
