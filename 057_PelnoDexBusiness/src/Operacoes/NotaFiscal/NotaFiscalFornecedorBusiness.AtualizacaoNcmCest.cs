/*
 * Brings a product's NCM and CEST references in line with a supplier invoice item, looking up each
 * code, registering it through CadastrarNCM or CadastrarCest when absent, then saving only that
 * property. The CEST is reformatted first, and an empty CEST leaves the product's CEST unchanged.
 */
#region

using System;
using System.Data.SqlClient;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.NFe.Model.Attributes;
using Veltatec.NFe.Model.InfNFe.Detalhe;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;

#endregion

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    public static partial class NotaFiscalFornecedorBusiness
    {
        private static string FormatCest(string cest)
        {
            if (StringUtils.IsEmpty(cest))
            {
                return null;
            }

            // The digits are parsed as a number and printed with dots, so "0100100" becomes
            // "01.001.00", restoring the leading zero.
            return String.Format("{0:00\\.000\\.00}", ConvertibleUtils.ToLong(cest));
        }

        private static void AtualizarNCM_Cest(IEntityManager em, ProdutoVO produto, prod xmlProd)
        {
            var ncm = xmlProd.NCM;
            var cest = FormatCest(xmlProd.CEST);

            // An NCM already matching the invoice causes no lookup or save.
            if (produto.NCM == null || produto.NCM.Id != ncm)
            {
                produto.MakeLoaded();

                var efdNcm = new EfdNcmVO();
                efdNcm = EntityUtils.GetEntityByCriteria<EfdNcmVO>(
                    em, efdNcm,
                    ExpressionList.New(() => efdNcm.Id),
                    DetachedCriteria.New(() => efdNcm.Id == ncm));

                if (efdNcm == null)
                {
                    efdNcm = CadastrarNCM(em, ncm);
                }

                produto.NCM = efdNcm;

                em.Save(produto, () => produto.NCM);
            }

            // Compares against the formatted CEST, so stored ids are expected in dotted form.
            if (!StringUtils.IsEmpty(cest) && (produto.Cest == null || produto.Cest.Id != cest))
            {
                produto.MakeLoaded();

                var efdCest = new EfdCestVO();
                efdCest = EntityUtils.GetEntityByCriteria<EfdCestVO>(
                    em, efdCest,
                    ExpressionList.New(() => efdCest.Id),
                    DetachedCriteria.New(() => efdCest.Id == cest));

                if (efdCest == null)
                {
                    efdCest = CadastrarCest(em, cest);
                }

                produto.Cest = efdCest;

                em.Save(produto, () => produto.Cest);
            }
        }
    }
}
