/*
 * Edits the list of clients linked to a price table, one TabelaPrecoClienteVO per grid line under
 * the father TabelaPrecoVO. Page_Load wires validation, sizes the edit window and sets up the
 * client search field. LoadGrid defines the columns, and validation cancels adding a client
 * already in the list.
 */
using System;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using Ext.Net;
using PelnoDex.Business;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa;
using PelnoDex.Web.Gui.UserControls.Generic;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Validation;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Produtos
{
    /// <summary>
    /// Lines stay in the serialized grid collection until the base class saves them under the price
    /// table.
    /// </summary>
    public class UcCadTabelaPrecoCliente : UcTabelaPrecoGridUnpersistentBaseControl
    {
        protected UcCadGridUnpersistent entityDependenciesGrid;

        protected CompositeField CompositeField1;
        protected PEntitySearchField txtCliente;
        protected PTextBox txtClienteDescricao;

        public override UcGridUnpersistentBase EntityGridUnpersistent
        {
            get { return entityDependenciesGrid.EntityGridUnpersistent; }
        }

        /// <summary>
        /// Selects the lines whose TabelaPreco.Id equals the father's Id; fatherEntity must be a
        /// TabelaPrecoVO, or the cast throws.
        /// </summary>
        public override Veltatec.Data.Framework.Criteria.DetachedCriteria GetCriteria(Veltatec.Domain.Contracts.Contracts.IEntity fatherEntity)
        {
            var entity = new TabelaPrecoClienteVO();

            return EntityUtils.GetCriteria(
                () => entity.TabelaPreco.Id == ((TabelaPrecoVO)fatherEntity).Id
            );
        }

        /// <summary>
        /// Runs on every request, postbacks included, since event subscriptions do not carry over
        /// between requests.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs args)
        {
            base.Page_Load(sender, args);

            var entity = new TabelaPrecoClienteVO();

            entityDependenciesGrid.OnValidateFormFields += ValidateFormFields;

            entityDependenciesGrid.WinCadastro.Width = 520;
            entityDependenciesGrid.WinCadastro.Height = 150;

            #region Funcionalidade de consulta de Cliente

            // Binds the search field straight to the Cliente property of the line entity, so the
            // chosen ClienteVO goes into the line.
            txtCliente.SetDataColumn(() => entity.Cliente, null);

            txtCliente.DefaultTextControl = txtClienteDescricao;

            txtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";

            // Search
            txtCliente.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtCliente.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            #endregion
        }

        /// <summary>
        /// Compares the chosen client with every line already in the collection. A match sets
        /// IsCanceled and shows a notification instead of throwing. The loop does not stop at the
        /// first match.
        /// </summary>
        private void ValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            var cliente = txtCliente.GetEntity<ClienteVO>();

            for (var idx = 0; idx < EntitySerializedCollection.Count; idx++)
            {
                var serializable = EntitySerializedCollection[idx];

                var endereco = new TabelaPrecoClienteVO();

                // Ids are read from the serialized lines as double and compared with the chosen
                // client's Id.
                if (serializable.GetField<double>(() => endereco.Cliente.Id) == cliente.Id)
                {
                    args.IsCanceled = true;
                    ControlUtils.ShowNotificationError(new ValidationNotification { Message = "Cliente já selecionado." });
                }
            }
        }

        /// <summary>
        /// Column order here is the field order of the grid records.
        /// </summary>
        protected override void LoadGrid(LoadGridEventArgs args)
        {
            var entity = new TabelaPrecoClienteVO();
            args.Configure.Title = "Cliente";
            args.Configure.EntityInstance = entity;
            EntityGridUnpersistent.SetFatherDataColumn(() => entity.TabelaPreco);

            ControlUtils.AddColumn(args.Configure, () => entity.Cliente.Id, new RowBodyColumnMetaData { Header = "Código", Renderer = new Renderer() });
            // The name column shows the whole Cliente entity and is tied to the description box of
            // the search field.
            ControlUtils.AddColumn(args.Configure, () => entity.Cliente, new RowBodyColumnMetaData { Header = "Nome/Razão", Renderer = new Renderer() }, txtClienteDescricao);
            // Marked Lazy and tied to no edit control, so the edit form does not fill it.
            ControlUtils.AddColumn(args.Configure, () => entity.Cliente.Pessoa.ApelidoFantasia, new RowBodyColumnMetaData { Header = "Apelido/Fantasia", Renderer = new Renderer(), Lazy = true }, null);
        }
    }
}
