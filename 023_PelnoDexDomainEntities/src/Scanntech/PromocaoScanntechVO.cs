/*
 * Header record of a Scanntech promotion for a company: external promotion id, title, description,
 * type, author, validity dates, price, discount, amount paid, per-sale limit and an inactive flag.
 * Promotion items reference it through their Promocao property.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;

namespace PelnoDex.Domain.Entities.Scanntech
{
    [Table(Name = BaseVO.PrefixoTabela + "Cad_PromocaoScanntech", Description = "Promoções ScannTech")]
    public class PromocaoScanntechVO : PelnoDexEntity
    {
        #region Propriedades
        [IncrementalKey]
        [Column(Name = "cPromocao", Header = "Código", Description = "Código da Promoção")]
        public double? Id { get; protected set; }

        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", IsNullable = false)]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Here the external id is non-nullable and indexed, while movement items store it as a
        /// nullable value.
        /// </summary>
        [Index]
        [Column(Name = "IdPromocaoScanntech", Header = "ID da Promoção Scanntech")]
        public double IdPromocaoScanntech { get; set; }

        /// <summary>
        /// Title and description are required and limited to 100 characters each, and the author is
        /// limited to 60.
        /// </summary>
        [Column(Name = "Titulo", Header = "Título", IsNullable = false, Length = 100)]
        public string Titulo { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 100)]
        public string Descricao { get; set; }

        [Column(Name = "Tipo", Header = "Tipo", IsNullable = false)]
        public int Tipo { get; set; }

        [Column(Name = "Autor", Header = "Autor", IsNullable = false, Length = 60)]
        public string Autor { get; set; }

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

        [Column(Name = "IsInativo", Header = "É inativo?")]
        public bool IsInativo { get; set; }
        
        /// <summary>
        /// Falls back to the base text only when the title is null; an empty title gives empty
        /// text.
        /// </summary>
        public override string DefaultText => Titulo ?? base.DefaultText;
        #endregion

    }
}
