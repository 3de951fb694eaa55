/*
 * Shows and maintains the product packagings linked to one department, whose key arrives encrypted
 * in the query string. OnInit adds Incluir, Editar and Excluir items to the grid's action menu,
 * and Page_Load wires the packaging search field, the popup buttons and the grid events on every
 * request. The grid is pre-filtered to the department through gridProdutos_PrepareGridFilters, and
 * its columns come from gridProdutos_FrmLoad. Incluir and Editar fill windowProduto; confirming
 * saves a DepartamentoProdutoVO in a transaction after checking that the scale code is unique
 * within the department. Excluir deletes the selected row in its own transaction and reloads the
 * grid.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Util;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using Ext.Net;
using Veltatec.Base.Utils;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Domain.Entities.Cadastro.Balanca;
using Veltatec.Data.Framework.Enum;
using PelnoDex.Web.Gui.Master.Pages;

namespace PelnoDex.Web.Cadastros.Balanca
{
    public partial class FrmCad_DepartamentoProduto : WPGenerica
    {
        // FIELDS ///////////////////////////////////////////////////////////////////////
        private string PrimaryKey { get; set; }

        // EVENTS //////////////////////////////////////////////////////////////////////
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            
            // The menu items are rebuilt on every init, postbacks included, so their click
            // handlers exist on the request that raises the click. Adding them only on first load
            // would leave those clicks with no server handler.
            var menuIncluirProduto = new MenuItem()
            {
                ID = "menuIncluirProduto",
                Text = "Incluir",
                IconCls = "css-class-btnIncluir"
            };
            menuIncluirProduto.DirectEvents.Click.Event += btnIncluirProduto_Click;
            gridProdutos.AddMenuItemAcoes(menuIncluirProduto);
            
            var menuEditarProduto = new MenuItem()
            {
                ID = "menuEditarProduto",
                Text = "Editar",
                IconCls = "css-class-btnEditar"
            };
            menuEditarProduto.DirectEvents.Click.Event += btnEditarProduto_Click;
            gridProdutos.AddMenuItemAcoes(menuEditarProduto);

            var menuExcluirProduto = new MenuItem()
            {
                ID = "menuExcluirProduto",
                Text = "Excluir",
                IconCls = "css-class-btnDetalhar"
            };
            menuExcluirProduto.DirectEvents.Click.Event += btnExcluirProduto_Click;
            // In Raw mode the value is evaluated as client script, so the server receives what the
            // client confirmation call returns for this grid. btnExcluirProduto_Click reads that
            // value as a boolean.
            menuExcluirProduto.DirectEvents.Click.ExtraParams.Add(new Parameter("confirmaExclusao", "confirmaExclusao('{0}')".FormatWith(gridProdutos.GridPanel.ClientID), ParameterMode.Raw));
            gridProdutos.AddMenuItemAcoes(menuExcluirProduto);
            
            gridProdutos.GridPanel.HasPageId = false;

            if (!IsPostBack)
            {
                // After the include window opens, focus moves to the packaging search field. This
                // handler is only set on the first load.
                menuIncluirProduto.DirectEvents.Click.Complete = ExtHelper.SetFocus(txtProdutoEmbalagem);
            }
        }
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // This runs before any direct event handler that reads PrimaryKey.
            PrimaryKey = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);


            // The instance only gives the lambdas a property path to name. Id and Eán are both
            // registered as unique keys for the search field, and the description box receives the
            // text of the chosen packaging.
            var produtoEmbalagem = new ProdutoEmbalagemVO();
            txtProdutoEmbalagem.SetDataColumn(() => produtoEmbalagem);
            txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
            txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
            txtProdutoEmbalagem.DefaultTextControl = txtProdutoEmbalagemDescricao;
            txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            btnConfirmarProduto.DirectClick += new ComponentDirectEvent.DirectEventHandler(this.btnConfirmarProduto_Click);
            btnCancelarProduto.DirectClick += new ComponentDirectEvent.DirectEventHandler(this.btnCancelarProduto_Click);

            // These grid handlers are attached on every load. PrepareGrid builds the columns and
            // PrepareGridFilters applies the department pre-filter, so both must be in place
            // before the grid asks for them.
            gridProdutos.Master = Master.Master;
            gridProdutos.PrepareGrid += gridProdutos_FrmLoad;
            gridProdutos.GridPanel.HiddenPreFilters = gridProdutosHiddenPreFilters;            
            gridProdutos.PrepareGridFilters += new System.Action(this.gridProdutos_PrepareGridFilters);
            
            if (!IsPostBack)
            {
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
            }
        }
        private void btnExcluirProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // A false answer means the user declined, and nothing is deleted. A value that is
                // neither true nor false text makes the conversion throw, and the outer catch
                // reports it as an application error.
                var confirmaExclusao = Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]);

                if (!confirmaExclusao)
                {
                    return;
                }
                

                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction(); 

                        var departamentoProduto = new DepartamentoProdutoVO();
                        // Only the packaging id of the selected row is requested, which is enough
                        // for the entity manager to identify the row to delete.
                        departamentoProduto = gridProdutos.GetSelectedEntity<DepartamentoProdutoVO>(ExpressionList.New(() => departamentoProduto.ProdutoEmbalagem.Id));                                         

                        em.Delete(departamentoProduto);  

                        em.CommitTransaction();           
                    }
                    catch
                    {
                        // Rolling back and rethrowing skips the grid reload and the success
                        // message. The outer catch then shows the error.
                        em.RollbackTransaction();
                        throw;
                    }
                }

                gridProdutos.ReloadGrid();
                // Clearing the selection after the reload keeps Editar from acting on the deleted
                // row.
                gridProdutos.GridPanel.RowSelecionModel.ClearSelections();

                ControlUtils.ShowMessageBox("Item excluido com sucesso.");
            }

            catch (Exception exc)
            {
                ControlUtils.ShowApplicationError(exc.Message);
            }
        }
        private void btnCancelarProduto_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            windowProduto.Hide();
        }
        /// <summary>
        /// Fills windowProduto with the selected row and opens it. Only the properties listed in
        /// the expression list are fetched. A field added to the window must also be added there,
        /// or it will show an unloaded value.
        /// </summary>
        public void btnEditarProduto_Click (object sender, Ext.Net.DirectEventArgs e)
        {
            var grid = this.gridProdutos.GridPanel;
            var gridRow = grid.RowSelecionModel;

            // SelectedIndex is negative when no row is selected. The user gets a message and the
            // window stays closed.
            if (gridRow.SelectedIndex < 0)
            {
                ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
            }
            else
            {
                var departamentoProduto = new DepartamentoProdutoVO();
                // The row is fetched again by the selected row's key, rather than read from the
                // grid data, because the grid columns lack the recipe lines, shelf days and
                // per-unit flag.
                departamentoProduto = EntityUtils.GetEntityByCriteria(departamentoProduto, ExpressionList.New(
                                                                                                                        () => departamentoProduto.CodigoBalanca,
                                                                                                                        () => departamentoProduto.DiasValidade,
                                                                                                                        () => departamentoProduto.IsProdutoPorUnidade,
                                                                                                                        () => departamentoProduto.LinhaReceita1,
                                                                                                                        () => departamentoProduto.LinhaReceita2,
                                                                                                                        () => departamentoProduto.LinhaReceita3,
                                                                                                                        () => departamentoProduto.LinhaReceita4,
                                                                                                                        () => departamentoProduto.LinhaReceita5,
                                                                                                                        () => departamentoProduto.ProdutoEmbalagem.Id,
                                                                                                                        () => departamentoProduto.ProdutoEmbalagem.Descricao,
                                                                                                                        () => departamentoProduto.ProdutoEmbalagem.ProdutoUnidade.Sigla
                                                                                                                        ), DetachedCriteria.NewFromKeys<DepartamentoProdutoVO>(departamentoProduto, gridProdutos.GetSelectedId));

                txtProdutoEmbalagem.SetTextValue(departamentoProduto.ProdutoEmbalagem);
                txtCodigoBalanca.SetTextValue(departamentoProduto.CodigoBalanca);
                txtDiasValidade.SetTextValue(departamentoProduto.DiasValidade);
                ckbProdutoPorUnidade.Checked = departamentoProduto.IsProdutoPorUnidade;
                txtLinhaReceita1.SetTextValue(departamentoProduto.LinhaReceita1);
                txtLinhaReceita2.SetTextValue(departamentoProduto.LinhaReceita2);
                txtLinhaReceita3.SetTextValue(departamentoProduto.LinhaReceita3);
                txtLinhaReceita4.SetTextValue(departamentoProduto.LinhaReceita4);
                txtLinhaReceita5.SetTextValue(departamentoProduto.LinhaReceita5);

                windowProduto.Show();
            }
            
        }
        /// <summary>
        /// Inserts or updates one packaging in this department. If the packaging is already linked
        /// to the department, that row is updated, so confirming the same packaging twice never
        /// creates a duplicate. Validation failures throw messages that the outer catch shows in a
        /// message box.
        /// </summary>
        private void btnConfirmarProduto_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try 
            {
                var produtoEmbalagem = new ProdutoEmbalagemVO();
                produtoEmbalagem = txtProdutoEmbalagem.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagem.Id, 
                                                                                                        () => produtoEmbalagem.Descricao                                             
                                                                                                        ));

                // The search field returns null when no packaging was resolved, and the save stops
                // with this message.
                if (produtoEmbalagem == null)
                {
                    throw new Exception("Selecione um produto.");
                }

                var departamento = new DepartamentoVO();
                // Only the department name is fetched. Its key later becomes the foreign key of
                // the saved row and a criterion in both lookups below.
                departamento = EntityUtils.GetEntityByCriteria(departamento, ExpressionList.New(() => departamento.Nome),
                                                                                                                DetachedCriteria.NewFromKeys<DepartamentoVO>(departamento, PrimaryKey));

                var departamentoProduto = new DepartamentoProdutoVO();
                // This finds the existing link for the pair of packaging and department. A null
                // result means a new link, so an empty entity is created in its place.
                departamentoProduto = EntityUtils.GetEntityByCriteria(departamentoProduto,
                                                                            ExpressionList.New(() => departamentoProduto.ProdutoEmbalagem.Id,
                                                                                               () => departamentoProduto.CodigoBalanca),
                                                                            DetachedCriteria.New(() => departamentoProduto.ProdutoEmbalagem.Id == produtoEmbalagem.Id,
                                                                                                 () => departamentoProduto.Departamento.Id == departamento.Id));

                if (departamentoProduto == null)
                {
                   departamentoProduto = new DepartamentoProdutoVO();
                }

                // A blank code is stored as null and skips the uniqueness check, so any number of
                // rows may have no code.
                string codigoBalanca = StringUtils.IsEmpty(txtCodigoBalanca.Text) ? null : txtCodigoBalanca.Text;
                
                if (codigoBalanca != null)
                {
                    var codigos = ExpressionList.New(() => departamentoProduto.CodigoBalanca);
                    DetachedCriteria criteria = DetachedCriteria.New(() => departamentoProduto.CodigoBalanca == codigoBalanca,
                                                                                       () => departamentoProduto.Departamento.Id == departamento.Id);

                    // This reads every row in the department that already uses the typed code.
                    // With two or more rows the code is already duplicated. With exactly one row,
                    // it is accepted only if that row is the packaging being saved. Example:
                    // packaging 10 holds code 5. Saving packaging 10 with code 5 gives a count of
                    // 1 with the same id, so it passes. Saving packaging 11 with code 5 gives a
                    // count of 1 with id 10 against 11, so it fails.
                    var retornoDepaProduto = EntityUtils.GetAll(departamentoProduto, codigos, criteria);
                    
                    if (retornoDepaProduto.Count > 1)
                    {
                        throw new Exception("Já existe um mesmo código de balança neste departamento.");
                    }
                    else if (retornoDepaProduto.Count == 1 && produtoEmbalagem.Id != retornoDepaProduto.FirstOrDefault()?.ProdutoEmbalagem?.Id)
                    {
                        throw new Exception("Já existe um mesmo código de balança neste departamento.");
                    }
                }


                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        // A loaded row was found by this packaging's id, so its packaging is
                        // already correct. Only a new row needs it set.
                        if (!departamentoProduto.IsLoaded)
                        {
                            departamentoProduto.ProdutoEmbalagem = produtoEmbalagem;
                        }
                        departamentoProduto.CodigoBalanca = codigoBalanca;
                        departamentoProduto.Departamento = departamento;
                        departamentoProduto.DiasValidade = txtDiasValidade.GetIntegerValue();
                        departamentoProduto.IsProdutoPorUnidade = ckbProdutoPorUnidade.Checked;
                        departamentoProduto.LinhaReceita1 = txtLinhaReceita1.Text;
                        departamentoProduto.LinhaReceita2 = txtLinhaReceita2.Text;
                        departamentoProduto.LinhaReceita3 = txtLinhaReceita3.Text;
                        departamentoProduto.LinhaReceita4 = txtLinhaReceita4.Text;
                        departamentoProduto.LinhaReceita5 = txtLinhaReceita5.Text;

                        em.Save(departamentoProduto);

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // The notification text formats the packaging object itself. It disappears after
                // 3500 ms.
                ControlUtils.ShowNotification(("{0} incluído com sucesso.").FormatWith(produtoEmbalagem),Ext.Net.Icon.Information, 3500);

                // The window stays open with empty fields and focus on the search field, so
                // several packagings can be entered one after another. The grid reload shows the
                // row just saved.
                LimpaTodosOsCamposNoWindowProduto();

                txtProdutoEmbalagem.Focus();
                gridProdutos.ReloadGrid();
            }

            catch (Exception exc)
            {
                ControlUtils.ShowMessageBox(exc.Message);          
            }
        }
        private void btnIncluirProduto_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            // Fields are cleared first so values left by an earlier Editar do not carry into a new
            // entry.
            LimpaTodosOsCamposNoWindowProduto();
            windowProduto.Show();
        }

        // METHODS //////////////////////////////////////////////////////////////////////
        private void LimpaTodosOsCamposNoWindowProduto() => ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
        /// <summary>
        /// The department is built locally from PrimaryKey and marked loaded rather than fetched;
        /// only its Id is used. The pre-filter limits the grid to this department's rows. The
        /// fields added after it are user filters over the packaging, its product and its tax rule,
        /// with AddFilterExtra used for the secondary set.
        /// </summary>
        private void gridProdutos_PrepareGridFilters()
        {
            var _ = new DepartamentoProdutoVO();
            var departamento = new DepartamentoVO();
            departamento.SetPrimaryKey(PrimaryKey);
            departamento.MakeLoaded();

            gridProdutos.AddPreFilter(() => _.Departamento.Id, departamento.Id);
            gridProdutos.GridPanel.InitFilters(_);
            gridProdutos.GridPanel.AddFilter(() => _.ProdutoEmbalagem.Produto, "Produto");
            gridProdutos.GridPanel.AddFilter(() => _.ProdutoEmbalagem.Id, OperatorEnum.Equal, "Embalagem");
            gridProdutos.GridPanel.AddFilter(() => _.ProdutoEmbalagem.Descricao, OperatorEnum.Contains, "Descrição");
            gridProdutos.GridPanel.AddFilter(() => _.ProdutoEmbalagem.Ean, OperatorEnum.Contains, "EAN");
            gridProdutos.GridPanel.AddFilterExtra(() => _.ProdutoEmbalagem.ProdutoUnidade, "Unidade");
            gridProdutos.GridPanel.AddFilterExtra(() => _.ProdutoEmbalagem.RegraTributaria, "Regra Tr.");
            gridProdutos.GridPanel.AddFilterExtra(() => _.ProdutoEmbalagem.Produto.Marca, "Marca");
            gridProdutos.GridPanel.AddFilterExtra(() => _.ProdutoEmbalagem.Produto.Grupo, "Grupo");
            gridProdutos.GridPanel.AddFilterExtra(() => _.ProdutoEmbalagem.Produto.SubGrupo, "SubGrupo");
            gridProdutos.GridPanel.AddFilterExtra(() => _.ProdutoEmbalagem.Produto.Secao, "Seção");
            gridProdutos.GridPanel.AddFilterExtra(() => _.ProdutoEmbalagem.Produto.Familia, "Família");
            gridProdutos.GridPanel.AddFilterExtra(() => _.ProdutoEmbalagem.Produto.Linha, "Linha");
            gridProdutos.GridPanel.AddFilterExtra(() => _.ProdutoEmbalagem.Produto.NCM, "NCM");
            gridProdutos.GridPanel.AddFilterExtra(() => _.ProdutoEmbalagem.RegraTributaria.CstIcmsSaida, "CST ICMS");
            gridProdutos.GridPanel.AddFilterExtra(() => _.ProdutoEmbalagem.RegraTributaria.CstPisSaida, "CST PIS");
            gridProdutos.GridPanel.AddFilterExtra(() => _.ProdutoEmbalagem.RegraTributaria.CstCofinsSaida, "CST COFINS");
            // The two status filters pass FilterConfig with IsConsiderOnFilterAll set, plus their
            // own names, ProdAtivo and EmbAtivo.
            gridProdutos.GridPanel.AddFilter(() => _.ProdutoEmbalagem.Produto.Ativo, "Prod. Ativo", false, null, "ProdAtivo", false, new FilterConfig { IsConsiderOnFilterAll = true });
            gridProdutos.GridPanel.AddFilter(() => _.ProdutoEmbalagem.IsInativo, "Emb. Inativa", false, null, "EmbAtivo", false, new FilterConfig { IsConsiderOnFilterAll = true });
        }
        /// <summary>
        /// Sets up the grid on DepartamentoProdutoVO, ordered by packaging description. Pagination
        /// is off and the footer is hidden, so every row of the department loads at once. Each
        /// column's expression also decides which property the grid query fetches.
        /// </summary>
        private void gridProdutos_FrmLoad(ConsultaEventArgs args)
        {
            var _ = new DepartamentoProdutoVO();
            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = _;
            args.GridPanel.EntityType = _.GetType();
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => _.ProdutoEmbalagem.Descricao);

            args.GridPanel.FooterToolBar.Visible = false;

            // The column widths (15, 15, 20, 50 and 15) add up to 115, and description takes the
            // largest share.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => _.ProdutoEmbalagem.Id, new ColumnMetaData
            {
                Sortable = true,
                Header = "Embalagem",
                Width = 15,
                Renderer = new IntegerRenderer(),
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => _.CodigoBalanca, new ColumnMetaData
            {
                Sortable = true,
                Header = "Cod. Balança",
                Width = 15,
                Renderer = new IntegerRenderer(),
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => _.ProdutoEmbalagem.Ean, new ColumnMetaData
            {
                Sortable = true,
                Header = "EAN",
                Width = 20,
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => _.ProdutoEmbalagem.Descricao, new ColumnMetaData
            {
                Sortable = true,
                Header = "Descrição",
                Width = 50,
                Renderer = new TextRenderer(),
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => _.ProdutoEmbalagem.ProdutoUnidade.Sigla, new ColumnMetaData
            {
                Sortable = true,
                Header = "UN",
                Width = 15,
                Renderer = new TextRenderer()
            });
        }
        
        // PROPRIETIES //////////////////////////////////////////////////////////////////
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master => (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master;
    }
}
