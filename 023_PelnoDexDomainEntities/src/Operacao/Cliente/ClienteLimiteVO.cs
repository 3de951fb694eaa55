/*
 * Stores a client credit limit keyed by its operation, with a total limit, a monthly limit, an
 * optional end date and a history text. PrimeiroAnexo is not a stored value. Its column attribute
 * names PrimeiroAnexoQuery, which builds a correlated subquery over ArquivoOperacaoVO rows
 * matching this limit's operation and company. The subquery receives the outer query and the
 * access path so it can bind to the right parent row.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Cliente
{
    [Table(Name = "TbOpr_ClienteLimite", Description = "Tabela de Limites de Clientes")]
    public class ClienteLimiteVO : PelnoDexEntity
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código do Limite", IsNullable = false)]
        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// Points at the ClienteVW view type rather than a client table entity.
        /// </summary>
        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", Description = "Código do Cliente", IsNullable = false)]
        public ClienteVW Cliente { get; set; }

        [Column(Name = "ValorLimite", Header = "Valor", Description = "Valor do Limite")]
        public decimal ValorLimite { get; set; }

        /// <summary>
        /// Defaults to 0, while ValorLimite has no default.
        /// </summary>
        [Column(Name = "ValorLimiteMensal", Header = "Valor Mensal", Description = "Valor do Limite Mensal", Default = 0)]
        public decimal ValorLimiteMensal { get; set; }

        /// <summary>
        /// Nullable; a null value means no end date has been recorded for the limit.
        /// </summary>
        [Column(Name = "DataEncerramento", Header = "DataEncerramento", Description = "Data Encerramento do Limite", IsNullable = true)]
        public DateTime? DataEncerramento { get; set; }

        [Column(Name = "Historico", Header = "Histórico", Description = "Histórico de Limite", IsNullable = true)]
        public string Historico { get; set; }


        #region PrimeiroAnexo
        /// <summary>
        /// SubQueryFuncName must match the method name exactly; renaming PrimeiroAnexoQuery without
        /// updating this string breaks the link.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public double? PrimeiroAnexo { get; set; }

        /// <summary>
        /// Builds the subquery for PrimeiroAnexo. It selects Operacao.Id from ArquivoOperacaoVO,
        /// limited by Max(1). Two EqProperty conditions then correlate it with fatherQuery through
        /// accessPathReference, so the subquery is meaningful only inside a parent query over
        /// ClienteLimiteVO.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            // The two empty instances serve only as roots for the property paths written in the
            // lambdas below.
            var arquivoOperacao = new ArquivoOperacaoVO { };
            var clienteLimiteVO = new ClienteLimiteVO { };

            var query = QueryCommand.OfSub(arquivoOperacao)
                .Select(() => arquivoOperacao.Operacao.Id)
                .Max(1);

            // Both the company id and the operation id must match, so attachments from another
            // company that happen to share an operation id are left out.
            return query.Where(DetachedCriteria
                    .New(
                        () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, clienteLimiteVO.Operacao.Empresa.Id),
                        () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, clienteLimiteVO.Operacao.Id)
                    )
                );
        }
        #endregion
    }
}
