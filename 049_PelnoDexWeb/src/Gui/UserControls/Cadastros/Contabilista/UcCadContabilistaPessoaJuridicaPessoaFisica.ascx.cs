/*
 * Maintains the pessoa-física accountants tied to a pessoa-jurídica accountant, using a detail
 * grid whose rows stay on the page until saving. LoadGrid sets the father column and three
 * columns, and it wires the txtContabilistaPessoaFisica search field. Both the field's
 * SearchComplete event and btnContabilistaSearchComplete run the same duplicate check against the
 * grid's current list. SaveEntity first deletes the rows whose keys were collected in
 * HiddenEntitiesToDelete, then attaches each remaining row to the parent and saves it. SetHidden
 * removes the edit and detail buttons for callers that need a read-only grid.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Contabilista;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.Gui.UserControls.Generic;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Renderer = PelnoDex.Web.UI.Rendering.Renderer;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Contabilista
{
    public class UcCadContabilistaPessoaJuridicaPessoaFisica : UcGridUnpersistentBaseControl
    {
        #region Protected's Variables 

        protected UcCadGridUnpersistent entityDependenciesGrid;
        protected CompositeField panelContabilista;
        protected PSmallButton btnContabilistaSearchComplete;
        protected PEntitySearchField txtContabilistaPessoaFisica;
        protected PTextBox txtContabilistaPessoaFisicaDescricao;

        #endregion

        #region Public's Properties

        public override UcGridUnpersistentBase EntityGridUnpersistent
        {
            get { return entityDependenciesGrid.EntityGridUnpersistent; }
        }

        #endregion

        #region Public's Methods

        public override Veltatec.Data.Framework.Criteria.DetachedCriteria GetCriteria(IEntity fatherEntity)
        {
            var entity = new ContabilistaPessoaJuridicaPessoaFisicaVO();
            // Stored rows are selected by the Pessoa id reached through
            // ContabilistaPessoaJuridica.PessoaJuridica.Pessoa, so the parent given here must be a
            // PessoaVO. SaveEntity, by contrast, casts its parent to ContabilistaPessoaJuridicaVO.
            return EntityUtils.GetCriteria(
                () => entity.ContabilistaPessoaJuridica.PessoaJuridica.Pessoa.Id == ((PessoaVO)fatherEntity).Id);
        }

        #endregion

        #region Protected's Methods

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The popup window is resized after the base load has run.
            this.entityDependenciesGrid.WinCadastro.Width = 520;
            this.entityDependenciesGrid.WinCadastro.Height = 165;
        }

        /// <summary>
        /// Método responsável por definir template de colunas e sobrepor propriedades da grid, fonte de dados e etc...
        /// </summary>
        protected override void LoadGrid(LoadGridEventArgs args)
        {
            //Entidades Padrão
            var entity = new ContabilistaPessoaJuridicaPessoaFisicaVO();

            // Adicionando a coluna *pai* cabeçalho do cadastro
            this.EntityGridUnpersistent.SetFatherDataColumn(() => entity.ContabilistaPessoaJuridica.PessoaJuridica.Pessoa);

            args.Configure.Title = "Contabilista";
            args.Configure.EntityInstance = entity;

            // The three columns are the accountant id, its name (bound to the description box) and
            // its CRC.
            ControlUtils.AddColumn(args.Configure, () => entity.ContabilistaPessoaFisica.Id, new RowBodyColumnMetaData() { Renderer = new Renderer((string)null) }, null);
            ControlUtils.AddColumn(args.Configure, () => entity.ContabilistaPessoaFisica.PessoaFisica.Pessoa.NomeRazao, new RowBodyColumnMetaData() { Renderer = new Renderer((string)null) }, this.txtContabilistaPessoaFisicaDescricao);
            ControlUtils.AddColumn(args.Configure, () => entity.ContabilistaPessoaFisica.CRC, new RowBodyColumnMetaData() { Renderer = new Renderer((string)null) }, null);

            #region Métodos referentes ao campo PessoaFisica

            this.txtContabilistaPessoaFisica.SetDataColumn(() => entity.ContabilistaPessoaFisica);
            this.txtContabilistaPessoaFisica.DefaultTextControl = this.txtContabilistaPessoaFisicaDescricao;
            this.txtContabilistaPessoaFisica.ConsultaUrl = "~/Cadastros/Contabilista/FrmCad_ContabilistaPessoaFisica.aspx";
            this.txtContabilistaPessoaFisica.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtContabilistaPessoaFisica.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            // The only effect of this handler is that focus stays in place when the lookup window
            // closes.
            this.txtContabilistaPessoaFisica.WinConsultaBeforeShow += new WinConsultaBeforeShowEventHandler(e =>
            {
                e.IsMoveNextFocusOnCloseWindow = false;
            });
            // The button linked as BtnAfterSearch runs the same duplicate check as SearchComplete,
            // so either path clears a repeated choice.
            this.txtContabilistaPessoaFisica.BtnAfterSearch = this.btnContabilistaSearchComplete;
            this.txtContabilistaPessoaFisica.SearchComplete += new Action<IEntity>(txtProdutoEmbalagem_SearchComplete);
            this.btnContabilistaSearchComplete.DirectClick += new ComponentDirectEvent.DirectEventHandler(btnContabilistaSearchComplete_Click);

            #endregion
        }

        /// <summary>
        /// The default null lets btnContabilistaSearchComplete_Click call this method with no
        /// argument.
        /// </summary>
        private void txtProdutoEmbalagem_SearchComplete(IEntity obj = null)
        {
            var lista = this.GetEntityList();

            var idPesquisado = Convert.ToDouble(this.txtContabilistaPessoaFisica.Text);

            foreach (var objPessoa in lista)
            {
                var objeto = (ContabilistaPessoaJuridicaPessoaFisicaVO)objPessoa;

                // Every row is checked; on a match the user sees the accountant's name and code,
                // and both boxes are cleared, which undoes the selection.
                if (idPesquisado == objeto.ContabilistaPessoaFisica.Id)
                {
                    ControlUtils.ShowMessageBox(string.Format("Contabilista {0} de Código {1} já cadastrado.", objeto.ContabilistaPessoaFisica.PessoaFisica.Pessoa.NomeRazao, objeto.ContabilistaPessoaFisica.Id), null);
                    this.txtContabilistaPessoaFisica.Text = "";
                    this.txtContabilistaPessoaFisicaDescricao.Text = "";
                }
            }
        }

        private void btnContabilistaSearchComplete_Click(object sender, DirectEventArgs e)
        {
            this.txtProdutoEmbalagem_SearchComplete();
        }

        public override List<PelnoDexEntity> SaveEntity(Veltatec.Data.Framework.Manager.IEntityManager em, IEntity fatherEntity, bool deleteAll = false)
        {
            try
            {
                // Rows are written only when the father column is a BelongsToAttribute; any other
                // column type saves nothing and returns null.
                if (EntityGridUnpersistent.FatherDataColumn is Veltatec.Data.Framework.Attributes.BelongsToAttribute)
                {
                    var listResult = this.GetEntityList();

                    if (!String.IsNullOrEmpty(HiddenEntitiesToDelete.StatelessValue.ToString()))
                    {

                        // Keys to delete are stored as one '@'-separated string. For example,
                        // "3@7@" splits into "3", "7" and an empty entry, and the empty entry is
                        // skipped below.
                        string[] keysToDelete = HiddenEntitiesToDelete.StatelessValue.ToString().Split(new char[] { '@' });

                        foreach (var key in keysToDelete)
                        {
                            //Caso ocorra apenas uma pesquisa a grid
                            if (!String.IsNullOrEmpty(key))
                            {
                                // Each key is resolved against the grid's entity type, and keys
                                // with no stored row are ignored.
                                var entityToDelete = EntityUtils.GetEntityByKeys<IEntity>(em, EntityGridUnpersistent.EntityInstance, key);

                                if (entityToDelete != null)
                                {
                                    em.Delete((Veltatec.Data.Framework.Manager.IManagedEntity)entityToDelete);
                                }
                            }
                        }
                    }

                    foreach (ContabilistaPessoaJuridicaPessoaFisicaVO entity in listResult)
                    {
                        // Each row is pointed at the parent being saved, so fatherEntity must be a
                        // ContabilistaPessoaJuridicaVO or the cast throws.
                        entity.ContabilistaPessoaJuridica = (ContabilistaPessoaJuridicaVO)fatherEntity;
                        // The lookup matches on the accountant id together with the row's primary
                        // key.
                        var objDB = EntityUtils.GetEntityByCriteria<ContabilistaPessoaJuridicaPessoaFisicaVO>(em, entity, ExpressionList.New(() => entity.ContabilistaPessoaFisica.Id), Veltatec.Data.Framework.Criteria.DetachedCriteria.NewFromKeys(entity, entity.PrimaryKey));

                        if (objDB != null)
                        {
                            // Rows found in the database are flagged with MakeLoaded before Save;
                            // rows not found reach Save without the flag.
                            entity.MakeLoaded();
                        }

                        em.Save(entity);
                    }

                    // The returned list holds the same objects that were just saved, now carrying
                    // the parent reference.
                    return listResult;
                }
                return null;
            }
            catch
            {
                // The bare throw rethrows the original exception with its stack trace intact.
                throw;
            }
        }

        /// <summary>
        /// Both Visible and Disabled are set, so the two buttons neither show nor respond.
        /// </summary>
        public void SetHidden()
        {
            entityDependenciesGrid.BtnEditar.Visible = false;
            entityDependenciesGrid.BtnEditar.Disabled = true;
            entityDependenciesGrid.BtnDetalhar.Visible = false;
            entityDependenciesGrid.BtnDetalhar.Disabled = true;
        }

        #endregion
    }
}
