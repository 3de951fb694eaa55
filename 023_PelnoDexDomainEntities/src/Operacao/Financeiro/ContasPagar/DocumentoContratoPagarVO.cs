/*
 * Maps a payable contract document onto a persistable entity through attributes: scalar columns,
 * foreign-key links to company, person, status and payment operation, and one computed interest
 * value. JurosPessoa is not stored; its attribute names JurosPessoaQuery, which receives the
 * parent query and builds a correlated subquery over the supplier entity, matching the supplier's
 * person to this document's person.
 */
using System;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar
{
    [Table(Name = "TbFin_DocumentoContratoPagar", Description = "Tabela de Documentos Financeiros")]
    public class DocumentoContratoPagarVO : PelnoDexPersistableEntity
    {
        /// <summary>
        /// The key value comes from an incremental key, and the setter is protected, so code
        /// outside the entity hierarchy cannot assign it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cDocumentoContratoPagar", Header = "Código", Description = "Código do Documento")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Marked as a composite key part, so the company foreign key cEmpresa counts toward the
        /// entity's key and is not only a reference.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public Cadastro.Tabelas.EmpresaVO Empresa { get; set; }

        /// <summary>
        /// This is the only relation flagged Lazy, so the person is not loaded together with the
        /// document.
        /// </summary>
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa", Lazy = true)]
        public Cadastro.Pessoa.PessoaVO Pessoa { get; set; }

        [Column(Name = "QuantidadeParcelas", Header = "Parcelas", Description = "Quantidade de Parcelas do Documento")]
        public decimal QuantidadeParcelas { get; set; }

        [Column(Name = "ValorTotal", Header = "Total", Description = "Valor Total do Documento")]
        public decimal ValorTotal { get; set; }

        [Column(Name = "ValorPorParcela", Header = "Valor Parcela", Description = "Valor por Parcela do Documento")]
        public decimal ValorPorParcela { get; set; }

        [Column(Name = "DataEmissao", Header = "Data Emissão", Description = "Data de Emissão do Documento")]
        public DateTime DataEmissao { get; set; }

        [Column(Name = "HoraEmissao", Header = "Hora Emissão", Description = "Hora de Emissão do Documento")]
        public TimeSpan HoraEmissao { get; set; }

        [Column(Name = "DataVencimento", Header = "Data Vencimento", Description = "Data de Vencimento do Documento")]
        public DateTime DataVencimento { get; set; }

        [Column(Name = "HoraVencimento", Header = "Hora Vencimento", Description = "Hora de Vencimento do Documento")]
        public TimeSpan HoraVencimento { get; set; }

        /// <summary>
        /// The liquidation date and time are nullable, unlike the emission and due date and time,
        /// which are required value types.
        /// </summary>
        [Column(Name = "DataLiquidacao", Header = "Data Liquidação", Description = "Data de Liquidação do Documento", IsNullable = true)]
        public DateTime? DataLiquidacao { get; set; }

        [Column(Name = "HoraLiquidacao", Header = "Hora Liquidação", Description = "Hora de Liquidação do Documento", IsNullable = true)]
        public TimeSpan? HoraLiquidacao { get; set; }

        [BelongsTo(Name = "cDocumentoSituacao", ForeignKey = "cDocumentoSituacao", Description = "Situação do Documento")]
        public Cadastro.Financeiro.DocumentoSituacaoVO Situacao { get; set; }

        [BelongsTo(Name = "cOperacaoPagamento", ForeignKey = "cOperacaoPagamento", Description = "Código da Forma de Pagamento")]
        public OperacaoPagamentoVO OperacaoPagamento { get; set; }

        [Column(Name = "Referencia", Header = "Referência", Description = "Referência", IsNullable = true)]
        public string Referencia { get; set; }

        [Column(Name = "Observacao", Header = "Observação", Description = "Observação", Length = 3500, IsNullable = true)]
        public string Observacao { get; set; }

        /// <summary>
        /// Overrides the base Persisted flag and maps it to a non-null column that defaults to
        /// false.
        /// </summary>
        [Column(Name = "Persisted", Header = "Persisted", Description = "Persisted", IsNullable = false, Default = false)]
        public override bool Persisted { get; set; }

        /// <summary>
        /// Computed, not stored: SubQueryFuncName uses nameof, so the reference follows
        /// JurosPessoaQuery if that method is renamed.
        /// </summary>
        [Column(Name = "JurosPessoa", Header = "Juros Pessoa", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = nameof(JurosPessoaQuery))]
        public decimal JurosPessoa { get; set; }

        /// <summary>
        /// Builds the subquery for JurosPessoa. fatherQuery supplies the entity manager and the
        /// outer query, and accessPathReference identifies how the outer document row is reached.
        /// </summary>
        public QueryCommand JurosPessoaQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            try
            {
                // Blank instances give the lambdas below typed property paths to the supplier and
                // to this document.
                var fornecedorVO = new FornecedorVO();
                var documentoContratoPagarVO = new DocumentoContratoPagarVO();

                // Selects the supplier's Juros, aggregated with Max, in a subquery bound to the
                // parent query's entity manager.
                var query = QueryCommand.OfSub(fatherQuery.EntityManager, fornecedorVO)
                    .Select(() => fornecedorVO.Juros).Max(1);

                // Correlates the subquery: the supplier's Pessoa.Id must equal the outer
                // document's Pessoa.Id, resolved through accessPathReference in fatherQuery.
                query = query.Where(
                        DetachedCriteria.New(
                            () => query.EqProperty(fornecedorVO.Pessoa, fornecedorVO.Pessoa.Id, fatherQuery, accessPathReference,
                                documentoContratoPagarVO.Pessoa.Id)
                        )
                    );

                return query;
            }
            catch
            {
                throw;
            }
        }
    }
}
