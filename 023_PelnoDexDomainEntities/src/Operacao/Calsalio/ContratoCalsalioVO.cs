/*
 * Maps the main contract into TbEgn_ContratoCalsalio, with links to company, operation, user and
 * an optional client. The computed PrimeiroAnexo value is filled from PrimeiroAnexoQuery, which
 * builds a correlated subquery over ArquivoOperacaoVO. DefaultText shows a contract as the client
 * name plus the adhesion date. DefaultTextExpressions names the member paths that the text reads,
 * so the two must change together.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Contracts;
using System.Data;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Upload;

namespace PelnoDex.Domain.Entities.Operacao.Calsalio
{
    /// <summary>
    /// Main contract record, linked to a company, an operation and the user who created it.
    /// Additions hang off it through cContratoCalsalio.
    /// </summary>
    [Table(Name = "TbEgn_ContratoCalsalio", Description = "Tabela de Contrato Calsalio")]
    public class ContratoCalsalioVO : PelnoDexEntity
    {
        public const string ARQUIVO_EXTENSAO = ".egc";

        [IncrementalKey]
        [Column(Name = "cContratoCalsalio", Header = "Código")]
        public double? Id { get; protected set; }


        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
        public EmpresaVO Empresa { get; set; }


        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao")]
        public OperacaoVO Operacao { get; set; }


        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }


        [Column(Name = "Data", Header = "Data", IsOnlyDatePart = false)]
        public System.DateTime Data { get; set; }

        [Column(Name = "DataAdesao", Header = "Data Adesão", IsOnlyDatePart = false)]
        public System.DateTime DataAdesao { get; set; }


        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", IsNullable = true)]
        public ClienteVW Cliente { get; set; }



        /// <summary>
        /// IsSubQuery and IsAppComputed mark this as a value computed from a subquery rather than a
        /// stored column. SubQueryFuncName names the method by its string, so renaming
        /// PrimeiroAnexoQuery also requires updating this attribute.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsSubQuery = true, IsAppComputed = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public double? PrimeiroAnexo { get; set; }
        /// <summary>
        /// fatherQuery and accessPathReference identify the outer contract query, so the EqProperty
        /// conditions below can compare file rows against the contract currently being read.
        /// </summary>
        public QueryCommand PrimeiroAnexoQuery(QueryCommand fatherQuery, string accessPathReference)
        {

            // These blank instances only appear inside lambdas. The framework takes member paths
            // from the expressions, not values from the objects.
            var arquivoOperacao = new ArquivoOperacaoVO();
            var contratoCalsalioVO = new ContratoCalsalioVO();

            // Projects the operation id of the matching file rows, and PrimeiroAnexo receives this
            // value.
            var query = QueryCommand.OfSub(arquivoOperacao)
               .Select(() => arquivoOperacao.Operacao.Id)
              .Max(1);

            // Both Where clauses must hold, so a file matches only when its operation has the same
            // company and the same operation id as the contract's operation. Operation id 42 in
            // another company does not match a contract on operation 42.
            return query.Where(DetachedCriteria.New(() => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, contratoCalsalioVO.Operacao.Empresa.Id)))
                        .Where(DetachedCriteria.New(() => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, contratoCalsalioVO.Operacao.Id)));
        }

        public override string DefaultText
        {
            get
            {
                // The null-conditional chain falls back to the base text when the client, its
                // person or the name is missing or empty.
                if (string.IsNullOrEmpty(Cliente?.Pessoa?.NomeRazao))
                    return base.DefaultText;

                // In the dd/MM/yyyy custom format, "/" is replaced by the current culture's date
                // separator.
                return Cliente.Pessoa.NomeRazao + " - " + DataAdesao.ToString("dd/MM/yyyy");
            }
        }

        /// <summary>
        /// Lists the members the display text depends on, so a query can load Id, the adhesion date
        /// and the client's name together with the entity.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<System.Linq.Expressions.Expression<System.Func<object>>> DefaultTextExpressions
        {
            get
            {
                // A local capture of this instance makes each lambda describe a member path rooted
                // at the entity.
                var entityInstance = this;

                return Veltatec.Data.Framework.Criteria.ExpressionList.New(
                    () => entityInstance.Id,
                    () => entityInstance.DataAdesao,
                    () => entityInstance.Cliente.Pessoa.NomeRazao
                );
            }
        }

    }
}
