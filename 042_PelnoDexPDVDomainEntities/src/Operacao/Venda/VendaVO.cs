/*
 * Describes the header of one sale. It holds references to operator, seller, cash register,
 * register opening, client and operation. It also holds timestamps, cancellation data, fiscal
 * model, series and numbers, and links to pre-sale, DAV, comanda and delivery order. Then come the
 * many discount, surcharge, fee and freight amounts. VendaPagamentoVO and VendaReimpressaoVO point
 * back to it. Besides the mapped properties it adds two summed totals, a fiscal check on Modelo
 * and IsCupomFiscal, and a method that reports whether any sale- or payment-level discount,
 * surcharge or withdrawal is set.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Enums;
using System;
using System.Data;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "TbOpr_Venda", Description = "Vendas")]
    public class VendaVO : PdvEntity
    {
        #region Referencias

        /// <summary>
        /// All six references are declared IsNullable = true, so none of operator, seller,
        /// register, client, operation or opening is required.
        /// </summary>
        [BelongsTo(Name = "cOperador", ForeignKey = "cOperador", Header = "Operador",
                   IsNullable = true, Lazy = false)]
        public OperadorVO Operador { get; set; }

        [BelongsTo(Name = "cVendedor", ForeignKey = "cVendedor", Header = "Vendedor",
                   IsNullable = true, Lazy = false)]
        public VendedorVO Vendedor { get; set; }

        [BelongsTo(Name = "cRegistradora", ForeignKey = "cRegistradora", Header = "Registradora",
                   IsNullable = true, Lazy = false)]
        public FinanceiroRegistradoraVO Registradora { get; set; }

        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", Header = "Cliente",
                   IsNullable = true, Lazy = false)]
        public ClienteVO Cliente { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", 
                   Header = "Operação", IsNullable = true, Lazy = false)]
        public Entities.Operacao.Generic.OperacaoVO Operacao { get; set; }

        /// <summary>
        /// Refers to a FinanceiroRegistradoraAberturaVO through cRegistradoraAbertura, separately
        /// from the Registradora reference.
        /// </summary>
        [BelongsTo(Name = "cRegistradoraAbertura", ForeignKey = "cRegistradoraAbertura", Header = "Abertura", IsNullable = true, Lazy = false)]
        public FinanceiroRegistradoraAberturaVO RegistradoraAbertura { get; set; }

        #endregion

        #region Propriedades

        /// <summary>
        /// Incremental key with a protected setter, so callers outside this class and its
        /// subclasses cannot assign it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cVenda", Header = "Código")]
        public double? Id { get; protected set; }
        
        /// <summary>
        /// DataHora and DataMovimento are separate columns, and both keep their time part. The
        /// header labels DataMovimento as the ECF date.
        /// </summary>
        [Column(Name = "DataHora", Header = "Data/Hora", DbType = DbType.DateTime, IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        [Column(Name = "DataMovimento", Header = "Data ECF", DbType = DbType.DateTime, IsOnlyDatePart = false)]
        public DateTime DataMovimento { get; set; }

        /// <summary>
        /// The cancellation time, user and reason are all nullable. The user and the reason are
        /// each limited to 60 characters.
        /// </summary>
        [Column(Name = "DataHoraCancelamento", Header = "Data/Hora Cancelamento", DbType = DbType.DateTime, 
                IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraCancelamento { get; set; }

        [Column(Name = "UsuarioCancelamento", Header = "Usuário Cancelamento", Length = 60, IsNullable = true)]
        public string UsuarioCancelamento { get; set; }

        [Column(Name = "MotivoCancelamento", Header = "Motivo Cancelamento", Length = 60, IsNullable = true)]
        public string MotivoCancelamento { get; set; }

        [Column(Name = "EstadoCancelamento", Header = "Estado Cancelamento")]
        public int? EstadoCancelamento { get; set; }

        /// <summary>
        /// Observacoes and Falhas share the 600-character limit used by the other observation
        /// columns.
        /// </summary>
        [Column(Name = "Observacoes", Header = "Observações", Length = 600, IsNullable = true)]
        public string Observacoes { get; set; }

        [Column(Name = "Falhas", Header = "Falhas", Length = 600, IsNullable = true)]
        public string Falhas { get; set; }

        /// <summary>
        /// ValorTotal is stored as it is; no property here derives it from the discount, surcharge
        /// or fee fields below.
        /// </summary>
        [Column(Name = "ValorTotal", Header = "Valor Total")]
        public decimal ValorTotal { get; set; }

        /// <summary>
        /// Each discount, surcharge and freight pair keeps a value and a percentage in separate
        /// columns, and nothing in this class keeps the two in step.
        /// </summary>
        [Column(Name = "DescontoValor", Header = "Desconto($)")]
        public decimal DescontoValor { get; set; }

        [Column(Name = "DescontoPercentual", Header = "Desconto(%)")]
        public decimal DescontoPercentual { get; set; }

        [Column(Name = "AcrescimoValor", Header = "Acréscimo($)")]
        public decimal AcrescimoValor { get; set; }

        [Column(Name = "AcrescimoPercentual", Header = "Acréscimo(%)")]
        public decimal AcrescimoPercentual { get; set; }

        /// <summary>
        /// Product-level discounts and surcharges are stored apart from the sale-level ones above.
        /// They are summed with them in DescontoRealValorTotal and AcrescimoRealValorTotal.
        /// </summary>
        [Column(Name = "DescontoValorProdutos", Header = "Desconto($) Produtos")]
        public decimal DescontoValorProdutos { get; set; }

        /// <summary>
        /// The column is DescontoPercProdutos, shorter than the property name, as with
        /// AcrescimoPercProdutos.
        /// </summary>
        [Column(Name = "DescontoPercProdutos", Header = "Desconto(%) Produtos")]
        public decimal DescontoPercentualProdutos { get; set; }

        [Column(Name = "AcrescimoValorProdutos", Header = "Acréscimo($) Produtos")]
        public decimal AcrescimoValorProdutos { get; set; }

        [Column(Name = "AcrescimoPercProdutos", Header = "Acréscimo(%) Produtos")]
        public decimal AcrescimoPercentualProdutos { get; set; }

        [Column(Name = "FretePercentual", Header = "Frete(%)")]
        public decimal FretePercentual { get; set; }

        [Column(Name = "FreteValor", Header = "Frete($)")]
        public decimal FreteValor { get; set; }

        [Column(Name = "NumCOO", Header = "COO", IsNullable = true)]
        public int NumCOO { get; set; }

        [Column(Name = "NumCCF", Header = "CCF", IsNullable = true)]
        public int NumCCF { get; set; }

        /// <summary>
        /// NumeroSerie, Modelo and Serie are non-nullable, while ModeloInicial may be null. Serie
        /// holds at most 3 characters.
        /// </summary>
        [Column(Name = "NumeroSerie", Header = "Número de Série", IsNullable = false, Length = 20)]
        public string NumeroSerie { get; set; }

        [Column(Name = "ModeloInicial", Header = "Modelo Fiscal Inicial", IsNullable = true, Length = 20)]
        public string ModeloInicial { get; set; }

        /// <summary>
        /// IsFiscal compares this string with "55" and "65" exactly.
        /// </summary>
        [Column(Name = "Modelo", Header = "Modelo Fiscal", IsNullable = false, Length = 20)]
        public string Modelo { get; set; }

        [Column(Name = "Serie", Header = "Série Fiscal", IsNullable = false, Length = 3)]
        public string Serie { get; set; }

        [Column(Name = "NumeroNf", Header = "Número Fiscal")]
        public double? NumeroNf { get; set; }

        /// <summary>
        /// PreVendaId, DavId and ComandaId are plain nullable ids rather than BelongsTo references,
        /// so no related object is attached to the sale.
        /// </summary>
        [Column(Name = "cPreVenda", Header = "Pré-Venda", IsNullable = true)]
        public double? PreVendaId { get; set; }

        [Column(Name = "cDAV", Header = "DAV", IsNullable = true)]
        public double? DavId { get; set; }

        [Column(Name = "cComanda", Header = "Comanda", IsNullable = true)]
        public double? ComandaId { get; set; }

        /// <summary>
        /// The back-office bill (SAFE Conta) the sale closes; the PDV keeps no column for it, so
        /// it is set only by the caller that knows it.
        /// </summary>
        public double? ContaId { get; set; }

        [Column(Name = "cLocalizacaoComanda", Header = "Localização de Comanda", IsNullable = true)]
        public double? LocalizacaoComandaId { get; set; }

        [Column(Name = "cPontoVenda", Header = "Ponto de Venda", IsNullable = true)]
        public double? PontoVendaId { get; set; }

        [Column(Name = "cCanalVenda", Header = "Canal de Venda", IsNullable = true)]
        public double? CanalVendaId { get; set; }

        [Column(Name = "ChamadaSenhaAtendimento", Header = "Senha de Chamada", IsNullable = true)]
        public int? ChamadaSenhaAtendimento { get; set; }

        [Column(Name = "PreVendaObservacoes", Header = "Observações da Pré-Venda", Length = 600, IsNullable = true)]
        public string PreVendaObservacoes { get; set; }

        [Column(Name = "ComandaObservacoes", Header = "Observações de Comanda", Length = 600, IsNullable = true)]
        public string ComandaObservacoes { get; set; }

        [Column(Name = "NumeroNfModelo2SerieD", Header = "Número NF Modelo 2 Série D", IsNullable = true, Length = 10)]
        public string NumeroNfModelo2SerieD { get; set; }

        /// <summary>
        /// The column is named InfCpl, and the text is limited to 200 characters.
        /// </summary>
        [Column(Name = "InfCpl", Header = "Informações Complementares de interesse do Contribuinte", IsNullable = true,
               Length = 200)]
        public string InformacoesComplementares { get; set; }

        /// <summary>
        /// Estado and Tipo are enum columns with no Header given.
        /// </summary>
        [Column(Name = "Estado")]
        public VendaEstadoEnum Estado { get; set; }

        [Column(Name = "Tipo")]
        public VendaTipoEnum Tipo { get; set; }

        [Column(Name = "IsCupomFiscal", Header = "É Cupom Fiscal?")]
        public bool IsCupomFiscal { get; set; }
        
        /// <summary>
        /// The column name spells MD5 in capitals and holds up to 32 characters, the length of an
        /// MD5 hex digest.
        /// </summary>
        [Column(Name = "MD5ArquivoListaAutenticados", Header = "Md5 Lista de Arquivos Autenticados", IsNullable = true, Length = 32)]
        public string Md5ArquivoListaAutenticados { get; set; }

        /// <summary>
        /// Comprador and CompradorFone are optional and limited to 60 and 11 characters.
        /// </summary>
        [Column(Name = "Comprador", IsNullable = true, Length = 60)]
        public string Comprador { get; set; }

        [Column(Name = "CompradorFone", Header = "Fone do Comprador", IsNullable = true, Length = 11)]
        public string CompradorFone { get; set; }
        
        /// <summary>
        /// The payment-level discount, surcharge and withdrawal amounts are checked by
        /// ContemDescontoOuAcrescimo but left out of the two Real totals.
        /// </summary>
        [Column(Name = "DescontoPagamentoValor", Header = "Desconto Pagamento ($)")]
        public decimal DescontoPagamentoValor { get; set; }

        [Column(Name = "AcrescimoPagamentoValor", Header = "Acréscimo Pagamento ($)")]
        public decimal AcrescimoPagamentoValor { get; set; }

        [Column(Name = "SaquePagamentoValor", Header = "Saque Pagamento ($)")]
        public decimal SaquePagamentoValor { get; set; }

        /// <summary>
        /// Not part of DescontoRealValorTotal, and not checked by ContemDescontoOuAcrescimo.
        /// </summary>
        [Column(Name = "DescontoGeralPrecoAtacadoValor", Header = "Desconto Preço Atacado ($)")]
        public decimal DescontoGeralPrecoAtacadoValor { get; set; }

        /// <summary>
        /// The waiter fee, cover charge and delivery fee each keep a percentage and a value. None
        /// of them is read by the derived members or by ContemDescontoOuAcrescimo.
        /// </summary>
        [Column(Name = "TaxaGarcomPercentual", Header = "Taxa Garçom (%)")]
        public decimal TaxaGarcomPercentual { get; set; }

        [Column(Name = "TaxaGarcomValor", Header = "Taxa Garçom ($)")]
        public decimal TaxaGarcomValor { get; set; }

        [Column(Name = "CouvertArtisticoPercentual", Header = "Couvert Artístico (%)")]
        public decimal CouvertArtisticoPercentual { get; set; }

        [Column(Name = "CouvertArtisticoValor", Header = "Couvert Artístico ($)")]
        public decimal CouvertArtisticoValor { get; set; }

        [Column(Name = "TaxaEntregaPercentual", Header = "Taxa Entrega (%)")]
        public decimal TaxaEntregaPercentual { get; set; }

        [Column(Name = "TaxaEntregaValor", Header = "Taxa Entrega ($)")]
        public decimal TaxaEntregaValor { get; set; }

        [Column(Name = "IsPreVendaAlterada", Header = "Pré-Venda alterada?")]
        public bool IsPreVendaAlterada { get; set; }


        [Column(Name = "IdGestor", Header = "Venda/Atendimento ID Gestor", IsNullable = true)]
        public double? IdGestor { get; set; }

        [Column(Name = "EpharmaSubsidioValor", Header = "Valor subsídio e-Pharma")]
        public decimal EpharmaSubsidioValor { get; set; }

        [Column(Name = "ScanntechCaixaId", Header = "Caixa Scanntech", IsNullable = true)]
        public double? ScanntechCaixaId { get; set; }

        /// <summary>
        /// DeliveryPedidoId and DeliveryIdePedido are both nullable strings, kept in separate
        /// columns.
        /// </summary>
        [Column(Name = "DeliveryPedidoId", Header = "Pedido Delivery", IsNullable = true)]
        public string DeliveryPedidoId { get; set; }

        [Column(Name = "DeliveryIdePedido", Header = "Pedido de Delivery", IsNullable = true)]
        public string DeliveryIdePedido { get; set; }

        [Column(Name = "DeliveryData", Header = "Data Pedido de Delivery", IsNullable = true)]
        public DateTime? DeliveryData { get; set; }

        /// <summary>
        /// Kept as a nullable int code, not as an enum like Estado and Tipo.
        /// </summary>
        [Column(Name = "DeliveryProvider", Header="Provedor de Delivery ")]
        public int? DeliveryProvider { get; set; }

        [Column(Name = "DeliveryObservacoes", Header = "Observações de Delivery", Length = 600, IsNullable = true)]
        public string DeliveryObservacoes { get; set; }
        #endregion
        
        #region Sobrecargas

        /// <summary>
        /// Sums the sale-level and product-level discount values, for example 3.00 + 2.00 = 5.00.
        /// Percentages, DescontoPagamentoValor and DescontoGeralPrecoAtacadoValor are not added.
        /// </summary>
        public decimal DescontoRealValorTotal => DescontoValor + DescontoValorProdutos;

        /// <summary>
        /// Adds the sale-level and product-level surcharges, like the discount total above. The
        /// payment surcharge is not included.
        /// </summary>
        public decimal AcrescimoRealValorTotal => AcrescimoValor + AcrescimoValorProdutos;

        /// <summary>
        /// True when Modelo is exactly "55" or "65", or when IsCupomFiscal is set. A null Modelo,
        /// or one with spaces such as " 65", counts only through IsCupomFiscal.
        /// </summary>
        public bool IsFiscal => Modelo == "55" || Modelo == "65" || IsCupomFiscal;
        
        #endregion
        
        #region Construtores

        public VendaVO() : base() { }

        #endregion

        #region Métodos

        /// <summary>
        /// Tells whether any of five value fields differs from zero: sale discount, payment
        /// discount, sale surcharge, payment surcharge and withdrawal. Negative values count too.
        /// The product-level, percentage, freight and fee fields are not checked, so a sale with
        /// only DescontoValorProdutos = 2 returns false, while SaquePagamentoValor = 10 alone
        /// returns true.
        /// </summary>
        public bool ContemDescontoOuAcrescimo()
        {
            return this.DescontoValor != 0 || this.DescontoPagamentoValor != 0 ||
                   this.AcrescimoValor != 0 || this.AcrescimoPagamentoValor != 0 || this.SaquePagamentoValor != 0;
        }

        #endregion
    }
}
