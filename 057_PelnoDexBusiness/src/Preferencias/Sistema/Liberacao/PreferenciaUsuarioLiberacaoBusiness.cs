/*
 * Reads two per-user boolean preferences, ActLikeAChampz and IfYouJustCould, for a given company
 * and user. Each one fetches its setting through PreferenciaUsuarioBusiness.GetParametroConfig and
 * converts the returned string with ToBoolean. Every call does its own lookup, and nothing is
 * cached here.
 */
using Veltatec.Base.Utils;

using PelnoDex.Business.Preferencias.Usuario;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Business.Preferencias.Sistema.Liberacao
{
    public static class PreferenciaUsuarioLiberacaoBusiness
    {
        public static bool GetActLikeAChampz(EmpresaVO empresa, UsuarioVO usuario)
        {
            string action = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, "ActLikeAChampz");

            return action.ToBoolean();
        }

        public static bool GetIfYouJustCould(EmpresaVO empresa, UsuarioVO usuario)
        {
            string action = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, "IfYouJustCould");

            return action.ToBoolean();
        }
    }
}
