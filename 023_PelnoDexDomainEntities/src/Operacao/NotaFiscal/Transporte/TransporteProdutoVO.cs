/*
 * Catalog entry for a product used on transport invoices, stored in TbOpr_TransporteProduto. It
 * holds a description, unit, unit price and CFOP, plus optional CST links and rates for ICMS, PIS
 * and COFINS, with each rate defaulting to zero. Unlike the telecom invoice item, it extends
 * PelnoDexEntity rather than PelnoDexPersistableEntity and keeps no quantities or totals.
 */
using Veltatec.Base;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Transporte
{
    [Table(Name = "TbOpr_TransporteProduto", Description = "Tabela de Produto de Notas Fiscais de Transporte")]
    public class TransporteProdutoVO : PelnoDexEntity
    {
        #region Fields

        [IncrementalKey]
        [Column(Name = "cTransporteProduto", Header = "Código")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", Length = 500)]
        public string Descricao { get; set; }

        [BelongsTo(Name = "cProdutoUnidade", ForeignKey = "cProdutoUnidade", Description = "Código da Unidade do Produto")]
        public ProdutoUnidadeVO ProdutoUnidade { get; set; }

        /// <summary>
        /// Precision 15 with scale 10 allows at most five integer digits, so 99999.9999999999 is
        /// the largest value that fits.
        /// </summary>
        [Column(Name = "ValorUnitario", Header = "Valor Unitário", Precision = 15, Scale = 10)]
        public decimal ValorUnitario { get; set; }

        [BelongsTo(Name = "cCfop", ForeignKey = "cCfop", Description = "Código do CFOP")]
        public EfdCfopVO Cfop { get; set; }

        /// <summary>
        /// The CST links are nullable while their rate columns default to 0, so a product may omit
        /// a tax's CST and still carry a zero rate.
        /// </summary>
        [BelongsTo(Name = "cCstIcms", ForeignKey = "cCstIcms", IsNullable = true)]
        public EfdCstIcmsVO CstIcms { get; set; }

        [Column(Name = "AliquotaIcms", Header = "AliquotaDebitoIcmsEntrada", Default = 0)]
        public decimal AliquotaIcms { get; set; }

        [BelongsTo(Name = "cCstPis", ForeignKey = "cCstPis", IsNullable = true)]
        public EfdCstPisVO CstPis { get; set; }

        [Column(Name = "AliquotaPis", Header = "AliquotaPisEntrada", Default = 0)]
        public decimal AliquotaPis { get; set; }

        [BelongsTo(Name = "cCstCofins", ForeignKey = "cCstCofins", IsNullable = true)]
        public EfdCstCofinsVO CstCofins { get; set; }

        [Column(Name = "AliquotaCofins", Header = "AliquotaCofinsEntrada", Default = 0)]
        public decimal AliquotaCofins { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// The display text is the description.
        /// </summary>
        public override string DefaultText => Descricao;

        #endregion
    }
}
