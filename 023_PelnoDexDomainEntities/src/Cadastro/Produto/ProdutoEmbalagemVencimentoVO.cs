/*
 * Records a quantity of a product packaging with an expiry date for a given company, keyed by its
 * own incremental Id.
 */
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using Veltatec.Data.Framework.Attributes;
using Newtonsoft.Json;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name = "TbCad_ProdutoEmbalagemVencimento", Description = "Tabela de Vencimentos de Embalagens")]
    public class ProdutoEmbalagemVencimentoVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cProdutoEmbalagemVencimento", Header = "Código")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Header = "Empresa")]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Product and packaging are separate references; nothing in this class checks that the
        /// packaging belongs to the product.
        /// </summary>
        [BelongsTo(Name = "cProduto", ForeignKey = "cProduto")]
        public ProdutoVO Produto { get; set; }

        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem")]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        [Column(Name = "Quantidade", Header = "Quantidade", Precision = 15, Scale = 4, Default = 0)]
        public decimal Quantidade { get; set; }

        /// <summary>
        /// Nullable, so a row can carry a quantity with no expiry date; Quantidade itself defaults
        /// to 0 with four decimal places.
        /// </summary>
        [Column(Name = "DataVencimento", Header = "Vencimento", IsNullable = true)]
        public DateTime? DataVencimento { get; set; }
    }
}
