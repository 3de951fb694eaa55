/*
 * Manages the clients linked to a convênio in a detail grid whose rows stay on the page until the
 * parent is saved. Page_Load sets up the client search field and hooks the popup validation.
 * LoadGrid defines the columns, and GetCriteria selects stored rows by the parent convênio's id.
 * When the popup form is confirmed, ValidateFormFields compares the chosen client with every row
 * already in EntitySerializedCollection and cancels the add on a repeat.
 */
using System;
using System.Linq.Expressions;
using Ext.Net;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Framework.Exceptions;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Validation;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.Arguments;
using Renderer = PelnoDex.Web.UI.Rendering.Renderer;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.CRM
{
	public class UcCadConvenioCliente : UcGridUnpersistentBaseControl
    {
        #region Protected's Variables 
        protected Generic.UcCadGridUnpersistent entityDependenciesGrid;
        protected CompositeField CompositeField1;
        protected PEntitySearchField txtCliente;
        protected PTextBox txtClienteDescricao;
        #endregion

        #region Public's Properties
        public override UcGridUnpersistentBase EntityGridUnpersistent
        {
            get
            {
                return this.entityDependenciesGrid.EntityGridUnpersistent;
            }
        }
        #endregion

        #region Public's Methods
        public override Veltatec.Data.Framework.Criteria.DetachedCriteria GetCriteria(IEntity fatherEntity)
        {
            var entity = new ConvenioClienteVO();
            // The lambda becomes criteria for rows whose Convenio.Id equals the parent's id, so
            // fatherEntity is expected to be a ConvenioVO because the expression casts it.
            return EntityUtils.GetCriteria(
                () => entity.Convenio.Id == ((ConvenioVO)fatherEntity).Id);
        }
        #endregion

        #region Protected's Methods
        protected override void Page_Load(object sender, EventArgs args)
        {
            base.Page_Load(sender, args);

            // An empty ConvenioVO is set as the grid's parent instance on every page load.
            EntityGridUnpersistent.FatherEntityInstance = new ConvenioVO();

            ConvenioClienteVO entity = new ConvenioClienteVO();

            // ValidateFormFields runs when the popup form is confirmed and can reject the data
            // through args.IsCanceled.
            this.entityDependenciesGrid.OnValidateFormFields += ValidateFormFields;
            this.entityDependenciesGrid.WinCadastro.Width = 520;
            this.entityDependenciesGrid.WinCadastro.Height = 150;
            // Binding to entity.Cliente makes the search field read and write the Cliente property
            // of each ConvenioClienteVO row; the instance only serves as the source of the
            // expression.
            txtCliente.SetDataColumn(() => entity.Cliente);
            txtCliente.DefaultTextControl = txtClienteDescricao;
            txtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
            // Both the trigger button and special keys open the lookup through the shared
            // extension handlers.
            txtCliente.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtCliente.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
        }

        /// <summary>
        /// Método Responsável por validar se já existe o código de cliente selecionado
        /// </summary>
        /// <param name="args"></param>
        private void ValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            //Entidade selecionada
            ClienteVO clienteSel = txtCliente.GetEntity<ClienteVO>();

            // The loop does not stop at a match, and once IsCanceled is set nothing resets it. For
            // example, with rows for client ids 5 and 8, choosing 8 cancels the add while choosing
            // 3 passes.
            for (int i = 0; i < this.EntitySerializedCollection.Count; i++)
            {
                var entitySerializable = this.EntitySerializedCollection[i];
                ConvenioClienteVO endereco = new ConvenioClienteVO();
                // The client id is read as a double and compared with the selected entity's id; a
                // popup with no client selected leaves clienteSel null and the comparison is skipped.
                double idCliente = entitySerializable.GetField<double>(() => endereco.Cliente.Id);
                
                //verificando se o cliente já foi selecionado
                if (clienteSel != null && idCliente == clienteSel.Id)
                {
                    // Setting IsCanceled rejects the form data, so the duplicate client is not
                    // added to the rows.
                    args.IsCanceled = true;
                    ControlUtils.ShowNotificationError(new ValidationNotification()
                    {
                        Message = "Cliente já selecionado."
                    });
                }
            }
        }

        /// <summary>
        /// Método responsável por definir template de colunas e sobrepor propriedades da grid, fonte de dados e etc...
        /// </summary>
        protected override void LoadGrid(LoadGridEventArgs args)
        {
            //Entidades Padrão
            var entity = new ConvenioClienteVO();

            args.Configure.Title = "Cliente";
            args.Configure.EntityInstance = entity;

            // Adicionando a coluna *pai* cabeçalho do cadastro
            this.EntityGridUnpersistent.SetFatherDataColumn(() => entity.Convenio);
            // The (string)null cast selects the string overload of the Renderer constructor. This
            // Código column shows Cliente.Id and has no form control bound.
            ControlUtils.AddColumn(args.Configure, () => entity.Cliente.Id, new RowBodyColumnMetaData() { Header = "Código", Renderer = new Renderer((string)null) }, null);
            // Only this column is tied to a form control: txtClienteDescricao, which shows the
            // chosen client's name.
            ControlUtils.AddColumn(args.Configure, () => entity.Cliente, new RowBodyColumnMetaData() { Header = "Nome/Razão", Renderer = new Renderer((string)null) }, this.txtClienteDescricao);
            // Lazy is set only on this column, which reaches one step further, through
            // Cliente.Pessoa.
            ControlUtils.AddColumn(args.Configure, () => entity.Cliente.Pessoa.ApelidoFantasia, new RowBodyColumnMetaData() { Header = "Apelido/Fantasia", Renderer = new Renderer((string)null), Lazy = true }, null);
        }
        #endregion
    }
}
