/*
 * Persists the header of a devolution of own-issued invoices, keyed by its operation and linked to
 * the original invoice, the CFOP and the users who last changed or cancelled it. It keeps running
 * totals of returned quantity and value, a cancellation date and an indexed state that defaults to
 * open. It also exposes an app-computed column whose value is filled by a correlated subquery that
 * the class builds itself, so the framework calls PrimeiroAnexoQuery when it reads PrimeiroAnexo.
 */
using System;
using System.Linq;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Enums.NotaFiscal;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria
{
    [Table(Name = "TbOpr_NotaFiscalPropriaDevolucao", Description="Tabela de Devolução de Notas Fiscais Próprias")]
    public class NotaFiscalPropriaDevolucaoVO : PelnoDexPersistableEntity
    {
        /// <summary>
        /// The operation is the composite key part, so each operation has at most one devolution
        /// header.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação")]
        public OperacaoVO Operacao { get; set; }
        
        /// <summary>
        /// Links to the source invoice through the Numero column.
        /// </summary>
        [BelongsTo(Name = "Numero", ForeignKey = "Numero", Description = "Nota Fiscal de Entrada")]
        public NotaFiscalPropriaVO NotaFiscalPropria { get; set; }

        [BelongsTo(Name = "cCfop", ForeignKey = "cCfop", Description = "Código do CFOP", IsNullable = true)]
        public EfdCfopVO Cfop { get; set; }

        [BelongsTo(Name = "cUsuarioUltimaAlteracao", ForeignKey = "cUsuario", Description = "Código do Usuario", IsNullable = true)]
        public UsuarioVO UsuarioUltimaAlteracao { get; set; }

        /// <summary>
        /// Holds the key of the own-issued invoice generated for this devolution as text, and stays
        /// null until one exists.
        /// </summary>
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
        /// Indexed for filtering by state; new rows start as DevolucaoEstadoEnum.Aberto.
        /// </summary>
        [Index]
        [Column(Name = "Estado", Header = "Estado", Description = "Estado da Devolução", Default = DevolucaoEstadoEnum.Aberto)]
        public DevolucaoEstadoEnum Estado { get; set; }

        /// <summary>
        /// Marked deprecated in the mapping; Estado holds the devolution state.
        /// </summary>
        [Column(Name = "IsConcluida", Header = "IsConcluida",
            IsDeprecated = true)]
        public bool IsConcluida { get; set; }

        /// <summary>
        /// The framework finds the builder by the string in SubQueryFuncName, so renaming
        /// PrimeiroAnexoQuery without updating that string breaks the link.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public double? PrimeiroAnexo { get; set; }

        /// <summary>
        /// Receives the outer query and the access path that points at this entity inside it, and
        /// returns a subquery tied to that outer row.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            try
            {
                // Both instances serve only as roots for the property expressions in the lambdas
                // below; their values are never read.
                var arquivoOperacao = new ArquivoOperacaoVO();
                var notaFiscal = new NotaFiscalPropriaDevolucaoVO();
                // Selects the operation Id of ArquivoOperacaoVO rows, limited through Max(1).
                var query = QueryCommand.OfSub(arquivoOperacao)
                    .Select(() => arquivoOperacao.Operacao.Id)
                    .Max(1);

                // Correlates the subquery with the outer row on two conditions: the file's
                // operation company equals this devolution's operation company, and the file's
                // operation Id equals this devolution's operation Id.
                return query.Where(
                    DetachedCriteria.New(
                        () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery,
                            accessPathReference, notaFiscal.Operacao.Empresa.Id),
                        () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery,
                            accessPathReference, notaFiscal.Operacao.Id)));

            }
            catch
            {
                // Rethrows without wrapping, so callers see the original exception and stack
                // trace.
                throw;
            }
        }
    }

}
