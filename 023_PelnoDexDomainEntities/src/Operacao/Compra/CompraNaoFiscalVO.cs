/*
 * Maps a non-fiscal purchase header onto table TbOpr_CompraNaoFiscal through the data framework's
 * attributes, with an incremental Id and the company as key parts. It holds references to the
 * operation, supplier, users, stock entry type and issued own invoice, along with totals,
 * discounts, stock-confirmation and cancellation fields. DescontoValorTotal has no Column
 * attribute and is computed in memory. PrimeiroAnexo is not filled from a plain column. Its Column
 * attribute names PrimeiroAnexoQuery through SubQueryFuncName, and that method builds a subquery
 * correlated to the outer purchase row.
 */
#region Usings
using System;
using System.Linq;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Enums.Compra;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Upload;
#endregion

namespace PelnoDex.Domain.Entities.Operacao.Compra {
	[Table(Name = "TbOpr_CompraNaoFiscal", Description = "Tabela de Compra Não Fiscal")]
	public class CompraNaoFiscalVO : PelnoDexPersistableEntity {

		#region Incremental Key

		/// <summary>
		/// Nullable, so it stays null until the row has a key value; Empresa below is the other key
		/// part.
		/// </summary>
		[IncrementalKey]
		[Column(Name = "cCompraNaoFiscal", Header = "Código", Description = "Número do Pedido")]
		public double? Id { get; set; }

		#endregion

		#region Composite Key

