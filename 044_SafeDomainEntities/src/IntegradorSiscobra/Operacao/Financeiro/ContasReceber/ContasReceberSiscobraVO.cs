namespace Safe.Domain.Entities.IntegradorSiscobra.Operacao.Financeiro.ContasReceber
{
    using Veltatec.Data.Framework.Attributes;
    using Safe.Domain.Contracts;
    using Safe.Domain.Entities.Operacao.Financeiro.Venda;
    using System;

    using Cadastro = Safe.Domain.Entities.Cadastro;

	/// <summary>
	/// Entidade que representa uma Conta a Receber
	/// </summary>
	[Table(Name = "ContasReceber", Description = "Tabela de contas a receber")]
    public class ContasReceberSiscobraVO : SafeEntity
    {
		/// <summary>
		/// Identificador primário da tabela (Cod)
		/// </summary>
		[IncrementalKey]
		[Column(Name = "Cod", Description = "Código do Documento")]
        public double? Id { get; protected set; }


		/// <summary>
		/// Cliente da CF
		/// </summary>
		[BelongsTo(Name = "Cliente", ForeignKey = "Cliente", Description = "Código do Cliente", IsNullable = true, Lazy = true)]
        public Cadastro.Cliente.ClienteSafeVO ClienteSafe { get; set; }

        /// <summary>
        /// Número do documento
        /// </summary>
        [Column(Name = "NumeroDocumento", Description = "Número do Documento", Header = "Emissao", Length = 80)]
        public string NumeroDocumento { get; set; }

        /// <summary>
        /// Data de emissão da CF
        /// </summary>
        [Column(Name = "Emissao", Description = "Data emissão do Documento", Header = "Emissao")]
        public DateTime Emissao { get; set; }

        /// <summary>
        /// Data do vencimento da CF
        /// </summary>
        [Column(Name = "Vencimento", Description = "Vencimento do documento", Header = "Vencimento")]
        public DateTime Vencimento { get; set; }
        
        /// <summary>
        /// Digitação 
        /// </summary>
        [Column(Name = "Digitacao", Description = "Digitação do documento", Header = "Digitacao", Length = 80)]
        public string Digitacao { get; set; }

        /// <summary>
        /// Centro de custo
        /// </summary>
        [Column(Name = "CentroCusto", Header = "Centro de Custo", Description = "Centro de Custo da contas a receber")]
        public double? CentroCusto { get; set; }

        /// <summary>
        /// Valor do documento
        /// </summary>
        [Column(Name = "Valor", Description = "Valor do documento", Header = "Valor")]
        public decimal Valor { get; set; }

        /// <summary>
        /// Valor dos Juros
        /// </summary>
        [Column(Name = "Juros", Description = "Juros do documento", Header = "Juros")]
        public decimal Juros { get; set; }

        /// <summary>
        /// Valor Multa
        /// </summary>
        [Column(Name = "Multa", Description = "Multa do documento", Header = "Multa")]
        public decimal Multa { get; set; }

        /// <summary>
        /// Valor Desconto
        /// </summary>
        [Column(Name = "Desconto", Description = "Desconto do documento", Header = "Desconto")]
        public decimal Desconto { get; set; }

        /// <summary>
        /// Data do desconto
        /// </summary>
        [Column(Name = "DataDesc", Description = "Data do Desconto do documento", Header = "Valor")]
        public DateTime DataDesconto { get; set; }

        /// <summary>
        /// situação do documento
        /// </summary>
        [Column(Name = "Situacao", Description = "Situação do documento", Header = "Valor")]
        public string Situacao { get; set; }

        /// <summary>
        /// O documento é marcado?
        /// </summary>
        [Column(Name = "Marcado", Description = "É marcado o documento", Header = "Marcado")]
        public bool Marcado { get; set; }

        /// <summary>
        /// Hora da baixa Ex:01H00M
        /// </summary>
        [Column(Name = "HoraBaixa", Description = "Hora da baixa do documento", Header = "HoraBaixa")]
        public string HoraBaixa { get; set; }

        /// <summary>
        /// Tipo de Cobrança da conta a receber
        /// </summary>
        [Column(Name = "TipoCobranca", Header = "TipoCobranca", Description = "Tipo de Cobrança Centro de Custo da contas a receber")]
        public string TipoCobranca { get; set; }

        /// <summary>
        /// Portador  da conta a receber
        /// </summary>
        [Column(Name = "Portador", Header = "Portador do Centro de Custo", Description = "Portador de Cobrança Centro de Custo da contas a receber")]
        public string Portador { get; set; }

        /// <summary>
        /// Data do pagamento do documento
        /// </summary>
        [Column(Name = "DataPag", Description = "Data do Pagamento do documento", Header = "Data do pagamento")]
        public DateTime DataPagamento { get; set; }

        /// <summary>
        /// Quantidade dos juros
        /// </summary>
        [Column(Name = "QtdJuros", Description = "Quantidade de Juros do documento", Header = "Quantidade dos juros")]
        public decimal QuantidadeJuros { get; set; }

        /// <summary>
        /// Quantidade de parcelas
        /// </summary>
        [Column(Name = "ParcelaQtd", Description = "Quantidade de Parcelas do documento", Header = "Parcelas")]
        public decimal QuantidadeParcelas { get; set; }

        /// <summary>
        /// Valor refaturado
        /// </summary>
        [Column(Name = "ValorRefaturado", Description = "Valor Refaturado da Parcelas do documento", Header = "Valor Refaturado")]
        public decimal ValorRefaturado { get; set; }

        /// <summary>
        /// Valor pago
        /// </summary>
        [Column(Name = "ValorPag", Description = "Valor Pago da Parcelas do documento", Header = "Valor Pago")]
        public decimal ValorPago { get; set; }

        /// <summary>
        /// Desconto de Unificação
        /// </summary>
        [Column(Name = "DescontoUnificacao", Description = "", Header = "Desconto Unificação", IsNullable = true)]
        public decimal? DescontoUnificacao { get; set; }

        /// <summary>
        /// Número do cheque
        /// </summary>
        [Column(Name = "NCheque", Description = "Numero do Cheque documento", Header = "Numero do cheque", Length = 20)]
        public string NumeroCheque { get; set; }

        /// <summary>
        /// Observacao documento
        /// </summary>
        [Column(Name = "Obs", Description = "Observação documento", Header = "Observação do Documento")]
        public string Observacao { get; set; }

        /// <summary>
        /// Estorno da contas a receber
        /// </summary>
        [Column(Name = "Estorno", Header = "Estorno", Description = "Estorno da contas a receber")]
        public string Estorno { get; set; }

        /// <summary>
        /// Empresa conta receber
        /// </summary>
        [Column(Name = "Empresa", Header = "Empresa", Description = "Empresa da contas a receber")]
        public string Empresa { get; set; }

        /// <summary>
        /// Usuario contas a receber
        /// </summary>
        [Column(Name = "Usuario", Header = "Usuario", Description = "Usuario da contas a receber")]
        public string Usuario { get; set; }
        /// <summary>
        /// venda (conta a receber)
        /// </summary>
        [BelongsTo(Name = "Venda", ForeignKey = "Codigo", Header = "Venda", Lazy = true, Description = "entitidade venda do safe", IsNullable = true)]
        public VendaSiscobraVO Venda { get; set; }

        /// <summary>
        /// tipo de documento da conta a receber
        /// </summary>
        [Column(Name = "TipoDocumento", Header = "Tipo do Documento")]
        public double TipoDocumento { get; set; }

        /// <summary>
        /// tipo de origem da contas a receber
        /// </summary>
        [Column(Name = "TipoOrigem", Header = "Tipo de Origem")]
        public double TipoOrigem { get; set; }

        /// <summary>
        /// Numero da parcela da contas a receber
        /// </summary>
        [Column(Name = "ParcelaNum", Header = "numero da parcela")]
        public double NumeroParcela { get; set; }

        /// <summary>
        /// Se é renegociado contas a receber
        /// </summary>
        [Column(Name = "Renegocia", Header = "é renegociado?")]
        public bool Renegocia { get; set; }


    }
}
