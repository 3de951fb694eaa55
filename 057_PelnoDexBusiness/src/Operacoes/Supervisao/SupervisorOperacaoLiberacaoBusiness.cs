/*
 * Builds and queries supervisor release requests. OperacaoLiberacao saves a new request header for
 * a company and a requesting user inside its own transaction. Dozens of factory methods each build
 * one unsaved SupervisorOperacaoLiberacaoItemVO for an action that needs approval. Every factory
 * looks up the SupervisorTipoLiberacaoItemVO whose Id equals an enum value, then fills Value with
 * a key or amount and Descricao with human-readable Portuguese text. On the query side, the code
 * loads the items attached to a request and the release types a supervisor's user holds, and
 * HasSupervisorTodosAcessos compares the two by type Id; each query exists both through
 * EntityUtils and on a caller-supplied IEntityManager.
 */
namespace PelnoDex.Business.Operacoes.Supervisao
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;

	using Veltatec.Base.Utils;
	using Veltatec.Data.Framework.Criteria;
	using Veltatec.Data.Framework.Manager;
	using Veltatec.Data.Framework.Util;
    using Veltatec.Data.Utils;

    using Enums.Operacao.Liberacao;

    using Domain.Entities.Operacao.Atendimento;
	using Domain.Entities.Operacao.Financeiro.Recebimento;
	using Domain.Entities.Operacao.Financeiro.Registradora;
	using Domain.Entities.Operacao.Financeiro.Vale;
	using Domain.Entities.Operacao.NotaFiscal;
	using Domain.Entities.Operacao.NotaFiscal.Fornecedor;
	using Domain.Entities.Operacao.NotaFiscal.Propria;
	using Domain.Entities.Operacao.RetirarItem;
	using Domain.Entities.Operacao.Supervisao;
    using Domain.Entities.Cadastro.Cliente;
    using Domain.Entities.Cadastro.Estoque;
    using Domain.Entities.Cadastro.Financeiro;
    using Domain.Entities.Cadastro.Produto;
    using Domain.Entities.Cadastro.Seguranca;
    using Domain.Entities.Cadastro.Supervisao;
    using Domain.Entities.Cadastro.Tabelas;
    using Domain.Entities.Operacao.Compra;
    using Domain.Entities.Operacao.Estoque;
    using Domain.Entities.Operacao.Financeiro.ContaBancaria;
    using Domain.Entities.Operacao.Financeiro.ContasReceber;
    using Domain.Entities.Operacao.Financeiro.Tesouraria;
    using Domain.Entities.Operacao.Generic;
    using Domain.Entities.Sistema.Supervisor;
    using Cliente;

    /// <summary>
    /// Static helpers with no fields, so no state is shared between calls: every result depends
    /// only on the arguments and on what the data layer returns for them.
    /// </summary>
    public static class SupervisorOperacaoLiberacaoBusiness
    {
		/// <summary>
		/// Untyped entry point that casts and delegates to the typed overload; an argument of any
		/// other type throws InvalidCastException at the cast, and a null passes the cast but fails
		/// when Liberada is read.
		/// </summary>
		public static bool IsLiberada(object supervisorOperacaoLiberacao)
		{
			return IsLiberada((SupervisorOperacaoLiberacaoVO) supervisorOperacaoLiberacao);
		}

		/// <summary>
		/// Reads the Liberada flag straight from the instance passed in, without touching the
		/// store, so it reflects whatever state that object was last loaded or set with.
		/// </summary>
		public static bool IsLiberada(SupervisorOperacaoLiberacaoVO supervisorOperacaoLiberacao)
		{
			return supervisorOperacaoLiberacao.Liberada;
		}

		/// <summary>
		/// Untyped counterpart of the typed IsRespondida, with the same cast behaviour as the
		/// untyped IsLiberada: a wrong type throws at the cast and null fails on the property read.
		/// </summary>
		public static bool IsRespondida(object supervisorOperacaoLiberacao)
		{
			return IsRespondida((SupervisorOperacaoLiberacaoVO) supervisorOperacaoLiberacao);
		}

		/// <summary>
		/// Reads the Respondida flag from the in-memory instance only; it is independent of
		/// Liberada, so a request can be answered and still not released.
		/// </summary>
		public static bool IsRespondida(SupervisorOperacaoLiberacaoVO supervisorOperacaoLiberacao)
		{
			return supervisorOperacaoLiberacao.Respondida;
		}

        /// <summary>
        /// Creates and persists the request header that release items belong to, and returns the
        /// saved instance. Only company, timestamp and requesting user are set here; no items are
        /// attached and no flags are touched.
        /// </summary>
        public static SupervisorOperacaoLiberacaoVO OperacaoLiberacao(EmpresaVO empresa, UsuarioVO usuarioRequisitou)
        {
            SupervisorOperacaoLiberacaoVO supervisorOperacaoLiberacao;

            // The entity manager is created per call for the PelnoDexEntity context and disposed
            // by the using block on both the success path and the rethrow path.
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
            {
                try
                {
                    // The transaction is opened before the object is built so that Save and Commit
                    // form a single unit that the catch block can undo.
                    em.BeginTransaction();

                    supervisorOperacaoLiberacao = new SupervisorOperacaoLiberacaoVO();
                    supervisorOperacaoLiberacao.Empresa = empresa;
                    // The request time comes from the local machine clock at the moment of the
                    // call, not from the database.
                    supervisorOperacaoLiberacao.Data = DateTime.Now;
                    supervisorOperacaoLiberacao.UsuarioRequisitou = usuarioRequisitou;

                    // Saving after all three fields are set means the header is stored with its
                    // company, time and requester already filled in.
                    em.Save(supervisorOperacaoLiberacao);

                    em.CommitTransaction();
                }
                catch
                {
                    // Any failure in Save or Commit is rolled back first, then rethrown with
                    // throw; so the caller sees the original exception and stack trace.
                    em.RollbackTransaction();
                    throw;
                }
            }

            // Because the catch always rethrows, this line is reached only after a successful
            // commit, which is also why the compiler treats the variable as definitely assigned
            // here.
            return supervisorOperacaoLiberacao;
        }

        /// <summary>
        /// Loads the release type row whose Id equals the enum's integer value, using the caller's
        /// entity manager so the read runs in the caller's session.
        /// </summary>
        public static SupervisorTipoLiberacaoItemVO GetSupervisorTipoLiberacaoItem(IEntityManager em, SupervisorTipoOperacaoLiberacao tipoLiberacaoItem)
        {
            // The enum is cast to int once, outside the lambda, so the criteria expression
            // compares Id against a plain captured integer.
            var tipoLiberacaoItemId = (int)tipoLiberacaoItem;

            // This fresh instance only serves as the target of the lambda expressions that name
            // the properties and filter; it is replaced by the query result below.
            var supervisorTipoLiberacaoItem = new SupervisorTipoLiberacaoItemVO();

            // The projection names only Id and Descricao, and the criteria matches on Id, so the
            // returned object carries just those two values from the stored type row.
            supervisorTipoLiberacaoItem = EntityUtils.GetEntityByCriteria(
                em,
                supervisorTipoLiberacaoItem,
                ExpressionList.New(() =>supervisorTipoLiberacaoItem.Id, () => supervisorTipoLiberacaoItem.Descricao),
                DetachedCriteria.New(() => supervisorTipoLiberacaoItem.Id == tipoLiberacaoItemId)
            );

            return supervisorTipoLiberacaoItem;
        }

        /// <summary>
        /// Same lookup as the overload above, but through EntityUtils without a caller entity
        /// manager. Every item factory in this class calls this version, once for each item it
        /// builds.
        /// </summary>
        public static SupervisorTipoLiberacaoItemVO GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao tipoLiberacaoItem)
        {
            var tipoLiberacaoItemId = (int)tipoLiberacaoItem;

            var supervisorTipoLiberacaoItem = new SupervisorTipoLiberacaoItemVO();

            supervisorTipoLiberacaoItem = EntityUtils.GetEntityByCriteria(
                supervisorTipoLiberacaoItem,
                ExpressionList.New(() => supervisorTipoLiberacaoItem.Id, () => supervisorTipoLiberacaoItem.Descricao),
                DetachedCriteria.New(() => supervisorTipoLiberacaoItem.Id == tipoLiberacaoItemId)
            );

            return supervisorTipoLiberacaoItem;
        }

		/// <summary>
		/// Returns the items whose parent request Id equals the given request's Id. The expressions
		/// argument is handed to EntityUtils.GetAll unchanged, including its default of null.
		/// </summary>
		public static IList<SupervisorOperacaoLiberacaoItemVO> GetOperacaoLiberacaoItems(SupervisorOperacaoLiberacaoVO operacaoLibercao, Expression<Func<object>>[] expressions = null)
		{
			var supervisorOperacaoLiberacaoItemVO = new SupervisorOperacaoLiberacaoItemVO();

			// The template instance only gives the filter lambda a typed path to
			// SupervisorOperacaoLiberacao.Id; the lambda captures operacaoLibercao, so its Id is
			// read when the criteria is evaluated.
			var operacaoLiberacaoList = EntityUtils.GetAll(
				supervisorOperacaoLiberacaoItemVO,
				expressions,
				DetachedCriteria.New
				(
					() => supervisorOperacaoLiberacaoItemVO.SupervisorOperacaoLiberacao.Id == operacaoLibercao.Id
				)
			);

			return operacaoLiberacaoList;
		}

        /// <summary>
        /// Collects the release type Ids that a supervisor may approve, as a set of doubles ready
        /// for membership tests in HasSupervisorTodosAcessos.
        /// </summary>
        public static HashSet<double> GetSupervisorLiberacaoAcessos(SupervisorOperacionalVO supervisor)
        {
            var supervisorAcessoLiberacao = new SupervisorAcessoLiberacaoVO();

            // Access rows are matched through Supervisor.Usuario.Id against the given supervisor's
            // Usuario.Id, so the match is by user, and only TipoLiberacao.Id is projected.
            var supervisorList = EntityUtils.GetAll(
                supervisorAcessoLiberacao,
                ExpressionList.New(() => supervisorAcessoLiberacao.TipoLiberacao.Id),
                DetachedCriteria.New(() => supervisorAcessoLiberacao.Supervisor.Usuario.Id == supervisor.Usuario.Id)
            );

            return new HashSet<double>(supervisorList.Select(x => x.TipoLiberacao.Id.ToDouble()));
        }

        /// <summary>
        /// True when every item of the request has a type the supervisor's user may release. For
        /// example, items of types 3 and 7 against accesses {3, 7, 9} give true, while accesses {3}
        /// give false because type 7 is missing.
        /// </summary>
        public static bool HasSupervisorTodosAcessos(SupervisorOperacionalVO supervisor, SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            var liberacaoItemList = GetOperacaoLiberacaoItems(operacaoLiberacao);
            var liberacaoAcessos = GetSupervisorLiberacaoAcessos(supervisor);

            return liberacaoItemList.All(liberacaoItem => liberacaoAcessos.Contains(liberacaoItem.SupervisorTipoLiberacaoItem.Id.ToDouble()));
        }


        /// <summary>
        /// Entity-manager variant of GetOperacaoLiberacaoItems: same filter on the parent request
        /// Id, but it runs through em.GetAllList inside the caller's session.
        /// </summary>
        public static IList<SupervisorOperacaoLiberacaoItemVO> GetOperacaoLiberacaoItems(IEntityManager em, SupervisorOperacaoLiberacaoVO operacaoLibercao, Expression<Func<object>>[] expressions = null)
        {
            var supervisorOperacaoLiberacaoItemVO = new SupervisorOperacaoLiberacaoItemVO();

            var operacaoLiberacaoList = em.GetAllList(
                supervisorOperacaoLiberacaoItemVO,
                expressions,
                DetachedCriteria.New
                (
                    () => supervisorOperacaoLiberacaoItemVO.SupervisorOperacaoLiberacao.Id == operacaoLibercao.Id
                )
            );

            return operacaoLiberacaoList;
        }

        /// <summary>
        /// Entity-manager variant of GetSupervisorLiberacaoAcessos, with the same user-based
        /// filter, the same projection and the same double set.
        /// </summary>
        public static HashSet<double> GetSupervisorLiberacaoAcessos(IEntityManager em, SupervisorOperacionalVO supervisor)
        {
            var supervisorAcessoLiberacao = new SupervisorAcessoLiberacaoVO();

            var supervisorList = em.GetAllList(
                supervisorAcessoLiberacao,
                ExpressionList.New(() => supervisorAcessoLiberacao.TipoLiberacao.Id),
                DetachedCriteria.New(() => supervisorAcessoLiberacao.Supervisor.Usuario.Id == supervisor.Usuario.Id)
            );

            return new HashSet<double>(supervisorList.Select(x => x.TipoLiberacao.Id.ToDouble()));
        }

        /// <summary>
        /// Same all-items check as the overload without a manager, but both lookups use the given
        /// em, so they read within the caller's session, including data it has not yet committed.
        /// </summary>
        public static bool HasSupervisorTodosAcessos(IEntityManager em, SupervisorOperacionalVO supervisor, SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            var liberacaoItemList = GetOperacaoLiberacaoItems(em, operacaoLiberacao);
            var liberacaoAcessos = GetSupervisorLiberacaoAcessos(em, supervisor);

            return liberacaoItemList.All(liberacaoItem => liberacaoAcessos.Contains(liberacaoItem.SupervisorTipoLiberacaoItem.Id.ToDouble()));
        }

        /// <summary>
        /// Builds the item that asks for approval of a card fee changed from the computed value to
        /// the requested one, naming the user and the affected receipt numbers.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO BloqueioTaxaCartao(IList<string> numeroDocumentoList, string valorCalculado, string valorSolicitado, UsuarioVO usuario)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.TaxaCartaoAlterada);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            // Value holds the text "True" produced by bool.ToString, not an amount; the fee values
            // appear only in the description.
            supervisorOperacaoLiberacaoItem.Value = true.ToString();

			// docs starts empty, so an empty numeroDocumentoList leaves it as "" and the loop body
			// never runs, which means numeroDocumentoList[0] is never read.
			var docs = "";

			foreach (var s in numeroDocumentoList)
			{
				// Each entry is compared with the first element of the list: an entry equal to it
				// sets docs to that entry, and any other entry is appended after ", ". For ["10",
				// "11", "12"] the loop yields "10, 11, 12".
				if (s == numeroDocumentoList[0])
				{
					docs = s;
				}
				else
				{
					docs = docs + ", " + s;
				}
			}

            // valorCalculado and valorSolicitado arrive as strings and are inserted exactly as
            // given; the user is shown as Id followed by Nome.
            supervisorOperacaoLiberacaoItem.Descricao = string.Format
            (
                "A taxa de cartão calculada pelo sistema: {0} foi alterada para o valor: {1} pelo usuário: {2} - {3} no(s) recebimento(s) de número(s): {4}.",
				valorCalculado,
                valorSolicitado,
                usuario.Id,
                usuario.Nome,
				docs
            );

			// FormatValues is called with a selector for Descricao only, and this is the only
			// factory in the class that calls it before returning.
			supervisorOperacaoLiberacaoItem.FormatValues
			(
				item => item.Descricao
			);

            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Builds the item for cancelling a credit voucher; Value holds the voucher's PrimaryKey,
        /// which identifies the voucher to act on once the request is released.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO CancelarVale(ValeCreditoVO valeCredito, decimal valorRestante)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.CancelarVale);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = valeCredito.PrimaryKey;

            // {0:0} and {1:0} print the voucher Id and control number with no decimal places,
            // while the total and the remaining amount go through FormatDecimalPTBR with the same
            // arguments.
            supervisorOperacaoLiberacaoItem.Descricao = string.Format
            (
                "Cancelar Vale[{0:0}] de controle [{1:0}] de valor total: {2} - valor restante: {3}.",
                valeCredito.Id,
                valeCredito.IdControle,
                valeCredito.ValorVale.FormatDecimalPTBR(2, true),
                valorRestante.FormatDecimalPTBR(2, true)
            );

            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Builds the item for going ahead with a blocked client. Value is the text "True" and the
        /// description names the client by Id and the NomeRazao of its Pessoa.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO BloqueioCliente(ClienteVO cliente)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.ClienteBloqueado);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = true.ToString();

            supervisorOperacaoLiberacaoItem.Descricao = string.Format
            (
                "Cliente bloqueado: {0:0} - {1}.",
                cliente.Id,
                cliente.Pessoa.NomeRazao
            );

            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Builds the item for a client whose available credit limit is below the requested amount,
        /// showing how much the request exceeds it.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO LimiteCliente(ClienteVO cliente, decimal valor)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.ClienteLimite);

            // The excess equals valor minus the available limit returned by
            // ClienteOperacaoBusiness.GetLimiteDisponivel. With a limit of 300 and a value of 500:
            // -1 × (300 − 500) = 200. A value below the limit would give a negative excess.
            var valorExcedente =  decimal.MinusOne * (ClienteOperacaoBusiness.GetLimiteDisponivel(cliente) - valor);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            // Value stores the full requested amount through decimal.ToString, which uses the
            // current culture, rather than the computed excess.
            supervisorOperacaoLiberacaoItem.Value = valor.ToString();

            // The placeholders are out of order on purpose: {1} is the client Id, {2} the name,
            // and {0}, the formatted excess, comes last in the sentence.
            supervisorOperacaoLiberacaoItem.Descricao = string.Format
            (
                "Cliente sem limite {1:0} - {2}. Valor excedente: {0}.",
                valorExcedente.FormatNumber(),
                cliente.Id,
                cliente.Pessoa.NomeRazao
            );

            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Builds the item for a client with overdue debt; valor is the overdue amount, stored
        /// through ToString in Value and shown through FormatDecimal in the text.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO ClientInadimplente(ClienteVO cliente, decimal valor)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.ClienteInadimplente);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = valor.ToString();

            supervisorOperacaoLiberacaoItem.Descricao = string.Format
            (
                "Cliente inadimplente {1:0} - {2}. Valor vencido: {0}.",
                valor.FormatDecimal(),
                cliente.Id,
                cliente.Pessoa.NomeRazao
            );

            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Builds the item for an instalment below the minimum allowed amount; descricao names the
        /// instalment and lands in {2}, before the two amounts.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO ParcelaMenorMinimo(string descricao, decimal valorParcela, decimal valorMinimo)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.ParcelaMenorMinimo);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            // Value keeps the instalment amount; the minimum appears only in the description.
            supervisorOperacaoLiberacaoItem.Value = valorParcela.ToString();

            supervisorOperacaoLiberacaoItem.Descricao = string.Format
            (
                "Valor da parcela {2} menor que o mínimo, valor: {0} - mínimo: {1}.",
                valorParcela.FormatNumber(),
                valorMinimo.FormatNumber(),
                descricao
            );

            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Builds a fixed item with no arguments: Value is "True", and the format string has no
        /// placeholders, so string.Format returns the literal text unchanged.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO SemImplantacao()
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.SemImplantacao);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = true.ToString();

            supervisorOperacaoLiberacaoItem.Descricao = string.Format
            (
                "Sem valor de implantação."
            );

            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Same fixed pattern as SemImplantacao, for recording a contract without a monthly fee;
        /// only the type and the literal text differ.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO SemMensalidade()
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.LancamentoContratoSemMensalidade);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = true.ToString();

            supervisorOperacaoLiberacaoItem.Descricao = string.Format
            (
                "Lançar contrato sem mensalidade."
            );

            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Builds the item for requesting more stock than is on hand; Value holds the package Id
        /// via FormatInteger, so approval refers to the package rather than a quantity.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO ProdutoSemEstoque(ProdutoEmbalagemVO produtoEmbalagem, decimal estoqueAtual, decimal estoqueRequerido)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.ProdutoSemEstoque);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = produtoEmbalagem.Id.FormatInteger();

            // The current and requested stock are both passed through FormatDecimal, so they
            // appear with the same number formatting.
            supervisorOperacaoLiberacaoItem.Descricao = string.Format
            (
                "Produto [{0:0} - {1}] sem estoque. Estoque atual {2}. Estoque solicitado {3}.",
                produtoEmbalagem.Id,
                produtoEmbalagem.Descricao,
                estoqueAtual.FormatDecimal(),
                estoqueRequerido.FormatDecimal()
            );

            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Builds the item for a per-product discount above the allowed maximum; Value is the
        /// discount given, formatted with FormatDecimal.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO ProdutoEmbalagemDescontoMaximoAtingido(ProdutoEmbalagemVO produtoEmbalagem, decimal descontoMaximo, decimal descontoDado)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.ProdutoDescontoMaximoAtingido);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = descontoDado.FormatDecimal();

            // The discount is printed followed by a percent sign, then the package is identified
            // by Id and Descricao.
            supervisorOperacaoLiberacaoItem.Descricao = string.Format
            (
                "Desconto de {0}% no produto [{1:0} - {2}] está acima do permitido.",
                descontoDado.FormatDecimal(),
                produtoEmbalagem.Id,
                produtoEmbalagem.Descricao
            );

            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Builds the item for a discount on the whole service, with both the given and the maximum
        /// amount written as R$ values in the description.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO AtendimentoDescontoMaximoAtingido(decimal descontoMaximo, decimal descontoDado)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.AtendimentoDescontoMaximoAtingido);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = descontoDado.FormatDecimal();

            supervisorOperacaoLiberacaoItem.Descricao = string.Format
            (
                "Desconto de R$ {0} está acima do permitido. Desconto máximo: R$ {1}.",
                descontoDado.FormatDecimal(),
                descontoMaximo.FormatDecimal()
            );

            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Builds the item for a client over the monthly limit; the caller's mensagemLimiteMensal
        /// is embedded as {0} after the client Id and name, followed by a period.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO LimiteClienteMensal(ClienteVO cliente, decimal valor, string mensagemLimiteMensal)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.ClienteLimiteMensal);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            // Value keeps the requested amount via ToString, the same way LimiteCliente stores it.
            supervisorOperacaoLiberacaoItem.Value = valor.ToString();

            supervisorOperacaoLiberacaoItem.Descricao = string.Format
            (
                "Cliente sem limite mensal {1:0} - {2}. {0}.",
                mensagemLimiteMensal,
                cliente.Id,
                cliente.Pessoa.NomeRazao
            );

            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Builds the item for a supplier invoice price higher than the purchase order price; Value
        /// holds the package Id.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO PrecoNotaMaiorPedido(PedidoCompraVO pedido, NotaFiscalFornecedorVO nota, ProdutoEmbalagemVO produtoEmbalagem, decimal precoPedido, decimal precoNota)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.PrecoNotaMaiorPedido);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = produtoEmbalagem.Id.FormatInteger();

            // The invoice number and the order Id go through ToInteger, and both prices go through
            // FormatDecimal, so the text shows whole identifiers and formatted prices.
            supervisorOperacaoLiberacaoItem.Descricao = string.Format
            (
                "Preço do Produto [{0:0} - {1}] na Nota [{2}] é maior que o preço inserido no Pedido [{3}]. Preço Pedido: {4} - Preço Nota: {5}.", 
                produtoEmbalagem.Id, 
                produtoEmbalagem.Descricao, 
                nota.Numero.ToInteger(),
                pedido.Id.ToInteger(),
                precoPedido.FormatDecimal(),
                precoNota.FormatDecimal()
            );

            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Builds the item for cancelling units of a product already ordered at a table, with Value
        /// set to the package Id.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO CancelarProdutoMesa(AtendimentoItemVO atendimentoItem)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.CancelarProdutoMesa);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = atendimentoItem.ProdutoEmbalagem.Id.FormatInteger();

            // The quantity {4} and total {5} use default formatting; the table shown is the Id of
            // the service's Comanda, and the order is the AtendimentoMesaPedido Id.
            supervisorOperacaoLiberacaoItem.Descricao = string.Format
            (
                "Cancelamento de [{4}] Unidades do Produto Embalagem [{0:0} - {1}] do Pedido [{2}] da Mesa [{3}] totalizando [{5}].",
                atendimentoItem.ProdutoEmbalagem.Id,
                atendimentoItem.ProdutoEmbalagem.Descricao,
                atendimentoItem.AtendimentoMesaPedido.Id.ToInteger(),
                atendimentoItem.Atendimento.Comanda.Id.ToInteger(),
                atendimentoItem.Quantidade,
                atendimentoItem.ValorTotalLiquido
            );

            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Builds the item for a cash register adjustment; Value holds the PrimaryKey of the
        /// register opening, not of the register itself.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO AjusteRegistradora(FinanceiroRegistradoraVO registradora, RegistradoraAberturaVO abertura, decimal valor)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.AjusteRegistradora);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = abertura.PrimaryKey;

            // {2:0.00} prints valor with two decimals using the current culture's separator, so
            // 12.5 appears as 12.50 or 12,50.
            supervisorOperacaoLiberacaoItem.Descricao = string.Format
            (
                "Ajuste na abertura [{1}] da registradora [{0}] no valor de R${2:0.00}.",
                registradora.Id,
                abertura.Id,
                valor
            );

            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Builds the item for deactivating products with no stock movement for dias days; the same
        /// number goes into Value through FormatInteger and into the text.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO InativarProdutosSemMovimentacao(int dias)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.InativarProdutosSemMovimentacao);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = dias.FormatInteger();

            supervisorOperacaoLiberacaoItem.Descricao = string.Format("Inativar produtos sem movimentação de estoque à {0:0} dias.", dias);

            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Builds the item for reactivating products deactivated at a given moment; Value holds the
        /// full timestamp via FormatDateTime, which identifies the batch.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO ReativarProdutosSemMovimentacao(int quantidade, DateTime dataInativo)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.ReativarProdutosSemMovimentacao);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = dataInativo.FormatDateTime();

            // The timestamp is split into a day part using dd/MM/yyyy and a time part using HH:mm,
            // and quantidade is printed as passed.
            supervisorOperacaoLiberacaoItem.Descricao = string.Format("Reativar {0} produto(s) que foram inativados no dia {1} no período das {2}", quantidade, dataInativo.FormatDate("dd/MM/yyyy"), dataInativo.FormatDate("HH:mm"));

            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Builds the item for a client with an overdue conditional sale; the caller's message
        /// becomes the description unchanged and Value holds the client Id.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO CondicionalAtrasado(ClienteVO cliente, string mensagem)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.CondicionalAtrasado);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = cliente.Id.FormatInteger();
            supervisorOperacaoLiberacaoItem.Descricao = mensagem;

            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Builds the item for the break-even check of a service; the description is the caller's
        /// message and Value is the service Id.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO CalcularPontoEnquilibrio(AtendimentoVO atendimento, string mensagem)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.PontoEquilibrio);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = atendimento.Id.FormatInteger();
            supervisorOperacaoLiberacaoItem.Descricao = mensagem;

            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Builds the item for billing whose payable amount differs from the operation amount; the
        /// caller's message is used as the description and Value is the operation Id.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO ValorFaturamentoPagarDiferenteOperacao(OperacaoVO operacao, string mensagem)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.ValorFaturamentoPagarDiferenteOperacao);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = operacao.Id.FormatInteger();
            supervisorOperacaoLiberacaoItem.Descricao = mensagem;

            return supervisorOperacaoLiberacaoItem;
        }

		/// <summary>
		/// Delegates with the supplier invoice's PrimaryKey, so the string overload decides the
		/// type and the fields.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO FaturarTodosPrecosCompraNotaFiscalFornecedor(NotaFiscalFornecedorVO notaFiscalFornecedor, string mensagem)
		{
			return FaturarTodosPrecosCompraNotaFiscalFornecedor(notaFiscalFornecedor.PrimaryKey, mensagem);
		}

		/// <summary>
		/// Delegates with the PrimaryKey of the non-fiscal purchase, so both document kinds share
		/// one release type and differ only in the key string stored in Value.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO FaturarTodosPrecosCompraNotaFiscalFornecedor(CompraNaoFiscalVO compraNaoFiscal, string mensagem)
		{
			return FaturarTodosPrecosCompraNotaFiscalFornecedor(compraNaoFiscal.PrimaryKey, mensagem);
		}

		/// <summary>
		/// Builds the item for billing at all purchase prices from a raw key and a message supplied
		/// by the caller, which become Value and Descricao.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO FaturarTodosPrecosCompraNotaFiscalFornecedor(string primaryKey, string mensagem)
		{
			var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.FaturarTodosPrecosCompraNotaFiscalFornecedor);

			var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
			supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
			supervisorOperacaoLiberacaoItem.Value = primaryKey;
			supervisorOperacaoLiberacaoItem.Descricao = mensagem;

			return supervisorOperacaoLiberacaoItem;
		}

		/// <summary>
		/// Builds the item for letting a manager close a register opening; Value is the opening Id,
		/// and the text shows the machine name and IP recorded when the register was opened.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO EncerrarRegistradoraPDVGestor(RegistradoraAberturaVO abertura)
		{
			var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.EncerrarRegistradoraPDVGestor);

			var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

			supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
			supervisorOperacaoLiberacaoItem.Value = abertura.Id.FormatInteger();
			// The opening Id is placeholder {2} but appears first in the sentence, printed with no
			// decimals by {2:0}.
			supervisorOperacaoLiberacaoItem.Descricao = string.Format("Abertura[{2:0}] de Registradora no PDV[{0} - {1}]. Liberar encerramento pelo gestor.", abertura.NomePcAbertura, abertura.IpAbertura, abertura.Id);

			return supervisorOperacaoLiberacaoItem;
		}

        /// <summary>
        /// Builds the item for cancelling a withdrawal operation; it uses the CancelarRetiradaItem
        /// release type and stores the operation Id in Value.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO ConfirmarRetiradaItem(RetirarOperacaoVO retirarOperacao)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.CancelarRetiradaItem);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = retirarOperacao.Id.FormatInteger();
            supervisorOperacaoLiberacaoItem.Descricao = string.Format("Cancelar Operação de Retirada Código - {0}.", retirarOperacao.Id);

            return supervisorOperacaoLiberacaoItem;
        }
		
		/// <summary>
		/// Builds the item for a package still pending withdrawal for the client; Value is the
		/// service item Id, while the text shows the Id and NomeRazao of the client's Pessoa.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO ProdutoRetirarPendente(AtendimentoItemVO atendimentoItem)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.ProdutoRetirarPendente);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = atendimentoItem.Id.FormatInteger();
            supervisorOperacaoLiberacaoItem.Descricao = string.Format("A Embalagem [{0}]{1} consta como um Item à Retirar Pendente para o Cliente [{2}]{3}.", atendimentoItem.ProdutoEmbalagem.Id, atendimentoItem.Descricao, atendimentoItem.Atendimento.Cliente.Pessoa.Id, atendimentoItem.Atendimento.Cliente.Pessoa.NomeRazao );

            return supervisorOperacaoLiberacaoItem;
        }

		/// <summary>
		/// Builds the item for reverting a stock count; Value is the count Id, and its DataHora is
		/// printed through FormatDateTime.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO ReverterBalancoEstoque(EstoqueBalancoVO estoqueBalanco)
		{
			var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.ReverterBalancoEstoque);

			var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

			supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
			supervisorOperacaoLiberacaoItem.Value = estoqueBalanco.Id.FormatInteger();
			supervisorOperacaoLiberacaoItem.Descricao = string.Format("Reverter Operação de Balanço de Estoque [{0}] realizada em {1}.", estoqueBalanco.Id, estoqueBalanco.DataHora.FormatDateTime());

			return supervisorOperacaoLiberacaoItem;
		}

		/// <summary>
		/// Builds the item for unlinking an own-issued invoice from a sale; Value is the invoice
		/// PrimaryKey, and the sale appears only by Id in the text.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO DesvincularNotaDaVenda(NotaFiscalPropriaVO notaFiscalPropria, VendaVO venda)
		{
			var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.DesvincularNotaDaVenda);

			var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

			supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
			supervisorOperacaoLiberacaoItem.Value = notaFiscalPropria.PrimaryKey;
			// The invoice is described by company Id, model Id, series and number, which together
			// with the sale Id identify the link being removed.
			supervisorOperacaoLiberacaoItem.Descricao = string.Format("Desvincular Nota Fiscal Própria [Empresa: {0}, Modelo: {1}, Série: {2}, Número: {3}] da Venda [{4}].", 
				                                                       notaFiscalPropria.Empresa.Id, notaFiscalPropria.Modelo.Id, notaFiscalPropria.Serie, notaFiscalPropria.Numero, venda.Id);

			return supervisorOperacaoLiberacaoItem;
		}

		/// <summary>
		/// Builds the item for editing a receivable instalment; the time in the text is
		/// DateTime.Now at the moment the item is built, not a value taken from the instalment.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO AlterarDocumentoReceber(DocumentoParcelaReceberVO parcelaReceber)
		{
			var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.AlterarDocumentoReceber);

			var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

			supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
			supervisorOperacaoLiberacaoItem.Value = parcelaReceber.PrimaryKey;
			supervisorOperacaoLiberacaoItem.Descricao = string.Format("Alteração de dados da parcela à receber {0} em {1:dd/MM/yyyy HH:mm}.", parcelaReceber.Id, DateTime.Now);

			return supervisorOperacaoLiberacaoItem;
		}

		/// <summary>
		/// Builds the item for a discount on a receipt; Value is the receipt PrimaryKey, and the
		/// text labels it by the Id of its Operacao.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO DescontoRecebimento(DocumentoRecebimentoVO documentoRecebimento, decimal porcentagem, decimal valor)
		{
			var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.DescontoRecebimento);

			var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

			supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
			supervisorOperacaoLiberacaoItem.Value = documentoRecebimento.PrimaryKey;
			// With valor 15 and porcentagem 5, the text reads "R$15.00 (5.00%)", using the current
			// culture's decimal separator.
			supervisorOperacaoLiberacaoItem.Descricao = string.Format("Desconto no Recebimento[{2:0}] de R${0:0.00} ({1:0.00}%).", valor, porcentagem, documentoRecebimento.Operacao.Id);

			return supervisorOperacaoLiberacaoItem;
		}

		/// <summary>
		/// Builds the item for reducing interest on a receipt, showing the original amount, the new
		/// amount and the new percentage, each with two decimals.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO AbaterJurosRecebimento(DocumentoRecebimentoVO documentoRecebimento, decimal valorOriginal, decimal porcentagemNova, decimal valorNovo)
		{
			var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.AbaterJurosRecebimento);

			var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

			supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
			supervisorOperacaoLiberacaoItem.Value = documentoRecebimento.PrimaryKey;
			supervisorOperacaoLiberacaoItem.Descricao = string.Format("Abatimento de Juros no Recebimento[{0:0}] de R${1:0.00} para R${2:0.00} ({3:0.00}%).", documentoRecebimento.Operacao.Id, valorOriginal, valorNovo, porcentagemNova);

			return supervisorOperacaoLiberacaoItem;
		}

		/// <summary>
		/// Same layout as AbaterJurosRecebimento but for the fine, under the AbaterMultaRecebimento
		/// type.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO AbaterMultaRecebimento(DocumentoRecebimentoVO documentoRecebimento, decimal valorOriginal, decimal porcentagemNova, decimal valorNovo)
		{
			var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.AbaterMultaRecebimento);

			var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

			supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
			supervisorOperacaoLiberacaoItem.Value = documentoRecebimento.PrimaryKey;
			supervisorOperacaoLiberacaoItem.Descricao = string.Format("Abatimento na Multa do Recebimento[{0:0}] de R${1:0.00} para R${2:0.00} ({3:0.00}%).", documentoRecebimento.Operacao.Id, valorOriginal, valorNovo, porcentagemNova);

			return supervisorOperacaoLiberacaoItem;
		}

		/// <summary>
		/// Builds the item for editing a treasury cash movement; Value is the movement PrimaryKey,
		/// and the treasury is named by Descricao and Id.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO ConfirmarEditarMovimentacaoTesouraria(TesourariaMovimentacaoEspecieVO movimentacao)
		{
			var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.EditarMovimentacaoTesouraria);

			var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

			supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
			supervisorOperacaoLiberacaoItem.Value = movimentacao.PrimaryKey;
			supervisorOperacaoLiberacaoItem.Descricao = string.Format("Edição da Movimentação[{0:0}] da Tesouraria {1} [{2:0}]).", movimentacao.Id, movimentacao.Tesouraria.Descricao, movimentacao.Tesouraria.Id);

			return supervisorOperacaoLiberacaoItem;
		}

		/// <summary>
		/// Counterpart of the treasury case for a bank account movement, keyed by the movement
		/// PrimaryKey.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO ConfirmarEditarMovimentacaoContaBancaria(ContaBancariaMovimentacaoEspecieVO movimentacao)
		{
			var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.EditarMovimentacaoContaBancaria);

			var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

			supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
			supervisorOperacaoLiberacaoItem.Value = movimentacao.PrimaryKey;
			supervisorOperacaoLiberacaoItem.Descricao = string.Format("Edição da Movimentação[{0:0}] da Conta Bancária {1} [{2:0}]).", movimentacao.Id, movimentacao.ContaBancaria.Descricao, movimentacao.ContaBancaria.Id);

			return supervisorOperacaoLiberacaoItem;
		}

		/// <summary>
		/// Builds the item for editing a register movement from a key string, with the register
		/// taken from the given opening.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO ConfirmarEditarMovimentacaoRegistradora(string primaryKey, RegistradoraAberturaVO registradoraAbertura)
		{
			var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.EditarMovimentacaoRegistradora);

			// A view instance is given the key only so its Id can be read for the text; the key
			// string itself is what goes into Value.
			var registradoraMovimentacaoKey = new RegistradoraMovimentacaoVW();
			registradoraMovimentacaoKey.SetPrimaryKey(primaryKey);

			var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

			supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
			supervisorOperacaoLiberacaoItem.Value = primaryKey;
			supervisorOperacaoLiberacaoItem.Descricao = string.Format("Edição da Movimentação[{0:0}] da Registradora {1} [{2:0}]).", registradoraMovimentacaoKey.Id, registradoraAbertura.Registradora.Descricao, registradoraAbertura.Registradora.Id);

			return supervisorOperacaoLiberacaoItem;
		}

		/// <summary>
		/// Builds the item for editing the withdrawal reason of a service; Value is the service
		/// PrimaryKey, and JustificativaCancelamento is printed as {0:0}.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO ConfirmarEditarMotivoDesistencia(AtendimentoVO atendimento)
		{
			var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.EditarMotivoDesistencia);

			var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
			supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
			supervisorOperacaoLiberacaoItem.Value = atendimento.PrimaryKey;
			supervisorOperacaoLiberacaoItem.Descricao = string.Format("Edição da Justificativa Desistência[{0:0}] do Atendimento[{1:0}].", atendimento.JustificativaCancelamento, atendimento.Id);

			return supervisorOperacaoLiberacaoItem;
		}

		/// <summary>
		/// Builds the item for cancelling a production technical sheet; Value is the sheet
		/// PrimaryKey, and the text shows the production operation Id and the package Descricao.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO ConfirmarCancelarFichaTecnica(FichaTecnicaProducaoOperacaoVO fichaTecnicaProducaoOperacao)
		{
			var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.CancelarFichaTecnica);
			var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
			supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
			supervisorOperacaoLiberacaoItem.Value = fichaTecnicaProducaoOperacao.PrimaryKey;
			supervisorOperacaoLiberacaoItem.Descricao = string.Format("Cancelamento da Ficha Técnica[{0:0}] da Embalagem[{1:0}].", fichaTecnicaProducaoOperacao.ProducaoOperacao.Id, fichaTecnicaProducaoOperacao.ProdutoEmbalagem.Descricao);
			return supervisorOperacaoLiberacaoItem;
		}

		/// <summary>
		/// Builds the item for performing an operation, named by tipoOperacao, on a service that
		/// carries a discount; the total discount is printed with two decimals.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO OperacaoSobreAtendimentoComDesconto(AtendimentoVO atendimento, string tipoOperacao)
		{
			var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.OperacaoSobreAtendimentoComDesconto);

			var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
			supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
			supervisorOperacaoLiberacaoItem.Value = atendimento.PrimaryKey;
			supervisorOperacaoLiberacaoItem.Descricao = string.Format("Operação [{0}] sobre Atendimento[{1:0}] com desconto no valor de [{2:0.00}].", tipoOperacao, atendimento.Id, atendimento.DescontoValorTotal);

			return supervisorOperacaoLiberacaoItem;
		}

		/// <summary>
		/// Builds the item for returning a service, showing its Id, net total and date
		/// (dd/MM/yyyy); Value is the service PrimaryKey.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO RetornarAtendimento(AtendimentoVO atendimento)
		{
			var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.RetornarAtendimento);

			var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
			supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
			supervisorOperacaoLiberacaoItem.Value = atendimento.PrimaryKey;
			supervisorOperacaoLiberacaoItem.Descricao = string.Format("Retornar Atendimento[{0:0}] de valor [{1:0.00}] realiada na data [{2:dd/MM/yyyy}].", atendimento.Id, atendimento.ValorTotalLiquido, atendimento.DataHora);

			return supervisorOperacaoLiberacaoItem;
		}

		/// <summary>
		/// Same layout as RetornarAtendimento, but under the DuplicarAtendimento type and with text
		/// about cloning the service.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO DuplicarAtendimento(AtendimentoVO atendimento)
		{
			var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.DuplicarAtendimento);

			var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
			supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
			supervisorOperacaoLiberacaoItem.Value = atendimento.PrimaryKey;
			supervisorOperacaoLiberacaoItem.Descricao = string.Format("Clonar Atendimento[{0:0}] de valor [{1:0.00}] realizado na data [{2:dd/MM/yyyy}].", atendimento.Id, atendimento.ValorTotalLiquido, atendimento.DataHora);

			return supervisorOperacaoLiberacaoItem;
		}

		/// <summary>
		/// Same layout as RetornarAtendimento, under the ReabrirAtendimento type, for reopening the
		/// service.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO ReabrirAtendimento(AtendimentoVO atendimento)
		{
			var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.ReabrirAtendimento);

			var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
			supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
			supervisorOperacaoLiberacaoItem.Value = atendimento.PrimaryKey;
			supervisorOperacaoLiberacaoItem.Descricao = string.Format("Reabrir Atendimento[{0:0}] de valor [{1:0.00}] realiada na data [{2:dd/MM/yyyy}].", atendimento.Id, atendimento.ValorTotalLiquido, atendimento.DataHora);

			return supervisorOperacaoLiberacaoItem;
		}

		/// <summary>
		/// Builds the item for reprinting a credit voucher; Value is the voucher PrimaryKey, and
		/// the text shows its Id and control number.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO ReimprimirVale(ValeCreditoVO valeCredito)
		{
			var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.ReimprimirVale);

			var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
			supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
			supervisorOperacaoLiberacaoItem.Value = valeCredito.PrimaryKey;
			supervisorOperacaoLiberacaoItem.Descricao = string.Format("Reimprimir Vale[{0:0}] de controle [{1:0}].", valeCredito.Id, valeCredito.IdControle);

			return supervisorOperacaoLiberacaoItem;
		}

		/// <summary>
		/// Builds the item for a stock exit under supervision; Value is the exit PrimaryKey, and
		/// the text shows the total value and the exit type.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO SaidaEstoqueSupervisionada(SaidaDiversaEstoqueVO saidaDiversaEstoque)
		{
			var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.SaidaEstoqueSupervisionada);

			var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
			supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
			supervisorOperacaoLiberacaoItem.Value = saidaDiversaEstoque.PrimaryKey;
			supervisorOperacaoLiberacaoItem.Descricao = string.Format("Saida de Estoque no valor total de [{0}] do tipo [{1} - {2}].", saidaDiversaEstoque.ValorTotal, saidaDiversaEstoque.TipoSaida.Id, saidaDiversaEstoque.TipoSaida.Descricao);

			return supervisorOperacaoLiberacaoItem;
		}

		/// <summary>
		/// Counterpart for a stock entry, keyed by the PrimaryKey of the non-fiscal purchase, with
		/// its net total and entry type in the text.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO EntradaEstoqueSupervisionada(CompraNaoFiscalVO compraNaoFiscal)
		{
			var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.EntradaEstoqueSupervisionada);

			var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
			supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
			supervisorOperacaoLiberacaoItem.Value = compraNaoFiscal.PrimaryKey;
			supervisorOperacaoLiberacaoItem.Descricao = string.Format("Entrada de Estoque no valor total de [{0}] do tipo [{1} - {2}].", compraNaoFiscal.ValorTotalLiquido, compraNaoFiscal.TipoEntrada.Id, compraNaoFiscal.TipoEntrada.Descricao);

			return supervisorOperacaoLiberacaoItem;
		}

		/// <summary>
		/// Builds the item for allowing a payment method on a service; Value is the payment method
		/// PrimaryKey, and the amount and current time are part of the text only.
		/// </summary>
		public static SupervisorOperacaoLiberacaoItemVO FormaPagamentoSupervisionada(FinanceiroFormaPagamentoVO financeiroFormaPagamento, AtendimentoVO atendimento, decimal valor)
		{
			var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.FormaPagamentoSupervisionada);

			var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
			supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
			supervisorOperacaoLiberacaoItem.Value = financeiroFormaPagamento.PrimaryKey;
			supervisorOperacaoLiberacaoItem.Descricao = string.Format("Liberar pagamento [{0} - {1}] de valor R${2:0.00} no atendimento [{3}] em {4:dd/MM/yyyy HH:mm}.", financeiroFormaPagamento.Id, financeiroFormaPagamento.Descricao, valor, atendimento.Id, DateTime.Now);

			return supervisorOperacaoLiberacaoItem;
		}

        /// <summary>
        /// Builds the item for finishing a service as a pre-sale while one product lacks stock;
        /// Value is the service PrimaryKey, and the required stock is the item's Quantidade.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO GerarPreVendaComProdutosSemEstoque(AtendimentoVO atendimento, AtendimentoItemVO atendimentoItem, decimal estoqueAtual)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.GerarPreVendaComProdutosSemEstoque);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = atendimento.PrimaryKey;
            supervisorOperacaoLiberacaoItem.Descricao = string.Format("Finalização de atendimento [{0}] como pré-venda, com produto [{1} - {2}] sem estoque. Estoque atual {3}. Estoque requerido {4}.",
                                                                        atendimento.Id,
                                                                        atendimentoItem.ProdutoEmbalagem.Id,
                                                                        atendimentoItem.ProdutoEmbalagem.Descricao,
                                                                        estoqueAtual.FormatDecimal(),
                                                                        atendimentoItem.Quantidade.FormatDecimal());
            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Same as the pre-sale case, but under the GerarVendaComProdutosSemEstoque type and with
        /// text about finishing as a sale.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO GerarVendaComProdutosSemEstoque(AtendimentoVO atendimento, AtendimentoItemVO atendimentoItem, decimal estoqueAtual)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.GerarVendaComProdutosSemEstoque);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = atendimento.PrimaryKey;
            supervisorOperacaoLiberacaoItem.Descricao = string.Format("Finalização de atendimento [{0}] como venda, com produto [{1} - {2}] sem estoque. Estoque atual {3}. Estoque requerido {4}.",
                                                                        atendimento.Id,
                                                                        atendimentoItem.ProdutoEmbalagem.Id,
                                                                        atendimentoItem.ProdutoEmbalagem.Descricao,
                                                                        estoqueAtual.FormatDecimal(),
                                                                        atendimentoItem.Quantidade.FormatDecimal());
            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Builds the item for adding units to a service through a conditional sale; Value is the
        /// conditional's PrimaryKey, and the service Id is read from the conditional.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO IncluirAtendimentoItemCondicional(ProdutoEmbalagemVO produtoEmbalagem, CondicionalVO condicional, decimal quantidade)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.IncluirAtendimentoItemCondicional);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = condicional.PrimaryKey;
            supervisorOperacaoLiberacaoItem.Descricao = string.Format("Incluir {0} unidades da embalagem [{1} - {2}] no atendimento [{3}] através do condicional [{4}]",
                                                                            quantidade,
                                                                            produtoEmbalagem.Id,
                                                                            produtoEmbalagem.Descricao,
                                                                            condicional.Atendimento.Id,
                                                                            condicional.Id);
            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Builds the item for changing an item quantity through a conditional sale; Value is the
        /// service item's PrimaryKey, and quantidade is the new quantity.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO EditarAtendimentoItemCondicional(AtendimentoItemVO atendimentoItem, CondicionalVO condicional, decimal quantidade)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.EditarAtendimentoItemCondicional);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = atendimentoItem.PrimaryKey;
            supervisorOperacaoLiberacaoItem.Descricao = string.Format("Editar para {0} unidades da embalagem [{1} - {2}] no atendimento [{3}] através do condicional [{4}]",
                                                                            quantidade,
                                                                            atendimentoItem.ProdutoEmbalagem.Id,
                                                                            atendimentoItem.ProdutoEmbalagem.Descricao,
                                                                            atendimentoItem.Atendimento.Id,
                                                                            condicional.Id);
            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Builds the item for removing a package through a conditional sale, keyed by the service
        /// item's PrimaryKey.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO ExcluirAtendimentoItemCondicional(AtendimentoItemVO atendimentoItem, CondicionalVO condicional)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.ExcluirAtendimentoItemCondicional);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = atendimentoItem.PrimaryKey;
            supervisorOperacaoLiberacaoItem.Descricao = string.Format("Excluir embalagem [{0} - {1}] no atendimento [{2}] através do condicional [{3}]",
                                                                            atendimentoItem.ProdutoEmbalagem.Id,
                                                                            atendimentoItem.ProdutoEmbalagem.Descricao,
                                                                            atendimentoItem.Atendimento.Id,
                                                                            condicional.Id);
            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Uses the same ProdutoSemEstoque type as ProdutoSemEstoque, so one supervisor access
        /// covers both, but this text also shows the quantity still open.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO ProdutoSemEstoqueComputandoEmAbertos(ProdutoEmbalagemVO produtoEmbalagem, decimal estoqueAtual, decimal estoqueRequerido, decimal quantidadeEmAberto)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.ProdutoSemEstoque);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = produtoEmbalagem.Id.FormatInteger();

            supervisorOperacaoLiberacaoItem.Descricao = string.Format
            (
                "Produto [{0:0} - {1}] sem estoque. Em Aberto: {2}. Estoque atual {3}. Estoque solicitado {4}.",
                produtoEmbalagem.Id,
                produtoEmbalagem.Descricao,
                quantidadeEmAberto.FormatDecimal(),
                estoqueAtual.FormatDecimal(),
                estoqueRequerido.FormatDecimal()
            );

            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Builds the item for finishing a service as a conditional sale, with the same Id, net
        /// total and date layout as the other service factories.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO FinalizarAtendimentoComoCondicional(AtendimentoVO atendimento)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.FinalizarAtendimentoComoCondicional);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = atendimento.PrimaryKey;
            supervisorOperacaoLiberacaoItem.Descricao = string.Format("Finalizar Atendimento[{0:0}] de valor [{1:0.00}] realiado na data [{2:dd/MM/yyyy}] como Condicional.", atendimento.Id, atendimento.ValorTotalLiquido, atendimento.DataHora);

            return supervisorOperacaoLiberacaoItem;
        }

        /// <summary>
        /// Builds the item for adding a movement to a cash register; Value is the register
        /// PrimaryKey, and the text names the register by Id and Descricao.
        /// </summary>
        public static SupervisorOperacaoLiberacaoItemVO InclusaoMovimentacaoRegistradora(FinanceiroRegistradoraVO registradora)
        {
            var supervisorTipoLiberacaoItem = GetSupervisorTipoLiberacaoItem(SupervisorTipoOperacaoLiberacao.InclusaoMovimentacaoRegistradora);

            var supervisorOperacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();
            supervisorOperacaoLiberacaoItem.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItem.Value = registradora.PrimaryKey;

            supervisorOperacaoLiberacaoItem.Descricao = string.Format
            (
                "Inclusão de movimentação na Registradora [{0:0} - {1}]).",
                registradora.Id,
                registradora.Descricao
            );

            return supervisorOperacaoLiberacaoItem;
        }
    }
}
