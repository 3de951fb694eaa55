/*
 * Maintains the list of companies attached to a price table, held in serialized rows until the
 * price table is saved. Page_Load sizes the add/edit window, wires the company search field and
 * subscribes ValidateFormFields, which cancels adding a company already in the list. LoadGrid sets
 * the title, the father column TabelaPreco and the displayed columns. GetCriteria filters stored
 * rows by the price table's Id.
 */
using System;
using System.Web.UI.WebControls;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Validation;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Produtos
{
    public class UcCadTabelaPrecoEmpresa : UcTabelaPrecoGridUnpersistentBaseControl
    {
        /// <summary>
        /// Inner generic grid control; EntityGridUnpersistent and the add/edit window come from it.
        /// </summary>
        protected PelnoDex.Web.Gui.UserControls.Generic.UcCadGridUnpersistent entityDependenciesGrid;
        protected Ext.Net.CompositeField CompositeField1;
        protected PEntitySearchField txtEmpresa;
        protected PTextBox txtEmpresaDescricao;

        public override PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.UcGridUnpersistentBase EntityGridUnpersistent
        {
            get
            {
                return this.entityDependenciesGrid.EntityGridUnpersistent;
            }
        }

        public override Veltatec.Data.Framework.Criteria.DetachedCriteria GetCriteria(
            Veltatec.Domain.Contracts.Contracts.IEntity fatherEntity)
        {
            TabelaPrecoEmpresaVO entity1 = new TabelaPrecoEmpresaVO();
            // Selects rows whose TabelaPreco.Id equals the father's Id; fatherEntity is cast to
            // TabelaPrecoVO inside the expression.
            return Veltatec.Data.Utils.EntityUtils.GetCriteria(() => entity1.TabelaPreco.Id == ((TabelaPrecoVO)fatherEntity).Id);
        }

        protected override void Page_Load(object sender, EventArgs args)
        {
            base.Page_Load(sender, args);
            TabelaPrecoEmpresaVO entity = new TabelaPrecoEmpresaVO();
            // The handler can cancel the form submission by setting IsCanceled on its arguments.
            this.entityDependenciesGrid.OnValidateFormFields += new Delegates.ValidateFormFieldsEventHandler(this.ValidateFormFields);
            this.entityDependenciesGrid.WinCadastro.Width = Unit.Pixel(520);
            this.entityDependenciesGrid.WinCadastro.Height = Unit.Pixel(150);
            // Binds the search field to entity.Empresa, shows the description in
            // txtEmpresaDescricao and wires the shared lookup handlers for trigger click and
            // special keys.
            this.txtEmpresa.SetDataColumn(() => entity.Empresa, null);
            this.txtEmpresa.DefaultTextControl = this.txtEmpresaDescricao;
            this.txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            this.txtEmpresa.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtEmpresa.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
        }

        /// <summary>
        /// Compares the selected company's Id with the Empresa.Id stored in each serialized row.
        /// For example, selecting Id 7 while a row holds 7 cancels the submission and shows
        /// "Empresa já selecionada."; one notification is shown for each matching row.
        /// </summary>
        private void ValidateFormFields(PelnoDex.Web.Arguments.ValidateFormFieldsEventArgs args)
        {
            PelnoDex.Domain.Entities.Cadastro.Tabelas.EmpresaVO componentValue = this.txtEmpresa.GetEntity<PelnoDex.Domain.Entities.Cadastro.Tabelas.EmpresaVO>();
            for (int index = 0; index < this.EntitySerializedCollection.Count; ++index)
            {
                Veltatec.Serialization.Serializable.EntitySerializableObject entitySerializableObject
                    = this.EntitySerializedCollection[index];
                // The instance only names the Empresa.Id field for GetField.
                PelnoDex.Domain.Entities.Cadastro.Produto.TabelaPrecoEmpresaVO endereco = new TabelaPrecoEmpresaVO();
                double empresaId = entitySerializableObject.GetField<double>(() => endereco.Empresa.Id);
                double? id = componentValue.Id;
                // The HasValue test means a company without an Id never matches, even against a
                // stored 0.
                if (empresaId == id.GetValueOrDefault() && id.HasValue)
                {
                    args.IsCanceled = true;
                    ControlUtils.ShowNotificationError(new ValidationNotification()
                    {
                        Message = "Empresa já selecionada."
                    });
                }
            }
        }

        protected override void LoadGrid(PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments.LoadGridEventArgs args)
        {
            TabelaPrecoEmpresaVO entity = new TabelaPrecoEmpresaVO();
            args.Configure.Title = "Empresa";
            args.Configure.EntityInstance = (Veltatec.Domain.Contracts.Contracts.IEntity)entity;
            // TabelaPreco is the column that links each row to its father price table.
            this.EntityGridUnpersistent.SetFatherDataColumn(() => (object)entity.TabelaPreco);
            // Código column shows Empresa.Id and has no form control bound to it.
            ControlUtils.AddColumn(args.Configure, () => entity.Empresa.Id, (PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData)new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData()
            {
                Header = "Código",
                Renderer = new PelnoDex.Web.UI.Rendering.Renderer((string)null)
            }, (IEntityControl)null);
            // Empresa column, filled in the form through txtEmpresaDescricao.
            ControlUtils.AddColumn(args.Configure, () => entity.Empresa, (PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData)new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData()
            {
                Header = "Empresa",
                Renderer = new PelnoDex.Web.UI.Rendering.Renderer((string)null)
            }, (IEntityControl)this.txtEmpresaDescricao);
            // Hidden lazy column for the Pessoa of the company's PessoaJuridica.
            ControlUtils.AddColumn(args.Configure, () => entity.Empresa.PessoaJuridica.Pessoa, (PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData)new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData()
            {
                Renderer = new PelnoDex.Web.UI.Rendering.Renderer((string)null),
                Hidden = true,
                Lazy = true
            }, (IEntityControl)null);
        }
    }
}
