/*
 * Maps one row of the TbOpr_Atendimento table to AtendimentoVO, a PelnoDexEntity whose Column and
 * BelongsTo attributes give each property its column name, length, default and nullability, and
 * link it to company, operation, seller, client, user and address records. Discount, surcharge,
 * other expenses and freight are each stored as a general value, product and service values,
 * percentages and final values. For each of these groups a read-only property sums the three
 * values and another expresses that sum as a percentage of ValorTotalBruto. Three columns marked
 * IsAppComputed and IsSubQuery name, through nameof, a method that builds a subquery tied to the
 * outer query's atendimento. DefaultTextExpressions returns Id and Empresa.Id, the two properties
 * marked as key parts.
 */
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Veiculo;
using PelnoDex.Domain.Enums.Atendimento;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Entities.Cadastro.Cliente;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
    /// <summary>
    /// Besides the Index flags on single properties, the class declares a named index over the
    /// origin PDV code, which also carries its own Index attribute below.
    /// </summary>
    [Table(Name = "TbOpr_Atendimento", Description = "Tabela de Atendimentos")]
    [NamedIndex(Name = "IDX_IdOrigemPDV_CUSTOM_INDEX", Fields = "IdOrigemPDV")]
    public class AtendimentoVO : PelnoDexEntity
    {
        /// <summary>
        /// Nullable until a value is assigned, here or through SetId; together with Empresa it
        /// forms the key pair that DefaultTextExpressions and the subquery correlations use.
        /// </summary>
        [IncrementalKey, Column(Name = "cAtendimento", Header = "Código", Description = "Código da Venda")]
        public double? Id { get; set; }

        /// <summary>
        /// Company key part, not nullable; each subquery method matches rows by a company id as
        /// well as by a record id, so two atendimentos with the same Id in different companies stay
        /// apart.
        /// </summary>
        [CompositeKeyPart, BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", IsNullable = false)]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// PrimeiroAnexoQuery matches attachments through this operation's Id and company rather
        /// than through the atendimento's own Id.
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false)]
        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// Free-text origin code of up to 100 characters, nullable and indexed.
        /// </summary>
        [Index, Column(Name = "IdOrigemPdv", Header = "Código Origem", IsNullable = true, Length = 100)]
        public string IdOrigemPdv { get; set; }

        [Column(Name = "Comprador", Header = "Comprador", IsNullable = true)]
        public string Comprador { get; set; }

        [Column(Name = "Fone", Header = "Fone", IsNullable = true)]
        public string Fone { get; set; }

        [Column(Name = "CpfCnpjIdentificacao", Header = "CpfCnpjIdentificacao", IsNullable = true)]
        public string CpfCnpjIdentificacao { get; set; }

        /// <summary>
        /// Vendedor and Cliente are the only references here marked Lazy = false; both are also
        /// declared not nullable.
        /// </summary>
        [BelongsTo(Name = "cVendedor", ForeignKey = "cVendedor", Description = "Código do Vendedor", IsNullable = false, Lazy = false)]
        public VendedorVO Vendedor { get; set; }

        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", Description = "Código do Cliente", IsNullable = false, Lazy = false)]
        public ClienteVO Cliente { get; set; }

        /// <summary>
        /// Full date and time of the atendimento; the time of day is also kept in the separate
        /// indexed Hora column.
        /// </summary>
        [Index, Column(Name = "DataHora", Header = "DataHora", Description = "Data / Hora do Atendimento", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        [Index, Column(Name = "Hora", Header = "Hora", Description = "Hora do Atendimento", IsNullable = true)]
        public TimeSpan Hora { get; set; }

        [Column(Name = "DataHoraAbertura", Header = "Data Hora Abertura", Description = "Data / Hora da Abertura do Atendimento", IsNullable = true, IsOnlyDatePart = false)]
        public DateTime DataHoraAbertura { get; set; }

        [Column(Name = "Observacoes", Header = "Observações", Description = "Observações do Atendimento", Length = 600, IsNullable = true)]
        public string Observacoes { get; set; }

        /// <summary>
        /// ValorTotalBruto is the divisor of all four percentage totals below, so a zero or
        /// negative value makes all of them return 0.
        /// </summary>
        [Column(Name = "ValorTotalBruto", Header = "Valor Total Bruto")]
        public decimal ValorTotalBruto { get; set; }

        /// <summary>
        /// Product and service parts of the gross and net totals default to 0; nothing in this
        /// class checks that they add up to the overall totals.
        /// </summary>
        [Column(Name = "ValorTotalBrutoProduto", Header = "Valor Total Bruto Produtos", Default = 0)]
        public decimal ValorTotalBrutoProduto { get; set; }

        [Column(Name = "ValorTotalBrutoServico", Header = "Valor Total Bruto Serviços", Default = 0)]
        public decimal ValorTotalBrutoServico { get; set; }

        [Column(Name = "ValorTotalLiquido", Header = "Valor Total Liquido")]
        public decimal ValorTotalLiquido { get; set; }

        [Column(Name = "ValorTotalLiquidoProduto", Header = "Valor Total Líquido Produtos", Default = 0)]
        public decimal ValorTotalLiquidoProduto { get; set; }

        [Column(Name = "ValorTotalLiquidoServico", Header = "Valor Total Líquido Serviços", Default = 0)]
        public decimal ValorTotalLiquidoServico { get; set; }

        /// <summary>
        /// Each adjustment group follows the same layout: a general value, service and product
        /// values, their percentages and final values; only the three plain values feed the
        /// computed totals.
        /// </summary>
        [Column(Name = "DescontoValor", Header = "Desconto(R$)")]
        public decimal DescontoValor { get; set; }

        [Column(Name = "DescontoServicoValorFinal", Header = "Desconto(R$)", Default = 0)]
        public decimal DescontoServicoValorFinal { get; set; }

        [Column(Name = "DescontoProdutoValorFinal", Header = "Desconto(R$)", Default = 0)]
        public decimal DescontoProdutoValorFinal { get; set; }

        [Column(Name = "DescontoPercentual", Header = "Desconto(%)")]
        public decimal DescontoPercentual { get; set; }

        [Column(Name = "DescontoServicoValor", Header = "Desconto Serviço(R$)", Default = 0)]
        public decimal DescontoServicoValor { get; set; }

        [Column(Name = "DescontoProdutoValor", Header = "Desconto Produto(R$)")]
        public decimal DescontoProdutoValor { get; set; }

        [Column(Name = "DescontoServicoPercentual", Header = "Desconto Serviço(%)", Default = 0)]
        public decimal DescontoServicoPercentual { get; set; }

        [Column(Name = "DescontoProdutoPercentual", Header = "Desconto Produto(%)")]
        public decimal DescontoProdutoPercentual { get; set; }

        /// <summary>
        /// Not mapped to a column. It adds the general, product and service discount values; the
        /// ValorFinal and percentage fields are not part of it. Example: 10 + 5 + 5 gives 20.
        /// </summary>
        public decimal DescontoValorTotal => DescontoValor + DescontoProdutoValor + DescontoServicoValor;

        /// <summary>
        /// Share of the gross total taken by DescontoValorTotal, in percent. Example: a discount
        /// total of 20 on a ValorTotalBruto of 200 gives 20 * 100 / 200 = 10.
        /// </summary>
        public decimal DescontoPercentualTotal
        {
            get
            {
                // The guard keeps a zero gross total from reaching the division, where decimal
                // division by zero would throw; negative totals also fall through to 0.
                if(this.ValorTotalBruto > 0)
                {
                    return this.DescontoValorTotal * 100 / this.ValorTotalBruto;
                }

                return 0;
            }
        }

        /// <summary>
        /// Same sum as DescontoValorTotal but without the general DescontoValor, so it covers only
        /// the product and service discounts.
        /// </summary>
        public decimal DescontoServicoProdutoValor => DescontoProdutoValor + DescontoServicoValor;

        /// <summary>
        /// Surcharge group, laid out like the discount group; AcrescimoValorTotal sums its three
        /// plain values.
        /// </summary>
        [Column(Name = "AcrescimoValor", Header = "Acréscimo(R$)")]
        public decimal AcrescimoValor { get; set; }

        [Column(Name = "AcrescimoServicoValorFinal", Header = "Acréscimo Serviço Final(R$)", Default = 0)]
        public decimal AcrescimoServicoValorFinal { get; set; }

        [Column(Name = "AcrescimoProdutoValorFinal", Header = "Acréscimo Produto Final(R$)", Default = 0)]
        public decimal AcrescimoProdutoValorFinal { get; set; }

        [Column(Name = "AcrescimoPercentual", Header = "Acréscimo(%)")]
        public decimal AcrescimoPercentual { get; set; }

        [Column(Name = "AcrescimoServicoValor", Header = "Acréscimo Serviço(R$)", Default = 0)]
        public decimal AcrescimoServicoValor { get; set; }

        [Column(Name = "AcrescimoProdutoValor", Header = "Acréscimo Produto(R$)")]
        public decimal AcrescimoProdutoValor { get; set; }

        [Column(Name = "AcrescimoServicoPercentual", Header = "Acréscimo Serviço(%)", Default = 0)]
        public decimal AcrescimoServicoPercentual { get; set; }

        [Column(Name = "AcrescimoProdutoPercentual", Header = "Acréscimo Produto(%)")]
        public decimal AcrescimoProdutoPercentual { get; set; }

        /// <summary>
        /// Waiter fee, cover charge and delivery fee each keep a percentage and a value pair; none
        /// of them enters any computed total in this class.
        /// </summary>
        [Column(Name = "TaxaGarcomPercentual", Header = "Taxa Garçom(%)", IsNullable = true)]
        public decimal TaxaGarcomPercentual{ get; set; }

        [Column(Name = "TaxaGarcomValor", Header = "Taxa Garçom($)", IsNullable = true)]
        public decimal TaxaGarcomValor{ get; set; }

        [Column(Name = "CouvertArtisticoPercentual", Header = "Couvert Artístico(%)", IsNullable = true)]
        public decimal CouvertArtisticoPercentual{ get; set; }

        [Column(Name = "CouvertArtisticoValor", Header = "Couvert Artístico($)", IsNullable = true)]
        public decimal CouvertArtisticoValor{ get; set; }

        [Column(Name = "TaxaEntregaPercentual", Header = "Taxa Entrega(%)", IsNullable = true)]
        public decimal TaxaEntregaPercentual{ get; set; }

        [Column(Name = "TaxaEntregaValor", Header = "Taxa Entrega($)", IsNullable = true)]
        public decimal TaxaEntregaValor{ get; set; }

        /// <summary>
        /// Blocked flag, false unless set.
        /// </summary>
        [Column(Name = "IsBloqueado", Header = "Atendimento Bloqueado", Default = false)]
        public bool IsBloqueado { get; set; }

        /// <summary>
        /// Adds the general, product and service surcharge values. Example: 4 + 3 + 3 gives 10.
        /// </summary>
        public decimal AcrescimoValorTotal => AcrescimoValor + AcrescimoProdutoValor + AcrescimoServicoValor;

        /// <summary>
        /// Surcharge total as a percentage of ValorTotalBruto. Example: 10 on a gross total of 250
        /// gives 10 * 100 / 250 = 4.
        /// </summary>
        public decimal AcrescimoPercentualTotal
        {
            get
            {
                // Same guard as the discount percentage: a gross total of 0 or less returns 0
                // instead of dividing.
                if(this.ValorTotalBruto > 0)
                {
                    return this.AcrescimoValorTotal * 100 / this.ValorTotalBruto;
                }

                return 0;
            }
        }

        /// <summary>
        /// Other-expenses group; unlike the discount and surcharge groups, each of its columns
        /// declares a default of 0.
        /// </summary>
        [Column(Name = "OutrasDespesasValor", Header = "Outras Despesas(R$)", Default = 0)]
        public decimal OutrasDespesasValor { get; set; }

        [Column(Name = "OutrasDespesasServicoValorFinal", Header = "Outras Despesas Serviço Final(R$)", Default = 0)]
        public decimal OutrasDespesasServicoValorFinal { get; set; }

        [Column(Name = "OutrasDespesasProdutoValorFinal", Header = "Outras Despesas Produto Final(R$)", Default = 0)]
        public decimal OutrasDespesasProdutoValorFinal { get; set; }

        [Column(Name = "OutrasDespesasPercentual", Header = "Outras Despesas(%)", Default = 0)]
        public decimal OutrasDespesasPercentual { get; set; }

        [Column(Name = "OutrasDespesasServicoValor", Header = "Outras Despesas Serviço(R$)", Default = 0)]
        public decimal OutrasDespesasServicoValor { get; set; }

        [Column(Name = "OutrasDespesasProdutoValor", Header = "Outras Despesas Produto(R$)", Default = 0)]
        public decimal OutrasDespesasProdutoValor { get; set; }

        [Column(Name = "OutrasDespesasServicoPercentual", Header = "Outras Despesas Serviço(%)", Default = 0)]
        public decimal OutrasDespesasServicoPercentual { get; set; }

        [Column(Name = "OutrasDespesasProdutoPercentual", Header = "Outras Despesas Produto(%)", Default = 0)]
        public decimal OutrasDespesasProdutoPercentual { get; set; }

        /// <summary>
        /// Adds the general, product and service other-expense values. Example: 2 + 1 + 1 gives 4.
        /// </summary>
        public decimal OutrasDespesasValorTotal => OutrasDespesasValor + OutrasDespesasProdutoValor + OutrasDespesasServicoValor;

        /// <summary>
        /// Other-expenses total as a percentage of ValorTotalBruto. Example: 4 on 80 gives 5; a
        /// gross total of 0 or less yields 0.
        /// </summary>
        public decimal OutrasDespesasPercentualTotal
        {
            get
            {
                if(this.ValorTotalBruto > 0)
                {
                    return this.OutrasDespesasValorTotal * 100 / this.ValorTotalBruto;
                }

                return 0;
            }
        }

        /// <summary>
        /// Freight group, each column defaulting to 0, with the same value, percentage and
        /// final-value layout as the other adjustments.
        /// </summary>
        [Column(Name = "FreteValor", Header = "Frete(R$)", Default = 0)]
        public decimal FreteValor { get; set; }

        [Column(Name = "FreteServicoValorFinal", Header = "Frete Serviço Final(R$)", Default = 0)]
        public decimal FreteServicoValorFinal { get; set; }

        [Column(Name = "FreteProdutoValorFinal", Header = "Frete Produto Final(R$)", Default = 0)]
        public decimal FreteProdutoValorFinal { get; set; }

        [Column(Name = "FretePercentual", Header = "Frete(%)", Default = 0)]
        public decimal FretePercentual { get; set; }

        [Column(Name = "FreteServicoValor", Header = "Frete Serviço(R$)", Default = 0)]
        public decimal FreteServicoValor { get; set; }

        [Column(Name = "FreteProdutoValor", Header = "Frete Produto(R$)", Default = 0)]
        public decimal FreteProdutoValor { get; set; }

        [Column(Name = "FreteServicoPercentual", Header = "Frete Serviço(%)", Default = 0)]
        public decimal FreteServicoPercentual { get; set; }

        [Column(Name = "FreteProdutoPercentual", Header = "Frete Produto(%)", Default = 0)]
        public decimal FreteProdutoPercentual { get; set; }

        /// <summary>
        /// Adds the general, product and service freight values. Example: 15 + 0 + 5 gives 20.
        /// </summary>
        public decimal FreteValorTotal => FreteValor + FreteProdutoValor + FreteServicoValor;

        /// <summary>
        /// Freight total as a percentage of ValorTotalBruto. Example: 20 on 400 gives 5; a gross
        /// total of 0 or less yields 0.
        /// </summary>
        public decimal FretePercentualTotal
        {
            get
            {
                if(this.ValorTotalBruto > 0)
                {
                    return this.FreteValorTotal * 100 / this.ValorTotalBruto;
                }

                return 0;
            }
        }

        /// <summary>
        /// IPI base and value are stored as given; nothing in this class derives them from the
        /// items or totals.
        /// </summary>
        [Column(Name = "BaseCalculoIpiValor", Header = "BaseCalculoIpiValor", IsNullable = true)]
        public decimal BaseCalculoIpiValor { get; set; }

        [Column(Name = "IpiValor", Header = "IpiValor", IsNullable = true)]
        public decimal IpiValor { get; set; }

        /// <summary>
        /// Assigns the given value to Id unchanged, null included.
        /// </summary>
        public void SetId(double? id)
        {
            this.Id = id;
        }

        /// <summary>
        /// State of the atendimento, with no declared default, unlike OrdemServicoEstado and Tipo.
        /// </summary>
        [Index, Column(Name = "Estado", Header = "Estado", Description = "Estado do Atendimento")]
        public AtendimentoEstadoEnum Estado { get; set; }

        /// <summary>
        /// Service-order state, defaulting to OrdemServicoEstadoEnum.Aberto.
        /// </summary>
        [Index, Column(Name = "OrdemServicoEstado", Header = "Ordem Serviço Estado", Description = "Ordem Serviço Atendimento", Default = OrdemServicoEstadoEnum.Aberto)]
        public OrdemServicoEstadoEnum OrdemServicoEstado { get; set; }

        /// <summary>
        /// These links to other atendimentos are kept as plain nullable ids, not BelongsTo
        /// references, so they are not resolved to objects and nothing in this class checks that
        /// the target exists.
        /// </summary>
        [Index, Column(Name = "IdAtendimentoPreVendaOrigem", Header = "Atendimento Pré Venda Origem", Description = "Atendimento Pré Venda Origem", IsNullable = true)]
        public double? IdAtendimentoPreVendaOrigem { get; set; }

        [Index, Column(Name = "IdAtendimentoDestino", Header = "Atendimento Destino", Description = "Atendimento Destino", IsNullable = true)]
        public double? IdAtendimentoDestino { get; set; }

        [Index, Column(Name = "IdAtendimentoDuplicadoOrigem", Header = "Atendimento Duplicado Origem", Description = "Atendimento Duplicado Origem", IsNullable = true)]
        public double? IdAtendimentoDuplicadoOrigem { get; set; }

        [Index, Column(Name = "IdAtendimentoReabertoOrigem", Header = "Atendimento Reaberto Origem", Description = "Atendimento Reaberto Origem", IsNullable = true)]
        public double? IdAtendimentoReabertoOrigem { get; set; }

        /// <summary>
        /// PDV flag, false by default and indexed.
        /// </summary>
        [Index, Column(Name = "IsPdv", Header = "PDV?", Description = "PDV?", Default = false)]
        public bool IsPdv { get; set; }

        /// <summary>
        /// Not a stored value: SubQueryFuncName ties the column to PrimeiroAnexoQuery through
        /// nameof, so renaming that method keeps the attribute in step.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = nameof(PrimeiroAnexoQuery))]
        public double? PrimeiroAnexo { get; set; }

        /// <summary>
        /// Filled by HasJustificativaCancelamentoQuery; it holds the Id that the subquery selects
        /// from a matching desistência row, not a boolean.
        /// </summary>
        [Column(Name = "JustificativaCancelamento", Header = "Justificativa Cancelamento", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = nameof(HasJustificativaCancelamentoQuery))]
        public double? JustificativaCancelamento { get; set; }

        /// <summary>
        /// Filled by HasFaturamentoParcialQuery with the Id of a matching faturamento row that has
        /// IsGerado set.
        /// </summary>
        [Column(Name = "FaturamentoParcial", Header = "Faturamento Parcial", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = nameof(HasFaturamentoParcialQuery))]
        public double? FaturamentoParcial { get; set; }

        /// <summary>
        /// Optional comanda and its location, both nullable references.
        /// </summary>
        [BelongsTo(Name = "cComanda", ForeignKey = "cComanda", Description = "Código da Comanda", IsNullable = true)]
        public ComandaVO Comanda { get; set; }

        [BelongsTo(Name = "cLocalizacaoComanda", ForeignKey = "cLocalizacaoComanda", Description = "Localização da Comanda", IsNullable = true)]
        public LocalizacaoComandaVO LocalizacaoComanda { get; set; }

        [Index, Column(Name = "IsRetirarItem", Header = "Retirar Item?", Description = "Retirar Item?", Default = false)]
        public bool IsRetirarItem { get; set; }

        /// <summary>
        /// Delivery flag, next to the optional delivery person, vehicle and sales channel
        /// references.
        /// </summary>
        [Column(Name = "IsEntrega", Header = "Entrega?", Default = false)]
        public bool IsEntrega { get; set; }

        [BelongsTo(Name = "cEntregador", ForeignKey = "cEntregador", Description = "Código do Entregador", IsNullable = true)]
        public EntregadorVO Entregador { get; set; }

        [BelongsTo(Name = "cVeiculo", ForeignKey = "cVeiculo", Description = "Código do Veículo", IsNullable = true)]
        public VeiculoVO Veiculo { get; set; }

        [BelongsTo(Name = "cCanalVenda", ForeignKey = "cCanalVenda", Description = "Canal de Venda", IsNullable = true)]
        public CanalVendaVO CanalVenda { get; set; }

        /// <summary>
        /// Number of people in the atendimento; null when not given.
        /// </summary>
        [Column(Name = "NumeroIntegrantes", Header = "Número de Integrantes", Description = "Número de Integrantes do Atendimento", IsNullable = true)]
        public int? NumeroIntegrantes {get;set;}

        /// <summary>
        /// Origin ids from PDV and mobile sources, each nullable; the PDV sale id and the mobile
        /// origin id are indexed for lookup.
        /// </summary>
        [Index, Column(Name = "IdVendaOrigemPdv", Header = "Código da Venda Origem", IsNullable = true)]
        public double? IdVendaOrigemPdv { get; set; }

        [Index, Column(Name = "IdOrigemMobile", Header = "Código origem venda/pedido mobile", IsNullable = true)]
        public double? IdOrigemMobile { get; set; }

        [Column(Name = "IdFormaPagamentoMobile", Header = "IdFormaPagamentoMobile", IsNullable = true)]
        public double? IdFormaPagamentoMobile { get; set; }

        [Column(Name = "TipoPedidoMobile", Header = "TipoPedidoMobile", IsNullable = true)]
        public string TipoPedidoMobile { get; set; }

        /// <summary>
        /// Mobile flag, false by default and indexed.
        /// </summary>
        [Index, Column(Name = "IsMobile", Header = "Mobile?", Description = "Mobile?", Default = false)]
        public bool IsMobile { get; set; }

        /// <summary>
        /// External delivery order code, limited to 15 characters and indexed.
        /// </summary>
        [Index, Column(Name = "IdPedidoZeDelivery", Header = "Código do Pedido Zé Delivey", IsNullable = true, Length = 15)]
        public string IdPedidoZeDelivery { get; set; }

        /// <summary>
        /// Time of return and, below, the user who made it; both are nullable.
        /// </summary>
        [Column(Name = "DataHoraRetornado", Header = "DataHora", Description = "Data / Hora Retornado", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraRetornado { get; set; }

        /// <summary>
        /// UsuarioRetornado and UsuarioCancelamento both target the cUsuario key but declare
        /// different Names, so the table holds two separate user references.
        /// </summary>
        [BelongsTo(Name = "cUsuarioRetornado", ForeignKey = "cUsuario", Description = "Usuário Retornado", IsNullable = true)]
        public UsuarioVO UsuarioRetornado { get; set; }

        /// <summary>
        /// Cancellation time, paired with the cancelling user on the next property.
        /// </summary>
        [Column(Name = "DataHoraCancelamento", Header = "DataHora Cancelamento", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraCancelamento { get; set; }

        [BelongsTo(Name = "cUsuarioCancelamento", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioCancelamento { get; set; }

        [BelongsTo(Name = "cAtendimentoSituacaoLog", ForeignKey = "cAtendimentoSituacaoLog", Description = "Código da Atendimento Situacao Log", IsNullable = true)]
        public AtendimentoSituacaoLogVO AtendimentoSituacaoLog { get; set; }

        /// <summary>
        /// Kind of atendimento, defaulting to AtendimentoTipoEnum.Atendimento.
        /// </summary>
        [Index, Column(Name = "Tipo", Header = "Tipo", Description = "Tipo do Atendimento", Default = AtendimentoTipoEnum.Atendimento)]
        public AtendimentoTipoEnum Tipo { get; set; }

        /// <summary>
        /// OsCampo1 through OsCampo15 are fifteen nullable free-text columns of up to 100
        /// characters each.
        /// </summary>
        [Column(Name = "OsCampo1", Header = "OsCampo1", Length = 100, IsNullable = true)]
        public string OsCampo1 { get; set; }

        [Column(Name = "OsCampo2", Header = "OsCampo2", Length = 100, IsNullable = true)]
        public string OsCampo2 { get; set; }

        [Column(Name = "OsCampo3", Header = "OsCampo3", Length = 100, IsNullable = true)]
        public string OsCampo3 { get; set; }

        [Column(Name = "OsCampo4", Header = "OsCampo4", Length = 100, IsNullable = true)]
        public string OsCampo4 { get; set; }

        [Column(Name = "OsCampo5", Header = "OsCampo5", Length = 100, IsNullable = true)]
        public string OsCampo5 { get; set; }

        [Column(Name = "OsCampo6", Header = "OsCampo6", Length = 100, IsNullable = true)]
        public string OsCampo6 { get; set; }

        [Column(Name = "OsCampo7", Header = "OsCampo7", Length = 100, IsNullable = true)]
        public string OsCampo7 { get; set; }

        [Column(Name = "OsCampo8", Header = "OsCampo8", Length = 100, IsNullable = true)]
        public string OsCampo8 { get; set; }

        [Column(Name = "OsCampo9", Header = "OsCampo9", Length = 100, IsNullable = true)]
        public string OsCampo9 { get; set; }

        [Column(Name = "OsCampo10", Header = "OsCampo10", Length = 100, IsNullable = true)]
        public string OsCampo10 { get; set; }

        [Column(Name = "OsCampo11", Header = "OsCampo11", Length = 100, IsNullable = true)]
        public string OsCampo11 { get; set; }

        [Column(Name = "OsCampo12", Header = "OsCampo12", Length = 100, IsNullable = true)]
        public string OsCampo12 { get; set; }

        [Column(Name = "OsCampo13", Header = "OsCampo13", Length = 100, IsNullable = true)]
        public string OsCampo13 { get; set; }

        [Column(Name = "OsCampo14", Header = "OsCampo14", Length = 100, IsNullable = true)]
        public string OsCampo14 { get; set; }

        [Column(Name = "OsCampo15", Header = "OsCampo15", Length = 100, IsNullable = true)]
        public string OsCampo15 { get; set; }

		/// <summary>
		/// Address kept on the atendimento itself: type, CEP of up to 9 characters, street, number,
		/// complement, district name, and references to bairro and município.
		/// </summary>
		[BelongsTo(Name = "cEnderecoTipo", ForeignKey = "cEnderecoTipo", Header = "Tipo do Endereço", IsNullable = true)]
		public PessoaEnderecoTipoVO EnderecoTipo { get; set; }

		[Column(Name = "EnderecoCEP", Header = "CEP", Length = 9, IsNullable = true)]
		public string EnderecoCep { get; set; }

		[Column(Name = "EnderecoLogradouro", Header = "Logradouro", Length = 200, IsNullable = true)]
		public string EnderecoLogradouro { get; set; }

		[Column(Name = "EnderecoNumero", Header = "Número", Length = 20, IsNullable = true)]
		public string EnderecoNumero { get; set; }

		[Column(Name = "EnderecoComplemento", Header = "Complemento", Length = 60, IsNullable = true)]
		public string EnderecoComplemento { get; set; }

		/// <summary>
		/// Name and ForeignKey differ here, as with the user references, so the bairro and
		/// município keys are stored under columns prefixed with Endereco.
		/// </summary>
		[BelongsTo(Name = "cEnderecoBairro", ForeignKey = "cBairro", Header = "Bairro", IsNullable = true)]
		public BairroVO EnderecoBairro { get; set; }

		[BelongsTo(Name = "cEnderecoMunicipio", ForeignKey = "cMunicipio", Header = "Município", IsNullable = true)]
		public MunicipioVO EnderecoMunicipio { get; set; }

		[Column(Name = "EnderecoDistrito", Header = "Distrito", IsNullable = true)]
		public string EnderecoDistrito { get; set; }

        /// <summary>
        /// Builds the subquery behind FaturamentoParcial. It runs on the outer query's
        /// EntityManager and looks in AtendimentoFaturamentoVO for rows that belong to the outer
        /// atendimento and have IsGerado set.
        /// </summary>
        public QueryCommand HasFaturamentoParcialQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            // Both new instances appear only inside the lambdas, where they name the property
            // paths used by the select and the criteria.
            var atendimentoFaturamentoVO = new AtendimentoFaturamentoVO();
            var atendimentoVO = new AtendimentoVO();

            // Selects the faturamento Id and applies Max(1) to the subquery.
            var query = QueryCommand.OfSub(fatherQuery.EntityManager, atendimentoFaturamentoVO)
                .Select(() => atendimentoFaturamentoVO.Id)
                .Max(1);

            // All three conditions go into one DetachedCriteria: the first two bind the
            // faturamento's atendimento Id and company Id to the outer query's row at
            // accessPathReference, and the third keeps only generated rows.
            query = query.Where
            (
                DetachedCriteria.New(() => query.EqProperty(atendimentoFaturamentoVO.Atendimento, atendimentoFaturamentoVO.Atendimento.Id, fatherQuery, accessPathReference, atendimentoVO.Id),
                                     () => query.EqProperty(atendimentoFaturamentoVO.Atendimento, atendimentoFaturamentoVO.Atendimento.Empresa.Id, fatherQuery, accessPathReference, atendimentoVO.Empresa.Id),
                                     () => atendimentoFaturamentoVO.IsGerado == true)
            );

            return query;
        }

        /// <summary>
        /// Builds the subquery behind PrimeiroAnexo, which looks in ArquivoOperacaoVO for files
        /// attached to the same operation as the outer atendimento.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            var atendimentoVO = new AtendimentoVO();
            var arquivoOperacaoVO = new ArquivoOperacaoVO();

            // Unlike the other two subqueries, it is created from the entity alone without the
            // outer query's EntityManager. It selects the operation's Id, so the column shows that
            // id when a matching file exists.
            var query = QueryCommand.OfSub(arquivoOperacaoVO)
                .Select(() => arquivoOperacaoVO.Operacao.Id)
                .Max(1);

            // Matching goes through the operation's company Id and operation Id on both sides,
            // reached from the atendimento by its Operacao reference rather than by its own key.
            return query.Where
            (
                DetachedCriteria.New(() => query.EqProperty(arquivoOperacaoVO.Operacao, arquivoOperacaoVO.Operacao.Empresa.Id, fatherQuery, accessPathReference, atendimentoVO.Operacao.Empresa.Id),
                                     () => query.EqProperty(arquivoOperacaoVO.Operacao, arquivoOperacaoVO.Operacao.Id, fatherQuery, accessPathReference, atendimentoVO.Operacao.Id))
            );
        }

        /// <summary>
        /// Builds the subquery behind JustificativaCancelamento, which looks in
        /// AtendimentoDesistenciaVO for rows of the outer atendimento and the same company.
        /// </summary>
        public QueryCommand HasJustificativaCancelamentoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            var atendimentoDesistenciaVO = new AtendimentoDesistenciaVO();
            var atendimentoVO = new AtendimentoVO();

            // Runs on the outer query's EntityManager, selects the desistência Id and applies
            // Max(1), following the same pattern as HasFaturamentoParcialQuery.
            var query = QueryCommand.OfSub(fatherQuery.EntityManager, atendimentoDesistenciaVO)
                .Select(() => atendimentoDesistenciaVO.Id)
                .Max(1);

            // The first two criteria correlate the atendimento Id and company Id with the outer
            // row; the third keeps only desistências with no AtendimentoItem, so rows tied to a
            // single item are not counted.
            query = query.Where
            (
                DetachedCriteria.New(() => query.EqProperty(atendimentoDesistenciaVO.Atendimento, atendimentoDesistenciaVO.Atendimento.Id, fatherQuery, accessPathReference, atendimentoVO.Id),
                                     () => query.EqProperty(atendimentoDesistenciaVO.Atendimento, atendimentoDesistenciaVO.Atendimento.Empresa.Id, fatherQuery, accessPathReference, atendimentoVO.Empresa.Id),
                                     () => atendimentoDesistenciaVO.AtendimentoItem == null)
            );

            return query;
        }

        /// <summary>
        /// Returns, as expressions, the two values that identify this record: Id and Empresa.Id, in
        /// that order.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The lambdas capture this local copy of the instance, so each expression reads
                // the Id and Empresa.Id of this very object when it is evaluated.
                AtendimentoVO entityInstance = this;

                return ExpressionList.New(() => entityInstance.Id,
                                                                () => entityInstance.Empresa.Id);
            }
        }
    }
}
