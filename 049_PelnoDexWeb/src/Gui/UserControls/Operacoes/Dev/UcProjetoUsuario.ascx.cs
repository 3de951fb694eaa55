/*
 * Lists the users linked to a project in an unpersisted detail grid that sits under the parent
 * project form. GetCriteria picks out the rows of the parent project. LoadGrid lays out the
 * columns and binds the login and notification columns to the popup form's controls. Page_Load
 * sets up the user lookup field and hooks ValidateFormFields, which refuses to add a user who is
 * already among the grid's serialized rows.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Validation;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Gui.UserControls.Operacoes.Dev
{
    public class UcProjetoUsuario : Cadastros.Pessoa.UcTabelaPrecoGridUnpersistentBaseControl
    {
        #region Controls
        protected PelnoDex.Web.Gui.UserControls.Generic.UcCadGridUnpersistent entityDependenciesGrid;
        protected Ext.Net.CompositeField CompositeField1;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtUsuario;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtUsuarioDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsReceberNotificacoes;
        #endregion

        #region AfterCreateChildControls
        /// <summary>
        /// Returns the grid held inside entityDependenciesGrid, so every base-class call through
        /// this property works on that nested control.
        /// </summary>
        public override PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.UcGridUnpersistentBase EntityGridUnpersistent
        {
            get
            {
                return this.entityDependenciesGrid.EntityGridUnpersistent;
            }
        }

        /// <summary>
        /// fatherEntity is used as a ProjetoVO, and the criteria matches ProjetoUsuarioVO rows
        /// whose Projeto.Id equals the parent's Id.
        /// </summary>
        public override DetachedCriteria GetCriteria(IEntity fatherEntity)
        {
            // The instance is used only inside the expression, where it names the property path to
            // filter on.
            ProjetoUsuarioVO entity = new ProjetoUsuarioVO();
            DetachedCriteria criteria = EntityUtils.GetCriteria(
                () => entity.Projeto.Id == ((ProjetoVO)fatherEntity).Id
                );

            return criteria;
        }

        protected override void Page_Load(object sender, EventArgs args)
        {
            base.Page_Load(sender, args);

            ProjetoUsuarioVO entity = new ProjetoUsuarioVO();

            // Page_Load runs on each request, so the handler is attached again each time, before
            // the popup form can be saved.
            this.entityDependenciesGrid.OnValidateFormFields += ValidateFormFields;

            // Fixes the size of the popup window that is used to add or edit a row.
            this.entityDependenciesGrid.WinCadastro.Width = 520;
            this.entityDependenciesGrid.WinCadastro.Height = 180;

            #region Usuario
            this.txtUsuario.SetDataColumn(() => entity.Usuario);
            // The chosen user's text is shown in txtUsuarioDescricao, the same control that fills
            // the Login column in LoadGrid.
            this.txtUsuario.DefaultTextControl = this.txtUsuarioDescricao;
            this.txtUsuario.ConsultaUrl = "~/Cadastros/Seguranca/FrmCad_Usuario.aspx";
            ((Ext.Net.TriggerField)this.txtUsuario).DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            ((Ext.Net.FieldDirectEvents)((Ext.Net.TriggerField)this.txtUsuario).DirectEvents).SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            #endregion
        }

        private void ValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            var usuario = this.txtUsuario.GetEntity<UsuarioVO>();
            // Only inclusions are checked, and an edit saves without this comparison.
            if (args.OperacaoTipo == OperacaoTipoEnum.Incluir)
            {
                for (int i = 0; i < this.EntitySerializedCollection.Count; i++)
                {
                    var itemSerializado = this.EntitySerializedCollection[i];

                    // Reads each serialized row's Usuario.Id as a double and compares it with the
                    // selected user's Id. For example, with rows for users 3 and 7, choosing user
                    // 7 cancels the inclusion.
                    if (itemSerializado.GetField<double>(() => (new ProjetoUsuarioVO()).Usuario.Id) == usuario.Id)
                    {
                        // The loop does not break, so each matching row sets the cancel flag and
                        // shows its own error.
                        args.IsCanceled = true;
                        ControlUtils.ShowNotificationError(new ValidationNotification { Message = "Usuário já selecionado." });
                    }
                }
            }
        }

        protected override void LoadGrid(LoadGridEventArgs args)
        {
            ProjetoUsuarioVO entity = new ProjetoUsuarioVO();

            args.Configure.Title = "Usuário";
            args.Configure.EntityInstance = entity;

            // Ties each row's Projeto to the parent project.
            this.EntityGridUnpersistent.SetFatherDataColumn(() => entity.Projeto);
            // The Código column has no form control (null), so it is display-only, while the Login
            // column takes its text from txtUsuarioDescricao.
            ControlUtils.AddColumn(args.Configure, () => entity.Usuario.Id, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData() { Header = "Código", Renderer = new PelnoDex.Web.UI.Rendering.Renderer() }, null);
            ControlUtils.AddColumn(args.Configure, () => entity.Usuario, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData() { Header = "Login", Renderer = new PelnoDex.Web.UI.Rendering.Renderer() }, this.txtUsuarioDescricao);
            // The flag is shown through BooleanRendererPtBr and is edited with
            // chkIsReceberNotificacoes.
            ControlUtils.AddColumn(args.Configure, () => entity.IsReceberNotificacoes, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData() { Header = "Receber Notificações?", Renderer = new PelnoDex.Web.UI.Rendering.BooleanRendererPtBr() }, this.chkIsReceberNotificacoes);
        }
        #endregion
    }
}
