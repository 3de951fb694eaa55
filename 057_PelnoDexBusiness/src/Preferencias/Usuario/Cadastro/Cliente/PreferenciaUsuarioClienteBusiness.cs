/*
 * Resolves per-user route and region preferences, either as entity objects or as boolean
 * restrictions. Every method reads a keyed value through
 * PreferenciaUsuarioBusiness.GetParametroConfig. The route and region getters treat that value as
 * entity keys for EntityUtils.GetEntityByKeys, while the Is methods convert it with
 * ConvertibleUtils.ToBoolean.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Business.Preferencias.Usuario.Cadastro.Cliente
{
    public static class PreferenciaUsuarioClienteBusiness
    {
        public static ClienteRotaVO GetUsuarioRota(EmpresaVO empresa, UsuarioVO usuario)
        {
            var prefTipoEntradaNotaVO = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, "UsuarioRota");

            ClienteRotaVO vo = new ClienteRotaVO();
            // The stored UsuarioRota value serves as the ClienteRotaVO key; the fresh instance
            // only names the entity type and is replaced by the result.
            vo = EntityUtils.GetEntityByKeys<ClienteRotaVO>(vo, prefTipoEntradaNotaVO);
            return vo;
        }
        public static ClienteRegiaoVO GetUsuarioRegiao(EmpresaVO empresa, UsuarioVO usuario)
        {
            var prefTipoEntradaNotaVO = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, "UsuarioRegiao");

            ClienteRegiaoVO vo = new ClienteRegiaoVO();
            vo = EntityUtils.GetEntityByKeys<ClienteRegiaoVO>(vo, prefTipoEntradaNotaVO);
            return vo;
        }

        public static bool IsClienteApenasPorRegiao(EmpresaVO empresa, UsuarioVO usuario)
        {
            var prefValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, "ClienteApenasPorRegiao");
            return ConvertibleUtils.ToBoolean(prefValue);
        }
        public static bool IsClienteApenasPorRota(EmpresaVO empresa, UsuarioVO usuario)
        {
            var prefValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, "ClienteApenasPorRota");
            return ConvertibleUtils.ToBoolean(prefValue);
        }
    }
}
