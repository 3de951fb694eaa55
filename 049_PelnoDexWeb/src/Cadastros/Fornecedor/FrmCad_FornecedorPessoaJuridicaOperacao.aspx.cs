/*
 * Drives the insert and edit form for a supplier that is a legal entity
 * (FornecedorPessoaJuridicaVO) through handlers registered on the WMCadastroOperacao master.
 * Page_Load makes sure an entity instance exists, wires the handlers and gives the master to the
 * person sub-controls. The form-load handler turns off automatic filling and binds the supplier
 * fields to entity members. Form filling reads the entity into the legal-entity control and the
 * supplier fields. Validation checks that control, then the default address, then the default
 * phone. The manual save copies fields back, saves the supplier and logs the person edit. The
 * dependences handler saves the person's inactive flag and every child control against the same
 * PessoaVO.
 */
using Veltatec.Data.Framework.Enum;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Validation;
using System;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using Veltatec.Data.Framework.Filtering;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor.Views;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Operacoes.Conversao;
using PelnoDex.Business.Services.Pessoa.Results;

namespace PelnoDex.Web.Cadastros.Fornecedor
{
    public partial class FrmCad_FornecedorPessoaJuridicaOperacao : WPGenerica
    {
        /// <summary>
        /// Read during validation; Page_Load sets both to true on each request, so a default
        /// address and a default phone are required.
        /// </summary>
        private bool enderecoObrigatorio;
        private bool telefoneObrigatorio;

        #region Propriedades

        public new WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }

        #endregion
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Keeps the instance the master already holds, or creates an empty one when it is
            // null. The cast throws if the master holds another type.
            this.Master.EntityInstance = (FornecedorPessoaJuridicaVO)this.Master.EntityInstance ?? new FornecedorPessoaJuridicaVO();

            //Handlers
            Master.OnFrmLoad += new FrmLoadEventHandler(this.Master_OnFrmLoad);
            Master.OnSaveEntityDependences += new EntityDependencesEventHandler(this.Master_SaveEntityDependences);
            Master.OnManualFillForm += new ManualOperationEventHandler(this.Master_OnManualFillForm);
            // The manual save hook is served by Master_OnManualFillEntity, which both fills the
            // entity and saves it.
            this.Master.OnManualSaveEntity += new ManualOperationEventHandler(this.Master_OnManualFillEntity);
            this.Master.OnValidateFormFields += new ValidateFormFieldsEventHandler(this.Master_OnValidateFormFields);

            //Tab default
            this.Master.MainTabPanel = this.tabFornecedor;

            cadPessoaJuridica.Master = this.Master;
            // Events raised by the legal-entity control are handled by the address, phone and
            // e-mail controls' fill methods.
            cadPessoaJuridica.FillConsultaPessoaEndereco += cadPessoaEndereco.FillConsultaPessoaEndereco;
            cadPessoaJuridica.FillConsultaPessoaTelefone += cadPessoaFone.FillConsultaPessoaTelefone;
            cadPessoaJuridica.FillConsultaPessoaEmail += cadPessoaEmail.FillConsultaPessoaEmail;

            cadPessoaEndereco.Master = this.Master;
            cadPessoaFone.Master = this.Master;
            cadPessoaFinanceiro.Master = this.Master;
            cadPessoaHistorico.Master = this.Master;
            cadPessoaEmail.Master = this.Master;
            // Besides the events, the legal-entity control also gets direct references to the
            // address and phone controls.
            cadPessoaJuridica.ControlePessoaEndereco = cadPessoaEndereco;
            cadPessoaJuridica.ControlePessoaFone = cadPessoaFone;

            this.enderecoObrigatorio = true;
            this.telefoneObrigatorio = true;
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // Turns off automatic entity and form filling and asks for manual save, so the copying
            // is left to the manual handlers registered in Page_Load.
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;

            // The instance is used only as the root of the SetDataColumn lambdas.
            PelnoDex.Domain.Entities.Cadastro.Fornecedor.FornecedorPessoaJuridicaVO fornecedor = new PelnoDex.Domain.Entities.Cadastro.Fornecedor.FornecedorPessoaJuridicaVO();

