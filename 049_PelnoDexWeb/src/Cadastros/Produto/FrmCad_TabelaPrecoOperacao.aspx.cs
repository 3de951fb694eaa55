/*
 * Edits one TabelaPrecoVO together with six child lists (companies, users, payment forms, regions,
 * routes, clients) by handling events raised by the WMCadastroOperacao master. Page_Load
 * subscribes the handlers and gives every child control the same master. The load handler switches
 * the master to manual fill and manual save. The manual handlers then copy values between the
 * entity and the controls and hand the entity's key to the children. Validation blocks saving
 * while the company list is empty, and the child lists are saved through the same EntityManager in
 * their own handler.
 */
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.UserControls.Cadastros.Produtos;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using System;

namespace PelnoDex.Web.Cadastros.Produto
{
    /// <summary>
    /// Summary description for Tabela de Preco
    /// </summary>
    public class FrmCad_TabelaPrecoOperacao : WPGenerica
    {
        protected Ext.Net.BorderLayout layoutPrincipal;
        protected PTabPanel tabTabelaPreco;
        protected PPanel pnlTabelaPreco;
        protected PTextBox txtCodigo;
        protected PTextBox txtDescricao;
        /// <summary>
        /// Each percentage text box is paired with a check box that is bound in Master_OnFrmLoad to
        /// the matching IsAtualizar...AoFormarPreco flag.
        /// </summary>
        protected PTextBox txtCustoFuncional;
        protected PCheckBox checkBoxAtualizarCustoFuncionalPercentualAoFormarPreco;
        protected PTextBox txtComissao;
        protected PCheckBox checkBoxAtualizarComissaoPercentualAoFormarPreco;
        protected PTextBox txtLucroPercentual;
        protected PCheckBox checkBoxAtualizarLucroPercentualAoFormarPreco;
        protected PCheckBox chkIsManterLucroFaturarTodos;
        protected PCheckBox chkIsNaoPermiteDesconto;
        protected PPanel pnlEmpresa;
        /// <summary>
        /// Each child user control edits one list tied to the price table. It gets the master in
        /// Page_Load and the parent key in Master_OnManualFillForm, and it is saved in
        /// Master_SaveEntityDependences.
        /// </summary>
        protected UcCadTabelaPrecoEmpresa cadTabelaPrecoEmpresa;
        protected PPanel pnlUsuario;
        protected UcCadTabelaPrecoUsuario cadTabelaPrecoUsuario;
        protected PPanel pnlFormaPagamento;
        protected UcCadTabelaPrecoFormaPagamento cadTabelaPrecoFormaPagamento;
        protected PPanel pnlRegiao;
        protected UcCadTabelaPrecoRegiao cadTabelaPrecoRegiao;
        protected PPanel pnlRota;
        protected UcCadTabelaPrecoRota cadTabelaPrecoRota;
        protected PPanel pnlCliente;
        protected UcCadTabelaPrecoCliente cadTabelaPrecoCliente;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Subscriptions are made on every request because each postback builds a new page
            // object, and handlers attached earlier do not carry over.
            this.Master.OnFrmLoad += new FrmLoadEventHandler(this.Master_OnFrmLoad);
            this.Master.OnSaveEntityDependences += new EntityDependencesEventHandler(this.Master_SaveEntityDependences);
            this.Master.OnManualFillForm += new ManualOperationEventHandler(this.Master_OnManualFillForm);
            this.Master.OnValidateFormFields += new ValidateFormFieldsEventHandler(this.Master_OnValidateFormFields);
            this.Master.OnManualSaveEntity += new ManualOperationEventHandler(this.Master_OnManualSaveEntity);

            // All six child controls receive the same master instance that this page subscribes
            // to.
            this.cadTabelaPrecoEmpresa.Master = this.Master;
            this.cadTabelaPrecoUsuario.Master = this.Master;
            this.cadTabelaPrecoFormaPagamento.Master = this.Master;
            this.cadTabelaPrecoRegiao.Master = this.Master;
            this.cadTabelaPrecoRota.Master = this.Master;
            this.cadTabelaPrecoCliente.Master = this.Master;

            // This is the same tab panel that the validation handler points to when it reports a
            // missing company.
            this.Master.MainTabPanel = tabTabelaPreco;
        }

        #region Master Events

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // With automatic fill off and manual save on, the master relies on
            // Master_OnManualFillForm and Master_OnManualSaveEntity to move the values.
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;

            // This instance only lets the lambdas below name TabelaPrecoVO properties, binding
            // each control to one column.
            var tabelaPreco = new TabelaPrecoVO();

