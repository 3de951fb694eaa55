/*
 * Declares a single-product stock exit row in TbOpr_SaidaEstoque. The row is keyed by an
 * incremental Id plus the company, links an operation and a product packaging, and stores a
 * timestamp, a quantity and an optional note. Unlike the miscellaneous exit, it has no item table;
 * the product sits on the row itself.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Estoque
{
    [Table(Name = "TbOpr_SaidaEstoque", Description = "Tabela de Estoque Inicial de Produtos")]
    public class SaidaEstoqueVO : PelnoDexEntity
    {
        /// <summary>
        /// Id plus Empresa form the key. The protected setter keeps callers from assigning Id.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cSaidaEstoque", Header = "Código")]
        public Double? Id { get; protected set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao")]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", Description = "Código do Produto Embalagem")]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        [Column(Name = "DataHora", Header = "Data/Hora", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        /// <summary>
        /// Only Scale = 4 is declared, so quantities keep four decimal places, e.g. 1.2500.
        /// </summary>
        [Column(Name = "Quantidade", Header = "Quantidade", Scale = 4)]
        public decimal Quantidade { get; set; }

        /// <summary>
        /// This is the only column here declared nullable, up to 200 characters.
        /// </summary>
        [Column(Name = "Observacao", Header = "Observação", Length = 200, IsNullable = true)]
        public string Observacao { get; set; }
    }
}
