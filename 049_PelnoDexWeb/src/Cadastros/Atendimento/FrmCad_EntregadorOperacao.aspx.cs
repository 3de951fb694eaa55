/*
 * Edits one EntregadorVO, combining a person sub-form (cadPessoaFisica), the CNH fields and child
 * controls for addresses, phones and history. Page_Load attaches five handlers to the
 * WMCadastroOperacao master and links the child controls together. Master_OnFrmLoad switches off
 * automatic form and entity filling and asks for a manual save. Loading therefore goes through
 * Master_OnManualFillForm, and saving goes through Master_OnManualFillEntity, which calls
 * EntityManager.Save itself. Master_SaveEntityDependences saves the child records against the
 * entity's Pessoa. Master_OnValidateFormFields can cancel the operation when a required default
 * address or phone is missing.
 */
using System;
using System.Web;
using System.Web.UI;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Business.Services.Pessoa.Results;
using PelnoDex.Web.Arguments;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Enums.Veiculo;
using PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa;
using PelnoDex.Domain.Enums;
using PelnoDex.Web.UI.Validation;
using PelnoDex.Web.UI.Entity.Controls;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Ext.Net;

namespace PelnoDex.Web.Cadastros.Atendimento
{
    public class FrmCad_EntregadorOperacao : WPGenerica
    {
        /// <summary>
        /// These flags gate the checks in Master_OnValidateFormFields, and Page_Load resets both to
        /// false on every request.
        /// </summary>
        private bool enderecoObrigatorio;
        private bool telefoneObrigatorio;

        protected Ext.Net.BorderLayout layoutPrincipal;
        protected PTabPanel tabEntregador;
        protected PPanel pnlPessoa;
        protected UcCadPessoaFisica cadPessoaFisica;
        protected PPanel pnlInfo;
        protected PTextBox txtNumeroCnh;
        protected PDateBox txtValidadeCnh;
        protected PComboBox cmbCategoriaCnh;
        protected PPanel pnlEndereco;
        protected UcCadPessoaEndereco cadPessoaEndereco;
        protected PPanel pnlFone;
        protected UcCadPessoaFone cadPessoaFone;
        protected PPanel pnlHistorico;
        protected UcCadPessoaHistorico cadPessoaHistorico;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.OnFrmLoad += new Web.Delegates.FrmLoadEventHandler(Master_OnFrmLoad);
            Master.OnValidateFormFields += new Web.Delegates.ValidateFormFieldsEventHandler(this.Master_OnValidateFormFields);
            Master.OnSaveEntityDependences += new Web.Delegates.EntityDependencesEventHandler(this.Master_SaveEntityDependences);
            Master.OnManualFillForm += new Web.Delegates.ManualOperationEventHandler(this.Master_OnManualFillForm);
            Master.OnManualSaveEntity += new Web.Delegates.ManualOperationEventHandler(this.Master_OnManualFillEntity);

            cadPessoaFisica.Master = Master;
            // The person control's fill events are handled directly by the address and phone
            // controls, so choosing a person also loads that person's lists.
            cadPessoaFisica.FillConsultaPessoaEndereco += cadPessoaEndereco.FillConsultaPessoaEndereco;
            cadPessoaFisica.FillConsultaPessoaTelefone += cadPessoaFone.FillConsultaPessoaTelefone;
            // The person control calls this to find out whether the chosen Pessoa already belongs
            // to an entregador.
            cadPessoaFisica.FatherEntityAlreadyExists += ( cadPessoaFisica_FatherEntityAlreadyExists);
            // The child controls expose Master as a plain MasterPage, hence the casts.
            cadPessoaEndereco.Master = (System.Web.UI.MasterPage)Master;
            cadPessoaFone.Master = (System.Web.UI.MasterPage)Master;
            cadPessoaHistorico.Master = (System.Web.UI.MasterPage)Master;

            // The person control also gets direct references to the address and phone controls, in
            // addition to the event links above.
            cadPessoaFisica.ControlePessoaEndereco = cadPessoaEndereco;
            cadPessoaFisica.ControlePessoaFone = cadPessoaFone;

            enderecoObrigatorio = false; 
            telefoneObrigatorio = false;


        }

        /// <summary>
        /// The query selects only Id and filters on PessoaFisica.Pessoa.Id equal to pessoa.Id; a
        /// non-null result means a record exists. For example, if pessoa.Id is 42 and an entregador
        /// already points to Pessoa 42, the method returns true.
        /// </summary>
        private bool cadPessoaFisica_FatherEntityAlreadyExists(PessoaVO pessoa)
        {
            var entregador = new EntregadorVO();
            // The instance only serves to build the expressions and is then replaced by the query
            // result, which is null when nothing matches.
            entregador = entregador.GetEntityByCriteria(ExpressionList.New(() => entregador.Id), DetachedCriteria.New(() => entregador.PessoaFisica.Pessoa.Id == pessoa.Id));

            return entregador != null;
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // With both automatic fills off and IsManualSave on, the master relies on the two
            // ManualOperation handlers below.
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;

            var entity = new EntregadorVO();

            // The person control binds its own fields using the same load arguments.
            cadPessoaFisica.OnLoad(this, args);

            // The person control's code box is bound to the entregador Id, not the person's Id.
            cadPessoaFisica.txtCodigo.SetDataColumn(() => entity.Id);

            this.txtNumeroCnh.SetDataColumn(() => entity.Cnh);
            this.txtValidadeCnh.SetDataColumn(() => entity.ValidadeCnh);
            this.cmbCategoriaCnh.SetDataColumn(() => entity.CategoriaCnh);

            if (!IsPostBack)
            {
                // The enum items are added only on the first request; SelectedIndex -1 leaves the
                // combo with no category selected.
                this.cmbCategoriaCnh.FillFromEnum<CategoriaCnhEnum>();
                this.cmbCategoriaCnh.SelectedIndex = -1;
            }

        }

        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            // The cast assumes the master's entity instance is an EntregadorVO.
            var entity = (EntregadorVO)args.EntityInstance;

