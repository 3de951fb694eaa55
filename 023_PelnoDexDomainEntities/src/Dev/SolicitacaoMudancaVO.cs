/*
 * Maps one change request onto table TbDev_SolicitacaoMudanca through the data framework's
 * attributes: an incremental numeric key, links to an operation, a project, an optional
 * pre-request, an optional client and the users who opened and closed it, plus columns for state,
 * priority, type, timestamps and notes. The PrimeiroAnexo column is marked as computed and backed
 * by a subquery, which the framework finds by the method name given in SubQueryFuncName,
 * PrimeiroAnexoQuery. DefaultText and DefaultTextExpressions both build the display text from the
 * same two members, Id and Estado.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Enums.Dev;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Dev
{
    /// <summary>
    /// The Table attribute binds every instance to TbDev_SolicitacaoMudanca; each Column or
    /// BelongsTo Name below is the column used in that table.
    /// </summary>
    [Table(Name = "TbDev_SolicitacaoMudanca", Description = "Tabela de Solicitação de Mudança")]
    public class SolicitacaoMudancaVO : PelnoDexEntity
    {
        #region Properties

        // Chave Primária
        [IncrementalKey]
        [Column(
            Name = "cSolicitacaoMudanca",
            Header = "Código"
            )]
        public double? Id { get; protected set; }

        /// <summary>
        /// The operation link is required and is what PrimeiroAnexoQuery correlates on, through
        /// both Operacao.Id and Operacao.Empresa.Id.
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao")]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cProjeto", ForeignKey = "cProjeto")]
        public ProjetoVO Projeto { get; set; }

        /// <summary>
        /// This link and the client link below are declared nullable, so a request can exist
        /// without a pre-request or a client.
        /// </summary>
        [BelongsTo(Name = "cPreSolicitacaoMudanca", ForeignKey = "cPreSolicitacaoMudanca", IsNullable = true)]
        public PreSolicitacaoMudancaVO PreSolicitacao { get; set; }

        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", IsNullable = true)]
        public ClienteVO Cliente { get; set; }

        [Column(
            Name = "Estado",
            Header = "Estado"
            )]
        public SolicitacaoMudancaEstadoEnum Estado { get; set; }

        /// <summary>
        /// Default 0 selects the priority enum member whose value is 0 when no value is supplied.
        /// </summary>
        [Column(
            Name = "Prioridade",
            Header = "Prioridade",
            Default = 0
            )]
        public SolicitacaoMudancaPrioridadeEnum Prioridade { get; set; }

        [Column(
            Name = "Tipo",
            Header = "Tipo",
            Default = SolicitacaoMudancaTipoEnum.Bug
            )]
        public SolicitacaoMudancaTipoEnum Tipo { get; set; }

        /// <summary>
        /// PrioridadeOrdem is nullable, so a request may carry no position in the priority
        /// ordering.
        /// </summary>
        [Column(
            Name = "PrioridadeOrdem",
            Header = "Ordem",
            IsNullable = true
            )]
        public int? PrioridadeOrdem { get; set; }

        /// <summary>
        /// Name is this table's column and ForeignKey is the user key it points to, so the
        /// requesting user and the finishing user are two columns pointing at the same cUsuario
        /// key.
        /// </summary>
        [BelongsTo(Name = "cUsuarioSolicitacao", ForeignKey = "cUsuario")]
        public UsuarioVO UsuarioSolicitacao { get; set; }

        /// <summary>
        /// Date, time and combined timestamp of the request are kept as three separate columns;
        /// IsOnlyDatePart = false on the third keeps its time portion.
        /// </summary>
        [Column(
            Name = "DataSolicitacao",
            Header = "Data Solicitação"
            )]
        public DateTime DataSolicitacao { get; set; }

        [Column(
            Name = "HoraSolicitacao",
            Header = "Hora Solicitação"
            )]
        public TimeSpan HoraSolicitacao { get; set; }

        [Column(
            Name = "DataHoraSolicitacao",
            Header = "Data/Hora Solicitação",
            IsOnlyDatePart = false
            )]
        public DateTime DataHoraSolicitacao { get; set; }

        /// <summary>
        /// The finishing user and the finishing date, time and timestamp below are all nullable.
        /// </summary>
        [BelongsTo(Name = "cUsuarioFinalizacao", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioFinalizacao { get; set; }

        [Column(
            Name = "DataFinalizacao",
            Header = "Data Solicitação",
            IsNullable = true)]
        public DateTime? DataFinalizacao { get; set; }

        [Column(
            Name = "HoraFinalizacao",
            Header = "Hora Solicitação",
            IsNullable = true)]
        public TimeSpan? HoraFinalizacao { get; set; }

        [Column(
            Name = "DataHoraFinalizacao",
            Header = "Data/Hora Solicitação",
            IsOnlyDatePart = false,
            IsNullable = true
            )]
        public DateTime? DataHoraFinalizacao { get; set; }

        /// <summary>
        /// DataUltimaPrevisao is a nullable full timestamp, with IsOnlyDatePart = false keeping its
        /// time portion.
        /// </summary>
        [Column(
            Name = "DataUltimaPrevisao",
            Header = "Data/Hora Previsão",
            IsOnlyDatePart = false,
            IsNullable = true
            )]
        public DateTime? DataUltimaPrevisao { get; set; }

        /// <summary>
        /// Observacao is required and limited to 2000 characters, while ObservacaoRelease below has
        /// the same length but may be null.
        /// </summary>
        [Column(
            Name = "Observacao",
            Header = "Observação",
            Length = 2000,
            IsNullable = false
            )]
        public string Observacao { get; set; }

        [Column(
            Name = "ObservacaoRelease",
            Header = "Observação Release",
            Length = 2000,
            IsNullable = true
            )]
        public string ObservacaoRelease { get; set; }

        /// <summary>
        /// The column is declared non-nullable with default 0, although the property type is a
        /// nullable double.
        /// </summary>
        [Column(
            Name = "Modulo",
            Header = "Módulo",
            IsNullable = false,
            Default = 0
            )]
        public double? Modulo { get; set; }

        [Column(
            Name = "Funcao",
            Header = "Função",
            IsNullable = true
            )]
        public string Funcao { get; set; }

        /// <summary>
        /// Both flags below default to false when not supplied.
        /// </summary>
        [Column(
            Name = "IsAtiva",
            Header = "Ativa?",
            Default = false
            )]
        public bool IsAtiva { get; set; }

        [Column(
            Name = "IsModificada",
            Header = "Modificada?",
            Default = false
            )]
        public bool IsModificada { get; set; }

        /// <summary>
        /// PrimeiroAnexo is filled from the subquery returned by PrimeiroAnexoQuery rather than
        /// from a plain column read.
        /// </summary>
        [Column(
            Name = "PrimeiroAnexo",
            Header = "Primeiro Anexo",
            IsAppComputed = true,
            IsSubQuery = true,
            SubQueryFuncName = "PrimeiroAnexoQuery"
            )]
        public double? PrimeiroAnexo { get; set; }
        /// <summary>
        /// Builds a subquery over ArquivoOperacaoVO that selects the file's operation Id with
        /// Max(1) applied, and correlates it with the outer query's row, which accessPathReference
        /// locates inside fatherQuery.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {

            // Both fresh instances only serve as roots for the lambdas that name property paths;
            // none of their values is set here.
            ArquivoOperacaoVO arquivoOperacao = new ArquivoOperacaoVO();
            SolicitacaoMudancaVO solicitacao = new SolicitacaoMudancaVO();

            var query = QueryCommand.OfSub(arquivoOperacao).Select(
                    () => arquivoOperacao.Operacao.Id
                ).Max(1);

            // The first filter matches the file's operation company to the outer request's
            // operation company, and the second matches the operation Ids, so only files of this
            // request's own operation are considered.
            return query
                .Where(
                    DetachedCriteria.New(
                        () => RestrictionExtensions.EqProperty(
                            query,
                            arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id,
                            fatherQuery,
                            accessPathReference,
                            solicitacao.Operacao.Empresa.Id
                            )
                        )
                    )
                .Where(
                    DetachedCriteria.New(
                        () => RestrictionExtensions.EqProperty(
                            query,
                            arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id,
                            fatherQuery,
                            accessPathReference,
                            solicitacao.Operacao.Id
                            )
                        )
                    )
                ;
        }
        #endregion

        #region Text and Expressions

        /// <summary>
        /// Id is formatted with no decimals, so Id 42.0 with a state described as "Aberta" gives
        /// "42 - Aberta"; a null Id formats as empty, giving " - Aberta".
        /// </summary>
        public override string DefaultText => $"{Id:0} - " + EnumUtils.Description(Estado);

        /// <summary>
        /// Lists as expressions the same two members DefaultText reads, Id and Estado, so the
        /// display text can also be built from them in a query.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                SolicitacaoMudancaVO entityInstance = this;
                return ExpressionList.New(() => entityInstance.Id, () => entityInstance.Estado);
            }
        }
        #endregion
    }
}
