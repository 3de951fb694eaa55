/*
 * Reads two per-user flags on requiring a withdrawal reason, one for the service record and one
 * for its items. Each passes a fixed key to PreferenciaUsuarioBusiness.GetParametroConfig and
 * converts the result with ConvertibleUtils.ToBoolean.
 */
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Business.Preferencias.Usuario.Cadastro.CRM
{
    public static class PreferenciaUsuarioCRMBusiness
    {
        public static bool IsExigirMotivoDesistenciaAtendimento(EmpresaVO empresa, UsuarioVO usuario)
        {
            var settingID = "ExigirMotivoDesistenciaAtendimento";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }
        public static bool IsExigirMotivoDesistenciaAtendimentoItem(EmpresaVO empresa, UsuarioVO usuario)
        {
            // The key differs only by the Item suffix, so the two flags are stored and read
            // independently.
            var settingID = "ExigirMotivoDesistenciaAtendimentoItem";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }
    }
}
