/*
 * Edit form for a FinanceiroRedeCartaoVO record that carries a PessoaJuridica with addresses and
 * phones. Page_Load subscribes five master-page events. It also links the PessoaJuridica control
 * to the address and phone controls, so those lists can be refilled when a person is loaded. The
 * master raises the handlers. OnFrmLoad switches to manual fill and save and binds the fields.
 * OnManualFillForm copies the entity into the controls. OnValidateFormFields checks the required
 * fields and the default address and phone. OnManualSaveEntity copies the controls back and saves.
 * OnSaveEntityDependences saves addresses and phones against the record's Pessoa.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using PelnoDex.Web.Arguments;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Validation;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using Veltatec.Domain.Contracts;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Sistema;

using Ext.Net;

using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Business.Services.Pessoa.Results;

namespace PelnoDex.Web.Cadastros.Financeiro
{
    public class FrmCad_FinanceiroRedeCartaoOperacao : WPCadastroOperacao
    {
        protected Ext.Net.BorderLayout layoutPrincipal;
        protected PelnoDex.Web.UI.Entity.Controls.PTabPanel tabRede;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlPessoa;
        protected UcCadPessoaJuridica cadPessoaJuridica;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlDados;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtRede;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtDiasCompensasao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtTaxaDebito;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtTaxaCredito;
        protected PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataAlteracao;
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkInativo;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlEndereco;
        protected UcCadPessoaEndereco cadPessoaEndereco;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlFone;
        protected UcCadPessoaFone cadPessoaFone;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Handlers are attached on every request, postbacks included, because ASP.NET creates
            // a new page instance each time.
            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnManualFillForm += Master_OnManualFillForm;
            Master.OnManualSaveEntity += Master_OnManualSaveEntity;
            Master.OnValidateFormFields += Master_OnValidateFormFields;
            Master.OnSaveEntityDependences += Master_SaveEntityDependences;

            cadPessoaJuridica.Master = this.Master;
            // The PessoaJuridica control can raise these to refill the address and phone lists for
            // the same person it shows.
            cadPessoaJuridica.FillConsultaPessoaEndereco += cadPessoaEndereco.FillConsultaPessoaEndereco;
            cadPessoaJuridica.FillConsultaPessoaTelefone += cadPessoaFone.FillConsultaPessoaTelefone;

            cadPessoaEndereco.Master = Master;
            cadPessoaFone.Master = Master;

            // Besides the events, the PessoaJuridica control also keeps direct references to both
            // child controls.
            cadPessoaJuridica.ControlePessoaEndereco = cadPessoaEndereco;
            cadPessoaJuridica.ControlePessoaFone = cadPessoaFone;
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // Automatic entity and form filling are turned off and the save is marked manual. That
            // is why Master_OnManualFillForm and Master_OnManualSaveEntity do the copying
            // themselves.
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;

            FinanceiroRedeCartaoVO redeCartao = new FinanceiroRedeCartaoVO();
            
            // The person control sets itself up first, and its code box is then bound to the
            // nested person Id below.
            cadPessoaJuridica.OnLoad(this, args);
            
            // Maps the person control's code box to the nested path PessoaJuridica.Pessoa.Id on
            // this record.
            cadPessoaJuridica.txtCodigo.SetDataColumn(() => redeCartao.PessoaJuridica.Pessoa.Id);
            txtCodigo.SetDataColumn(() => redeCartao.Id);
            txtDescricao.SetDataColumn(() => redeCartao.Descricao);
            txtRede.SetDataColumn(() => redeCartao.Rede);
            txtDiasCompensasao.SetDataColumn(() => redeCartao.DiasCompensacao);
            // txtTaxaDebito is bound to TaxaDesconto, the same property it is filled from and
            // saved to below.
            txtTaxaDebito.SetDataColumn(() => redeCartao.TaxaDesconto);
            txtTaxaCredito.SetDataColumn(() => redeCartao.TaxaCredito);
            chkInativo.SetDataColumn(() => redeCartao.Inativo);
        }

        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            FinanceiroRedeCartaoVO entityInstance = (FinanceiroRedeCartaoVO)args.EntityInstance;

            // FillForm gets PessoaJuridica even when it is null. The child lists only get a parent
            // key when a person exists.
            cadPessoaJuridica.FillForm(entityInstance.PessoaJuridica);
            
            if (entityInstance.PessoaJuridica != null)
            {
                // Both child controls are keyed by the person's PrimaryKey, so their rows belong
                // to that person.
                cadPessoaEndereco.FatherEntityKeyValuesSerialized = entityInstance.PessoaJuridica.Pessoa.PrimaryKey;
                cadPessoaFone.FatherEntityKeyValuesSerialized = entityInstance.PessoaJuridica.Pessoa.PrimaryKey;
            }

            txtCodigo.SetTextValue(entityInstance.Id);
            txtDescricao.SetTextValue(entityInstance.Descricao);
            txtRede.SetTextValue(entityInstance.Rede);
            txtDiasCompensasao.SetTextValue(entityInstance.DiasCompensacao);
            txtTaxaDebito.SetTextValue(entityInstance.TaxaDesconto);
            txtTaxaCredito.SetTextValue(entityInstance.TaxaCredito);
            // DataAlteracao is shown but never read back, because the save overwrites it with
            // DateTime.Now.
            txtDataAlteracao.SetTextValue(entityInstance.DataAlteracao);
            chkInativo.Checked = entityInstance.Inativo;
        }

        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            FinanceiroRedeCartaoVO entityInstance = (FinanceiroRedeCartaoVO)args.EntityInstance;

            // On insert, or when an existing record has no person, a new PessoaJuridica with an
            // empty PessoaVO is created. This means FillEntity is never handed a null
            // PessoaJuridica.
            if (args.Operation.Equals(Operation.Insert) || entityInstance.PessoaJuridica == null)
            {
                entityInstance.PessoaJuridica = new PessoaJuridicaVO();
                entityInstance.PessoaJuridica.Pessoa = new PessoaVO();
            }


            // FillEntity's return value replaces the reference, so the entity keeps whatever
            // instance it returns.
            entityInstance.PessoaJuridica = cadPessoaJuridica.FillEntity(args.EntityManager, entityInstance.PessoaJuridica, args.Operation);

            // Each SetEntityValue copies a control's value into the entity. txtCodigo is not
            // copied back, so Id stays as the entity already holds it.
            entityInstance.SetEntityValue(txtDescricao);
            entityInstance.SetEntityValue(txtRede);

            entityInstance.SetEntityValue(txtDiasCompensasao);
            entityInstance.SetEntityValue(txtTaxaDebito);
            entityInstance.SetEntityValue(txtTaxaCredito);

            entityInstance.SetEntityValue(chkInativo);
            // The change date is the server's local time at save.
            entityInstance.DataAlteracao = DateTime.Now;

            // Saves through the manager supplied by the master. If Save throws, IsOperationOk is
            // never set.
            args.EntityManager.Save(entityInstance);
            args.IsOperationOk = true;

            args.IsOperationOk = true;
        }

        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            // The three required-field checks run in order and stop at the first empty one, so
            // only one message shows at a time.
            if (StringUtils.IsEmpty(txtDiasCompensasao.Text))
            {
                args.IsCanceled = true;
                ControlUtils.ShowMessageBox("O campo Dias de Compensação deve ser preenchido.", null);
                return;
            }
            if (StringUtils.IsEmpty(txtTaxaDebito.Text))
            {
                args.IsCanceled = true;
                ControlUtils.ShowMessageBox("O campo Taxa de Débito deve ser preenchido.", null);
                return;
            }
            if (StringUtils.IsEmpty(txtTaxaCredito.Text))
            {
                args.IsCanceled = true;
                ControlUtils.ShowMessageBox("O campo Taxa de Crédito deve ser preenchido.", null);
                return;
            }

            // Once the fields pass, the address control must report a default address. On failure,
            // its message is shown as a notification and the tab given by result.TabIndex is
            // activated.
            HasPadraoResult result = cadPessoaEndereco.HasEnderecoPadrao();
            if (!result.Success)
            {

                ValidationNotification v = new ValidationNotification();

                v.Message = result.Message;
                v.ShowMassage = true;
                v.Bottom = -60;
                ControlUtils.ShowNotificationError(v);

                ActiveTabAbas(result.TabIndex);
                args.IsCanceled = true;
                return;
            }

            // Phones are only checked after addresses pass, so each validation shows at most one
            // notification.
            result = cadPessoaFone.HasFonePadrao();
            if (!result.Success)
            {
                ValidationNotification v = new ValidationNotification();

                v.Message = result.Message;
                v.ShowMassage = true;
                v.Bottom = -60;
                ControlUtils.ShowNotificationError(v);

                ActiveTabAbas(result.TabIndex);
                args.IsCanceled = true;
                return;
            }
        }

        private void Master_SaveEntityDependences(EntityDependencesEventArgs args)
        {
            // The person comes from the saved father entity with no null check. Its PessoaJuridica
            // was assigned from FillEntity in Master_OnManualSaveEntity, and addresses and phones
            // are saved against its Pessoa with the same manager.
            PessoaVO pessoa = ((FinanceiroRedeCartaoVO)args.FatherEntity).PessoaJuridica.Pessoa;
            cadPessoaEndereco.SaveEntity(args.EntityManager, pessoa);
            cadPessoaFone.SaveEntity(args.EntityManager, pessoa);

            args.IsOperationOk = true;
        }

        /// <summary>
        /// Typed access to the master. The cast throws InvalidCastException if the page runs under
        /// a master that is not WMCadastroOperacao.
        /// </summary>
        public new WMCadastroOperacao Master { get { return (WMCadastroOperacao)((System.Web.UI.Page)this).Master; } }

        /// <summary>
        /// Selects the tab at index and hands tabRede to the master as its main tab panel, so a
        /// failed validation lands on the tab that has the problem.
        /// </summary>
        private void ActiveTabAbas(Int32 index)
        {
            this.tabRede.ActiveTabIndex = index;
            this.Master.MainTabPanel = this.tabRede;
        }
    }
}
