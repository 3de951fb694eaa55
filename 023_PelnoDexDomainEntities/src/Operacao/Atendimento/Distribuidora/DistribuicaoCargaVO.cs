/*
 * Maps a cargo distribution, a delivery load assignment, to TbOpr_DistribuicaoCarga. Each
 * distribution has an incremental Id and references a company, an operation, a vehicle, a courier
 * and, optionally, the user who distributed it. Estado, Data, DataDistribuicao and
 * HoraDistribuicao are indexed columns for filtering. As in the conference mapping, PrimeiroAnexo
 * is not stored but produced by the correlated subquery that PrimeiroAnexoQuery builds over
 * operation attachments.
 */
using Veltatec.Data.Framework.Attributes;

using Veltatec.Data.Framework.SqlCommand;
using System;
using System.Data;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Atendimento.Distribuidora;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Upload;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento.Distribuidora
{
    /// <summary>
    /// Tabela de Distribuição de Carga
    /// </summary>
    [Table(Name = "TbOpr_DistribuicaoCarga", Description = "Tabela de Distribuição de Carga")]
    public class DistribuicaoCargaVO : PelnoDexEntity
    {
        #region Propriedades de chave

        /// <summary>
        /// The Id setter is protected, so only the class, its subclasses or the mapping framework
        /// assign the key.
        /// </summary>
        [Column(Name = "cDistribuicaoCarga", Header = "Código", Description = "Código do Distribuição de Carga")]
        [IncrementalKey]
        public double? Id { get; protected set; }
        /// <summary>
        /// Empresa carries no CompositeKeyPart here, so the company takes part only as a reference,
        /// unlike in the agenda mapping.
        /// </summary>
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação")]
        public PelnoDex.Domain.Entities.Operacao.Generic.OperacaoVO Operacao { get; set; }

        #endregion
        /// <summary>
        /// Estado is stored as a DistribuicaoCargaEstadoEnum and indexed.
        /// </summary>
        [Column(Name = "Estado", Header = "Estado", Description = "Tipo da Parcela do Documento")]
        [Index]
        public DistribuicaoCargaEstadoEnum Estado { get; set; }

        [BelongsTo(Name = "cVeiculo", ForeignKey = "cVeiculo", Description = "Código do Veículo")]
        public PelnoDex.Domain.Entities.Cadastro.Veiculo.VeiculoVO Veiculo { get; set; }

        [BelongsTo(Name = "cEntregador", ForeignKey = "cEntregador", Description = "Código da Entregador")]
        public PelnoDex.Domain.Entities.Cadastro.Atendimento.EntregadorVO Entregador { get; set; }

        /// <summary>
        /// Data is a nullable timestamp that keeps the time of day. The distribution moment itself
        /// is kept apart: a date in DataDistribuicao and a TimeSpan in HoraDistribuicao.
        /// </summary>
        [Column(Name = "Data", Header = "Data", IsOnlyDatePart = false, Description = "Data", IsNullable = true)]
        [Index]
        public DateTime? Data { get; set; }

        [Column(Name = "DataDistribuicao", Header = "Data Distribuição", Description = "Data Distribuição")]
        [Index]
        public DateTime DataDistribuicao { get; set; }

        [Column(Name = "HoraDistribuicao", Header = "Hora Distribuição", Description = "Hora Distribuição")]
        [Index]
        public TimeSpan HoraDistribuicao { get; set; }

        /// <summary>
        /// The column cUsuarioDistribuicao points at the user key cUsuario. It may be null when no
        /// distributing user is recorded.
        /// </summary>
        [BelongsTo(Name = "cUsuarioDistribuicao", ForeignKey = "cUsuario", IsNullable = true)]
        public PelnoDex.Domain.Entities.Cadastro.Seguranca.UsuarioVO UsuarioDistribuicao { get; set; }

        /// <summary>
        /// The note is nullable and stored as a non-Unicode string. Unlike the agenda note, it
        /// declares no length.
        /// </summary>
        [Column(Name = "Observacao", Header = "Observação", IsNullable= true, DbType = DbType.AnsiString)]
        public string Observacao { get; set; }

        /// <summary>
        /// The framework fills this value from PrimeiroAnexoQuery, named through nameof, instead of
        /// reading a stored column.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = nameof(PrimeiroAnexoQuery))]
        public double? PrimeiroAnexo { get; set; }

        /// <summary>
        /// This builds a subquery over ArquivoOperacaoVO that is tied to the outer distribution row
        /// through fatherQuery and accessPathReference.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            try
            {
                ArquivoOperacaoVO arquivoOperacao = new PelnoDex.Domain.Entities.Upload.ArquivoOperacaoVO();

                // The subquery selects the attachment's operation Id and applies Max(1) to that
                // selection.
                var query = QueryCommand.OfSub(arquivoOperacao).Select(() => arquivoOperacao.Operacao.Id).Max(1);

                // The subquery is correlated on company Id and on operation Id. The outer-side
                // paths are given through this.Operacao, inside the lambdas passed to
                // DetachedCriteria.New.
                return
                    query
                      .Where(
                         DetachedCriteria.New(
                                () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, this.Operacao.Empresa.Id),
                                () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, this.Operacao.Id)
                              )
                      );

            }
            catch
            {

                // A bare throw rethrows the caught exception with its original stack trace.
                throw;
            }
        }

        #region Relacionamentos

        #endregion
    }
}
