/*
 * Reads the view VwOpr_NotaFiscalFornecedorConsultaDestinatario, which has every column of
 * NotaFiscalFornecedorConsultaDestinatarioVO plus an IsLancada flag. The view SQL is taken from
 * the named resource.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor
{
    [Table(Name = "VwOpr_NotaFiscalFornecedorConsultaDestinatario",
        Description = "View de Notas Fiscais de Fornecedor Consulta Destinatário",
        IsView = true, Resource = "View.VwOpr_NotaFiscalFornecedorConsultaDestinatario.sql")]
    public class NotaFiscalFornecedorConsultaDestinatarioVW : NotaFiscalFornecedorConsultaDestinatarioVO
    {
        #region Propriedades

        /// <summary>
        /// Declared only on the view and defaulting to false, so this flag has no column in the
        /// table mapping.
        /// </summary>
        [Column(Name = "IsLancada", Header = "Lançada?", Default = false)]
        public Boolean IsLancada { get; set; }

        #endregion Propriedades

    }
}
