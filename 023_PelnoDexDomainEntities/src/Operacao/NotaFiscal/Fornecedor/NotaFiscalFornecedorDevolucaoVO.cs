/*
 * Maps one return of a supplier invoice to the TbOpr_NotaFiscalFornecedorDevolucao table through
 * attributes read by the data framework. Each row is keyed by its operation and points to the
 * returned supplier invoice, an optional CFOP, the users who last changed or cancelled it, and the
 * key of the company's own invoice generated for the return. Totals of returned quantity and value
 * and a state are stored as columns. PrimeiroAnexo is not stored: the framework fills it by
 * embedding the subquery built by PrimeiroAnexoQuery into the query that loads this entity.
 */
using System;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Enums.NotaFiscal;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor
{
    [Table(Name = "TbOpr_NotaFiscalFornecedorDevolucao", Description = "Tabela de Devolução de Notas Fiscais de Fornecedores")]
    public class NotaFiscalFornecedorDevolucaoVO : PelnoDexPersistableEntity
    {
        /// <summary>
        /// The operation is this entity's only composite key part, so each operation holds at most
        /// one return row.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação")]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "Numero", ForeignKey = "Numero", Description = "Nota Fiscal de Entrada")]
        public NotaFiscalFornecedorVO NotaFiscalFornecedor { get; set; }

        [BelongsTo(Name = "cCfop", ForeignKey = "cCfop", Description = "Código do CFOP", IsNullable = true)]
        public EfdCfopVO Cfop { get; set; }

        /// <summary>
        /// Both user relations join on the same cUsuario key of the user table but use different
        /// local columns, cUsuarioUltimaAlteracao here and cUsuarioCancelamento below.
        /// </summary>
        [BelongsTo(Name = "cUsuarioUltimaAlteracao", ForeignKey = "cUsuario", Description = "Código do Usuario", IsNullable = true)]
        public UsuarioVO UsuarioUltimaAlteracao { get; set; }

        [Column(Name = "NotaPropriaPrimaryKey", Header = "Primarykey Nota Propria Gerada", Description = "Primarykey da Nota Própria Gerada", IsNullable = true)]
        public string NotaPropriaPrimaryKey { get; set; }

        [Column(Name = "DataUltimaAlteracao", Header = "Data Alteração", Description = "Descrição da Última Alteração", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime DataUltimaAlteracao { get; set; }

        [Column(Name = "QuantidadeTotalDevolvida", Header = "Quantidade Devolvida", Description = "Quantidade Total Devolvida", Precision = 15, Scale = 4)]
        public decimal QuantidadeTotalDevolvida { get; set; }

        [Column(Name = "ValorTotalDevolvido", Header = "Valor Devolvido", Description = "Valor Total Devolvido")]
        public decimal ValorTotalDevolvido { get; set; }

        [BelongsTo(Name = "cUsuarioCancelamento", ForeignKey = "cUsuario", Description = "Código do Usuário Cancelamento", IsNullable = true)]
        public UsuarioVO UsuarioCancelamento { get; set; }

        [Index]
        [Column(Name = "DataCancelamento", Header = "Data Cancelamento", Description = "Data do Cancelamento", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataCancelamento { get; set; }

        /// <summary>
        /// Indexed together with DataCancelamento so returns can be filtered by state or
        /// cancellation; new rows default to Aberto.
        /// </summary>
        [Index]
        [Column(Name = "Estado", Header = "Estado", Description = "Estado da Devolução", Default = DevolucaoEstadoEnum.Aberto)]
        public DevolucaoEstadoEnum Estado { get; set; }

        /// <summary>
        /// Marked deprecated; Estado carries the return's state.
        /// </summary>
        [Column(Name = "IsConcluida", Header = "IsConcluida", IsDeprecated = true)]
        public bool IsConcluida { get; set; }

        /// <summary>
        /// Named in SubQueryFuncName, so the framework calls PrimeiroAnexoQuery by that name to
        /// compute this value when querying.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public double? PrimeiroAnexo { get; set; }
        /// <summary>
        /// Builds a correlated subquery over ArquivoOperacaoVO that selects the file operation's Id
        /// with Max(1) applied. It keeps only rows whose operation matches the outer row's
        /// operation by both company Id and operation Id.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            var arquivoOperacao = new ArquivoOperacaoVO();

            // Used only as a typed path to the outer query's properties, reached through
            // fatherQuery and accessPathReference; it is never filled with data.
            var notaFiscal = new NotaFiscalFornecedorDevolucaoVO();

            var query = QueryCommand.OfSub(arquivoOperacao)
                .Select(() => arquivoOperacao.Operacao.Id)
                .Max(1);

            // Both restrictions are needed because an operation is matched on company and Id
            // together.
            return query.Where(DetachedCriteria.New(
                () => RestrictionExtensions.EqProperty(query, arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, notaFiscal.Operacao.Empresa.Id),
                () => RestrictionExtensions.EqProperty(query, arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, notaFiscal.Operacao.Id)));
        }
    }
}
