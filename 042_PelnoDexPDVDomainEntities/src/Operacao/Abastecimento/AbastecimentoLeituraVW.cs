/*
 * Maps rows of VwOpr_AbastecimentoLeitura, which repeat the AbastecimentoLeituraVO columns and add
 * Bico, Vendedor and Produto ids and descriptions. These come as plain values rather than
 * relations, so a single object carries the names that go with a reading. Nothing in the class is
 * computed, and every property can be set from outside.
 */
using System;
using System.Data;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento
{
    [Table(Name = "VwOpr_AbastecimentoLeitura", Description = "View de Leituras de Abastecimentos")]
    public class AbastecimentoLeituraVW : PdvEntity
    {
        /// <summary>
        /// The key is a CompositeKeyPart with a public setter, unlike the IncrementalKey with a
        /// protected setter in AbastecimentoLeituraVO, so the Id read from this source can be
        /// assigned directly.
        /// </summary>
        [CompositeKeyPart, Column(Name = "cLeitura", Header = "Código")]
        public double Id { get; set; }

        [Column(Name = "Bico", Header = "Bico")]
        public string Bico { get; set; }

        [Column(Name = "DataHora", Header = "Data", DbType = DbType.DateTime, IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        [Column(Name = "PrecoUnitario", Header = "Preço Unitário Bomba")]
        public decimal PrecoUnitario { get; set; }

        [Column(Name = "VolumeTotal", Header = "Volume Total")]
        public decimal VolumeTotal { get; set; }

        [Column(Name = "PrecoTotal", Header = "Preço Total")]
        public decimal PrecoTotal { get; set; }

        [Column(Name = "Encerrante", Header = "Encerrante")]
        public decimal Encerrante { get; set; }

        [Column(Name = "CartaoID", Header = "Identificação")]
        public string CartaoID { get; set; }

        [Column(Name = "RegistroID", Header = "Registro ID Automação")]
        public string RegistroID { get; set; }

        /// <summary>
        /// BicoId is a plain double, so it reads as 0 when nothing has been assigned.
        /// </summary>
        [Column(Name = "BicoId", Header = "Bico ID")]
        public double BicoId { get; set; }

        [Column(Name = "BicoDescricao", Header = "Descrição do Bico")]
        public string BicoDescricao { get; set; }

        [Column(Name = "BicoAlternativo", Header = "Bico Alternativo")]
        public String BicoAlternativo { get; set; }

        /// <summary>
        /// VendedorId and ProdutoId are double?, so a reading that has no Vendedor or Produto
        /// leaves them null.
        /// </summary>
        [Column(Name = "VendedorId", Header = "Vendedor ID")]
        public double? VendedorId { get; set; }

        [Column(Name = "VendedorDescricao", Header = "Nome do Vendedor")]
        public string VendedorDescricao { get; set; }

        [Column(Name = "ProdutoId", Header = "Produto ID")]
        public double? ProdutoId { get; set; }

        [Column(Name = "ProdutoDescricao", Header = "Descrição do Produto")]
        public String ProdutoDescricao { get; set; }

        [Column(Name = "Estado", Header = "Estado")]
        public AbastecimentoEstadoEnum Estado { get; set; }

        /// <summary>
        /// This is a plain bool that holds false when not set, whereas AbastecimentoLeituraVO
        /// declares the same column as bool? with IsNullable = true.
        /// </summary>
        [Column(Name = "IsBloqueado", Header = "Está bloqueado?")]
        public bool IsBloqueado { get; set; }
    }
}
