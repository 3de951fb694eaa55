/*
 * Keeps a person's dependents in a detail grid. LoadGrid uses a PessoaFisicaDependenteVO template
 * to bind columns and form controls. It also wires two lookups, one for the dependent person and
 * one for the kinship degree. The dependent's name box starts enabled, so a name can be typed.
 * When the search field loses focus with text in it, the blur handler runs the lookup and then
 * disables the name box. GetCriteria limits stored rows to the father's Id, and Page_Load sets the
 * edit-window size.
 */
using System;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Rendering;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls.Delegates.Args;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa
{
    public class UcCadPessoaFisicaDependente : UcPessoaGridUnpersistentBaseControl
    {
        public PelnoDex.Web.Gui.UserControls.Generic.UcCadGridUnpersistent entityDependenciesGrid;
        protected Ext.Net.CompositeField cpfPessoaDependente;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtPessoaDependente;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtPessoaDependenteNome;
        protected Ext.Net.CompositeField cpfGruaParentesco;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtGrauParentesco;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtGrauParentescoNome;
        protected PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataNascimento;

        public override UI.Entity.Controls.Grids.GridDetail.UcGridUnpersistentBase EntityGridUnpersistent
        {
            get
            {
                return entityDependenciesGrid.EntityGridUnpersistent;
            }
        }

        public override Veltatec.Data.Framework.Criteria.DetachedCriteria GetCriteria(IEntity fatherEntity)
        {
            PessoaFisicaDependenteVO entity = new PessoaFisicaDependenteVO();
            // The lambda names the property path Pessoa.Id on the template and compares it with
            // the Id of fatherEntity, read as a PessoaVO.
            return EntityUtils.GetCriteria(() => entity.Pessoa.Id == (fatherEntity as PessoaVO).Id);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Edit-window size in pixels; this form is shorter than the other Pessoa details.
            entityDependenciesGrid.WinCadastro.Width = 560;
            entityDependenciesGrid.WinCadastro.Height = 220;
        }

        protected override void LoadGrid(LoadGridEventArgs args)
        {
            PessoaFisicaDependenteVO entity = new PessoaFisicaDependenteVO();
            // Pessoa is registered as the father property, the one that links each row to the
            // person being edited.
            EntityGridUnpersistent.SetFatherDataColumn(() => entity.Pessoa);

            args.Configure.Title = "Dependente";
            args.Configure.EntityInstance = entity;

            txtPessoaDependente.SetDataColumn(() => entity.PessoaDependente, null);
            txtPessoaDependente.DefaultTextControl = txtPessoaDependenteNome;
            txtPessoaDependente.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_PessoaFisica.aspx";
            // The dependent lookup gets the shared click and special-key handlers, plus two local
            // hooks: the blur handler and a handler that sets the lookup window's size.
            txtPessoaDependente.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtPessoaDependente.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            txtPessoaDependente.DirectEvents.Blur.Event += new ComponentDirectEvent.DirectEventHandler(txtPessoaDependenteBlur_Event);
            txtPessoaDependente.WinConsultaBeforeShow += new PelnoDex.Web.UI.Entity.Controls.Delegates.WinConsultaBeforeShowEventHandler(txtPessoaDependente_WinConsultaBeforeShow);
            // Enabled at setup so a name can be typed without picking a registered person. After a
            // lookup runs, the blur handler turns it off again.
            txtPessoaDependenteNome.Disabled = false;
            txtPessoaDependenteNome.SetDataColumn(() => entity.PessoaDependenteNome, null);


            txtGrauParentesco.SetDataColumn(() => entity.GrauParentesco, null);
            txtGrauParentesco.DefaultTextControl = txtGrauParentescoNome;
            txtGrauParentesco.ConsultaUrl = "~/Cadastros/Pessoa/Tabelas/FrmCad_PessoaFisicaGrauParentesco.aspx";
            txtGrauParentesco.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtGrauParentesco.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            // The kinship lookup only clears IsSearchOnly. Unlike the dependent lookup, it sets no
            // window size.
            txtGrauParentesco.WinConsultaBeforeShow += new PelnoDex.Web.UI.Entity.Controls.Delegates.WinConsultaBeforeShowEventHandler(e => e.IsSearchOnly = false);

            // A lazy "Código" column for PessoaDependente.Pessoa.Id. It has no form control bound
            // to it.
            PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.Configure, () => entity.PessoaDependente.Pessoa.Id, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData { Lazy = true, Header = "Código" });
            // The "Dependente" column shows PessoaDependenteNome, which is either typed into or
            // filled by the lookup through txtPessoaDependenteNome.
            PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.Configure, () => entity.PessoaDependenteNome, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData { Renderer = new Renderer(null), Header = "Dependente" }, txtPessoaDependenteNome);
            PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.Configure, () => entity.GrauParentesco.Descricao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData { Renderer = new Renderer(null) }, txtGrauParentescoNome);
            PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.Configure, () => entity.DataNascimento, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData { Renderer = new DateRenderer(null) }, txtDataNascimento);
        }

        /// <summary>
        /// Disables the name box while the search field has text and enables it again once the
        /// field is empty.
        /// </summary>
        protected void txtPessoaDependente_KeyDown(object sender, Ext.Net.DirectEventArgs e)
        {
            UI.Entity.Controls.PEntitySearchField txt = (UI.Entity.Controls.PEntitySearchField)sender;
            txtPessoaDependenteNome.Disabled = !txt.Text.Equals("");
        }

        /// <summary>
        /// With an empty search field nothing happens, and the name box keeps its current state.
        /// </summary>
        void txtPessoaDependenteBlur_Event(object sender, Ext.Net.DirectEventArgs e)
        {
            UI.Entity.Controls.PEntitySearchField txt = (UI.Entity.Controls.PEntitySearchField)sender;

            if (!txt.Text.Equals(""))
            {
                // Reuses the special-key lookup handler, so the typed text is looked up exactly as
                // if a lookup key had been pressed.
                PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event(sender, e);
                // Once disabled, the name box is enabled again only by the key-down handler when
                // the search text becomes empty.
                txtPessoaDependenteNome.Disabled = true;
            }
        }

        /// <summary>
        /// Lets the lookup window do more than search, and opens it at 700x600 pixels.
        /// </summary>
        private void txtPessoaDependente_WinConsultaBeforeShow(WinConsultaBeforeShowEventArgs args)
        {
            args.IsSearchOnly = false;

            args.Width = 700;
            args.Height = 600;
        }
    }
}
