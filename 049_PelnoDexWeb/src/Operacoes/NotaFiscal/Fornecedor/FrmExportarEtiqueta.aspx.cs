/*
 * Shows the items of one supplier invoice in a multi-select grid and turns the chosen items into
 * product label records for the logged company and user. The invoice key and the calling tab id
 * arrive encrypted in the query string and are decrypted on every request. On the first load,
 * LoadNotaFiscal stores the invoice key and its parts in hidden fields and reloads the grid, whose
 * filter handler limits rows to that invoice. Checking the price-change box selects the items
 * whose sale price changed, and confirming asks whether to delete existing labels. The answer goes
 * to Resposta, which may call ApagarEtiquetas before Confirmar saves the labels in one transaction
 * and opens the labels page in the parent tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.HtmlControls;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Base.Utils;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Business.Preferencias.Sistema;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Business.Cadastros.Produto;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public class FrmExportarEtiqueta : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        #region Controles componentes

        protected global::Ext.Net.Viewport Viewport1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        protected global::Ext.Net.Toolbar Toolbar1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        /// <summary>
        /// Holds the decrypted invoice key and is the key source for the price-change handler, the
        /// grid filter handler and LoadNotaFiscal.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenNotaPrimaryKey;
        /// <summary>
        /// This field and the four below are filled from the loaded invoice in LoadNotaFiscal, only
        /// on the first load.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenEmpresa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenPessoa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenModelo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenSerie;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenNumero;
        /// <summary>
        /// When checked, Confirmar creates one label per unit of the item quantity instead of a
        /// single label.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkImprimirQuantidade;
        /// <summary>
        /// When checked, Confirmar labels the product's taxable packaging instead of the packaging
        /// on the invoice item, if the two differ.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkUtilizarUnidadeTributavel;
        /// <summary>
        /// Checking it runs chkUtilizarAlteracaoPreco_Check on the server; unchecking is stopped on
        /// the client by the Before script set in Page_Load.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkUtilizarAlteracaoPreco;


        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected global::Ext.Net.TabPanel tabPanel;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEtiquetasProduto;
        /// <summary>
        /// Holds the pre-filters that gridNotaFiscalFornecedorItems_PrepareGridFilters adds,
        /// assigned to the grid in Page_Load.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridNotaFiscalFornecedorItemsHiddenPreFilters;
        protected global::Ext.Net.BorderLayout BorderLayout2;
        protected PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridNotaFiscalFornecedorItems;

        /// <summary>
        /// Casts the base master page, so a page hosted under any other master type throws
        /// InvalidCastException here.
        /// </summary>
        public new global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return ((global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase)(base.Master));
            }
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Tipo de operação que será feito
        /// </summary>
        public PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum OperacaoTipo { get; set; }

        /// <summary>
        /// Informações de tributação
        /// </summary>
        protected TributacaoArgs TributacaoArgs { get; set; }

        /// <summary>
        /// Set to the full invoice in LoadNotaFiscal on the first load, and rebuilt from the key
        /// alone in the grid filter handler.
        /// </summary>
        protected PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor.NotaFiscalFornecedorVO NotaFiscalFornecedor { get; set; }

        /// <summary>
        /// TabId do pai que chamou o pai da tela
        /// </summary>
        protected string TabId { get; set; }

        #endregion

        /// <summary>
        /// Event wiring does not persist between ASP.NET requests, so every handler and client
        /// script is attached again on each request, postbacks included.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The key is read again from the query string on every request, so the hidden value
            // always follows the URL the page was opened with.
            hiddenNotaPrimaryKey.StatelessValue = EncryptUtils.Decrypt((Request.QueryString["PrimaryKey"]));
            // Kept for Confirmar, which uses it to open the labels page in the calling parent tab
            // and pass the tab id on.
            TabId = EncryptUtils.Decrypt(Request.QueryString["TabId"]);

            gridNotaFiscalFornecedorItems.PrepareGrid += this.gridNotaFiscalFornecedorItems_FrmLoad;
            gridNotaFiscalFornecedorItems.HiddenPreFilters = gridNotaFiscalFornecedorItemsHiddenPreFilters;
            gridNotaFiscalFornecedorItems.PrepareGridFilters += this.gridNotaFiscalFornecedorItems_PrepareGridFilters;
            // Lets the user select several rows, and Confirmar builds one or more labels from each
            // of them.
            gridNotaFiscalFornecedorItems.ConfigMultiSelection(gridNotaFiscalFornecedorItems.RowSelecionModel);

            btnConfirmar.DirectEvents.Click.Event += this.btnConfirmar_Click;
            // The doubled braces become literal braces after FormatWith. Returning false cancels
            // the direct event, so unchecking never reaches the server and leaves the selection as
            // it is; checking blocks the screen first.
            chkUtilizarAlteracaoPreco.DirectEvents.Check.Before += "if(!{0}.checked) {{ return false; }} else {{ blockScreen(); }}".FormatWith(chkUtilizarAlteracaoPreco.ClientID);
            chkUtilizarAlteracaoPreco.DirectEvents.Check.Event += this.chkUtilizarAlteracaoPreco_Check;
            // Unblocks the screen once the server call completes, whether it succeeded or failed.
            chkUtilizarAlteracaoPreco.DirectEvents.Check.Complete += ExtHelper.UnblockScreen();

            // Runs only on the first load; on postbacks the hidden fields and grid state come from
            // the request.
            if (!IsPostBack)
            {
                // The back button closes the parent container on the client without blocking the
                // screen.
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                btnVoltar.IsBlockScreen = false;
                LoadNotaFiscal(hiddenNotaPrimaryKey.StatelessValue.FormatString());
            }
        }

        /// <summary>
        /// Selects the grid rows whose product had its sale price changed. It loads the invoice
        /// operation and company, reads every price formation item whose formation originates from
        /// that operation, and keeps those where the previous and current prices differ. For each
        /// one it fetches the invoice items with the same product. Example: a product whose price
        /// went from 10.00 to 12.00 gets all its invoice items selected. A product with several
        /// changed formation items adds its item keys once per formation item.
        /// </summary>
        private void chkUtilizarAlteracaoPreco_Check(object sender, DirectEventArgs directEventArgs)
        {
            try
            {
                if (!hiddenNotaPrimaryKey.StatelessValue.FormatString().IsEmpty())
                {
                    NotaFiscalFornecedorVO notaFiscalFornecedor = new NotaFiscalFornecedorVO();
                    notaFiscalFornecedor.SetPrimaryKey(hiddenNotaPrimaryKey.StatelessValue.FormatString());
                    // Only the operation id and its company id are filled; the price formation
                    // query below uses just these two values.
                    notaFiscalFornecedor = EntityUtils.FillEntity(notaFiscalFornecedor, ExpressionList.New(() => notaFiscalFornecedor.Operacao.Id, () => notaFiscalFornecedor.Operacao.Empresa.Id));
                    OperacaoFormacaoPrecoItemVO oFormacaoPrecoItem = new OperacaoFormacaoPrecoItemVO();
                    List<OperacaoFormacaoPrecoItemVO> itensFormacaoPreco =
                        EntityUtils.GetAll(
                            oFormacaoPrecoItem, ExpressionList.New(() => oFormacaoPrecoItem.PrecoVendaAnterior, () => oFormacaoPrecoItem.PrecoVenda, () => oFormacaoPrecoItem.ProdutoEmbalagem.Produto.Id, () => oFormacaoPrecoItem.ItemPrimaryKey),
                            DetachedCriteria.New(
                                () => oFormacaoPrecoItem.OperacaoFormacaoPreco.OperacaoOrigem.Empresa.Id == notaFiscalFornecedor.Operacao.Empresa.Id,
                                () => oFormacaoPrecoItem.OperacaoFormacaoPreco.OperacaoOrigem.Id == notaFiscalFornecedor.Operacao.Id)).ToList();
                    List<string> chkSelecionados = new List<string>();
                    foreach (OperacaoFormacaoPrecoItemVO notaFiscalFornecedorFormacaoPrecoItem in itensFormacaoPreco)
                    {
                        // Example: PrecoVendaAnterior 5.00 and PrecoVenda 5.00 are skipped, while
                        // 5.00 and 5.50 select the product's items.
                        if (notaFiscalFornecedorFormacaoPrecoItem.PrecoVendaAnterior != notaFiscalFornecedorFormacaoPrecoItem.PrecoVenda)
                        {
                            NotaFiscalFornecedorItemVO notaFiscalFornecedorItemVO = new NotaFiscalFornecedorItemVO();
                            // Matches items by the invoice's company, person, model, series and
                            // number plus the product id, so all packagings of that product on
                            // this invoice count.
                            List<NotaFiscalFornecedorItemVO> list = EntityUtils.GetAll(notaFiscalFornecedorItemVO, ExpressionList.New(() => notaFiscalFornecedorItemVO.Id), DetachedCriteria.New(() => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Empresa.Id == notaFiscalFornecedor.Empresa.Id, () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Pessoa.Id == notaFiscalFornecedor.Pessoa.Id, () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Modelo.Id == notaFiscalFornecedor.Modelo.Id, () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Serie == notaFiscalFornecedor.Serie, () => notaFiscalFornecedorItemVO.NotaFiscalFornecedor.Numero == notaFiscalFornecedor.Numero, () => notaFiscalFornecedorItemVO.ProdutoEmbalagem.Produto.Id == notaFiscalFornecedorFormacaoPrecoItem.ProdutoEmbalagem.Produto.Id)).ToList();
                            foreach (NotaFiscalFornecedorItemVO notaFiscalFornecedorItem in list)
                            {
                                chkSelecionados.Add(notaFiscalFornecedorItem.PrimaryKey);
                            }
                        }
                    }
                    // With no changed prices nothing is sent to the client, and any current
                    // selection stays untouched.
                    if (chkSelecionados.Count > 0)
                    {
                        ControlUtils.Call(ExtHelper.SelectById(gridNotaFiscalFornecedorItems.RowSelecionModel, chkSelecionados));
                    }

                }
            }
            catch (Exception ex)
            {

                // Any failure during the queries becomes a notification instead of an unhandled
                // error.
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Only asks the question; the Yes, No or Cancel answer is delivered to Resposta.
        /// </summary>
        private void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            MessageUtils.ConfirmYesNoCancel("Apagar Etiquetas", "Deseja apagar etiquetas já existentes", this.Resposta, Ext.Net.MessageBox.Icon.QUESTION);
        }

        /// <summary>
        /// Exposed to the client under this namespace so the message box callback can call it. A
        /// null result means Cancel and does nothing, true deletes the existing labels first, and
        /// false only creates the new labels.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor")]
        public void Resposta(bool? result)
        {
            if (!result.HasValue)
            {
                return;
            }
            if (result.Value)
            {
                ApagarEtiquetas();
            }
            Confirmar();
        }

        /// <summary>
        /// Deletes every label of the logged company and user in one transaction. A failure is
        /// rolled back and not rethrown, so Resposta still goes on to Confirmar.
        /// </summary>
        private void ApagarEtiquetas()
        {
            using (IEntityManager es = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    es.BeginTransaction();
                    EtiquetaProdutoVO etiquetaProduto = new EtiquetaProdutoVO();
                    es.Delete(etiquetaProduto, DetachedCriteria.New(() => etiquetaProduto.ProdutoConsulta.Empresa.Id == PageUtils.GetEmpresaLogada(this.Page).Id
                                                                        ,() => etiquetaProduto.Usuario.Id == PageUtils.GetUsuarioLogado(this.Page).Id));
                    es.CommitTransaction();
                }
                catch 
                {
                    es.RollbackTransaction();
                }
            }
        }

        /// <summary>
        /// Requires at least one selected row, then builds labels for every selected item inside
        /// one transaction. If any item has no product lookup row, the whole transaction is rolled
        /// back and no label from this confirmation is kept.
        /// </summary>
        private void Confirmar()
        {
            try
            {
                var selecteds = this.gridNotaFiscalFornecedorItems.RowSelecionModel.SelectedRows;
                if (selecteds.Count < 1)
                {
                    // Caught by the outer catch and shown as a notification.
                    throw new Exception("É necessário selecionar pelo menos um item.");
                }

                EmpresaVW empresa = PageUtils.GetEmpresaVWLogada(this.Page);
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                // The company's default price table; the product lookup below only finds rows
                // priced on this table.
                TabelaPrecoVO tabPreco = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresa);

                using (IEntityManager es = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        es.BeginTransaction();
                        foreach (SelectedRow rowSelected in selecteds)
                        {
                            var notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
                            // The row's RecordID is the invoice item key, and only the fields
                            // listed here are loaded.
                            notaFiscalFornecedorItem = EntityUtils.GetEntityByCriteria(es, notaFiscalFornecedorItem, ExpressionList.New(
                               () => notaFiscalFornecedorItem.Descricao,
                               () => notaFiscalFornecedorItem.Ean,
                               () => notaFiscalFornecedorItem.Quantidade,
                               () => notaFiscalFornecedorItem.ProdutoEmbalagem.Id,
                               () => notaFiscalFornecedorItem.ProdutoEmbalagem.Produto.ProdutoEmbalagemTributavel.Id),
                                    DetachedCriteria.NewFromKeys(notaFiscalFornecedorItem, rowSelected.RecordID));
                            ProdutoEmbalagemVO produtoEmb = notaFiscalFornecedorItem.ProdutoEmbalagem;
                            // Example: an item bought as packaging 20 whose product's taxable
                            // packaging is 21 is labelled with packaging 21 when the box is
                            // checked; otherwise packaging 20 is kept.
                            if (this.chkUtilizarUnidadeTributavel.Checked && notaFiscalFornecedorItem.ProdutoEmbalagem.Id != notaFiscalFornecedorItem.ProdutoEmbalagem.Produto.ProdutoEmbalagemTributavel.Id)
                            {
                                produtoEmb = new ProdutoEmbalagemVO();
                                produtoEmb = EntityUtils.GetEntityByCriteria(es, produtoEmb, ExpressionList.New(() => produtoEmb.Id), DetachedCriteria.New(() => produtoEmb.Id == notaFiscalFornecedorItem.ProdutoEmbalagem.Produto.ProdutoEmbalagemTributavel.Id));
                                
                            }
                            var produtoConsulta = new ProdutoConsultaVW();
                            // Finds the product lookup row for this company, default price table
                            // and chosen packaging; each label points to this row.
                            produtoConsulta = EntityUtils.GetEntityByCriteria(es, produtoConsulta, ExpressionList.New(() => produtoConsulta.ProdutoEmbalagem.Id), DetachedCriteria.New(() => produtoConsulta.Empresa.Id == empresa.Id, () => produtoConsulta.TabelaPreco.Id == tabPreco.Id, () => produtoConsulta.ProdutoEmbalagem.Id == produtoEmb.Id));
                            // A missing row stops the loop, and the message names the item
                            // description and EAN.
                            if (produtoConsulta == null)
                            {
                                throw new Exception("Produto '{0}' (EAN: {1}) sem informações suficientes (Tributos, preços ou sem informação de estoque) para uso".FormatWith(notaFiscalFornecedorItem.Descricao, notaFiscalFornecedorItem.Ean));
                            }

                            int qtd = 1;
                            if (this.chkImprimirQuantidade.Checked)
                            {
                                // Example: a quantity of 3 gives three labels. A quantity that
                                // converts to zero or less makes the loop below create no label
                                // for that item.
                                qtd = notaFiscalFornecedorItem.Quantidade.ToInteger();
                            }

                            for (int i = 0; i < qtd; i++)
                            {
                                EtiquetaProdutoVO etiquetaProduto = new EtiquetaProdutoVO();
                                etiquetaProduto.Usuario = usuario;
                                etiquetaProduto.ProdutoConsulta = produtoConsulta;
                                // Every label of this item shares the same lookup object, so the
                                // company is set again on it each time.
                                etiquetaProduto.ProdutoConsulta.Empresa = empresa;
                                es.Save(etiquetaProduto);
                            }
                        }

                        // Committed only after every selected item has been processed.
                        es.CommitTransaction();

                        // Fetches the registered labels page and opens it in the calling parent
                        // tab, passing the same TabId along.
                        PageVO pagVo = Core.Repository.Paginas["~/Cadastros/Estoque/FrmEtiqueta.aspx"];
                        ControlUtils.ShowTabCadOperacao("parent." + TabId, "Etiquetas", "Etiquetas", this.Page,
                            "{0}?TabId={1}".FormatWith(pagVo.Url, TabId), true);

                        // Closes this window after the labels page is opened.
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl());

                    }
                    catch
                    {
                        // Rolls back before rethrowing, so the outer catch shows the error after
                        // nothing has been saved.
                        es.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }

        }

        /// <summary>
        /// Loads the invoice by its key and writes the entity's own PrimaryKey back into the hidden
        /// field. It then copies the key parts into the hidden fields and reloads the grid, which
        /// runs the filter handler.
        /// </summary>
        private void LoadNotaFiscal(string primaryKey)
        {
            NotaFiscalFornecedor = new NotaFiscalFornecedorVO();
            NotaFiscalFornecedor = EntityUtils.FillEntity(NotaFiscalFornecedor, primaryKey);

            hiddenNotaPrimaryKey.StatelessValue = NotaFiscalFornecedor.PrimaryKey;
            hiddenEmpresa.StatelessValue = NotaFiscalFornecedor.Empresa.Id;
            hiddenPessoa.StatelessValue = NotaFiscalFornecedor.Pessoa.Id;
            hiddenModelo.StatelessValue = NotaFiscalFornecedor.Modelo.Id;
            hiddenSerie.StatelessValue = NotaFiscalFornecedor.Serie;
            hiddenNumero.StatelessValue = NotaFiscalFornecedor.Numero;
            gridNotaFiscalFornecedorItems.Reload();
        }

        #region GRID Lançamentos

        /// <summary>
        /// Rebuilds the invoice from the hidden key alone and limits the grid to items of that
        /// invoice by company, person, model, series and number. With an empty key no pre-filter is
        /// added, so the grid query has no invoice limit.
        /// </summary>
        private void gridNotaFiscalFornecedorItems_PrepareGridFilters()
        {
            NotaFiscalFornecedorItemVW entityInstance = new NotaFiscalFornecedorItemVW();

            if (!hiddenNotaPrimaryKey.StatelessValue.FormatString().IsEmpty())
            {
                NotaFiscalFornecedor = new NotaFiscalFornecedorVO();
                NotaFiscalFornecedor.SetPrimaryKey(hiddenNotaPrimaryKey.StatelessValue.FormatString());

                gridNotaFiscalFornecedorItems.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Empresa.Id, NotaFiscalFornecedor.Empresa.Id);
                gridNotaFiscalFornecedorItems.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Pessoa.Id, NotaFiscalFornecedor.Pessoa.Id);
                gridNotaFiscalFornecedorItems.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Modelo.Id, NotaFiscalFornecedor.Modelo.Id);
                gridNotaFiscalFornecedorItems.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Serie, NotaFiscalFornecedor.Serie);
                gridNotaFiscalFornecedorItems.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Numero, NotaFiscalFornecedor.Numero);
            }
        }

        /// <summary>
        /// Configures the grid on the invoice item view, sorted by item id, with multi-selection
        /// and a hidden footer.
        /// </summary>
        private void gridNotaFiscalFornecedorItems_FrmLoad(ConsultaEventArgs args)
        {

            NotaFiscalFornecedorItemVW entityInstance = new NotaFiscalFornecedorItemVW();
            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            // Without pagination every item of the invoice is loaded at once, so price-change
            // selection by key can reach any row.
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);

            args.GridPanel.SetMultiSelection();
            args.GridPanel.FooterToolBar.Visible = false;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Código",
                    Width = 15,
                    Renderer = new IntegerRenderer()
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Ean,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Ean",
                    Width = 15,
                    Renderer = new TextRenderer()
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Produto.Id,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Produto",
                    Width = 15,
                    Renderer = new IntegerRenderer()
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Produto.Descricao,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Descrição",
                    Width = 35,
                    Renderer = new PelnoDex.Web.UI.Rendering.TextRenderer()
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Unidade,
                new ColumnMetaData
                {
                    Header = "Unidade",
                    Width = 20,
                    Renderer = new TextRenderer()
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioBruto,
                new ColumnMetaData
                {
                    Header = "Valor Un.",
                    Width = 20,
                    Renderer = new DoubleRenderer(),
                    Alignment = Alignment.Right
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoVenda,
                new ColumnMetaData
                {
                    Header = "Preço Venda",
                    Width = 20,
                    Renderer = new DoubleRenderer(),
                    Alignment = Alignment.Right
                });


            // Quantities are shown with four decimals, while Confirmar converts them to integers
            // for label counts.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Qtde",
                    Width = 15,
                    Renderer = new DoubleRenderer("0.0000"),
                    Alignment = Alignment.Right
                });

            // Unlike the other columns, this one sets no Renderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Total",
                    Width = 15,
                    Alignment = Alignment.Right
                });

        }

        #endregion
    }
}
