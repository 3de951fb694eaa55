/*
 * Shows and edits, as a detail grid under a product, the links between a product packaging and a
 * product observation, keeping rows in the grid until the father product is saved. GetCriteria
 * selects the stored rows for a product, and LoadGrid binds the grid columns and the two lookup
 * fields to the row entity. SaveEntity then writes the grid's rows with the entity manager and
 * deletes the rows whose keys the grid has gathered for removal. The nested grid in
 * EntityDependenciesGrid supplies the row storage, the hidden list of deletions and the buttons
 * these steps use.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Gui.UserControls.Generic;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System.Collections.Generic;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Utils;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Produtos
{
    public class UcCadProdutoEmbalagemObservacao : UcGridUnpersistentBaseControl
    {
        /// <summary>
        /// Nested grid control; EntityGridUnpersistent and the edit and confirm buttons all come
        /// from it, so it must be set before any of them is read.
        /// </summary>
        public UcCadGridUnpersistent EntityDependenciesGrid;
        protected CompositeField compositeField1;
        protected PEntitySearchField txtProdutoEmbalagem;
        protected PTextBox txtProdutoEmbalagemDescricao;
        protected CompositeField compositeField2;
        protected PEntitySearchField txtProdutoEmbalagemObservacao;
        protected PTextBox txtProdutoEmbalagemObservacaoDescricao;

        public override UcGridUnpersistentBase EntityGridUnpersistent
        {
            get
            {
                return EntityDependenciesGrid.EntityGridUnpersistent;
            }
        }

        public override DetachedCriteria GetCriteria(IEntity fatherEntity)
        {
            // Throws InvalidCastException when the father entity is not a ProdutoVO.
            var fatherId = ((ProdutoVO)fatherEntity).Id;
            var entity = new ProdutoEmbalagemObservacaoVO();

            // Reaches the product in two steps, through the packaging, so only links whose
            // packaging belongs to this product are matched.
            var criteria = EntityUtils.GetCriteria(
                () => entity.ProdutoEmbalagem.Produto.Id == fatherId);
            
            return criteria;
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Only the edit button is hidden; the grid's other buttons stay as the base control
            // left them.
            EntityDependenciesGrid.BtnEditar.Visible = false;
        }

        protected override void LoadGrid(LoadGridEventArgs args)
        {
            var entity = new ProdutoEmbalagemObservacaoVO();
            // SaveEntity checks this father column's type to decide whether anything is saved at
            // all.
            EntityGridUnpersistent.SetFatherDataColumn(() => entity.ProdutoEmbalagem.Produto);

            args.Configure.Title = "Observação";
            args.Configure.EntityInstance = entity;

            // Each column is tied to its search field, so the value picked in that field fills the
            // column of the new row.
            ControlUtils.AddColumn(args.Configure, () => entity.ProdutoEmbalagem.Descricao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData()
            {
                Header = "Embalagem"
            }, txtProdutoEmbalagem);
            ControlUtils.AddColumn(args.Configure, () => entity.ProdutoObservacao.Descricao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData()
            {
                Header = "Observação"
            }, txtProdutoEmbalagemObservacao);

            var produtoEmbalagem = new ProdutoEmbalagemVO();
            txtProdutoEmbalagem.SetDataColumn(() => entity.ProdutoEmbalagem);
            // A packaging can be matched either by its Id or by its Ean.
            txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
            txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
            txtProdutoEmbalagem.DefaultTextControl = txtProdutoEmbalagemDescricao;
            txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtProdutoEmbalagemObservacao.SetDataColumn(() => entity.ProdutoObservacao);
            txtProdutoEmbalagemObservacao.DefaultTextControl = txtProdutoEmbalagemObservacaoDescricao;
            txtProdutoEmbalagemObservacao.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoObservacao.aspx";
            txtProdutoEmbalagemObservacao.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtProdutoEmbalagemObservacao.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            // Closing the lookup window leaves focus where it is, and NextComponentFocus below
            // sends it to the confirm button instead.
            txtProdutoEmbalagemObservacao.WinConsultaBeforeShow += (e) => { 
                e.IsMoveNextFocusOnCloseWindow = false;
            };
            txtProdutoEmbalagemObservacao.NextComponentFocus = EntityDependenciesGrid.BtnConfirmar;
        }

        public override List<PelnoDexEntity> SaveEntity(IEntityManager em, IEntity fatherEntity, bool deleteAll = false)
        {
            //só é salvo se o relacionamento for bidirecional para evitar remover os filhos incorretamente
            if (EntityGridUnpersistent.FatherDataColumn is BelongsToAttribute) 
            {
                List<PelnoDexEntity> entities = GetEntityList();
                // Keeps the deletes below limited to rows of this father entity.
                DetachedCriteria criteria = GetProperCriteria(fatherEntity);

                if (deleteAll)
                //remove os filhos, pois podem ter sido alterados
                {
                    // Removes every stored row matching the criteria, so the saves below rebuild
                    // the whole set from the grid.
                    em.Delete((IManagedEntity)this.EntityGridUnpersistent.EntityInstance, criteria);
                }

                foreach (ProdutoEmbalagemObservacaoVO entity in entities)
                {
                    if (deleteAll)
                    {
                        // The entity's stored row was just deleted above, so it is made unloaded
                        // before being saved again.
                        entity.MakeUnloaded();
                    }
                    em.Save(entity);
                }

                if (!string.IsNullOrEmpty(HiddenEntitiesToDelete.StatelessValue.FormatString()))
                {
                    // Keys of removed rows are joined with '@'; for example "3@7@" splits into
                    // "3", "7" and an empty piece, which is skipped.
                    string[] entitiesToDelete = HiddenEntitiesToDelete.StatelessValue.FormatString().Split('@');
                    foreach (string ent in entitiesToDelete)
                        if (!string.IsNullOrEmpty(ent))
                        {
                            // The key is combined with the father criteria, so a key outside this
                            // product finds no row, and a null result deletes nothing.
                            var entity = EntityUtils.GetEntityByCriteria<IEntity>(em, this.EntityGridUnpersistent.EntityInstance, ((IManagedEntity)this.EntityGridUnpersistent.EntityInstance).GetAccessPathsPrimaryKeyPrimitive(), DetachedCriteria.NewFromKeys(this.EntityGridUnpersistent.EntityInstance, ent).Concat(criteria));
                            if (entity != null)
                                em.Delete((IManagedEntity)entity);
                        }
                }
                // Returns the saved rows; keys only deleted are not part of this list.
                return entities;
            }
            return null;
        }
    }
}
