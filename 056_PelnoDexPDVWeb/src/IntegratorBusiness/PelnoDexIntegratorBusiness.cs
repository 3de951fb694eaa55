/*
 * Looks up and registers the back-office records that the PDV integration needs: companies,
 * registers, treasuries, payment methods, card networks and brands, banks, document states and
 * users. Most lookups follow one pattern. An empty entity serves as the target of the default
 * field-selection lambdas when the caller passes none, and a criteria query on the caller's
 * IEntityManager then replaces it with the loaded record. The New...Loaded helpers build id-only
 * references through EntityUtils.NewLoaded and run no query here. Only GetEmpresa(double, ...)
 * opens and disposes its own entity manager.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Business.Cadastros.Financeiro;
using PelnoDex.Business.Cadastros.Sistema;
using PelnoDex.Business.Enums;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.PDV.Model;
using PelnoDex.PDV.Web.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PelnoDex.PDV.Web.IntegratorBusiness
{
    public static partial class PelnoDexIntegratorBusiness
    {
        /// <summary>
        /// Cached logger, created on the first call to GetLogger and reused afterwards.
        /// </summary>
        private static log4net.ILog _logger;
        private static log4net.ILog GetLogger()
        {
            return _logger ?? (_logger = LoggerUtils.GetLogger(MethodBase.GetCurrentMethod()));
        }

        /// <summary>
        /// Used in error messages; NewLine(2) puts a blank line between the header and the detail
        /// text.
        /// </summary>
        private static string NewLine(int total = 1) => StringUtils.NewLine(total);

        /// <summary>
        /// Builds an EmpresaVO reference for the given id through EntityUtils.NewLoaded, without
        /// querying the database in this method.
        /// </summary>
        public static EmpresaVO NewEmpresaLoaded(object empresaId) => EntityUtils.NewLoaded<EmpresaVO>(empresaId);
        public static EmpresaVW NewEmpresaVwLoaded(object empresaId) => EntityUtils.NewLoaded<EmpresaVW>(empresaId);

        /// <summary>
        /// Opens an entity manager bound to PelnoDexEntity, delegates to the overload below and
        /// disposes the manager through the using block, whether the overload returns or throws.
        /// </summary>
        public static EmpresaVW GetEmpresa(double empresaId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetEmpresa(em, empresaId, expressions);
            }
        }

        /// <summary>
        /// Loads a company view on the caller's manager. It never returns null: a load failure and
        /// a missing company both end in InvalidOperationException. The throwaway EmpresaVW exists
        /// only so the default selection lambdas have an instance whose property paths they can
        /// describe.
        /// </summary>
        public static EmpresaVW GetEmpresa(IEntityManager em, double empresaId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var empresa = new EmpresaVW();

            if (expressions == null)
            {
                // Default selection: id, CPF/CNPJ, name, and contract.
                expressions = ExpressionList.New(() => empresa.Id, () => empresa.PessoaJuridica.Pessoa.CpfCnpj, () => empresa.PessoaJuridica.Pessoa.NomeRazao, () => empresa.Contrato);
            }

            try
            {
                // Any exception from the load is caught below and rethrown with the database name
                // added.
                empresa = EmpresaBusiness.GetEmpresa(empresaId, em, expressions);
            }
            catch (Exception ex)
            {
                // Keeps only the first line of the message, so a text like "Timeout\nat ..."
                // becomes "Timeout". The check index > 0 leaves a message that starts with a
                // newline, or has none, unchanged.
                var errMsg = ex.Message;
                try
                {
                    var index = errMsg.IndexOf('\n');
                    if (index > 0)
                    {
                        errMsg = errMsg.Substring(0, index);
                    }
                }
                catch
                {
                    // If trimming fails, the full original message is used instead.
                    errMsg = ex.Message;
                }

                // The database name from em.Connection tells the user which database the load
                // failed against.
                throw new InvalidOperationException($"Falha ao carregar empresa (BD: {em.Connection.Database})." + NewLine(2) + errMsg);
            }

            // A null result means no company matched the id, which gets a separate message.
            if (empresa == null)
            {
                throw new InvalidOperationException($"Não foi encontrada a empresa '{empresaId}' no Sistema Gestor.");
            }

            return empresa;
        }

        /// <summary>
        /// Selects only CPF/CNPJ. The int id widens to double, and the call goes through the
        /// overload that opens its own manager. The null-conditional chain returns null when the
        /// person data is not filled in.
        /// </summary>
        public static string GetEmpresaCnpj(int empresaId)
        {
            var empresa = new EmpresaVW();

            empresa = GetEmpresa(empresaId, ExpressionList.New(() => empresa.PessoaJuridica.Pessoa.CpfCnpj));

            return empresa?.PessoaJuridica?.Pessoa?.CpfCnpj;
        }

        /// <summary>
        /// Converts the PDV-side register into a back-office reference by id; a null register
        /// produces a reference with id 0.
        /// </summary>
        public static FinanceiroRegistradoraVO NewRegistradoraLoaded(PDV.Domain.Entities.Cadastro.Financeiro.FinanceiroRegistradoraVO registradora)
        {
            return NewRegistradoraLoaded(registradora?.Id ?? 0D);
        }

        public static FinanceiroRegistradoraVO NewRegistradoraLoaded(double registradoraId)
        {
            var obj = EntityUtils.NewLoaded<FinanceiroRegistradoraVO>(registradoraId);
            // Every reference built here is marked as a PDV register.
            obj.IsPDV = true;
            return obj;
        }

        /// <summary>
        /// Filters on both company and id, so a register id that belongs to another company does
        /// not match.
        /// </summary>
        public static FinanceiroRegistradoraVO GetRegistradora(IEntityManager em, double empresaId, double registradoraId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var registradora = new FinanceiroRegistradoraVO();

            if (expressions == null)
            {
                expressions = ExpressionList.New(
                    () => registradora.Id,
                    () => registradora.Empresa.Id,
                    () => registradora.IsPDV
                );
            }

            registradora = EntityUtils.GetEntityByCriteria(em, registradora, expressions, DetachedCriteria.New(
                () => registradora.Empresa.Id == empresaId,
                () => registradora.Id == registradoraId
            ));

            return registradora;
        }

        public static FinanceiroTesourariaVO NewTesourariaLoaded(object tesourariaId)
        {
            return EntityUtils.NewLoaded<FinanceiroTesourariaVO>(tesourariaId);
        }

        /// <summary>
        /// Same pattern as GetRegistradora: the treasury must match both the company and the id.
        /// </summary>
        public static FinanceiroTesourariaVO GetTesouraria(IEntityManager em, int empresaId, double tesourariaId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var tesouraria = new FinanceiroTesourariaVO();

            if (expressions == null)
            {
                expressions = ExpressionList.New(
                    () => tesouraria.Id,
                    () => tesouraria.Empresa.Id
                );
            }

            tesouraria = EntityUtils.GetEntityByCriteria(em, tesouraria, expressions, DetachedCriteria.New(
                () => tesouraria.Empresa.Id == empresaId,
                () => tesouraria.Id == tesourariaId
            ));

            return tesouraria;
        }

        /// <summary>
        /// Returns the first payment method whose payment means is flagged Dinheiro, or null when
        /// none exists. The query reads offset 0 with at most 1 row and no ordering, so with
        /// several matches the database decides which one comes back.
        /// </summary>
        public static FinanceiroFormaPagamentoVO GetFormaPagamentoDinheiroPadrao(IEntityManager em, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var formaPagamento = new FinanceiroFormaPagamentoVO();

            if (expressions == null)
            {
                expressions = ExpressionList.New(
                    () => formaPagamento,
                    () => formaPagamento.MeioPagamento,
                    () => formaPagamento.RedeCartao.Id,
                    () => formaPagamento.CentroCusto.Id
                );
            }

            // Forma pagamento DINHEIRO PADRAO
            formaPagamento = em.Query(formaPagamento, expressions, DetachedCriteria.New(() => formaPagamento.MeioPagamento.Dinheiro == true), 0, 1).ToArray<FinanceiroFormaPagamentoVO>().FirstOrDefault();

            return formaPagamento;
        }

        /// <summary>
        /// Same query as GetFormaPagamentoDinheiroPadrao, filtered on the Vale flag instead.
        /// </summary>
        public static FinanceiroFormaPagamentoVO GetFormaPagamentoValePadrao(IEntityManager em, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var formaPagamento = new FinanceiroFormaPagamentoVO();

            if (expressions == null)
            {
                expressions = ExpressionList.New(
                    () => formaPagamento,
                    () => formaPagamento.MeioPagamento,
                    () => formaPagamento.RedeCartao.Id,
                    () => formaPagamento.CentroCusto.Id
                );
            }

            // Forma pagamento VALE PADRAO
            formaPagamento = em.Query(formaPagamento, expressions, DetachedCriteria.New(() => formaPagamento.MeioPagamento.Vale == true), 0, 1).ToArray<FinanceiroFormaPagamentoVO>().FirstOrDefault();

            return formaPagamento;
        }

        /// <summary>
        /// Same query as GetFormaPagamentoDinheiroPadrao, filtered on the Credito flag instead.
        /// </summary>
        public static FinanceiroFormaPagamentoVO GetFormaPagamentoCreditoPadrao(IEntityManager em, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var formaPagamento = new FinanceiroFormaPagamentoVO();

            if (expressions == null)
            {
                expressions = ExpressionList.New(
                    () => formaPagamento,
                    () => formaPagamento.MeioPagamento,
                    () => formaPagamento.RedeCartao.Id,
                    () => formaPagamento.CentroCusto.Id
                );
            }

            // Forma pagamento CREDITO PADRAO
            formaPagamento = em.Query(formaPagamento, expressions, DetachedCriteria.New(() => formaPagamento.MeioPagamento.Credito == true), 0, 1).ToArray<FinanceiroFormaPagamentoVO>().FirstOrDefault();

            return formaPagamento;
        }

        /// <summary>
        /// Loads one payment method by id. By default it selects its description, installment
        /// settings, formula, flags, payment means, and the ids of the card network and cost
        /// center.
        /// </summary>
        public static FinanceiroFormaPagamentoVO GetFormaPagamento(IEntityManager em, double formaPagamentoId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var formaPagamento = new FinanceiroFormaPagamentoVO();

            if (expressions == null)
            {
                expressions = ExpressionList.New(
                    () => formaPagamento.Id,
                    () => formaPagamento.Descricao,
                    () => formaPagamento.QuantidadeParcelas,
                    () => formaPagamento.DiasEntreParcelas,
                    () => formaPagamento.Mensal,
                    () => formaPagamento.Formula,
                    () => formaPagamento.UsaMaxParcelas,
                    () => formaPagamento.Venda,
                    () => formaPagamento.IsInativo,
                    () => formaPagamento.MeioPagamento,
                    () => formaPagamento.RedeCartao.Id,
                    () => formaPagamento.CentroCusto.Id
                );
            }

            formaPagamento = EntityUtils.GetEntityByCriteria(em, formaPagamento, expressions, DetachedCriteria.New(
                () => formaPagamento.Id == formaPagamentoId
            ));

            return formaPagamento;
        }

        /// <summary>
        /// The default selection holds only the two rates, TaxaCredito and TaxaDesconto; the id is
        /// not among the selected fields.
        /// </summary>
        public static FinanceiroRedeCartaoVO GetRedeCartao(IEntityManager em, double redeId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var redeCartao = new FinanceiroRedeCartaoVO();

            if (expressions == null)
            {
                expressions = ExpressionList.New(
                    () => redeCartao.TaxaCredito,
                    () => redeCartao.TaxaDesconto
                );
            }

            redeCartao = EntityUtils.GetEntityByCriteria(em, redeCartao, expressions, DetachedCriteria.New(
                () => redeCartao.Id == redeId
            ));

            return redeCartao;
        }

        /// <summary>
        /// Returns null when rede is empty, or when it equals the PDV network's Rede (or its
        /// Descricao when Rede is empty). For example, Rede "" with Descricao "CIELO" and rede
        /// "CIELO" returns null. Otherwise it finds the first back-office network by prefix, or
        /// creates and saves one on em. The comparison is ordinal and case-sensitive, so "Cielo"
        /// against "CIELO" goes on to the query.
        /// </summary>
        public static FinanceiroRedeCartaoVO CadastrarRedeCartaoSeNaoExistir(IEntityManager em, PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro.FinanceiroRedeCartaoVO redePdv, string rede)
        {
            if (string.IsNullOrEmpty(rede))
            {
                return null;
            }
            else
            {
                var redeRefPdv = redePdv?.Rede;

                if (string.IsNullOrEmpty(redeRefPdv))
                {
                    redeRefPdv = redePdv?.Descricao;
                }

                if (redeRefPdv == rede)
                {
                    return null;
                }
            }


            // verificar se o item bancário do PDV existe no Sistema Gestor
            var redeCartao = new FinanceiroRedeCartaoVO();

            // Consultar tipo REDE
            var redeCartaoDesc = Veltatec.Data.Framework.Criteria.Restrictions.Disjunction();
            // MatchMode.Start is a prefix match on either field, so rede "REDE" also matches a
            // stored "REDECARD".
            redeCartaoDesc.Add(() => redeCartao.Descricao.IsLike(rede, Veltatec.Data.Framework.Criteria.MatchMode.Start));
            redeCartaoDesc.Add(() => redeCartao.Rede.IsLike(rede, Veltatec.Data.Framework.Criteria.MatchMode.Start));

            // The OR of the two prefix tests is the only condition inside the criteria's
            // conjunction.
            var redeCartaoCriteria = new DetachedCriteria()
            {
                Conjunction = Veltatec.Data.Framework.Criteria.Restrictions.Conjunction()
            };
            redeCartaoCriteria.Conjunction.Add(redeCartaoDesc);

            // Sorting by Descricao and then Rede fixes which match is taken when several share the
            // prefix, since only the first row is read.
            var orderBy = Veltatec.Data.Framework.SqlCommand.OrderBy.NewArray(
                OrderBy.New(() => redeCartao.Descricao),
                OrderBy.New(() => redeCartao.Rede)
            );

            redeCartao = em.Query(redeCartao, redeCartaoCriteria, orderBy, 0, 1).ToArray<FinanceiroRedeCartaoVO>().FirstOrDefault();

            if (redeCartao == null)
            {
                // Stores the incoming name in both fields, so a later prefix search on either
                // field finds this record.
                redeCartao = new FinanceiroRedeCartaoVO()
                {
                    Descricao = rede,
                    Rede = rede,
                };

                // Gravar no Sistema Gestor
                em.Save(redeCartao);
            }

            return redeCartao;
        }

        /// <summary>
        /// A null id returns null without touching the database.
        /// </summary>
        public static FinanceiroBandeiraCartaoVO GetBandeiraCartao(IEntityManager em, double? bandeiraId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            if (!bandeiraId.HasValue)
            {
                return null;
            }

            var bandeiraCartao = new FinanceiroBandeiraCartaoVO();

            if (expressions == null)
            {
                expressions = ExpressionList.New(
                    () => bandeiraCartao.Id
                );
            }

            bandeiraCartao = EntityUtils.GetEntityByCriteria(em, bandeiraCartao, expressions, DetachedCriteria.New(
                () => bandeiraCartao.Id == bandeiraId
            ));

            return bandeiraCartao;
        }

        /// <summary>
        /// Mirrors CadastrarRedeCartaoSeNaoExistir for card brands. The PDV brand's Bandeira, or
        /// its Descricao when Bandeira is empty, is compared with administradora, and the search
        /// and creation use Descricao and ChaveTEF.
        /// </summary>
        public static FinanceiroBandeiraCartaoVO CadastrarBandeiraCartaoSeNaoExistir(IEntityManager em, PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro.FinanceiroBandeiraCartaoVO bandeiraPdv, string administradora)
        {
            if (string.IsNullOrEmpty(administradora))
            {
                return null;
            }
            else
            {
                var bandeiraRefPdv = bandeiraPdv?.Bandeira;

                if (string.IsNullOrEmpty(bandeiraRefPdv))
                {
                    bandeiraRefPdv = bandeiraPdv?.Descricao;
                }

                if (bandeiraRefPdv == administradora)
                {
                    return null;
                }
            }


            // verificar se o item bancário do PDV existe no Sistema Gestor
            var bandeiraCartao = new FinanceiroBandeiraCartaoVO();

            // Consultar tipo BANDEIRA
            var bandeiraCartaoDesc = Veltatec.Data.Framework.Criteria.Restrictions.Disjunction();
            // Prefix match on the description or the TEF key, combined with OR.
            bandeiraCartaoDesc.Add(() => bandeiraCartao.Descricao.IsLike(administradora, Veltatec.Data.Framework.Criteria.MatchMode.Start));
            bandeiraCartaoDesc.Add(() => bandeiraCartao.ChaveTEF.IsLike(administradora, Veltatec.Data.Framework.Criteria.MatchMode.Start));

            var bandeiraCartaoCriteria = new DetachedCriteria()
            {
                Conjunction = Veltatec.Data.Framework.Criteria.Restrictions.Conjunction()
            };
            bandeiraCartaoCriteria.Conjunction.Add(bandeiraCartaoDesc);

            var orderBy = Veltatec.Data.Framework.SqlCommand.OrderBy.NewArray(
                OrderBy.New(() => bandeiraCartao.Descricao),
                OrderBy.New(() => bandeiraCartao.ChaveTEF)
            );

            // Takes only the first row in Descricao, then ChaveTEF, order.
            bandeiraCartao = em.Query(bandeiraCartao, bandeiraCartaoCriteria, orderBy, 0, 1).ToArray<FinanceiroBandeiraCartaoVO>().FirstOrDefault();

            if (bandeiraCartao == null)
            {
                // A new brand gets the administrator name as both its description and its TEF key,
                // and is saved on the caller's manager.
                bandeiraCartao = new FinanceiroBandeiraCartaoVO()
                {
                    Descricao = administradora,
                    ChaveTEF = administradora
                };

                // Gravar no Sistema Gestor
                em.Save(bandeiraCartao);
            }

            return bandeiraCartao;
        }

        public static FinanceiroBancoVO NewBancoLoaded(double bancoId)
        {
            return EntityUtils.NewLoaded<FinanceiroBancoVO>(bancoId);
        }

        /// <summary>
        /// The enum's integer value is used directly as the situation id.
        /// </summary>
        public static DocumentoSituacaoVO NewDocumentoSituacaoLoaded(DocumentoSituacaoEnum situacaoEnum)
        {
            return EntityUtils.NewLoaded<DocumentoSituacaoVO>((int)situacaoEnum);
        }

        /// <summary>
        /// Maps a PDV operator to a back-office user reference with the same id; a null operator
        /// produces id 0.
        /// </summary>
        public static UsuarioVO NewUsuarioLoaded(PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento.OperadorVO operador)
        {
            return NewUsuarioLoaded(operador?.Id ?? 0D);
        }

        public static UsuarioVO NewUsuarioLoaded(double? usuarioId)
        {
            // A null id becomes 0 before the reference is built.
            return EntityUtils.NewLoaded<UsuarioVO>(usuarioId ?? 0);
        }
    }
}
