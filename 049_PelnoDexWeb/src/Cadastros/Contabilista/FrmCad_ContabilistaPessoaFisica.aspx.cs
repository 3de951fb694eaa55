/*
 * Code-behind for a listing page of accountants who are natural persons. It only exposes the
 * master page cast to WMCadastro and hands Page_Load straight to the WPCadastro base, so the
 * page's behaviour comes from the base and the master.
 */
using System;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.Gui.Master.Pages;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Domain.Entities.Cadastro.Contabilista;
using PelnoDex.Web.Arguments;

namespace PelnoDex.Web.Cadastros.Contabilista
{
    public class FrmCad_ContabilistaPessoaFisica : WPCadastro
    {
        public WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }
    }
}
