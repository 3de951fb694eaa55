/*
 * Records a user's request for a supervisor to release an operation, and the answer, one row per
 * request in TbOpr_SupervisorOperacaoLiberacao. Respondida and Liberada default to false, and the
 * answer fields (responder, DataResposta, UsuarioResposta) are nullable. PrimeiroAnexo is filled
 * by the subquery that PrimeiroAnexoQuery builds, matched to this row's operation and company.
 * DefaultTextExpressions picks Id and Observacao as the entity's text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Supervisao;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Supervisao
{
    [Table(Name = "TbOpr_SupervisorOperacaoLiberacao", Description = "Tabela de Liberação de Operações por Supervisor")]
    public class SupervisorOperacaoLiberacaoVO : PelnoDexEntity
    {
        [Veltatec.Data.Framework.Attributes.IncrementalKey]
        [Column(Name = "cSupervisorOperacaoLiberacao", Header = "Código", Description = "Código da Liberação de Operação")]
        public double? Id { get; set; }

        /// <summary>
        /// Both SupervisorResposta and UsuarioResposta use foreign key cUsuario; this one types the
        /// responder as a SupervisorOperacionalVO, the later one as a UsuarioVO.
        /// </summary>
        [BelongsTo(Name = "cSupervisorResposta", ForeignKey = "cUsuario", Description = "Código do Supervisor que Respondeu a Liberação", IsNullable = true)]
        public SupervisorOperacionalVO SupervisorResposta { get; set; }

        [BelongsTo(Name = "cUsuarioRequisitou", ForeignKey = "cUsuario", Description = "Código do Usuário que Requisitou a Liberação", IsNullable = false)]
        public UsuarioVO UsuarioRequisitou { get; set; }

        [Veltatec.Data.Framework.Attributes.BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação que Requisitou a Liberação", IsNullable = true)]
        public OperacaoVO Operacao { get; set; }

        [Column(Name = "Respondida", Header = "Respondida", Description = "Respondida?", Default = false)]
        public bool Respondida { get; set; }

        [Veltatec.Data.Framework.Attributes.Column(Name = "Liberada", Header = "Liberada", Description = "Liberada?", Default = false)]
        public bool Liberada { get; set; }

        /// <summary>
        /// The column is declared not nullable while the property is DateTime?, so Data must be set
        /// before the row is stored.
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "Data", Header = "Data", Description = "Data", IsNullable = false, IsOnlyDatePart = false)]
        public DateTime? Data { get; set; }

        [Veltatec.Data.Framework.Attributes.Column(Name = "DataResposta", Header = "DataResposta", Description = "Data da Resposta", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataResposta { get; set; }

        [Veltatec.Data.Framework.Attributes.Column(Name = "Observacao", Header = "Observação", Description = "Observação", Length = 500, IsNullable = true)]
        public string Observacao { get; set; }

        [Veltatec.Data.Framework.Attributes.BelongsTo(Name = "cUsuarioResposta", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioResposta { get; set; }

        #region Virtual

        /// <summary>
        /// Marked IsAppComputed and IsSubQuery; SubQueryFuncName names PrimeiroAnexoQuery as the
        /// method that builds the subquery for this value.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public double? PrimeiroAnexo { get; set; }


        /// <summary>
        /// Builds the subquery for PrimeiroAnexo over ArquivoOperacaoVO and ties it to the outer
        /// query through fatherQuery and accessPathReference.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            // These new instances serve as roots for the property paths written inside the lambdas
            // below.
            var arquivoOperacao = new ArquivoOperacaoVO();
            var supervisorOperacaoLiberacao = new SupervisorOperacaoLiberacaoVO();

            // The selected value is the operation id of a matching file row, not the id of the
            // file itself.
            var query = QueryCommand.OfSub(arquivoOperacao)
                .Select(() => arquivoOperacao.Operacao.Id).Max(1);

            // Two conditions tie the file row to the outer row: its operation's company id must
            // equal the outer row's operation company id, and its operation id must equal the
            // outer row's operation id. For example, with operation 42 of company 3, only files of
            // operation 42 in company 3 match.
            return query
                .Where(
                DetachedCriteria.New(
                    () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, supervisorOperacaoLiberacao.Operacao.Empresa.Id),
                    () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, supervisorOperacaoLiberacao.Operacao.Id))
            );
        }

        #endregion

        /// <summary>
        /// Returns Id, then Observacao. The lambdas capture this instance, so they read its current
        /// values when they are evaluated.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                var entityInstance = this;
                return ExpressionList.New(
                    () => entityInstance.Id,
                    () => entityInstance.Observacao);

            }
        }
    }
}
