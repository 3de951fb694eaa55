using Veltatec.Data.Framework.Attributes;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Transporte
{
    /// <summary>
    /// Table that stores the Nota Fiscal de Transporte products.
    /// </summary>
    [Table(Name = "TbOpr_NotaFiscalTransporteProdutoItem", Description = "Tabela de Produto de Notas Fiscais de Transporte")]
    public class NotaFiscalTransporteProdutoItemVO : PelnoDexPersistableEntity
    {
        /// <summary>
        /// Incremental Primary Key
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cNotaFiscalTransporteProdutoItem", Header = "Código")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Gets or sets the associated Nota Fiscal.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "Numero", ForeignKey = "Numero", Description = "Nota Fiscal de Entrada")]
        public NotaFiscalTransporteVO NotaFiscalTransporte { get; set; }

        /// <summary>
        /// Gets or sets the associated Nota Fiscal product.
        /// </summary>        
        [BelongsTo(Name = "cTransporteProduto", ForeignKey = "cTransporteProduto", Description = "Produto Transporte")]
        public TransporteProdutoVO TransporteProduto { get; set; }

        /// <summary>
        /// Gets or sets the associated CFOP.
        /// </summary>        
        [BelongsTo(Name = "cCfop", ForeignKey = "cCfop", Description = "Código do CFOP")]
        public EfdCfopVO Cfop { get; set; }

        /// <summary>
        /// Gets or sets the Nota Fiscal de Transporte product's description.
        /// </summary>        
        [Column(Name = "Descricao", Header = "Descrição", Length = 500, IsNullable = true)]
        public string Descricao { get; set; }

        /// <summary>
        /// Gets or sets the associated unit.
        /// </summary>        
        [BelongsTo(Name = "cProdutoUnidade", ForeignKey = "cProdutoUnidade", Description = "Código da Unidade do Produto")]
        public ProdutoUnidadeVO ProdutoUnidade { get; set; }

        /// <summary>
        /// Gets or sets the Nota Fiscal de Transporte product's quantity.
        /// </summary>        
        [Column(Name = "Quantidade", Header = "Quantidade")]
        public decimal Quantidade { get; set; }

        /// <summary>
        /// Gets or sets the Nota Fiscal de Transporte product's gross unit value.
        /// </summary>
        [Column(Name = "ValorUnitarioBruto", Header = "ValorUnitario", Precision = 15, Scale = 10)]
        public decimal ValorUnitarioBruto { get; set; }

        /// <summary>
        /// Gets or sets the Nota Fiscal de Transporte product's gross total value.
        /// </summary>        
        [Column(Name = "ValorTotalBruto", Header = "ValorTotalBruto")]
        public decimal ValorTotalBruto { get; set; }

        /// <summary>
        /// Gets or sets the Nota Fiscal de Transporte product's net total value.
        /// </summary>        
        [Column(Name = "ValorTotalLiquido", Header = "ValorTotal")]
        public decimal ValorTotalLiquido { get; set; }

        /// <summary>
        /// Gets or sets the Nota Fiscal de Transporte product's discount in percentage.
        /// </summary>
        [Column(Name = "DescontoPercentual", Header = "Produto Desconto Percentual")]
        public decimal DescontoPercentual { get; set; }

        /// <summary>
        /// Gets or sets the Nota Fiscal de Transporte product's discount in value.
        /// </summary>
        [Column(Name = "DescontoValor", Header = "DescontoValor")]
        public decimal DescontoValor { get; set; }

        /// <summary>
        /// Gets or sets the associated CST ICMS.
        /// </summary>
        [BelongsTo(Name = "cCstIcms", ForeignKey = "cCstIcms", Description = "Código do CST ICMS")]
        public EfdCstIcmsVO CstIcms { get; set; }

        /// <summary>
        /// Gets or sets the Nota Fiscal product's Base for ICMS tax calculation.
        /// </summary>
        [Column(Name = "BaseCalculoIcms", Header = "BaseCalculoIcms")]
        public decimal BaseCalculoIcms { get; set; }

        /// <summary>
        /// Gets or sets the Nota Fiscal product's ICMS percentual.
        /// </summary>
        [Column(Name = "IcmsPercentual", Header = "IcmsPercentual")]
        public decimal IcmsPercentual { get; set; }

        /// <summary>
        /// Gets or sets the Nota Fiscal product's ICMS value.
        /// </summary>
        [Column(Name = "IcmsValor", Header = "IcmsValor")]
        public decimal IcmsValor { get; set; }

        /// <summary>
        /// Gets or sets the Nota Fiscal product's natureza base for ICMS tax calculation.
        /// Natureza convertvida de sigla para a descrição do enum, conforme Tabela de Espécie da Receita Federal
        /// </summary>
        [Column(Name = "NaturezaBaseCalculo", Header = "NaturezaBaseCalculo", IsNullable = true)]
        public string NaturezaBaseCalculo { get; set; }

        /// <summary>
        /// Gets or sets the Nota Fiscal product's natureza frete contribuicoes.
        /// </summary>
        [Column(Name = "NaturezaFreteContribuicoes", Header = "NaturezaFreteContribuicoes", IsNullable = true)]
        public int? NaturezaFreteContribuicoes { get; set; }

        /// <summary>
        /// Gets or sets the associated CST PIS.
        /// </summary>
        [BelongsTo(Name = "cCstPis", ForeignKey = "cCstPis", Description = "Código do CST PIS")]
        public EfdCstPisVO CstPis { get; set; }

        /// <summary>
        /// Gets or sets the Nota Fiscal product's Base for PIS tax calculation.
        /// </summary>
        [Column(Name = "BaseCalculoPis", Header = "BaseCalculoPis", IsNullable = true)]
        public decimal BaseCalculoPis { get; set; }

        /// <summary>
        /// Gets or sets the Nota Fiscal product's PIS percentual.
        /// </summary>
        [Column(Name = "PisPercentual", Header = "PisPercentual")]
        public decimal PisPercentual { get; set; }

        /// <summary>
        /// Gets or sets the Nota Fiscal product's PIS value.
        /// </summary>
        [Column(Name = "PisValor", Header = "PisValor")]
        public decimal PisValor { get; set; }

        /// <summary>
        /// Gets or sets the associated CST COFINS.
        /// </summary>
        [BelongsTo(Name = "cCstCofins", ForeignKey = "cCstCofins", Description = "Código do CST COFINS")]
        public EfdCstCofinsVO CstCofins { get; set; }

        /// <summary>
        /// Gets or sets the Nota Fiscal product's Base for COFINS tax calculation.
        /// </summary>
        [Column(Name = "BaseCalculoCofins", Header = "BaseCalculoCofins", IsNullable = true)]
        public decimal BaseCalculoCofins { get; set; }

        /// <summary>
        /// Gets or sets the Nota Fiscal product's COFINS percentual.
        /// </summary>
        [Column(Name = "CofinsPercentual", Header = "CofinsPercentual")]
        public decimal CofinsPercentual { get; set; }

        /// <summary>
        /// Gets or sets the Nota Fiscal product's COFINS value.
        /// </summary>
        [Column(Name = "CofinsValor", Header = "CofinsValor")]
        public decimal CofinsValor { get; set; }

        /// <summary>
        /// Gets or sets the associated conta contábil
        /// </summary>
        [BelongsTo(Name = "cContaContabil", ForeignKey = "cContaContabil", IsNullable = true)]
        public ContaContabilVO ContaContabil { get; set; }
    }
}
