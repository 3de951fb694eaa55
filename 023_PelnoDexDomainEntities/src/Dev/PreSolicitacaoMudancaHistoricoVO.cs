using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Enums.Dev;
using System;
using static Veltatec.Data.Framework.Criteria.RestrictionExtensions;

using Newtonsoft.Json;

namespace PelnoDex.Domain.Entities.Dev
{
    /// <summary>
    /// The <see cref="PreSolicitacaoMudancaHistoricoVO"/> class.
    /// </summary>
    [Table(Name = "TbDev_PreSolicitacaoMudancaHistorico", Description = "Tabela de Histórico de Pré-Solicitações de Mudança")]
    public class PreSolicitacaoMudancaHistoricoVO : PelnoDexEntity
    {
        #region Propriedades

        /// <summary>
        /// Obtém ou define código.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cPreSolicitacaoMudancaHistorico", Header = "Código")]
        public double? Id { get; set; }

        /// <summary>
        /// Obtém ou define pré-solicitação.
        /// </summary>
        [BelongsTo(Name = "cPreSolicitacaoMudanca", ForeignKey = "cPreSolicitacaoMudanca")]
        public PreSolicitacaoMudancaVO PreSolicitacao { get; set; }

        /// <summary>
        /// Obtém ou define Estado Anterior.
        /// </summary>
        [Column(Name = "EstadoAnterior", Header = "EstadoAnterior")]
        public PreSolicitacaoMudancaEstadoEnum EstadoAnterior { get; set; }

        /// <summary>
        /// Obtém ou define Estado Novo.
        /// </summary>
        [Column(Name = "EstadoNovo", Header = "EstadoNovo")]
        public PreSolicitacaoMudancaEstadoEnum EstadoNovo { get; set; }

        /// <summary>
        /// Obtém ou define operação.
        /// Referência para a operação para informações de data/hora.
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", IsNullable = true)]
        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// Obtém ou define Data.
        /// Campo manual ou pode conter a referencia da data/hora da operação relacionada.
        /// </summary>
        [Column(Name = "Data", Header = "Data")]
        public DateTime Data { get; set; }

        /// <summary>
        /// Obtém ou define hora.
        /// </summary>
        [Column(Name = "Hora", Header = "Hora")]
        public TimeSpan Hora { get; set; }

        /// <summary>
        /// Obtém ou define data/hora.
        /// </summary>
        [Column(Name = "DataHora", Header = "Data/Hora", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        /// <summary>
        /// Obtém ou define DataPrevisao.
        /// Apenas para records rastreáveis.
        /// </summary>
        [Column(Name = "DataPrevisao", Header = "Data Previsão", IsNullable = true)]
        public DateTime? DataPrevisao { get; set; }

        /// <summary>
        /// Obtém ou define HoraPrevisao.
        /// Apenas para records rastreáveis.
        /// </summary>
        [Column(Name = "HoraPrevisao", Header = "Hora Previsão", IsNullable = true)]
        public TimeSpan? HoraPrevisao { get; set; }

        /// <summary>
        /// Obtém ou define Observacao.
        /// </summary>
        [Column(Name = "Observacao", Header = "Observação", Length = 2000, IsNullable = true)]
        public string Observacao { get; set; }

        /// <summary>
        /// Obtém o ID do primeiro anexo da operação relacionada ao histórico
        /// (via SolicitacaoMudancaHistorico -> Operacao -> Anexos).
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public double? PrimeiroAnexo { get; set; }

        /// <summary>
        /// Builds the correlated subquery that fills PrimeiroAnexo; the column attribute names it
        /// through SubQueryFuncName, so renaming it or changing its parameters breaks that binding.
        /// fatherQuery and accessPathReference tie the inner columns to the row of the outer query.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            // These instances are never filled; they exist only so the lambdas below can name
            // properties and the query builder can turn them into column paths.
            var arquivoOperacao = new ArquivoOperacaoVO();
            // The outer columns are resolved through the SolicitacaoMudancaHistoricoVO type, not
            // this class, so the correlation uses that entity's Operacao path.
            var solicitacaoHistorico = new SolicitacaoMudancaHistoricoVO();

            // Selects the operation id of matching file rows, not a file id, and Max(1) limits the
            // subquery to one row so it can serve as a scalar column. With no file attached to the
            // operation the value is null.
            var query = QueryCommand.OfSub(arquivoOperacao)
                .Select(() => arquivoOperacao.Operacao.Id)
                .Max(1);

            // Both conditions are combined: company and operation id must match the outer row, so
            // operations with the same id under another company never match.
            return query.Where(DetachedCriteria.New(
                () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, solicitacaoHistorico.Operacao.Empresa.Id),
                () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, solicitacaoHistorico.Operacao.Id)));
        }

        /// <summary>
        /// Obtém o texto padrão.
        /// </summary>
        public override string DefaultText
        {
            // Only the description of the new state is shown, so two history rows with the same
            // EstadoNovo display the same text.
            get
            {
                // EnumUtils.Description gives the enum's display text, not its numeric value.
                return EnumUtils.Description(EstadoNovo);
            }
        }
        #endregion
    }
}
