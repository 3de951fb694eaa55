/*
 * Maps a purchase order header to TbOpr_PedidoCompra, linking it to a company, operation, supplier
 * and the users who reopened or cancelled it, along with the order-level totals, discounts,
 * freight and state. PrimeiroAnexo is not stored; its attribute names PrimeiroAnexoQuery, which
 * builds a correlated subquery over the operation's attached files. DefaultTextExpressions
 * supplies the order number and company id as the entity's default text.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts.Persistence;

using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;

using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Enums.Compra;

namespace PelnoDex.Domain.Entities.Operacao.Compra
{
    [Table(Name = "TbOpr_PedidoCompra", Description = "Tabela de Pedido de Compras")]
	public class PedidoCompraVO : PelnoDexPersistableEntity
	{
		/// <summary>
		/// Unlike the item's Id, this setter is public.
		/// </summary>
		[IncrementalKey]
		[Column(Name="cPedidoCompra", Header="Código", Description = "Número do Pedido")]
		public double? Id{ get; set; }

        /// <summary>
        /// The company is part of the composite key with the incremental Id, so an order number is
        /// read together with its company.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

	    [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação")]
	    public OperacaoVO Operacao { get; set; }

        [Obsolete]
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa", IsNullable = true)]
	    public PessoaVO Pessoa { get; set; }

        /// <summary>
        /// The supplier reference sits beside the Pessoa reference marked Obsolete.
        /// </summary>
        [BelongsTo(Name = "cFornecedor", ForeignKey = "cFornecedor", Description = "Código da Pessoa")]
        public FornecedorVO Fornecedor { get; set; }

	    [Column(Name = "DataEmissao", Header = "Emissão", IsOnlyDatePart = false)]
	    public DateTime? DataEmissao { get; set; }

        [Column(Name = "DataPrevisao", Header = "Previsão", IsOnlyDatePart = false)]
        public DateTime? DataPrevisao { get; set; }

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
        /// Has no Column attribute; it is the sum of the two discount values, computed on each
        /// read.
        /// </summary>
        public decimal DescontoValorTotal => DescontoValor + DescontoProdutoValor;

        [Column(Name = "FreteValor", Header = "FreteValor", IsNullable = true)]
        public decimal FreteValor { get; set; }

		[Column(Name="Observacoes", Header="Observacoes", IsNullable = true, Length = 1000)]
		public string Observacoes{ get; set; }

        [Column(Name="Estado", Header="Estado", Description="Estado do Pedido de Compra")]
        public PedidoCompraEstadoEnum Estado { get; set; }

        /// <summary>
        /// This reference and UsuarioCancelamento share the cUsuario foreign key but use different
        /// column names.
        /// </summary>
        [BelongsTo(Name = "cUsuarioReabertura", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioReabertura { get; set; }

        [Column(Name = "DataReabertura", Header = "Reabertura", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataReabertura { get; set; }

        [BelongsTo(Name = "cUsuarioCancelamento", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioCancelamento { get; set; }

        [Column(Name = "DataCancelamento", Header = "Cancelamento", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataCancelamento { get; set; }

	    /// <summary>
	    /// SubQueryFuncName must match the name of the method below, which supplies the subquery
	    /// for this column.
	    /// </summary>
	    [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
	    public double? PrimeiroAnexo { get; set; }

	    /// <summary>
	    /// Takes the outer query and the access path of this entity inside it, so the subquery can
	    /// be correlated with the order row being read.
	    /// </summary>
	    public QueryCommand PrimeiroAnexoQuery (QueryCommand fatherQuery, String accessPathReference)
	    {
	        // Both instances are used only inside the lambda expressions below to name property
	        // paths.
	        var pedidoCompra = new PedidoCompraVO();
	        var arquivoOperacao = new ArquivoOperacaoVO();

            // Selects the operation id of the attached files, applying Max(1).
            var query = QueryCommand.OfSub(arquivoOperacao)
	            .Select(() => arquivoOperacao.Operacao.Id)
	            .Max(1);

            // Correlates the subquery by matching the file's operation company id and operation id
            // to those of this order's Operacao in the outer query; both conditions are passed
            // together in one DetachedCriteria.
            return query.Where(DetachedCriteria.New(
                () => RestrictionExtensions.EqProperty(query, arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, pedidoCompra.Operacao.Empresa.Id),
                () => RestrictionExtensions.EqProperty(query, arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, pedidoCompra.Operacao.Id)));
	    }

        public override IEnumerable<System.Linq.Expressions.Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Captures the current instance in a local so the returned expressions refer to
                // this order's Id and Empresa.Id.
                var entityInstance = this;

                return ExpressionList.New(
                () => entityInstance.Id,
                () => entityInstance.Empresa.Id
                );
            }
        }
    }
}
