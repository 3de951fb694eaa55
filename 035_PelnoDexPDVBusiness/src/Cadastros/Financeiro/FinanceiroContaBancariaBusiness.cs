/*
 * Looks up bank accounts for Pix and for a single-account default. The Pix lookups read the
 * FinanceiroContaBancariaPixVW view, select the description, key, QR-code and API fields, and
 * order the default account first. One variant keeps only the top row and throws if there is none;
 * the other returns every row. IsPixOnline then decides from a loaded account whether all three
 * API fields are filled. Each query has a parameterless overload that opens and disposes its own
 * PdvEntity manager, and another overload that runs on a manager the caller keeps open.
 */
using System.Collections.Generic;
using System.Linq;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;

namespace PelnoDex.PDV.Business.Cadastros.Financeiro
{
    public static  class FinanceiroContaBancariaBusiness
    {
        /// <summary>
        /// Retorna a conta bancária com Chave Pix, dando preferência à conta marcada como padrão.
        /// </summary>
        public static FinanceiroContaBancariaVO GetContaBancariaPixPadrao()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetContaBancariaPixPadrao(em);
            }
        }

        /// <summary>
        /// Retorna a conta bancária com Chave Pix, dando preferência à conta marcada como padrão.
        /// </summary>
        public static FinanceiroContaBancariaVO GetContaBancariaPixPadrao(IEntityManager em)
        {
            // The view instance is first the query template and is then overwritten with the
            // result row. Because it is returned as FinanceiroContaBancariaVO, the view type must
            // be assignable to that VO.
            FinanceiroContaBancariaPixVW contaBancaria = new FinanceiroContaBancariaPixVW();

            // Descending order on IsChavePixPadrao puts an account flagged as default ahead of the
            // others, and Max(1) keeps one row. With no default flagged, another Pix account is
            // returned instead of failing.
            var qCommand = QueryCommand.Of(em, contaBancaria)
                .Select(ExpressionList.New(() => contaBancaria.Descricao
                , () => contaBancaria.ChavePix
                , () => contaBancaria.ChavePixQrCode
                , () => contaBancaria.IsChavePixPadrao
                , () => contaBancaria.IsGeraQrCodeEstaticoPix
                , () => contaBancaria.IsApenasPixOnline
                , () => contaBancaria.ChavePixApi
                , () => contaBancaria.IdeClientPixApi
                , () => contaBancaria.IdeAccountPixApi
                ))
                .OrderBy(OrderByDesc.New(() => contaBancaria.IsChavePixPadrao))
                .Max(1);

            contaBancaria = qCommand.ToArray<FinanceiroContaBancariaPixVW>().FirstOrDefault();

            // Unlike the list variant, an empty view is an error here.
            if (contaBancaria == null )
            {
                throw new System.InvalidOperationException("Não há conta bancária com Chave Pix para esta operação.");
            }

            return contaBancaria;
        }

        public static IList<FinanceiroContaBancariaVO> GetContaBancariaPixList()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetContaBancariaPixList(em);
            }
        }

        public static IList<FinanceiroContaBancariaVO> GetContaBancariaPixList(IEntityManager em)
        {
            FinanceiroContaBancariaPixVW contaBancaria = new FinanceiroContaBancariaPixVW();

            // Same projection and order as the single lookup but with no row limit, so a default
            // account comes first in the list.
            var qCommand = QueryCommand.Of(em, contaBancaria)
                .Select(ExpressionList.New(() => contaBancaria.Descricao
                , () => contaBancaria.ChavePix
                , () => contaBancaria.ChavePixQrCode
                , () => contaBancaria.IsChavePixPadrao
                , () => contaBancaria.IsGeraQrCodeEstaticoPix
                , () => contaBancaria.IsApenasPixOnline
                , () => contaBancaria.ChavePixApi
                , () => contaBancaria.IdeClientPixApi
                , () => contaBancaria.IdeAccountPixApi
                ))
                .OrderBy(OrderByDesc.New(() => contaBancaria.IsChavePixPadrao));

            return qCommand.ToArray<FinanceiroContaBancariaVO>();
        }

        /// <summary>
        /// Online Pix needs all three API fields. For example, an account with ChavePixApi and
        /// IdeClientPixApi set but IdeAccountPixApi empty returns false, as does a null account.
        /// </summary>
        public static bool IsPixOnline(FinanceiroContaBancariaVO contaPix)
        {
            if (contaPix == null)
                return false;
            else
                return !string.IsNullOrEmpty(contaPix.ChavePixApi) && !string.IsNullOrEmpty(contaPix.IdeClientPixApi) && !string.IsNullOrEmpty(contaPix.IdeAccountPixApi);
        }

        public static FinanceiroContaBancariaVO GetContaBancariaSeForUnica()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetContaBancariaSeForUnica(em);
            }
        }

        public static FinanceiroContaBancariaVO GetContaBancariaSeForUnica(IEntityManager em)
        {
            FinanceiroContaBancariaVO contaBancaria = new FinanceiroContaBancariaVO();

            // Fetching at most two rows is enough to tell one account from several. Zero rows and
            // two rows both end in null, so with three registered accounts the query stops at two
            // and the method returns null.
            var qCommand = QueryCommand.Of(em, contaBancaria)
                .Select(ExpressionList.New(() => contaBancaria))
                .OrderBy(OrderBy.New(() => contaBancaria.Id))
                .Max(2);

            var retorno = qCommand.ToArray<FinanceiroContaBancariaVO>();

            if(retorno.Length == 1)
            {
                return retorno[0];
            }

            return null;
        }
    }
}
