/*
 * Defines one self-service line item, tying each row to its parent self-service record, a product
 * package and a price table. The item also carries the origin identifier, the price, quantity and
 * discount values, a total and a state. Every property is declared through attributes that give
 * its column name, header, nullability and size. The class has no behaviour of its own, so any
 * rule linking Valor, Quantidade, the discounts and ValorTotal lies outside it.
 */
using System;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Enums.Autoatendimento;

namespace PelnoDex.Domain.Entities.Operacao.Autoatendimento
{
    [Table(Name = "TbOpr_AutoatendimentoItem", Description = "Itens de Autoatendimento")]
    public class AutoatendimentoItemVO : PelnoDexEntity
    {
        /// <summary>
        /// The setter is protected, so code outside the class hierarchy can read the key but cannot
        /// assign it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cAutoatendimentoItem", Header = "Código")]
        public double? Id { get; protected set; }

        [BelongsTo(Name = "cAutoatendimento", ForeignKey = "cAutoatendimento", Description = "Código do Autoatendimento", IsNullable = false)]
        public AutoatendimentoVO Autoatendimento { get; set; }

        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", Description = "Código da Embalagem", IsNullable = false)]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        [BelongsTo(Name = "cTabelaPreco", ForeignKey = "cTabelaPreco", Description = "Código da Tabela de Preços", IsNullable = false)]
        public TabelaPrecoVO TabelaPreco { get; set; }

        /// <summary>
        /// Indexed and limited to 32 characters, which fits a GUID written as 32 hex digits without
        /// hyphens; a hyphenated GUID has 36 characters and would not fit.
        /// </summary>
        [Index]
        [Column(Name = "IdOrigem", Header = "Código Origem (GUID)", IsNullable = false, Length = 32)]
        public string IdOrigem { get; set; }

        [Column(Name = "Valor", Header = "Valor", Precision = 15, Scale = 4)]
        public Decimal Valor { get; set; }

        [Column(Name = "Quantidade", Header = "Quantidade", Precision = 15, Scale = 4)]
        public Decimal Quantidade { get; set; }

        [Column(Name = "DescontoValor", Header = "Desconto R$", Precision = 15, Scale = 4)]
        public Decimal DescontoValor { get; set; }

        [Column(Name = "DescontoPercentual", Header = "Desconto %", Precision = 15, Scale = 4)]
        public Decimal DescontoPercentual { get; set; }

        /// <summary>
        /// Unlike the other decimal columns it declares no Precision or Scale, and nothing here
        /// derives it from price, quantity or discount.
        /// </summary>
        [Column(Name = "ValorTotal", Header = "Valor Total")]
        public Decimal ValorTotal { get; set; }

        [Index]
        [Column(Name = "Estado", Header = "Estado", Description = "Estado do Item do Autoatendimento")]
        public AutoatendimentoItemEstado Estado { get; set; }
    }
}
