/*
 * Backs an edit page for a supplier record tied to a natural person; the page wires itself to the
 * master page's events on each load, and the master then drives loading, validation and saving
 * through them. Automatic binding is switched off, so the form is filled and the entity built by
 * hand, with the person part delegated to the cadPessoaFisica user control. Address, phone,
 * history, financial and email controls are keyed by the underlying person rather than by the
 * supplier. Saving stores the supplier first, then a separate dependences handler saves the
 * person's Inativo flag and each child control's data.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Conversao;
using PelnoDex.Business.Services.Pessoa.Results;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Delegates.Args;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;

namespace PelnoDex.Web.Cadastros.Fornecedor
{
    public partial class FrmCad_FornecedorPessoaFisicaOperacao : WPGenerica
    {
        /// <summary>
        /// Casts the page's master, so this throws InvalidCastException if the page is hosted under
        /// any master that is not a WMCadastroOperacao.
        /// </summary>
        public WMCadastroOperacao Master
        {
            get
            {
                return (WMCadastroOperacao)this.Page.Master;
            }
        }

        #region Variáveis

        /// <summary>
        /// Both flags are set to true on every Page_Load and only gate the default address and
        /// phone checks in Master_OnValidateFormFields.
        /// </summary>
        private bool enderecoObrigatorio;
        private bool telefoneObrigatorio;

        #endregion

        #region Eventos

        /// <summary>
        /// Runs on every request, so all master event subscriptions and control links below are
        /// re-established each time before the master raises its events.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Keeps an entity the master already holds and only creates an empty supplier when
            // there is none.
            Master.EntityInstance = Master.EntityInstance ?? new FornecedorPessoaFisicaVO();
            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnSaveEntityDependences += Master_SaveEntityDependences;
            Master.OnManualFillForm += Master_OnManualFillForm;
            Master.OnManualSaveEntity += Master_OnManualFillEntity;
            Master.OnValidateFormFields += Master_OnValidateFormFields;

            cadPessoaFisica.Master = this.Master;
            // Routes the person control's lookup events to the matching child controls, so their
            // handlers run when the person control raises them.
            cadPessoaFisica.FillConsultaPessoaEndereco += cadPessoaEndereco.FillConsultaPessoaEndereco;
            cadPessoaFisica.FillConsultaPessoaTelefone += cadPessoaFone.FillConsultaPessoaTelefone;
            cadPessoaFisica.FillConsultaPessoaEmail += cadPessoaEmail.FillConsultaPessoaEmail;

            // Lets the person control ask whether a chosen person is already registered as a
            // supplier.
            cadPessoaFisica.FatherEntityAlreadyExists += cadPessoaFisica_FatherEntityAlreadyExists;

            cadPessoaEndereco.Master = Master;
            cadPessoaFone.Master = Master;
            cadPessoaHistorico.Master = Master;
            cadPessoaHistorico.Master = Master;
            cadPessoaFinanceiro.Master = Master;
            cadPessoaEmail.Master = Master;

            // Gives the person control direct access to the address and phone controls in addition
            // to the event links above.
            cadPessoaFisica.ControlePessoaEndereco = cadPessoaEndereco;
            cadPessoaFisica.ControlePessoaFone = cadPessoaFone;

            Master.MainTabPanel = tabFornecedor;

            enderecoObrigatorio = true;
            telefoneObrigatorio = true;
        }

        /// <summary>
        /// Looks up a supplier whose PessoaFisica.Pessoa.Id equals the given person's Id,
        /// projecting only its Id; returns true when a match exists, false when the lookup yields
        /// null.
        /// </summary>
        private bool cadPessoaFisica_FatherEntityAlreadyExists(PessoaVO pessoa)
        {
            var fornecedor = new FornecedorPessoaFisicaVO();
            fornecedor = EntityUtils.GetEntityByCriteria<FornecedorPessoaFisicaVO>(
                                    fornecedor,
                                    ExpressionList.New(() => fornecedor.Id),
                                    DetachedCriteria.New(() => fornecedor.PessoaFisica.Pessoa.Id == pessoa.Id));
            return fornecedor != null;
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // Turning off automatic fill and enabling manual save makes the master call
            // Master_OnManualFillForm and Master_OnManualFillEntity instead of binding fields
            // itself.
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;

            // This instance only supplies property expressions for the SetDataColumn lambdas
            // below; it is never saved.
            var fornecedor = new FornecedorPessoaFisicaVO();

            cadPessoaFisica.OnLoad(this, args);
            // The person control's code field is bound to the supplier's Id, not the person's.
            cadPessoaFisica.txtCodigo.SetDataColumn(() => fornecedor.Id);

            txtSegmento.SetDataColumn(() => fornecedor.Segmento);
            txtSegmento.DefaultTextControl = txtSegmentoDescricao;
            txtSegmento.ConsultaUrl = "~/Cadastros/Fornecedor/Tabelas/FrmCad_FornecedorSegmento.aspx";
            txtSegmento.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtSegmento.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtTipo.SetDataColumn(() => fornecedor.Tipo);
            txtTipo.DefaultTextControl = txtTipoDescricao;
            txtTipo.ConsultaUrl = "~/Cadastros/Fornecedor/Tabelas/FrmCad_FornecedorTipo.aspx";
            txtTipo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtTipo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // After the type lookup window closes, focus is not moved on to the next field.
            txtTipo.WinConsultaBeforeShow += (e) => e.IsMoveNextFocusOnCloseWindow = false;

            txtJuros.SetDataColumn(() => fornecedor.Juros);

            chkInativo.SetDataColumn(() => fornecedor.Inativo);
            chkIsNaoConsiderarReferenciaTendoEan.SetDataColumn(() => fornecedor.IsNaoConsiderarReferenciaTendoEan);
        }

        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            var fornecedor = (FornecedorPessoaFisicaVO)args.EntityInstance;

            // The child controls receive the person's primary key, because addresses, phones,
            // history, financial data and emails belong to the person, not to the supplier.
            cadPessoaEndereco.FatherEntityKeyValuesSerialized = fornecedor.PessoaFisica.Pessoa.PrimaryKey;
            cadPessoaFone.FatherEntityKeyValuesSerialized = fornecedor.PessoaFisica.Pessoa.PrimaryKey;
            cadPessoaHistorico.FatherEntityKeyValuesSerialized = fornecedor.PessoaFisica.Pessoa.PrimaryKey;
            cadPessoaFinanceiro.FatherEntityKeyValuesSerialized = fornecedor.PessoaFisica.Pessoa.PrimaryKey;
            cadPessoaEmail.FatherEntityKeyValuesSerialized = fornecedor.PessoaFisica.Pessoa.PrimaryKey;

            // The supplier Id is passed along so the person control knows which supplier the form
            // is editing.
            cadPessoaFisica.FatherEntityId = fornecedor.Id;
            cadPessoaFisica.FillForm(fornecedor.PessoaFisica);

            UserControlsExtension.SetTextValue(fornecedor, cadPessoaFisica.txtCodigo);

            UserControlsExtension.SetTextValue(fornecedor.Segmento, txtSegmento);
            UserControlsExtension.SetTextValue(fornecedor.Tipo, txtTipo);

            UserControlsExtension.SetTextValue(fornecedor, txtJuros);
            UserControlsExtension.SetCheckValue(fornecedor, chkInativo);
            UserControlsExtension.SetCheckValue(fornecedor, chkIsNaoConsiderarReferenciaTendoEan);
        }

        private void Master_OnManualFillEntity(ManualOperationEventArgs args)
        {
            var fornecedor = (FornecedorPessoaFisicaVO)args.EntityInstance;
            // On insert there is no loaded person graph yet, so an empty PessoaFisicaVO with an
            // empty PessoaVO is created for FillEntity to populate; on other operations the loaded
            // one is reused.
            if (args.Operation.Equals(Veltatec.Data.Framework.Enum.Operation.Insert))
            {
                fornecedor.PessoaFisica = new PessoaFisicaVO() { Pessoa = new PessoaVO() };
            }
            fornecedor.PessoaFisica = cadPessoaFisica.FillEntity(args.EntityManager, fornecedor.PessoaFisica, args.Operation);

            UserControlsExtension.SetEntityValue(fornecedor, txtSegmento);
            UserControlsExtension.SetEntityValue(fornecedor, txtTipo);
            UserControlsExtension.SetEntityValue(fornecedor, txtJuros);
            UserControlsExtension.SetEntityValue(fornecedor, chkInativo);
            UserControlsExtension.SetEntityValue(fornecedor, chkIsNaoConsiderarReferenciaTendoEan);

            // The supplier is saved and the operation marked successful before the conversion log
            // is updated.
            args.EntityManager.Save(fornecedor);
            args.IsOperationOk = true;

            // A failed conversion log update only shows a message; it neither undoes the save nor
            // clears IsOperationOk.
            if (!ConversaoBusiness.PessoaEditada(args.EntityManager, fornecedor.PessoaFisica.Pessoa, PageUtils.GetUsuarioLogado(this.Page)))
            {
                ControlUtils.ShowMessageBox("Log de conversão não atualizado!");
            }
        }

        /// <summary>
        /// Checks stop at the first failure: person form, then default address, then default phone;
        /// each failure cancels the save.
        /// </summary>
        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            var validationArgs = new SpecificValidationEventArgs();
            validationArgs.TabPanel = tabFornecedor;
            // Tab 0 is activated before the person control validates.
            validationArgs.TabPanel.ActiveTabIndex = 0;
            if (!cadPessoaFisica.ValidateForm(validationArgs))
            {
                args.IsCanceled = true;
                return;
            }

            // HasEnderecoPadrao is called even when the address is not required; its result is
            // only used when enderecoObrigatorio is true.
            var hasPessoaEnderecoResult = cadPessoaEndereco.HasEnderecoPadrao();
            if (enderecoObrigatorio)
            {
                if (!hasPessoaEnderecoResult.Success)
                {
                    var notification = new UI.Validation.ValidationNotification();
                    notification.Message = hasPessoaEnderecoResult.Message;
                    notification.ShowMassage = true;
                    notification.Bottom = -60;
                    ControlUtils.ShowNotificationError(notification);
                    // Switches to the tab index reported by the result and hands the panel back to
                    // the master, presumably so the user sees the missing address.
                    tabFornecedor.ActiveTabIndex = hasPessoaEnderecoResult.TabIndex;
                    Master.MainTabPanel = tabFornecedor;
                    args.IsCanceled = true;
                    return;
                }
            }

            // Same pattern as the address check, using the phone control's result and its tab
            // index.
            var hasPessoaFoneResult = cadPessoaFone.HasFonePadrao();
            if (telefoneObrigatorio)
            {
                if (!hasPessoaFoneResult.Success)
                {
                    var notification = new UI.Validation.ValidationNotification();
                    notification.Message = hasPessoaFoneResult.Message;
                    notification.ShowMassage = true;
                    notification.Bottom = -60;
                    ControlUtils.ShowNotificationError(notification);
                    tabFornecedor.ActiveTabIndex = hasPessoaFoneResult.TabIndex;
                    Master.MainTabPanel = tabFornecedor;
                    args.IsCanceled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Eventos para salvar as Entidades Dependentes do Form sendo Pai
        /// </summary>
        /// <param name="args">Argumentos de Master.OnSaveEntityDependences</param>
        private void Master_SaveEntityDependences(EntityDependencesEventArgs args)
        {
            // FatherEntity is the supplier saved in Master_OnManualFillEntity, so its
            // PessoaFisica.Pessoa is expected to be populated here.
            var fornecedor = (FornecedorPessoaFisicaVO)args.FatherEntity;
            var pessoa = fornecedor.PessoaFisica.Pessoa;

            // The person's Inativo flag mirrors the supplier's; the Save call names pessoa.Inativo
            // as the property to save.
            pessoa.Inativo = fornecedor.Inativo;
            args.EntityManager.Save(pessoa, () => pessoa.Inativo);

            // Each child control saves its own data against the same person within the shared
            // EntityManager.
            cadPessoaEndereco.SaveEntity(args.EntityManager, pessoa, false);
            cadPessoaFone.SaveEntity(args.EntityManager, pessoa, false);
            cadPessoaHistorico.SaveEntity(args.EntityManager, pessoa, false);
            cadPessoaFinanceiro.SaveEntity(args.EntityManager, pessoa, false);
            cadPessoaEmail.SaveEntity(args.EntityManager, pessoa, false);
            args.IsOperationOk = true;
        }

        #endregion
    }
}
