/*
 * Maps one product line of a water invoice to TbOpr_AguaProduto: a description, a product unit, a
 * unit price, a CFOP and, for each of ICMS, PIS and COFINS, a nullable CST reference paired with a
 * rate column that defaults to zero. The class only holds data, and its one piece of behaviour is
 * DefaultText, which shows the description.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;


namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Agua
{
    [Table(Name = "TbOpr_AguaProduto", Description = "Tabela de Produto de Notas Fiscais de Água")]
    public class AguaProdutoVO : PelnoDexEntity
    {
        /// <summary>
        /// The setter is protected, so code outside the class hierarchy can read the generated key
        /// but cannot assign it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cAguaProduto", Header = "Código")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", Length = 500)]
        public string Descricao { get; set; }

        //Produto
        [BelongsTo(Name = "cProdutoUnidade", ForeignKey = "cProdutoUnidade", Description = "Código da Unidade do Produto")]
        public ProdutoUnidadeVO ProdutoUnidade { get; set; }

        /// <summary>
        /// If Precision and Scale follow the SQL decimal rule, 15 digits with 10 after the point
        /// leave five before it, so 99999.9999999999 is the largest unit price that fits.
        /// </summary>
        [Column(Name = "ValorUnitario", Header = "Valor Unitário", Precision = 15, Scale = 10)]
        public decimal ValorUnitario { get; set; }

        //Faturamento
        [BelongsTo(Name = "cCfop", ForeignKey = "cCfop", Description = "Código do CFOP")]
        public EfdCfopVO Cfop { get; set; }

        //Icms
        [BelongsTo(Name = "cCstIcms", ForeignKey = "cCstIcms", IsNullable = true)]
        public EfdCstIcmsVO CstIcms { get; set; }

        [Column(Name = "AliquotaIcms", Header = "AliquotaDebitoIcmsEntrada", Default = 0.0)]
        public decimal AliquotaIcms { get; set; }

        //Piscofins
        [BelongsTo(Name = "cCstPis", ForeignKey = "cCstPis", IsNullable = true)]
        public EfdCstPisVO CstPis { get; set; }

        [Column(Name = "AliquotaPis", Header = "AliquotaPisEntrada", Default = 0.0)]
        public decimal AliquotaPis { get; set; }

        [BelongsTo(Name = "cCstCofins", ForeignKey = "cCstCofins", IsNullable = true)]
        public EfdCstCofinsVO CstCofins { get; set; }

        [Column(Name = "AliquotaCofins", Header = "AliquotaCofinsEntrada", Default = 0.0)]
        public decimal AliquotaCofins { get; set; }
        /// <summary>
        /// Returns Descricao unchanged, so it is null while no description has been set.
        /// </summary>
        public override string DefaultText { get => Descricao; }

    }
}
