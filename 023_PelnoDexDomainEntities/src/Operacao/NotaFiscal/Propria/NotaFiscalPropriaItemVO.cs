/*
 * Maps one line item of an own-issued invoice to table TbOpr_NotaFiscalPropriaItem through the
 * data framework's attributes. Each item holds its product identity, quantity and unit and total
 * prices. It also holds references to the fiscal code tables (NCM, CEST, CFOP and the CST tables)
 * and, for ICMS, ICMS ST, FCP, PIS, COFINS and IPI, the base, rate and amount of each tax as
 * separate stored values. The only logic is DescontoPercentual, which derives a discount rate from
 * two stored fields. NotaFiscalPropriaItemVW reuses every mapped member against the view
 * VwOpr_NotaFiscalPropriaItem, whose SQL is named by a resource.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts.Persistence;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Enums.EFD;
using PelnoDex.Domain.Enums.NotaFiscal;
using System;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria
{
    /// <summary>
    /// Each item points to its parent note through NotaFiscalPropria; every other value is a plain
    /// stored field or a reference to a lookup table.
    /// </summary>
    [Table( Name = "TbOpr_NotaFiscalPropriaItem", Description = "Tabela de Items de Notas Fiscais Próprias" )]
    public class NotaFiscalPropriaItemVO : PelnoDexPersistableEntity
    {
        #region Identificação

        /// <summary>
        /// The setter is protected, so only this class and subclasses such as
        /// NotaFiscalPropriaItemVW can assign the key. Being nullable, it can represent an item
        /// that has no key value yet.
        /// </summary>
        [IncrementalKey]
        [Column( Name = "cNotaFiscalPropriaItem", Header = "Código" )]
        public Double? Id { get; protected set; }

        /// <summary>
        /// Joined to the parent note on Numero and marked as a composite key part, so the
        /// attributes declare this reference and the incremental Id together as the row's key.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo( Name = "Numero", ForeignKey = "Numero", Description = "Nota Fiscal Própria" )]
        public NotaFiscalPropriaVO NotaFiscalPropria { get; set; }

        [Column( Name = "Descricao", Header = "Descricao", Length = 200 )]
        public String Descricao { get; set; }

        /// <summary>
        /// Packaging-level product link; the product code and EAN below are also kept as plain text
        /// columns on the item itself.
        /// </summary>
        [BelongsTo( Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", Description = "Código do Produto Embalagem" )]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        /// <summary>
        /// The only reference in the identification block marked nullable, so an item may have no
        /// tax rule attached.
        /// </summary>
        [BelongsTo( Name = "cRegraTributaria", ForeignKey = "cRegraTributaria", IsNullable = true )]
        public RegraTributariaVO RegraTributaria { get; set; }

        /// <summary>
        /// Nullable in both the column and the property, so an item may leave nItem unset.
        /// </summary>
        [Column( Name = "nItem", Header = "nItem", IsNullable = true )]
        public Int32? nItem { get; set; }

        /// <summary>
        /// Stored as a non-nullable column of length 2; the column default is Nacional when no
        /// origin is supplied at the database level.
        /// </summary>
        [Column( Name = "Origem", Header = "Origem", IsNullable = false, Length = 2, Default = OrigemMercadoriaEnum.Nacional )]
        public OrigemMercadoriaEnum Origem { get; set; }

        [Column( Name = "Ean", Header = "Ean" )]
        public String Ean { get; set; }

        /// <summary>
        /// Scale 4 keeps four decimal places, so a quantity such as 2.5 is stored as 2.5000.
        /// </summary>
        [Column( Name = "Quantidade", Header = "Quantidade", Scale = 4 )]
        public Decimal Quantidade { get; set; }

        [Column( Name = "Unidade", Header = "Unidade" )]
        public String Unidade { get; set; }

        /// <summary>
        /// Unit prices use precision 20 with scale 10, leaving ten integer digits and ten decimal
        /// places, so fractional-cent unit prices can be stored.
        /// </summary>
        [Column( Name = "ValorUnitarioBruto", Header = "ValorUnitarioBruto", Precision = 20, Scale = 10 )]
        public Decimal ValorUnitarioBruto { get; set; }

        [Column( Name = "ValorUnitarioLiquido", Header = "ValorUnitarioLiquido", Default = 0, Precision = 20, Scale = 10 )]
        public Decimal ValorUnitarioLiquido { get; set; }

        /// <summary>
        /// The gross total keeps the same ten-place scale as the unit prices, and
        /// DescontoPercentual divides by it.
        /// </summary>
        [Column( Name = "ValorTotalBruto", Header = "ValorTotalBruto", Precision = 20, Scale = 10 )]
        public Decimal ValorTotalBruto { get; set; }

        /// <summary>
        /// Unlike the other price fields, only two decimal places are kept here, so a value such as
        /// 99.995 cannot keep its third place once stored.
        /// </summary>
        [Column( Name = "ValorTotalLiquido", Header = "ValorTotalLiquido", Precision = 20, Scale = 2 )]
        public Decimal ValorTotalLiquido { get; set; }

        #endregion

        /// <summary>
        /// Product code kept as free text on the item, next to the ProdutoEmbalagem reference.
        /// </summary>
        [Column( Name = "CodigoProduto", Header = "CodigoProduto" )]
        public String CodigoProduto { get; set; }

        #region Tabelas Fiscais

        [BelongsTo( Name = "Ncm", ForeignKey = "cNCM", Description = "Código do NCM" )]
        public EfdNcmVO Ncm { get; set; }

        /// <summary>
        /// Of the three fiscal-table references, only Cest is marked nullable.
        /// </summary>
        [BelongsTo( Name = "cCest", ForeignKey = "cCest", IsNullable = true )]
        public EfdCestVO Cest { get; set; }

        [BelongsTo( Name = "cCfop", ForeignKey = "cCfop", Description = "Código do CFOP" )]
        public EfdCfopVO Cfop { get; set; }

        #endregion

        #region Valores da Operação

        /// <summary>
        /// Operation-level charges and discounts are stored per item; the class does not add them
        /// into any total.
        /// </summary>
        [Column( Name = "OutrasDespesas", Header = "OutrasDespesas" )]
        public Decimal OutrasDespesas { get; set; }

        [Column( Name = "DescontoValor", Header = "DescontoValor" )]
        public Decimal DescontoValor { get; set; }
        /// <summary>
        /// Has no Column attribute and no setter, so it is derived on every read. For example,
        /// DescontoValor 15 with ValorTotalBruto 300 gives 15 * 100 / 300 = 5.
        /// </summary>
        public Decimal DescontoPercentual {
            get {
                // Decimal division by zero throws DivideByZeroException, so an item with a zero
                // gross total reports a 0 percent discount instead.
                if ( ValorTotalBruto == 0 )
                    return 0;
                // Multiplying by 100 before dividing returns a percentage, not a fraction: a
                // discount of 1 on a total of 3 gives 33.33… rather than 0.33….
                return DescontoValor * 100 / ValorTotalBruto;
            }
        }
        [Column( Name = "FreteValor", Header = "FreteValor" )]
        public Decimal FreteValor { get; set; }

        [Column( Name = "SeguroValor", Header = "SeguroValor" )]
        public Decimal SeguroValor { get; set; } 

        #endregion

        #region Valores Tributáveis

        #region ICMS

        /// <summary>
        /// ICMS is stored as CST, base, rate and value side by side; nothing in this class
        /// recomputes IcmsValor from the base and rate.
        /// </summary>
        [BelongsTo( Name = "cCstIcms", ForeignKey = "cCstIcms", Description = "Código do CST ICMS" )]
        public EfdCstIcmsVO CstIcms { get; set; }

        [Column( Name = "BaseCalculoIcms", Header = "BaseCalculoIcms" )]
        public Decimal BaseCalculoIcms { get; set; }

        [Column( Name = "IcmsPercentual", Header = "IcmsPercentual" )]
        public Decimal IcmsPercentual { get; set; }

        [Column( Name = "IcmsValor", Header = "IcmsValor" )]
        public Decimal IcmsValor { get; set; }
        #endregion
        #region ICMS Credito

        /// <summary>
        /// The credit columns all default to 0, so items without an ICMS credit need no explicit
        /// values.
        /// </summary>
        [Column( Name = "BaseCalculoIcmsCredito", Header = "BaseCalculoIcmsCredito", Default = 0 )]
        public Decimal BaseCalculoIcmsCredito { get; set; }

        [Column( Name = "IcmsCreditoPercentual", Header = "IcmsCreditoPercentual", Default = 0 )]
        public Decimal IcmsCreditoPercentual { get; set; }

        [Column( Name = "IcmsCreditoValor", Header = "IcmsCreditoValor", Default = 0 )]
        public Decimal IcmsCreditoValor { get; set; }
        #endregion

        #region ICMS Reducao de Base de Cálculo

        /// <summary>
        /// Both the reduction rate and the resulting reduced amount are stored, and the class does
        /// not link them.
        /// </summary>
        [Column( Name = "ReducaoIcmsPercentual", Header = "ReducaoIcmsPercentual" )]
        public Decimal ReducaoIcmsPercentual { get; set; }

        [Column( Name = "ValorReducaoIcms", Header = "ValorReducaoIcms" )]
        public Decimal ValorReducaoIcms { get; set; }

        #endregion

        #region ICMS FCP

        /// <summary>
        /// The FCP rate and value default to 0 at the column level.
        /// </summary>
        [Column( Name = "FcpPercentual", Header = "FcpPercentual", Default = 0 )]
        public Decimal FcpPercentual { get; set; }

        [Column( Name = "FcpValor", Header = "FcpValor", Default = 0 )]
        public Decimal FcpValor { get; set; } 
        #endregion

        #region Base calculo e Icms ST

        /// <summary>
        /// The ICMS ST base, its reduction rate, the ST rate and the ST value are independent
        /// stored columns.
        /// </summary>
        [Column( Name = "BaseCalculoIcmsSt", Header = "BaseCalculoIcmsSt" )]
        public Decimal BaseCalculoIcmsSt { get; set; }

        [Column( Name = "ReducaoIcmsStPercentual", Header = "ReducaoIcmsStPercentual" )]
        public Decimal ReducaoIcmsStPercentual { get; set; }

        [Column( Name = "IcmsStPercentual", Header = "IcmsStPercentual" )]
        public Decimal IcmsStPercentual { get; set; }

        [Column( Name = "IcmsStValor", Header = "IcmsStValor" )]
        public Decimal IcmsStValor { get; set; }

        #endregion
        #region Icms ST CREDITO
        /// <summary>
        /// The ST credit rate and value default to 0, like the ICMS credit columns.
        /// </summary>
        [Column( Name = "IcmsStCreditoPercentual", Header = "IcmsStCreditoPercentual", Default = 0 )]
        public Decimal IcmsStCreditoPercentual { get; set; }

        [Column( Name = "IcmsStCreditoValor", Header = "IcmsStCreditoValor", Default = 0 )]
        public Decimal IcmsStCreditoValor { get; set; } 
        #endregion

        #region Informacoes de Substituicao Tributaria da Saida
        /// <summary>
        /// The ST collection mode is stored as an enum column alongside the MVA rate and pauta
        /// value used for outgoing substitution.
        /// </summary>
        [Column( Name = "ModalidadeSt", Header = "Modalidade Cobrança St Saida", Description = "Modalidade de Cobrança de Substituição Tributária Saída" )]
        public ModalidadeSt ModalidadeSt { get; set; }

        [Column( Name = "MvaPercentual", Header = "MvaPercentual" )]
        public Decimal MvaPercentual { get; set; }

        [Column( Name = "PautaValor", Header = "PautaValor" )]
        public Decimal PautaValor { get; set; }
        #endregion

        #region ICMS FCP ST

        /// <summary>
        /// The FCP ST rate and value default to 0.
        /// </summary>
        [Column( Name = "FcpStPercentual", Header = "FcpStPercentual", Default = 0 )]
        public Decimal FcpStPercentual { get; set; }

        [Column( Name = "FcpStValor", Header = "FcpStValor", Default = 0 )]
        public Decimal FcpStValor { get; set; }
        #endregion
        #region PIS

        /// <summary>
        /// PIS, COFINS and IPI each follow the same pattern: a CST reference, a base defaulting to
        /// 0, a rate and a stored value.
        /// </summary>
        [BelongsTo( Name = "cCstPis", ForeignKey = "cCstPis", Description = "Código do CST PIS" )]
        public EfdCstPisVO CstPis { get; set; }

        [Column( Name = "BaseCalculoPis", Header = "BaseCalculoPis", Default = 0 )]
        public Decimal BaseCalculoPis { get; set; }

        [Column( Name = "PisPercentual", Header = "PisPercentual" )]
        public Decimal PisPercentual { get; set; }

        [Column( Name = "PisValor", Header = "PisValor" )]
        public Decimal PisValor { get; set; }

        #endregion
        #region Cofins

        [BelongsTo( Name = "cCstCofins", ForeignKey = "cCstCofins", Description = "Código do CST COFINS" )]
        public EfdCstCofinsVO CstCofins { get; set; }

        [Column( Name = "BaseCalculoCofins", Header = "BaseCalculoCofins", Default = 0 )]
        public Decimal BaseCalculoCofins { get; set; }

        [Column( Name = "CofinsPercentual", Header = "CofinsPercentual" )]
        public Decimal CofinsPercentual { get; set; }

        [Column( Name = "CofinsValor", Header = "CofinsValor" )]
        public Decimal CofinsValor { get; set; }

        #endregion
        #region Ipi

        [BelongsTo( Name = "cCstIpi", ForeignKey = "cCstIpi", Description = "Código do CST IPI" )]
        public EfdCstIpiVO CstIpi { get; set; }

        [Column( Name = "BaseCalculoIpi", Header = "BaseCalculoIpi", Default = 0 )]
        public Decimal BaseCalculoIpi { get; set; }

        [Column( Name = "IpiPercentual", Header = "IpiPercentual" )]
        public Decimal IpiPercentual { get; set; }

        [Column( Name = "IpiValor", Header = "IpiValor" )]
        public Decimal IpiValor { get; set; }

        #endregion

        #endregion
        #region Cotabil

        /// <summary>
        /// The optional ledger account for the item; IsNullable allows items without one.
        /// </summary>
        [BelongsTo( Name = "cContaContabil", ForeignKey = "cContaContabil", IsNullable = true )]
        public ContaContabilVO ContaContabil { get; set; }

        #endregion
        #region Imposto Aproximado

        /// <summary>
        /// The approximate tax total defaults to 0. Observacao below allows up to 500 characters
        /// and may be null.
        /// </summary>
        [Column( Name = "TotalImpostoAproximado", Header = "TotalImpostoAproximado", Default = 0 )]
        public Decimal TotalImpostoAproximado { get; set; }

        [Column( Name = "Observacao", Header = "Observacao", Length = 500, IsNullable = true )]
        public String Observacao { get; set; }

        #endregion

        #region Venda Importada
        /// <summary>
        /// Every column in this block is nullable, so ordinary items leave the imported-sale data
        /// empty.
        /// </summary>
        [Column( Name = "VendaImportada", Header = "Venda Importada", Length = 500, IsNullable = true )]
        public String VendaImportada { get; set; }
        [Column( Name = "DataHoraVendaImportada", Header = "D/H Alteração", IsNullable = true, IsOnlyDatePart = false )]
        public DateTime? DataHoraVendaImportada { get; set; }
        /// <summary>
        /// Column cUsuarioVendaImportada references the user table through its cUsuario key.
        /// </summary>
        [BelongsTo( Name = "cUsuarioVendaImportada", ForeignKey = "cUsuario", IsNullable = true )]
        public UsuarioVO UsuarioVendaImportada { get; set; }
        /// <summary>
        /// Typed Double?, the same type as the item's own Id.
        /// </summary>
        [Column( Name = "PedidoItem", Header = "Pedido Item", IsNullable = true )]
        public Double? PedidoItem { get; set; }

        #endregion
        #region Peso
        /// <summary>
        /// The weight keeps three decimal places and defaults to 0.
        /// </summary>
        [Column( Name = "Peso", Header = "Peso", Scale = 3, Default = 0 )]
        public Decimal Peso { get; set; } 
        #endregion
    }

    /// <summary>
    /// Adds no members of its own; it inherits all mapped properties and is pointed at a view, with
    /// the SQL resource named in the attribute, while also declaring IPersisted and IManagedEntity.
    /// </summary>
    [Table( Name = "VwOpr_NotaFiscalPropriaItem", Description = "View de Notas Fiscais de Fornecedor", IsView = true, Resource = "View.VwOpr_NotaFiscalPropriaItem.sql" )]
    public class NotaFiscalPropriaItemVW : NotaFiscalPropriaItemVO, IPersisted, IManagedEntity
    {
    }
}
