/*
 * Sets up an editable grid of guarantor records (PessoaAvalistaVO) under a parent person. The
 * inherited Page_Load sets the parent instance before this one sizes the edit window. LoadGrid
 * binds the grid column, the name box and the person lookup to one entity instance, and
 * GetCriteria filters stored rows by the parent's Id.
 */
using System;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa
{
    public class UcCadPessoaAvalista : UcPessoaGridUnpersistentBaseControl
    {
        public PelnoDex.Web.Gui.UserControls.Generic.UcCadGridUnpersistent entityDependenciesGrid;
        protected Ext.Net.CompositeField cpfPessoaAvalista;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtPessoaAvalista;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtPessoaAvalistaNome;

        public override PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.UcGridUnpersistentBase EntityGridUnpersistent
        {
            get { return entityDependenciesGrid.EntityGridUnpersistent; }
        }

        /// <summary>
        /// Selects the rows whose Pessoa has the same Id as the parent, which is read as a
        /// PessoaVO; the new entity only serves as a typed root for the lambda.
        /// </summary>
        public override DetachedCriteria GetCriteria(IEntity fatherEntity)
        {
            PessoaAvalistaVO entity = new PessoaAvalistaVO();
            return EntityUtils.GetCriteria(() => entity.Pessoa.Id == (fatherEntity as PessoaVO).Id);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Fixed size of the row edit window, in pixels.
            entityDependenciesGrid.WinCadastro.Width = 515;
            entityDependenciesGrid.WinCadastro.Height = 140;

        }

        protected override void LoadGrid(PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments.LoadGridEventArgs args)
        {
            PessoaAvalistaVO entity = new PessoaAvalistaVO();
            // Tells the grid that the Pessoa property links each row to its parent entity.
            EntityGridUnpersistent.SetFatherDataColumn(() => entity.Pessoa);

            args.Configure.Title = "Avalista";
            args.Configure.EntityInstance = entity;
            // The guarantor's name is shown in the row body and edited through
            // txtPessoaAvalistaNome.
            PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.Configure, () => entity.PessoaAvalista.NomeRazao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData { Renderer = new Renderer(null) }, txtPessoaAvalistaNome);

            // The lookup fills PessoaAvalista and shows the chosen person's name in
            // txtPessoaAvalistaNome; its search opens the person registration page.
            txtPessoaAvalista.SetDataColumn(() => entity.PessoaAvalista, null);
            txtPessoaAvalista.DefaultTextControl = txtPessoaAvalistaNome;
            txtPessoaAvalista.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            // Clicking the trigger or pressing a special key starts the lookup through the shared
            // handlers.
            txtPessoaAvalista.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtPessoaAvalista.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            txtPessoaAvalista.WinConsultaBeforeShow += new PelnoDex.Web.UI.Entity.Controls.Delegates.WinConsultaBeforeShowEventHandler(txtPessoaAvalista_WinConsultaBeforeShow);
        }

        private void txtPessoaAvalista_WinConsultaBeforeShow(PelnoDex.Web.UI.Entity.Controls.Delegates.Args.WinConsultaBeforeShowEventArgs args)
        {
            // The lookup window opens at 700 by 600, and focus does not move to the next field
            // when it closes.
            args.IsMoveNextFocusOnCloseWindow = false;

            args.Width = 700;
            args.Height = 600;
        }
    }
}
