/*
 * Lets the user pick items of a non-fiscal purchase and turn them into product label records. On
 * every request Page_Load decrypts the purchase key and the tab id from the query string and wires
 * the grid and button events. On first load it fills the purchase and reloads the grid, whose
 * pre-filters limit the rows to that purchase. Checking the price-change box preselects rows whose
 * product had its sale price changed in price formation for the purchase's operation. Confirming
 * asks whether to delete the user's existing labels, then saves the new labels in one transaction,
 * opens the label page and closes this tab. The hidden key field is the shared state read by
 * loading, filtering and the price-change handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using Rendering = PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Operacoes.Compra
{
    public partial class FrmCompraNaoFiscalExportarEtiqueta : WPGenerica
    {

        #region Atributos

        public OperacaoTipoEnum OperacaoTipo
        {
            get;
            set;
        }

        protected TributacaoArgs TributacaoArgs
        {
            get;
            set;
        }

        /// <summary>
        /// Plain auto property, so it lasts only for the current request; LoadNotaFiscal, the
        /// filter preparation and the price-change handler each rebuild it from the hidden key
        /// before use.
        /// </summary>
        protected CompraNaoFiscalVO CompraNaoFiscal
        {
            get;
            set;
        }

        /// <summary>
        /// Decrypted id of the tab that opened this page; Confirmar opens the label page through
        /// the parent of this tab and passes the id on in that page's query string.
        /// </summary>
        protected string TabId
        {
            get;
            set;
        }

        #endregion

        #region Eventos

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Runs on postbacks too, so every handler can read the purchase key from the hidden
            // field.
            hiddenCompraNaoFiscalPrimaryKey.StatelessValue = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
            TabId = EncryptUtils.Decrypt(Request.QueryString["TabId"]);

            // Event handlers are not kept between requests, so these subscriptions are made on
            // every load; the grid calls PrepareGrid to build its columns and PrepareGridFilters
            // to add the purchase pre-filters.
            gridCompraNaoFiscalItems.PrepareGrid += GridCompraNaoFiscalItemsFrmLoad;
            gridCompraNaoFiscalItems.HiddenPreFilters = gridCompraNaoFiscalItemsHiddenPreFilters;
            gridCompraNaoFiscalItems.PrepareGridFilters += GridCompraNaoFiscalItemsPrepareGridFilters;

            // Multi-selection lets Confirmar read several rows and lets the price-change handler
            // select several rows at once.
            gridCompraNaoFiscalItems.ConfigMultiSelection(gridCompraNaoFiscalItems.RowSelecionModel, null);

            btnConfirmar.DirectEvents.Click.Event += btnConfirmar_Click;

            // Client script that runs before the server call: unchecking returns false and cancels
            // the call, so only checking runs the preselection. Checking blocks the screen, and
            // the Complete handler below unblocks it.
            chkUtilizarAlteracaoPreco.DirectEvents.Check.Before +=
                string.Format("if(!{0}.checked) {{ return false; }} else {{ blockScreen(); }}",
                              chkUtilizarAlteracaoPreco.ClientID);

            chkUtilizarAlteracaoPreco.DirectEvents.Check.Event += chkUtilizarAlteracaoPreco_Check;
            chkUtilizarAlteracaoPreco.DirectEvents.Check.Complete += ExtHelper.UnblockScreen();

            // Only the first load binds the client close handler of Voltar and loads the purchase,
            // which also fills the grid.
            if (!IsPostBack)
            {
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                btnVoltar.IsBlockScreen = false;

                LoadNotaFiscal(FormaterUtils.FormatString(hiddenCompraNaoFiscalPrimaryKey.StatelessValue));
            }
        }

        /// <summary>
        /// Rebuilds the purchase from the hidden key to get its operation id and company id. It
        /// then reads the price formation items whose origin operation matches. For each item whose
        /// previous sale price differs from its new one, it collects the keys of this purchase's
        /// items for the same product and selects those rows. Example: formation items for products
        /// 10 and 20, where only 20 went from 5.00 to 5.50, select only the purchase items of
        /// product 20.
        /// </summary>
        private void chkUtilizarAlteracaoPreco_Check(object sender, DirectEventArgs directEventArgs)
        {
            try
            {
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenCompraNaoFiscalPrimaryKey.StatelessValue)))
                {
                    // The local instance serves only as the target of the field expressions; the
                    // property is what FillEntity fills.
                    var compraNaoFiscal = new CompraNaoFiscalVO();

                    CompraNaoFiscal = new CompraNaoFiscalVO();
                    CompraNaoFiscal.SetPrimaryKey(FormaterUtils.FormatString(hiddenCompraNaoFiscalPrimaryKey.StatelessValue));
                    CompraNaoFiscal = EntityUtils.FillEntity(CompraNaoFiscal,
                                                          ExpressionList.New(() => compraNaoFiscal.Operacao.Id,
                                                                             () => compraNaoFiscal.Operacao.Empresa.Id));

                    var operacaoFormacaoPrecoItem = new OperacaoFormacaoPrecoItemVO();
                    var operacaoFormacaoPrecoItens = EntityUtils.GetAll(operacaoFormacaoPrecoItem,
                                                                        ExpressionList.New(() => operacaoFormacaoPrecoItem.PrecoCustoAnterior,
                                                                                           () => operacaoFormacaoPrecoItem.PrecoCompraAnterior,
                                                                                           () => operacaoFormacaoPrecoItem.PrecoVendaAnterior,
                                                                                           () => operacaoFormacaoPrecoItem.PrecoVenda,
                                                                                           () => operacaoFormacaoPrecoItem.ProdutoEmbalagem.Produto.Id,
                                                                                           () => operacaoFormacaoPrecoItem.ItemPrimaryKey),
                                                                        DetachedCriteria.New(() => operacaoFormacaoPrecoItem.OperacaoFormacaoPreco.OperacaoOrigem.Id == CompraNaoFiscal.Operacao.Id,
                                                                                             () => operacaoFormacaoPrecoItem.OperacaoFormacaoPreco.OperacaoOrigem.Empresa.Id == CompraNaoFiscal.Operacao.Empresa.Id)).ToList();

                    // Holds purchase item keys, not formation item keys. A key can be added more
                    // than once when several changed formation items share a product.
                    var lstOperacaoFormacaoPrecoItemPrimaryKeysSelect = new List<string>();
                    foreach(var operacaoFormacaoPrecoItemTemp in operacaoFormacaoPrecoItens)
                    {
                        //Alterou Preço
                        if(operacaoFormacaoPrecoItemTemp.PrecoVendaAnterior != operacaoFormacaoPrecoItemTemp.PrecoVenda)
                        {
                            // One query runs for each formation item whose price changed.
                            var compraNaoFiscalItem = new CompraNaoFiscalItemVO();
                            var lstCompraNaoFiscalItens = EntityUtils.GetAll(compraNaoFiscalItem,
                                                                             ExpressionList.New(() => compraNaoFiscalItem.Id),
                                                                             DetachedCriteria.New(() => compraNaoFiscalItem.CompraNaoFiscal.Operacao.Id == CompraNaoFiscal.Operacao.Id,
                                                                                                  () => compraNaoFiscalItem.CompraNaoFiscal.Operacao.Empresa.Id == CompraNaoFiscal.Operacao.Empresa.Id,
                                                                                                  () => compraNaoFiscalItem.ProdutoEmbalagem.Produto.Id == operacaoFormacaoPrecoItemTemp.ProdutoEmbalagem.Produto.Id)).ToList();

                            foreach(var compraNaoFiscalItemTemp in lstCompraNaoFiscalItens)
                            {
                                lstOperacaoFormacaoPrecoItemPrimaryKeysSelect.Add(compraNaoFiscalItemTemp.PrimaryKey);
                            }
                        }
                    }

                    // When no price changed, no selection call is sent and the grid keeps its
                    // current selection.
                    if(lstOperacaoFormacaoPrecoItemPrimaryKeysSelect.Count > 0)
                    {
                        ControlUtils.Call(ExtHelper.SelectById(gridCompraNaoFiscalItems.RowSelecionModel, lstOperacaoFormacaoPrecoItemPrimaryKeysSelect));
                    }
                }
            }
            catch(Exception ex)
            {
                // Errors become a notification on the page instead of reaching the caller.
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// The answer returns from the client through the Resposta direct method.
        /// </summary>
        private void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            MessageUtils.ConfirmYesNoCancel("Apagar Etiquetas", "Deseja apagar etiquetas já existentes", Resposta);
        }

        /// <summary>
        /// Exposed to client script under this namespace. A null result means cancel and does
        /// nothing. True deletes the existing labels and then creates the new ones. False creates
        /// the new labels and keeps the old ones.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Compra")]
        public void Resposta(bool? result)
        {
            if(!result.HasValue)
                return;

            if(result.Value)
            {
                ApagarEtiquetas();
            }

            Confirmar();
        }

        /// <summary>
        /// Deletes every label record of the logged-in company and user in one transaction. A
        /// failure is rolled back and swallowed, so Resposta still goes on to Confirmar with the
        /// old labels in place.
        /// </summary>
        private void ApagarEtiquetas()
        {
            using(IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    entityManager.BeginTransaction();

                    var etiquetaProduto = new EtiquetaProdutoVO();
                    entityManager.Delete(etiquetaProduto, 
                                         DetachedCriteria.New(() => etiquetaProduto.ProdutoConsulta.Empresa.Id == PelnoDex.Web.UI.Utils.PageUtils.GetEmpresaLogada(this.Page).Id,
                                                              () => etiquetaProduto.Usuario.Id == PelnoDex.Web.UI.Utils.PageUtils.GetUsuarioLogado(this.Page).Id));

                    entityManager.CommitTransaction();
                }
                catch
                {
                    entityManager.RollbackTransaction();
                }
            }
        }

        /// <summary>
        /// Loads each selected item by its row record id, chooses the packaging, finds the product
        /// view row and saves the labels. All saves share one transaction, so one item without a
        /// product view row rolls back every label of the batch. The error is then shown as a
        /// notification.
        /// </summary>
        private void Confirmar()
        {
            try
            {
                var selectedCompraNaoFiscalItemRows = gridCompraNaoFiscalItems.RowSelecionModel.SelectedRows;
                // With no selection, the exception goes straight to the outer catch before any
                // transaction is opened.
                if(selectedCompraNaoFiscalItemRows.Count < 1)
                {
                    throw new Exception("É necessário selecionar pelo menos um item.");
                }

                var empresa = PageUtils.GetEmpresaVWLogada(Page);
                var usuario = PageUtils.GetUsuarioLogado(Page);
                // The company's default price table is part of the product view lookup below, so
                // labels carry prices from that table.
                var tabelaPreco = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao((EmpresaVO) empresa);

                using(IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        foreach(SelectedRow selectedCompraNaoFiscalItemRow in selectedCompraNaoFiscalItemRows)
                        {
                            var compraNaoFiscalItem = new CompraNaoFiscalItemVO();
                            // Only the listed fields are loaded, by the row's record id, through
                            // the same entity manager as the saves.
                            compraNaoFiscalItem = EntityUtils.GetEntityByCriteria(entityManager,
                                                                                  compraNaoFiscalItem,
                                                                                  ExpressionList.New(() => compraNaoFiscalItem.Descricao,
                                                                                                     () => compraNaoFiscalItem.Ean,
                                                                                                     () => compraNaoFiscalItem.Quantidade,
                                                                                                     () => compraNaoFiscalItem.ProdutoEmbalagem.Id,
                                                                                                     () => compraNaoFiscalItem.ProdutoEmbalagem.Produto.ProdutoEmbalagemTributavel.Id),
                                                                                  DetachedCriteria.NewFromKeys(compraNaoFiscalItem,
                                                                                                               selectedCompraNaoFiscalItemRow.RecordID));

                            var produtoEmbalagem = compraNaoFiscalItem.ProdutoEmbalagem;

                            //Usar Conversão
                            if(chkUtilizarUnidadeTributavel.Checked)
                            {
                                // When the taxable unit option is on and the item's packaging
                                // differs from the product's taxable packaging, the lookup uses
                                // the taxable packaging instead. Example: an item bought by the
                                // box of 12 whose taxable packaging is the single unit gets unit
                                // labels. With the same packaging, no extra query runs.
                                if(compraNaoFiscalItem.ProdutoEmbalagem.Id != compraNaoFiscalItem.ProdutoEmbalagem.Produto.ProdutoEmbalagemTributavel.Id)
                                {
                                    produtoEmbalagem = new ProdutoEmbalagemVO();
                                    produtoEmbalagem = EntityUtils.GetEntityByCriteria(entityManager,
                                                                                       produtoEmbalagem,
                                                                                       ExpressionList.New(() => produtoEmbalagem.Id),
                                                                                       DetachedCriteria.New(() => produtoEmbalagem.Id == compraNaoFiscalItem.ProdutoEmbalagem.Produto.ProdutoEmbalagemTributavel.Id));
                                }
                            }

                            var produtoConsulta = new ProdutoConsultaVW();
                            // Requires a view row matching company, default price table and chosen
                            // packaging. Null throws with the item's description and EAN, which
                            // rolls back the whole batch.
                            produtoConsulta = EntityUtils.GetEntityByCriteria(entityManager,
                                                                              produtoConsulta,
                                                                              ExpressionList.New(() => produtoConsulta.ProdutoEmbalagem.Id),
                                                                              DetachedCriteria.New(() => produtoConsulta.Empresa.Id == empresa.Id,
                                                                                                   () => produtoConsulta.TabelaPreco.Id == tabelaPreco.Id,
                                                                                                   () => produtoConsulta.ProdutoEmbalagem.Id == produtoEmbalagem.Id));
                            if(produtoConsulta == null)
                                throw new Exception($"Produto '{compraNaoFiscalItem.Descricao}' (EAN: {compraNaoFiscalItem.Ean}) sem informações suficientes (Tributos, preços ou sem informação de estoque) para uso");
                            
                            // One label per item by default. With the quantity option on, the item
                            // quantity gives the count; for example, quantity 3 saves three label
                            // records. A quantity of 0 saves none for that item.
                            var qtdeEtiquetas = 1;
                            if(chkImprimirQuantidade.Checked)
                            {
                                qtdeEtiquetas = compraNaoFiscalItem.Quantidade.ToInteger();
                            }

                            for(var i = 0; i < qtdeEtiquetas; i++)
                            {
                                var etiquetaProduto = new EtiquetaProdutoVO()
                                                        {
                                                            Usuario = usuario,
                                                            ProdutoConsulta = produtoConsulta
                                                        };
                                // Every label of an item references the same product view object,
                                // so this assignment sets the company on that shared object on
                                // each pass.
                                etiquetaProduto.ProdutoConsulta.Empresa = (EmpresaVO) empresa;

                                entityManager.Save(etiquetaProduto);
                            }
                        }

                        // An exception thrown before this point leaves no labels saved. The tab
                        // switch below runs only after a successful commit.
                        entityManager.CommitTransaction();

                        //Abrir Nova Aba
                        var paginaVO = Core.Repository.Paginas["~/Cadastros/Estoque/FrmEtiqueta.aspx"];

                        ControlUtils.ShowTabCadOperacao($"parent.{TabId}", "Etiquetas", "Etiquetas", Page, $"{paginaVO.Url}?TabId={TabId}", true);

                        //Destruir a propria aba
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl());
                    }
                    catch
                    {
                        // Rethrowing after the rollback lets the outer catch show the error as a
                        // notification.
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch(Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Fills the purchase from the key and writes the stored key back to the hidden field. It
        /// then reloads the grid, which runs the filter preparation against that value.
        /// </summary>
        private void LoadNotaFiscal(string primaryKey)
        {
            CompraNaoFiscal = new CompraNaoFiscalVO();
            CompraNaoFiscal = EntityUtils.FillEntity(CompraNaoFiscal, primaryKey);

            hiddenCompraNaoFiscalPrimaryKey.StatelessValue = CompraNaoFiscal.PrimaryKey;

            gridCompraNaoFiscalItems.Reload();
        }

        #endregion

        #region GridCompraNaoFiscalItems

        /// <summary>
        /// With a key in the hidden field, rows are limited to items whose purchase id and company
        /// id match. Both values are read from the key set by SetPrimaryKey, without a database
        /// fill. With an empty key, no pre-filter is added.
        /// </summary>
        private void GridCompraNaoFiscalItemsPrepareGridFilters()
        {
            var compraNaoFiscalItemVW = new CompraNaoFiscalItemVW();

            if(!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenCompraNaoFiscalPrimaryKey.StatelessValue)))
            {
                CompraNaoFiscal = new CompraNaoFiscalVO();
                CompraNaoFiscal.SetPrimaryKey(FormaterUtils.FormatString(hiddenCompraNaoFiscalPrimaryKey.StatelessValue));

                gridCompraNaoFiscalItems.AddPreFilter(() => compraNaoFiscalItemVW.CompraNaoFiscal.Id, CompraNaoFiscal.Id);
                gridCompraNaoFiscalItems.AddPreFilter(() => compraNaoFiscalItemVW.CompraNaoFiscal.Empresa.Id, CompraNaoFiscal.Empresa.Id);
            }
        }

        /// <summary>
        /// Sets up a single unpaged list, ordered by id, with multi-selection and no footer.
        /// Confirmar and the price-change handler both work through the record ids of these rows.
        /// </summary>
        private void GridCompraNaoFiscalItemsFrmLoad(ConsultaEventArgs args)
        {
            var compraNaoFiscalItemVW = new CompraNaoFiscalItemVW();
            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = compraNaoFiscalItemVW;
            args.GridPanel.EntityType = compraNaoFiscalItemVW.GetType();
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => compraNaoFiscalItemVW.Id);
            args.GridPanel.SetMultiSelection();
            args.GridPanel.FooterToolBar.Visible = false;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => compraNaoFiscalItemVW.Id,
                                   new ColumnMetaData { Sortable = true, Header = "Código", Width = 15, Renderer = new Rendering.IntegerRenderer() },
                                   null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => compraNaoFiscalItemVW.Ean,
                                   new ColumnMetaData { Sortable = true, Header = "Ean", Width = 15, Renderer = new Rendering.TextRenderer() },
                                   null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => compraNaoFiscalItemVW.ProdutoEmbalagem.Produto.Id,
                                   new ColumnMetaData { Sortable = true, Header = "Produto", Width = 15, Renderer = new Rendering.IntegerRenderer() },
                                   null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => compraNaoFiscalItemVW.ProdutoEmbalagem.Produto.Descricao,
                                   new ColumnMetaData { Sortable = true, Header = "Descrição", Width = 35, Renderer = new Rendering.TextRenderer() },
                                   null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => compraNaoFiscalItemVW.ValorUnitarioBruto,
                                   new ColumnMetaData { Header = "Valor Un.", Width = 20, Renderer = new Rendering.DoubleRenderer(), Alignment = Alignment.Right },
                                   null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => compraNaoFiscalItemVW.Quantidade,
                                   new ColumnMetaData
                                   {
                                       Sortable = true,
                                       Header = "Qtde",
                                       Width = 15,
                                       Renderer = new Rendering.DoubleRenderer("0.0000"),
                                       Alignment = Alignment.Right
                                   },
                                   null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => compraNaoFiscalItemVW.ValorTotalLiquido,
                                   new ColumnMetaData { Sortable = true, Header = "Total", Width = 15, Alignment = Alignment.Right },
                                   null);
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Hides the base Master with a typed cast. The cast throws if the page runs under a master
        /// page of another type.
        /// </summary>
        public new WMGenericBase Master
        {
            get
            {
                return (WMGenericBase)base.Master;
            }
        }

        #endregion

    }
}
