/*
 * Lets the user attach users to a price table through an unpersisted child grid whose entry window
 * holds a user lookup. Page_Load configures that lookup and subscribes ValidateFormFields to the
 * grid's form validation. LoadGrid lays out the columns and the link to the parent table, and
 * GetCriteria restricts the loaded rows to one price table. ValidateFormFields refuses a user who
 * is already in the grid.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ext.Net;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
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
    public partial class UcCadTabelaPrecoUsuario : UcTabelaPrecoGridUnpersistentBaseControl {

        #region Protected members

        /// <summary>
        /// Calls the base load first. The TabelaPrecoUsuarioVO instance only serves as the target
        /// of the lambda that names the Usuario column.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs args) {
            base.Page_Load(sender, args);

            var entity = new TabelaPrecoUsuarioVO();
            this.entityDependenciesGrid.OnValidateFormFields += this.ValidateFormFields;

            // Sizes the entry window to 520 wide and 150 high.
            this.entityDependenciesGrid.WinCadastro.Width = 520;
            this.entityDependenciesGrid.WinCadastro.Height = 150;

            this.txtUsuario.SetDataColumn(() => entity.Usuario);
            this.txtUsuario.DefaultTextControl = this.txtUsuarioDescricao;
            // Points the lookup at the user registration page. Trigger clicks and special keys
            // both go to the shared lookup handlers.
            this.txtUsuario.ConsultaUrl = "~/Cadastros/Seguranca/FrmCad_Usuario.aspx";
            this.txtUsuario.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtUsuario.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
        }

        /// <summary>
        /// Compares the selected UsuarioVO's Id with the Usuario.Id stored in each serialized row.
        /// A match cancels the submission and shows the notification; an empty grid never cancels.
        /// Example: with users 1 and 6 listed, choosing user 6 is rejected. Because the loop does
        /// not break, each matching row shows the notice again.
        /// </summary>
        private void ValidateFormFields(ValidateFormFieldsEventArgs args) {
            var usuario = this.txtUsuario.GetEntity<UsuarioVO>();

            for (var i = 0; i < this.EntitySerializedCollection.Count; i++) {
                var serializable = this.EntitySerializedCollection[i];
                var endereco = new TabelaPrecoUsuarioVO();
                if (serializable.GetField<double>(() => endereco.Usuario.Id) == usuario.Id) {
                    args.IsCanceled = true;
                    ControlUtils.ShowNotificationError(new ValidationNotification { Message = "Usuário já selecionado." });
                }
            }
        }

        #endregion

        #region Overridden members

        public override UcGridUnpersistentBase EntityGridUnpersistent { 
            get { return this.entityDependenciesGrid.EntityGridUnpersistent; } 
        }

        /// <summary>
        /// Builds the criteria for TabelaPrecoUsuarioVO rows whose TabelaPreco.Id equals the
        /// parent's Id. fatherEntity must be a TabelaPrecoVO, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public override DetachedCriteria GetCriteria(IEntity fatherEntity) {
            var entity = new TabelaPrecoUsuarioVO();
            return EntityUtils.GetCriteria(() => entity.TabelaPreco.Id == ((TabelaPrecoVO)fatherEntity).Id);
        }

        /// <summary>
        /// Sets the grid title and row type, then links the TabelaPreco property to the parent
        /// table.
        /// </summary>
        protected override void LoadGrid(LoadGridEventArgs args) {
            var entity = new TabelaPrecoUsuarioVO();

            args.Configure.Title = "Usuário";
            args.Configure.EntityInstance = entity;
            EntityGridUnpersistent.SetFatherDataColumn(() => entity.TabelaPreco);

            // Shows the user Id under Código. The next column shows the user under the header
            // Login rather than Descrição, bound to txtUsuarioDescricao.
            ControlUtils.AddColumn(args.Configure, () => entity.Usuario.Id,
                new RowBodyColumnMetaData { Header = "Código", Renderer = new Renderer() });
            ControlUtils.AddColumn(args.Configure, () => entity.Usuario,
                new RowBodyColumnMetaData { Header = "Login", Renderer = new Renderer() },
                this.txtUsuarioDescricao);
        }

        #endregion
    }
}
