/*
 * Lets the user attach customer routes to a price table through an unpersisted child grid with a
 * route lookup in its entry window. Page_Load configures the lookup and hooks ValidateFormFields
 * into the grid's form validation. LoadGrid defines the columns and the parent link, and
 * GetCriteria limits the loaded rows to the given price table. ValidateFormFields keeps the same
 * route from being added twice.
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
    public partial class UcCadTabelaPrecoRota : UcTabelaPrecoGridUnpersistentBaseControl {

        #region Protected members

        /// <summary>
        /// The base load runs first. The TabelaPrecoRotaVO instance only serves as the target of
        /// the lambda that names the Rota column.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs args) {
            base.Page_Load(sender, args);

            var entity = new TabelaPrecoRotaVO();
            this.entityDependenciesGrid.OnValidateFormFields += this.ValidateFormFields;

            // Sizes the entry window to 520 by 150.
            this.entityDependenciesGrid.WinCadastro.Width = 520;
            this.entityDependenciesGrid.WinCadastro.Height = 150;

            this.txtRota.SetDataColumn(() => entity.Rota);
            this.txtRota.DefaultTextControl = this.txtRotaDescricao;
            // Sets the lookup page for routes. Trigger clicks and special keys are both sent to
            // the shared lookup handlers.
            this.txtRota.ConsultaUrl = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteRota.aspx";
            this.txtRota.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtRota.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
        }

        /// <summary>
        /// Checks the chosen route's Id against the Rota.Id of every serialized row in the grid.
        /// Any match sets IsCanceled and shows the notification, and an empty grid lets the row
        /// through. Example: with routes 4 and 9 listed, picking route 9 is canceled. The loop has
        /// no break, so each matching row repeats the notice.
        /// </summary>
        private void ValidateFormFields(ValidateFormFieldsEventArgs args) {
            var rota = this.txtRota.GetEntity<ClienteRotaVO>();

            for (var i = 0; i < this.EntitySerializedCollection.Count; i++) {
                var serializable = this.EntitySerializedCollection[i];
                var endereco = new TabelaPrecoRotaVO();
                if (serializable.GetField<double>(() => endereco.Rota.Id) == rota.Id) {
                    args.IsCanceled = true;
                    ControlUtils.ShowNotificationError(new ValidationNotification { Message = "Rota já selecionada." });
                }
            }
        }

        #endregion

        #region Overridden members

        public override UcGridUnpersistentBase EntityGridUnpersistent { 
            get { return this.entityDependenciesGrid.EntityGridUnpersistent; } 
        }

        /// <summary>
        /// Returns the criteria for TabelaPrecoRotaVO rows whose TabelaPreco.Id equals the parent's
        /// Id. A fatherEntity that is not a TabelaPrecoVO throws InvalidCastException at the cast.
        /// </summary>
        public override DetachedCriteria GetCriteria(IEntity fatherEntity) {
            var entity = new TabelaPrecoRotaVO();
            return EntityUtils.GetCriteria(() => entity.TabelaPreco.Id == ((TabelaPrecoVO)fatherEntity).Id);
        }

        /// <summary>
        /// Sets the title and row type, and marks TabelaPreco as the property that refers to the
        /// parent table.
        /// </summary>
        protected override void LoadGrid(LoadGridEventArgs args) {
            var entity = new TabelaPrecoRotaVO();

            args.Configure.Title = "Rota";
            args.Configure.EntityInstance = entity;
            EntityGridUnpersistent.SetFatherDataColumn(() => entity.TabelaPreco);

            // Shows the route Id under Código. The following column shows the route under
            // Descrição, bound to txtRotaDescricao.
            ControlUtils.AddColumn(args.Configure, () => entity.Rota.Id,
                new RowBodyColumnMetaData { Header = "Código", Renderer = new Renderer() });
            ControlUtils.AddColumn(args.Configure, () => entity.Rota,
                new RowBodyColumnMetaData { Header = "Descrição", Renderer = new Renderer() },
                this.txtRotaDescricao);
        }

        #endregion
    }
}
