/*
 * Maps one item of a non-fiscal purchase to TbOpr_CompraNaoFiscalItem: its parent purchase,
 * product packaging, quantity, unit and total values, discounts, freight, other expenses, ICMS and
 * ICMS-ST, PIS, COFINS and IPI figures, and a due date. Almost every member is a plain stored
 * column, and the tax figures are held as given, with nothing here calculating them. A few
 * computed properties, and the DescontoPercentual getter, derive discount figures from
 * ValorTotalBruto, the two stored discount values and the product's maximum sale discount
 * percentage. CompraNaoFiscalItemVW and CompraNaoFiscalItemSemFormacaoPrecoVW inherit this
 * mapping, so a column added or changed here also reaches both of them.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using Veltatec.Domain.Contracts.Contracts;
using Newtonsoft.Json;
using System;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Enums.EFD;

namespace PelnoDex.Domain.Entities.Operacao.Compra
{
    [Table(Name = "TbOpr_CompraNaoFiscalItem", Description = "Tabela de Items de Compra Não Fiscal")]
    public class CompraNaoFiscalItemVO : PelnoDexPersistableEntity, IFormacaoPrecoItemOrigem
    {
        #region IKeyHolder

        /// <summary>
        /// Key marked incremental and mapped to cCompraNaoFiscalItem; it is a nullable double, so
        /// null means no key value is set on this instance.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cCompraNaoFiscalItem", Header = "Código")]
        
        public double? Id { get; set; }

        #endregion

        #region Membros

        /// <summary>
        /// Marked as part of a composite key, so the parent purchase (column cCompraNaoFiscal)
        /// takes part in identifying the item.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cCompraNaoFiscal", ForeignKey = "cCompraNaoFiscal")]
        
        public CompraNaoFiscalVO CompraNaoFiscal { get; set; }

        /// <summary>
        /// Packaging of the purchased product. DescontoMaximoValor reads ProdutoEmbalagem.Produto,
        /// so this reference and its Produto must both be loaded before that property or
        /// DescontoValorDisponivel is read, or a NullReferenceException is thrown.
        /// </summary>
        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem")]
        
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        [Column(Name = "Ean", Header = "Ean")]
        
        public string Ean { get; set; }

        /// <summary>
        /// Limited to 200 characters by the column mapping.
        /// </summary>
        [Column(Name = "Descricao", Header = "Descricao", Length = 200)]
        
        public string Descricao { get; set; }

        /// <summary>
        /// Mapped with scale 4, so the column keeps four decimal places of quantity.
        /// </summary>
        [Column(Name = "Quantidade", Header = "Quantidade", Scale = 4)]
        
        public decimal Quantidade { get; set; }

        [Column(Name = "CodigoProduto", Header = "CodigoProduto", IsNullable = true)]
        
        public string CodigoProduto { get; set; }

        /// <summary>
        /// Unit and total values are stored as supplied, and no member here checks that a total
        /// equals Quantidade times a unit value. ValorTotalBruto is the base that every derived
        /// discount property multiplies or divides by.
        /// </summary>
        [Column(Name = "ValorUnitarioBruto", Header = "ValorUnitarioBruto")]
        
        public decimal ValorUnitarioBruto { get; set; }

        [Column(Name = "ValorUnitarioLiquido", Header = "ValorUnitarioLiquido")]
        
        public decimal ValorUnitarioLiquido { get; set; }

        [Column(Name = "ValorTotalBruto", Header = "ValorTotalBruto")]
        
        public decimal ValorTotalBruto { get; set; }

        [Column(Name = "ValorTotalLiquido", Header = "ValorTotalLiquido")]
        
        public decimal ValorTotalLiquido { get; set; }

        /// <summary>
        /// Valor Total do Produto menos o desconto no Produto
        /// </summary>
        public decimal ValorTotalLiquidoProduto { get { return (ValorTotalBruto - DescontoProdutoValor); } }

        [Column(Name = "Ncm", Header = "Ncm")]
        
        public string Ncm { get; set; }

        /// <summary>
        /// This is the header share of the discount, as the DescontoValorTotal summary describes.
        /// It is added to DescontoProdutoValor in DescontoValorTotal and DescontoPercentual, but
        /// ValorTotalLiquidoProduto leaves it out.
        /// </summary>
        [Column(Name = "DescontoValor", Header = "Desconto(R$)")]
        
        public decimal DescontoValor { get; set; }

        /// <summary>
        /// Discount on the product itself. ValorTotalLiquidoProduto subtracts it from
        /// ValorTotalBruto (200.00 - 10.00 = 190.00), and DescontoValorTotal adds it to
        /// DescontoValor.
        /// </summary>
        [Column(Name = "DescontoProdutoValor", Header = "Desconto Produto(R$)")]
        
        public decimal DescontoProdutoValor { get; set; }

        /// <summary>
        /// Stored percentage; nothing in this class derives it from DescontoProdutoValor or the
        /// reverse.
        /// </summary>
        [Column(Name = "DescontoProdutoPercentual", Header = "Desconto Produto(%)")]
        
        public decimal DescontoProdutoPercentual { get; set; }

        private decimal descontoPercentual;

        /// <summary>
        /// Desconte Total em Valor (Compreende a Somatória dos Descontos do Cabecalho da Nota Fiscal + Desconto do Produto)
        /// </summary>
        public decimal DescontoValorTotal { get { return DescontoValor + DescontoProdutoValor; } }

        /// <summary>
        /// Desconto Total em Percentual calculo com base em DescontoProdutoValor e DescontoValor(Cabecalho Nota Fiscal)
        /// </summary>
        [Column(Name = "DescontoPercentual", Header = "Desconto Total(%)", Default = 0)]
        public decimal DescontoPercentual { get {
                // Recomputed from the stored values on every read as (DescontoProdutoValor +
                // DescontoValor) * 100 / ValorTotalBruto, so (10 + 20) * 100 / 200 = 15. A zero or
                // negative ValorTotalBruto returns zero instead of dividing.
                if (ValorTotalBruto > decimal.Zero)
                    return ((DescontoProdutoValor + DescontoValor) * 100) / ValorTotalBruto;
                else
                    return decimal.Zero;
            } set {
                descontoPercentual = value;
            } }

        /// <summary>
        /// Freight and other expenses are each kept as a value and a percentage, and no member here
        /// derives one from the other.
        /// </summary>
        [Column(Name = "FreteValor", Header = "FreteValor")]
        
        public decimal FreteValor { get; set; }

        [Column(Name = "FretePercentual", Header = "FretePercentual", Default = 0)]
        
        public decimal FretePercentual { get; set; }

        [Column(Name = "OutrasDespesasValor", Header = "OutrasDespesasValor")]
        
        public decimal OutrasDespesasValor { get; set; }

        [Column(Name = "OutrasDespesasPercentual", Header = "OutrasDespesasPercentual", Default = 0)]
        
        public decimal OutrasDespesasPercentual { get; set; }

        /// <summary>
        /// Optional ICMS tax situation code. The ICMS and ICMS-ST base, rate, reduction and value
        /// columns after it are plain stored figures that default to 0, and this class does no
        /// calculation between them.
        /// </summary>
        [BelongsTo(Name = "cCstIcms", ForeignKey = "cCstIcms", Description = "Código do CST ICMS", IsNullable = true)]
        
        public EfdCstIcmsVO CstIcms { get; set; }

        [Column(Name = "BaseCalculoIcms", Header = "BaseCalculoIcms", Default = 0)]
        
        public decimal BaseCalculoIcms { get; set; }

        [Column(Name = "IcmsPercentual", Header = "IcmsPercentual", Default = 0)]
        
        public decimal IcmsPercentual { get; set; }

        [Column(Name = "IcmsValor", Header = "IcmsValor", Default = 0)]
        
        public decimal IcmsValor { get; set; }

        [Column(Name = "IcmsDesoneradoValor", Header = "IcmsDesoneradoValor", Default = 0)]
        
        public decimal IcmsDesoneradoValor { get; set; }

        [Column(Name = "ReducaoIcmsPercentual", Header = "ReducaoIcmsPercentual", Default = 0)]
        
        public decimal ReducaoIcmsPercentual { get; set; }

        [Column(Name = "ValorReducaoIcms", Header = "ValorReducaoIcms", Default = 0)]
        
        public decimal ValorReducaoIcms { get; set; }

        [Column(Name = "IcmsStCreditoPercentual", Header = "IcmsStCreditoPercentual", Default = 0)]
        
        public decimal IcmsStCreditoPercentual { get; set; }

        [Column(Name = "IcmsStCreditoValor", Header = "IcmsStCreditoValor", Default = 0)]
        
        public decimal IcmsStCreditoValor { get; set; }

        [Column(Name = "BaseCalculoIcmsSt", Header = "BaseCalculoIcmsSt", Default = 0)]
        
        public decimal BaseCalculoIcmsSt { get; set; }

        [Column(Name = "ReducaoIcmsStPercentual", Header = "ReducaoIcmsStPercentual", Default = 0)]
        
        public decimal ReducaoIcmsStPercentual { get; set; }

        [Column(Name = "IcmsStPercentual", Header = "IcmsStPercentual", Default = 0)]
        
        public decimal IcmsStPercentual { get; set; }

        [Column(Name = "IcmsStValor", Header = "IcmsStValor", Default = 0)]
        
        public decimal IcmsStValor { get; set; }

        /// <summary>
        /// Enum column, default 0, holding the collection mode for substitution tax on output, as
        /// its Description says.
        /// </summary>
        [Column(Name = "ModalidadeSt", Header = "Modalidade Cobrança St Saida", Description = "Modalidade de Cobrança de Substituição Tributária Saída", Default = 0)]
        
        public ModalidadeSt ModalidadeSt { get; set; }

        [Column(Name = "MvaPercentual", Header = "MvaPercentual", Default = 0)]
        
        public decimal MvaPercentual { get; set; }

        [Column(Name = "PautaValor", Header = "PautaValor", Default = 0)]
        
        public decimal PautaValor { get; set; }

        [Column(Name = "FcpStValor", Header = "FcpStValor", Default = 0)]
        
        public decimal FcpStValor { get; set; }

        /// <summary>
        /// Optional PIS tax situation code, followed by that tax's base, rate and value. The COFINS
        /// and IPI groups below follow the same pattern, each with a nullable CST reference.
        /// </summary>
        [BelongsTo(Name = "cCstPis", ForeignKey = "cCstPis", Description = "Código do CST PIS", IsNullable = true)]
        
        public EfdCstPisVO CstPis { get; set; }

        [Column(Name = "BaseCalculoPis", Header = "BaseCalculoPis", Default = 0)]
        
        public decimal BaseCalculoPis { get; set; }

        [Column(Name = "PisPercentual", Header = "PisPercentual", Default = 0)]
        
        public decimal PisPercentual { get; set; }

        [Column(Name = "PisValor", Header = "PisValor", Default = 0)]
        
        public decimal PisValor { get; set; }

        [BelongsTo(Name = "cCstCofins", ForeignKey = "cCstCofins", Description = "Código do CST COFINS", IsNullable = true)]
        
        public EfdCstCofinsVO CstCofins { get; set; }

        [Column(Name = "BaseCalculoCofins", Header = "BaseCalculoCofins", Default = 0)]
        
        public decimal BaseCalculoCofins { get; set; }

        [Column(Name = "CofinsPercentual", Header = "CofinsPercentual", Default = 0)]
        
        public decimal CofinsPercentual { get; set; }

        [Column(Name = "CofinsValor", Header = "CofinsValor", Default = 0)]
        
        public decimal CofinsValor { get; set; }

        [BelongsTo(Name = "cCstIpi", ForeignKey = "cCstIpi", Description = "Código do CST IPI", IsNullable = true)]
        
        public EfdCstIpiVO CstIpi { get; set; }

        [Column(Name = "BaseCalculoIpi", Header = "BaseCalculoIpi", Default = 0)]
        
        public decimal BaseCalculoIpi { get; set; }

        [Column(Name = "IpiPercentual", Header = "IpiPercentual", Default = 0)]
        
        public decimal IpiPercentual { get; set; }

        [Column(Name = "IpiValor", Header = "IpiValor", Default = 0)]
        
        public decimal IpiValor { get; set; }

        /// <summary>
        /// Nullable, so an item may have no due date.
        /// </summary>
        [Column(Name = "DataVencimento", Header = "Vencimento", IsNullable = true)]
        
        public DateTime? DataVencimento { get; set; }

        /// <summary>
        /// Desconto maximo por produto em Valor
        /// </summary>
        public decimal DescontoMaximoValor { get { return (ValorTotalBruto * (ProdutoEmbalagem.Produto.DescontoMaximoNaVendaPercentual / 100)); } }

        /// <summary>
        /// Discount still allowed for the item: DescontoMaximoValor minus DescontoValorTotal when
        /// the maximum is positive, otherwise zero. Through DescontoMaximoValor it needs
        /// ProdutoEmbalagem.Produto to be loaded.
        /// </summary>
        public decimal DescontoValorDisponivel
        {
            get
            {
                // Example: ValorTotalBruto 200 with a 10% maximum gives 20, and DescontoValor 5
                // plus DescontoProdutoValor 10 leaves 20 - 15 = 5. Discounts that total 25 give
                // -5, because only the maximum is tested against zero.
                return DescontoMaximoValor > decimal.Zero ? DescontoMaximoValor - DescontoValorTotal : decimal.Zero;
            }
        }

        /// <summary>
        /// This column is separate from OutrasDespesasValor, and this class does not derive either
        /// one from the other.
        /// </summary>
        [Column(Name = "OutrasDespesas", Header = "OutrasDespesas", Default = 0)]
        
        public decimal OutrasDespesas { get; set; }

        #endregion
    }
}
