/*
 * Manages an editable grid of history notes (PessoaHistoricoVO) for a person, where each row shows
 * only an observation text. Page_Load sets the parent instance and the window size, LoadGrid binds
 * the Observacao column to the text area, and GetCriteria filters stored notes by the parent's Id.
 * SaveEntity replaces the default saving. It stamps every grid row with the current date, time and
 * logged-in user, links it to the parent and saves it, then deletes the rows queued for removal.
 */
using System;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa
{
    public class UcCadPessoaHistorico : UcGridUnpersistentBaseControl
    {
        public PelnoDex.Web.Gui.UserControls.Generic.UcCadGridUnpersistent entityDependenciesGrid;
        protected PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacao;

        public override UcGridUnpersistentBase EntityGridUnpersistent
        {
            get { return entityDependenciesGrid.EntityGridUnpersistent; }
        }

        public override DetachedCriteria GetCriteria(IEntity fatherEntity)
        {
            PessoaHistoricoVO entity = new PessoaHistoricoVO();
            return EntityUtils.GetCriteria(() => entity.Pessoa.Id == (fatherEntity as PessoaVO).Id);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Set after base.Page_Load, as the shared person base control does, so the grid's
            // parent instance is a PessoaVO.
            EntityGridUnpersistent.FatherEntityInstance = new PessoaVO();

            entityDependenciesGrid.WinCadastro.Width = 520;
            entityDependenciesGrid.WinCadastro.Height = 295;

            // Registers the CrashCharacters call for the text area only on the first request, not
            // on postbacks.
            if (!IsPostBack)
            {
                ControlUtils.Call(ExtHelper.CrashCharacters(txtObservacao));
            }
        }

        protected override void LoadGrid(LoadGridEventArgs args)
        {
            PessoaHistoricoVO entity = new PessoaHistoricoVO();
            EntityGridUnpersistent.SetFatherDataColumn(() => entity.Pessoa);

            args.Configure.Title = "Histórico";
            args.Configure.EntityInstance = entity;
            ControlUtils.AddColumn(args.Configure, () => entity.Observacao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData { Renderer = new Renderer(null) }, txtObservacao);
        }

        public override System.Collections.Generic.List<Domain.Contracts.PelnoDexEntity> SaveEntity(Veltatec.Data.Framework.Manager.IEntityManager em, IEntity fatherEntity, bool deleteAll = false)
        {
            // Only a BelongsTo parent column is handled. Otherwise nothing is saved or deleted,
            // and null is returned.
            if (EntityGridUnpersistent.FatherDataColumn is Veltatec.Data.Framework.Attributes.BelongsToAttribute)
            {
                UsuarioVO usuarioLogado = UI.Utils.PageUtils.GetUsuarioLogado(this.Page);

                System.Collections.Generic.List<Domain.Contracts.PelnoDexEntity> entities = GetEntityList();
                foreach (Domain.Contracts.PelnoDexEntity item in entities)
                {
                    PessoaHistoricoVO entity = (PessoaHistoricoVO)item;
                    // Date, time and author are set on the server at save time rather than taken
                    // from the grid, so every saved row is stamped again.
                    entity.Hora = DateTime.Now.TimeOfDay;
                    entity.Data = DateTime.Now;
                    entity.Usuario = usuarioLogado;
                    // Points the row's parent property (Pessoa, set in LoadGrid) at the entity
                    // being saved.
                    EntityGridUnpersistent.FatherDataColumn.Property.SetValue(entity, fatherEntity, null);
                    em.Save(entity);
                }

                // Deletar as entidades
                if (!string.IsNullOrEmpty(HiddenEntitiesToDelete.StatelessValue.ToString()))
                {
                    // The hidden field holds row keys joined by '@'. For example, "12@15@" splits
                    // into "12", "15" and an empty entry, and the check below skips the empty one.
                    string[] entitiesToDelete = HiddenEntitiesToDelete.StatelessValue.ToString().Split('@');
                    foreach (string ei in entitiesToDelete)
                    {
                        if (!string.IsNullOrEmpty(ei))
                        {
                            IEntity e = EntityUtils.GetEntityByKeys<IEntity>(em, EntityGridUnpersistent.EntityInstance, ei);
                            PessoaHistoricoVO historico = e as PessoaHistoricoVO;
                            PessoaVO pessoa = fatherEntity as PessoaVO;
                            // A row is deleted only when the loaded note exists and belongs to
                            // this same person, so keys that point to another person's notes are
                            // ignored.
                            if (historico != null && pessoa != null && historico.Pessoa != null
                                && object.Equals(historico.Pessoa.Id, pessoa.Id))
                                em.Delete(e);
                        }
                    }
                }

                // Returns the saved rows, not the deleted ones.
                return entities;
            }
            else
                return null;
        }
    }
}
