/*
 * Edit form for ConvenioVO that takes over filling and saving from its WMCadastroOperacao master.
 * The form fill passes the record's key to the UcCadConvenioCliente control and looks up the
 * client. Validation requires at least one linked client. Saving writes the chosen client into the
 * entity and saves it through args.EntityManager. The dependences step then saves the
 * linked-client collection against the parent.
 */
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using System;

namespace PelnoDex.Web.Cadastros.CRM
{
    public partial class FrmCad_ConvenioOperacao : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        
        public Gui.Master.Pages.WMCadastroOperacao Master
        {
            get
            {
                return (Gui.Master.Pages.WMCadastroOperacao)this.Page.Master;
            }
        }

        #region Eventos

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            this.Master.OnFrmLoad += Master_OnFrmLoad;
            this.Master.OnSaveEntityDependences += Master_SaveEntityDependences;
            this.Master.OnManualFillForm += Master_OnManualFillForm;
            this.Master.OnValidateFormFields += Master_OnValidateFormFields;
            this.Master.OnManualSaveEntity += Master_OnManualSaveEntity;

            // Expõe a master page no usercontrol
            this.cadConvenioCliente.Master = this.Master;
            this.Master.MainTabPanel = this.tabConvenio;
        }

        #endregion

        #region Métodos

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // With automatic entity and form filling both off, txtCliente is read and written by
            // hand in Master_OnManualFillForm and Master_OnManualSaveEntity.
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;

            var entityInstance = new ConvenioVO();
     
            this.txtCliente.SetDataColumn(() => entityInstance.Cliente);
            this.txtCliente.DefaultTextControl = txtClienteDescricao;
            this.txtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
            txtCliente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtCliente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
  

        }

        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            var entityInstance = (ConvenioVO)args.EntityInstance;

            // The child control gets the parent key here rather than in Page_Load, because the key
            // is known only once the entity has arrived in args.
            this.cadConvenioCliente.FatherEntityKeyValuesSerialized = entityInstance.PrimaryKey;

            // Fills txtCliente and its description box from the client reference stored on the
            // record.
            this.txtCliente.SearchEntity<ClienteVO>(entityInstance.Cliente);
            
        }

        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            var specificEventArgs = new SpecificValidationEventArgs();
            specificEventArgs.TabPanel = this.tabConvenio;
            // Switches tabConvenio to its first tab each time validation runs, even when
            // validation passes.
            specificEventArgs.TabPanel.ActiveTabIndex = 0;
            // An empty linked-client collection cancels validation. The notification receives
            // tabConvenio and pnlCliente.TabIndex, so the message refers to the client tab.
            if (this.cadConvenioCliente.EntitySerializedCollection.Count == 0)
            {
                ControlUtils.ShowNotificationError("É necessário vincular pelo menos um cliente ao convênio.", this.tabConvenio, this.pnlCliente.TabIndex);
                args.IsCanceled = true;
            }
        }

        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            try
            {
                var entityInstance = (ConvenioVO)args.EntityInstance;
                // The client comes from the search field, because automatic entity filling was
                // switched off in Master_OnFrmLoad.
                entityInstance.Cliente = txtCliente.GetEntity<ClienteVO>();
                args.EntityManager.Save(entityInstance);
                args.IsOperationOk = true;
            }
            catch
            {
                throw;
            }
        }

        private void Master_SaveEntityDependences(EntityDependencesEventArgs args)
        {
            try
            {
                // The parent entity arrives in args.FatherEntity. The child collection is saved
                // with the same EntityManager that saved the parent, and any failure is rethrown
                // to the master.
                var fatherEntityVO = (ConvenioVO)args.FatherEntity;
                this.cadConvenioCliente.SaveEntity(args.EntityManager, fatherEntityVO, true);
                args.IsOperationOk = true;
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