            this.txtCodigo.SetDataColumn(() => tabelaPreco.Id, null);
            this.txtDescricao.SetDataColumn(() => tabelaPreco.Descricao, null);
            this.txtCustoFuncional.SetDataColumn(() => tabelaPreco.CustoFuncionalPercentual, null);
            this.checkBoxAtualizarCustoFuncionalPercentualAoFormarPreco.SetDataColumn(() => tabelaPreco.IsAtualizarCustoFuncionalPercentualAoFormarPreco, null);
            this.txtComissao.SetDataColumn(() => tabelaPreco.ComissaoPercentual, null);
            this.checkBoxAtualizarComissaoPercentualAoFormarPreco.SetDataColumn(() => tabelaPreco.IsAtualizarComissaoPercentualAoFormarPreco, null);
            this.txtLucroPercentual.SetDataColumn(() => tabelaPreco.LucroPercentual, null);
            this.checkBoxAtualizarLucroPercentualAoFormarPreco.SetDataColumn(() => tabelaPreco.IsAtualizarLucroPercentualAoFormarPreco, null);
            this.chkIsManterLucroFaturarTodos.SetDataColumn(() => tabelaPreco.IsManterLucroFaturarTodos, null);
            this.chkIsNaoPermiteDesconto.SetDataColumn(() => tabelaPreco.IsNaoPermiteDesconto, null);
        }

        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            var tabelaPreco = (TabelaPrecoVO)args.EntityInstance;

            // Every child gets the primary key of the loaded price table, so the rows each child
            // edits belong to this record.
            this.cadTabelaPrecoEmpresa.FatherEntityKeyValuesSerialized = tabelaPreco.PrimaryKey;
            this.cadTabelaPrecoUsuario.FatherEntityKeyValuesSerialized = tabelaPreco.PrimaryKey;
            this.cadTabelaPrecoFormaPagamento.FatherEntityKeyValuesSerialized = tabelaPreco.PrimaryKey;
            this.cadTabelaPrecoRegiao.FatherEntityKeyValuesSerialized = tabelaPreco.PrimaryKey; 
            this.cadTabelaPrecoRota.FatherEntityKeyValuesSerialized = tabelaPreco.PrimaryKey;
            this.cadTabelaPrecoCliente.FatherEntityKeyValuesSerialized = tabelaPreco.PrimaryKey;

            // txtCodigo is filled here, but the save handler never reads it back, so Id is
            // display-only on this form.
            tabelaPreco.SetTextValue(this.txtCodigo);
            tabelaPreco.SetTextValue(this.txtDescricao);
            tabelaPreco.SetTextValue(this.txtCustoFuncional);
            tabelaPreco.SetCheckValue(this.checkBoxAtualizarCustoFuncionalPercentualAoFormarPreco);
            tabelaPreco.SetTextValue(this.txtComissao);
            tabelaPreco.SetCheckValue(this.checkBoxAtualizarComissaoPercentualAoFormarPreco);
            tabelaPreco.SetTextValue(this.txtLucroPercentual);
            tabelaPreco.SetCheckValue(this.checkBoxAtualizarLucroPercentualAoFormarPreco);
            tabelaPreco.SetCheckValue(this.chkIsManterLucroFaturarTodos);
            tabelaPreco.SetCheckValue(this.chkIsNaoPermiteDesconto);
        }

        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            var specificEventArgs = new SpecificValidationEventArgs();
            specificEventArgs.TabPanel = tabTabelaPreco;
            specificEventArgs.TabPanel.ActiveTabIndex = 0;

            // Only the company list is mandatory; the other five may be empty. With zero
            // companies, the notification points at pnlEmpresa's tab index and IsCanceled stops
            // the save.
            if (this.cadTabelaPrecoEmpresa.EntitySerializedCollection.Count == 0)
            {
                ControlUtils.ShowNotificationError("É necessário cadastrar uma empresa.", tabTabelaPreco, this.pnlEmpresa.TabIndex);
                args.IsCanceled = true;
                return;
            }
        }

        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            try
            {
                var tabelaPreco = (TabelaPrecoVO)args.EntityInstance;

                // Every bound field except txtCodigo is copied from its control into the entity,
                // so Id keeps the entity's own value.
                tabelaPreco.SetEntityValue(this.txtDescricao);
                tabelaPreco.SetEntityValue(this.txtCustoFuncional);
                tabelaPreco.SetEntityValue(this.checkBoxAtualizarCustoFuncionalPercentualAoFormarPreco);
                tabelaPreco.SetEntityValue(this.txtComissao);
                tabelaPreco.SetEntityValue(this.checkBoxAtualizarComissaoPercentualAoFormarPreco);
                tabelaPreco.SetEntityValue(this.txtLucroPercentual);
                tabelaPreco.SetEntityValue(this.checkBoxAtualizarLucroPercentualAoFormarPreco);
                tabelaPreco.SetEntityValue(this.chkIsManterLucroFaturarTodos);
                tabelaPreco.SetEntityValue(this.chkIsNaoPermiteDesconto);

                // If Save throws, the exception reaches the master with its stack trace kept and
                // IsOperationOk stays unset.
                args.EntityManager.Save(tabelaPreco);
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
                // FatherEntity is the price table saved by the manual save. Each child saves its
                // list through the same EntityManager against it.
                var tabelaPreco = (TabelaPrecoVO)args.FatherEntity;

                // The children are saved in this fixed order. If one throws, the ones after it are
                // not saved and IsOperationOk remains unset.
                this.cadTabelaPrecoEmpresa.SaveEntity(args.EntityManager, tabelaPreco, true);
                this.cadTabelaPrecoUsuario.SaveEntity(args.EntityManager, tabelaPreco, true);
                this.cadTabelaPrecoFormaPagamento.SaveEntity(args.EntityManager, tabelaPreco, true);
                this.cadTabelaPrecoRegiao.SaveEntity(args.EntityManager, tabelaPreco, true);
                this.cadTabelaPrecoRota.SaveEntity(args.EntityManager, tabelaPreco, true);
                this.cadTabelaPrecoCliente.SaveEntity(args.EntityManager, tabelaPreco, true);
                args.IsOperationOk = true;
            }
            catch
            {
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Hides the 'Master' property to return 'WMCadastroOperacao'.
        /// </summary>
        public new WMCadastroOperacao Master
        {
            // Under any master type other than WMCadastroOperacao, this cast throws
            // InvalidCastException. Page_Load would then fail at its first subscription.
            get { return (WMCadastroOperacao)base.Master; }
        }
    }
}
