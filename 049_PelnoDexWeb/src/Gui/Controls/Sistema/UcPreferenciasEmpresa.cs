/*
 * Hosts a generic preferences editor and supplies the company-specific data it needs. OnInit
 * builds a border layout with one panel. OnLoad loads the logged-in company into the shared
 * empresa field, adds a UcPreferencias to that panel and hooks every one of its callbacks to a
 * handler here. The handlers build company parameter and config entities, look them up in
 * Repository dictionaries, and build criteria that filter by MenuId and company id.
 * LoadPreferencias must be called after OnLoad, because UcPreferencias is created there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Serializable;
using Ext.Net;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Empresa;
using PelnoDex.Domain.Entities.Sistema.Parametros;
using PelnoDex.Web.Gui.Controls.Generic;
using PelnoDex.Web.Gui.UserControls.Generic;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;


namespace PelnoDex.Web.Gui.Controls.Sistema
{
    [ToolboxData("<{0}:UcPreferenciasEmpresa runat=\"server\" />")]
    public class UcPreferenciasEmpresa : CustomUserControl, IUcPreferencias
    {
        /// <summary>
        /// Set in OnLoad from the logged-in company and replaced by LoadPreferencias. The config
        /// criteria and GetEntityIdsEmpresa read it when they run.
        /// </summary>
        public EmpresaVW empresa;
        /// <summary>
        /// Must be set before OnLoad: it is copied to UcPreferencias then, and the criteria read it
        /// to limit parameters to one menu.
        /// </summary>
        public int MenuId;

        public BorderLayout BorderLayout { get; set; }

        public PPanel PanelPreferecencias { get; set; }

        public UcPreferencias UcPreferencias { get; set; }

        public UcGenericEntityList UcGenericEntityList { get; set; }

        public bool HideButtonCancelar { get; set; }

        public bool ShowButtonVoltar { get; set; }

        public string ConfirmarText { get; set; }

        public string ChangeListener { get; set; }

        /// <summary>
        /// OnLoad passes the current delegate value to UcPreferencias. Handlers added to this event
        /// after OnLoad do not reach the child, and a null value adds nothing.
        /// </summary>
        public event Action<List<Ext.Net.Component>> AfterSetComponents;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Built in OnInit so PanelPreferecencias exists before OnLoad adds the preferences
            // control to it.
            SetLayoutControls();
        }

        private void SetLayoutControls()
        {
            BorderLayout = new BorderLayout { ID = "borderLayout" };
            PanelPreferecencias = new PPanel { ID = "panelPreferecencias", Title = "", Padding = 0, Border = false };
            BorderLayout.Center.Items.Add(PanelPreferecencias);

            Controls.Add(BorderLayout);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                var empresaVW = new EmpresaVW();
                // Fills the logged-in company, loading the Pessoa.NomeRazao path reached through
                // PessoaJuridica.
                empresa = EntityUtils.FillEntity(PageUtils.GetEmpresaVWLogada(Page), ExpressionList.New(() => empresaVW.PessoaJuridica.Pessoa.NomeRazao));
                UcPreferencias = new UcPreferencias();
                UcPreferencias.ID = "ucPreferencias";
                UcPreferencias.MenuId = MenuId;
                PanelPreferecencias.ContentControls.Add(UcPreferencias);

                // The callbacks are attached before LoadPreferencias so the child can call them
                // while it loads.
                UcPreferencias.GetParametrosDictionary += GetParametrosDictionaryEmpresa;
                UcPreferencias.GetParametroNewEntity += GetParametroNewEntityEmpresa;
                UcPreferencias.GetParametroEntity += GetParametroEntityEmpresa;
                UcPreferencias.GetParametroCriteria += GetParametroCriteriaEmpresa;
                UcPreferencias.GetParametroSaveCriteria += GetParametroSaveCriteriaEmpresa;
                UcPreferencias.GetParametroConfigNewEntity += GetParametroConfigNewEntityEmpresa;
                UcPreferencias.GetParametroConfigEntity += GetParametroConfigEntityEmpresa;
                UcPreferencias.GetParametroConfigList += GetParametroConfigListEntityEmpresa;
                UcPreferencias.GetParametroConfigEntityFilled += GetParametroConfigEntityFilledEmpresa;
                UcPreferencias.GetParametroConfigCriteria += GetParametroConfigCriteriaEmpresa;
                UcPreferencias.GetParametroConfigSaveCriteria += OnGetParametroConfigSaveCriteriaEmpresa;
                UcPreferencias.GetEntityIds += GetEntityIdsEmpresa;

                UcPreferencias.HideButtonCancelar = HideButtonCancelar;
                UcPreferencias.ShowButtonVoltar = ShowButtonVoltar;
                UcPreferencias.ConfirmarText = ConfirmarText;
                UcPreferencias.ChangeListener = ChangeListener;
                UcPreferencias.AfterSetComponents += AfterSetComponents;

                // Preferences are loaded here only on the first request, not on postbacks.
                if (!IsPostBack)
                    UcPreferencias.LoadPreferencias();
            }
            catch (Exception ex)
            {
                // Any setup failure, including one from LoadPreferencias, is shown as an
                // application error message and is not rethrown.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private IDictionary GetParametrosDictionaryEmpresa()
        {
            return Repository.EmpresaParametrosById;
        }

        private PelnoDexEntity GetParametroNewEntityEmpresa()
        {
            return new EmpresaParametroVO();
        }

        private PelnoDexEntity GetParametroConfigNewEntityEmpresa()
        {
            return new EmpresaParametroConfigVO();
        }

        private PelnoDexEntity GetParametroEntityEmpresa(double parametroId)
        {
            // Direct indexer lookup in the cached parameters, keyed by parameter id.
            return Repository.EmpresaParametrosById[parametroId];
        }

        private void GetParametroCriteriaEmpresa(CriteriaEventArgs args)
        {
            var empresaParametro = new EmpresaParametroVO();

            args.Criteria = EntityUtils.GetCriteria(() => empresaParametro.Menu.Id == MenuId);
        }

        private DetachedCriteria GetParametroSaveCriteriaEmpresa(double parametroId)
        {
            var empresaParametro = new EmpresaParametroVO();

            return EntityUtils.GetCriteria(() => empresaParametro.Id == parametroId);
        }

        private PelnoDexEntity GetParametroConfigEntityEmpresa(double id, double parametroId)
        {
            // This entity is only a probe. It is built from the company id and parameter id to
            // compute the PrimaryKey for the config dictionary.
            var empresaParametroConfig = new EmpresaParametroConfigVO
            {
                Empresa = new EmpresaVO(),
                Parametro = new EmpresaParametroVO { Id = parametroId }

            };
            empresaParametroConfig.Empresa.SetEntityId(id);

            // Returns null when the repository has no config for that company and parameter pair.
            return Repository.EmpresaParametroConfigs.ContainsKey(empresaParametroConfig.PrimaryKey) ? Repository.EmpresaParametroConfigs[empresaParametroConfig.PrimaryKey] : null;
        }

        private IList<PelnoDexEntity> GetParametroConfigListEntityEmpresa()
        {
            CriteriaEventArgs args = new CriteriaEventArgs();

            // Reuses the config criteria, so the list holds only configs of the current company
            // for parameters of MenuId.
            GetParametroConfigCriteriaEmpresa(args);

            var entity = new EmpresaParametroConfigVO();

            // Loads only Value, the parameter Id and the parameter Key of each config.
            return EntityUtils.GetAll<PelnoDexEntity>(entity, ExpressionList.New(() => entity.Value, () => entity.EmpresaParametro.Id, () => entity.EmpresaParametro.Key), args.Criteria);
        }

        private PelnoDexEntity GetParametroConfigEntityFilledEmpresa(PelnoDexEntity entity, double id)
        {
            // Throws InvalidCastException if the entity passed in is not an
            // EmpresaParametroConfigVO.
            var empresaParametroConfig = (EmpresaParametroConfigVO)entity;
            // Replaces any existing company with a new EmpresaVO that carries only the given id.
            empresaParametroConfig.Empresa = new EmpresaVO();
            empresaParametroConfig.Empresa.SetEntityId(id);
            empresaParametroConfig.Empresa.MakeLoaded();

            return empresaParametroConfig;
        }

        private void GetParametroConfigCriteriaEmpresa(CriteriaEventArgs args)
        {
            var empresaParametroConfig = new EmpresaParametroConfigVO();

            // Matches configs by the company held in the empresa field, not by an id argument, and
            // by the parameter's menu.
            args.Criteria = EntityUtils.GetCriteria(() => empresaParametroConfig.Empresa.Id == empresa.Id,
                () => empresaParametroConfig.EmpresaParametro.Menu.Id == MenuId);
        }

        private DetachedCriteria OnGetParametroConfigSaveCriteriaEmpresa(double id, double parametroId)
        {
            var empresaParametroConfig = new EmpresaParametroConfigVO();

            // Unlike the list criteria, this uses the caller's company id and one parameter id, so
            // it targets a single config row.
            return EntityUtils.GetCriteria(() => empresaParametroConfig.Empresa.Id == id,
                () => empresaParametroConfig.EmpresaParametro.Id == parametroId);
        }

        private double[] GetEntityIdsEmpresa()
        {
            // UcGenericEntityList is never assigned in this control, so the host must set it
            // before this runs. The Id field is read from each serialized entity.
            return UcGenericEntityList.EntitySerializedCollection.Select(x => x.GetField<double>(() => empresa.Id)).ToArray();
        }

        /// <summary>
        /// Switches to another company and reloads. UcPreferencias is created in OnLoad, so this
        /// must be called after OnLoad has run.
        /// </summary>
        public void LoadPreferencias(EmpresaVW empresaVW)
        {
            empresa = empresaVW;
            UcPreferencias.LoadPreferencias();
        }
    }
}
