/*
 * Lists, edits and bulk-rebuilds the item lines of one stock inventory. Almost every handler
 * identifies that inventory by decrypting the "InventarioPrimaryKey" request parameter. OnInit
 * adds the action menu items to the consulta grid, and Page_Load wires the grid events, the
 * product search field and the buttons of two dialogs on every request. Single items are saved
 * through windowInventarioItem. The bulk import goes through windowDataInicial and a yes/no
 * confirmation, then deletes every item and recreates them from a stock query inside one
 * transaction. After each grid fill, two aggregate queries recompute the totals shown in
 * lblEstoqueTotal, and EstoqueInventario is loaded lazily and shared by the import and delete
 * paths.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Domain.Enums.Financeiro;
using System.Linq.Expressions;
using System.Linq;
using PelnoDex.Web.Gui.Master.Pages;
using Ext.Net;
using System.Web.UI.WebControls;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids;

namespace PelnoDex.Web.Operacoes.Estoque
{
    public partial class FrmEstoqueInventarioItem : WPGenerica
    {
        /// <summary>
        /// Cached inventory used by the import and delete-all paths. It stays null until
        /// LoadEstoqueInventario fills it, and since ASP.NET builds a new page instance for each
        /// request, it is reloaded on every request that needs it.
        /// </summary>
        public EstoqueInventarioVO EstoqueInventario { get; set; }

        /// <summary>
        /// The menu items are rebuilt on every request, postbacks included, so their direct-event
        /// handlers are registered again before the event is dispatched.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            //Opções registro
            PMenuItem menuLancarInventarioItem = new PMenuItem();
            menuLancarInventarioItem.ID = "menuLancarInventarioItem";
            menuLancarInventarioItem.Text = "Lançar Item";
            menuLancarInventarioItem.IconCls = "css-class-btnIncluir";
            menuLancarInventarioItem.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.menuLancarInventario_Click);
            consulta.AddMenuItemAcoes(menuLancarInventarioItem);

            PMenuItem menuEditarInventarioItem = new PMenuItem();
            menuEditarInventarioItem.ID = "menuEditarInventarioItem";
            menuEditarInventarioItem.Text = "Editar Item";
            menuEditarInventarioItem.IconCls = "css-class-btnEditar";
            menuEditarInventarioItem.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.menuEditarInventario_Click);
            consulta.AddMenuItemAcoes(menuEditarInventarioItem);

            PMenuItem menuCancelarInventarioItem = new PMenuItem();
            menuCancelarInventarioItem.ID = "menuCancelarInventarioItem";
            menuCancelarInventarioItem.Text = "Cancelar Item";
            menuCancelarInventarioItem.IconCls = "css-class-btnCancelar";
            menuCancelarInventarioItem.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.menuCancelarInventarioItem_Click);
            consulta.AddMenuItemAcoes(menuCancelarInventarioItem);

            PMenuItem menuCancelarTodosItem = new PMenuItem();
            menuCancelarTodosItem.ID = "menuCancelarTodosItem";
            menuCancelarTodosItem.Text = "Cancelar Todos";
            menuCancelarTodosItem.IconCls = "css-class-btnCancelar";
            // Unlike the other items, this one gets a client listener from
            // MessageUtils.ConfirmYesNoConfigure and hands it menuCancelarTodosItems_Click, a
            // DirectMethod that deletes only when its Boolean argument is true.
            menuCancelarTodosItem.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente excluir todos os itens?", 
                this.menuCancelarTodosItems_Click);
            consulta.AddMenuItemAcoes(menuCancelarTodosItem);

            //Opções registro
            PMenuItem menuImportarTodasEmbalagens = new PMenuItem();
            menuImportarTodasEmbalagens.ID = "menuImportarTodasEmbalagens";
            menuImportarTodasEmbalagens.Text = "Importar Todas Embalagens";
            menuImportarTodasEmbalagens.IconCls = "css-class-btnEditar";
            menuImportarTodasEmbalagens.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.menuImportarTodasEmbalagens_Click);
            consulta.AddMenuItemAcoes(menuImportarTodasEmbalagens);
        }

        /// <summary>
        /// Wiring is redone on every request, because event subscriptions do not survive postbacks.
        /// Any error is shown to the user instead of escaping the page.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                base.Page_Load(sender, e);

                // The grid receives the outer master page, that is, the master of
                // WMGenericDefault, not the layout page returned by the shadowed Master property.
                consulta.Master = (System.Web.UI.MasterPage)this.Master.Master;
                consulta.GridPanel.HiddenPreFilters = this.hiddenPreFilters;
                consulta.PrepareGrid += new ConsultaEventHandler(this.ConsultaFrmLoad);
                consulta.PrepareGridFilters += new Action(this.consulta_PrepareGridFilters);
                // After every grid load the totals label is recomputed, so it follows inserts,
                // edits and deletes that end in a reload.
                consulta.GridPanel.FillDataComplete += consulta_FillDataComplete;

                // The produto instance is only a template that binds the search field to ProdutoVO
                // columns; no data is read from it here.
                ProdutoVO produto = new ProdutoVO();
                txtProduto.SetDataColumn(() => produto);
                txtProduto.DefaultTextControl = txtProdutoDescricao;
                txtProduto.ConsultaUrl = "~/Cadastros/Produto/FrmCad_Produto.aspx";
                txtProduto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtProduto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // When a search picks a product, txtProduto_SearchComplete prefills the price
                // field with that product's purchase price.
                txtProduto.AddSearchComplete(produto, txtProduto_SearchComplete);

                btnConfirmarItem.DirectClick += this.btnConfirmarItem_Click;
                // Cancel buttons hide their window through a client listener, with no server round
                // trip and nothing saved.
                btnCancelarItem.Listeners.Click.Handler += ExtHelper.Hide(windowInventarioItem);

                btnConfirmarDataInicial.DirectClick += btnConfirmarDataInicial_Click;
                btnCancelarDataInicial.Listeners.Click.Handler += ExtHelper.Hide(windowDataInicial);

                // Focus moves from the quantity field straight to the confirm button.
                txtEstoque.SetNextFocusComponent(btnConfirmarItem);

                // The price-type combo is filled only on the first load. Its SelectedIndex is
                // later passed as-is to the stock query in ImportarTodasEmbalagens.
                if (!IsPostBack)
                {
                    cmbTipoPreco.FillFromEnum<TipoPrecoEnum>();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Works as an upsert keyed by inventory, company and product, so each product appears at
        /// most once per inventory. If product 10 already has quantity 5 and the user confirms 8,
        /// the stored quantity becomes 8, not 13.
        /// </summary>
        private void btnConfirmarItem_Click(object sender, EventArgs e)
        {
            try
            {
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

                //Produto
                ProdutoVO produto = new ProdutoVO();
                // Only the Id is loaded; a null result means no product was chosen, and the thrown
                // message leaves the window open.
                produto = txtProduto.GetEntity<ProdutoVO>(ExpressionList.New(() => produto.Id));
                if (produto == null)
                {
                    txtProduto.Focus();
                    throw new Exception("Insira uma embalagem.");
                }

                decimal estoque = txtEstoque.GetDecimalValue();

                EstoqueInventarioVO inventario = new EstoqueInventarioVO();
                // Only the key is set on this instance, yet the criteria below read both Id and
                // Empresa.Id from it, so the decrypted key is expected to carry both.
                inventario.SetPrimaryKey(EncryptUtils.Decrypt(Request["InventarioPrimaryKey"]));

                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        EstoqueInventarioItemVO entity = new EstoqueInventarioItemVO();
                        // A miss yields null, which is replaced by a new entity so that Save
                        // inserts instead of updating.
                        entity = em.GetEntityByCriteria(entity, ExpressionList.New(() => entity.Produto.Id),
                        DetachedCriteria.New(
                            () => entity.EstoqueInventario.Id == inventario.Id,
                            () => entity.EstoqueInventario.Empresa.Id == inventario.Empresa.Id,
                            () => entity.Produto.Id == produto.Id))
                        ?? new EstoqueInventarioItemVO();

                        entity.EstoqueInventario = inventario;
                        // User and timestamp are overwritten on every save, so they record the
                        // last person to confirm the item, not the first.
                        entity.Usuario = usuario;
                        entity.DataHora = DateTime.Now;

                        entity.Produto = produto;
                        entity.Estoque = estoque;
                        // The price comes from the text box, which CarregarProdutoEmbalagem
                        // prefilled but the user may have edited.
                        entity.Preco = txtPreco.GetDecimalValue();

                        em.Save(entity);

                        em.CommitTransaction();
                    }
                    catch
                    {
                        // Rolling back and rethrowing sends the message to the outer catch, which
                        // skips Hide and ReloadGrid, so the window stays open with the user's
                        // input.
                        em.RollbackTransaction();
                        throw;
                    }
                }

                windowInventarioItem.Hide();
                consulta.ReloadGrid();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Checks only that a date is given and that one stock option is chosen, then asks for
        /// confirmation. Nothing is deleted here; the answer is passed on to
        /// ImportarTodasEmbalagens.
        /// </summary>
        private void btnConfirmarDataInicial_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (txtDataFinal.GetDateTime().HasValue == false)
                {
                    txtDataFinal.Focus();
                    throw new Exception("Data Inválida");
                }

                if (rdEstoqueFiscal.Checked == false && rdEstoqueGerencial.Checked == false)
                {
                    throw new Exception("Selecione uma opção de Estoque");
                }

                MessageUtils.ConfirmYesNo("Confirmar Importação", "Para importar o estoque atual de todas as embalagens\n" +
                    "é necessário excluir todos os lançamentos atuais para este inventário." +
                    "\nTem certeza que deseja realizar esta ação?", ImportarTodasEmbalagens);
            }
            catch (Exception ex)
            {
                // Validation failures appear as a notification, not as an application error
                // dialog.
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// The criteria argument is ignored, so the totals always cover the whole inventory, not
        /// just the rows the grid's filters leave visible.
        /// </summary>
        private void consulta_FillDataComplete(DetachedCriteria obj)
        {
            try
            {
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    EstoqueInventarioVO inventario = new EstoqueInventarioVO();
                    inventario.SetPrimaryKey(EncryptUtils.Decrypt(Request["InventarioPrimaryKey"]));

                    EstoqueInventarioItemVO estoqueInventarioItem = new EstoqueInventarioItemVO();
                    estoqueInventarioItem.Produto = new ProdutoVO();
                    ProdutoEmbalagemVO produtoEmbalagemTrib = new ProdutoEmbalagemVO();
                    // The value total divides each quantity times price by the QtdeEmbalagem of
                    // the product's tributable packaging. Example: 10 units at 3.00 with
                    // QtdeEmbalagem 1 and 4 units at 2.00 with QtdeEmbalagem 2 give 30 + 4 =
                    // 34.00. Nvl turns the null sum of an empty inventory into 0.
                    DBSelectQuery qEstoqueCusto = DBQuery.Select()
                        .Field(DBFunction.Function(
                            Function.Nvl,
                            DBAggregate.Aggregate(AggregateFunction.Sum,
                                DBCalc.Divide(
                                    DBCalc.Times(
                                        DBField.Field(() => estoqueInventarioItem.Estoque),
                                        DBField.Field(() => estoqueInventarioItem.Preco)),
                                    DBField.Field(() => produtoEmbalagemTrib.QtdeEmbalagem, produtoEmbalagemTrib.TableAttribute.Name))),
                            DBConst.Decimal(0)))
                        .From(estoqueInventarioItem)
                        .InnerJoin(estoqueInventarioItem.Produto.TableAttribute.Name).On(
                            DBField.Field(() => estoqueInventarioItem.Produto.Id, estoqueInventarioItem.TableAttribute.Name),
                            Compare.Equal,
                            DBField.Field(() => estoqueInventarioItem.Produto.Id, estoqueInventarioItem.Produto.TableAttribute.Name))
                        .InnerJoin(produtoEmbalagemTrib.TableAttribute.Name).On(
                            DBField.Field(() => produtoEmbalagemTrib.Id, produtoEmbalagemTrib.TableAttribute.Name),
                            Compare.Equal,
                            DBField.Field(() => estoqueInventarioItem.Produto.ProdutoEmbalagemTributavel, 
                                estoqueInventarioItem.Produto.TableAttribute.Name))
                        .WhereField(estoqueInventarioItem.TableAttribute.Name, () => estoqueInventarioItem.EstoqueInventario.Empresa.Id,
                                      Compare.Equal, DBConst.Int32(inventario.Empresa.Id))
                        .AndWhere(estoqueInventarioItem.TableAttribute.Name, () => estoqueInventarioItem.EstoqueInventario.Id,
                                      Compare.Equal, DBConst.Int32(inventario.Id));

                    // The query object is rendered into SQL text for the current database and
                    // executed as a single scalar.
                    String sqlCusto = qEstoqueCusto.ToSQLString(em.DatabaseSqlBuilder(), false);
                    var estoqueCusto = em.ExecuteScalar<decimal>(sqlCusto);

                    // The quantity total joins only the product table, whereas the value total
                    // above also needs a tributable packaging row, so items whose product has none
                    // count toward quantity but not toward value.
                    DBSelectQuery qEstoque = DBQuery.Select()
                        .Field(DBFunction.Function(
                            Function.Nvl,
                            DBAggregate.Aggregate(AggregateFunction.Sum, 
                                DBField.Field(() => estoqueInventarioItem.Estoque)),
                            DBConst.Decimal(0)))
                        .From(estoqueInventarioItem)
                        .InnerJoin(estoqueInventarioItem.Produto.TableAttribute.Name).On(
                            DBField.Field(() => estoqueInventarioItem.Produto.Id, estoqueInventarioItem.TableAttribute.Name),
                            Compare.Equal,
                            DBField.Field(() => estoqueInventarioItem.Produto.Id, estoqueInventarioItem.Produto.TableAttribute.Name))
                        .WhereField(estoqueInventarioItem.TableAttribute.Name, () => estoqueInventarioItem.EstoqueInventario.Empresa.Id,
                                      Compare.Equal, DBConst.Int32(inventario.Empresa.Id))
                        .AndWhere(estoqueInventarioItem.TableAttribute.Name, () => estoqueInventarioItem.EstoqueInventario.Id,
                                      Compare.Equal, DBConst.Int32(inventario.Id));

                    String sql = qEstoque.ToSQLString(em.DatabaseSqlBuilder(), false);
                    var estoque = em.ExecuteScalar<decimal>(sql);

                    // Both totals are shown with two decimals, for example "Estoque Quantidade
                    // Total: 14.00 - Valor Total: 34.00" in the example above.
                    lblEstoqueTotal.Text = "Estoque Quantidade Total: " + String.Format("{0:0.00}", estoque) + " - Valor Total: " + String.Format("{0:0.00}", estoqueCusto);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Loads the price for the key currently held by the search field.
        /// </summary>
        private void btnProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                CarregarProdutoEmbalagem(txtProduto.TextKey);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// The search result is a managed entity, and its primary key is what
        /// CarregarProdutoEmbalagem resolves.
        /// </summary>
        private void txtProduto_SearchComplete(IEntity obj)
        {
            try
            {
                CarregarProdutoEmbalagem(((IManagedEntity)obj).PrimaryKey);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Looks up the product's row in the stock view for the inventory's company and copies its
        /// tributable-unit purchase price into txtPreco. The quantity field is left untouched.
        /// </summary>
        private void CarregarProdutoEmbalagem(string primaryKey)
        {
            ProdutoVO produto = new ProdutoVO();
            produto.SetPrimaryKey(primaryKey);

            EstoqueInventarioVO inventario = new EstoqueInventarioVO();
            inventario.SetPrimaryKey(EncryptUtils.Decrypt(Request["InventarioPrimaryKey"]));

            ProdutoEstoqueIndividualVW entity = new ProdutoEstoqueIndividualVW();
            entity = EntityUtils.GetEntityByCriteria<ProdutoEstoqueIndividualVW>(entity,
                ExpressionList.New(() => entity.Produto.Id, () => entity.Produto.PrecoCompraUnidadeTributavel,
                () => entity.EstoqueAtual),
                DetachedCriteria.New(
                    () => entity.Produto.Id == produto.Id,
                    () => entity.Empresa.Id == inventario.Empresa.Id));

            txtPreco.SetTextValue(entity.Produto.PrecoCompraUnidadeTributavel);
        }

        /// <summary>
        /// Runs only while the property is null, so repeated calls in the same request, such as the
        /// ones from ImportarTodasEmbalagens and ExcluirTodosItems, reuse the loaded inventory. It
        /// opens its own entity manager, separate from any caller's.
        /// </summary>
        private void LoadEstoqueInventario()
        {
            if (this.EstoqueInventario == null)
            {
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        EstoqueInventarioVO estoqueInventarioVO = new EstoqueInventarioVO();
                        // The property briefly holds a key-only instance so NewFromKeys can build
                        // the criteria from its PrimaryKey. The query result, loaded with its Data
                        // column, then replaces it.
                        this.EstoqueInventario = new EstoqueInventarioVO();
                        this.EstoqueInventario.SetPrimaryKey(EncryptUtils.Decrypt(Request["InventarioPrimaryKey"]));
                        EstoqueInventario = em.GetEntityByCriteria(estoqueInventarioVO,
                            ExpressionList.New(() => estoqueInventarioVO.Data),
                            DetachedCriteria.NewFromKeys(estoqueInventarioVO, EstoqueInventario.PrimaryKey));
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Receives the answer of the confirmation raised in btnConfirmarDataInicial_Click. On "no"
        /// it returns at once, which also skips the Hide at the end, so windowDataInicial stays
        /// open.
        /// </summary>
        [DirectMethod(Namespace= "PelnoDex.Web.Operacoes.Estoque", ShowMask = true)]
        public void ImportarTodasEmbalagens(Boolean value)
        {
            try
            {
                if (value == false)
                {
                    return;
                }

                UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        // The delete and every insert share this transaction, so a failure on any
                        // row rolls back the deletion too and the previous items survive.
                        em.BeginTransaction();

                        this.LoadEstoqueInventario();
                        this.ExcluirTodosItems(em);

                        // The chosen date is formatted as yyyy.MM.dd text before being handed to
                        // the SQL builder.
                        String data = FormaterUtils.FormatDate(txtDataFinal.GetDateTime(), "yyyy.MM.dd");
                        // Stock is computed for the inventory's company at the chosen date, using
                        // the selected price-type index. rdEstoqueGerencial decides between
                        // managerial stock and fiscal stock.
                        String sql = EstoqueBusiness.GetSqlEstoqueFiscalPorData(EstoqueInventario.Empresa,
                            cmbTipoPreco.SelectedIndex, data, rdEstoqueGerencial.Checked, true);

                        var dt = em.GetDataTable(sql);
                        // Each row is expected to hold cProduto, EstoqueAtual and Preco columns,
                        // and one item is created per row.
                        foreach (System.Data.DataRow row in dt.Rows)
                        {
                            EstoqueInventarioItemVO item = new EstoqueInventarioItemVO();
                            item.EstoqueInventario = this.EstoqueInventario;
                            item.Usuario = usuario;
                            item.DataHora = DateTime.Now;
                            // Only imported items get a reference date; items saved from
                            // windowInventarioItem leave it as it was.
                            item.DataReferencia = txtDataFinal.GetDateTime();
                            item.Produto = new ProdutoVO();
                            item.Produto.SetEntityId(ConvertibleUtils.ToInteger(DataRowUtils.GetValue(row, "cProduto")));
                            item.Estoque = ConvertibleUtils.ToDecimal(DataRowUtils.GetValue(row, "EstoqueAtual"));
                            // Negative stock is clamped, so a row with EstoqueAtual -3 is saved
                            // with quantity 0.
                            if (item.Estoque < 0)
                            {
                                item.Estoque = 0;
                            }
                            item.Preco = ConvertibleUtils.ToDecimal(DataRowUtils.GetValue(row, "Preco"));

                            em.Save(item);
                        }

                        em.CommitTransaction();

                        // The grid reloads only after a successful commit, which also refreshes
                        // the totals label.
                        consulta.GridPanel.Reload();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }

            // Also runs after an error has been shown, closing the date window in that case too.
            windowDataInicial.Hide();
        }

        private void ExcluirTodosItems()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    ExcluirTodosItems(em);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Deletes every item of the cached inventory for its company in one statement. It uses the
        /// caller's entity manager, so it joins whatever transaction the caller has open.
        /// </summary>
        private void ExcluirTodosItems(IEntityManager em)
        {
            this.LoadEstoqueInventario();

            EstoqueInventarioItemVO item = new EstoqueInventarioItemVO();
            em.Delete(item, DetachedCriteria.New(
                () => item.EstoqueInventario.Id == EstoqueInventario.Id,
                () => item.EstoqueInventario.Empresa.Id == EstoqueInventario.Empresa.Id));
        }

        /// <summary>
        /// Prefills the date with the inventory's own date before showing the import window.
        /// </summary>
        private void menuImportarTodasEmbalagens_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.LoadEstoqueInventario();

                txtDataFinal.SetValue(EstoqueInventario.Data);
                windowDataInicial.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void menuLancarInventario_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Clearing the fields stops values left over from a previous edit from being saved
                // as a new item.
                ControlUtils.LimpaTodosOsCamposNoContainer(windowInventarioItem);
                windowInventarioItem.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Fills windowInventarioItem from the selected row. Saving goes through
        /// btnConfirmarItem_Click, which matches items by product, so picking a different product
        /// there writes to that product's item instead of renaming this one.
        /// </summary>
        private void menuEditarInventario_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (consulta.GetSelectedId == null)
                {
                    throw new Exception("É necessário selecionar um inventário.");
                }

                EstoqueInventarioItemVO item = new EstoqueInventarioItemVO();
                item = consulta.GetSelectedEntity<EstoqueInventarioItemVO>(ExpressionList.New(() => item.Produto.Id,
                    () => item.Produto.Descricao, () => item.Preco, () => item.Estoque));

                ControlUtils.LimpaTodosOsCamposNoContainer(windowInventarioItem);
                // The price is set after the product so that the item's stored price, not a
                // freshly looked-up purchase price, is what the window shows.
                txtProduto.SearchEntityWithoutSearch(item.Produto);
                txtPreco.SetTextValue(item.Preco);
                txtEstoque.SetTextValue(item.Estoque);

                windowInventarioItem.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Deletes all items only when the confirmation answer is true, then reloads the grid so
        /// the totals refresh.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Estoque", ShowMask = true)]
        public void menuCancelarTodosItems_Click(Boolean value)
        {
            try
            {
                if (value)
                {
                    this.ExcluirTodosItems();
                    consulta.ReloadGrid();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Deletes just the selected item in its own operation and then reloads the grid.
        /// </summary>
        private void menuCancelarInventarioItem_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (consulta.GetSelectedId == null)
                {
                    throw new Exception("É necessário selecionar um inventário.");
                }

                EstoqueInventarioItemVO item = new EstoqueInventarioItemVO();
                // Only the product id column is requested; the selected row's key decides which
                // item DeleteSingleOperation removes.
                item = consulta.GetSelectedEntity<EstoqueInventarioItemVO>(ExpressionList.New(() => item.Produto.Id));

                item.DeleteSingleOperation();
                consulta.ReloadGrid();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Pre-filters pin the grid to this inventory and its company. The user can filter only by
        /// product and by description.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            EstoqueInventarioItemVO entityInstance = new EstoqueInventarioItemVO();

            EstoqueInventarioVO inventario = new EstoqueInventarioVO();
            inventario.SetPrimaryKey(EncryptUtils.Decrypt(Request["InventarioPrimaryKey"]));

            consulta.GridPanel.InitFilters(entityInstance, false, false, false); //não coloca controles nas propriedades
            consulta.GridPanel.AddPreFilter(() => entityInstance.EstoqueInventario.Id, inventario.Id); ;
            consulta.GridPanel.AddPreFilter(() => entityInstance.EstoqueInventario.Empresa.Id, inventario.Empresa.Id);
            consulta.GridPanel.AddFilter(() => entityInstance.Produto, "Produto");
            consulta.GridPanel.AddFilter(() => entityInstance.Produto.Descricao, "Descrição");
        }

        /// <summary>
        /// Sets up the grid's search: title, entity, ordering by product id and automatic loading,
        /// plus one column per displayed field.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            EstoqueInventarioItemVO entityInstance = new EstoqueInventarioItemVO();

            args.GridPanel.SearchConfig.Title = "Itens de Inventário de Estoque";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Produto.Id);
            args.GridPanel.StorePrimary.AutoLoad = true;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.EstoqueInventario.Data,
                  new ColumnMetaData()
                  {
                      Sortable = true,
                      Header = "Data",
                      Width = 8,
                      Renderer = new DateRenderer()
                  });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataReferencia,
                  new ColumnMetaData()
                  {
                      Sortable = true,
                      Header = "Data Ref",
                      Width = 8,
                      Renderer = new DateRenderer()
                  });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Produto.Id,
                   new ColumnMetaData()
                   {
                       Width = 15,
                       Header = "Produto"
                   });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Produto.Descricao,
                   new ColumnMetaData()
                   {
                       Width = 45,
                       Header = "Descrição"
                   });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Preco,
                  new ColumnMetaData()
                  {
                      Sortable = true,
                      Header = "Preço",
                      Width = 15,
                      Renderer = new DoubleRenderer()
                  });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estoque,
                  new ColumnMetaData()
                  {
                      Sortable = true,
                      Header = "Estoque",
                      Width = 15,
                      Renderer = new DecimalFlexRenderer()
                  });

            // Binding the whole entity lets the renderer read both price and quantity. The row
            // total is price times quantity rounded to 2 places, for example 1.2345 × 4 = 4.938
            // shown as 4.94. Unlike the value in lblEstoqueTotal, it is not divided by
            // QtdeEmbalagem.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance,
                  new ColumnMetaData()
                  {
                      Sortable = true,
                      Header = "Total",
                      Width = 15,
                      Renderer = new DelegateTextRenderer(obj =>
                      {
                          EstoqueInventarioItemVO item = (EstoqueInventarioItemVO)obj;
                          return String.Format("{0}", MathUtils.Round(item.Preco * item.Estoque, 2));
                      })
                  });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Usuario.Login,
                   new ColumnMetaData()
                   {
                       Width = 20,
                       Header = "Usuário"
                   });

            // The page title shown by the layout page follows the grid title.
            this.Master.Title = args.GridPanel.SearchConfig.Title;
        }

        //Reference to the layout page
        public new WMGenericDefault Master
        {
            // Shadows the base Master property so callers get the layout page typed as
            // WMGenericDefault.
            get { return ((WMGenericDefault)base.Master); }
        }
    }
}
