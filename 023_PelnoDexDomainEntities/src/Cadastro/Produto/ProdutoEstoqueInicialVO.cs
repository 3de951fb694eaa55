/*
 * Maps a table row that records the starting stock of one product packaging for one company, with
 * the time it was set and an optional note. The packaging and company links are the two parts
 * marked CompositeKeyPart.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Domain.Contracts;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbCad_ProdutoEstoqueInicial", Description = "Tabela de Estoque Inicial de Produtos")]    
    public class ProdutoEstoqueInicialVO : PelnoDexEntity
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cProdutoEmbalagem", Description = "Código do Produto Embalagem", ForeignKey = "cProdutoEmbalagem")]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", Description = "Código da Empresa", ForeignKey = "cEmpresa")]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// IsOnlyDatePart = false declares that the column holds the time of day as well as the
        /// date.
        /// </summary>
        [Column(Name = "DataHora", Header = "Data/Hora", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        /// <summary>
        /// Scale = 4 declares four decimal places for the quantity, so 12.5 is kept as 12.5000.
        /// </summary>
        [Column(Name = "EstoqueInicial", Header = "Estoque Inicial", Scale = 4)]
        public decimal EstoqueInicial { get; set; }

        [Column(Name = "Observacao", Header = "Observação", Length = 200, IsNullable = true)]
        public string Observacao { get; set; }

        /// <summary>
        /// The third expression goes through two links, ProdutoEmbalagem and then its
        /// ProdutoUnidade, so both must be loaded before a consumer evaluates it; building the list
        /// dereferences nothing.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                return new List<Expression<Func<object>>>
                {
                    () => ProdutoEmbalagem.Id,
                    () => ProdutoEmbalagem.Descricao,
                    () => ProdutoEmbalagem.ProdutoUnidade.Sigla
                };
            }
        }
    }
}
