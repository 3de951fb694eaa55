/*
 * Reads four per-user flags: permission to edit, delete and insert registration records, and
 * whether the main screen plays an audible notification. Each passes a fixed key to
 * PreferenciaUsuarioBusiness.GetParametroConfig and converts it with ConvertibleUtils.ToBoolean,
 * so a mistyped key reads a different setting.
 */
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Business.Preferencias.Usuario.Cadastro
{
    public static class PreferenciaUsuarioCadastroBusiness
    {
        public static bool IsCadastroEditar(EmpresaVO empresa, UsuarioVO usuario)
        {
            var settingID = "CadastroEditar";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }
        public static bool IsCadastroExcluir(EmpresaVO empresa, UsuarioVO usuario)
        {
            var settingID = "CadastroExcluir";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }
        public static bool IsCadastroIncluir(EmpresaVO empresa, UsuarioVO usuario)
        {
            var settingID = "CadastroIncluir";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }
        /// <summary>
        /// Unlike the three permission methods this one is named with Has, but its key,
        /// NotificacaoSonoraTelaPrincipal, carries neither prefix.
        /// </summary>
        public static bool HasNotificacaoSonoraTelaPrincipal(EmpresaVO empresa, UsuarioVO usuario)
        {
            var settingID = "NotificacaoSonoraTelaPrincipal";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }


    }
}
