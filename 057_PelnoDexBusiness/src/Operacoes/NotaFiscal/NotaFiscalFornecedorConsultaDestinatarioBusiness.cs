/*
 * Reads the largest NSU stored for one company and returns it as text.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using System;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    public static class NotaFiscalFornecedorConsultaDestinatarioBusiness
    {
        public static string GetUltimoNSU(EmpresaVO empresa)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                var notaFiscalConsultaDestinatario = new NotaFiscalFornecedorConsultaDestinatarioVO();

                // The fresh, empty VO only serves as the object that the property lambda and the
                // filter refer to; GetMaxValue returns the highest NSU among records whose
                // Empresa.Id equals the given company's Id.
                var nsu = EntityUtils.GetMaxValue<decimal>(
                    em, notaFiscalConsultaDestinatario,
                    () => notaFiscalConsultaDestinatario.NSU,
                    DetachedCriteria.New(() => notaFiscalConsultaDestinatario.Empresa.Id == empresa.Id)
                );

                // Convert.ToString formats the decimal with the current culture, and the entity
                // manager is disposed when the using block ends.
                return Convert.ToString(nsu);
            }
        }
    }
}
