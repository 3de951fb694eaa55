/*
 * Sums the tax bases, tax values and totals of the own invoices picked by primary key, and counts
 * their items. For each key one invoice is read with only the listed columns and its values are
 * added into the response. A count query over NotaFiscalPropriaItemVO, matched by company, model,
 * series and number, then adds that invoice's item total, so each key costs two queries.
 */
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Web.Models.NotaFiscal;
using PelnoDex.Web.ViewModels.Operacoes.NotaFiscal;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;

namespace PelnoDex.Web.Controllers.NotaFiscal
{
    /// <summary>
    /// Os totais das notas fiscais próprias selecionadas na grade (pelas suas chaves).
    /// </summary>
    public static class NotaFiscalPropriaUtils
    {
        public static NotaFiscalPropriaInfosResponseModel GetNotaFiscalPropriaInfos(NotaFiscalPropriaInfosRequestViewModel request)
        {
            var response = new NotaFiscalPropriaInfosResponseModel();

            foreach (string primaryKey in request.PrimaryKeys)
            {
                var nota = new NotaFiscalPropriaVO();
                // Only these columns are loaded. Empresa.Id, Modelo.Id, Serie and Numero are read
                // so that the item count below can match the invoice.
                nota = EntityUtils.GetEntityByCriteria(nota, ExpressionList.New(
                    () => nota.Empresa.Id, () => nota.Modelo.Id, () => nota.Serie, () => nota.Numero,
                    () => nota.BaseCalculoIcmsValor, () => nota.IcmsValor, () => nota.BaseCalculoIcmsStValor, () => nota.IcmsStValor,
                    () => nota.BaseCalculoIpiValor, () => nota.IpiValor, () => nota.BaseCalculoPisValor, () => nota.PisValor,
                    () => nota.BaseCalculoCofinsValor, () => nota.CofinsValor, () => nota.FreteValor, () => nota.SeguroValor,
                    () => nota.OutrasDespesasValor, () => nota.DescontoValor, () => nota.TotalProdutosValor, () => nota.TotalNotaValor,
                    () => nota.FcpValor, () => nota.FcpStValor),
                    DetachedCriteria.NewFromKeys(nota, primaryKey));

                // Each value is added to a running total: with two invoices of IcmsValor 10 and
                // 15, ValorIcms ends at 25. A key repeated in the list is added twice.
                response.BaseIcms += nota.BaseCalculoIcmsValor;
                response.ValorIcms += nota.IcmsValor;
                response.BaseIcmsSt += nota.BaseCalculoIcmsStValor;
                response.ValorIcmsSt += nota.IcmsStValor;
                response.BaseIpi += nota.BaseCalculoIpiValor;
                response.ValorIpi += nota.IpiValor;
                response.BasePis += nota.BaseCalculoPisValor;
                response.ValorPis += nota.PisValor;
                response.BaseCofins += nota.BaseCalculoCofinsValor;
                response.ValorCofins += nota.CofinsValor;
                response.ValorFrete += nota.FreteValor;
                response.ValorSeguro += nota.SeguroValor;
                response.OutrasDespesas += nota.OutrasDespesasValor;
                response.ValorDesconto += nota.DescontoValor;
                response.TotalProdutosValor += nota.TotalProdutosValor;
                response.ValorTotal += nota.TotalNotaValor;
                response.ValorFcp += nota.FcpValor;
                response.ValorFcpSt += nota.FcpStValor;

                var item = new NotaFiscalPropriaItemVO();
                // Items are matched by the invoice's four identifying fields rather than by its
                // key, and each count adds to QtdItens across all invoices.
                response.QtdItens += EntityUtils.Count(item, ExpressionList.New(() => item.Id), DetachedCriteria.New(
                    () => item.NotaFiscalPropria.Empresa.Id == nota.Empresa.Id,
                    () => item.NotaFiscalPropria.Modelo.Id == nota.Modelo.Id,
                    () => item.NotaFiscalPropria.Serie == nota.Serie,
                    () => item.NotaFiscalPropria.Numero == nota.Numero));
            }

            // With no keys, the response is returned as constructed, with every total at its
            // initial value.
            return response;
        }
    }
}
