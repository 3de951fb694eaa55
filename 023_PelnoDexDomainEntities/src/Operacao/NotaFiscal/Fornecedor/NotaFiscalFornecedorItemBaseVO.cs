/*
 * Holds the columns shared by every line item of a supplier invoice: its key and parent invoice
 * link, product codes, quantity, unit and total values, and one group of fields per tax (ICMS with
 * ST, FCP, PIS, COFINS, IPI), each with its CST lookup. The concrete item tables and views in this
 * namespace inherit these mappings. Members only store values. No property computes a base, rate
 * or amount from another, so whatever fills an item keeps those figures consistent with each
 * other.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Enums.EFD;
using System;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor
{
    /// <summary>
    /// IsNotDefinition is set and no table name is given. The named tables come from subclasses:
    /// NotaFiscalFornecedorItemNaoCadastradoVO directly, and the rest through
    /// NotaFiscalFornecedorItemVO.
    /// </summary>
    [Table(IsNotDefinition = true)]
    public class NotaFiscalFornecedorItemBaseVO : PelnoDexPersistableEntity
    {
        /// <summary>
        /// Nullable double marked IncrementalKey, so a newly built item holds null here until a
        /// value is assigned.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cNotaFiscalFornecedorItem", Header = "Código")]
        public double? Id { get; set; }

        /// <summary>
        /// Key part together with Id, mapping the Numero column to the parent invoice. It is
        /// virtual so the mirror subclass can redeclare it and give Numero to its mirror invoice
        /// instead.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "Numero", ForeignKey = "Numero", Description = "Nota Fiscal de Entrada")]
        public virtual NotaFiscalFornecedorVO NotaFiscalFornecedor { get; set; }

        [Column(Name = "Descricao", Header = "Descricao", Length = 200)]
        public string Descricao { get; set; }

        /// <summary>
        /// Indexed and nullable, and no attribute here makes it unique within one invoice.
        /// </summary>
        [Index]
        [Column(Name = "nItem", Header = "nItem", IsNullable = true)]
        public int? nItem { get; set; }

        /// <summary>
        /// One of only two links marked IsNullable in this class, the other being ContaContabil.
        /// Cfop and the CST lookups leave it unset.
        /// </summary>
        [BelongsTo(Name = "cRegraTributaria", ForeignKey = "cRegraTributaria", IsNullable = true)]
        public RegraTributariaVO RegraTributaria { get; set; }

        /// <summary>
        /// Virtual and without a Column attribute in this class. Each concrete subclass overrides
        /// it with its own mapping: nullable in the mirror and not-registered tables, not nullable
        /// in NotaFiscalFornecedorItemVO.
        /// </summary>
        public virtual string Ean { get; set; }

        /// <summary>
        /// Mapped with scale 4, so a quantity such as 1.2345 keeps all its decimals.
        /// </summary>
        [Column(Name = "Quantidade", Header = "Quantidade", Scale = 4)]
        public decimal Quantidade { get; set; }

        [Column(Name = "Unidade", Header = "Unidade")]
        public string Unidade { get; set; }

        /// <summary>
        /// Unit values and the gross total keep ten decimal places, while ValorTotalLiquido keeps
        /// two. Any rounding of totals happens in whatever fills the item, not here.
        /// </summary>
        [Column(Name = "ValorUnitarioBruto", Header = "ValorUnitarioBruto", Precision = 20, Scale = 10)]
        public decimal ValorUnitarioBruto { get; set; }

        /// <summary>
        /// The only one of the four value columns that declares Default = 0.
        /// </summary>
        [Column(Name = "ValorUnitarioLiquido", Header = "ValorUnitarioLiquido", Default = 0, Precision = 20, Scale = 10)]
        public decimal ValorUnitarioLiquido { get; set; }

        [Column(Name = "ValorTotalBruto", Header = "ValorTotalBruto", Precision = 20, Scale = 10)]
        public decimal ValorTotalBruto { get; set; }

        /// <summary>
        /// Two decimal places, so a net total is held like 153.27, against ten for the gross total
        /// above.
        /// </summary>
        [Column(Name = "ValorTotalLiquido", Header = "ValorTotalLiquido", Precision = 20, Scale = 2)]
        public decimal ValorTotalLiquido { get; set; }

        [Column(Name = "CodigoProduto", Header = "CodigoProduto")]
        public string CodigoProduto { get; set; }

        [Column(Name = "Ncm", Header = "Ncm")]
        public string Ncm { get; set; }

        [Column(Name = "Genero", Header = "Genero", IsDeprecated = true)]
        [Obsolete]
        public string Genero { get; set; }

        /// <summary>
        /// Declares no IsNullable, unlike RegraTributaria and ContaContabil.
        /// </summary>
        [BelongsTo(Name = "cCfop", ForeignKey = "cCfop", Description = "Código do CFOP")]
        public EfdCfopVO Cfop { get; set; }

        [Column(Name = "OutrasDespesas", Header = "OutrasDespesas")]
        public decimal OutrasDespesas { get; set; }

        [Column(Name = "DescontoValor", Header = "DescontoValor")]
        public decimal DescontoValor { get; set; }

        [Column(Name = "FreteValor", Header = "FreteValor")]
        public decimal FreteValor { get; set; }

        [Column(Name = "SeguroValor", Header = "SeguroValor")]
        public decimal SeguroValor { get; set; }



        /// <summary>
        /// ICMS group: CST lookup, base, rate, value, exempted value and reduction, then the ST
        /// credit and ST base, rate, value, MVA and price-list fields. All are independent stored
        /// values.
        /// </summary>
        [BelongsTo(Name = "cCstIcms", ForeignKey = "cCstIcms", Description = "Código do CST ICMS")]
        public EfdCstIcmsVO CstIcms { get; set; }

        [Column(Name = "BaseCalculoIcms", Header = "BaseCalculoIcms")]
        public decimal BaseCalculoIcms { get; set; }

        [Column(Name = "IcmsPercentual", Header = "IcmsPercentual")]
        public decimal IcmsPercentual { get; set; }

        [Column(Name = "IcmsValor", Header = "IcmsValor")]
        public decimal IcmsValor { get; set; }

        /// <summary>
        /// Default = 0 appears only on some columns, such as this one and the ST credit and FCP
        /// fields. The CLR default for decimal is 0 in every case.
        /// </summary>
        [Column(Name = "IcmsDesoneradoValor", Header = "IcmsDesoneradoValor", Default = 0)]
        public decimal IcmsDesoneradoValor { get; set; }

        [Column(Name = "ReducaoIcmsPercentual", Header = "ReducaoIcmsPercentual")]
        public decimal ReducaoIcmsPercentual { get; set; }

        [Column(Name = "ValorReducaoIcms", Header = "ValorReducaoIcms")]
        public decimal ValorReducaoIcms { get; set; }

        [Column(Name = "IcmsStCreditoPercentual", Header = "IcmsStCreditoPercentual", Default = 0)]
        public decimal IcmsStCreditoPercentual { get; set; }

        [Column(Name = "IcmsStCreditoValor", Header = "IcmsStCreditoValor", Default = 0)]
        public decimal IcmsStCreditoValor { get; set; }

        [Column(Name = "BaseCalculoIcmsSt", Header = "BaseCalculoIcmsSt")]
        public decimal BaseCalculoIcmsSt { get; set; }

        [Column(Name = "ReducaoIcmsStPercentual", Header = "ReducaoIcmsStPercentual")]
        public decimal ReducaoIcmsStPercentual { get; set; }

        [Column(Name = "IcmsStPercentual", Header = "IcmsStPercentual")]
        public decimal IcmsStPercentual { get; set; }

        [Column(Name = "IcmsStValor", Header = "IcmsStValor")]
        public decimal IcmsStValor { get; set; }

        /// <summary>
        /// Enum stored as a column. Its header and description name the outgoing ST collection
        /// mode.
        /// </summary>
        [Column(Name = "ModalidadeSt", Header = "Modalidade Cobrança St Saida", Description = "Modalidade de Cobrança de Substituição Tributária Saída")]
        public ModalidadeSt ModalidadeSt { get; set; }

        [Column(Name = "MvaPercentual", Header = "MvaPercentual")]
        public decimal MvaPercentual { get; set; }

        [Column(Name = "PautaValor", Header = "PautaValor")]
        public decimal PautaValor { get; set; }



        /// <summary>
        /// FCP and FCP-ST rate/value pairs, each of the four declaring Default = 0.
        /// </summary>
        [Column(Name = "FcpPercentual", Header = "FcpPercentual", Default = 0)]
        public decimal FcpPercentual { get; set; }

        [Column(Name = "FcpValor", Header = "FcpValor", Default = 0)]
        public decimal FcpValor { get; set; }

        [Column(Name = "FcpStPercentual", Header = "FcpStPercentual", Default = 0)]
        public decimal FcpStPercentual { get; set; }


        [Column(Name = "FcpStValor", Header = "FcpStValor", Default = 0)]
        public decimal FcpStValor { get; set; }




        /// <summary>
        /// PIS, COFINS and IPI repeat one pattern: a CST lookup, a base declared with Default = 0,
        /// a rate and a value.
        /// </summary>
        [BelongsTo(Name = "cCstPis", ForeignKey = "cCstPis", Description = "Código do CST PIS")]
        public EfdCstPisVO CstPis { get; set; }

        [Column(Name = "BaseCalculoPis", Header = "BaseCalculoPis", Default = 0)]
        public decimal BaseCalculoPis { get; set; }

        [Column(Name = "PisPercentual", Header = "PisPercentual")]
        public decimal PisPercentual { get; set; }

        [Column(Name = "PisValor", Header = "PisValor")]
        public decimal PisValor { get; set; }



        [BelongsTo(Name = "cCstCofins", ForeignKey = "cCstCofins", Description = "Código do CST COFINS")]
        public EfdCstCofinsVO CstCofins { get; set; }

        [Column(Name = "BaseCalculoCofins", Header = "BaseCalculoCofins", Default = 0)]
        public decimal BaseCalculoCofins { get; set; }

        [Column(Name = "CofinsPercentual", Header = "CofinsPercentual")]
        public decimal CofinsPercentual { get; set; }

        [Column(Name = "CofinsValor", Header = "CofinsValor")]
        public decimal CofinsValor { get; set; }



        [BelongsTo(Name = "cCstIpi", ForeignKey = "cCstIpi", Description = "Código do CST IPI")]
        public EfdCstIpiVO CstIpi { get; set; }

        [Column(Name = "BaseCalculoIpi", Header = "BaseCalculoIpi", Default = 0)]
        public decimal BaseCalculoIpi { get; set; }

        [Column(Name = "IpiPercentual", Header = "IpiPercentual")]
        public decimal IpiPercentual { get; set; }

        [Column(Name = "IpiValor", Header = "IpiValor")]
        public decimal IpiValor { get; set; }

        /// <summary>
        /// Nullable link, like RegraTributaria, so an item may carry no accounting account.
        /// </summary>
        [BelongsTo(Name = "cContaContabil", ForeignKey = "cContaContabil", IsNullable = true)]
        public ContaContabilVO ContaContabil { get; set; }

    }


}
