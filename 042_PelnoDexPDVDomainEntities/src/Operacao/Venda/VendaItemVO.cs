/*
 * Maps one line of a sale to the TbOpr_VendaItem table through the data framework's attributes,
 * and VendaItemVW reads the same columns from a view with extra totals. The item holds the
 * product's data as of the sale: GTIN, description, unit, prices, wholesale rule, discount limits
 * and fiscal codes, with the Produto link kept alongside. Discounts and surcharges are kept twice,
 * once as the item's own value and percentage and once as its share of an amount given on the
 * whole sale. Nothing here computes prices or taxes, so callers fill every amount; only
 * ImpostoAproximadoValor and DefaultText are derived.
 */
using PelnoDex.PDV.Domain.Contracts;
using System;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using System.Data;
using PelnoDex.PDV.Domain.Enums;
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    /// <summary>
    /// VendaItemVW inherits every column mapping declared below and reads them from its view
    /// instead of this table.
    /// </summary>
    [Table(Name = "TbOpr_VendaItem", Description = "Itens de Venda")]
    public class VendaItemVO : PdvEntity
    {
        /// <summary>
        /// Mapped as an incremental key, and the protected setter keeps outside code from assigning
        /// it, so a new item has a null Id until the framework or a subclass sets it.
        /// </summary>
        [Column(Name = "cVendaItem", Header = "Item", IsNullable = false), IncrementalKey]
        public int? Id { get; protected set; }

        /// <summary>
        /// Required and marked as a composite key part, so an item cannot be stored without its
        /// sale and is identified by the sale together with Id; it is loaded eagerly with the item.
        /// </summary>
        [BelongsTo(Name = "cVenda", ForeignKey = "cVenda", IsNullable = false, Lazy = false), CompositeKeyPart]
        public VendaVO Venda { get; set; }

        /// <summary>
        /// Nullable, unlike Venda, so an item can exist without a linked product; the copied Ean,
        /// Descricao and Unidade columns still describe it then.
        /// </summary>
        [BelongsTo(Name = "cProduto", ForeignKey = "cProduto", Header = "Produto", IsNullable = true, Lazy = false)]
        public ProdutoVO Produto { get; set; }

        /// <summary>
        /// Fourteen characters holds the longest GTIN form; the column is required, so it must be
        /// filled even when Produto is null.
        /// </summary>
        [Column(Name = "Ean", Header = "GTIN", Description = "GTIN/EAN do Produto", Length = 14, IsNullable = false)]
        public string Ean { get; set; }

        /// <summary>
        /// Required, up to 120 characters; it is also the second half of DefaultText.
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Length = 120, IsNullable = false)]
        public string Descricao { get; set; }

        [Column(Name = "Unidade", Header = "Unidade", Length = 2)]
        public string Unidade { get; set; }

        /// <summary>
        /// The product's regular price kept next to PrecoVenda; the view multiplies it by
        /// Quantidade to give PrecoTotalNaoPromocional, according to that column's header.
        /// </summary>
        [Column(Name = "PrecoNaoPromocional", Header = "Preço Venda não Promocional")]
        public decimal PrecoNaoPromocional { get; set; }

        /// <summary>
        /// Preço Venda da Embalagem no ato da Venda
        /// </summary>
        [Column(Name = "PrecoVenda",
            Header = "Pr. Venda",
            Description = "Preço de Atendimento da Embalagem do Produto")]
        public decimal PrecoVenda { get; set; }

        /// <summary>
        /// Preço Atacado da Embalagem no ato da Venda
        /// </summary>
        [Column(Name = "PrecoAtacado",
            Header = "Pr. Atacado",
            Description = "Preço de Atacado da Embalagem do Produto")]
        public decimal PrecoAtacado { get; set; }

        /// <summary>
        /// Quantidade Atacado da Embalagem no ato da Venda
        /// </summary>
        [Column(Name = "QuantidadeAtacado",
            Header = "Qtde. Atacado",
            Description = "Quantidade de Atacado da Embalagem do Produto")]
        public decimal QuantidadeAtacado { get; set; }

        /// <summary>
        /// Preço preenchido no ato da Venda
        /// </summary>
        [Column(Name = "Preco",
            Header = "Preço",
            Description = "Preço Venda utilizado no ato da Venda")]
        public decimal Preco { get; set; }

        /// <summary>
        /// Tipo do Preço utilizado
        /// </summary>
        [Column(Name = "TipoPreco",
            Header = "Tipo Preço",
            Default = TipoPrecoEnum.PrecoVenda)]
        public TipoPrecoEnum TipoPreco { get; set; }

        /// <summary>
        /// Quantidade de embalagens do produto
        /// </summary>
        [Column(Name = "Quantidade",
            Header = "Qtde",
            Description = "Quantidade de Embalagens do Produto")]
        public decimal Quantidade { get; set; }

        /// <summary>
        /// Stored, not derived: nothing in this class multiplies Preco by Quantidade, so code that
        /// changes either must update this too, for example Preco 4.00 and Quantidade 2.5 give
        /// 10.00.
        /// </summary>
        [Column(Name = "PrecoTotal",
            Header = "Preço Total",
            Description = "Preço Total do Item (Preco * Quantidade)")]
        public decimal PrecoTotal { get; set; }

        /// <summary>
        /// Upper limit for DescontoPercentual; VendaItemVW subtracts the applied percentage from it
        /// to report how much is left.
        /// </summary>
        [Column(Name = "DescontoMaximoPercentual",
            Header = "Desconto Máximo (%)")]
        public decimal DescontoMaximoPercentual { get; set; }

        /// <summary>
        /// The class does not check this flag, so refusing a discount when it is false is left to
        /// the caller.
        /// </summary>
        [Column(Name = "IsPermiteDescontoNaVenda",
            Header = "Permite Desconto na Venda?")]
        public bool IsPermiteDescontoNaVenda { get; set; }

        /// <summary>
        /// The value and the percentage of the item's own discount are separate columns, and
        /// nothing here keeps them in step; a 10 percent discount on a line worth 10.00 would be
        /// stored as 1.00 and 10 by the caller.
        /// </summary>
        [Column(Name = "DescontoValor",
            Header = "Desconto($)",
            Description = "Desconto valor sobre o Preço de Venda da Embalagem do Produto")]
        public decimal DescontoValor { get; set; }

        [Column(Name = "DescontoPercentual",
            Header = "Desconto(%)",
            Description = "Desconto percentual sobre o Preço de Venda da Embalagem do Produto")]
        public decimal DescontoPercentual { get; set; }

        /// <summary>
        /// The item's share of a discount given on the whole sale, kept apart from the item's own
        /// discount; the view's net total subtracts both.
        /// </summary>
        [Column(Name = "DescontoValorRateioVenda",
            Header = "Desconto($) Rateio Venda",
            Description = "Desconto rateio percentual sobre o desconto da Venda")]
        public decimal DescontoValorRateioVenda { get; set; }

        [Column(Name = "DescontoPercRateioVenda",
            Header = "Desconto(%)",
            Description = "Desconto rateio valor sobre o desconto da Venda")]
        public decimal DescontoPercentualRateioVenda  { get; set; }

        /// <summary>
        /// The same value and percentage pair as the discount, but for a surcharge on the item; the
        /// view's net total adds it.
        /// </summary>
        [Column(Name = "AcrescimoValor",
            Header = "Acréscimo($)",
            Description = "Acréscimo valor sobre o Preço de Venda da Embalagem do Produto")]
        public decimal AcrescimoValor { get; set; }

        [Column(Name = "AcrescimoPercentual",
            Header = "Acréscimo(%)",
            Description = "Acréscimo percentual sobre o Preço de Venda da Embalagem do Produto")]
        public decimal AcrescimoPercentual { get; set; }

        /// <summary>
        /// The item's share of a surcharge given on the whole sale; the view's net total adds it
        /// together with AcrescimoValor.
        /// </summary>
        [Column(Name = "AcrescimoValorRateioVenda",
            Header = "Acrescimo($) Rateio Venda",
            Description = "Acréscimo rateio percentual sobre o acréscimo da Venda")]
        public decimal AcrescimoValorRateioVenda { get; set; }

        [Column(Name = "AcrescimoPercRateioVenda",
            Header = "Acrescimo(%)",
            Description = "Acréscimo rateio valor sobre o acréscimo da Venda")]
        public decimal AcrescimoPercentualRateioVenda { get; set; }

        /// <summary>
        /// Freight percentage and value are stored separately, and neither appears in the net total
        /// formula given in the view's header.
        /// </summary>
        [Column(Name = "FretePercentual",
            Header = "Frete(%)")]
        public decimal FretePercentual { get; set; }

        [Column(Name = "FreteValor",
            Header = "Frete($)")]
        public decimal FreteValor { get; set; }

        /// <summary>
        /// The fiscal codes from here through Origem are required text columns with maximum lengths
        /// of 8, 9, 4 and 1, held on the item as they were at the sale.
        /// </summary>
        [Column(Name = "NCM",
            Header = "NCM",
            Length = 8,
            IsNullable = false)]
        public string Ncm { get; set; }

        [Column(Name = "Cest",
            Header = "NCM",
            Length = 9,
            IsNullable = false)]
        public string Cest { get; set; }

        [Column(Name = "Cfop",
            Header = "CFOP",
            Length = 4,
            IsNullable = false)]
        public string Cfop { get; set; }

        [Column(Name = "Origem",
            Header = "Origem",
            Length = 1,
            IsNullable = false)]
        public string Origem { get; set; }

        /// <summary>
        /// Required text of up to 7 characters, stored next to the ECF ICMS rate text that follows.
        /// </summary>
        [Column(Name = "TotalizadorParcial",
            Header = "Totalizador Parcial",
            Length = 7,
            IsNullable = false)]
        public string TotalizadorParcial { get; set; }

        [Column(Name = "IcmsAliquotaEcf",
            Header = "Alíquota ICMS ECF",
            Length = 6)]
        public string IcmsAliquotaEcf { get; set; }

        [Column(Name = "IcmsCst",
            Header = "CST ICMS",
            Length = 3)]
        public string IcmsCst { get; set; }

        /// <summary>
        /// Stored per item only; no calculation in this class applies it, and the PIS and COFINS
        /// bases below are stored already computed.
        /// </summary>
        [Column(Name = "ExcluirIcmsDaBaseCalculoPisCofins",
            Header = "Excluir Icms da Base de Calculo do Pis e Cofins?")]
        public bool ExcluirIcmsDaBaseCalculoPisCofins { get; set; }

        /// <summary>
        /// ICMS rate, base reduction, base and value are all separate stored amounts; none is
        /// derived from another here.
        /// </summary>
        [Column(Name = "IcmsAliquota",
            Header = "Alíquota ICMS")]
        public decimal IcmsAliquota { get; set; }

        [Column(Name = "IcmsReducaoBaseCalculo",
            Header = "Redução Base Calculo ICMS")]
        public decimal IcmsReducaoBaseCalculo { get; set; }

        [Column(Name = "IcmsValorBaseCalculo",
            Header = "Valor Base Calculo ICMS")]
        public decimal IcmsValorBaseCalculo { get; set; }

        [Column(Name = "IcmsValor",
            Header = "Valor ICMS")]
        public decimal IcmsValor { get; set; }

        /// <summary>
        /// The ICMS credit base, percentage and value are likewise stored as given, with no
        /// relation enforced between them.
        /// </summary>
        [Column(Name = "IcmsCreditoBaseCalculoValor",
            Header = "Base Calculo Credito ICMS")]
        public decimal IcmsCreditoBaseCalculoValor { get; set; }

        [Column(Name = "IcmsCreditoPercentual",
            Header = "Percentual Credito IMCS")]
        public decimal IcmsCreditoPercentual { get; set; }

        [Column(Name = "IcmsCreditoValor",
            Header = "Valor ICMS Credito")]
        public decimal IcmsCreditoValor { get; set; }

        /// <summary>
        /// PIS and COFINS each keep a two-character CST plus rate, base and value, all filled by
        /// callers.
        /// </summary>
        [Column(Name = "PisCst",
            Header = "CST PIS",
            Length = 2)]
        public string PisCst { get; set; }

        [Column(Name = "PisAliquota",
            Header = "Alíquota PIS")]
        public decimal PisAliquota { get; set; }

        [Column(Name = "PisValorBaseCalculo",
            Header = "Valor Base Calculo PIS")]
        public decimal PisValorBaseCalculo { get; set; }

        [Column(Name = "PisValor",
            Header = "Valor PIS")]
        public decimal PisValor { get; set; }

        [Column(Name = "CofinsCst",
            Header = "CST COFINS",
            Length = 2)]
        public string CofinsCst { get; set; }

        [Column(Name = "CofinsAliquota",
            Header = "Alíquota COFINS")]
        public decimal CofinsAliquota { get; set; }

        [Column(Name = "CofinsValorBaseCalculo",
            Header = "Valor Base Calculo COFINS")]
        public decimal CofinsValorBaseCalculo { get; set; }

        [Column(Name = "CofinsValor",
            Header = "Valor COFINS")]
        public decimal CofinsValor { get; set; }

        /// <summary>
        /// The three approximate-tax rates share one base, ImpostoAproximadoValorBaseCalculo, while
        /// each level keeps its own value; ImpostoAproximadoValor below adds the three values.
        /// </summary>
        [Column(Name = "ImpostoAproxFederalAliquota",
            Header = "Alíquota Imposto Federal")]
        public decimal ImpostoAproximadoFederalAliquota { get; set; }

        [Column(Name = "ImpostoAproxEstadualAliquota",
            Header = "Alíquota Imposto Estadual")]
        public decimal ImpostoAproximadoEstadualAliquota { get; set; }

        [Column(Name = "ImpostoAproxMunicipalAliquota",
            Header = "Alíquota Imposto Municipal")]
        public decimal ImpostoAproximadoMunicipalAliquota { get; set; }

        [Column(Name = "ImpostoAproxValorBaseCalculo",
            Header = "Valor Base Calculo Impostos Aproximado")]
        public decimal ImpostoAproximadoValorBaseCalculo { get; set; }

        [Column(Name = "ImpostoAproxFederalValor",
            Header = "Valor Imposto Federal Aproximado")]
        public decimal ImpostoAproximadoFederalValor { get; set; }

        [Column(Name = "ImpostoAproxEstadualValor",
            Header = "Valor Imposto Estadual Aproximado")]
        public decimal ImpostoAproximadoEstadualValor { get; set; }

        [Column(Name = "ImpostoAproxMunicipalValor",
            Header = "Valor Imposto Municipal Aproximado")]
        public decimal ImpostoAproximadoMunicipalValor { get; set; }

        /// <summary>
        /// Soma dos valores aproximados de impostos do item
        /// </summary>
        public decimal ImpostoAproximadoValor { get => ImpostoAproximadoFederalValor + ImpostoAproximadoEstadualValor + ImpostoAproximadoMunicipalValor; }

        /// <summary>
        /// ANP product code and description, optional text columns of 9 and 95 characters.
        /// </summary>
        [Column(Name = "cProdutoANP",
            Header = "Código de produto da ANP",
            Length = 9)]
        public string ProdutoANP { get; set; }

        [Column(Name = "DescProdutoANP",
            Header = "Descrição do produto conforme ANP",
            Length = 95)]
        public string DescProdutoANP { get; set; }

        /// <summary>
        /// Cancelado, DataHoraCancelamento and UsuarioCancelamento are separate columns, and
        /// nothing here sets them together, so callers must keep them consistent.
        /// </summary>
        [Column(Name = "Cancelado",
            Header = "Cancelado?")]
        public bool Cancelado { get; set; }

        /// <summary>
        /// Nullable, and the full date and time are stored because IsOnlyDatePart is false.
        /// </summary>
        [Column(Name = "DataHoraCancelamento",
                    Header = "Data/Hora Cancelamento",
                    DbType = DbType.DateTime,
                    IsOnlyDatePart = false,
                    IsNullable = true)]
        public DateTime? DataHoraCancelamento { get; set; }

        [Column(Name = "UsuarioCancelamento",
            Header = "Usuário Cancelamento",
            Length = 60,
            IsNullable = true)]
        public string UsuarioCancelamento { get; set; }

        /// <summary>
        /// Optional link to a price table, loaded eagerly with the item.
        /// </summary>
        [BelongsTo(Name = "cTabelaPreco", ForeignKey = "cTabelaPreco", IsNullable = true, Lazy = false)]
        public TabelaPrecoVO TabelaPreco { get; set; }

        #region [ Rastreabilidade ]

        /// <summary>
        /// ID do Atendimento (Comanda ou REST)
        /// </summary>
        [Column(Name = "AtendimentoIdOrigem",
            Header = "Atendimento Origem",
            IsNullable = true)]
        public double? AtendimentoIdOrigem { get; set; }

        /// <summary>
        /// ID do Item do Atendimento (Comanda ou REST)
        /// </summary>
        [Column(Name = "ItemIdOrigem",
            Header = "Item Origem",
            IsNullable = true)]
        public int? ItemIdOrigem { get; set; }

        /// <summary>
        /// ID da comanda
        /// </summary>
        [Column(Name = "ComandaIdOrigem",
            Header = "Comanda Origem",
            IsNullable = true)]
        public double? ComandaIdOrigem { get; set; }

        /// <summary>
        /// ID do Vendedor 
        /// </summary>
        [Column(Name = "VendedorIdOrigem",
            Header = "Vendedor Origem",
            IsNullable = true)]
        public double? VendedorIdOrigem { get; set; }

        /// <summary>
        /// ID do Ponto da Venda
        /// </summary>
        [Column(Name = "PontoVendaIdOrigem",
            Header = "Ponto Venda Origem",
            IsNullable = true)]
        public double? PontoVendaIdOrigem { get; set; }

        /// <summary>
        /// ID do Pedido de Mesa (Atendimento Restaurante)
        /// </summary>
        [Column(Name = "AtendimentoMesaPedidoIdOrigem",
            Header = "Pedido Mesa Origem",
            IsNullable = true)]
        public double? AtendimentoMesaPedidoIdOrigem { get; set; }

        /// <summary>
        /// Stores date and time together; like every origin field in this region it is nullable, so
        /// an item without an outside origin leaves them null.
        /// </summary>
        [Column(Name = "DataHoraOrigem",
            Header = "Data/Hora Origem",
            IsNullable = true,
            DbType = DbType.DateTime,
            IsOnlyDatePart = false)]
        public DateTime? DataHoraOrigem { get; set; }
        #endregion

        #region [ Produto Principal ]

        /// <summary>
        /// Kept as a bare id rather than a BelongsTo link, so no product is loaded with it and this
        /// mapping declares no relation for it.
        /// </summary>
        [Column(Name = "cProdutoPrincipal", Header = "Produto Principal ID", IsNullable = true)]
        public double? ProdutoPrincipalId { get; set; }

        #endregion

        /// <summary>
        /// Observações do item
        /// </summary>
        [Column(Name = "Observacao", Header = "Observação",
            IsNullable = true, Length = 600)]
        public string Observacao { get; set; }

        #region [ NFC-e - Produtos Tributáveis ]

        /// <summary>
        /// Taxable GTIN and unit for the NFC-e, held apart from Ean and Unidade so the taxable form
        /// can differ from the sale form.
        /// </summary>
        [Column(Name = "EanTributavel",
            Length = 14)]
        public string EanTributavel { get; set; }

        [Column(Name = "UnidadeTributavel",
            Length = 2)]
        public string UnidadeTributavel { get; set; }

        /// <summary>
        /// Nullable, unlike Quantidade and Preco, so code that reads this and the next value must
        /// handle null.
        /// </summary>
        [Column(Name = "QuantidadeTributavel")]
        public decimal? QuantidadeTributavel { get; set; }

        [Column(Name = "PrecoUnitarioTributavel")]
        public decimal? PrecoUnitarioTributavel { get; set; }
        #endregion

        #region [ NFCe - Nota Fiscal Produto ]

        /// <summary>
        /// A plain id with no relation declared, so nothing is loaded with it.
        /// </summary>
        [Column(Name = "cProdutoNotaFiscal")]
        public double? ProdutoNotaFiscalId { get; set; }

        #endregion

        /// <summary>
        /// Stored per item next to PrecoNaoPromocional and PromocaoId; the class does not use it in
        /// any calculation.
        /// </summary>
        [Column(Name = "IsPromocaoAtiva", Header = "Está com Promoção Ativa?")]
        public bool IsPromocaoAtiva { get; set; }

        #region [ E-Pharma ]

        /// <summary>
        /// Vendido como E-Pharma ou é E-Pharma?
        /// </summary>
        [Column(Name = "IsEpharma", Header = "É e-Pharma?")]
        public bool IsEpharma { get; set; }
        #endregion

        #region [ Promocao ]

        /// <summary>
        /// ID da Promoção
        /// </summary>
        [Column(Name = "cPromocao",
            Header = "ID da Promoção", IsNullable = true)]
        public double? PromocaoId { get; set; }

        #endregion

        #region [ Scanntech ]

        /// <summary>
        /// ID Promoção Scanntech
        /// </summary>
        [Column(Name = "ScanntechPromocaoId",
            Header = "Promoção Scanntech - ID",
            IsNullable = true)]
        public double? ScanntechPromocaoId { get; set; }

        /// <summary>
        /// ID Item Promoção Scanntech
        /// </summary>
        [Column(Name = "ScanntechPromocaoItem",
            Header = "Promoção Scanntech - Item",
            IsNullable = true)]
        public double? ScanntechPromocaoItem { get; set; }

        /// <summary>
        /// Tipo da Promoção Scanntech
        /// </summary>
        [Column(Name = "ScanntechPromocaoTipo",
            Header = "Promoção Scanntech - Tipo",
            IsNullable = true)]
        public int? ScanntechPromocaoTipo { get; set; }

        /// <summary>
        /// Quantidade da Promoção Scanntech
        /// </summary>
        [Column(Name = "ScanntechPromocaoQtd",
            Header = "Promoção Scanntech - Quantidade",
            IsNullable = true)]
        public int? ScanntechPromocaoQuantidade { get; set; }

        #endregion

        /// <summary>
        /// A per-item flag that nothing in this class reads.
        /// </summary>
        [Column(Name = "IsComandaIndividual", Header = "Comanda Individual?")]
        public bool IsComandaIndividual { get; set; }

        #region [ Serviço ]

        /// <summary>
        /// Marks the item as a service; no member here behaves differently because of it.
        /// </summary>
        [Column(Name = "IsServico", Header = "É Serviço?")]
        public bool IsServico { get; set; }
        #endregion

        /// <summary>
        /// Nullable Id prints as an empty string when it has no value, so an unsaved item shows " -
        /// " followed by its description, while Id 3 with Descricao "ARROZ" gives "3 - ARROZ".
        /// </summary>
        public override string DefaultText => Id.ToString() + " - " + Descricao;
    }
}
