using PelnoDex.Domain.Contracts;
using System;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;

using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Dev;
using System.Linq.Expressions;
using System.Collections.Generic;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.SqlCommand;
using static Veltatec.Data.Framework.Criteria.RestrictionExtensions;

using PelnoDex.Domain.Entities.Upload;

using Newtonsoft.Json;

namespace PelnoDex.Domain.Entities.Dev
{
    /// <summary>
    /// The <see cref="PreSolicitacaoMudancaVO"/> class.
    /// </summary>
    [Table(Name = "TbDev_PreSolicitacaoMudanca", Description = "Tabela de Pré-Solicitação de Mudança")]
    public class PreSolicitacaoMudancaVO : PelnoDexEntity
    {
        #region Propriedades

        /// <summary>
        /// Obtém ou define código.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cPreSolicitacaoMudanca", Header = "Código")]
        public double? Id { get; set; }

        /// <summary>
        /// Obtém ou define Operacao.
        /// </summary>
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao")]
        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// Obtém ou define Projeto.
        /// </summary>
        [BelongsTo(Name = "cProjeto", ForeignKey = "cProjeto")]
        public ProjetoVO Projeto { get; set; }

        /// <summary>
        /// Obtém ou define cliente.
        /// </summary>
        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", IsNullable = true)]
        public ClienteVO Cliente { get; set; }

        /// <summary>
        /// Obtém ou define estado.
        /// </summary>
        [Column(Name = "Estado", Header = "Estado")]
        public PreSolicitacaoMudancaEstadoEnum Estado { get; set; }

        /// <summary>
        /// Obtém ou define tipo.
        /// </summary>
        [Column(Name = "Tipo", Header = "Tipo")]
        public PreSolicitacaoMudancaTipoEnum Tipo { get; set; }

        /// <summary>
        /// Obtém ou define Finalização.
        /// </summary>
        [Column(Name = "DataFinalizacao", Header = "Data Solicitação", IsNullable = true)]
        public DateTime? DataFinalizacao { get; set; }

        /// <summary>
        /// Obtém ou define Finalização.
        /// </summary>
        [Column(Name = "HoraFinalizacao", Header = "Hora Solicitação", IsNullable = true)]
        public TimeSpan? HoraFinalizacao { get; set; }

        /// <summary>
        /// Obtém ou define Finalização.
        /// </summary>
        [Column(Name = "DataHoraFinalizacao", Header = "Data/Hora Solicitação", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraFinalizacao { get; set; }

        /// <summary>
        /// Obtém ou define UltimaPrevisao.
        /// </summary>
        [Column(Name = "DataUltimaPrevisao", Header = "Data/Hora Previsão", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataUltimaPrevisao { get; set; }

        /// <summary>
        /// Obtém ou define Observacao.
        /// </summary>
        [Column(Name = "Observacao", Header = "Observação", Length = 2000, IsNullable = false)]
        public string Observacao { get; set; }

        /// <summary>
        /// Obtém ou define Modulo.
        /// </summary>
        [Column(Name = "Modulo", Header = "Módulo", IsNullable = false, Default = 0)]
        public double? Modulo { get; set; }

        /// <summary>
        /// Obtém ou define Funcao.
        /// </summary>
        [Column(Name = "Funcao", Header = "Função", IsNullable = true)]
        public string Funcao { get; set; }

        /// <summary>
        /// Obtém ou define IsAtiva.
        /// </summary>
        [Column(Name = "IsAtiva", Header = "Ativa?", Default = false)]
        public bool IsAtiva { get; set; }

        /// <summary>
        /// Obtém o ID do primeiro anexo da operação relacionada (via query correlata).
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public double? PrimeiroAnexo { get; set; }

        /// <summary>
        /// Subquery correlacionada para obter o ID do primeiro anexo da operação da solicitação.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {
            // Placeholder instances used only so the lambdas can name columns; their values are
            // never read.
            var arquivoOperacao = new ArquivoOperacaoVO();
            // Correlation paths are taken from SolicitacaoMudancaVO rather than this class, so the
            // outer query must expose Operacao.Empresa.Id and Operacao.Id along the
            // accessPathReference path.
            var solicitacao = new SolicitacaoMudancaVO();

            // Projects the operation id of the file rows, capped to one row by Max(1) so the
            // result fits a single column; with no matching file the column is null.
            var query = QueryCommand.OfSub(arquivoOperacao)
                .Select(() => arquivoOperacao.Operacao.Id)
                .Max(1);

            // Both equalities must hold: the file's operation must match the outer row on company
            // and on id, so equal ids in different companies stay apart.
            return query.Where(DetachedCriteria.New(
                () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, solicitacao.Operacao.Empresa.Id),
                () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, solicitacao.Operacao.Id)));
        }
        #endregion

        #region Propriedades (Readonly)

        /// <summary>
        /// Obtém o texto padrão.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            // A new instance is built on every access only to give the expressions a target; the
            // list names Id, Estado and Observacao, the columns DefaultText reads, so the two stay
            // in step.
            get
            {
                // This throwaway instance is never populated; only the member paths in the lambdas
                // matter.
                var entityInstance = new PreSolicitacaoMudancaVO();

                // Keep this list matched with the fields used by DefaultText below, or the text
                // will be built from columns that were not loaded.
                return ExpressionList.New(() => entityInstance.Id,
                                          () => entityInstance.Estado,
                                          () => entityInstance.Observacao);
            }
        }

        /// <summary>
        /// Obtém o texto padrão.
        /// </summary>
        public override string DefaultText
        {
            // Example: Id 42.0, Estado with description "Aberta" and a 150-character Observacao
            // give "42 - Aberta - " followed by the first 100 characters.
            get
            {
                // The "{0:0}" format rounds the double Id to an integer with no decimals; a null
                // Id gives an empty first part.
                return string.Format("{0:0} - {1} - {2}", this.Id, EnumUtils.Description(this.Estado), StringUtils.Left(this.Observacao, 100));
            }
        }
        #endregion
    }
}
