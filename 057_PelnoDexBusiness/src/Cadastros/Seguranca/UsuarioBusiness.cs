using System;
using System.Linq;

using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema.Usuario;

using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;

namespace Veltatec.Business.Cadastros.Seguranca
{
    public static class UsuarioBusiness
    {
        #region Constants

        /// <summary>
        /// Length of the Senha column, which holds the encrypted password.
        /// </summary>
        private const int SENHA_TAMANHO_MAXIMO = 60;

        #endregion

        #region Methods

        /// <summary>
        /// The support password of this installation. It is derived from the database password of
        /// the current configuration, so it differs per installation; without a configured
        /// database password there is none and the call throws.
        /// </summary>
        public static string GetVeltatecPassword()
        {
            return SenhaSuporteUtils.GetVeltatecPassword();
        }

        /// <summary>
        /// The support password for one login.
        /// </summary>
        public static string GetVeltatecPassword(string login)
        {
            return SenhaSuporteUtils.GetVeltatecPassword(login);
        }

        /// <summary>
        /// The daily support password for one login.
        /// </summary>
        public static string GetVeltatecPassword(DateTime data, string login)
        {
            return GetSenhaDerivada("veltatec", login, data.ToString("yyyyMMdd"));
        }

        /// <summary>
        /// The daily password of the mobile apps.
        /// </summary>
        public static string GetMobilePassword(DateTime data)
        {
            return GetSenhaDerivada("mobile", data.ToString("yyyyMMdd"));
        }

        /// <summary>
        /// Throws when the new password cannot be kept: empty, or too long for the Senha column
        /// once encrypted.
        /// </summary>
        public static void ValidarSenha(string senha)
        {
            if (string.IsNullOrWhiteSpace(senha))
                throw new Exception("A senha não pode ficar em branco.");

            if (EncryptUtils.Encrypt(senha).Length > SENHA_TAMANHO_MAXIMO)
                throw new Exception("A senha é longa demais.");
        }

        /// <summary>
        /// The user's access row for the menu, or null when the user has no permission on it.
        /// </summary>
        public static UsuarioAcessoMenuVO GetUsuarioAcessoMenu(UsuarioVO usuario, double menuId)
        {
            UsuarioAcessoMenuVO acesso = new UsuarioAcessoMenuVO();

            return EntityUtils.GetAll(acesso, ExpressionList.New(() => acesso.Menu.Id, () => acesso.Permissao),
                                      DetachedCriteria.New(() => acesso.Usuario.Id == usuario.Id,
                                                           () => acesso.Menu.Id == menuId))
                              .FirstOrDefault(x => x.Permissao);
        }

        public static bool HasMenuAcesso(EmpresaVO empresa, UsuarioVO usuario, double menuId)
        {
            return GetUsuarioAcessoMenu(usuario, menuId) != null;
        }

        /// <summary>
        /// The derivation is shared with the PDV (SenhaSuporteUtils).
        /// </summary>
        private static string GetSenhaDerivada(params string[] partes)
        {
            return SenhaSuporteUtils.GetSenhaDerivada(partes);
        }

        #endregion
    }
}
