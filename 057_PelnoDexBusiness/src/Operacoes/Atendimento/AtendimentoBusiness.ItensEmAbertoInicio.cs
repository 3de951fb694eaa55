/*
 * Totals item quantities for one product packaging across open atendimentos, starts an atendimento
 * for a seller, and spreads a final discount over a list of atendimento items. The two quantity
 * queries are built with the SqlBuilder fluent API, rendered with the entity manager's SQL
 * builder, and run as a scalar. One overload opens its own entity manager and transaction around
 * the company-wide query. IniciarAtendimento checks the company's consumer client and the seller's
 * stored flags, then either reuses the seller's latest open atendimento or records a new one. The
 * discount routine checks price tables before opening its transaction, then writes every item's
 * share and a rounding correction in that one transaction.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Domain.Enums.Financeiro;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static partial class AtendimentoBusiness
    {
        /// <summary>
        /// Returns the summed Quantidade, not a row count, of valid items of the given packaging in
        /// one atendimento, and only while that atendimento is open. It counts only items whose
        /// table order was sent and not cancelled. The inner joins drop items with no matching
        /// order, and IfNull turns the SUM's NULL into 0 when nothing matches. The caller owns em
        /// and any transaction around it.
        /// </summary>
        public static decimal AtendimentoItensEmAbertoComandaCount(IEntityManager em, AtendimentoVO atendimento, ProdutoEmbalagemVO produtoEmbalagem)
        {
            // These fresh instances only name columns in the lambdas and supply table names
            // through TableAttribute.
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();
            AtendimentoVO atendimentoVO = new AtendimentoVO();
            AtendimentoMesaPedidoVO atendimentoMesaPedido = new AtendimentoMesaPedidoVO();

            // Each join matches on both the id and the company id of the joined row.
            DBSelectQuery sqlSelect = DBQuery
                .Select()
                .Field(
                    DBFunction
                        .Function(
                            Veltatec.Data.SqlBuilder.Function.IfNull,
                            DBAggregate
                                .Aggregate(
                                    Veltatec.Data.SqlBuilder.AggregateFunction.Sum,
                                    DBField.Field(() => atendimentoItem.Quantidade)
                                ),
                            DBConst.Decimal(0)
                        )
                )
                .From(atendimentoItem)
                .InnerJoin(atendimentoVO.TableAttribute.Name)
                .On(DBField.Field(() => atendimentoVO.Id, atendimentoVO.TableAttribute.Name), Compare.EqualTo, DBField.Field(() => atendimentoItem.Atendimento.Id, atendimentoItem.TableAttribute.Name))
                .And(DBField.Field(() => atendimentoVO.Empresa.Id, atendimentoVO.TableAttribute.Name), Compare.EqualTo, DBField.Field(() => atendimentoItem.Atendimento.Empresa.Id, atendimentoItem.TableAttribute.Name))
                .InnerJoin(atendimentoMesaPedido.TableAttribute.Name)
                .On(DBField.Field(() => atendimentoMesaPedido.Id, atendimentoMesaPedido.TableAttribute.Name), Compare.EqualTo, DBField.Field(() => atendimentoItem.AtendimentoMesaPedido.Id, atendimentoItem.TableAttribute.Name))
                .And(DBField.Field(() => atendimentoMesaPedido.Atendimento.Id, atendimentoMesaPedido.TableAttribute.Name), Compare.EqualTo, DBField.Field(() => atendimentoItem.AtendimentoMesaPedido.Atendimento.Id, atendimentoItem.TableAttribute.Name))
                .And(DBField.Field(() => atendimentoMesaPedido.Atendimento.Empresa.Id, atendimentoMesaPedido.TableAttribute.Name), Compare.EqualTo, DBField.Field(() => atendimentoItem.AtendimentoMesaPedido.Atendimento.Empresa.Id, atendimentoItem.TableAttribute.Name))
                .WhereField(atendimentoVO.TableAttribute.Name, () => atendimentoVO.Id, Compare.EqualTo, DBConst.Int32(atendimento.Id))
                .AndWhere(atendimentoVO.TableAttribute.Name, () => atendimento.Empresa.Id, Compare.EqualTo, DBConst.Int32(atendimento.Empresa.Id))
                .AndWhere(atendimentoVO.TableAttribute.Name, () => atendimentoVO.Estado, Compare.EqualTo, DBConst.Int32(AtendimentoEstadoEnum.Aberto))
                .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Estado, Compare.EqualTo, DBConst.Int32(AtendimentoItemEstadoEnum.Valido))
                .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.ProdutoEmbalagem, Compare.EqualTo, DBConst.Int32(produtoEmbalagem.Id))
                .AndWhere(atendimentoMesaPedido.TableAttribute.Name, () => atendimentoMesaPedido.IsEnviado, Compare.EqualTo, DBConst.Boolean(true))
                .AndWhere(atendimentoMesaPedido.TableAttribute.Name, () => atendimentoMesaPedido.IsCancelado, Compare.EqualTo, DBConst.Boolean(false));

            // The SQL text is produced for the dialect of the builder that em supplies.
            string sql = sqlSelect.ToSQLString(em.DatabaseSqlBuilder(), false);

            // The single IfNull(SUM) value comes back as a decimal, so zero matches give 0 rather
            // than an exception.
            decimal count = DataUtils.ExecuteScalar<decimal>(em, sql);

            return count;
        }

        /// <summary>
        /// Wraps the overload below in its own entity manager and transaction. It commits only
        /// after the query returns, rolls back and rethrows on any exception, and the using block
        /// disposes the manager either way.
        /// </summary>
        private static decimal AtendimentoItensEmAbertoComandaCount(EmpresaVO empresa, ProdutoEmbalagemVO produtoEmbalagem)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    var countResult = AtendimentoItensEmAbertoComandaCount(em, empresa, produtoEmbalagem);

                    em.CommitTransaction();

                    return countResult;
                }
                catch
                {
                    em.RollbackTransaction();

                    throw;
                }
            }
        }

        /// <summary>
        /// Company-wide variant that sums Quantidade over every open atendimento of the company
        /// that has a Comanda, counting only items tied to a table order. Unlike the public
        /// overload it does not join the order table, so the order's sent and cancelled flags are
        /// not checked.
        /// </summary>
        private static decimal AtendimentoItensEmAbertoComandaCount(IEntityManager em, EmpresaVO empresa, ProdutoEmbalagemVO produtoEmbalagem)
        {
            // Template instances used only to name tables and columns in the query below.
            AtendimentoVO atendimento = new AtendimentoVO();
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();

            DBSelectQuery sqlSelect = DBQuery
                .Select()
                .Field(
                    DBFunction
                        .Function(
                            Veltatec.Data.SqlBuilder.Function.IfNull,
                            DBAggregate
                                .Aggregate(
                                    Veltatec.Data.SqlBuilder.AggregateFunction.Sum,
                                    DBField.Field(() => atendimentoItem.Quantidade)
                                ),
                            DBConst.Decimal(0)
                        )
                )
                .From(atendimentoItem)
                .InnerJoin(atendimento.TableAttribute.Name)
                .On(DBField.Field(() => atendimento.Id, atendimento.TableAttribute.Name), Compare.EqualTo, DBField.Field(() => atendimentoItem.Atendimento.Id, atendimentoItem.TableAttribute.Name))
                .And(DBField.Field(() => atendimento.Empresa.Id, atendimento.TableAttribute.Name), Compare.EqualTo, DBField.Field(() => atendimentoItem.Atendimento.Empresa.Id, atendimentoItem.TableAttribute.Name))
                .WhereField(atendimento.TableAttribute.Name, () => atendimentoItem.Atendimento.Empresa.Id, Compare.EqualTo, DBConst.Int32(empresa.Id))
                .AndWhere(atendimento.TableAttribute.Name, () => atendimentoItem.Atendimento.Comanda, Compare.IsNot, DBConst.Null())
                .AndWhere(atendimento.TableAttribute.Name, () => atendimentoItem.Atendimento.Estado, Compare.EqualTo, DBConst.Int32(AtendimentoEstadoEnum.Aberto))
                .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.AtendimentoMesaPedido, Compare.IsNot, DBConst.Null())
                .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Estado, Compare.EqualTo, DBConst.Int32(AtendimentoItemEstadoEnum.Valido))
                .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.ProdutoEmbalagem, Compare.EqualTo, DBConst.Int32(produtoEmbalagem.Id));

            // Rendered and executed the same way as the public overload, so no matching rows gives
            // 0.
            string sql = sqlSelect.ToSQLString(em.DatabaseSqlBuilder(), false);

            decimal count = DataUtils.ExecuteScalar<decimal>(em, sql);

            return count;
        }

        /// <summary>
        /// Método que inicia um atendimento
        /// </summary>
        /// <param name="empresa">Entidade da Empresa em que o atendimento será iniciado</param>
        /// <param name="usuario">Entidade do Usuário que está criando o atendimento</param>
        /// <param name="vendedor">Entidade do Vendedor que será vinculado ao atendimento</param>
        /// <param name="verificarExisteAtendimento">Verifica se irá existir atendimento. O Padrão do valor é S - CRIAR Somente UM ATENDIMENTO POR VEZ</param>
        /// <returns>Retorna a entidade do Atendimento criado ou do Atendimento em Aberto do Vendedor</returns>
        public static AtendimentoVO IniciarAtendimento(EmpresaVO empresa, UsuarioVO usuario, VendedorVO vendedor, bool verificarExisteAtendimento = true, AtendimentoTipoEnum atendimentoTipo = AtendimentoTipoEnum.Atendimento)
        {
            // Cliente Consumidor Geral
            ClienteVW clienteConsumidorGeral = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(empresa);

            // A consumer client is required before the seller is even checked, because every new
            // atendimento is recorded against it.
            if (clienteConsumidorGeral == null)
            {
                throw new Exception("É necessário configurar um Cliente Consumidor para iniciar atendimentos.");
            }

            // Busca o Vendedor correto
            vendedor =
                EntityUtils
                    .GetEntityByCriteria
                    (
                        vendedor,
                        ExpressionList
                            .New(() => vendedor.IsBloqueado, () => vendedor.PessoaFisica.Pessoa.Inativo),
                        DetachedCriteria
                            .New(() => vendedor.Id == vendedor.Id)
                    );

            // The seller was just reloaded by Id with only IsBloqueado and
            // PessoaFisica.Pessoa.Inativo selected, so these checks use stored values rather than
            // the caller's copy.
            if (vendedor.IsBloqueado)
            {
                throw new Exception(string.Format("O vendedor[{0:0}] está bloqueado.", vendedor.Id));
            }

            if (vendedor.PessoaFisica.Pessoa.Inativo)
            {
                throw new Exception(string.Format("O vendedor[{0:0}] está inativo.", vendedor.Id));
            }

            // Se está configurado para que não possa existir mais de um atendimento em haberto, verifica se já existe para retornar.
            AtendimentoVO atendimento = null;

            // When the flag is false the lookup is skipped and a new atendimento is always
            // recorded.
            if (verificarExisteAtendimento)
            {
                // The instance only gives the lambdas below something to name; the query result
                // replaces it, and that result is null when nothing matches.
                atendimento = new AtendimentoVO();

                // Takes the open atendimento with the highest Id for this company and seller. It
                // always filters on Tipo Atendimento, whatever atendimentoTipo was passed, and
                // requires ValorTotalBruto to be non-zero. An open atendimento with a zero gross
                // total is therefore not reused, and a new one is created instead.
                atendimento = EntityUtils.GetAll(atendimento, ExpressionList
                    .New(() => atendimento.Id, () => atendimento.Empresa.Id, () => atendimento.Estado, () => atendimento.Tipo), DetachedCriteria
                    .New(() => atendimento.Empresa.Id == empresa.Id, () => atendimento.Vendedor.Id == vendedor.Id, () => atendimento.Estado == AtendimentoEstadoEnum.Aberto, () => atendimento.Tipo == AtendimentoTipoEnum.Atendimento, () => atendimento.ValorTotalBruto != 0), OrderByDesc.New(() => atendimento.Id), 1).FirstOrDefault();
            }

            // A null result, from either no match or a skipped lookup, falls through to recording
            // a new atendimento of atendimentoTipo with the consumer client.
            atendimento = atendimento ?? GravarNovoAtendimento(empresa, usuario, clienteConsumidorGeral, vendedor, atendimentoTipo);
            return atendimento;
        }

        /// <summary>
        /// Executa a lógica de desconito no atendimento gerando o desconto de acordo com a configuração [Veltatec.Preferencia.Empresa.Nfce.Configuracoes.], ficará responsável pelo próprio método calcular o valor/percentual de desconto de acordo com a configuração caso seja passado apenas um deles.
        /// <para>IMPORTANTE: O método altera a lista enviada (referência), ou seja, é preciso conferir os itens enviados caso de exceção e fazer tratamento correto.</para>
        /// </summary>
        /// <param name="atendimentoItemList">Itens dos atendimentos</param>
        /// <param name="descontoPercentual">Desconto (%) que será aplicao no atendimento</param>
        /// <param name="descontoValor">Desconto (R$) que será atribuído ao atendimento</param>
        /// <exception cref="Exception">Exceção com informação do que ocorreu na exception.</exception>
        public static void ExecutarLogicaDescontoFinalAtendimentoProduto(IList<AtendimentoItemVO> atendimentoItemList, decimal descontoPercentual, decimal descontoValor)
        {
            // Tracks how much of the requested value is still undistributed. It is reset at the
            // derivation below when only a percent was passed.
            decimal descontoRestante = descontoValor;
            // This base is what the percent and value derivations below are computed against.
            decimal valorAtendimento = GetValorAtendimentoSemAcrescimoOuDescontoFinalFromItens(atendimentoItemList);

            // Only when exactly one input is non-zero is the other derived from the base. Two
            // non-zero inputs are used as passed, and two zero inputs make the loop clear every
            // item's discount.
            if (descontoPercentual == 0 && descontoValor > 0)
            {
                // The percent is kept to five decimals, and the rounding pass below absorbs
                // whatever the per-item shares still miss.
                descontoPercentual = FinancialsUtils.GetPercentualValue(valorAtendimento, descontoValor, decimals: 5);
            }
            else if (descontoValor == 0 && descontoPercentual > 0)
            {
                descontoValor = FinancialsUtils.GetRealValue(valorAtendimento, descontoPercentual);
                descontoRestante = descontoValor;
            }

            // This check runs before any write, so a rejection leaves every item untouched.
            if (descontoValor > 0)
            {
                //Valida se não há nenhuma tabela de preço do atendimento que não permite desconto
                TabelaPrecoVO tabelaPreco = new TabelaPrecoVO();
                // Loads only the Ids of price tables flagged as not allowing discount, keyed for
                // lookup by each item's IdTabelaPreco.
                Dictionary<double?, TabelaPrecoVO> tabelaPrecoList =
                    EntityUtils
                        .GetAll(
                            tabelaPreco,
                            ExpressionList
                                .New(
                                    () => tabelaPreco.Id
                                ),
                            DetachedCriteria
                                .New(() => tabelaPreco.IsNaoPermiteDesconto == true)
                        )
                        .ToDictionary(x => x.Id);

                // A single item priced on such a table blocks the whole final discount.
                if (atendimentoItemList.Any(x => tabelaPrecoList.ContainsKey(x.IdTabelaPreco)))
                {
                    throw new Exception("Não é possível aplicar Desconto Final quando o atendimento possui itens usando uma Tabela de Preço que não permite desconto.");
                }
            }

            // Every item update and the rounding correction share this one transaction.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // Sum of the shares handed out so far. Once it reaches descontoValor, later
                    // items get 0, so the last share computed can overshoot and drive
                    // descontoRestante negative.
                    decimal descontoAtendimentoItens = 0m;

                    foreach (AtendimentoItemVO atendimentoItem in atendimentoItemList)
                    {
                        decimal descontoItem = 0;

                        // With a zero discount, or once the accumulated shares reach the requested
                        // value, the item is still updated with 0, which clears any earlier final
                        // discount.
                        if (descontoValor != 0 && descontoAtendimentoItens < descontoValor)
                        {
                            // The item's share is descontoPercentual applied to that item's net
                            // product total.
                            descontoItem = FinancialsUtils.GetRealValue(GetValorTotalProdutoLiquido(atendimentoItem), descontoPercentual);

                            descontoAtendimentoItens += descontoItem;
                        }

                        // For a 10.00 discount over three items whose shares come out as 3.33,
                        // 3.33 and 3.33, descontoRestante ends at 0.01 and goes to the rounding
                        // pass.
                        descontoRestante -= descontoItem;

                        // Efetua o altualiza desconto do item
                        SetAtendimentoItemDesconto(em, atendimentoItem, descontoItem);
                    }

                    // Faz tratamento dos arredondamentos
                    if (descontoRestante != 0)
                    {
                        // A positive remainder means too little was handed out, and a negative one
                        // means too much. The pass picks the last item whose current discount is
                        // at least the remainder and stays above zero once the remainder is added.
                        // For example, a remainder of 0.01 on a 3.33 discount gives 3.34, and a
                        // remainder of -0.02 on 3.34 gives 3.32.
                        AtendimentoItemVO atendimentoItem = atendimentoItemList
                            .LastOrDefault(x => x.DescontoValor + descontoRestante > 0 && x.DescontoValor >= descontoRestante);

                        // Se o item ficará com desconto maior que o total líquido, tenta pegar outro item para efetuar desconto.
                        if (atendimentoItem == null)
                        {
                            // The fallback takes, among items whose ValorTotalLiquido exceeds the
                            // remainder, the one with the largest DescontoValorTotal.
                            atendimentoItem = atendimentoItemList
                                .Where(x => x.ValorTotalLiquido > descontoRestante)
                                .OrderByDescending(x => x.DescontoValorTotal)
                                .Take(1)
                                .FirstOrDefault();
                        }

                        // Finaliza a execução, pois o valor do desconto não dá para ser efetuado corretamente.
                        if (atendimentoItem == null)
                        {
                            // Throwing here reaches the catch below, which rolls back every update
                            // already made in this transaction.
                            throw new Exception("Arredondamento de desconto inválido.");
                        }

                        // The remainder becomes the chosen item's new total discount, which
                        // replaces its earlier value rather than adding to it.
                        descontoRestante += atendimentoItem.DescontoValor;

                        // The second write for this item runs in the same transaction as the
                        // loop's writes.
                        SetAtendimentoItemDesconto(em, atendimentoItem, descontoRestante);
                    }

                    // Commits only after every item and the rounding correction have been written.
                    em.CommitTransaction();
                }
                catch
                {
                    // The bare throw rethrows the original exception after the database changes
                    // are undone.
                    em.RollbackTransaction();
                    throw;
                }
            }
        }
    }
}
