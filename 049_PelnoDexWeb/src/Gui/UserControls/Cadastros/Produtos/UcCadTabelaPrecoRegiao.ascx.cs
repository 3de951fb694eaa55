/*
 * Lets the user attach customer regions to a price table through an unpersisted child grid whose
 * entry window holds a region lookup. Page_Load sets up that lookup and subscribes
 * ValidateFormFields to the grid's form validation. LoadGrid describes the columns and the link to
 * the parent table, and GetCriteria restricts the loaded rows to one price table.
 * ValidateFormFields rejects a region that is already listed in the grid.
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
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Produtos {
    public partial class UcCadTabelaPrecoRegiao : UcTabelaPrecoGridUnpersistentBaseControl {

        #region Protected members

        /// <summary>
        /// Calls the base load before wiring this control. The new TabelaPrecoRegiaoVO only serves
        /// as the target of the lambda that names the Regiao column.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs args) {
            base.Page_Load(sender, args);

            var entity = new TabelaPrecoRegiaoVO();
            this.entityDependenciesGrid.OnValidateFormFields += this.ValidateFormFields;

            // Sizes the entry window to 520 wide and 150 high.
            this.entityDependenciesGrid.WinCadastro.Width = 520;
            this.entityDependenciesGrid.WinCadastro.Height = 150;

            this.txtRegiao.SetDataColumn(() => entity.Regiao);
            this.txtRegiao.DefaultTextControl = this.txtRegiaoDescricao;
            // Unlike the payment form lookup, this one adds no pre-filter. Trigger clicks and
            // special keys both go to the shared lookup handlers.
            this.txtRegiao.ConsultaUrl = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteRegiao.aspx";
            this.txtRegiao.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtRegiao.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
        }

        /// <summary>
        /// Compares the selected region's Id with the Regiao.Id of every serialized row already in
        /// the grid. On a match it sets IsCanceled and shows a notification; an empty grid never
        /// cancels. Example: with rows for regions 2 and 5, choosing region 5 is rejected. The loop
        /// has no break, so each matching row shows the notice again.
        /// </summary>
        private void ValidateFormFields(ValidateFormFieldsEventArgs args) {
            var regiao = this.txtRegiao.GetEntity<ClienteRegiaoVO>();

            for (var i = 0; i < this.EntitySerializedCollection.Count; i++) {
                var serializable = this.EntitySerializedCollection[i];
                var endereco = new TabelaPrecoRegiaoVO();
                if (serializable.GetField<double>(() => endereco.Regiao.Id) == regiao.Id) {
                    args.IsCanceled = true;
                    ControlUtils.ShowNotificationError(new ValidationNotification { Message = "Região já selecionada." });
                }
            }
        }

        #endregion

        #region Overridden members

        public override UcGridUnpersistentBase EntityGridUnpersistent { 
            get { return this.entityDependenciesGrid.EntityGridUnpersistent; } 
        }

        /// <summary>
        /// Selects the TabelaPrecoRegiaoVO rows whose TabelaPreco.Id matches the parent.
        /// fatherEntity must be a TabelaPrecoVO, or the cast throws InvalidCastException.
        /// </summary>
        public override DetachedCriteria GetCriteria(IEntity fatherEntity) {
            var entity = new TabelaPrecoRegiaoVO();
            return EntityUtils.GetCriteria(() => entity.TabelaPreco.Id == ((TabelaPrecoVO)fatherEntity).Id);
        }

        /// <summary>
        /// Sets the grid title and row type, then ties the TabelaPreco property to the parent
        /// table.
        /// </summary>
        protected override void LoadGrid(LoadGridEventArgs args) {
            var entity = new TabelaPrecoRegiaoVO();

            args.Configure.Title = "Região";
            args.Configure.EntityInstance = entity;
            EntityGridUnpersistent.SetFatherDataColumn(() => entity.TabelaPreco);

            // Shows the region's Id under Código. The next column shows the region under Descrição
            // and is bound to txtRegiaoDescricao.
            ControlUtils.AddColumn(args.Configure, () => entity.Regiao.Id,
                new RowBodyColumnMetaData { Header = "Código", Renderer = new Renderer() });
            ControlUtils.AddColumn(args.Configure, () => entity.Regiao,
                new RowBodyColumnMetaData { Header = "Descrição", Renderer = new Renderer() },
                this.txtRegiaoDescricao);
        }

        #endregion
    }
}