            // All three child controls are keyed by the Pessoa primary key, so they load records
            // of the person, not of the entregador.
            this.cadPessoaEndereco.FatherEntityKeyValuesSerialized = entity.PessoaFisica.Pessoa.PrimaryKey;
            this.cadPessoaFone.FatherEntityKeyValuesSerialized = entity.PessoaFisica.Pessoa.PrimaryKey;
            cadPessoaHistorico.FatherEntityKeyValuesSerialized = entity.PessoaFisica.Pessoa.PrimaryKey;

            cadPessoaFisica.FatherEntityId = entity.Id;
            cadPessoaFisica.FillForm(entity.PessoaFisica);
            // Each control is filled from the entity after the person control has been filled.
            UserControlsExtension.SetTextValue(entity, cadPessoaFisica.txtCodigo);
            UserControlsExtension.SetTextValue(entity, this.txtNumeroCnh);
            UserControlsExtension.SetTextValue(entity, this.txtValidadeCnh);
            UserControlsExtension.SetTextValue(entity, this.cmbCategoriaCnh);


        }

        private void Master_OnManualFillEntity(ManualOperationEventArgs args)
        {
            var entity = (EntregadorVO)args.EntityInstance;

            // On Insert, an empty PessoaFisicaVO with an empty PessoaVO is attached so that
            // FillEntity receives a full object graph; other operations pass the existing
            // PessoaFisica.
            if (args.Operation.Equals(Veltatec.Data.Framework.Enum.Operation.Insert))
            {
                entity.PessoaFisica = new PessoaFisicaVO()
                {
                    Pessoa = new PessoaVO()
                };
            }
                // The reference returned by FillEntity replaces the current one, so the object it
                // returns is the one that gets saved.
                entity.PessoaFisica = cadPessoaFisica.FillEntity(args.EntityManager, entity.PessoaFisica, args.Operation);


            UserControlsExtension.SetEntityValue(entity, this.cmbCategoriaCnh);
            UserControlsExtension.SetEntityValue(entity, this.txtNumeroCnh);
            UserControlsExtension.SetEntityValue(entity, this.txtValidadeCnh);

            // Save runs only after all fields have been copied; IsOperationOk is set only if Save
            // returns without throwing.
            args.EntityManager.Save(entity);

            args.IsOperationOk = true;
        }

        /// <summary>
        /// Each check runs only when its flag is set. On failure it shows a notification, switches
        /// tabEntregador to the tab index reported by the result, hands that panel to the master
        /// and cancels. A failed address check returns before the phone check runs.
        /// </summary>
        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            #region Validação Endereco obrigatório

            if (enderecoObrigatorio)
            {
                var resultEndereco = cadPessoaEndereco.HasEnderecoPadrao();
                if (!resultEndereco.Success)
                {
                    var errorMessage = new ValidationNotification();
                    errorMessage.Message = resultEndereco.Message;
                    errorMessage.ShowMassage = true;
                    errorMessage.Bottom = -60;
                    ControlUtils.ShowNotificationError(errorMessage);

                    tabEntregador.ActiveTabIndex = resultEndereco.TabIndex;
                    Master.MainTabPanel = tabEntregador;
                    args.IsCanceled = true;
                    return;
                }
            }

            #endregion

            #region Validação Telefone obrigatório

            if (telefoneObrigatorio)
            {
                var resultTelefone = cadPessoaFone.HasFonePadrao();
                if (!resultTelefone.Success)
                {
                    var errorMessage = new ValidationNotification();
                    errorMessage.Message = resultTelefone.Message;
                    errorMessage.ShowMassage = true;
                    errorMessage.Bottom = -60;
                    ControlUtils.ShowNotificationError(errorMessage);

                    tabEntregador.ActiveTabIndex = resultTelefone.TabIndex;
                    Master.MainTabPanel = tabEntregador;
                    args.IsCanceled = true;
                }

                return;
            }

            #endregion

        }

        /// <summary>
        /// Addresses, phones and history are saved in that order against the Pessoa, using the
        /// EntityManager from the arguments; IsOperationOk is set once all three calls return.
        /// </summary>
        private void Master_SaveEntityDependences(EntityDependencesEventArgs args)
        {
            var pessoa = ((EntregadorVO)args.FatherEntity).PessoaFisica.Pessoa;
            cadPessoaEndereco.SaveEntity(args.EntityManager, pessoa);
            cadPessoaFone.SaveEntity(args.EntityManager, pessoa);
            cadPessoaHistorico.SaveEntity(args.EntityManager, pessoa);

            args.IsOperationOk = true;
        }

        /// <summary>
        /// Throws InvalidCastException if the page runs under a master that is not
        /// WMCadastroOperacao.
        /// </summary>
        public new WMCadastroOperacao Master { get { return (WMCadastroOperacao)base.Master; } }
    }
}
