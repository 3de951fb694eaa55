/*
 * Reads per-product, per-company stock figures from a view built from the
 * View.VwCad_ProdutoEstoqueFiscal.sql resource, exposing its EntradasNFe, SaidasNFe, SaidasECF,
 * EstoqueAtual and AliquotaIcms columns. The product and company references together form the
 * composite key. The product's Id and Descricao serve as the display expressions, and no
 * DefaultText override is declared here.
 */
using Veltatec.Data.Framework;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using Veltatec.Data.Framework.Attributes;
using Newtonsoft.Json;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "VwCad_ProdutoEstoqueFiscal", Description = "View de Estoque Fiscal de Produtos", IsView = true, Resource = "View.VwCad_ProdutoEstoqueFiscal.sql")]
    public class ProdutoEstoqueFiscalVW : PelnoDexEntity
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cProduto", ForeignKey = "cProduto", Description = "Código do Produto", Lazy = true)]
        public ProdutoVO Produto { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", Lazy = false)]
        public EmpresaVO Empresa { get; set; }

        [Column(Name = "EntradasNFe")]
        public decimal EntradasNFe { get; set; }

        [Column(Name = "SaidasNFe")]
        public decimal SaidasNFe { get; set; }

        [Column(Name = "SaidasECF")]
        public decimal SaidasECF { get; set; }

        /// <summary>
        /// EstoqueAtual is read from the view as is; no arithmetic over the entry and exit columns
        /// happens in this class.
        /// </summary>
        [Column(Name = "EstoqueAtual")]
        public decimal EstoqueAtual { get; set; }

        [Column(Name = "AliquotaIcms")]
        public decimal AliquotaIcms { get; set; }

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Captures this, so the expressions refer to the current row; ToList copies the
                // array into a new List before returning.
                var produtoEstoqueFiscalVW = this;

                return new Expression<Func<object>>[]
                {
                    () => produtoEstoqueFiscalVW.Produto.Id,
                    () => produtoEstoqueFiscalVW.Produto.Descricao
                }.ToList();
            }
        }
    }
}
