/*
 * Each refused step throws InvalidOperationException with a message for the user, and the single
 * catch shows it. Nothing is written to the session unless every check passes. The company choice
 * prefers the user's default and falls back to the first accessible one, so a user with no access
 * rows cannot get in.
 */
using System;
using System.Linq;
using System.Reflection;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using PelnoDex.Web.Gui.Controls.Generic;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Sistema;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;

namespace PelnoDex.Web.Sistema
{
    /// <summary>
    /// The login: checks the user's login and password, puts the user and the company in the session
    /// (SisUtils) and opens the main page on that company.
    /// </summary>
    public partial class FrmLogin : CustomPage
    {
        protected PTextBox txtLogin;
        protected PTextBox txtSenha;
        protected PButton btnEntrar;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, postbacks included, so the box keeps its password type and
            // the click handler is bound each time.
            txtSenha.InputType = InputType.Password;
            btnEntrar.DirectEvents.Click.Event += BtnEntrar_Click;

            if (!IsPostBack)
            {
                // Done only on the first load, not on the click postback.
                SisUtils.CheckVersionLogin(Assembly.GetExecutingAssembly(), Page);
            }
        }

        private void BtnEntrar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Only the login is trimmed; the password is compared exactly as typed.
                string login = txtLogin.Text.Trim();

                var usuario = new UsuarioVO();
                usuario = usuario.GetEntityByCriteria<UsuarioVO>(
                    ExpressionList.New(() => usuario.Id,
                                       () => usuario.Nome,
                                       () => usuario.Login,
                                       () => usuario.Senha,
                                       () => usuario.Ativo,
                                       () => usuario.EmpresaPadrao.Id),
                    DetachedCriteria.New(() => usuario.Login == login));

                // The password is kept encrypted: the typed one is encrypted and compared.
                if (usuario == null || StringUtils.IsEmpty(txtSenha.Text) || EncryptUtils.Encrypt(txtSenha.Text) != usuario.Senha)
                {
                    // An unknown login, an empty password and a wrong password all get the same
                    // message, so the reply does not tell which check failed.
                    throw new InvalidOperationException("Usuário ou senha inválidos.");
                }

                // Checked only after the password matches, so this message appears only for
                // correct credentials.
                if (!usuario.Ativo)
                {
                    throw new InvalidOperationException("Usuário inativo.");
                }

                // The company: the user's default one among those the user may access, else the first.
                var acessoVO = new UsuarioAcessoEmpresaVO();
                var acessos = acessoVO.GetAll(
                    ExpressionList.New(() => acessoVO.Empresa.Id,
                                       () => acessoVO.Empresa.PessoaJuridica.Pessoa.ApelidoFantasia),
                    DetachedCriteria.New(() => acessoVO.Usuario.Id == usuario.Id));

                // A null EmpresaPadrao makes ?. give null, so no row matches and the first access
                // row is taken. With access to companies 3 and 7 and a default of 7, company 7 is
                // chosen; with a default of 9, company 3 is.
                var acesso = acessos.FirstOrDefault(x => x.Empresa.Id == usuario.EmpresaPadrao?.Id) ?? acessos.FirstOrDefault();
                if (acesso == null)
                {
                    throw new InvalidOperationException("Este usuário não possui acesso a nenhuma empresa.");
                }

                SisUtils.SetSessionEmpresaUsuario(acesso.Empresa, usuario, Page);

                // false lets the response carry on instead of ending it at once, so the redirect
                // raises no thread abort inside the try.
                Response.Redirect($"FrmPrincipal.aspx?{SisUtils.EMPRESA_QUERY_STRING}={EncryptUtils.Encrypt(Convert.ToString(acesso.Empresa.Id))}", false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
    }
}
