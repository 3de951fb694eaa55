/*
 * Records one state change of a change request as a history row: the request, the old and new
 * states, the acting user, an optional operation, timestamps, an optional forecast and a note. The
 * attributes map each property to a column or foreign key. PrimeiroAnexo gets its value from a
 * subquery that PrimeiroAnexoQuery builds, linking operation files back to this row's operation.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;

using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Enums.Dev;

using System;
using System.ComponentModel;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;


namespace PelnoDex.Domain.Entities.Dev
{
    [Table(Name = "TbDev_SolicitacaoMudancaHistorico", Description = "Tabela de Histórico de Solicitações de Mudança")]
    public class SolicitacaoMudancaHistoricoVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cSolicitacaoMudancaHistorico", Header = "Código")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Required link to the request; unlike Operacao it carries no IsNullable flag.
        /// </summary>
        [BelongsTo(Name = "cSolicitacaoMudanca", ForeignKey = "cSolicitacaoMudanca")]
        public SolicitacaoMudancaVO Solicitacao { get; set; }

        [Column(Name = "EstadoAnterior", Header = "EstadoAnterior")]
        public SolicitacaoMudancaEstadoEnum EstadoAnterior { get; set; }

        [Column(Name = "EstadoNovo", Header = "EstadoNovo")]
        public SolicitacaoMudancaEstadoEnum EstadoNovo { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", IsNullable = true)]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }

        [Column(Name = "Data", Header = "Data")]
        public DateTime Data { get; set; }

        [Column(Name = "Hora", Header = "Hora")]
        public TimeSpan Hora { get; set; }

        /// <summary>
        /// Date and time are stored both split into Data and Hora and combined here; these are
        /// plain properties, so whoever sets them must keep all three in step.
        /// </summary>
        [Column(Name = "DataHora", Header = "Data/Hora", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        [Column(Name = "DataPrevisao", Header = "Data Previsão", IsNullable = true)]
        public DateTime? DataPrevisao { get; set; }

        [Column(Name = "HoraPrevisao", Header = "Hora Previsão", IsNullable = true)]
        public TimeSpan? HoraPrevisao { get; set; }

        [Column(Name = "Observacao", Header = "Observação", Length = 2000, IsNullable = true)]
        public string Observacao { get; set; }

        /// <summary>
        /// SubQueryFuncName must stay equal to the name of the method below, which builds this
        /// column's subquery.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public double? PrimeiroAnexo { get; set; }

        /// <summary>
        /// fatherQuery is the outer query over this history table and accessPathReference its path
        /// to this entity; EqProperty receives both, so each condition compares the file's
        /// operation with the outer row's operation.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            // Used only inside the lambdas to name file properties.
            ArquivoOperacaoVO arquivoOperacao = new ArquivoOperacaoVO();           
            // Selects the file's Operacao.Id under Max, so the column holds an operation id, not
            // the file's own id.
            QueryCommand query = QueryCommand.OfSub(arquivoOperacao).Select(() => arquivoOperacao.Operacao.Id).Max(1);

            // A naming template whose Operacao paths stand for the outer row's columns.
            SolicitacaoMudancaHistoricoVO solicitacaoHistorico = new SolicitacaoMudancaHistoricoVO();
            // Files must match this row's operation on both company id and operation id.
            return query.Where(
                    DetachedCriteria.New(
                        () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, solicitacaoHistorico.Operacao.Empresa.Id),
                        () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, solicitacaoHistorico.Operacao.Id)
                    )
            );
        }

        /// <summary>
        /// The entry is labelled by the description of the state it moved to.
        /// </summary>
        public override string DefaultText => this.EstadoNovo.Description();
    }
}
