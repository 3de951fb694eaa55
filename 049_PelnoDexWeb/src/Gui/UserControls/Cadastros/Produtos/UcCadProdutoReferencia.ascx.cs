/*
 * Manages the list of references for a product, held in serialized rows on the page until the
 * product is saved. LoadGrid sets the grid's columns, its link to the father product and the two
 * lookup fields for supplier person and packaging. It also hooks BeforeAddGrid, which stamps each
 * added row and, for a row flagged as default, clears that flag on the rows already present.
 * HasReferenciaPadrao checks the default rule on the rows not marked deleted before saving.
 * SaveEntity writes the rows through the entity manager and then deletes the rows whose keys were
 * queued for removal.
 */
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using System;
using System.Linq;
using System.Web.UI.WebControls;
using UcCadGridUnpersistent = PelnoDex.Web.Gui.UserControls.Generic.UcCadGridUnpersistent;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Produtos
{
    public class UcCadProdutoReferencia : UcGridUnpersistentBaseControl
    {
        /// <summary>
        /// Inner generic grid control; the EntityGridUnpersistent property and the add/edit window
        /// both come from it.
        /// </summary>
        protected UcCadGridUnpersistent entityDependenciesGrid;
        protected PPanel panel;
        protected PTextBox txtDescricao;
        protected Ext.Net.CompositeField compositeField1;
        protected PEntitySearchField txtPessoa;
        protected PTextBox txtPessoaDescricao;
        protected Ext.Net.CompositeField compositeField2;
        protected PEntitySearchField txtProdutoEmbalagem;
        protected PTextBox txtProdutoEmbalagemDescricao;
        protected PCheckBox chkPadrao;

        public override UcGridUnpersistentBase EntityGridUnpersistent
        {
            get
            {
                return this.entityDependenciesGrid.EntityGridUnpersistent;
            }
        }

        public override Veltatec.Data.Framework.Criteria.DetachedCriteria GetCriteria(
            Veltatec.Domain.Contracts.Contracts.IEntity fatherEntity)
        {
            // The instance only serves to name properties inside the expression below.
            ProdutoReferenciaVO entity1 = new ProdutoReferenciaVO();
            // Selects references whose Produto.Id equals the father's Id; fatherEntity is cast to
            // ProdutoVO inside the expression.
            return Veltatec.Data.Utils.EntityUtils.GetCriteria(() => entity1.Produto.Id == ((ProdutoVO)fatherEntity).Id);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Pixel size of the add/edit window, set after the base load has run.
            this.entityDependenciesGrid.WinCadastro.Width = Unit.Pixel(550);
            this.entityDependenciesGrid.WinCadastro.Height = Unit.Pixel(220);
        }

        protected override void LoadGrid(PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments.LoadGridEventArgs args)
        {
            ProdutoReferenciaVO entity = new ProdutoReferenciaVO();
            // Declares Produto as the column linking each reference to its father; SaveEntity
            // later writes the product through this column's property.
            this.EntityGridUnpersistent.SetFatherDataColumn(() => (object)entity.Produto);
            // Routes every row about to enter the grid through BeforeAddGrid for its timestamp and
            // default-flag handling.
            this.entityDependenciesGrid.BeforeAddGrid += new Action<Veltatec.Domain.Contracts.Contracts.IEntity>(this.BeforeAddGrid);
            args.Configure.Title = "Referência";
            args.Configure.EntityInstance = (Veltatec.Domain.Contracts.Contracts.IEntity)entity;
            // Description column, edited in the form through txtDescricao.
            ControlUtils.AddColumn(args.Configure, () => entity.Descricao, (PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData)new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData()
            {
                Renderer = new PelnoDex.Web.UI.Rendering.Renderer((string)null)
            }, (IEntityControl)this.txtDescricao);
            // The whole entity is bound so the renderer can read Pessoa; a row whose person has Id
            // 15 renders "15 - " followed by NomeRazao, and a row without a person renders null.
            ControlUtils.AddColumn(args.Configure, () => (object)entity, (PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData)new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData()
            {
                Header = "Pessoa (Fornecedor)",
                Renderer = (PelnoDex.Web.UI.Rendering.Renderer)new PelnoDex.Web.UI.Rendering.DelegateTextRenderer((Func<object, string>)(x =>
    {
        ProdutoReferenciaVO produtoReferencia = (ProdutoReferenciaVO)x;
        return produtoReferencia.Pessoa != null ? string.Format("{0} - {1}", (object)produtoReferencia.Pessoa.Id, (object)produtoReferencia.Pessoa.NomeRazao) : (string)null;
    }))
            }, (IEntityControl)null);
            // Same pattern for the packaging: Id and Descricao joined by " - ", or null when no
            // packaging is set.
            ControlUtils.AddColumn(args.Configure, () => (object)entity, (PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData)new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData()
            {
                Header = "Embalagem",
                Renderer = (PelnoDex.Web.UI.Rendering.Renderer)new PelnoDex.Web.UI.Rendering.DelegateTextRenderer((Func<object, string>)(x =>
    {
        ProdutoReferenciaVO produtoReferencia = (ProdutoReferenciaVO)x;
        return produtoReferencia.ProdutoEmbalagem != null ? string.Format("{0} - {1}", (object)produtoReferencia.ProdutoEmbalagem.Id, (object)produtoReferencia.ProdutoEmbalagem.Descricao) : (string)null;
    }))
            }, (IEntityControl)null);
            // Read-only column showing the timestamp that BeforeAddGrid sets.
            ControlUtils.AddColumn(args.Configure, () => entity.DataHora, (PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData)new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData()
            {
                Header = "Data/Hora"
            }, (IEntityControl)null);
            // Default flag, shown through BooleanRendererPtBr and edited through chkPadrao.
            ControlUtils.AddColumn(args.Configure, () => entity.Padrao, (PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData)new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.RowBodyColumnMetaData()
            {
                Renderer = (PelnoDex.Web.UI.Rendering.Renderer)new PelnoDex.Web.UI.Rendering.BooleanRendererPtBr()
            }, (IEntityControl)this.chkPadrao);
            // Binds the person search field to entity.Pessoa, shows the description in
            // txtPessoaDescricao and wires the shared lookup handlers for trigger click and
            // special keys.
            this.txtPessoa.SetDataColumn(() => entity.Pessoa, (Type)null);
            this.txtPessoa.DefaultTextControl = this.txtPessoaDescricao;
            this.txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            this.txtPessoa.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtPessoa.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            // Builds a product carrying the father's serialized key values, so its Id can be
            // passed to the packaging lookup.
            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            produtoEmbalagem.Produto = new ProdutoVO();
            Veltatec.Data.Framework.Util.ManagedEntityUtils.SetPrimaryKey<ProdutoVO>(produtoEmbalagem.Produto, this.EntityGridUnpersistent.FatherEntityKeyValuesSerialized);
            this.txtProdutoEmbalagem.SetDataColumn(() => entity.ProdutoEmbalagem, (Type)null);
            this.txtProdutoEmbalagem.DefaultTextControl = this.txtProdutoEmbalagemDescricao;
            this.txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            this.txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            // Adds that Id as a pre-filter on the packaging lookup's Produto.Id.
            this.txtProdutoEmbalagem.AddPreFilter(() => produtoEmbalagem.Produto.Id, (object)produtoEmbalagem.Produto.Id, false);
            // Loads along with each row the related fields the two text renderers read: packaging
            // Id and Descricao, person Id and NomeRazao.
            args.Configure.ExtraExpressions.AddRange((System.Collections.Generic.IEnumerable<System.Linq.Expressions.Expression<System.Func<object>>>)Veltatec.Data.Framework.Criteria.ExpressionList.New((System.Linq.Expressions.Expression<System.Func<object>>)(() => entity.ProdutoEmbalagem.Id), (System.Linq.Expressions.Expression<System.Func<object>>)(() => entity.ProdutoEmbalagem.Descricao), (System.Linq.Expressions.Expression<System.Func<object>>)(() => entity.Pessoa.Id), (System.Linq.Expressions.Expression<System.Func<object>>)(() => entity.Pessoa.NomeRazao)));
            // Rows are listed by Id in descending order.
            args.Configure.Order = Veltatec.Data.Framework.SqlCommand.OrderByDesc.NewList((System.Linq.Expressions.Expression<System.Func<object>>)(() => entity.Id));
        }

        /// <summary>
        /// Sets the row's timestamp and, when the new row is flagged as default, clears the flag on
        /// every row already in the collection. For example, with A flagged as default and B not,
        /// adding C as default leaves only C flagged.
        /// </summary>
        private void BeforeAddGrid(Veltatec.Domain.Contracts.Contracts.IEntity entity)
        {
            ProdutoReferenciaVO produtoReferenciaVo = (ProdutoReferenciaVO)entity;
            // The timestamp comes from the server clock at the moment the row is added.
            produtoReferenciaVo.DataHora = new DateTime?(DateTime.Now);
            // A row not flagged as default leaves the other rows untouched.
            if (!produtoReferenciaVo.Padrao)
                return;
            // Each stored row is deserialized, its flag cleared and written back with UpdateGrid
            // under its own primary key.
            for (int index = 0; index < this.EntitySerializedCollection.Count; ++index)
            {
                Veltatec.Serialization.Serializable.EntitySerializableObject entitySerializableObject = this.EntitySerializedCollection[index];
                ProdutoReferenciaVO entity1 = Veltatec.Serialization.Serializers.EntitySerializer.EntitySerializableObjectDeserialize<ProdutoReferenciaVO>(entitySerializableObject);
                entity1.Padrao = false;
                this.EntityGridUnpersistent.UpdateGrid(entitySerializableObject.PrimaryKey, (Veltatec.Domain.Contracts.Contracts.IEntity)entity1);
            }
        }

        /// <summary>
        /// Checks that exactly one row is flagged as default, counting only rows not marked
        /// deleted. Success starts true and is set to false together with a message when the rule
        /// fails.
        /// </summary>
        public HasPadraoResult HasReferenciaPadrao(bool obrigatorioAoMenosUm = false)
        {
            int num = this.EntitySerializedCollection.Count(x => !x.IsDeleted);
            ProdutoReferenciaVO suppForExpressionProperty = new ProdutoReferenciaVO();
            HasPadraoResult result = new HasPadraoResult();
            result.Success = true;
            // No rows passes unless obrigatorioAoMenosUm is set.
            if (num == 0 && obrigatorioAoMenosUm)
            {
                result.Message = "É obrigatório cadastrar uma referência!";
                result.Success = false;
            }
            else if (num == 1)
            {
                // A single remaining row is forced to be the default by writing Padrao on its
                // serialized form, and the result stays successful.
                this.EntitySerializedCollection.First(x => !x.IsDeleted).SetField(() => suppForExpressionProperty.Padrao, (object)true);
            }
            else if (num > 1)
            {
                // With more than one row, the rows are deserialized and the default ones counted.
                // Zero or more than one fails; for example, three rows with two flagged gives
                // Success false and the "only one" message.
                System.Collections.Generic.List<ProdutoReferenciaVO> referencias = Veltatec.Serialization.Serializers.EntitySerializer.EntitySerializableObjectCollectionDeserialize<ProdutoReferenciaVO>(this.EntitySerializedCollection.Where(x => !x.IsDeleted).ToList());
                System.Collections.Generic.List<ProdutoReferenciaVO> padroes = referencias.Where(x => x.Padrao).ToList();
                if (padroes.Count == 0)
                {
                    result.Message = "É nessessário definir uma referência como padrão!";
                    result.Success = false;
                }
                if (padroes.Count > 1)
                {
                    result.Message = "Defina apenas uma referência como padrão!";
                    result.Success = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Persists the grid rows for the given product through em and returns the saved list. It
        /// returns null, saving nothing, when the father column is not a BelongsToAttribute.
        /// </summary>
        public override System.Collections.Generic.List<PelnoDexEntity> SaveEntity(
            Veltatec.Data.Framework.Manager.IEntityManager em,
            Veltatec.Domain.Contracts.Contracts.IEntity fatherEntity,
            bool deleteAll = false)
        {
            try
            {
                PelnoDex.Domain.Entities.Cadastro.Produto.ProdutoVO produtoVo = (PelnoDex.Domain.Entities.Cadastro.Produto.ProdutoVO)fatherEntity;
                // A null father throws with "Produto não carregado."; a father of another type
                // fails at the cast above.
                if (produtoVo == null)
                    throw new Exception("Produto não carregado.");
                if (this.EntityGridUnpersistent.FatherDataColumn is Veltatec.Data.Framework.Attributes.BelongsToAttribute)
                {
                    System.Collections.Generic.List<PelnoDexEntity> entityList = this.GetEntityList();
                    // This criteria bounds both the delete-all step and the per-key deletes to
                    // rows of this product.
                    Veltatec.Data.Framework.Criteria.DetachedCriteria properCriteria = this.GetProperCriteria((Veltatec.Domain.Contracts.Contracts.IEntity)produtoVo);
                    // With deleteAll, every stored row matching the product is deleted before the
                    // grid rows are saved.
                    if (deleteAll)
                        em.Delete((Veltatec.Data.Framework.Manager.IManagedEntity)this.EntityGridUnpersistent.EntityInstance, properCriteria);
                    foreach (ProdutoReferenciaVO produtoReferenciaVo in entityList)
                    {
                        // After the delete-all, each entity is marked unloaded before it is saved
                        // again.
                        if (deleteAll)
                            produtoReferenciaVo.MakeUnloaded();
                        // Writes the father product into each row through reflection on the father
                        // column's property.
                        this.EntityGridUnpersistent.FatherDataColumn.Property.SetValue((object)produtoReferenciaVo, (object)produtoVo, (object[])null);
                        em.Save((Veltatec.Data.Framework.Manager.IManagedEntity)produtoReferenciaVo);
                    }

                    // HiddenEntitiesToDelete holds '@'-separated keys; "12@15@" yields deletes for
                    // 12 and 15, and the trailing empty piece is skipped.
                    if (!string.IsNullOrEmpty(((object)this.HiddenEntitiesToDelete.StatelessValue).ToString()))
                    {
                        string[] strArray = ((object)this.HiddenEntitiesToDelete.StatelessValue).ToString().Split('@');
                        foreach (string key in strArray)
                        {
                            if (!string.IsNullOrEmpty(key))
                            {
                                ProdutoReferenciaVO entityToDelete = new ProdutoReferenciaVO();
                                Veltatec.Data.Framework.Util.ManagedEntityUtils.SetPrimaryKey<ProdutoReferenciaVO>(entityToDelete, key);
                                // The key criteria is concatenated with the product criteria, so a
                                // key only deletes a row belonging to this product.
                                em.Delete((Veltatec.Data.Framework.Manager.IManagedEntity)entityToDelete, Veltatec.Data.Framework.Criteria.DetachedCriteria.NewFromKeys(entityToDelete, key).Concat(properCriteria));
                            }
                        }
                    }

                    return entityList;
                }

                return (System.Collections.Generic.List<PelnoDexEntity>)null;
            }
            catch
            {
                throw;
            }
        }

        public void LoadReferencia()
        {
            // Reloads the rows using the grid's current configuration.
            this.EntityGridUnpersistent.LoadEntities(this.EntityGridUnpersistent.Configure);
        }
    }
}
