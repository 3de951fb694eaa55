/*
 * Merges several open condicional records of one client into a newly created attendance, and
 * computes aggregate quantities and values for condicionais and their devoluções.
 * MesclarCondicional validates the selection and creates the destination attendance through
 * AtendimentoBusiness. GetCondicionalItens then loads the still-open items and marks each source
 * condicional Concluido. For each open item, a devolução is created once per source condicional
 * (GerarNovaDevolucao), the original item's CondicionalItemVO is settled
 * (GerarCondicionalItemDevolucao), and the item is copied into the destination with its remaining
 * quantity and proportionally rescaled values. The remaining methods are read-only SUM or MAX
 * queries over views, each opening its own entity manager instead of using a caller's.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts;
using Veltatec.Serialization;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.Atendimento;
using Veltatec.Data;

namespace PelnoDex.Business.Operacoes.Atendimento {
    /// <summary>
    /// Stateless helpers; every method takes what it needs as parameters, and the write paths
    /// persist through the IEntityManager passed in.
    /// </summary>
    public static class CondicionalBusiness {
        /// <summary>
        /// Requires a non-empty selection: with an empty list both Any checks pass, and First at
        /// the client lookup throws InvalidOperationException. The destination attendance is saved
        /// and the sources are marked Concluido before the "all items closed" check, so that
        /// exception is raised after those saves were issued through em.
        /// </summary>
        public static AtendimentoVO MesclarCondicional(IEntityManager em, List<CondicionalVO> condicionalSelecionadas, EmpresaVO empresa, UsuarioVO usuario) {
            // Every selected condicional must share the first one's client Id, because the single
            // destination attendance is created for that client.
            if (condicionalSelecionadas.Any(o => o.Atendimento.Cliente.Id != condicionalSelecionadas.First().Atendimento.Cliente.Id)) {
                throw new Exception("Não é possível mesclar condicionais de cliente diferentes");
            }

            // GetCondicionalItens sets Estado to Concluido on every merged source, so this check
            // also stops a condicional from being merged a second time.
            if (condicionalSelecionadas.Any(condicionalSelecionada => condicionalSelecionada.Estado == CondicionalEstadoEnum.Concluido)) {
                throw new Exception("Não é possível mesclar condicionais concluidas");
            }

            // Keyed by the source condicional Id as a string, so the loop creates only one
            // devolução per source, however many of its items are open.
            var condicionalDevolucaoDictionary = new Dictionary<string, CondicionalDevolucaoVO>();
            // Collects the copies saved into the destination; their sums become the destination
            // header totals after the loop.
            var atendimentoItens = new HashSet<AtendimentoItemVO>(); // Usando um HashSet para eliminar duplicatas
            var clienteVO = new ClienteVO();
            // Builds the client for the new attendance from the first condicional, with only the
            // Id listed in the expression list; the vendedor below is taken from the same first
            // condicional.
            var cliente = EntityUtils.FillEntity<ClienteVO>(condicionalSelecionadas.First().Atendimento.Cliente, ExpressionList.New(() => clienteVO.Id));
            var vendedorVO = new VendedorVO();
            var vendedor = EntityUtils.FillEntity<VendedorVO>(condicionalSelecionadas.First().Atendimento.Vendedor, ExpressionList.New(() => vendedorVO.Id));
            // Created and saved before the items are read, because GetCondicionalItens stores this
            // attendance's Id on each source, and every copied item and devolução points to it.
            var atendimentoDestino = AtendimentoBusiness.GravarNovoAtendimento(em, empresa, usuario, cliente, vendedor, AtendimentoTipoEnum.Atendimento, null);
            // Carrega os itens de condicional em aberto na coleção.
            List<CondicionalItemControleVW> condicionalItens = GetCondicionalItens(em, condicionalSelecionadas, atendimentoDestino);
            // The open quantity is Quantidade minus QuantidadeConfirmada minus
            // QuantidadeDevolvida; for example 5 − 2 − 1 = 2 still open. The query already filters
            // on a positive remainder, so in practice this fires when no open items were returned
            // at all.
            if (!condicionalItens.Any(condicionalItemControleVW => condicionalItemControleVW.Quantidade - condicionalItemControleVW.QuantidadeConfirmada - condicionalItemControleVW.QuantidadeDevolvida > 0)) {
                throw new Exception("Todos os itens já foram fechados");
            }
            foreach (var condicionalItemControleVW in condicionalItens) {
                // Items with nothing left open get no devolução and no copy; a negative remainder
                // is not skipped here.
                if (condicionalItemControleVW.Quantidade - condicionalItemControleVW.QuantidadeConfirmada - condicionalItemControleVW.QuantidadeDevolvida == 0) {
                    continue;
                }
                CondicionalDevolucaoVO condicionalDevolucaoVO;
                // The first open item of each source condicional creates its devolução; later
                // items of the same source reuse it from the dictionary.
                if (!condicionalDevolucaoDictionary.ContainsKey(condicionalItemControleVW.Condicional.Id.ToString())) {
                    condicionalDevolucaoVO = GerarNovaDevolucao(em, usuario, condicionalItemControleVW.Condicional, atendimentoDestino);
                    DictionaryUtils.AddUnique(condicionalDevolucaoDictionary, condicionalItemControleVW.Condicional.Id.ToString(), condicionalDevolucaoVO);
                } else {
                    condicionalDevolucaoVO = condicionalDevolucaoDictionary[condicionalItemControleVW.Condicional.Id.ToString()];
                }
                var atendimentoItemVO = new AtendimentoItemVO();
                // Reloads the full attendance item referenced by the view row, since the view row
                // lacks the fields needed to copy it.
                var atendimentoItemBase = EntityUtils.GetEntityByCriteria(em, atendimentoItemVO, AtendimentoBusiness.GetAtendimentoItemExpression(),
                    DetachedCriteria.New(() => atendimentoItemVO.Id == condicionalItemControleVW.CodAtendimentoItem));
                // Keeps the original quantity before it is overwritten below; the proportional
                // rescaling divides by it, so an original quantity of zero would raise
                // DivideByZeroException on the decimal division.
                decimal atendimentoBaseQuantidade = atendimentoItemBase.Quantidade;
                // Must run while the loaded item still holds its original Id, because the
                // devolução record is matched and linked by that Id.
                GerarCondicionalItemDevolucao(em, condicionalDevolucaoVO, atendimentoItemBase);
                // Detaches the loaded object and clears its Id, so that the same instance, pointed
                // at atendimentoDestino, is saved as a copy in the destination.
                atendimentoItemBase.MakeUnloaded();
                atendimentoItemBase.Id = null;
                atendimentoItemBase.DataInclusao = DateTime.Now;
                atendimentoItemBase.Atendimento = atendimentoDestino;
                // The copy carries only what is still open; confirmed and returned units stay with
                // the source condicional.
                atendimentoItemBase.Quantidade = condicionalItemControleVW.Quantidade - condicionalItemControleVW.QuantidadeConfirmada - condicionalItemControleVW.QuantidadeDevolvida;

                /* Recalcula os itens para quantidade diferente. */
                atendimentoItemBase.ValorTotalBruto = atendimentoItemBase.Quantidade * atendimentoItemBase.ValorUnitarioBruto;
                // Discount and surcharge scale by remaining/original quantity: an original
                // quantity of 4 with 10.00 discount and 3 units left gives 10 / 4 × 3 = 7.50.
                atendimentoItemBase.DescontoProdutoValor = MathUtils.Round((atendimentoItemBase.DescontoProdutoValor / atendimentoBaseQuantidade * atendimentoItemBase.Quantidade), 2);
                atendimentoItemBase.AcrescimoProdutoValor = MathUtils.Round((atendimentoItemBase.AcrescimoProdutoValor / atendimentoBaseQuantidade * atendimentoItemBase.Quantidade), 2);
                // Net total is scaled the same way, and the unit net price is derived from the
                // rounded total: a net of 90.00 on 3 units with 2 left gives 60.00, then 30.00 per
                // unit.
                atendimentoItemBase.ValorTotalLiquido = MathUtils.Round((atendimentoItemBase.ValorTotalLiquido / atendimentoBaseQuantidade * atendimentoItemBase.Quantidade), 2);
                atendimentoItemBase.ValorUnitarioLiquido = MathUtils.Round((atendimentoItemBase.ValorTotalLiquido / atendimentoItemBase.Quantidade), 2);
                em.Save(atendimentoItemBase);
                atendimentoItens.Add(atendimentoItemBase);
            }
            // Runs on the destination before its header totals are summed and set below.
            AtendimentoBusiness.CalcularDespesasLucroImpostos(em, atendimentoDestino);
            // The header fields are then overwritten only from the copied items, not from anything
            // else already in the attendance.
            atendimentoDestino.MakeLoaded();
            atendimentoDestino.ValorTotalBruto = atendimentoItens.Sum(x => x.ValorTotalBruto);
            atendimentoDestino.ValorTotalLiquido = atendimentoItens.Sum(x => x.ValorTotalLiquido);
            atendimentoDestino.DescontoProdutoValor = atendimentoItens.Sum(x => x.DescontoProdutoValor);
            atendimentoDestino.AcrescimoProdutoValor = atendimentoItens.Sum(x => x.AcrescimoProdutoValor);
            // A zero gross total would make the percentage meaningless, so both percentages fall
            // back to 0 in that case.
            if (atendimentoDestino.ValorTotalBruto > 0) {
                atendimentoDestino.DescontoProdutoPercentual = MathUtils.Round(FinancialsUtils.GetPercentualValue(atendimentoDestino.ValorTotalBruto, atendimentoDestino.DescontoProdutoValor), 2);
                atendimentoDestino.AcrescimoProdutoPercentual = MathUtils.Round(FinancialsUtils.GetPercentualValue(atendimentoDestino.ValorTotalBruto, atendimentoDestino.AcrescimoProdutoValor), 2);
            } else {
                atendimentoDestino.DescontoProdutoPercentual = 0;
                atendimentoDestino.AcrescimoProdutoPercentual = 0;
            }
            em.Save(atendimentoDestino);
            return atendimentoDestino;
        }

        /// <summary>
        /// Besides returning the open items, this mutates every selected condicional: each gets the
        /// destination Id in AtendimentoDestinoUltimo and Estado Concluido, even if it had no open
        /// items. The destination must already be saved so that its Id is set. A condicional listed
        /// twice adds its items twice.
        /// </summary>
        public static List<CondicionalItemControleVW> GetCondicionalItens(IEntityManager em, List<CondicionalVO> condicionalSelecionadas, AtendimentoVO atendimentoDestino) {
            var condicionalItemControleVWs = new List<CondicionalItemControleVW>();
            foreach (var condicionalSelecionada in condicionalSelecionadas) {
                var condicionalItemControleVW = new CondicionalItemControleVW();
                // Filters by condicional Id, by that condicional's company and by a positive open
                // quantity, so rows already fully confirmed or returned never reach the caller.
                var objCondicionalItens = em.GetAll(condicionalItemControleVW, DetachedCriteria.New(() => condicionalItemControleVW.Condicional.Id == condicionalSelecionada.Id,
                                               () => condicionalItemControleVW.Condicional.Empresa.Id == condicionalSelecionada.Empresa.Id,
                                               () => condicionalItemControleVW.Quantidade > condicionalItemControleVW.QuantidadeConfirmada + condicionalItemControleVW.QuantidadeDevolvida));
                condicionalItemControleVWs.AddRange(objCondicionalItens.Cast<CondicionalItemControleVW>());

                /* Atualiza o último atendimento do condicional para facilitar a localiação do condicional. */
                var condicional = EntityUtils.FillEntity(condicionalSelecionada, (string) null);
                // Marked loaded before the fields change, the same step taken on other existing
                // entities in this class before em.Save.
                condicional.MakeLoaded();
                condicional.AtendimentoDestinoUltimo = atendimentoDestino.Id;
                condicional.Estado = CondicionalEstadoEnum.Concluido;
                em.Save(condicional);
            }
            return condicionalItemControleVWs;
        }

        /// <summary>
        /// Gera uma nova devolução.
        /// </summary>
        public static CondicionalDevolucaoVO GerarNovaDevolucao(IEntityManager em, UsuarioVO usuario, CondicionalVO condicional, AtendimentoVO atendimentoDestino) {
            // Saved immediately so that the CondicionalItemVO rows written next can reference it.
            var condicionalDevolucao = new CondicionalDevolucaoVO();
            condicionalDevolucao.Condicional = condicional;
            condicionalDevolucao.AtendimentoDestino = atendimentoDestino;
            condicionalDevolucao.DataCondicionalDevolucao = DateTime.Now;
            condicionalDevolucao.UsuarioLogado = usuario;
            // Created already confirmed; the merge never leaves a devolução pending.
            condicionalDevolucao.IsConfirmado = true;
            em.Save(condicionalDevolucao);
            return condicionalDevolucao;
        }

        /// <summary>
        /// Settles the CondicionalItemVO that belongs to the given original attendance item,
        /// linking it to the devolução. If none exists for that item, a new one is created and
        /// saved.
        /// </summary>
        public static void GerarCondicionalItemDevolucao(IEntityManager em, CondicionalDevolucaoVO condicionalDevolucao, AtendimentoItemVO atendimentoItem) {
            var condicionalItem = new CondicionalItemVO();
            var condicionalItemVO = new CondicionalItemVO();
            // Loads only the listed fields of the matching row, which is the single
            // CondicionalItemVO tied to this attendance item Id.
            condicionalItem = EntityUtils.GetEntityByCriteria(em, condicionalItemVO,
                                                  ExpressionList.New(() => condicionalItemVO,
                                                                      () => condicionalItemVO.AtendimentoItem,
                                                                      () => condicionalItemVO.QuantidadeConfirmada,
                                                                      () => condicionalItemVO.CondicionalDevolucao,
                                                                      () => condicionalItemVO.DataHora,
                                                                      () => condicionalItemVO.IsConfirmado),
                                                  DetachedCriteria.New(() => condicionalItemVO.AtendimentoItem.Id == atendimentoItem.Id));

            if (condicionalItem == null) {
                condicionalItem = new CondicionalItemVO();
            } else {
                condicionalItem.MakeLoaded();
            }
            condicionalItem.CondicionalDevolucao = condicionalDevolucao;
            condicionalItem.AtendimentoItem = atendimentoItem;
            condicionalItem.QuantidadeConfirmada = condicionalItem.QuantidadeConfirmada;
            // Whatever was not confirmed is recorded as returned: an item of 5 units with 2
            // confirmed gets 3 returned.
            condicionalItem.QuantidadeDevolvida = atendimentoItem.Quantidade - condicionalItem.QuantidadeConfirmada;
            condicionalItem.DataHora = DateTime.Now;
            condicionalItem.IsConfirmado = true;
            em.Save(condicionalItem);
        }

        /// <summary>
        /// Recupera o relatório de condicional.
        /// </summary>
        public static RelatorioVO GetRelatorioCondicional() {
            // Looks up the report keyed 117 in Core.Repository.RelatoriosById; no query is built
            // here.
            RelatorioVO relatorioVO = Core.Repository.RelatoriosById[117d];
            return relatorioVO;
        }

        /// <summary>
        /// Recupera o saldo confirmado atual.
        /// </summary>
        public static decimal GetSaldoConfirmadoAtual(CondicionalDevolucaoVO condicionalDevolucao) {
            // A null devolução yields 0 without touching the database.
            if (condicionalDevolucao == null) {
                return 0;
            }
            // Each aggregate method creates its own entity manager, so it reads outside any unit
            // of work a caller may hold open.
            IEntityManager objEntityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            CondicionalItemVW condicionalItem = new CondicionalItemVW();
            // IFNULL around SUM turns the NULL of an empty set into 0, so a devolução with no
            // items returns 0 instead of failing the decimal conversion. The filter is the
            // devolução Id alone.
            var query = DBQuery.Select().Field(DBFunction.Function(Function.IfNull,
                                                     DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => condicionalItem.ValorConfirmado)),
                                                     DBConst.Decimal(0))).From(condicionalItem).WhereField(condicionalItem.TableAttribute.Name, () => condicionalItem.CondicionalDevolucao.Id, Compare.Equal, DBConst.Int32(condicionalDevolucao.Id));
            // SQL text is produced by the database-specific builder of this entity manager and run
            // as a scalar.
            var sql = query.ToSQLString(objEntityManager.DatabaseSqlBuilder());
            return DataUtils.ExecuteScalar<decimal>(objEntityManager, sql);
        }

        /// <summary>
        /// Recupera o saldo devolvido atual.
        /// </summary>
        public static decimal GetSaldoDevolvidoAtual(CondicionalDevolucaoVO condicionalDevolucao) {
            // Same shape as the confirmed balance, summing ValorDevolvido for a single devolução;
            // null gives 0.
            if (condicionalDevolucao == null) {
                return 0;
            }
            IEntityManager objEntityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            CondicionalItemVW condicionalItem = new CondicionalItemVW();
            var query = DBQuery.Select().
                Field(DBFunction.Function(Function.IfNull, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => condicionalItem.ValorDevolvido))
                    , DBConst.Decimal(0))).From(condicionalItem).WhereField(condicionalItem.TableAttribute.Name, () => condicionalItem.CondicionalDevolucao.Id, Compare.Equal, DBConst.Int32(condicionalDevolucao.Id));
            var sql = query.ToSQLString(objEntityManager.DatabaseSqlBuilder());
            return DataUtils.ExecuteScalar<decimal>(objEntityManager, sql);
        }

        /// <summary>
        /// Recupera a quantidade confirmada atual.
        /// </summary>
        public static decimal GetQuantidadeConfirmadaAtual(CondicionalDevolucaoVO condicionalDevolucao) {
            // Sums QuantidadeConfirmada from CondicionalItemVW for the one devolução Id, with 0
            // for null input or no rows.
            if (condicionalDevolucao == null) {
                return 0;
            }
            IEntityManager objEntityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            CondicionalItemVW condicionalItem = new CondicionalItemVW();
            var query = DBQuery.Select().
                Field(DBFunction.Function(Function.IfNull, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => condicionalItem.QuantidadeConfirmada))
                    , DBConst.Decimal(0))).From(condicionalItem).WhereField(condicionalItem.TableAttribute.Name, () => condicionalItem.CondicionalDevolucao.Id, Compare.Equal, DBConst.Int32(condicionalDevolucao.Id));
            var sql = query.ToSQLString(objEntityManager.DatabaseSqlBuilder());
            return DataUtils.ExecuteScalar<decimal>(objEntityManager, sql);
        }

        /// <summary>
        /// Recupera a quantidade devolvida atual.
        /// </summary>
        public static decimal GetQuantidadeDevolvidaAtual(CondicionalDevolucaoVO condicionalDevolucao) {
            // Sums QuantidadeDevolvida for the one devolução Id, with the same null and empty
            // handling as the other per-devolução methods.
            if (condicionalDevolucao == null) {
                return 0;
            }
            IEntityManager objEntityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            CondicionalItemVW condicionalItem = new CondicionalItemVW();
            var query = DBQuery.Select().
                Field(DBFunction.Function(Function.IfNull, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => condicionalItem.QuantidadeDevolvida))
                    , DBConst.Decimal(0))).From(condicionalItem).WhereField(condicionalItem.TableAttribute.Name, () => condicionalItem.CondicionalDevolucao.Id, Compare.Equal, DBConst.Int32(condicionalDevolucao.Id));
            var sql = query.ToSQLString(objEntityManager.DatabaseSqlBuilder());
            return DataUtils.ExecuteScalar<decimal>(objEntityManager, sql);
        }

        /// <summary>
        /// Recupera o saldo confirmado total.
        /// </summary>
        public static decimal GetSaldoConfirmadoTotal(CondicionalVO condicional) {
            // The per-condicional totals read CondicionalItemControleVW and filter by both
            // condicional Id and its company Id, so condicional.Empresa must be set or the Id read
            // throws NullReferenceException.
            if (condicional == null) {
                return 0;
            }
            IEntityManager objEntityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            CondicionalItemControleVW condicionalItem = new CondicionalItemControleVW();
            var query = DBQuery.Select().Field(DBFunction.Function(Function.IfNull,
                                                     DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => condicionalItem.ValorConfirmado)),
                                                     DBConst.Decimal(0))).From(condicionalItem).
                                                    WhereField(condicionalItem.TableAttribute.Name, () => condicionalItem.Condicional.Id, Compare.Equal, DBConst.Int32(condicional.Id)).
                                                    AndWhere(condicionalItem.TableAttribute.Name, () => condicionalItem.Condicional.Empresa.Id, Compare.Equal, DBConst.Int32(condicional.Empresa.Id));
            var sql = query.ToSQLString(objEntityManager.DatabaseSqlBuilder());
            return DataUtils.ExecuteScalar<decimal>(objEntityManager, sql);
        }

        /// <summary>
        /// Recupera o saldo devolvido total.
        /// </summary>
        public static decimal GetSaldoDevolvidoTotal(CondicionalVO condicional) {
            // Sums ValorDevolvido over every item of the condicional and company; 0 for null input
            // or no rows.
            if (condicional == null) {
                return 0;
            }
            IEntityManager objEntityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            CondicionalItemControleVW condicionalItem = new CondicionalItemControleVW();
            var query = DBQuery.Select().
                Field(DBFunction.Function(Function.IfNull, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => condicionalItem.ValorDevolvido))
                                          , DBConst.Decimal(0))).From(condicionalItem).
                                          WhereField(condicionalItem.TableAttribute.Name, () => condicionalItem.Condicional.Id, Compare.Equal, DBConst.Int32(condicional.Id)).
                                          AndWhere(condicionalItem.TableAttribute.Name, () => condicionalItem.Condicional.Empresa.Id, Compare.Equal, DBConst.Int32(condicional.Empresa.Id));
            var sql = query.ToSQLString(objEntityManager.DatabaseSqlBuilder());
            return DataUtils.ExecuteScalar<decimal>(objEntityManager, sql);
        }

        /// <summary>
        /// Recupera o saldo total.
        /// </summary>
        public static decimal GetSaldoTotal(CondicionalVO condicional) {
            // Sums ValorTotal across the condicional's items, regardless of confirmed or returned
            // state.
            if (condicional == null) {
                return 0;
            }
            IEntityManager objEntityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            CondicionalItemControleVW condicionalItem = new CondicionalItemControleVW();
            var query = DBQuery.Select().Field(DBFunction.Function(Function.IfNull,
                                                     DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => condicionalItem.ValorTotal)),
                                                     DBConst.Decimal(0))).From(condicionalItem).
                                                    WhereField(condicionalItem.TableAttribute.Name, () => condicionalItem.Condicional.Id, Compare.Equal, DBConst.Int32(condicional.Id)).
                                                    AndWhere(condicionalItem.TableAttribute.Name, () => condicionalItem.Condicional.Empresa.Id, Compare.Equal, DBConst.Int32(condicional.Empresa.Id));
            var sql = query.ToSQLString(objEntityManager.DatabaseSqlBuilder());
            return DataUtils.ExecuteScalar<decimal>(objEntityManager, sql);
        }

        /// <summary>
        /// Recupera a quantidade confirmada total.
        /// </summary>
        public static decimal GetQuantidadeConfirmadaTotal(CondicionalVO condicional) {
            // Sums QuantidadeConfirmada across all items of the condicional within its company.
            if (condicional == null) {
                return 0;
            }
            IEntityManager objEntityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            CondicionalItemControleVW condicionalItem = new CondicionalItemControleVW();
            var query = DBQuery.Select().
                Field(DBFunction.Function(Function.IfNull, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => condicionalItem.QuantidadeConfirmada))
                                          , DBConst.Decimal(0))).From(condicionalItem).
                                          WhereField(condicionalItem.TableAttribute.Name, () => condicionalItem.Condicional.Id, Compare.Equal, DBConst.Int32(condicional.Id)).
                                          AndWhere(condicionalItem.TableAttribute.Name, () => condicionalItem.Condicional.Empresa.Id, Compare.Equal, DBConst.Int32(condicional.Empresa.Id));
            var sql = query.ToSQLString(objEntityManager.DatabaseSqlBuilder());
            return DataUtils.ExecuteScalar<decimal>(objEntityManager, sql);
        }

        /// <summary>
        /// Recupera a quantidade devolvida total.
        /// </summary>
        public static decimal GetQuantidadeDevolvidaAtualTotal(CondicionalVO condicional) {
            // Despite the name, this aggregates the whole condicional like the other totals,
            // summing QuantidadeDevolvida filtered by condicional and company.
            if (condicional == null) {
                return 0;
            }
            IEntityManager objEntityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            CondicionalItemControleVW condicionalItem = new CondicionalItemControleVW();
            var query = DBQuery.Select().
                Field(DBFunction.Function(Function.IfNull, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => condicionalItem.QuantidadeDevolvida))
                                          , DBConst.Decimal(0))).From(condicionalItem).
                                          WhereField(condicionalItem.TableAttribute.Name, () => condicionalItem.Condicional.Id, Compare.Equal, DBConst.Int32(condicional.Id)).
                                          AndWhere(condicionalItem.TableAttribute.Name, () => condicionalItem.Condicional.Empresa.Id, Compare.Equal, DBConst.Int32(condicional.Empresa.Id));
            var sql = query.ToSQLString(objEntityManager.DatabaseSqlBuilder());
            return DataUtils.ExecuteScalar<decimal>(objEntityManager, sql);
        }

        /// <summary>
        /// Recupera a quantidade total.
        /// </summary>
        public static decimal GetQuantidadeTotal(CondicionalVO condicional) {
            // Sums the gross Quantidade of all items, before confirmations or returns are
            // subtracted.
            if (condicional == null) {
                return 0;
            }
            IEntityManager objEntityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            CondicionalItemControleVW condicionalItem = new CondicionalItemControleVW();
            var query = DBQuery.Select().
                Field(DBFunction.Function(Function.IfNull, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => condicionalItem.Quantidade))
                                          , DBConst.Decimal(0))).From(condicionalItem).
                                          WhereField(condicionalItem.TableAttribute.Name, () => condicionalItem.Condicional.Id, Compare.Equal, DBConst.Int32(condicional.Id)).
                                          AndWhere(condicionalItem.TableAttribute.Name, () => condicionalItem.Condicional.Empresa.Id, Compare.Equal, DBConst.Int32(condicional.Empresa.Id));
            var sql = query.ToSQLString(objEntityManager.DatabaseSqlBuilder());
            return DataUtils.ExecuteScalar<decimal>(objEntityManager, sql);
        }

        /// <summary>
        /// Verifica se existe o produto de embalagem no condicional.
        /// </summary>
        public static bool HasProdutoEmbalagemCondicional(ProdutoEmbalagemVO produtoEmbalagem, CondicionalVO condicional) {
            // Has no null guard: a null produtoEmbalagem or condicional throws
            // NullReferenceException when its Id is read.
            IEntityManager objEntityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            CondicionalItemControleVW condicionalItem = new CondicionalItemControleVW();
            // Rows are restricted to the given package Id, so MAX is either that Id or NULL, and
            // IFNULL maps NULL to 0. Package 42 present gives 42 and true; absent gives 0 and
            // false.
            var query = DBQuery.Select().Field(DBFunction.Function(Function.IfNull,
                                                     DBAggregate.Aggregate(AggregateFunction.Max, DBField.Field(() => condicionalItem.CodProdutoEmbalagem)),
                                                     DBConst.Decimal(0))).From(condicionalItem).
                                                    WhereField(condicionalItem.TableAttribute.Name, () => condicionalItem.Condicional.Id, Compare.Equal, DBConst.Int32(condicional.Id)).
                                                    AndWhere(condicionalItem.TableAttribute.Name, () => condicionalItem.Condicional.Empresa.Id, Compare.Equal, DBConst.Int32(condicional.Empresa.Id)).
                                                    AndWhere(condicionalItem.TableAttribute.Name, () => condicionalItem.CodProdutoEmbalagem, Compare.Equal, DBConst.Int32(produtoEmbalagem.Id));
            var sql = query.ToSQLString(objEntityManager.DatabaseSqlBuilder());
            return DataUtils.ExecuteScalar<decimal>(objEntityManager, sql) > 0;
        }
    }
}
