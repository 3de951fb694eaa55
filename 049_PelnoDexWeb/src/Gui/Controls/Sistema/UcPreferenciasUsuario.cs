/*
 * Shows and saves the logged user's preferences for one menu by hosting a UcPreferencias and
 * answering its callbacks. OnInit creates a border layout with an empty panel. OnLoad reads the
 * logged user into usuario, adds the child to that panel, subscribes every callback and, on the
 * first request, loads the values. The callbacks supply new UsuarioParametroVO and
 * UsuarioParametroConfigVO entities, cached lookups from Repository, and criteria scoped by
 * MenuId, usuario and the logged company. MenuId must be set before OnLoad, and LoadPreferencias
 * can switch usuario afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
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
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Sistema.Usuario;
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
    [ToolboxData("<{0}:UcPreferenciasUsuario runat=\"server\" />")]
    public class UcPreferenciasUsuario : CustomUserControl, IUcPreferencias
    {
        /// <summary>
        /// Set in OnLoad from the logged user and replaced by LoadPreferencias. The config criteria
        /// read it each time they are built.
        /// </summary>
        public UsuarioVO usuario;
        /// <summary>
        /// Filters parameters by Menu.Id and configs by UsuarioParametro.Menu.Id.
        /// </summary>
        public int MenuId;

        public BorderLayout BorderLayout { get; set; }

        public PPanel PanelPreferecencias { get; set; }

        public UcPreferencias UcPreferencias { get; set; }

        /// <summary>
        /// Never assigned in this class. The host must set it before the child asks for entity ids,
        /// or GetEntityIdsUsuario has no list to read.
        /// </summary>
        public UcGenericEntityList UcGenericEntityList { get; set; }

        public bool HideButtonCancelar { get; set; }

        public bool ShowButtonVoltar { get; set; }

        public string ConfirmarText { get; set; }

        public string ChangeListener { get; set; }

        public event Action<List<Ext.Net.Component>> AfterSetComponents;

        /// <summary>
        /// Layout is created during Init so the panel exists before OnLoad adds content to it.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            SetLayoutControls();
        }

        private void SetLayoutControls()
        {
            BorderLayout = new BorderLayout { ID = "borderLayout" };
            PanelPreferecencias = new PPanel { ID = "panelPreferecencias", Title = "", Padding = 0, Border = false };
            BorderLayout.Center.Items.Add(PanelPreferecencias);

            Controls.Add(BorderLayout);
        }

        /// <summary>
        /// Wiring happens on every request, postbacks included, because handlers and the child
        /// control live only for one request; only the initial load of values is limited to the
        /// first request.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                var usuarioVO = new UsuarioVO();
                // The logged user, with its name; usuario then scopes the config queries below by its Id.
                usuario = EntityUtils.FillEntity(PageUtils.GetUsuarioLogado(Page), ExpressionList.New(() => usuarioVO.Nome));
                // The child is recreated on every request, and its fixed ID lets it be matched
                // with its posted state.
                UcPreferencias = new UcPreferencias();
                UcPreferencias.ID = "ucPreferencias";
                UcPreferencias.MenuId = MenuId;
                PanelPreferecencias.ContentControls.Add(UcPreferencias);

                UcPreferencias.GetParametrosDictionary += GetParametrosDictionaryUsuario;
                UcPreferencias.GetParametroNewEntity += GetParametroNewEntityUsuario;
                UcPreferencias.GetParametroEntity += GetParametroEntityUsuario;
                UcPreferencias.GetParametroCriteria += GetParametroCriteriaUsuario;
                UcPreferencias.GetParametroSaveCriteria += GetParametroSaveCriteriaUsuario;
                UcPreferencias.GetParametroConfigNewEntity += GetParametroConfigNewEntityUsuario;
                UcPreferencias.GetParametroConfigEntity += GetParametroConfigEntityUsuario;
                UcPreferencias.GetParametroConfigList += GetParametroConfigListEntityUsuario;
                UcPreferencias.GetParametroConfigEntityFilled += GetParametroConfigEntityFilledUsuario;
                UcPreferencias.GetParametroConfigCriteria += GetParametroConfigCriteriaUsuario;
                UcPreferencias.GetParametroConfigSaveCriteria += OnGetParametroConfigSaveCriteriaUsuario;
                UcPreferencias.GetEntityIds += GetEntityIdsUsuario;

                UcPreferencias.HideButtonCancelar = HideButtonCancelar;
                UcPreferencias.ShowButtonVoltar = ShowButtonVoltar;
                UcPreferencias.ConfirmarText = ConfirmarText;
                UcPreferencias.ChangeListener = ChangeListener;
                // += copies the delegate the event holds at this moment, so handlers added to
                // AfterSetComponents after OnLoad never reach the child. When the event has no
                // handlers, nothing is added.
                UcPreferencias.AfterSetComponents += AfterSetComponents;

                // Values are loaded only on the first request; on postbacks the child control
                // keeps what the user has edited instead of reloading it.
                if (!IsPostBack)
                    UcPreferencias.LoadPreferencias();
            }
            catch (Exception ex)
            {
                // Any failure while reading the user or wiring the child shows its message as an
                // application error. The remaining steps of OnLoad are skipped, so the child may
                // be missing or only partly wired.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private IDictionary GetParametrosDictionaryUsuario()
        {
            // The shared cache of user parameters from Repository, handed to the child as a
            // non-generic dictionary.
            return Repository.UsuarioParametrosById;
        }

        private PelnoDexEntity GetParametroNewEntityUsuario()
        {
            return new UsuarioParametroVO();
        }

        private PelnoDexEntity GetParametroConfigNewEntityUsuario()
        {
            return new UsuarioParametroConfigVO();
        }

        private PelnoDexEntity GetParametroEntityUsuario(double parametroId)
        {
            return Repository.UsuarioParametrosById[parametroId];
        }

        private void GetParametroCriteriaUsuario(CriteriaEventArgs args)
        {
            var usuarioParametro = new UsuarioParametroVO();

            args.Criteria = EntityUtils.GetCriteria(() => usuarioParametro.Menu.Id == MenuId);
        }

        private DetachedCriteria GetParametroSaveCriteriaUsuario(double parametroId)
        {
            var usuarioParametro = new UsuarioParametroVO();

            return EntityUtils.GetCriteria(() => usuarioParametro.Id == parametroId);
        }

        /// <summary>
        /// The cached config of the user given by id for the parameter, in the logged company; null
        /// when there is none yet.
        /// </summary>
        private PelnoDexEntity GetParametroConfigEntityUsuario(double id, double parametroId)
        {
            // This probe is never saved. It only carries the user id, the logged company and the
            // parameter id needed to produce a PrimaryKey for the cache lookup.
            var usuarioParametroConfig = new UsuarioParametroConfigVO
            {
                Usuario = new UsuarioVO(),
                Empresa = PageUtils.GetEmpresaLogada(Page),
                UsuarioParametro = new UsuarioParametroVO { Id = parametroId }
            };
            usuarioParametroConfig.Usuario.SetEntityId(id);

            // A missing key gives null here instead of reaching the indexer.
            return Repository.UsuarioParametroConfigs.ContainsKey(usuarioParametroConfig.PrimaryKey) ? Repository.UsuarioParametroConfigs[usuarioParametroConfig.PrimaryKey] : null;
        }

        private IList<PelnoDexEntity> GetParametroConfigListEntityUsuario()
        {
            CriteriaEventArgs args = new CriteriaEventArgs();

            // Reuses the config criteria, so the list is limited to usuario, the logged company
            // and MenuId.
            GetParametroConfigCriteriaUsuario(args);

            var entity = new UsuarioParametroConfigVO();

            return EntityUtils.GetAll<PelnoDexEntity>(entity, ExpressionList.New(() => entity.Value, () => entity.UsuarioParametro.Id, () => entity.UsuarioParametro.Key), args.Criteria);
        }

        /// <summary>
        /// Attaches the entity to the user given by id, in the logged company.
        /// </summary>
        private PelnoDexEntity GetParametroConfigEntityFilledUsuario(PelnoDexEntity entity, double id)
        {
            // The cast throws when the entity passed in is not a UsuarioParametroConfigVO.
            var usuarioParametroConfig = (UsuarioParametroConfigVO)entity;
            usuarioParametroConfig.Usuario = new UsuarioVO();
            usuarioParametroConfig.Usuario.SetEntityId(id);
            usuarioParametroConfig.Usuario.MakeLoaded();
            usuarioParametroConfig.Empresa = PageUtils.GetEmpresaLogada(Page);

            return usuarioParametroConfig;
        }

        private void GetParametroConfigCriteriaUsuario(CriteriaEventArgs args)
        {
            var usuarioParametroConfig = new UsuarioParametroConfigVO();
            var empresa = PageUtils.GetEmpresaLogada(Page);

            // Reads usuario as it is when called, so after LoadPreferencias(UsuarioVO) the list
            // follows the new user.
            args.Criteria = EntityUtils.GetCriteria(() => usuarioParametroConfig.Usuario.Id == usuario.Id,
                () => usuarioParametroConfig.Empresa.Id == empresa.Id,
                () => usuarioParametroConfig.UsuarioParametro.Menu.Id == MenuId);
        }

        private DetachedCriteria OnGetParametroConfigSaveCriteriaUsuario(double id, double parametroId)
        {
            var usuarioParametroConfig = new UsuarioParametroConfigVO();
            var empresa = PageUtils.GetEmpresaLogada(Page);

            // Takes the user from the id argument rather than from usuario, so the saved row
            // belongs to whichever id the child passes.
            return EntityUtils.GetCriteria(() => usuarioParametroConfig.Usuario.Id == id,
                () => usuarioParametroConfig.Empresa.Id == empresa.Id,
                () => usuarioParametroConfig.UsuarioParametro.Id == parametroId);
        }

        private double[] GetEntityIdsUsuario()
        {
            // usuario.Id only names the field to read from each serialized entity. One id is
            // returned per entity in the list, in list order.
            return UcGenericEntityList.EntitySerializedCollection.Select(x => x.GetField<double>(() => usuario.Id)).ToArray();
        }

        /// <summary>
        /// Lets a caller switch to another user after the control is built; must be called after
        /// OnLoad, since UcPreferencias is created there.
        /// </summary>
        public void LoadPreferencias(UsuarioVO usuarioVO)
        {
            usuario = usuarioVO;
            // Unlike OnLoad, this reloads even on a postback.
            UcPreferencias.LoadPreferencias();
        }
    }
}
