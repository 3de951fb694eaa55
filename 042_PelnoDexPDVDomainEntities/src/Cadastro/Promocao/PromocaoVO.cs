/*
 * Maps a promotion to TbCad_Promocao with a double key and start and end dates, both flagged
 * IsOnlyDatePart. PromocaoProdutoVO and PromocaoPlanoVO key on the same cPromocao column.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using System;
using System.Data;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Promocao
{
    [Table(Name = "TbCad_Promocao", Description = "Promoções")]
    public class PromocaoVO : PdvEntity
    {
        #region Propriedades

        [CompositeKeyPart]
        [Column(Name = "cPromocao")]
        public double Id { get; set; }

        [Column(Name = "DataInicial", Header = "Data Inicial", DbType = DbType.DateTime, IsOnlyDatePart = true)]
        public DateTime DataInicial { get; set; }

        [Column(Name = "DataFinal", Header = "Data Final", DbType = DbType.DateTime, IsOnlyDatePart = true)]
        public DateTime DataFinal { get; set; }
        public override string DefaultText => base.DefaultText;

        #endregion
    }
}
