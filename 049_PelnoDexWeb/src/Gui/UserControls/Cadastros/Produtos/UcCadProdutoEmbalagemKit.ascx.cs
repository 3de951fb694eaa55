/*
 * Manages the kit lines of a product, where each line links a packaging to the parent product with
 * a quantity, a unit sale price and a flag. Page_Load sizes the edit window and attaches the grid
 * events. LoadGrid defines the columns and sets up the packaging search field, which is
 * pre-filtered by the logged company and its default price table. Picking a packaging fills the
 * unit price, validation checks the form before a line is accepted, and BeforeAddGrid copies the
 * chosen packaging into the line. SaveEntity writes the lines under the product and deletes those
 * whose ids were queued in the hidden delete field.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.UserControls.Generic;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Domain.Contracts.Contracts;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Produtos
{
    /// <summary>
    /// Kit lines live in the serialized grid collection until SaveEntity writes them through the
    /// entity manager.
    /// </summary>
    public class UcCadProdutoEmbalagemKit : UcGridUnpersistentBaseControl
    {
        /// <summary>
        /// Grid plus edit window that hosts the kit lines; the grid members of the base class reach
        /// it through EntityGridUnpersistent.
        /// </summary>
        public UcCadGridUnpersistent EntityDependenciesGrid;
        /// <summary>
        /// Only the RightLabel of these two labels is written, by the client script built in
        /// EntityGridUnpersistent_AfterLoadGrid.
        /// </summary>
        public PDynamicLabel lblQuantidadeInfo;
        public PDynamicLabel lblValorTotalInfo;

        #region UI
        protected PPanel pnlPrincipalKit;

        protected CompositeField cpfProdutoEmbalagem;
        protected PEntitySearchField txtProdutoEmbalagem;
        protected PTextBox txtProdutoEmbalagemDescricao;

        protected PCheckBox chkIsPrecoEmbalagem;

        protected PTextBox txtQuantidade;
        protected PTextBox txtPrecoVendaUnitario;
        #endregion
        
        /// <summary>
        /// Exposes the inner grid of EntityDependenciesGrid, which the base class uses for the
        /// collection, father column and entity instance.
        /// </summary>
        public override UcGridUnpersistentBase EntityGridUnpersistent
        {
            get { return EntityDependenciesGrid.EntityGridUnpersistent; }
        }

        /// <summary>
        /// Selects the kit lines whose Produto.Id equals the father's Id; fatherEntity must be a
        /// ProdutoVO, or the cast throws.
        /// </summary>
        public override Veltatec.Data.Framework.Criteria.DetachedCriteria GetCriteria(Veltatec.Domain.Contracts.Contracts.IEntity fatherEntity)
        {
            var entity = new ProdutoEmbalagemKitVO();

            return EntityUtils.GetCriteria(
                () => entity.Produto.Id == ((ProdutoVO)fatherEntity).Id
            );
        }

        /// <summary>
        /// Server event subscriptions do not survive between requests, so the handlers are attached
        /// on every load, postbacks included.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            EntityDependenciesGrid.WinCadastro.Width = 580;
            EntityDependenciesGrid.WinCadastro.Height = 210;

            EntityDependenciesGrid.BeforeAddGrid += EntityDependenciesGrid_BeforeAddGrid;
            EntityDependenciesGrid.AfterItemToolbarClick += EntityDependenciesGrid_AfterItemToolbarClick;
            EntityDependenciesGrid.OnValidateFormFields += EntityDependenciesGrid_OnValidateFormFields;

            EntityDependenciesGrid.EntityGridUnpersistent.AfterLoadGrid += EntityGridUnpersistent_AfterLoadGrid;
        }

        /// <summary>
        /// Adds client script to the grid view's refresh listener, only on the first load, so it is
        /// appended once and not again on each postback. The script sums field 3 (quantity) and
        /// field 4 times field 3 (price × quantity), rounded to 2 places; for lines (2, 1.50) and
        /// (3, 2.00) it shows 5 and 9.00. Positions 3 and 4 follow the column order in LoadGrid, so
        /// reordering those columns changes the totals.
        /// </summary>
        void EntityGridUnpersistent_AfterLoadGrid(PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments.LoadGridEventArgs args)
        {
            if(!IsPostBack)
            {
                // Calcula o total de quantidade e valor total no momento do refresh da grid
                this.EntityDependenciesGrid.EntityGridUnpersistent.gridPanel.GetView().Listeners.Refresh.Handler += @"
                    var grid = " + this.EntityDependenciesGrid.EntityGridUnpersistent.gridPanel.ClientID + @";
                    var lblQuantidade = " + this.lblQuantidadeInfo.RightLabel.ClientID + @";
                    var lblValorTotal = " + this.lblValorTotalInfo.RightLabel.ClientID + @";

                    var quantidade = new Decimal(0);
                    var valorTotal = new Decimal(0);

                    for (var i = 0; i < grid.store.data.length; i++) {
                        quantidade = quantidade.add(new Decimal(parseDecimal(grid.store.data.items[i].data[3])));
                        valorTotal = valorTotal.add(new Decimal(parseDecimal(grid.store.data.items[i].data[4])).mul(new Decimal(parseDecimal(grid.store.data.items[i].data[3]))));
                    }

                    setTextCss(lblQuantidade, quantidade.toDP(2).toNumber());
                    setTextCss(lblValorTotal, valorTotal.toDP(2).toNumber());
                ";
            }
        }

        #region Events

        /// <summary>
        /// For any operation other than Incluir, refills the search field from the selected line's
        /// packaging, so the edit form shows it again.
        /// </summary>
        void EntityDependenciesGrid_AfterItemToolbarClick(CadGridUnpersistentButtonEventArgs args)
        {
            if (args.OperacaoTipoEnum != PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum.Incluir)
            {
                var productKit = (ProdutoEmbalagemKitVO)args.EntityInstance;

                // Carrega o produto
                var ProdutoEmbalagem = productKit.ProdutoEmbalagem;

                EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);
                // Uses the same company and default price table as the pre-filters in LoadGrid, so
                // the refilled entry comes from the same query.
                var tabelaPreco = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresa);

                var filter = new ProdutoConsultaVW()
                {
                    Empresa = empresa,
                    TabelaPreco = tabelaPreco,
                    ProdutoEmbalagem = ProdutoEmbalagem
                };

                txtProdutoEmbalagem.SearchEntityWithoutSearch(filter);
            }
        }

        /// <summary>
        /// The search field holds a ProdutoConsultaVW, so only its ProdutoEmbalagem is copied into
        /// the new line before it enters the grid.
        /// </summary>
        void EntityDependenciesGrid_BeforeAddGrid(Veltatec.Domain.Contracts.Contracts.IEntity entity)
        {
            ProdutoEmbalagemKitVO produto = (ProdutoEmbalagemKitVO)entity;

            ProdutoConsultaVW produtoConsulta = txtProdutoEmbalagem.GetEntityWithoutSearch<ProdutoConsultaVW>();

            produto.ProdutoEmbalagem = produtoConsulta.ProdutoEmbalagem;
        }

        /// <summary>
        /// Sets a blank ProdutoVO as the father instance and binds the father column to Produto;
        /// SaveEntity later assigns the real product.
        /// </summary>
        protected override void LoadGrid(LoadGridEventArgs args)
        {
            var entity = new ProdutoEmbalagemKitVO();
            args.Configure.FatherEntityInstance = new ProdutoVO();
            EntityGridUnpersistent.SetFatherDataColumn(() => entity.Produto);

            args.Configure.Title = "Kit";
            args.Configure.EntityInstance = entity;

            // Columns are added in record-field order: packaging id, description, unit sigla,
            // quantity, unit price, flag. The client totals script depends on quantity being field
            // 3 and price field 4.
            ControlUtils.AddColumn(args.Configure, () => entity.ProdutoEmbalagem.Id, new RowBodyColumnMetaData { Header = "Embalagem", Renderer = new Renderer() });
            ControlUtils.AddColumn(args.Configure, () => entity.ProdutoEmbalagem.Descricao, new RowBodyColumnMetaData { Renderer = new Renderer() });
            ControlUtils.AddColumn(args.Configure, () => entity.ProdutoEmbalagem.ProdutoUnidade.Sigla, new RowBodyColumnMetaData { Renderer = new Renderer() });
            // The trailing control argument ties the column to the edit-window field, so it is
            // used to fill and read that value.
            ControlUtils.AddColumn(args.Configure, () => entity.Quantidade, new RowBodyColumnMetaData { Renderer = new DecimalFlexRenderer() }, txtQuantidade);
            ControlUtils.AddColumn(args.Configure, () => entity.PrecoVendaUnitario, new RowBodyColumnMetaData { Renderer = new DoubleRenderer() }, txtPrecoVendaUnitario);
            ControlUtils.AddColumn(args.Configure, () => entity.IsPrecoEmbalagem, new RowBodyColumnMetaData { Header = "Usa Preço da Embalagem?", Renderer = new BooleanRendererPtBr() }, chkIsPrecoEmbalagem);

            #region Funcionalidade de consulta à produtos
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);

            var tabelaPreco = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresa);

            var produtoConsulta = new ProdutoConsultaVW();
            // Binds the search field to the ProdutoConsultaVW view rather than to the kit entity;
            // BeforeAddGrid pulls the packaging out of it.
            txtProdutoEmbalagem.SetDataColumn(() => produtoConsulta, null);

            //Filtro que será passado para a grid a ser aberta na consulta
            txtProdutoEmbalagem.UniqueKeyExpressionList = ExpressionList.NewList(new Expression<Func<object>>[]
                                                                                              {
                                                                                                  () => produtoConsulta.ProdutoEmbalagem.Id,
                                                                                                  () => produtoConsulta.ProdutoEmbalagem.Ean,
                                                                                                  () => produtoConsulta.ProdutoEmbalagem.Descricao,
                                                                                              });

            //Conjunto de informaçőes que serao exibidas na grid na consulta
            txtProdutoEmbalagem.ExpressionList = ExpressionList.New<object>(new Expression<Func<object>>[]
                                                                                 {
                                                                                     () => produtoConsulta.ProdutoEmbalagem.Id,
                                                                                     () => produtoConsulta.ProdutoEmbalagem.Descricao,
                                                                                     () => produtoConsulta.ProdutoEmbalagem.Produto.Marca.Descricao,
                                                                                     () => produtoConsulta.PrecoVenda
                                                                                 });


            // The description box next to the search field shows the text of the chosen entry.
            txtProdutoEmbalagem.DefaultTextControl = txtProdutoEmbalagemDescricao;

            txtProdutoEmbalagem.ConsultaUrl = "~/Consultas/Produto/FrmConsulta_ProdutoConsulta.aspx";

            // Restricts the search to the logged company and its default price table, so
            // PrecoVenda in the results is that table's price.
            txtProdutoEmbalagem.AddPreFilter(() => produtoConsulta.Empresa.Id, empresa.Id);
            txtProdutoEmbalagem.AddPreFilter(() => produtoConsulta.TabelaPreco.Id, tabelaPreco.Id);

            // Search
            txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            // Both the trigger click and the special key open the search page at ConsultaUrl.
            txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            // When a search completes, TxtProdutoEmbalagem_SearchComplete fills the unit price
            // from the chosen entry.
            txtProdutoEmbalagem.AddSearchComplete(produtoConsulta, TxtProdutoEmbalagem_SearchComplete, pnlPrincipalKit);
            #endregion

            var usuario = PageUtils.GetUsuarioLogado(Page);

            // When IsFormarPreco returns false for this company and user, the price box is
            // disabled and its value comes only from the search result.
            if (!PreferenciaUsuarioEstoqueBusiness.IsFormarPreco(PageUtils.GetEmpresaLogada(Page), usuario))
            {
                txtPrecoVendaUnitario.Disabled = true;
            }

            // After the price field, focus moves to the confirm button of the edit window.
            txtPrecoVendaUnitario.NextComponentFocus = EntityDependenciesGrid.BtnConfirmar;
        }

        /// <summary>
        /// Copies PrecoVenda of the chosen entry into the unit price; this runs whether or not the
        /// price box is disabled.
        /// </summary>
        void TxtProdutoEmbalagem_SearchComplete(Veltatec.Domain.Contracts.Contracts.IEntity entity)
        {
            var produtoConsulta = (ProdutoConsultaVW)entity;

            txtPrecoVendaUnitario.SetTextValue(produtoConsulta.PrecoVenda);
        }

        /// <summary>
        /// Rejects the form by throwing, so the line is not accepted, and the exception message is
        /// what the user sees.
        /// </summary>
        void EntityDependenciesGrid_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            var usuario = PageUtils.GetUsuarioLogado(Page);

            // Valida a os campos na tela de cadastro
            if (txtQuantidade.GetDecimalValue() == 0)
            {
                txtQuantidade.Focus();
                throw new Exception("A quantidade não pode ser 0.");
            }

            // A zero price is refused only for users without the IsFormarPreco preference; users
            // with it may save a zero-priced line.
            if (!PreferenciaUsuarioEstoqueBusiness.IsFormarPreco(PageUtils.GetEmpresaLogada(Page), usuario)
                && txtPrecoVendaUnitario.GetDecimalValue() == 0)
            {
                throw new Exception("Este usuário não tem permissão para lançar uma embalagem no kit com valor zerado.");
            }
        }
        #endregion

        /// <summary>
        /// True when the serialized grid collection holds at least one line, counting lines not yet
        /// saved.
        /// </summary>
        public bool HasKit()
        {
            var size = EntitySerializedCollection.Count;

            if (size > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes the grid lines under the given product. Throws if the product is null, and
        /// returns null without saving when the father column is not a BelongsToAttribute.
        /// </summary>
        public override List<PelnoDexEntity> SaveEntity(IEntityManager em, Veltatec.Domain.Contracts.Contracts.IEntity fatherEntity, bool deleteAll = false)
        {
            var produto = (ProdutoVO)fatherEntity;

            if (produto == null)
            {
                throw new Exception("Produto não carregado.");
            }

            if (EntityGridUnpersistent.FatherDataColumn is Veltatec.Data.Framework.Attributes.BelongsToAttribute)
            {
                List<PelnoDexEntity> produtosKit = GetEntityList();
                DetachedCriteria criteria = GetProperCriteria(fatherEntity);

                // With deleteAll, every stored line of the product is deleted first so the lines
                // are inserted again in grid order; this must come before the saves below.
                if(deleteAll)
                {
                    // Apaga todos os registros para ir inserindo mantendo a ordem.
                    em.Delete(EntityGridUnpersistent.EntityInstance, criteria);
                }

                foreach (var item in produtosKit)
                {
                    var produtoEmbalagemKit = (ProdutoEmbalagemKitVO)item;

                    // After the bulk delete, each line is marked unloaded so Save inserts it again
                    // instead of updating a deleted row.
                    if (deleteAll)
                    {
                        produtoEmbalagemKit.MakeUnloaded();
                    }

                    // Assigns the real parent product, replacing the blank ProdutoVO set as the
                    // father instance in LoadGrid.
                    produtoEmbalagemKit.Produto = produto;

                    em.Save(produtoEmbalagemKit);
                }

                // The hidden field holds ids joined by '@'; for example "12@15@" splits into "12",
                // "15" and "", and the empty piece is skipped.
                if (!String.IsNullOrEmpty(Convert.ToString(HiddenEntitiesToDelete.StatelessValue)))
                {
                    string[] entitiesToDeleteArray = HiddenEntitiesToDelete.StatelessValue.ToString().Split('@');
                    foreach (var id in entitiesToDeleteArray)
                    {
                        if (!String.IsNullOrEmpty(id))
                        {
                            var produtoEmbalagemKitExcluir = new ProdutoEmbalagemKitVO();
                            // SetPrimaryKey turns the string id into the entity's typed Id, which
                            // is then used in the delete criteria.
                            ManagedEntityUtils.SetPrimaryKey(produtoEmbalagemKitExcluir, id);
                            var idExcluir = produtoEmbalagemKitExcluir.Id;
                            var kitExcluir = new ProdutoEmbalagemKitVO();
                            // The criteria also match Produto.Id, so a queued id deletes nothing
                            // unless it belongs to this product.
                            em.Delete(kitExcluir, EntityUtils.GetCriteria(
                                () => kitExcluir.Id == idExcluir && kitExcluir.Produto.Id == produto.Id
                            ));
                        }
                    }
                }

                // Returns the saved lines; with deleteAll they are new inserts.
                return produtosKit;
            }

            return null;
        }
    }
}
