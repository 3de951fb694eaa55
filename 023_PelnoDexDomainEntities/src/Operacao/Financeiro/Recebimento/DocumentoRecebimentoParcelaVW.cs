/*
 * Reads receipt installments from a database view whose SQL is loaded from an embedded resource,
 * inheriting every column of DocumentoRecebimentoParcelaVO and adding the IPersisted and
 * IManagedEntity contracts.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Util;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts.Persistence;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento
{
    /// <summary>
    /// IsView = true with Resource pointing to the view script; the view must expose columns
    /// matching the inherited mapping names.
    /// </summary>
    [Table(Name = "VwOpr_FinanceiroDocumentoRecebimentoParcela", Description = "View de Recebimentos de Parcela de Documento Financeiro", IsView = true, Resource = "View.VwOpr_FinanceiroDocumentoRecebimentoParcela.sql")]
    public class DocumentoRecebimentoParcelaVW : DocumentoRecebimentoParcelaVO, IPersisted, IManagedEntity
    {
        #region [[ const ]]

        /// <summary>
        /// A public parameterless constructor is declared, so the entity can be created without
        /// arguments.
        /// </summary>
        public DocumentoRecebimentoParcelaVW() { }

        #endregion
    }
}
