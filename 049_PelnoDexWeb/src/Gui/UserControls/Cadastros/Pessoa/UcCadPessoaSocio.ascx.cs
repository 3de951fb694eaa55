/*
 * Lets the user attach partners to a person, picking each partner through a lookup field instead
 * of typing its data. LoadGrid binds the search field to PessoaSocio and shows the chosen
 * partner's NomeRazao in a text box that is also the grid column's editor. The search field's
 * trigger click and special-key events run shared handlers from UserControlsExtension, and the
 * lookup window's size and focus behaviour are adjusted just before it opens. Rows link to the
 * parent through Pessoa.Id, as in the other person grids.
 */
using System;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Delegates.Args;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa
{
    public partial class UcCadPessoaSocio : UcPessoaGridUnpersistentBaseControl
    {
        public PelnoDex.Web.Gui.UserControls.Generic.UcCadGridUnpersistent entityDependenciesGrid;
        protected Ext.Net.CompositeField cpfPessoaSocio;
        /// <summary>
        /// Lookup field whose value is the partner entity itself; its text is mirrored in
        /// txtPessoaSocioNome.
        /// </summary>
        protected PEntitySearchField txtPessoaSocio;
        protected PTextBox txtPessoaSocioNome;

        public override PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.UcGridUnpersistentBase
            EntityGridUnpersistent
        { get { return entityDependenciesGrid.EntityGridUnpersistent; } }

        public override Veltatec.Data.Framework.Criteria.DetachedCriteria GetCriteria(
            Veltatec.Domain.Contracts.Contracts.IEntity fatherEntity)
        {
            var entity = new PessoaSocioVO();
            // Matches rows whose Pessoa.Id equals the parent's Id; the cast throws if the parent
            // is not a PessoaVO.
            return EntityUtils.GetCriteria(() => entity.Pessoa.Id == ((PessoaVO)fatherEntity).Id);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            this.entityDependenciesGrid.WinCadastro.Width = 500;
            // Popup size 500 by 140, enough for the single lookup line.
            this.entityDependenciesGrid.WinCadastro.Height = 140;
        }

        protected override void LoadGrid(LoadGridEventArgs args)
        {
            var entity = new PessoaSocioVO();

            this.EntityGridUnpersistent.SetFatherDataColumn(() => entity.Pessoa);

            args.Configure.Title = "Sócio";
            args.Configure.EntityInstance = entity;

            // The column reads through PessoaSocio, so the grid shows the partner's name rather
            // than fields of the partner row itself.
            args.Configure.AddColumn(() => entity.PessoaSocio.NomeRazao,
                        new RowBodyColumnMetaData { Renderer = new Renderer() }, txtPessoaSocioNome);

            // The selected entity, not its displayed name, is what the row stores in PessoaSocio.
            this.txtPessoaSocio.SetDataColumn(() => entity.PessoaSocio);

            this.txtPessoaSocio.DefaultTextControl = this.txtPessoaSocioNome;

            // Lookup page opened from the trigger, given as an application-relative path.
            txtPessoaSocio.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";

            // Both handlers are static members of UserControlsExtension, wired to the trigger
            // button and to special keys so that either opens the lookup.
            this.txtPessoaSocio.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtPessoaSocio.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            this.txtPessoaSocio.WinConsultaBeforeShow += new PelnoDex.Web.UI.Entity.Controls.Delegates.WinConsultaBeforeShowEventHandler(this.txtPessoaSocio_WinConsultaBeforeShow);
        }


        private void txtPessoaSocio_WinConsultaBeforeShow(WinConsultaBeforeShowEventArgs args)
        {
            // Keeps focus from jumping to the next field when the lookup closes, and sizes the
            // window at 700 by 600.
            args.IsMoveNextFocusOnCloseWindow = false;
            args.Width = 700;
            args.Height = 600;
        }
    }
}
