/*
 * Maps one line of an ECF sale to TbOpr_VendaEcfItem: the product package sold, its description
 * and unit, price and quantity, unit and total prices, item and apportioned discounts and
 * surcharges, and fiscal codes and tax values for ICMS, PIS and COFINS. Each row points at its
 * parent VendaEcfVO through cVendaEcf, and the parent holds no list of items, so lines are reached
 * from the item side. No property computes anything: totals, apportioned shares and taxes are
 * stored as given, and the formulas written in the column headers are not enforced here.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento.ECF
{
    [Table(Name = "TbOpr_VendaEcfItem", Description = "Tabela de Itens de Venda")]
    public class VendaEcfItemVO : PelnoDexEntity
    {
        /// <summary>
        /// Unlike the distribution entities, this key setter is public. VendaEcf below is also
        /// marked CompositeKeyPart, so the key is declared over both this counter and the parent
        /// sale.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cVendaItem", Header = "Sequência", IsNullable = false)]
        public double? Id { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cVendaEcf", ForeignKey = "cVendaEcf", IsNullable = false)]
        public VendaEcfVO VendaEcf { get; set; }

        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", IsNullable = false)]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        [Column(Name = "Ean", Header = "Ean", IsNullable = false)]
        public string Ean { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 200)]
        public string Descricao { get; set; }

        [Column(Name = "Unidade", Header = "Unidade")]
        public string Unidade { get; set; }

        [Column(Name = "PrecoVenda", Header = "Pr. Venda", Description = "Preço de Atendimento da Embalagem do Produto")]
        public decimal PrecoVenda { get; set; }

        /// <summary>
        /// Scale = 4 allows fractional package counts down to four decimal places, for example
        /// 1.2500.
        /// </summary>
        [Column(Name = "Quantidade", Header = "Qtde", Description = "Quantidade de Embalagens do Produto", Scale = 4)]
        public decimal Quantidade { get; set; }

        [Column(Name = "PrecoUnitarioBruto", Header = "Preço Unit. Bruto", Description = "Preço Unitário Bruto do Produto")]
        public decimal PrecoUnitarioBruto { get; set; }

        [Column(Name = "PrecoUnitarioLiquido", Header = "Preço Unitário Líquido do Produto")]
        public decimal PrecoUnitarioLiquido { get; set; }

        [Column(Name = "PrecoTotalBruto", Header = "Preço Total Bruto (Quantidade * PrecoUnitarioBruto")]
        public decimal PrecoTotalBruto { get; set; }

        /// <summary>
        /// Example from the header formulas: Quantidade 2 × PrecoUnitarioBruto 10.00 gives
        /// PrecoTotalBruto 20.00. With AcrescimoValor 1.00, AcrescimoValorRateioVenda 0.50,
        /// DescontoValor 2.00 and DescontoValorRateioVenda 0.50, the net total is 20.00 + 1.00 +
        /// 0.50 − 2.00 − 0.50 = 19.00. Both totals are stored values, so changing any input means
        /// recomputing them elsewhere.
        /// </summary>
        [Column(Name = "PrecoTotalLiquido", Header = "Preço Total Líquido (PrecoTotalBruto + AcrescimoValor + AcrescimoValorRateioVenda - DescontoValor - DescontoValorRateioVenda)")]
        public decimal PrecoTotalLiquido { get; set; }

        /// <summary>
        /// The maximum discount is held as both an amount and a percent, beside the applied
        /// DescontoValor and DescontoPercentual; nothing in this class checks the applied discount
        /// against the maximum.
        /// </summary>
        [Column(Name = "DescontoMaximoValor", Header = "Desconto Máximo ($)")]
        public decimal DescontoMaximoValor { get; set; }

        [Column(Name = "DescontoMaximoPercentual", Header = "Desconto Máximo (%)")]
        public decimal DescontoMaximoPercentual { get; set; }

        [Column(Name = "DescontoValor", Header = "Desconto($)", Description = "Desconto valor sobre o Preço de Venda da Embalagem do Produto")]
        public decimal DescontoValor { get; set; }

        [Column(Name = "DescontoPercentual", Header = "Desconto(%)", Description = "Desconto percentual sobre o Preço de Venda da Embalagem do Produto")]
        public decimal DescontoPercentual { get; set; }

        /// <summary>
        /// The RateioVenda fields hold this line's share of a discount or surcharge given on the
        /// whole sale. They are kept apart from the line's own DescontoValor and AcrescimoValor,
        /// and both kinds enter PrecoTotalLiquido.
        /// </summary>
        [Column(Name = "DescontoValorRateioVenda", Header = "Desconto($) Rateio Venda", Description = "Desconto rateio percentual sobre o desconto da Venda")]
        public decimal DescontoValorRateioVenda { get; set; }

        /// <summary>
        /// The property name and column name differ here (DescontoPercentualRateioVenda versus
        /// DescontoPercRateioVenda), as they do for the surcharge counterpart, so queries written
        /// against the table must use the shorter column name.
        /// </summary>
        [Column(Name = "DescontoPercRateioVenda", Header = "Desconto(%)", Description = "Desconto rateio valor sobre o desconto da Venda")]
        public decimal DescontoPercentualRateioVenda { get; set; }

        [Column(Name = "AcrescimoValor", Header = "Acréscimo($)", Description = "Acrécimo valor sobre o Preço de Venda da Embalagem do Produto")]
        public decimal AcrescimoValor { get; set; }

        [Column(Name = "AcrescimoPercentual", Header = "Acréscimo(%)", Description = "Acréscimo percentual sobre o Preço de Venda da Embalagem do Produto")]
        public decimal AcrescimoPercentual { get; set; }

        [Column(Name = "AcrescimoValorRateioVenda", Header = "Acréscimo($) Rateio Venda", Description = "Acréscimo rateio percentual sobre o desconto da Venda")]
        public decimal AcrescimoValorRateioVenda { get; set; }

        [Column(Name = "AcrescimoPercRateioVenda", Header = "Acréscimo(%)", Description = "Acréscimo rateio valor sobre o desconto da Venda")]
        public decimal AcrescimoPercentualRateioVenda { get; set; }

        /// <summary>
        /// The Length values declare text caps (NCM 8, CFOP 4, Origem 1, TotalizadorParcial 7), but
        /// the string properties accept any length and nothing here trims or checks them.
        /// </summary>
        [Column(Name = "NCM", Header = "NCM", IsNullable = false, Length = 8)]
        public string NCM { get; set; }

        [Column(Name = "CFOP", Header = "CFOP", IsNullable = false, Length = 4)]
        public string Cfop { get; set; }

        [Column(Name = "Origem", Header = "Origem", IsNullable = false, Length = 1)]
        public string Origem { get; set; }

        [Column(Name = "TotalizadorParcial", Header = "Totalizador Parcial", IsNullable = false, Length = 7)]
        public string TotalizadorParcial { get; set; }

        [Column(Name = "IcmsAliquotaECF", Header = "Alíquota ICMS ECF", Length = 1)]
        public string IcmsAliquotaEcf { get; set; }

        [Column(Name = "IcmsCst", Header = "CST ICMS", Length = 3)]
        public string IcmsCst { get; set; }

        [Column(Name = "IcmsAliquota", Header = "Alíquota ICMS")]
        public decimal IcmsAliquota { get; set; }

        [Column(Name = "IcmsReducaoBaseCalculo", Header = "Redução Base Calculo ICMS")]
        public decimal IcmsReducaoBaseCalculo { get; set; }

        [Column(Name = "IcmsValorBaseCalculo", Header = "Valor Base Calculo ICMS")]
        public decimal IcmsValorBaseCalculo { get; set; }

        [Column(Name = "IcmsValor", Header = "Valor ICMS")]
        public decimal IcmsValor { get; set; }

        [Column(Name = "PisCst", Header = "CST PIS", Length = 2)]
        public string PisCst { get; set; }

        [Column(Name = "PisAliquota", Header = "Alíquota PIS")]
        public decimal PisAliquota { get; set; }

        [Column(Name = "PisValorBaseCalculo", Header = "Valor Base Calculo PIS")]
        public decimal PisValorBaseCalculo { get; set; }

        [Column(Name = "PisValor", Header = "Valor PIS")]
        public decimal PisValor { get; set; }

        [Column(Name = "CofinsCst", Header = "CST COFINS", Length = 2)]
        public string CofinsCst { get; set; }

        [Column(Name = "CofinsAliquota", Header = "Alíquota COFINS")]
        public decimal CofinsAliquota { get; set; }

        [Column(Name = "CofinsValorBaseCalculo", Header = "Valor Base Calculo COFINS")]
        public decimal CofinsValorBaseCalculo { get; set; }

        [Column(Name = "CofinsValor", Header = "Valor COFINS")]
        public decimal CofinsValor { get; set; }

        /// <summary>
        /// IAT and IPPT are free strings, with no length or nullability set on their Column
        /// attributes.
        /// </summary>
        [Column(Name = "IAT", Header = "IAT")]
        public string IAT { get; set; }

        [Column(Name = "IPPT", Header = "IPPT")]
        public string IPPT { get; set; }
    }
}
