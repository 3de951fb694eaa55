/*
 * Records how much of one item from an own-issued invoice is returned within a devolution. Each
 * row links the devolution header, the original invoice item and the last user who changed it. It
 * stores the returned quantity and the net unit and total values, and exposes the product
 * description as its display text.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria
{
    [Table(Name = "TbOpr_NotaFiscalPropriaDevolucaoItem", Description="Tabela de Items de Devolução de Notas Fiscais Próprias")]
    public class NotaFiscalPropriaDevolucaoItemVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cDevolucaoItem", Header = "Código", Description="Código de Devolução de Item")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Joins on cOperacao, which is the composite key part of NotaFiscalPropriaDevolucaoVO, so
        /// items attach to a devolution through its operation.
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao")]
        public NotaFiscalPropriaDevolucaoVO NotaFiscalPropriaDevolucao { get; set; }
        
        [BelongsTo(Name = "cNotaFiscalPropriaItem", ForeignKey = "cNotaFiscalPropriaItem")]
        public NotaFiscalPropriaItemVO NotaFiscalPropriaItem { get; set; }

        /// <summary>
        /// Precision 15 and scale 4 allow fractional quantities up to four decimal places.
        /// </summary>
        [Column(Name = "Quantidade", Header = "Quantidade", Precision = 15, Scale = 4)]
        public decimal Quantidade { get; set; }

        [Column(Name = "NotaFiscalPropriaItemPrimaryKey")]
        public string NotaFiscalPropriaItemPrimaryKey { get; set; }

        [Column(Name = "ValorUnitarioLiquido")]
        public decimal ValorUnitarioLiquido { get; set; }

        [Column(Name = "ValorTotalLiquido")]
        public decimal ValorTotalLiquido { get; set; }

        [BelongsTo(Name = "cUsuarioUltimaAlteracao", ForeignKey = "cUsuario", Description = "Código do Usuario", IsNullable = true)]
        public UsuarioVO UsuarioUltimaAlteracao { get; set; }

        [Column(Name = "DataUltimaAlteracao", Header = "Data Alteração", Description = "Descrição da Última Alteração", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime DataUltimaAlteracao { get; set; }

        public override string DefaultText
        {
            get
            {
                // Walks item, then packaging, then product, so all three must be loaded; a null
                // anywhere in that chain throws NullReferenceException.
                return NotaFiscalPropriaItem.ProdutoEmbalagem.Produto.Descricao;
            }
        }
    }
}
