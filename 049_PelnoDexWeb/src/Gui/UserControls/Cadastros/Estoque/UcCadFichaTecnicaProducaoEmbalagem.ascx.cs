/*
 * Lets the user edit the packaging rows (FichaTecnicaProducaoEmbalagemVO) of a
 * FichaTecnicaProducaoVO parent in a grid that is not saved on its own, and writes them when the
 * parent is saved. LoadGrid sets up the parent link, the columns, the packaging search field and
 * the row order. GetCriteria limits rows to the parent's Id, and GetExpressions lists the
 * properties the rows carry. Page_Load sizes the edit window and hooks validation, which rejects a
 * row with no packaging or a quantity that is not positive. SaveEntity attaches the parent to each
 * grid row and saves it.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Extensions;
using Veltatec.Data.Framework.Manager;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Estoque
{
    public partial class UcCadFichaTecnicaProducaoEmbalagem : UcGridUnpersistentBaseControl
    {
        /// <summary>
        /// Hands back the grid held by EntityDependenciesGrid, so the base class and the calls here
        /// (SetFatherDataColumn, FatherDataColumn, GetEntityList) all work on that one grid.
        /// </summary>
        public override UcGridUnpersistentBase EntityGridUnpersistent
        {
            get
            {
                return this.EntityDependenciesGrid.EntityGridUnpersistent;
            }
        }

        /// <summary>
        /// Método que diz as  colunas que serão exibidas  na grid e em qual ordem serão usadas.
        /// </summary>
        /// <param name="fatherEntity">Pai da Entidade</param>
        /// <returns></returns>
        public override IEnumerable<Expression<Func<object>>> GetExpressions(IEntity fatherEntity)
        {
            // The new instance gives the lambdas a typed object on which to name property paths
            // such as ProdutoEmbalagem.Descricao.
            var entity = new FichaTecnicaProducaoEmbalagemVO();

            // Besides the four fields shown as columns in LoadGrid, the list also carries the row
            // Id, the parent Id and the packaging Id.
            var expressionsList = ExpressionList.NewList(() => entity.Id, 
                                                         () => entity.FichaTecnicaProducao.Id,
                                                         () => entity.ProdutoEmbalagem.Id,
                                                         () => entity.ProdutoEmbalagem.Descricao,
                                                         () => entity.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                                                         () => entity.Quantidade);

            return expressionsList;
        } 

        /// <summary>
        /// Método que faz a criteria, onde pode ser feito filtros para a grid.
        /// </summary>
        /// <param name="fatherEntity">Pai da Entidade</param>
        /// <returns></returns>
        public override DetachedCriteria GetCriteria(IEntity fatherEntity)
        {
            var entity = new FichaTecnicaProducaoEmbalagemVO();
            // The cast means the parent passed in must be a FichaTecnicaProducaoVO; rows match
            // when their FichaTecnicaProducao.Id equals the parent's Id.
            return EntityUtils.GetCriteria(() => entity.FichaTecnicaProducao.Id == ((FichaTecnicaProducaoVO)fatherEntity).Id);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            this.EntityDependenciesGrid.WinCadastro.Width  = 500;
            this.EntityDependenciesGrid.WinCadastro.Height = 155;

            // Page objects are rebuilt on each ASP.NET request, so the handler is attached again
            // on every load.
            this.EntityDependenciesGrid.OnValidateFormFields += new ValidateFormFieldsEventHandler(this.EntityDependenciesGrid_OnValidateFormFields);

            // From the quantity field, focus passes straight to the grid's confirm button.
            this.txtQuantidade.NextComponentFocus = this.EntityDependenciesGrid.BtnConfirmar;
        }

        private void EntityDependenciesGrid_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            // Validation reports failure by throwing. Focus is moved first, so it lands on the
            // field that failed.
            if (this.txtProdutoEmbalagem.Text.IsEmpty())
            {
                this.txtProdutoEmbalagem.Focus();
                throw new Exception("É necessário selecionar uma embalagem.");
            }

            decimal quantidade = this.txtQuantidade.GetDecimalValue();

            // A quantity of 0 or -1.5 is rejected, and 0.001 is accepted.
            if (quantidade <= 0)
            {
                this.txtQuantidade.Focus();
                throw new Exception("A quantidade deve ser maior que zero.");
            }
        }

        /// <summary>
        /// Método que faz o encaixe da grid, toda explicação pode estar visualizando a tela de
        /// "FrmCad_GridUnpersistentBase".
        /// </summary>
        /// <param name="args">Argumentos</param>
        protected override void LoadGrid(LoadGridEventArgs args)
        {
            var entity = new FichaTecnicaProducaoEmbalagemVO();

            // The empty FichaTecnicaProducaoVO gives the grid its parent type, and
            // FichaTecnicaProducao is named as the property linking a row to it. SaveEntity later
            // tests that father column for BelongsToAttribute.
            args.Configure.FatherEntityInstance = new FichaTecnicaProducaoVO();
            this.EntityGridUnpersistent.SetFatherDataColumn(() => entity.FichaTecnicaProducao);

            args.Configure.Title = "Embalagem";
            args.Configure.EntityInstance = entity;

            // Only the quantity column is bound to an edit control (txtQuantidade). The packaging
            // is set through txtProdutoEmbalagem's SetDataColumn below.
            ControlUtils.AddColumn(args.Configure, () => entity.ProdutoEmbalagem.Id, new RowBodyColumnMetaData { Header = "Código" }, null);
            ControlUtils.AddColumn(args.Configure, () => entity.ProdutoEmbalagem.Descricao, new RowBodyColumnMetaData { Header = "Descrição" }, null);
            ControlUtils.AddColumn(args.Configure, () => entity.ProdutoEmbalagem.ProdutoUnidade.Sigla, new RowBodyColumnMetaData { Header = "UN" }, null);
            ControlUtils.AddColumn(args.Configure, () => entity.Quantidade, new RowBodyColumnMetaData { Header = "Quantidade", Renderer = new DecimalFlexRenderer(null, null) }, this.txtQuantidade);

            var produtoEmbalagem = new ProdutoEmbalagemVO();
            this.txtProdutoEmbalagem.SetDataColumn(() => entity.ProdutoEmbalagem);
            // Id and Ean of ProdutoEmbalagemVO are both registered as unique keys on the search
            // field.
            this.txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
            this.txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
            // The description goes to txtProdutoEmbalagemDescricao. The trigger click and
            // special-key events go to the shared UserControlsExtension handlers, with ConsultaUrl
            // as the lookup page.
            this.txtProdutoEmbalagem.DefaultTextControl = this.txtProdutoEmbalagemDescricao;
            this.txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            this.txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // adiciona o mínimo de expressões necessárias em args.Configure.Order para fazer a 
            // ordenação dos dados.
            args.Configure.Order = OrderByDesc.NewList(() => entity.Id);
        }

        /// <summary>
        /// Método que faz o save da entidade no banco de dados.
        /// </summary>
        /// <param name="em">Entity Manager</param>
        /// <param name="fatherEntity">Pai da Entidade</param>
        /// <returns></returns>
        public override List<PelnoDexEntity> SaveEntity(IEntityManager em, IEntity fatherEntity, bool deleteAll = false)
        {
            // A missing parent stops the save before any row is written.
            FichaTecnicaProducaoVO fatherProduto = (FichaTecnicaProducaoVO)fatherEntity;
            if (fatherProduto.IsNull())
            {
                throw new Exception("Ficha Técnica não carregada.");
            }

            // Rows are written only when the father column is a BelongsToAttribute. Otherwise an
            // empty list comes back and nothing is saved.
            if (this.EntityGridUnpersistent.FatherDataColumn is BelongsToAttribute)
            {
                var entityList = this.GetEntityList();

                // Cast throws if any grid item is not this VO type. Setting FichaTecnicaProducao
                // before em.Save makes each saved row point at the parent being saved. deleteAll
                // has no effect here: rows are saved, never deleted.
                foreach (FichaTecnicaProducaoEmbalagemVO item in entityList.Cast<FichaTecnicaProducaoEmbalagemVO>())
                {
                    item.FichaTecnicaProducao = fatherProduto;
                    em.Save(item);
                }

                // Returns the same list, now with the parent set on each row.
                return entityList;
            }

            return new List<PelnoDexEntity>();
        }
    }
}