            this.cadPessoaJuridica.OnLoad(this, args);
            // The code field is bound to the supplier's Id, not to the person's.
            this.cadPessoaJuridica.txtCodigo.SetDataColumn(() => fornecedor.Id);

            this.txtSegmento.SetDataColumn(() => fornecedor.Segmento);
            this.txtSegmento.DefaultTextControl = this.txtSegmentoDescricao;
            // The lookup for this field opens the supplier segment search page.
            this.txtSegmento.ConsultaUrl = "~/Cadastros/Fornecedor/Tabelas/FrmCad_FornecedorSegmento.aspx";
            this.txtSegmento.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtSegmento.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            this.txtTipo.SetDataColumn(() => fornecedor.Tipo);
            this.txtTipo.DefaultTextControl = this.txtTipoDescricao;
            this.txtTipo.ConsultaUrl = "~/Cadastros/Fornecedor/Tabelas/FrmCad_FornecedorTipo.aspx";
            this.txtTipo.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtTipo.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            // Closing the Tipo lookup window keeps focus on the field; the Segmento lookup keeps
            // its default behaviour.
            this.txtTipo.WinConsultaBeforeShow += (e => e.IsMoveNextFocusOnCloseWindow = false);

            this.txtJuros.SetDataColumn(() => fornecedor.Juros);
            this.chkInativo.SetDataColumn(() => fornecedor.Inativo);
            this.chkIsNaoConsiderarReferenciaTendoEan.SetDataColumn(() => fornecedor.IsNaoConsiderarReferenciaTendoEan);
        }

        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            FornecedorPessoaJuridicaVO fornecedor = (FornecedorPessoaJuridicaVO)args.EntityInstance;

            // All five child controls are keyed by the Pessoa primary key, not by the supplier Id.
            // A null PessoaJuridica or Pessoa throws NullReferenceException here.
            this.cadPessoaEndereco.FatherEntityKeyValuesSerialized = fornecedor.PessoaJuridica.Pessoa.PrimaryKey;
            this.cadPessoaFone.FatherEntityKeyValuesSerialized = fornecedor.PessoaJuridica.Pessoa.PrimaryKey;
            this.cadPessoaHistorico.FatherEntityKeyValuesSerialized = fornecedor.PessoaJuridica.Pessoa.PrimaryKey;
            this.cadPessoaFinanceiro.FatherEntityKeyValuesSerialized = fornecedor.PessoaJuridica.Pessoa.PrimaryKey;
            this.cadPessoaEmail.FatherEntityKeyValuesSerialized = fornecedor.PessoaJuridica.Pessoa.PrimaryKey;

            // The legal-entity control receives the supplier Id as its parent before it fills from
            // PessoaJuridica.
            this.cadPessoaJuridica.FatherEntityId = fornecedor.Id;
            this.cadPessoaJuridica.FillForm(fornecedor.PessoaJuridica);

            fornecedor.SetTextValue(this.cadPessoaJuridica.txtCodigo);

            fornecedor.Segmento.SetTextValue(this.txtSegmento);
            fornecedor.Tipo.SetTextValue(this.txtTipo);
            fornecedor.SetTextValue(this.txtJuros);

            fornecedor.SetCheckValue(this.chkInativo);
            fornecedor.SetCheckValue(this.chkIsNaoConsiderarReferenciaTendoEan);
        }

        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            SpecificValidationEventArgs specificValidationArgs = new SpecificValidationEventArgs();
            specificValidationArgs.TabPanel = this.tabFornecedor;
            // Opens the first tab before checking the legal-entity control; the specific args pass
            // this tab panel to that check.
            specificValidationArgs.TabPanel.ActiveTabIndex = 0;

            // A failure here cancels and returns, so the address and phone checks do not run.
            if (!this.cadPessoaJuridica.ValidateForm(specificValidationArgs))
            {
                args.IsCanceled = true;
                return;
            }

            // Evaluated even when enderecoObrigatorio is false, but its result is used only when
            // that flag is set.
            HasPadraoResult retorno = this.cadPessoaEndereco.HasEnderecoPadrao();

            if (this.enderecoObrigatorio)
            {
                if (!retorno.Success)
                {
                    ValidationNotification notification = new ValidationNotification();
                    notification.Message = retorno.Message;
                    notification.ShowMassage = true;
                    notification.Bottom = -60;
                    ControlUtils.ShowNotificationError(notification);

                    // The result carries the tab index of the failing section, so the form
                    // switches to the tab that needs fixing.
                    this.tabFornecedor.ActiveTabIndex = retorno.TabIndex;
                    this.Master.MainTabPanel = this.tabFornecedor;
                    // Cancelling stops the save, and returning skips the phone check.
                    args.IsCanceled = true;
                    return;
                }
            }

            HasPadraoResult retornoFone = this.cadPessoaFone.HasFonePadrao();

            if (this.telefoneObrigatorio)
            {
                if (!retornoFone.Success)
                {
                    ValidationNotification notification = new ValidationNotification();
                    notification.Message = retornoFone.Message;
                    notification.ShowMassage = true;
                    notification.Bottom = -60;
                    ControlUtils.ShowNotificationError(notification);

                    this.tabFornecedor.ActiveTabIndex = retornoFone.TabIndex;
                    this.Master.MainTabPanel = this.tabFornecedor;
                    args.IsCanceled = true;
                    return;
                }
            }
        }

        private void Master_OnManualFillEntity(ManualOperationEventArgs args)
        {
            FornecedorPessoaJuridicaVO fornecedor = (FornecedorPessoaJuridicaVO)args.EntityInstance;

            // On insert, a new PessoaJuridicaVO with a new PessoaVO gives FillEntity objects to
            // fill; on other operations the loaded ones are reused.
            if (args.Operation.Equals(Operation.Insert))
            {
                fornecedor.PessoaJuridica = new PessoaJuridicaVO { Pessoa = new PessoaVO() };
            }

            // The object returned by FillEntity replaces the entity's reference.
            fornecedor.PessoaJuridica = cadPessoaJuridica.FillEntity(args.EntityManager, fornecedor.PessoaJuridica, args.Operation);

            fornecedor.SetEntityValue(this.txtSegmento);
            fornecedor.SetEntityValue(this.txtTipo);
            fornecedor.SetEntityValue(this.txtJuros);
            fornecedor.SetEntityValue(this.chkInativo);
            fornecedor.SetEntityValue(this.chkIsNaoConsiderarReferenciaTendoEan);

            // Saves with the same EntityManager that FillEntity received.
            args.EntityManager.Save(fornecedor);

            // Marked successful before the conversion log. A false result from PessoaEditada only
            // shows a message box and does not undo the save.
            args.IsOperationOk = true;

            //Conversao
            if (!ConversaoBusiness.PessoaEditada(args.EntityManager, fornecedor.PessoaJuridica.Pessoa, PageUtils.GetUsuarioLogado(this.Page)))
            {
                ControlUtils.ShowMessageBox("Log de conversão não atualizado!");
            }
        }

        private void Master_SaveEntityDependences(EntityDependencesEventArgs args)
        {

            FornecedorPessoaJuridicaVO fornecedor = (FornecedorPessoaJuridicaVO)args.FatherEntity;
            // This is the PessoaVO attached through PessoaJuridica, so its key matches the one the
            // child controls were given when the form was filled.
            PessoaVO pessoa = fornecedor.PessoaJuridica.Pessoa;

            //Atualizando a coluna IsInativo na tabela pessoa
            pessoa.Inativo = fornecedor.Inativo;
            // Saves only the Inativo column, so marking the supplier inactive also marks its
            // person inactive without rewriting other person fields.
            args.EntityManager.Save(pessoa, () => pessoa.Inativo);

            // Each child control saves its records under the same person, and every call passes
            // false.
            cadPessoaEndereco.SaveEntity(args.EntityManager, pessoa, false);
            cadPessoaFone.SaveEntity(args.EntityManager, pessoa, false);
            cadPessoaFinanceiro.SaveEntity(args.EntityManager, pessoa, false);
            cadPessoaHistorico.SaveEntity(args.EntityManager, pessoa, false);
            cadPessoaEmail.SaveEntity(args.EntityManager, pessoa, false);

            args.IsOperationOk = true;
        }
    }
}
