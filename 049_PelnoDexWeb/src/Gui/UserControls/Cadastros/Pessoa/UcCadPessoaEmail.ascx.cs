/*
 * Keeps a person's e-mail addresses in an in-memory grid bound to a single text box and linked to
 * the parent by Pessoa.Id. Besides manual entry through the popup, FillConsultaPessoaEmail loads
 * rows from query results, giving each one a generated numeric id so the grid can key it before it
 * is ever stored. The father instance, parent link and criteria are set up the same way as in the
 * goods grid.
 */
using System;
using System.Collections.Generic;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Business.Services.Pessoa.Results;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa
{
    public partial class UcCadPessoaEmail : PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.UcGridUnpersistentBaseControl
    {
        public PelnoDex.Web.Gui.UserControls.Generic.UcCadGridUnpersistent entityDependenciesGrid;
        protected PTextBox txtEmail;

        public override PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.UcGridUnpersistentBase
            EntityGridUnpersistent
        { get { return entityDependenciesGrid.EntityGridUnpersistent; } }

        public override Veltatec.Data.Framework.Criteria.DetachedCriteria GetCriteria(
            Veltatec.Domain.Contracts.Contracts.IEntity fatherEntity)
        {
            var entity = new PessoaEmailVO();
            // Matches rows whose Pessoa.Id equals the parent's Id; the cast throws if the parent
            // is not a PessoaVO.
            return EntityUtils.GetCriteria(() => entity.Pessoa.Id == ((PessoaVO)fatherEntity).Id);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Gives the grid a fresh PessoaVO as father instance, after the base load has run.
            this.EntityGridUnpersistent.FatherEntityInstance = new PessoaVO();

            this.entityDependenciesGrid.WinCadastro.Width = 520;
            this.entityDependenciesGrid.WinCadastro.Height = 165;
        }

        protected override void LoadGrid(LoadGridEventArgs args)
        {
            var entity = new PessoaEmailVO();

            this.EntityGridUnpersistent.SetFatherDataColumn(() => entity.Pessoa);

            args.Configure.Title = "Email";
            args.Configure.EntityInstance = entity;
            args.Configure.AddColumn(() => entity.Email,
                new RowBodyColumnMetaData { Renderer = new Renderer() }, this.txtEmail);
        }

        /// <summary>
        /// Adds one grid row per result without touching the database; only the Email field is
        /// copied, and an empty list adds nothing.
        /// </summary>
        public void FillConsultaPessoaEmail(List<PessoaEmailResult> pessoaEmailResult)
        {
            int i = 0;
            foreach (var email in pessoaEmailResult)
            {
                // The id joins the current time with a running counter: at 14:03:05 the first
                // three rows get 1403050, 1403051 and 1403052, and the eleventh gets 14030510.
                var idUnic = ConvertibleUtils.ToDouble(string.Format("{0}{1}", DateTime.Now.ToString("HHmmss"), i++));
                var pessoaEmail = new PessoaEmailVO();
                pessoaEmail.SetEntityId(idUnic);
                pessoaEmail.Email = email.Email;
                // PrimaryKey is read after SetEntityId, so the generated id is in place when the
                // grid keys the row.
                this.EntityGridUnpersistent.AddGrid(pessoaEmail.PrimaryKey, pessoaEmail);

            }
        }
    }
}
