/*
 * Lets one generic query page run page-specific logic picked at run time. FrmConsultaPadrao reads
 * a page id from the query string and finds the query class registered for that id. It creates
 * that class by reflection, passing the page and its typed master. It then calls the class's
 * PreInitLogic, InitLogic and PageLoadLogic hooks from the matching page lifecycle events. The
 * created query object is the state shared between those events.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.Utils;
using PelnoDex.Business;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Business.Preferencias.Usuario;
using PelnoDex.Core;
using PelnoDex.Core.Utils;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.CRM;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.Util;
using System;

#region Models
namespace PelnoDex.Web.Consultas
{
    /// <summary>
    /// Subclasses must keep a public constructor taking a WPCadastro and a WMCadastro, because the
    /// page creates them by reflection with exactly those two arguments. The three hooks are empty,
    /// so a subclass overrides only the stages it needs.
    /// </summary>
    public class ConsultaCadastroPadrao
    {
        #region Propriedades

        public virtual WPCadastro Page { get; set; }

        public virtual PelnoDex.Web.Gui.Master.Pages.WMCadastro Master { get; set; }
        #endregion
        #region Construtores
        public ConsultaCadastroPadrao(WPCadastro page, PelnoDex.Web.Gui.Master.Pages.WMCadastro master)
        {
            Page = page;
            Master = master;
        }
        #endregion Construtores
        #region Eventos

        public virtual void PreInitLogic()
        {

        }

        public virtual void InitLogic()
        {

        }

        public virtual void PageLoadLogic()
        {

        }


        #endregion Eventos
    }
}
#endregion

#region Consultas

namespace PelnoDex.Web.Consultas
{
    public class FrmConsultaPadrao : WPCadastro
    {
        private ConsultaCadastroPadrao consultaPadrao;

        private Type consultaClassType;
      
        #region Eventos

        /// <summary>
        /// Resolves the page id and creates the query object here, so it exists before OnInit and
        /// Page_Load call its later hooks. When no class is registered for the id, consultaPadrao
        /// stays null and every hook is skipped.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            //chama o método pai, sempre é necessário.
            base.OnPreInit(e);

            if (!StringUtils.IsEmpty(Request.QueryString[QUERY_STRING_PAGE_ID]))
            {
                PageId = ConvertibleUtils.ToInteger(Request.QueryString[QUERY_STRING_PAGE_ID]);
            }


            if (PelnoDex.Core.Repository.PaginasById.ContainsKey(ConvertibleUtils.ToDouble(PageId)))
            {
                //tipo da classe de consulta.
                consultaClassType = PelnoDex.Core.Repository.PaginasById[PageId].ConsultaClassType;
            }

            if (consultaClassType != null)
            {
                //cria uma instancia da consulta passando as instancias da página e do master.
                consultaPadrao = (ConsultaCadastroPadrao)Activator.CreateInstance(consultaClassType, new object[] { this, this.Master });
                consultaPadrao.PreInitLogic();
            }
      
        }

        protected override void OnInit(EventArgs e)
        {
            //chama o método pai, sempre é necessário.
            base.OnInit(e);

            //chama o método InitLogic da consulta, nele é aonde é realizado as inicizações necessárias.
            consultaPadrao?.InitLogic();

        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            //chama o método pai, sempre é necessário.
            base.Page_Load(sender, e);

            //utiliza o método PageLoadLogic para realizar as ações após o carregamento da página.
            if (consultaPadrao != null)
            {
                // The grid flag is set before PageLoadLogic runs, so the hook already sees the
                // grid in standard-query mode.
                consultaPadrao.Master.CadastroConsulta.GridPanel.IsConsultaPadrao = true;
                consultaPadrao.PageLoadLogic();
            }

        }
      
        #endregion Eventos

        #region Propriedades 

        //propriedade do master que será compartilhado em toda página.
        public new PelnoDex.Web.Gui.Master.Pages.WMCadastro Master
        {
            get
            {
                // Hides the base Master with a typed cast. A master page of another type makes
                // this throw InvalidCastException, including in OnPreInit, where this property is
                // passed to the query constructor.
                return (PelnoDex.Web.Gui.Master.Pages.WMCadastro)((System.Web.UI.Page)this).Master;
            }
        }

        #endregion Propriedades       

    }
}

#endregion Consultas
