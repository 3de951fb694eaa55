/*
 * Centres a map widget on the default address of the logged-in user's default company. After page
 * load completes, OnLoadComplete reloads the user record by the logged-in Id. It then looks up the
 * address flagged Padrao for that company's person. If such an address exists, it calls the
 * client-side loadScript function with the address text.
 */
using System;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Domain.Entities.Widget.View;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using Veltatec.Data.Framework.Criteria;
using System.Linq.Expressions;

namespace PelnoDex.Web.Widget.Home
{
    public class Widget_Mapa : WPGenerica
    {
        protected Viewport Viewport1;
        protected BorderLayout layoutPrincipal;
        protected PPanel panelMapa;

        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);

            try
            {
                UsuarioVO usuario = new UsuarioVO();
                // The user is fetched again by Id so that EmpresaPadrao and its nested
                // PessoaJuridica.Pessoa can be navigated; a null anywhere on that path raises an
                // exception that propagates out of the method.
                usuario = EntityUtils.GetEntityByCriteria(usuario, () => usuario.Id == PageUtils.GetUsuarioLogado(Page).Id);

                PessoaEnderecoVO endereco = new PessoaEnderecoVO();
                DetachedCriteria criteria = EntityUtils.GetCriteria(() => endereco.Pessoa.Id == usuario.EmpresaPadrao.PessoaJuridica.Pessoa.Id,
                                                                    () => endereco.Padrao == true);
                endereco = EntityUtils.GetEntityByCriteria(endereco, criteria);

                // Without a default address, no client call is made.
                if (endereco == null)
                    return;

                // Description, number and postal code are joined into one comma-separated first
                // argument. Each part is escaped so quotes cannot end the JavaScript string
                // literal early, and null parts become empty. The second argument is passed blank.
                ControlUtils.Call(string.Format("loadScript('{0}, {1}, {2}', '{3}')",
                                                JavaScriptUtils.EscapeString(endereco.Descricao ?? string.Empty),
                                                JavaScriptUtils.EscapeString(endereco.Numero ?? string.Empty),
                                                JavaScriptUtils.EscapeString(endereco.Cep ?? string.Empty),
                                                ""));

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Typed Master; the cast throws InvalidCastException when the page uses a master of
        /// another type.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
    }
}
