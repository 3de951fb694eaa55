/*
 * Reads the NFC-e settings from the global preferences and finds the highest NFC-e number already
 * stored for the configured series.
 */
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Business.Cadastros.Sistema
{
    public static class NfeParametroBusiness
    {
        #region Métodos estáticos públicos
        public static SistemaGlobalOperPreferencesVO GetNfceParametros(IEntityManager em)
        {
            var parametro = new SistemaGlobalOperPreferencesVO();

            // Fetches only the six NFC-e columns, limited to one row; the result is null when no
            // preferences row exists.
            var result = em.Query(parametro,
                    ExpressionList.New<Expression<System.Func<object>>>(
                        () => parametro.NfceSerie,
                        () => parametro.NfceUltimoNumero,
                        () => parametro.NfceTipoEmissao,
                        () => parametro.NfceCertificadoDigital,
                        () => parametro.NfceCertificadoDigitalPin,
                        () => parametro.NfeHabilita
                    )
                , 1);

            return result.ToArray<SistemaGlobalOperPreferencesVO>().FirstOrDefault();
        }

        public static double GetUltimoNumero(IEntityManager em, SistemaGlobalOperPreferencesVO parametros)
        {
            // Model "65" is the NFC-e document model, so only those notes count. The parametros
            // argument is dereferenced and must not be null.
            return GetUltimoNumeroNfe(em, "65", parametros.NfceSerie);
        }
        #endregion

        #region MetodosEstaticosPrivados
        private static double GetUltimoNumeroNfe(IEntityManager em, string modelo, string serie)
        {
            var entity = new NfeVO();

            // Takes the largest NumeroNf among notes of the given model and series, then converts
            // it to double.
            decimal result = EntityUtils.GetMaxValue<decimal>(em, entity,
              () => entity.NumeroNf,
              DetachedCriteria.New(() => entity.Modelo == modelo, () => entity.Serie == serie));

            return ConvertibleUtils.ToDouble(result);
        }
        #endregion

    }
}
