/*
 * Holds one product line of a stock inventory: the product, the user, when it was recorded, an
 * optional reference date, a price and the stock quantity. Inventory and product are both marked
 * as composite key parts, so each pair identifies one line. Unlike the balance lines, it points at
 * the product, not at a packaging.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Estoque;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Estoque
{
    [Table(Name = "TbOpr_EstoqueInventarioItem", Description = "Tabela de Itens de Invetário de Estoque")]
    public class EstoqueInventarioItemVO : PelnoDexEntity
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cEstoqueInventario", ForeignKey = "cEstoqueInventario")]
        public EstoqueInventarioVO EstoqueInventario { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cProduto", ForeignKey = "cProduto")]
        public ProdutoVO Produto { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }

        [Column(Name = "DataHora", Header = "DataHora", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        [Column(Name = "DataReferencia", Header = "Data Referencia", IsNullable = true)]
        public DateTime? DataReferencia { get; set; }

        /// <summary>
        /// Preco is declared without Scale or Precision, unlike Estoque just below.
        /// </summary>
        [Column(Name = "Preco", Header = "Preco")]
        public decimal Preco { get; set; }

        [Column(Name = "Estoque", Header = "Estoque", Scale = 4, Precision = 15)]
        public decimal Estoque { get; set; }
    }
}
