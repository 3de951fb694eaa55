/*
 * Edits the expiry entries of a product (company, packaging, quantity and expiry date) in a grid
 * that is not written to the database until the product is saved. LoadGrid sets up the columns,
 * the two lookup fields and the link from each row to its father product. GetCriteria limits rows
 * to the father product's id. SaveEntity writes the grid rows through the entity manager, but only
 * when the father link is a BelongsTo relation. It can optionally delete every existing child
 * first, and afterwards it deletes the keys queued in HiddenEntitiesToDelete. The grid and its
 * edit window come from the embedded EntityDependenciesGrid, which the base class reaches through
 * EntityGridUnpersistent.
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
    public class UcCadProdutoEmbalagemVencimento : UcGridUnpersistentBaseControl
    {
        /// <summary>
        /// Embedded grid control that owns both the grid and the edit window; Page_Load and
        /// LoadGrid configure it through this field or through EntityGridUnpersistent.
        /// </summary>
        public UcCadGridUnpersistent EntityDependenciesGrid;
        protected PPanel panel;
        protected CompositeField CompositeField2;
        protected PEntitySearchField txtEmpresa;
        protected PTextBox txtEmpresaDescricao;
        protected CompositeField CompositeField1;
        protected PEntitySearchField txtProdutoEmbalagem;
        protected PTextBox txtProdutoEmbalagemDescricao;
        protected PTextBox txtQuantidade;
        protected PTextBox txtVencimento;

        /// <summary>
        /// The base class works only through this property, so every grid operation lands on the
        /// embedded control's grid.
        /// </summary>
        public override UcGridUnpersistentBase EntityGridUnpersistent
        {
            get
            {
                return EntityDependenciesGrid.EntityGridUnpersistent;
            }
        }

        /// <summary>
        /// The lambda over a throwaway instance is only used to build the filter path. Rows match
        /// when ProdutoEmbalagem.Produto.Id equals the father's Id. fatherEntity must be a
        /// ProdutoVO, or the cast throws.
        /// </summary>
        public override DetachedCriteria GetCriteria(IEntity fatherEntity)
        {
            var entity = new ProdutoEmbalagemVencimentoVO();

            var criteria = EntityUtils.GetCriteria(
                () => entity.ProdutoEmbalagem.Produto.Id == ((ProdutoVO)fatherEntity).Id);
            
            return criteria;
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // The edit window is fixed at 550 by 220 pixels.
            EntityDependenciesGrid.WinCadastro.Width = 550;
            EntityDependenciesGrid.WinCadastro.Height = 220;

            // After the expiry date field, focus jumps to the confirm button, so Enter on the last
            // field moves straight to confirming the row.
            txtVencimento.NextComponentFocus = EntityDependenciesGrid.BtnConfirmar;
        }

        protected override void LoadGrid(LoadGridEventArgs args)
        {
            var entity = new ProdutoEmbalagemVencimentoVO();

            // Declares the father as a product and ties each row to it through the
            // ProdutoEmbalagem.Produto path. SaveEntity later checks this column for a BelongsTo
            // attribute before it writes anything.
            args.Configure.FatherEntityInstance = new ProdutoVO();
            EntityGridUnpersistent.SetFatherDataColumn(() => entity.ProdutoEmbalagem.Produto);

            args.Configure.Title = "Vencimentos";
            args.Configure.EntityInstance = entity;

            // The company column is bound to the whole row and renders as "id - name"; for
            // example, Empresa.Id 3 with NomeRazao "Alfa" shows as "3 - Alfa". The null last
            // argument attaches no edit field to this column.
            ControlUtils.AddColumn(args.Configure, () => entity, new
                PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData()
            {
                Header = "Empresa",
                Renderer = new PelnoDex.Web.UI.Rendering.DelegateTextRenderer((x) =>
                {
                    ProdutoEmbalagemVencimentoVO vencimento = (ProdutoEmbalagemVencimentoVO)x;
                    return string.Format("{0} - {1}", vencimento.Empresa.Id, vencimento.Empresa.PessoaJuridica.Pessoa.NomeRazao);
                })
                {
                    FontSize = 11,
                }
            }, null);
            // The packaging column renders the same way, "id - description", from
            // ProdutoEmbalagem.
            ControlUtils.AddColumn(args.Configure, () => entity, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData()
            {
                Header = "Embalagem",
                Renderer = new PelnoDex.Web.UI.Rendering.DelegateTextRenderer((x) =>
                {
                    ProdutoEmbalagemVencimentoVO vencimento = (ProdutoEmbalagemVencimentoVO)x;
                    return string.Format("{0} - {1}", vencimento.ProdutoEmbalagem.Id, vencimento.ProdutoEmbalagem.Descricao);
                })
                {
                    FontSize = 11,
                }
            }, null);
            // The quantity and expiry columns are each bound to the edit field that fills them:
            // txtQuantidade and txtVencimento.
            ControlUtils.AddColumn(args.Configure, () => entity.Quantidade, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData()
            {
                Renderer = new PelnoDex.Web.UI.Rendering.DecimalFlexRenderer()
            }, txtQuantidade);
            ControlUtils.AddColumn(args.Configure, () => entity.DataVencimento, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData()
            {
                Renderer = new PelnoDex.Web.UI.Rendering.DateRenderer()
            }, txtVencimento);

            // Builds a product carrying the father's serialized key, so the packaging lookup can
            // be narrowed to that product's own packagings.
            var produtoEmbalagem = new ProdutoEmbalagemVO();
            produtoEmbalagem.Produto = new ProdutoVO();
            produtoEmbalagem.Produto.SetPrimaryKey(EntityGridUnpersistent.FatherEntityKeyValuesSerialized);
            txtProdutoEmbalagem.SetDataColumn(() => entity.ProdutoEmbalagem);
            txtProdutoEmbalagem.DefaultTextControl = txtProdutoEmbalagemDescricao;
            txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            // Prefilter: the packaging search returns only packagings whose Produto.Id equals the
            // father's id.
            txtProdutoEmbalagem.AddPreFilter(() => produtoEmbalagem.Produto.Id, produtoEmbalagem.Produto.Id);

            txtEmpresa.SetDataColumn(() => entity.Empresa);
            txtEmpresa.DefaultTextControl = txtEmpresaDescricao;
            txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            txtEmpresa.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtEmpresa.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            // The renderers above read these nested paths, so they are requested explicitly to be
            // loaded with every row.
            args.Configure.ExtraExpressions.AddRange(ExpressionList.New(
                () => entity.ProdutoEmbalagem.Id,
                () => entity.ProdutoEmbalagem.Descricao,
                () => entity.Empresa.Id,
                () => entity.Empresa.PessoaJuridica.Pessoa.NomeRazao
            ));
        }

        /// <summary>
        /// Writes the grid rows under the given product and returns them. When the father column is
        /// not BelongsTo, it writes nothing and returns an empty list.
        /// </summary>
        public override List<PelnoDexEntity> SaveEntity(IEntityManager em, IEntity fatherEntity, bool deleteAll = false)
        {
            var produto = (ProdutoVO)fatherEntity;
            // A null father stops the save with a message. A non-product father already fails at
            // the cast above.
            if (produto == null)
                throw new Exception("Produto não carregado.");

            //só é salvo se o relacionamento for bidirecional para evitar remover os filhos incorretamente
            if (EntityGridUnpersistent.FatherDataColumn is BelongsToAttribute)
            {
                List<PelnoDexEntity> entities = GetEntityList();
                // This criteria scopes both the bulk delete and the per-key deletes below to the
                // current father.
                DetachedCriteria criteria = GetProperCriteria(fatherEntity);

                // With deleteAll set, every existing child matched by the criteria is removed
                // first, and each grid row is then saved again.
                if (deleteAll)
                //remove os filhos, pois podem ter sido alterados
                {
                    em.Delete((IManagedEntity)this.EntityGridUnpersistent.EntityInstance, criteria);
                }

                foreach (ProdutoEmbalagemVencimentoVO entity in entities)
                {
                    if (deleteAll)
                    {
                        // Resets the row's loaded state before saving, because the bulk delete
                        // above has just removed its stored copy.
                        entity.MakeUnloaded();
                    }
                    entity.Produto = produto;
                    em.Save(entity);
                }

                // Keys of rows removed in the grid arrive joined by '@'. For "@12@15" the split
                // gives "", "12" and "15": the empty part is skipped, and rows 12 and 15 are
                // deleted.
                if (!string.IsNullOrEmpty(HiddenEntitiesToDelete.StatelessValue.ToString()))
                {
                    string[] entitiesToDelete = HiddenEntitiesToDelete.StatelessValue.ToString().Split('@');

                    foreach (string ent in entitiesToDelete)
                    {
                        if (string.IsNullOrEmpty(ent))
                        {
                            continue;
                        }

                        var entity = new ProdutoEmbalagemVencimentoVO();
                        entity.SetPrimaryKey(ent);
                        // The key filter is combined with the father criteria, so a key can delete
                        // only a row that belongs to this product.
                        em.Delete(entity, DetachedCriteria.NewFromKeys(entity, ent).Concat(criteria));
                    }
                }
                return entities;
            }
            return new List<PelnoDexEntity>();
        }
    }
}
