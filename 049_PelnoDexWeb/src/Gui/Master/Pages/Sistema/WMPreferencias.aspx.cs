/*
 * Builds a preferences form from parameter-config entities and writes the edited values back in
 * one transaction. Page_Load reads MenuId and an optional TabId from the query string. It raises
 * FrmLoad and GetAllCriteria so a subscriber supplies the entity type and filter, then creates one
 * check box per Boolean parameter and one text box per other parameter, keeping them in
 * componentList. ConfigureButtons wires Cancel to close the tab and Confirm to
 * btnConfirmar_DirectClick. That handler reloads each entity through GetSaveCriteria, keyed by the
 * control ID, copies the control's value into it and saves everything before commit. FrmLoad,
 * GetAllCriteria and GetSaveCriteria are raised directly, so they need subscribers before they are
 * used.
 */
using Ext.Net;
using PelnoDex.Domain;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Veltatec.Base.Enums;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Utils;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Sistema.Parametros;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Gui.Master.Pages.Sistema
{
    public partial class WMPreferencias : WMGenericOperacao
    {
        public WMGenericBase Master
        {
            get
            {
                return (WMGenericBase)base.Master;
            }
        }

        /// <summary>
        /// Generated controls in creation order; the save handler walks this list, so Page_Load
        /// must have filled it in the same request.
        /// </summary>
        List<Component> componentList;

        public int MenuId { get; set; }
        /// <summary>
        /// Set from TabId and used to build the close-tab script for Cancel and after a successful
        /// save; stays null when TabId is absent.
        /// </summary>
        private string tabPanelPrincipalClientId;

        PButton btnConfirmar;
        PButton btnCancelar;

        public event FrmLoadEventHandler FrmLoad;
        public event ConfigureButtonsEventHandler BeforeConfigureButtons;
        public event ConfigureButtonsEventHandler AfterConfigureButtons;
        public event CriteriaEventHandler GetAllCriteria;
        /// <summary>
        /// Maps a control's numeric ID back to criteria that locate the single entity to update.
        /// </summary>
        public event Func<int, DetachedCriteria> GetSaveCriteria;

        #region ResourceManagerGenerico
        public ResourceManager ResourceManagerGenerico
        {
            get
            {
                return this.Master.ResourceManagerGenerico;
            }
        }
        #endregion

        #region Buttons
        public List<PButton> Buttons
        {
            get
            {
                return this.Master.Buttons;
            }
        }
        #endregion

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // The form and buttons are built only when the query string has at least one
                // entry; otherwise the page renders empty.
                if (Page.Request.QueryString.Count > 0)
                {
                    System.Collections.Specialized.NameValueCollection queryString = Page.Request.QueryString;

                    // A missing MenuId throws here, and the catch below reports the message as an
                    // application error.
                    if (queryString["MenuId"] == null) throw new ArgumentNullException("Menu não é válido.");
                    if (queryString["TabId"] != null) this.tabPanelPrincipalClientId = queryString["TabId"];

                    // A non-numeric MenuId makes Convert.ToInt32 throw, which the same catch
                    // handles.
                    this.MenuId = Convert.ToInt32(queryString["MenuId"]);

                    FrmLoadEventArgs frmLoadEventArguments = new FrmLoadEventArgs();
                    FrmLoad(frmLoadEventArguments);

                    CriteriaEventArgs gridCriteriaEventArguments = new CriteriaEventArgs();
                    GetAllCriteria(gridCriteriaEventArguments);

                    // The subscriber's EntityInstance chooses the entity type to load, and the
                    // GetAllCriteria result filters it.
                    IList<PelnoDexEntity> list = EntityUtils.GetAll(frmLoadEventArguments.EntityInstance, gridCriteriaEventArguments.Criteria);

                    componentList = new List<Component>();

                    foreach (PelnoDexEntity pelnoDexEntity in list)
                    {
                        // Each loaded entity must implement IParametroConfigVO; a failed cast
                        // leaves the loop and stops the form build through the catch.
                        IParametroConfigVO parametroConfig = (IParametroConfigVO)pelnoDexEntity;

                        switch (parametroConfig.Parametro.TypeCode)
                        {
                            case TypeCode.Boolean:
                                PCheckBox pCheckBox = new PCheckBox();

                                // parametroConfig is declared inside the loop body, so each lambda
                                // binds to its own entity.
                                pCheckBox.SetDataColumn(() => parametroConfig.Value, parametroConfig.GetType());
                                // The ID is FirstKey with every "|" removed, e.g. "12|" becomes
                                // "12". The save handler parses it back with Convert.ToInt32, so
                                // the result must be numeric.
                                pCheckBox.ID = Convert.ToString(parametroConfig.Parametro.FirstKey.Replace("|", ""));
                                pCheckBox.FieldLabel = parametroConfig.Parametro.Descricao;
                                pCheckBox.Width = 250;

                                pCheckBox.SetCheckValue(parametroConfig);

                                componentList.Add(pCheckBox);

                                break;
                            default:
                                PTextBox pTextBox = new PTextBox();

                                pTextBox.SetDataColumn(() => parametroConfig.Value, parametroConfig.GetType());
                                pTextBox.ID = Convert.ToString(parametroConfig.Parametro.FirstKey.Replace("|", ""));
                                pTextBox.FieldLabel = parametroConfig.Parametro.Descricao;
                                // No data-control rule applies, and the input data type is derived
                                // from the parameter's TypeCode.
                                pTextBox.ControleDeDado = DataControl.Nenhum;
                                pTextBox.TipoDeDado = DataTypeUtils.GetDataType(parametroConfig.Parametro.TypeCode);
                                pTextBox.Width = 250;

                                pTextBox.SetTextValue(parametroConfig);

                                componentList.Add(pTextBox);

                                break;
                        }
                    }

                    this.pnlPrincipal.Items.AddRange(componentList);

                    ConfigureButtons();
                }
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        private void ConfigureButtons()
        {
            // Fills Master.Buttons; the code below expects Cancel at index 0 and Confirm at index
            // 1.
            this.Master.SetButtonsCancelarConfirmar();

            // Before-subscribers see the toolbar ahead of the two buttons and after-subscribers
            // after them, so each can place its own items on either side.
            if (BeforeConfigureButtons != null)
            {
                ConfigureButtonsEventArgs configureButtonsEventArguments = new ConfigureButtonsEventArgs()
                {
                    Toolbar = this.toolbarCadastroOperacao
                };
                BeforeConfigureButtons(configureButtonsEventArguments);
            }

            //Cancelar
            btnCancelar = (PButton)Buttons[0];
            // Cancel runs only a client-side script that closes the tab and makes no server call.
            btnCancelar.Listeners.Click.Handler = ControlUtils.GetCloseTabPanelScript(this.tabPanelPrincipalClientId);
            this.toolbarCadastroOperacao.Items.Add(btnCancelar);

            //Confirmar
            btnConfirmar = (PButton)Buttons[1];
            // Confirm posts back through an Ext.Net DirectEvent to run the save on the server.
            btnConfirmar.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnConfirmar_DirectClick);
            this.toolbarCadastroOperacao.Items.Add(btnConfirmar);

            if (AfterConfigureButtons != null)
            {
                ConfigureButtonsEventArgs configureButtonsEventArguments = new ConfigureButtonsEventArgs()
                {
                    Toolbar = this.toolbarCadastroOperacao
                };
                AfterConfigureButtons(configureButtonsEventArguments);
            }
        }

        private void btnConfirmar_DirectClick(object sender, DirectEventArgs e)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    entityManager.BeginTransaction();

                    List<PelnoDexEntity> pelnoDexEntityList = new List<PelnoDexEntity>();

                    // All entities are looked up and updated before any save, so a bad ID or a
                    // failed lookup aborts before anything is written.
                    foreach (Component component in componentList)
                    {
                        int id = Convert.ToInt32(component.ID);
                        PelnoDexEntity pne = null;
                        pne = EntityUtils.GetEntityByCriteria(pne, this.GetSaveCriteria(id));

                        if (component is PTextBox)
                        {
                            pne.SetEntityValue((PTextBox)component);
                        }
                        else if (component is PCheckBox)
                        {
                            pne.SetEntityValue((PCheckBox)component);
                        }

                        pelnoDexEntityList.Add(pne);
                    }

                    // The saves share the open transaction and become visible only at commit.
                    foreach (PelnoDexEntity pelnoDexEntity in pelnoDexEntityList)
                    {
                        entityManager.Save(pelnoDexEntity);
                    }

                    entityManager.CommitTransaction();

                    ControlUtils.ShowMessageBox(string.Format("{0}", "Preferências editadas com sucesso!"));
                    // The tab closes only after a successful commit; on failure it stays open with
                    // the error shown.
                    ControlUtils.Call(ControlUtils.GetCloseTabPanelScript(this.tabPanelPrincipalClientId));
                }
                catch (Exception exception)
                {
                    // Any failure in lookup, update, save or commit undoes every save in this
                    // batch.
                    entityManager.RollbackTransaction();
                    ControlUtils.ShowApplicationError(exception.Message);
                }
            }
        }
    }
}
