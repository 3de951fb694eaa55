/*
 * Holds the header of a ScannTech promotion in TbCad_PromocaoScan: title, description, type,
 * author, validity dates, price, discount, Paga and a per-sale limit. PromocaoScanntechItemVO and
 * PromocaoScanntechProdutoVO key on the same cPromocao column.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Enums;
using System;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Promocao
{
    [Table(Name = "TbCad_PromocaoScan", Description = "Promoções ScannTech")]
    public class PromocaoScanntechVO : PdvEntity
    {
        #region Propriedades

        /// <summary>
        /// The local key is cPromocao. It is separate from PromocaoId below, which is a nullable
        /// column of its own labelled as the ScannTech promotion id.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cPromocao")]
        public double Id { get; set; }

        [Column(Name = "PromocaoId", Header = "ID da Promoção Scanntech")]
        public double? PromocaoId { get; set; }

        [Column(Name = "Titulo", Header = "Título", IsNullable = false, Length = 100)]
        public string Titulo { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 100)]
        public string Descricao { get; set; }

        [Column(Name = "Tipo", Header = "Tipo", IsNullable = false)]
        public PromocaoScanntechTipoEnum Tipo { get; set; }

        [Column(Name = "Autor", Header = "Autor", IsNullable = false, Length = 60)]
        public string Autor { get; set; }

        /// <summary>
        /// Unlike the dates in PromocaoVO, these set neither DbType nor IsOnlyDatePart.
        /// </summary>
        [Column(Name = "DataInicial", Header = "Data Inicial")]
        public DateTime DataInicial { get; set; }

        [Column(Name = "DataFinal", Header = "Data Final")]
        public DateTime DataFinal { get; set; }

        [Column(Name = "Preco", Header = "Preço")]
        public decimal Preco { get; set; }

        [Column(Name = "Desconto", Header = "Desconto")]
        public decimal Desconto { get; set; }

        [Column(Name = "Paga", Header = "Paga")]
        public decimal Paga { get; set; }

        [Column(Name = "LimitePorVenda", Header = "Limite por Venda")]
        public long LimitePorVenda { get; set; }

        /// <summary>
        /// Falls back to the base text only when Titulo is null.
        /// </summary>
        public override string DefaultText => Titulo ?? base.DefaultText;

        #endregion
    }
}
