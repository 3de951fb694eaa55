/*
 * Base master page that can build a company search field preset from the session.
 */
using System;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Sistema;
using Ext.Net;
using PelnoDex.Web.Enuns;

namespace PelnoDex.Web.Mobile.Gui.Master.Pages
{
    public partial class WMGenericClass : System.Web.UI.MasterPage
    {
        public PEntitySearchField PreRequisiteEmpresa { get; private set; }

        /// <summary>
        /// Until this runs, PreRequisiteEmpresa is null. Each call replaces it with a new field.
        /// </summary>
        public void LoadPreRequisiteEmpresa()
        {
            PreRequisiteEmpresa = new PEntitySearchField();
            PreRequisiteEmpresa.SetDataColumn(() => new EmpresaVO());
            PreRequisiteEmpresa.Text = SisUtils.GetSession(SessionNameEnum.EmpresaCodigo, Page);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        /// <summary>
        /// Does nothing here; subclasses override it.
        /// </summary>
        protected virtual void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
