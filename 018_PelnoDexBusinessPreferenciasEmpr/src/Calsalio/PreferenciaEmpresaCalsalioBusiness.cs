/*
 * Each of the three Calsalio settings, two cost centers and one cedente, has a pair of overloads.
 * The one taking only the company opens an entity manager for PelnoDexEntity in a using block, so
 * it is disposed on return or exception. It passes that manager to the overload taking em, which
 * callers already holding a manager can call directly. The em overloads differ only in the
 * preference name and the entity type they rebuild.
 */
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data;
using Veltatec.Data.Utils;
using PelnoDex.Business.Preferencias.Sistema;

namespace PelnoDex.Business.Preferencias.Empresa.Calsalio
{
    /// <summary>
    /// Reads per-company preferences for Calsalio contracts; each value is stored as a record key
    /// string and turned back into an entity.
    /// </summary>
    public static class PreferenciaEmpresaCalsalioBusiness
    {
        #region Cadastro, SIGA...

        public static FinanceiroCentroCustoVO GetCentroCustoContratoImplantacaoCalsalio(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetCentroCustoContratoImplantacaoCalsalio(em, empresa);
            }
        }

        public static FinanceiroCentroCustoVO GetCentroCustoContratoImplantacaoCalsalio(IEntityManager em, EmpresaVO empresa)
        {
            string key = "CentroCustoContratoImplantacaoCalsalio";
            // The flag is always passed as false here; only this read uses em, since
            // GetEntityByKeys below is called without it.
            string chaveRegistro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, key, false);

            FinanceiroCentroCustoVO vo = new FinanceiroCentroCustoVO();
            // The freshly created instance is the template GetEntityByKeys fills from
            // chaveRegistro, and its result replaces vo.
            vo = EntityUtils.GetEntityByKeys<FinanceiroCentroCustoVO>(vo, chaveRegistro);

            return vo;
        }

        public static FinanceiroCentroCustoVO GetCentroCustoContratoMensalidadeCalsalio(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetCentroCustoContratoMensalidadeCalsalio(em, empresa);
            }
        }

        /// <summary>
        /// Same steps as GetCentroCustoContratoImplantacaoCalsalio, differing only in the
        /// preference name read.
        /// </summary>
        public static FinanceiroCentroCustoVO GetCentroCustoContratoMensalidadeCalsalio(IEntityManager em, EmpresaVO empresa)
        {
            string key = "CentroCustoContratoMensalidadeCalsalio";
            string chaveRegistro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, key, false);

            FinanceiroCentroCustoVO vo = new FinanceiroCentroCustoVO();
            vo = EntityUtils.GetEntityByKeys<FinanceiroCentroCustoVO>(vo, chaveRegistro);
            return vo;
        }

        public static FinanceiroCedenteVO GetCedenteContratoCalsalio(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetCedenteContratoCalsalio(em, empresa);
            }
        }
        /// <summary>
        /// Follows the cost-center pattern but rebuilds a FinanceiroCedenteVO from the
        /// CedenteContratoCalsalio preference.
        /// </summary>
        public static FinanceiroCedenteVO GetCedenteContratoCalsalio(IEntityManager em, EmpresaVO empresa)
        {
            string key = "CedenteContratoCalsalio";
            string chaveRegistro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, key, false);
            FinanceiroCedenteVO vo = new FinanceiroCedenteVO();
            vo = EntityUtils.GetEntityByKeys<FinanceiroCedenteVO>(vo, chaveRegistro);
            return vo;
        }
        #endregion
    }
}
