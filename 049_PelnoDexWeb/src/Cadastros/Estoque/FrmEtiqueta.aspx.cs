/*
 * Runs a page where the logged-in user queues product labels and then prints them or downloads
 * them as a PDF. Page_Load wires the lookup fields, menus, buttons and grid on every request, and
 * on the first request also fills the printer list and can preload a product from the encrypted
 * EmbalagemPrimaryKey query value. Queued labels are EtiquetaProdutoVO rows tied to the user and,
 * through the product view, to the company; the grid filter, the single delete and the delete-all
 * all use that same user and company pair. Confirming the product window saves one row per
 * requested copy, and printing or PDF export hands the chosen label layout, company and user to
 * EtiquetaBusinessUtils.LoadEtiqueta to build the report.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Utils;
using PelnoDex.Domain;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Sistema.Etiqueta;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.Util;
using System;
using System.Linq;
using System.Web;
using FastReport;
using FastReport.Export.Pdf;
using System.IO;

namespace PelnoDex.Web.Cadastros.Estoque
{
    /// <summary>
    /// Keeps no data of its own between requests apart from the controls. Every handler reads the
    /// logged company and user from the page again, so the queue a user sees and changes is decided
    /// only by who is logged in.
    /// </summary>
    public class FrmEtiqueta : WPGenerica
    {
        /// <summary>
        /// Control fields are matched to the markup by ID, so renaming one here also means renaming
        /// the control in the markup.
        /// </summary>
        protected Viewport Viewport1;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        protected Toolbar Toolbar1;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected ColumnLayout ColumnLayout1;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;
        /// <summary>
        /// Hidden field that carries the grid's prefilters between requests; it is attached to the
        /// grid in Page_Load.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PHidden gridEtiquetasProdutoHiddenPreFilters;
        protected CompositeField CompositeField1;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEtiqueta;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtEtiquetaDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PComboBox cmbImpressora;
        /// <summary>
        /// When checked, choosing a product fills the quantity with that product's current stock;
        /// see txtProdutoConsulta_SearchComplete.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkQtdEstoque;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel9;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnImprimir;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnPdf;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected TabPanel tabPanel;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlEtiquetasProduto;
        protected BorderLayout BorderLayout2;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel17;
        protected Toolbar toolBarPesquisaEtiquetasProduto;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnAcoesEtiquetasProduto;
        protected Menu menuAcoesEtiquetasProduto;
        protected PelnoDex.Web.UI.Entity.Controls.PMenuItem menuLancarEtiqueta;
        protected PelnoDex.Web.UI.Entity.Controls.PMenuItem menuExcluirEtiqueta;
        protected PelnoDex.Web.UI.Entity.Controls.PMenuItem menuExcluirTodas;
        protected PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridEtiquetasProduto;
        /// <summary>
        /// Window used to add labels: it holds the price table, the product and the number of
        /// copies.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PWindow windowProduto;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel12;
        protected Toolbar WindowToolbar;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarEtiqueta;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarEtiqueta;
        protected CompositeField CompositeField2;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtTabelaPreco;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtTabelaPrecoDescricao;
        protected CompositeField CompositeField4;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoConsulta;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoConsultaDescricao;
        /// <summary>
        /// Number of copies to queue; btnConfirmarEtiqueta_Click only accepts whole values from 1
        /// to 500.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtQuantidade;

        public new WMGenericBase Master
        {
            // The cast throws if the page runs under a master page that is not a WMGenericBase.
            get { return (WMGenericBase)base.Master; }
        }

        public OperacaoTipoEnum OperacaoTipo { get; set; }
        protected TributacaoArgs TributacaoArgs { get; set; }

        /// <summary>
        /// Nota fiscal do fornecedor
        /// </summary>
        protected NotaFiscalFornecedorVO NotaFiscalFornecedor { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            // Called first so the base page's own setup is done before the controls below are
            // configured.
            base.Page_Load(sender, e);

            // This empty instance is only the root for the lambda expressions that bind the field;
            // its values are never read.
            EtiquetaVO etiqueta = new EtiquetaVO();
            this.txtEtiqueta.SetDataColumn(() => etiqueta);
            this.txtEtiqueta.DefaultTextControl = this.txtEtiquetaDescricao;
            // Page that the lookup opens when the trigger is clicked or a special key is pressed
            // in the field.
            this.txtEtiqueta.ConsultaUrl = "~/Cadastros/Sistema/Etiqueta/FrmCad_Etiqueta.aspx";

            // Direct event handlers are registered on every request, postbacks included, so they
            // can be dispatched when the client raises them.
            this.txtEtiqueta.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtEtiqueta.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            TabelaPrecoVO tabelaPreco = new TabelaPrecoVO();
            this.txtTabelaPreco.SetDataColumn(() => tabelaPreco);
            this.txtTabelaPreco.DefaultTextControl = this.txtTabelaPrecoDescricao;
            this.txtTabelaPreco.ConsultaUrl = "~/Cadastros/Produto/FrmCad_TabelaPreco.aspx";

            this.txtTabelaPreco.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtTabelaPreco.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            {
                // Reads the price table now chosen in the field, loading only its Id. The result
                // is null when none is chosen, and that decides the product prefilter below.
                tabelaPreco = this.txtTabelaPreco.GetEntity<TabelaPrecoVO>(ExpressionList.New(() => tabelaPreco.Id));
            }

            ProdutoConsultaVW produtoConsulta = new ProdutoConsultaVW();
            this.txtProdutoConsulta.SetDataColumn(() => produtoConsulta);
            this.txtProdutoConsulta.UniqueKeyExpressionList = ExpressionList.NewList(
                () => produtoConsulta.ProdutoEmbalagem.Id,
                () => produtoConsulta.ProdutoEmbalagem.Ean,
                () => produtoConsulta.ProdutoEmbalagem.Descricao);
            // Columns loaded for the product lookup, including PrecoVenda and EstoqueAtual, so the
            // lookup can show price and stock without a second query.
            this.txtProdutoConsulta.ExpressionList = ExpressionList.New(
                () => produtoConsulta.ProdutoEmbalagem.Id,
                () => produtoConsulta.ProdutoEmbalagem.Descricao,
                () => produtoConsulta.ProdutoEmbalagem.Produto.Marca.Descricao,
                () => produtoConsulta.PrecoVenda,
                () => produtoConsulta.EstoqueAtual);
            this.txtProdutoConsulta.DefaultTextControl = this.txtProdutoConsultaDescricao;
            this.txtProdutoConsulta.ConsultaUrl = "~/Consultas/Produto/FrmConsulta_ProdutoConsulta.aspx";

            this.txtProdutoConsulta.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtProdutoConsulta.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            // Restricts the product lookup to the logged company, so products of other companies
            // cannot be chosen.
            this.txtProdutoConsulta.AddPreFilter(() => produtoConsulta.Empresa.Id, PageUtils.GetEmpresaLogada(this.Page).Id, false);
            // After a product is chosen, txtProdutoConsulta_SearchComplete runs and may fill in
            // the quantity.
            this.txtProdutoConsulta.AddSearchComplete(produtoConsulta, this.txtProdutoConsulta_SearchComplete);
            // The third argument is a client-side expression, so the price table filter follows
            // whatever table is picked in the browser later. The server value only sets the
            // starting filter.
            if (tabelaPreco != null)
            {
                this.txtProdutoConsulta.AddPreFilter(() => produtoConsulta.TabelaPreco.Id, tabelaPreco.Id, $"{this.txtTabelaPreco.ClientID}.Entity.DefaultId || -1");
            }
            else
            {
                // With no table chosen the filter uses -1, the same fallback the client expression
                // uses when the field's DefaultId is empty.
                this.txtProdutoConsulta.AddPreFilter(() => produtoConsulta.TabelaPreco.Id, -1, $"{this.txtTabelaPreco.ClientID}.Entity.DefaultId || -1");
            }

            // Pressing Enter in the quantity moves focus to the confirm button, so a product can
            // be queued from the keyboard.
            this.txtQuantidade.SetNextFocusComponent(this.btnConfirmarEtiqueta);

            this.btnImprimir.DirectClick += btnImprimir_Click;
            this.btnPdf.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnPdf_Click);
            // IsUpload sends the click as a full form post instead of an AJAX call. That lets
            // btnPdf_Click reply with a file download.
            this.btnPdf.DirectEvents.Click.IsUpload = true;

            this.menuLancarEtiqueta.DirectEvents.Click.Event += MenuLancarEtiqueta_Click;

            this.menuExcluirEtiqueta.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuExcluirEtiqueta_Click);
            // The Raw parameter is evaluated as script in the browser, so the handler receives the
            // user's answer as the string "true" or "false".
            this.menuExcluirEtiqueta.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("Confirmacao", $"confirmar('Deseja realmente excluir a etiqueta?')", Ext.Net.ParameterMode.Raw));

            // The yes/no answer is passed to menuExcluirTodas_Click, which is a DirectMethod that
            // takes the answer as a bool.
            this.menuExcluirTodas.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Confirmar", "Deseja realmente excluir todas as etiquetas?", this.menuExcluirTodas_Click);

            this.gridEtiquetasProduto.PrepareGrid += new ConsultaEventHandler(this.GridEtiquetasProdutoFrmLoad);
            this.gridEtiquetasProduto.HiddenPreFilters = this.gridEtiquetasProdutoHiddenPreFilters;
            // The grid prefilters are added through this callback rather than once here, so they
            // hold for every grid load.
            this.gridEtiquetasProduto.PrepareGridFilters += GridEtiquetasProdutoPrepareGridFilters;

            // Runs only on the first request. Later direct events reuse the list and client
            // listeners already rendered.
            if (!this.IsPostBack)
            {
                // InstalledPrinters lists printers on the web server machine, not on the user's
                // computer.
                foreach (String print in System.Drawing.Printing.PrinterSettings.InstalledPrinters) {
                    // Text and value are both the printer name; btnImprimir_Click passes the value
                    // straight to the report as the printer.
                    this.cmbImpressora.Items.Add(new Ext.Net.ListItem(print,print));
                }

                this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
                this.btnVoltar.IsBlockScreen = false;

                this.btnCancelarEtiqueta.Listeners.Click.Handler += ExtHelper.Hide(this.windowProduto);
                this.btnCancelarEtiqueta.IsBlockScreen = false;

                // Optional entry path: another page passes an encrypted packaging key, and it is
                // decrypted and loaded here.
                if (!StringUtils.IsEmpty(Request.QueryString["EmbalagemPrimaryKey"]))
                {
                    this.LoadProdutoEmbalagem(EncryptUtils.Decrypt(Request.QueryString["EmbalagemPrimaryKey"]));
                }
            }
        }

        /// <summary>
        /// Runs after the product lookup completes. It fills the quantity from the company's stock
        /// for that packaging, but only while chkQtdEstoque is checked; otherwise the quantity
        /// typed by the user is kept.
        /// </summary>
        private void txtProdutoConsulta_SearchComplete(IEntity obj)
        {
            try
            {
                if(!this.chkQtdEstoque.Checked)
                {
                    return;
                }

                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

                ProdutoConsultaVW produtoConsulta = (ProdutoConsultaVW)obj;
                // Serves as the expression root for the query and is then replaced by the query
                // result, which can be null.
                ProdutoEstoqueVO produtoEstoque = new ProdutoEstoqueVO();

                if(produtoConsulta != null)
                {
                    produtoEstoque = EntityUtils.GetEntityByCriteria(produtoEstoque, ExpressionList.New(
                        () => produtoEstoque.EstoqueAtual),
                        DetachedCriteria.New(
                            () => produtoEstoque.ProdutoEmbalagem.Id == produtoConsulta.ProdutoEmbalagem.Id,
                            () => produtoEstoque.Empresa.Id == empresa.Id));
                }

                // A missing stock row or a null EstoqueAtual both count as 0, so the quantity
                // becomes 0.
                decimal quantidadeEstoque = produtoEstoque?.EstoqueAtual ?? 0;

                // Negative stock is not written. For example, stock of -3 leaves the previous
                // quantity in the field, while stock of 12 writes 12.
                if(quantidadeEstoque >= 0)
                {
                    this.txtQuantidade.SetTextValue(quantidadeEstoque);
                }
            }
            catch (Exception ex)
            {
                // Errors are shown to the user here instead of being thrown, since this runs as an
                // event callback.
                ControlUtils.ShowApplicationError(ex);
            }
        }

        #region Funções

        /// <summary>
        /// Prepares the product window for a packaging key from the query string. It selects the
        /// first label layout, clears this user's queue, shows the window, sets the company's
        /// default price table, then loads and fills the product. The queue is cleared before the
        /// price table and product checks, so it stays empty even if one of them throws.
        /// </summary>
        private void LoadProdutoEmbalagem(String embalagemPrimaryKey)
        {
            try
            {
                EtiquetaVO etiqueta = new EtiquetaVO();
                // Ordered by Id with a limit of 1, so the layout with the lowest Id is selected.
                etiqueta = EntityUtils.GetAll(etiqueta, ExpressionList.New(
                    () => etiqueta.Id,
                    () => etiqueta.Titulo),
                    Veltatec.Data.Framework.SqlCommand.OrderBy.NewArray(() => etiqueta.Id),
                    1).FirstOrDefault();

                // Caso não tenha etiqueta cadastrada, deve inserir pela tela de cadastro
                if(etiqueta == null)
                {
                    throw new Exception("Não há nenhuma etiqueta cadastarada");
                }
                this.txtEtiqueta.SearchEntityWithoutSearch(etiqueta);

                // Passing true skips the confirmation, which is only asked when the menu item is
                // used.
                this.menuExcluirTodas_Click(true);

                this.windowProduto.Show();

                // Tabela de Preco
                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
                TabelaPrecoVO tabelaPrecoPadrao = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresa);
                if(tabelaPrecoPadrao == null)
                {
                    this.txtTabelaPreco.Focus();
                    throw new Exception("Tabela de preço padrão não informada");
                }
                // Set before the product is loaded, so the product prefilter sees this table.
                this.txtTabelaPreco.SearchEntity<TabelaPrecoVO>(tabelaPrecoPadrao);

                // Produto
                ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
                // Turns the decrypted key string into the Id that the criteria below compare
                // against.
                produtoEmbalagem.SetPrimaryKey(embalagemPrimaryKey);

                ProdutoConsultaVW produtoConsulta = new ProdutoConsultaVW();
                produtoConsulta = EntityUtils.GetEntityByCriteria(produtoConsulta, ExpressionList.New(
                    () => produtoConsulta.ProdutoEmbalagem.Id,
                    () => produtoConsulta.ProdutoEmbalagem.Descricao,
                    () => produtoConsulta.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                    () => produtoConsulta.ProdutoEmbalagem.Ean),
                    DetachedCriteria.New(
                        () => produtoConsulta.ProdutoEmbalagem.Id == produtoEmbalagem.Id,
                        () => produtoConsulta.Empresa.Id == empresa.Id));
                // The product is looked up for the logged company only, so a key belonging to
                // another company ends here.
                if(produtoConsulta == null)
                {
                    this.txtProdutoConsulta.Focus();
                    throw new Exception("Produto não encontrado");
                }
                this.txtProdutoConsulta.SearchEntityWithoutSearch(produtoConsulta);

                // Sends the focus change to the browser as a client call.
                ControlUtils.Call(this.txtQuantidade.SetFocus());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }
        #endregion

        #region Eventos

        /// <summary>
        /// Exposed to the browser as a direct method under the given namespace, with a mask shown
        /// while it runs. value is the confirmation answer, and false does nothing.
        /// </summary>
        [Ext.Net.DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Cadastros.Estoque")]
        public void menuExcluirTodas_Click(bool value)
        {
            try
            {
                if(!value)
                {
                    return;
                }
                EmpresaVW empresa = PageUtils.GetEmpresaVWLogada(this.Page);
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                EtiquetaProdutoVO etiquetaProduto = new EtiquetaProdutoVO();
                // Deletes every queued row of this user in this company in one transaction. On
                // failure the transaction is rolled back and the error is rethrown to the outer
                // catch, so the grid reloads only after a successful commit.
                using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();
                        manager.Delete(etiquetaProduto, DetachedCriteria.New(() => etiquetaProduto.ProdutoConsulta.Empresa.Id == empresa.Id, () => etiquetaProduto.Usuario.Id == usuario.Id));
                        manager.CommitTransaction();
                    }
                    catch
                    {
                        manager.RollbackTransaction();
                        throw;
                    }
                }

                this.gridEtiquetasProduto.Reload();
            }
            catch(Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Evento Clique menuLancarEtiqueta
        /// </summary>
        public void MenuLancarEtiqueta_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Clears every field in the window, the price table included, before each new
                // entry.
                ControlUtils.LimpaTodosOsCamposNoContainer(this.windowProduto);
                this.windowProduto.Show();

                // Tabela de Preco
                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
                // The default table is preselected only when the company preference asks for it
                // and a default exists; otherwise the user picks one.
                bool utilizarTabelaPreco = PreferenciaEmpresaEstoqueBusiness.IsUtilizarTabelaPrecoPadraoEtiqueta(empresa);
                TabelaPrecoVO tabelaPreco = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresa);

                if(utilizarTabelaPreco && tabelaPreco != null)
                {
                    this.txtTabelaPreco.SearchEntity<TabelaPrecoVO>(tabelaPreco);
                    ControlUtils.Call(this.txtProdutoConsulta.SetFocus());
                }
            }
            catch(Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Evento Clique - excluir etiqueta
        /// </summary>
        private void menuExcluirEtiqueta_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Continues only when the browser confirmation returned "true".
                if(e.ExtraParams["Confirmacao"] != "true")
                    return;

                Ext.Net.RowSelectionModel rowSelect = this.gridEtiquetasProduto.RowSelecionModel;

                // SelectedIndex is negative when no grid row is selected.
                if(rowSelect.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid.");
                    return;
                }

                EmpresaVW empresa = PageUtils.GetEmpresaVWLogada(this.Page);
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                EtiquetaProdutoVO etiquetaProduto = new EtiquetaProdutoVO();
                // Loads the selected row by its record key, reading the user and company Ids it
                // belongs to so they can be checked below.
                etiquetaProduto = EntityUtils.GetEntityByCriteria(etiquetaProduto, ExpressionList.New(
                    () => etiquetaProduto.Id,
                    () => etiquetaProduto.Usuario.Id,
                    () => etiquetaProduto.ProdutoConsulta.Empresa.Id),
                    DetachedCriteria.NewFromKeys(etiquetaProduto, rowSelect.SelectedRecordID));

                // A row that is missing or belongs to another user or company is refused with the
                // same message as an empty selection.
                if(etiquetaProduto == null
                    || !Equals(etiquetaProduto.Usuario?.Id, usuario.Id)
                    || !Equals(etiquetaProduto.ProdutoConsulta?.Empresa?.Id, empresa.Id))
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid.");
                    return;
                }

                EntityUtils.DeleteSingleOperation(etiquetaProduto);

                this.gridEtiquetasProduto.Reload();
            }
            catch(Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Evento Clique - btnConfirmarEtiqueta
        /// </summary>
        public void btnConfirmarEtiqueta_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ProdutoConsultaVW produtoConsulta = new ProdutoConsultaVW();
                // Only the packaging Id is read, since the saved row needs just the product
                // reference.
                produtoConsulta = this.txtProdutoConsulta.GetEntity<ProdutoConsultaVW>(ExpressionList.New(
                    () => produtoConsulta.ProdutoEmbalagem.Id));
                if(produtoConsulta == null)
                {
                    throw new Exception("Selecione um produto válido.");
                }
                int quantidadeEtiquetas = this.txtQuantidade.GetIntegerValue();
                // Accepted range is 1 to 500 copies; zero, negative values and anything above 500
                // all throw before anything is saved.
                if(quantidadeEtiquetas < 1)
                {
                    throw new Exception("A quantidade dever ser maior que zero.");
                }
                if(quantidadeEtiquetas > 500)
                {
                    throw new Exception("A quantidade máxima de etiquetas que podem ser lançadas por vez é de 500.");
                }
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                // Each copy is its own row and its own save. For example, 3 copies add three grid
                // rows, and if the fourth of ten saves fails, the first three stay saved.
                for(int i = 0; i < quantidadeEtiquetas; i++)
                {
                    EtiquetaProdutoVO etiquetaProduto = new EtiquetaProdutoVO();
                    etiquetaProduto.Usuario = usuario;
                    etiquetaProduto.ProdutoConsulta = produtoConsulta;

                    EntityUtils.SaveSingleOperation(etiquetaProduto);
                }

                ControlUtils.ShowNotification("Etiqueta incluída com sucesso.");

                // Clears only the product and quantity and keeps the price table, so more products
                // can be queued from the same table.
                this.txtProdutoConsulta.ClearTexts();
                this.txtQuantidade.Clear();
                this.txtProdutoConsulta.Focus();
                this.gridEtiquetasProduto.Reload();
            }
            catch(Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Prints the selected layout in one of two ways. With no printer chosen, printing goes
        /// through ReportUtils.PrintEtiquetaTab to the browser tab named by TabId; with a printer
        /// chosen, the report is built and printed on the server.
        /// </summary>
        private void btnImprimir_Click(object sender, DirectEventArgs e)
        {
            try
            {
                EtiquetaVO etiqueta = this.txtEtiqueta.GetEntity<EtiquetaVO>();

                if(etiqueta == null)
                {
                    throw new Exception("É necessário selecionar uma etiqueta.");
                }

                // The value is the server printer name added in Page_Load.
                String printer = this.cmbImpressora.SelectedItem.Value;

                if(StringUtils.IsEmpty(printer))
                {
                    String tabId = this.Request.QueryString["TabId"];

                    if(string.IsNullOrEmpty(tabId))
                    {
                        throw new Exception("TabId não informada na QueryString.");
                    }

                    // The target is a script path to the tab object in the parent frame, for
                    // example "parent.tab5" when TabId is "tab5".
                    ReportUtils.PrintEtiquetaTab(this.Page, $"parent.{tabId}", "Etiqueta", etiqueta);
                }
                else
                {
                    EmpresaVW empresa = PageUtils.GetEmpresaVWLogada(this.Page);
                    UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                    // The report is built from the application root path, the company, the user
                    // and the layout, and is disposed after printing.
                    using (Report report = EtiquetaBusinessUtils.LoadEtiqueta(this.Server.MapPath("~"), empresa, usuario, etiqueta))
                    {
                        report.PrintSettings.Printer = printer;
                        // A server print cannot show a dialog, so the print goes straight to the
                        // named printer.
                        report.PrintSettings.ShowDialog = false;
                        // Prepare must run before Print so the report pages exist.
                        report.Prepare();
                        report.Print();
                    }
                }
            }
            catch(Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }
        /// <summary>
        /// Builds the report into an in-memory PDF and sends it back as a download in this same
        /// response.
        /// </summary>
        private void btnPdf_Click(object sender, DirectEventArgs e)
        {
            try
            {
                EtiquetaVO etiqueta = this.txtEtiqueta.GetEntity<EtiquetaVO>();

                if(etiqueta == null)
                {
                    throw new Exception("É necessário selecionar uma etiqueta.");
                }

                // The bytes are copied out before the stream is disposed, so the response can
                // still use them after the using blocks end.
                byte[] pdf;
                using (MemoryStream ms = new MemoryStream())
                {
                    EmpresaVW empresa = PageUtils.GetEmpresaVWLogada(this.Page);
                    UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                    using (Report report = EtiquetaBusinessUtils.LoadEtiqueta(this.Server.MapPath("~"), empresa, usuario, etiqueta))
                    {
                        report.Prepare();
                        report.Export(new PDFExport(), ms);
                    }
                    pdf = ms.ToArray();
                }

                // Clears anything already buffered, so the response carries only the PDF bytes.
                Response.Clear();
                Response.ClearHeaders();
                Response.ClearContent();
                Response.ContentType = "application/octect-stream";
                // The file name comes from the layout title; for example, a title of "Gondola"
                // downloads as "Gondola.pdf".
                Response.AddHeader("content-disposition", $"attachment;filename=\"{etiqueta.Titulo}.pdf\"");
                Response.BinaryWrite(pdf);
            }
            catch(Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }
        #endregion

        #region Grids
        /// <summary>
        /// Adds the same company and user filters as the delete-all, so the grid lists exactly the
        /// rows that delete-all removes.
        /// </summary>
        private void GridEtiquetasProdutoPrepareGridFilters()
        {
            EtiquetaProdutoVO entityInstance = new EtiquetaProdutoVO();

            EmpresaVW empresa = PageUtils.GetEmpresaVWLogada(this.Page);
            UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

            this.gridEtiquetasProduto.AddPreFilter(() => entityInstance.ProdutoConsulta.Empresa.Id, empresa.Id, true);
            this.gridEtiquetasProduto.AddPreFilter(() => entityInstance.Usuario.Id, usuario.Id, true);
        }

        /// <summary>
        /// Configures the queue grid for EtiquetaProdutoVO rows ordered by Id. Pagination is off,
        /// so every queued row is shown at once.
        /// </summary>
        private void GridEtiquetasProdutoFrmLoad(ConsultaEventArgs args)
        {
            EtiquetaProdutoVO entityInstance = new EtiquetaProdutoVO();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.Id);
            args.GridPanel.FooterToolBar.Visible = true;

            // The columns show the row code, the packaging Id, the description, the unit and the
            // sale price, all taken through the product view.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData { Sortable = true, Header = "Código", Width = 15, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoConsulta.ProdutoEmbalagem.Id, new ColumnMetaData { Sortable = true, Header = "Produto", Width = 15, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoConsulta.ProdutoEmbalagem.Descricao, new ColumnMetaData { Sortable = true, Header = "Descrição", Width = 35, Renderer = new PelnoDex.Web.UI.Rendering.Renderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoConsulta.ProdutoEmbalagem.ProdutoUnidade.Sigla, new ColumnMetaData { Header = "Unidade", Width = 20, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoConsulta.PrecoVenda, new ColumnMetaData { Header = "Pr. Venda", Width = 20, Renderer = new DoubleRenderer(), Alignment = Ext.Net.Alignment.Left });
        }
        #endregion
    }
}
