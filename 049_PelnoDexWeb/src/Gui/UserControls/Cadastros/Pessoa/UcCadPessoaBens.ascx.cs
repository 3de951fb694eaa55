/*
 * Keeps a person's goods in an in-memory grid with a description and a value column, each bound to
 * a text box that edits it in the popup. GetCriteria ties stored rows to the parent through
 * Pessoa.Id, and Page_Load gives the grid a fresh PessoaVO as its father instance once the base
 * load has run. The popup's size is fixed here as well.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa
{
    public partial class UcCadPessoaBens : PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.UcGridUnpersistentBaseControl
    {
        public PelnoDex.Web.Gui.UserControls.Generic.UcCadGridUnpersistent entityDependenciesGrid;
        protected PTextBox txtDescricao;
        protected PTextBox txtValor;

        public override PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.UcGridUnpersistentBase
            EntityGridUnpersistent
        { get { return entityDependenciesGrid.EntityGridUnpersistent; } }

        public override Veltatec.Data.Framework.Criteria.DetachedCriteria GetCriteria(
            Veltatec.Domain.Contracts.Contracts.IEntity fatherEntity)
        {
            var entity = new PessoaBensVO();
            // Matches rows whose Pessoa.Id equals the parent's Id; a parent that is not a PessoaVO
            // makes the cast throw.
            return EntityUtils.GetCriteria(() => entity.Pessoa.Id == ((PessoaVO)fatherEntity).Id);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Set after the base Page_Load so the grid has a father instance of the right type; it
            // is a fresh, empty instance.
            this.EntityGridUnpersistent.FatherEntityInstance = new PessoaVO();

            this.entityDependenciesGrid.WinCadastro.Width = 520;
            // Popup size 520 by 200, large enough for the two fields.
            this.entityDependenciesGrid.WinCadastro.Height = 200;
        }

        protected override void LoadGrid(LoadGridEventArgs args)
        {
            var entity = new PessoaBensVO();

            this.EntityGridUnpersistent.SetFatherDataColumn(() => entity.Pessoa);

            args.Configure.Title = "Bens";
            args.Configure.EntityInstance = entity;
            // Neither column sets a Header, unlike the authorized-people grid.
            args.Configure.AddColumn(() => entity.Descricao,
                new RowBodyColumnMetaData { Renderer = new Renderer() }, this.txtDescricao);
            args.Configure.AddColumn(() => entity.Valor,
                new RowBodyColumnMetaData { Renderer = new Renderer() }, this.txtValor);
        }
    }
}
