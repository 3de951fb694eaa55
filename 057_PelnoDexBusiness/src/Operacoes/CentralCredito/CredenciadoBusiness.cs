/*
 * Finds the accredited entity linked to a user through the user-to-accredited link records,
 * reading only the entity's Id and the person's NomeRazao. BelongsToCredenciado reduces that
 * lookup to a yes or no.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.CentralCredito;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.Business.Operacoes.CentralCredito
{
    public static class CredenciadoBusiness
    {
        public static CredenciadoVO GetCredenciado(UsuarioVO usuario)
        {
            var credenciadoUsuario = new CredenciadoUsuarioVO();
            // The query is capped at one row. If a user has several links, the one returned is
            // whichever row the query yields first.
            credenciadoUsuario = EntityUtils.GetAll(credenciadoUsuario

                , ExpressionList.New(
                     () => credenciadoUsuario.Credenciado.Id
                    , () => credenciadoUsuario.Credenciado.Pessoa.NomeRazao
                )

                , DetachedCriteria.New(
                    () => credenciadoUsuario.Usuario.Id == usuario.Id
                )

                , 1
            ).FirstOrDefault();

            // No link gives null rather than an exception.
            if(credenciadoUsuario != null)
                return credenciadoUsuario.Credenciado;

            return null;
        }

        public static bool BelongsToCredenciado(UsuarioVO usuario)
        {
            // A null user short-circuits to false, so GetCredenciado never reads its Id.
            if (usuario == null)
                return false;

            var credenciado = GetCredenciado(usuario);
            if (credenciado == null)
                return false;

            return true;
        }
    }
}