		[CompositeKeyPart]
		[BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
		public EmpresaVO Empresa { get; set; }

		#endregion

		#region Properties

		[BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação")]
		public OperacaoVO Operacao { get; set; }

		[BelongsTo(Name = "cFornecedor", ForeignKey = "cFornecedor", Description = "Código da Pessoa")]
		public FornecedorVO Fornecedor { get; set; }

		[Column(Name = "NumeroPedido", Header = "Pedido", IsNullable = true, Length = 20)]
		public string NumeroPedido { get; set; }

		/// <summary>
		/// DataHora keeps date and time together (IsOnlyDatePart = false), while Data and Hora
		/// store them separately; nothing in this class keeps the three in step.
		/// </summary>
		[Column(Name = "DataHora", Header = "Data/Hora", IsOnlyDatePart = false)]
		public DateTime DataHora { get; set; }

		[Column(Name = "Data", Header = "Data")]
		public DateTime Data { get; set; }

		[Column(Name = "Hora", Header = "Hora")]
		public TimeSpan Hora { get; set; }

		[Column(Name = "ValorTotalBruto", Header = "Valor Total Bruto", Description = "Valor Bruto do Atendimento")]
		public decimal ValorTotalBruto { get; set; }

		[Column(Name = "ValorTotalLiquido", Header = "Valor Total Liquido", Description = "Valor Liquido do Atendimento")]
		public decimal ValorTotalLiquido { get; set; }

		[Column(Name = "DescontoValor", Header = "Desconto(R$)")]
		public decimal DescontoValor { get; set; }

		[Column(Name = "DescontoPercentual", Header = "Desconto(%)")]
		public decimal DescontoPercentual { get; set; }

		[Column(Name = "DescontoProdutoValor", Header = "Desconto Produto(R$)")]
		public decimal DescontoProdutoValor { get; set; }

		[Column(Name = "DescontoProdutoPercentual", Header = "Desconto Produto(%)")]
		public decimal DescontoProdutoPercentual { get; set; }
		
		/// <summary>
		/// Not mapped to a column, so it is recomputed on every read; for example, DescontoValor 10
		/// and DescontoProdutoValor 5.50 give 15.50.
		/// </summary>
		public decimal DescontoValorTotal {
			get { return DescontoValor + DescontoProdutoValor; }
		}

		[Column(Name = "FreteValor", Header = "FreteValor", IsNullable = true)]
		public decimal FreteValor { get; set; }

		[Column(Name = "Observacoes", Header = "Observações", IsNullable = true, Length = 1000)]
		public string Observacoes { get; set; }
		
		[Column(Name = "Estado", Header = "Estado", Description = "Estado da Compra")]
		public CompraNaoFiscalEstadoEnum Estado { get; set; }
		
		/// <summary>
		/// Together with UsuarioEstoqueConfirmado and DataHoraEstoqueConfirmado, this records
		/// whether stock was confirmed, by whom and when; the user and moment are nullable for rows
		/// not yet confirmed.
		/// </summary>
		[Column(Name = "IsEstoqueConfirmado", Header = "Estoque Confirmado?", Default = false)]
		public bool IsEstoqueConfirmado { get; set; }
		
		/// <summary>
		/// Name is this table's column and ForeignKey is the user key it points at, which is why
		/// several user references here share ForeignKey "cUsuario".
		/// </summary>
		[BelongsTo(Name = "cUsuarioEstoqueConfirmado", ForeignKey = "cUsuario", IsNullable = true)]
		public UsuarioVO UsuarioEstoqueConfirmado { get; set; }
		
		[Column(Name = "DataHoraEstoqueConfirmado", Header = "Data/Hora Estoque Confirmado", IsOnlyDatePart = false, IsNullable = true)]
		public DateTime? DataHoraEstoqueConfirmado { get; set; }
		
		[BelongsTo(Name = "cTipoEntradaDiversaEstoque", ForeignKey = "cTipoEntradaDiversaEstoque", Description = "Tipo Entrada Diversa Estoque")]
		public TipoEntradaDiversaEstoqueVO TipoEntrada { get; set; }
		
		/// <summary>
		/// The only reference in this class declared with Lazy = false.
		/// </summary>
		[BelongsTo(Name = "cUsuarioCancelamento", ForeignKey = "cUsuario", Description = "Código do Usuario de Cancelamento", IsNullable = true, Lazy = false)]
		public UsuarioVO UsuarioCancelamento { get; set; }

		/// <summary>
		/// Cancellation is kept as separate date, time and combined date/time columns, each indexed
		/// and nullable while the purchase is not cancelled.
		/// </summary>
		[Index]
		[Column(Name = "DataCancelamento", Header = "Data Cancelamento", Description = "Data da Cancelamento", IsNullable = true)]
		public DateTime? DataCancelamento { get; set; }

		[Index]
		[Column(Name = "HoraCancelamento", Header = "Hora Cancelamento", Description = "Hora da Cancelamento", IsNullable = true)]
		public TimeSpan? HoraCancelamento { get; set; }

		[Index]
		[Column(Name = "DataHoraCancelamento", Header = "DataHora Cancelamento", Description = "Data / Hora do Cancelamento", IsOnlyDatePart = false, IsNullable = true)]
		public DateTime? DataHoraCancelamento { get; set; }
		
		/// <summary>
		/// Joined through the column "Numero"; null until an own invoice exists for the purchase.
		/// </summary>
		[BelongsTo(Name = "Numero", ForeignKey = "Numero", Description = "Nota Fiscal Propria Gerada", IsNullable = true)]
		public NotaFiscalPropriaVO NotaFiscalPropria { get; set; }
		
		[BelongsTo(Name = "cUsuarioNotaFiscalPropria", ForeignKey = "cUsuario", Description = "Código do Usuario da Nota Fiscal Própria", IsNullable = true)]
		public UsuarioVO UsuarioNotaFiscalPropria { get; set; }
		
		/// <summary>
		/// Nullable like its column: null until the fiscal invoice is issued.
		/// </summary>
		[Index]
		[Column(Name = "DataNotaFiscalPropria", Header = "Data Nota Fiscal Propria", Description = "Data da Nota Fiscal Propria", IsNullable = true, IsOnlyDatePart = false)]
		public DateTime? DataNotaFiscalPropria { get; set; }
		
		/// <summary>
		/// IsSubQuery with SubQueryFuncName makes the value come from PrimeiroAnexoQuery below
		/// rather than from a stored column.
		/// </summary>
		[Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
		public double? PrimeiroAnexo { get; set; }

		/// <summary>
		/// The stock exit is stored as raw id and company id numbers, not as a BelongsTo reference,
		/// so no entity is loaded for it.
		/// </summary>
		[Index]
		[Column(Name = "SaidaDiversaEstoqueId", Header = "Código da Saida", Description = "Código da Saida", IsNullable = true)]
		public double? SaidaDiversaEstoqueId { get; set; }
		
		[Index]
		[Column(Name = "SaidaDiversaEstoqueEmpresaId", Header = "Código da Empresa da Saida", Description = "Código da Empresa da Saida", IsNullable = true)]
		public double? SaidaDiversaEstoqueEmpresaId { get; set; }
		
		/// <summary>
		/// Builds the subquery for PrimeiroAnexo over ArquivoOperacaoVO records, selecting their
		/// operation id; fatherQuery and accessPathReference let EqProperty compare against the
		/// outer purchase row.
		/// </summary>
		public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference) {

            // Both instances are used only inside lambdas as property-path templates;
            // compraNaoFiscal stands for the outer row's columns in the EqProperty comparisons.
            var arquivoOperacao = new ArquivoOperacaoVO();
            var compraNaoFiscal = new CompraNaoFiscalVO();

			var query = QueryCommand.OfSub(arquivoOperacao)
				.Select(() => arquivoOperacao.Operacao.Id).Max(1);

			// Both conditions are tied to the outer query: the company and the operation id must
			// match those of the outer row.
			return query.Where(
				DetachedCriteria.New(()=> query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, compraNaoFiscal.Operacao.Empresa.Id),
				()=> query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, compraNaoFiscal.Operacao.Id))
			);
		}
		
		#endregion

	}
}
