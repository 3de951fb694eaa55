/*
 * Writes PDV sale and service-order data into the Gestor database and decides whether the system
 * may run. The sale and service-order paths check the header, open an own fiscal note using the
 * first item's Cfop as the operation, add one note item per PDV item, and then recompute and save
 * the note totals from those same items. Stock updates run a stored procedure in their own entity
 * manager and transaction per company, and failures are logged instead of thrown. Licensing checks
 * the company contract first, then the local EmprPag rows, and then falls back to
 * LiberacaoPdvHelper checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Model.Models.Operacoes.Liberacao;
using PelnoDex.PDV.Shared.Helpers;
using PelnoDex.PDV.Web.Helpers;
using PelnoDex.PDV.Web.Utils;
using Safe.Data.Utils;
using Safe.Domain.Entities.Cadastro.Empresa;
using Safe.Domain.Entities.Operacao.Atendimento;
using Safe.Domain.Entities.Operacao.ContasReceber;
using Safe.Domain.Entities.Operacao.NFe;
using Safe.Domain.Entities.Operacao.OS;
using Safe.Domain.Entities.Operacao.Venda;

namespace PelnoDex.PDV.Web.IntegratorBusiness
{
    public static partial class SafeIntegratorBusiness
    {
        #region venda

        /// <summary>
        /// Sums each item's net price, ICMS base and value, PIS, COFINS and freight onto the note.
        /// Freight is added to the net total, so items with PrecoTotalLiquido 10 and 20 and
        /// FreteValor 2 and 3 give ValorTotal 35 and FreteValor 5. An empty collection sets every
        /// total to zero.
        /// </summary>
        public static void ConcluirNotaFiscalPropria(IEntityManager em, SafeNotaFiscalPropriaVO notaFiscalPropriaSafe, IList<VendaItemVW> vendaItemPdvCollection)
        {
            var valorTotalServicos = vendaItemPdvCollection.Sum(x => x.PrecoTotalLiquido);
            var valorBaseCalculoIcms = vendaItemPdvCollection.Sum(x => x.IcmsValorBaseCalculo);
            var valorIcmsImposto = vendaItemPdvCollection.Sum(x => x.IcmsValor);
            var valorPisImposto = vendaItemPdvCollection.Sum(x => x.PisValor);
            var valorCofinsImposto = vendaItemPdvCollection.Sum(x => x.CofinsValor);
            var valorOutrasDespesas = vendaItemPdvCollection.Sum(x => x.FreteValor);

            notaFiscalPropriaSafe.ValorTotal = valorTotalServicos + valorOutrasDespesas;
            notaFiscalPropriaSafe.IcmsValorBaseCalculo = valorBaseCalculoIcms;
            notaFiscalPropriaSafe.IcmsValor = valorIcmsImposto;
            notaFiscalPropriaSafe.PisValor = valorPisImposto;
            notaFiscalPropriaSafe.CofinsValor = valorCofinsImposto;
            notaFiscalPropriaSafe.FreteValor = valorOutrasDespesas;

            // Names the six totals just assigned as the properties to save.
            em.Save(notaFiscalPropriaSafe, ()=> notaFiscalPropriaSafe.ValorTotal, ()=> notaFiscalPropriaSafe.IcmsValorBaseCalculo, ()=> notaFiscalPropriaSafe.IcmsValor, ()=> notaFiscalPropriaSafe.PisValor, ()=> notaFiscalPropriaSafe.CofinsValor, ()=> notaFiscalPropriaSafe.FreteValor);
        }

        /// <summary>
        /// A null sale is skipped without error, while a Cliente or Vendedor equal to 0 throws
        /// before anything is written. The note header, its items and its totals are then written
        /// in that order through the same entity manager. No transaction is opened here.
        /// </summary>
        public static void GerarNotaFiscalPropriaByVenda(IEntityManager em, PdvVendaVO vendaSafe, PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO vendaPdv, NfeVO nfePdv, IList<VendaItemVW> vendaItemPdvCollection, string xmlNFe, bool isXmlValido)
        {
            if (vendaSafe == null)
                return;

            if (vendaSafe.Cliente == 0)
                throw new InvalidOperationException("O campo Cliente da NF-e não pode ser nulo ou vazio.");

            if (vendaSafe.Vendedor == 0)
                throw new InvalidOperationException("O campo Vendedor da NF-e não pode ser nulo ou vazio.");

            // Abrir nota propria
            var operacao = vendaItemPdvCollection.FirstOrDefault()?.Cfop?.ToDouble() ?? 0;
            var notaFiscalPropriaSafe = IniciarNotaFiscalPropria(em, vendaSafe, vendaPdv, nfePdv, operacao, xmlNFe, isXmlValido);

            // Itens NF propria
            if (notaFiscalPropriaSafe != null)
            {
                foreach (var vendaItemPdv in vendaItemPdvCollection)
                {
                    // The sale header's Cliente is passed with every item, one call per PDV item
                    // in collection order.
                    IncluirNotaFiscalPropriaItem(em, notaFiscalPropriaSafe, vendaSafe.Cliente, vendaItemPdv);
                }

                // Concluir NF propria
                ConcluirNotaFiscalPropria(em, notaFiscalPropriaSafe, vendaItemPdvCollection);
            }
        }

        #endregion

        #region os

        /// <summary>
        /// Follows the same sequence as the sale path, with Responsavel taking the place of
        /// Vendedor. A zero Responsavel raises the same Vendedor message.
        /// </summary>
        public static void GerarNotaFiscalPropriaByOs(IEntityManager em, PdvOsVO osSafe, PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO vendaPdv, NfeVO nfePdv, IList<VendaItemVW> vendaItemPdvCollection, string xmlNFe, bool isXmlValido)
        {
            if (osSafe == null)
                return;

            if (osSafe.Cliente == 0)
                throw new InvalidOperationException("O campo Cliente da NF-e não pode ser nulo ou vazio.");

            if (osSafe.Responsavel == 0)
                throw new InvalidOperationException("O campo Vendedor da NF-e não pode ser nulo ou vazio.");

            // Abrir nota propria
            var operacao = vendaItemPdvCollection.FirstOrDefault()?.Cfop?.ToDouble() ?? 0;
            var notaFiscalPropriaSafe = IniciarNotaFiscalPropria(em, osSafe, vendaPdv, nfePdv, operacao, xmlNFe, isXmlValido);

            // Itens NF propria
            if (notaFiscalPropriaSafe != null)
            {
                foreach (var vendaItemPdv in vendaItemPdvCollection)
                {
                    IncluirNotaFiscalPropriaItem(em, notaFiscalPropriaSafe, osSafe.Cliente, vendaItemPdv);
                }

                // Concluir NF propria
                ConcluirNotaFiscalPropria(em, notaFiscalPropriaSafe, vendaItemPdvCollection);
            }
        }
        
        #endregion

        #region pdv_parametros + nfce

        /// <summary>
        /// Checa se a Serie da Nfce está em usa por algum computador usando Safe/Pdv
        /// </summary>
        public static void ChecarSeSerieNfceEstaEmUso(IEntityManager em, string serie, PdvParametrosVO pdv)
        {
            const int serieMin = 0;

            // A serie that does not parse as an integer, or parses to 0 or less, ends the check
            // without querying.
            if (!int.TryParse(serie, out int serieInt) || !(serieInt > serieMin))
                return;

            // The raw text is searched, not the parsed number, so serie "3" looks for
            // "NfceSerie":"3" anywhere inside ParametrosJson. Only Id and Descricao are loaded for
            // the matches.
            var search = $"\"NfceSerie\":\"{serie}\"";
            var pdvVO = new PdvParametrosVO();
            var pdvUsandoSerieCollection = em.GetAllList(pdvVO, ExpressionList.New(()=> pdvVO.Id, ()=> pdvVO.Descricao), DetachedCriteria.New(()=> pdvVO.ParametrosJson.IsLike(search, MatchMode.Anywhere)));

            if (pdv?.Id != null)
            {
                // Dropping the configuration being checked lets a PDV keep its own serie. With a
                // null pdv or a null Id, every match counts.
                pdvUsandoSerieCollection = pdvUsandoSerieCollection.Where(x => x.Id != pdv.Id).ToList();
            }

            var pdvUsandoSerie = pdvUsandoSerieCollection.FirstOrDefault();
            
            // Only the first remaining match is named in the exception.
            if (pdvUsandoSerie != null)
                throw new InvalidOperationException($"Configuração '{pdvUsandoSerie.Id}' ({pdvUsandoSerie.Descricao}) está usando a Série '{serie}' da NFC-e no Sistema Gestor.");
        }

        #endregion

        #region estoque

        public static void SpAtualizaEstoquePorVenda(int empresaId, Safe.Domain.Entities.Operacao.Venda.VendaVO vendaSafe)
        {
            // Nothing runs for a null sale or for one without an Id.
            if (vendaSafe?.Id != null)
            {
                SpAtualizaEstoquePorVenda(empresaId, vendaSafe.Id.Value);
            }
        }

        private static void SpAtualizaEstoquePorVenda(int empresaId, double vendaId)
        {
            // A new entity manager for the company gives the stock update its own transaction,
            // separate from any the caller holds.
            using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
            {
                try
                {
                    em.BeginTransaction();

                    // The sale path passes tipo 2, and the service-order path passes 4.
                    SpAtualizaEstoque(em, vendaId, 2);

                    em.CommitTransaction();
                }
                catch (Exception ex)
                {
                    // Errors are rolled back and logged as a warning but not rethrown, so the
                    // caller carries on after a failed stock update.
                    em.RollbackTransaction();

                    LoggerUtils.LogWarn(GetLogger(), $"Falha ao atualizar estoque por Venda (Id: {vendaId}):{NewLine(1)}{ex.Message}");
                }
            }
        }

        public static void SpAtualizaEstoquePorOs(int empresaId, OsVO osSafe)
        {
            // Same flow as the sale overload, keyed by the service order Id.
            if (osSafe?.Id != null)
            {
                SpAtualizaEstoquePorOs(empresaId, osSafe.Id.Value);
            }
        }

        private static void SpAtualizaEstoquePorOs(int empresaId, double osId)
        {
            using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
            {
                try
                {
                    em.BeginTransaction();

                    SpAtualizaEstoque(em, osId, 4);

                    em.CommitTransaction();
                }
                catch (Exception ex)
                {
                    em.RollbackTransaction();

                    LoggerUtils.LogWarn(GetLogger(), $"Falha ao atualizar estoque por Ordem de Serviço (Id: {osId}):{NewLine(1)}{ex.Message}");
                }
            }
        }

        private static void SpAtualizaEstoque(IEntityManager em, double codigo, int tipo)
        {
            const string modulo = "VeltatecPDV";
            var isEstoqueFila = Convert.ToInt16(PelnoDex.PDV.Web.Config.Preferences.IsEstoqueFilaSafe);

            // Values are interpolated into the statement text. For codigo 15 and tipo 2 it reads
            // EXEC dbo.SpAtualizaEstoque 15, 2, NULL, followed by the queue flag and
            // 'VeltatecPDV'.
            em.ExecuteStatement($"EXEC dbo.SpAtualizaEstoque {codigo}, {tipo}, NULL, {isEstoqueFila}, '{modulo}'");
        }

        #endregion

        #region ordem_servico

        /// <summary>
        /// The lambdas capture the given instance, so they name columns of that object. When no
        /// argument is given, a new PdvOsVO is used.
        /// </summary>
        public static ICollection<Expression<Func<object>>> GetOsExpressionList(PdvOsVO osSafe = null)
        {
            osSafe                  = osSafe ?? new PdvOsVO();
            var expressionListOs    = ExpressionList.New(()=> osSafe.Id, ()=> osSafe.DataF, ()=> osSafe.CaixaConta, ()=> osSafe.Cancelada, ()=> osSafe.Total, ()=> osSafe.Observacoes, ()=> osSafe.Fechada, ()=> osSafe.Situacao);
            return expressionListOs;
        }

        public static ICollection<Expression<Func<object>>> GetOsItemExpressionList(OsItemVO osItem = null)
        {
            osItem = osItem ?? new OsItemVO();
            ICollection<Expression<Func<object>>> expressionList = ExpressionList.New(()=> osItem.OS, ()=> osItem.Produto, ()=> osItem.Numero, ()=> osItem.Descricao, ()=> osItem.Quantidade, ()=> osItem.PrecoTabela, ()=> osItem.PrecoVenda, ()=> osItem.PrecoCompra, ()=> osItem.PrecoCusto);
            return expressionList;
        }

        public static PdvOsVO GetOs(IEntityManager em, double osId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            var osSafe      = new PdvOsVO();
            // The default column list is built over the same instance as the Id criterion, so both
            // refer to one object.
            expressions     = expressions ?? GetOsExpressionList(osSafe);
            
            return EntityUtils.GetEntityByCriteria(em, osSafe, expressions, DetachedCriteria.New(()=> osSafe.Id == osId));
        }

        public static OsItemVO GetOsItem(IEntityManager em, double osId, double osItemId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            var osItem      = new OsItemVO();
            expressions     = expressions ?? GetOsItemExpressionList(osItem);
            
            // Both the OS Id and the item Id must match, so an item Id belonging to another order
            // does not satisfy the criteria.
            return EntityUtils.GetEntityByCriteria(em, osItem, expressions, DetachedCriteria.New(()=> osItem.OS == osId, ()=> osItem.Id == osItemId));
        }

        #endregion

        #region contas receber

        public static bool IsContaReceberBaixada(PdvVendaPagamentoPrazoVO contaRecebeSafe)
        {
            if (contaRecebeSafe == null)
                return false;

            // Situacao is trimmed and compared with "B" ignoring case, so " b " also counts. A
            // null Situacao or a null account gives false.
            return string.Equals(contaRecebeSafe.Situacao?.Trim(), "B", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Retorna baixa do contas a receber por IdOrigemPdv (Id Safe pdv_venda_prazo)
        /// </summary>
        public static PdvBaixaContasReceberVO GetContaReceberPorIdOrigemPdv(int empresaId, string idOrigemPdv)
        {
            var baixaRecebimento = new PdvBaixaContasReceberVO();
            // Loads Id, Concluido and TotalPago of every baixa with that IdOrigemPdv through a
            // company-scoped call.
            var pdvBaixaTitulos = SafeEntityUtils.GetAll(empresaId, baixaRecebimento, ExpressionList.New(()=> baixaRecebimento.Id, ()=> baixaRecebimento.Concluido, ()=> baixaRecebimento.TotalPago), DetachedCriteria.New(()=> baixaRecebimento.IdOrigemPdv == idOrigemPdv));

            // More than one match throws. No match returns null, and exactly one returns that
            // record.
            if (pdvBaixaTitulos.Count > 1)
                throw new InvalidOperationException($"Baixa de título '{idOrigemPdv}' com duplicidade no Sistema Gestor.");

            return pdvBaixaTitulos.FirstOrDefault();
        }

        #endregion

        #region atendimento faturamento

        public static double IncrementarFaturamento(IEntityManager em)
        {
            AtendimentoFaturamentoVO faturamentoSafe = new AtendimentoFaturamentoVO();
            // The next id is the highest AtendimentoId plus one, so a maximum of 41 yields 42. The
            // value is only computed here, not reserved or saved.
            var id = (double)EntityUtils.GetMaxValue<decimal>(em, faturamentoSafe, ()=> faturamentoSafe.AtendimentoId);
            var faturamentoId = id + 1;

            return faturamentoId;
        }

        #endregion

        #region liberacao do sistema

        /// <summary>
        /// Verifica se o sistema 'Gestor' está liberado
        /// </summary>
        /// <param name="em">Activerecord</param>
        /// <returns>True/False</returns>
        public static bool IsLiberado(IEntityManager em)
        {
            EmprPagVO emprPag   = new EmprPagVO();

            //// Mes existe ?
            var query = QueryCommand.Of(em, emprPag).Select(()=> emprPag.Id).OrderBy(Veltatec.Data.Framework.SqlCommand.OrderByDesc.New(()=> emprPag.Id)).Max(1);
            // An EmprPag table with no rows counts as not released.
            if (!DataUtils.Any(em, query))
                return false;

            ///// Bloqueado
            query = QueryCommand.Of(em, emprPag).Select(()=> emprPag.MesAno, ()=> emprPag.ContraSenha).Where(DetachedCriteria.New(()=> emprPag.ContraSenha == null)).OrderBy(Veltatec.Data.Framework.SqlCommand.OrderByDesc.New(()=> emprPag.Id)).Max(3);
            // Reads up to three of the highest-Id rows whose ContraSenha is null, newest first.
            var emprPagCollection = query.ToArray<EmprPagVO>();
            // Three such rows block outright, while zero or one release. Two release only before
            // day 26 of the current local month, so on day 25 the result is true and from day 26
            // on it is false.
            if (emprPagCollection.Length == 3)      // ultimos meses bloqueado -> LOCK total
                return false;

            ////// Liberado
            if (emprPagCollection.Length == 0 || emprPagCollection.Length == 1)     //// Aberto e vigente
                return true;

            else if (emprPagCollection.Length == 2 && DateTime.Now.Day < 26)        //// Aberto sem vê o dia -> da aviso
                return true;

            return false;
        }

        /// <summary>
        /// Verifica se o sistema 'PDV' está liberado
        /// </summary>
        /// <param name="empresaId">Empresa</param>
        /// <param name="isChecarCadastro">Checar se o Cadastro está em Aberto</param>
        /// <returns>Resultado da liberação</returns>
        public static LiberacaoSistemaDtoResponse ChecarLiberacao(int empresaId, bool isChecarCadastro = false)
        {
            // An empty module name is passed on to ContratoHelper.ValidarModulo.
            return ChecarLiberacao(empresaId, string.Empty, isChecarCadastro);
        }

        /// <summary>
        /// Verifica se o sistema 'PDV' está liberado
        /// </summary>
        /// <param name="empresaId">Empresa</param>
        /// <param name="modulo">Nome do módulo</param>
        /// <param name="isChecarCadastro">Checar se o Cadastro está em Aberto</param>
        /// <returns>Resultado da liberação</returns>
        public static LiberacaoSistemaDtoResponse ChecarLiberacao(int empresaId, string modulo, bool isChecarCadastro = false)
        {
            // The entity manager lives only for this check and is disposed when it returns.
            using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
            {
                return ChecarLiberacao(em, modulo, isChecarCadastro);
            }
        }

        /// <summary>
        /// Verifica se o sistema 'PDV' está liberado
        /// </summary>
        /// <param name="em">Activerecord</param>
        /// <param name="modulo">Nome do módulo</param>
        /// <param name="isChecarCadastro">Checar se o Cadastro está em Aberto</param>
        /// <returns>Resultado da liberação</returns>
        public static LiberacaoSistemaDtoResponse ChecarLiberacao(IEntityManager em, string modulo, bool isChecarCadastro = false)
        {
            EmpresaSafeVO empresa       = new EmpresaSafeVO();
            // Only Id, Cnpj and ContratoKey are loaded, and the Cnpj is reduced to digits before
            // it is used in the contract checks.
            empresa                     = GetEmpresa(em, ExpressionList.New(()=> empresa.Id, ()=> empresa.Cnpj, ()=> empresa.ContratoKey));

            var cnpj                    = StringUtils.OnlyNumericChars(empresa.Cnpj);
            var contratoCalsalio       = ContratoHelper.IsCalsalio(cnpj);

            // Desenvolvimento
            if (contratoCalsalio)
            {
                // When IsCalsalio matches the digits, the response is released at once, skipping
                // the contract, module and EmprPag checks.
                return LiberacaoSistemaDtoResponse.Liberado(empresa.ContratoKey);
            }

            var contrato                = ContratoHelper.Deserialize(empresa.ContratoKey);
            var (isLiberado, mensagem)  = ContratoHelper.ValidarContrato(cnpj, contrato);

            // A contract that fails ValidarContrato ends the check with the message that
            // ValidarContrato returned.
            if (!isLiberado)
                return LiberacaoSistemaDtoResponse.NaoLiberado(mensagem, null);

            // Checar Bloqueio Módulo e Liberação
            ContratoHelper.ValidarModulo(contrato, modulo);

            // The local EmprPag result then decides which LiberacaoPdvHelper check runs, if any.
            var sistemaLiberado = IsLiberado(em);

            if(sistemaLiberado && isChecarCadastro)
            {
                // Registration is checked only on request and only when the local check passed. A
                // failing result is returned unchanged.
                var liberacao = LiberacaoPdvHelper.ChecarCadastro(cnpj, empresa.ContratoKey);

                if(!liberacao.IsLiberado)
                {
                    return liberacao;
                }
            }

            if (!sistemaLiberado)
            {
                // A locally blocked system falls back to the combined registration and financial
                // check. A failing result gets the licence message prefixed, while a passing one
                // is returned as the final answer.
                var liberacao = LiberacaoPdvHelper.ChecarCadastroEFinanceiro(cnpj, empresa.ContratoKey);

                if(!liberacao.IsLiberado)
                {
                    liberacao.Mensagem = LiberacaoPdvHelper.ConcatMensagemNaoLiberado("Sistema com licença de uso inválida.", liberacao.Mensagem);
                }

                return liberacao;
            }

            // Reached only when the local check passed and, if it was requested, the registration
            // check passed too.
            return LiberacaoSistemaDtoResponse.Liberado(empresa.ContratoKey);
        }

        #endregion
    }
}
