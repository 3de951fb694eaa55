/*
 * Lets the user attach payment forms to a price table through an unpersisted child grid, whose
 * entry window holds a lookup field and its description box. Page_Load wires the lookup and hooks
 * ValidateFormFields into the grid's form validation. LoadGrid defines the grid's title, columns
 * and link to the parent table, and GetCriteria selects the child rows that belong to a given
 * price table. Before a new row is accepted, ValidateFormFields checks the chosen payment form
 * against the rows already in the grid and cancels on a repeat.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ext.Net;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Validation;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.Gui.UserControls.Generic;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Produtos {
    public partial class UcCadTabelaPrecoFormaPagamento : UcTabelaPrecoGridUnpersistentBaseControl {

        #region Protected members

        /// <summary>
        /// Runs the base load first, then subscribes the duplicate check and sets up the lookup.
        /// The TabelaPrecoFormaPagamentoVO instance only serves as the target of the lambdas that
        /// name its properties.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs args) {
            base.Page_Load(sender, args);

            var entity = new TabelaPrecoFormaPagamentoVO();
            this.entityDependenciesGrid.OnValidateFormFields += this.ValidateFormFields;

            // Sizes the entry window that holds the lookup field to 570 wide and 150 high.
            this.entityDependenciesGrid.WinCadastro.Width = 570;
            this.entityDependenciesGrid.WinCadastro.Height = 150;

            var formaPagamento = new FinanceiroFormaPagamentoVO();
            this.txtFormaPagamento.SetDataColumn(() => entity.FormaPagamento);
            this.txtFormaPagamento.DefaultTextControl = this.txtFormaPagamentoDescricao;
            // The pre-filter pairs the payment form's IsInativo column with false, so lookups are
            // restricted by that flag. A separate FinanceiroFormaPagamentoVO instance gives the
            // lambda its target.
            this.txtFormaPagamento.AddPreFilter(() => formaPagamento.IsInativo, false);
            this.txtFormaPagamento.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroFormaPagamento.aspx";
            // Trigger clicks and special keys in the field are both routed to the shared lookup
            // handlers in UserControlsExtension.
            this.txtFormaPagamento.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtFormaPagamento.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
        }

        /// <summary>
        /// Walks every serialized row in the grid and cancels the submission when a row already
        /// holds the selected payment form's Id. An empty grid cancels nothing. Example: if the
        /// rows hold Ids 3 and 7 and the chosen form has Id 7, IsCanceled is set and the
        /// notification appears. The loop has no break, so each matching row raises the notice
        /// again.
        /// </summary>
        private void ValidateFormFields(ValidateFormFieldsEventArgs args) {
            var formaPagamento = this.txtFormaPagamento.GetEntity<FinanceiroFormaPagamentoVO>();

            for (var i = 0; i < this.EntitySerializedCollection.Count; i++) {
                var serializable = this.EntitySerializedCollection[i];
                var fatherEntity = new TabelaPrecoFormaPagamentoVO();
                // Reads the row's FormaPagamento.Id back as a double and compares it with the Id
                // of the entity returned by the lookup.
                if (serializable.GetField<double>(() => fatherEntity.FormaPagamento.Id) == formaPagamento.Id) {
                    args.IsCanceled = true;
                    ControlUtils.ShowNotificationError(new ValidationNotification { Message = "Forma de Pagamento já selecionada." });
                }
            }
        }

        #endregion

        #region Overridden members

        public override UcGridUnpersistentBase EntityGridUnpersistent { 
            get { return this.entityDependenciesGrid.EntityGridUnpersistent; } 
        }

        /// <summary>
        /// Builds the criteria that load this grid's rows, namely the child records whose
        /// TabelaPreco.Id equals the parent's Id. The cast requires fatherEntity to be a
        /// TabelaPrecoVO; any other type throws InvalidCastException.
        /// </summary>
        public override DetachedCriteria GetCriteria(IEntity fatherEntity) {
            var entity = new TabelaPrecoFormaPagamentoVO();
            return EntityUtils.GetCriteria(() => entity.TabelaPreco.Id == ((TabelaPrecoVO)fatherEntity).Id);
        }

        protected override void LoadGrid(LoadGridEventArgs args) {
            var entity = new TabelaPrecoFormaPagamentoVO();

            args.Configure.Title = "Forma de Pagamento";
            args.Configure.EntityInstance = entity;
            // Marks TabelaPreco as the property that links each row to the parent price table.
            EntityGridUnpersistent.SetFatherDataColumn(() => entity.TabelaPreco);

            ControlUtils.AddColumn(args.Configure, () => entity.FormaPagamento.Id,
                new RowBodyColumnMetaData { Header = "Código", Renderer = new Renderer() });
            // The second column shows the payment form itself under Descrição and is bound to the
            // entry window's description text box.
            ControlUtils.AddColumn(args.Configure, () => entity.FormaPagamento,
                new RowBodyColumnMetaData { Header = "Descrição", Renderer = new Renderer() },
                this.txtFormaPagamentoDescricao);
        }

        #endregion
    }
}
