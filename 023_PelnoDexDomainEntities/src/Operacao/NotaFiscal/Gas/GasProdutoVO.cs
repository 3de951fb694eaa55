/*
 * Maps a gas product record: its description, unit, unit price, CFOP reference and optional ICMS,
 * PIS and COFINS situation codes. Each situation code sits beside a rate column that defaults to
 * 0. Description also serves as the entity's display text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Gas
{
    [Table(Name = "TbOpr_GasProduto", Description = "Tabela de Produto de Notas Fiscais de Gás")]
    public class GasProdutoVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cGasProduto", Header = "Código")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", Length = 500)]
        public string Descricao { get; set; }

        [BelongsTo(Name = "cProdutoUnidade", ForeignKey = "cProdutoUnidade", Description = "Código da Unidade do Produto")]
        public ProdutoUnidadeVO ProdutoUnidade { get; set; }

        /// <summary>
        /// Precision 15 with scale 10 leaves five digits before the decimal point, so the largest
        /// storable price is 99999.9999999999.
        /// </summary>
        [Column(Name = "ValorUnitario", Header = "Valor Unitário", Precision = 15, Scale = 10)]
        public decimal ValorUnitario { get; set; }

        [BelongsTo(Name = "cCfop", ForeignKey = "cCfop", Description = "Código do CFOP")]
        public EfdCfopVO Cfop { get; set; }

        /// <summary>
        /// Unlike the CFOP and unit references, the three situation-code references are declared
        /// nullable, so a product may carry none of them.
        /// </summary>
        [BelongsTo(Name = "cCstIcms", ForeignKey = "cCstIcms", IsNullable = true)]
        public EfdCstIcmsVO CstIcms { get; set; }

        /// <summary>
        /// The header text differs from the property name, so screens built from the attribute show
        /// that header rather than AliquotaIcms; the mapped default of 0 applies to the stored
        /// column.
        /// </summary>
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

        public override string DefaultText { get { return Descricao; } }
    }
}
