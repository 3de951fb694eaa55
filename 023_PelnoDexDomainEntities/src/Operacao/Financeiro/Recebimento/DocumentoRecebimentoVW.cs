/*
 * Reads receipt headers from a database view defined by an embedded SQL resource, inheriting every
 * DocumentoRecebimentoVO column and adding the IPersisted and IManagedEntity contracts.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Util;
using Veltatec.Domain.Contracts.Contracts.Persistence;
using Veltatec.Data.Framework.Manager;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento
{
    /// <summary>
    /// The view script must return columns under the inherited mapping names, including
    /// cDocumentoRecebimento.
    /// </summary>
    [Table(Name = "VwOpr_FinanceiroDocumentoRecebimento", Description = "View de Recebimento de Documentos", IsView = true, Resource = "View.VwOpr_FinanceiroDocumentoRecebimento.sql")]
    public class DocumentoRecebimentoVW : DocumentoRecebimentoVO, IPersisted, IManagedEntity
    {
        #region [[ const ]]

        /// <summary>
        /// A public parameterless constructor is declared for creating the entity without
        /// arguments.
        /// </summary>
        public DocumentoRecebimentoVW() { }

        #endregion
    }
}
