/*
 * Touch-screen product lookup panel with a strip of group tiles above a grid of product tiles and
 * a search box. A group click, the search box trigger, the favorites toggle or a call to
 * CarregarProduto fills the product grid, and a chosen tile is handed to the GridItemProdutoClick
 * callback. Every load follows the same pattern: a work delegate passed to
 * TaskUtils.RunContinueWith queries the data and builds tiles, and the continuation adds them to
 * the grid. Tile images load afterwards by draining a queue of tiles, and each image is posted
 * back to its tile through PostCallback. The group-expanded, search-visible and favorites flags
 * are kept as form preferences, and LoadDefault reapplies the first two.
 */
namespace PelnoDex.PDV.Gui.Panels
{
    using Business.Cadastros.Produto;
    using Business.Cadastros.Sistema;
    using Config;
    using Domain.Entities.Cadastro.Produto;
    using Domain.Enums;
    using Veltatec.Base.Utils;
    using Veltatec.Base.Validators;
    using Veltatec.Data.Utils;
    using Veltatec.Util.Lib.Windows.Controls;
    using Veltatec.Win.UI.Enums;
    using Veltatec.Win.UI.Extensions;
    using Veltatec.Win.UI.Theme;
    using Extensions;
    using GridPanel;
    using Gui.UserControls.GridRow;
    using Helpers;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using static Veltatec.Base.Utils.CollectionUtils;

    public partial class UcPanelConsultaProdutoTochScreen : PanelGenerico
    {
        #region events
        /// <summary>
        /// Raised after the favorites icon is clicked and the flag has flipped, carrying the new
        /// value.
        /// </summary>
        public event EventHandler<FavoritosChangedEventArgs> FavoritosChanged;
        #endregion

        #region field
        /// <summary>
        /// Preference keys under which the expanded, search-visible and favorites flags are read
        /// and written by LerFormPreference and GravarFormPreference.
        /// </summary>
        private const string GRUPO_EXPANDIDO_SECTION = "ConsultaProdutoTochScreenGruposExpandido";
        private const string PESQUISA_VISIVEL_SECTION = "ConsultaProdutoTochScreenPesquisaVisivel";
        private const string FAVORITOS_SECTION = "ConsultaProdutoTochScreenFavoritos";

        /// <summary>
        /// Group tiles waiting for an image, filled by the work delegate in CarregarGrupo and
        /// emptied by CarregarImagemGrupoTask.
        /// </summary>
        private Queue<UcGridItemAtendimentoGrupo> gridItemGrupoQueue;
        /// <summary>
        /// Product tiles waiting for an image, filled by MakeGridItemAtendimentoProdutoList,
        /// emptied by PrepararCarregamentoProdutos and drained by the loop in
        /// CarregarImagemProduto.
        /// </summary>
        private Queue<UcGridItemAtendimentoProduto> gridItemProdutoQueue;
        /// <summary>
        /// Taken around the enqueue, the clear and each check-and-dequeue step of the drain loop,
        /// so a new search can empty the queue while an earlier image task is still draining it.
        /// </summary>
        private readonly object gridItemProdutoQueueLock = new object();

        /// <summary>
        /// Disposed in Dispose only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region property
        /// <summary>
        /// Receives product id, tile image, and for a scale label the product (with PrecoTabela set
        /// to the label value) and weighed quantity; both last arguments are null for a plain tile
        /// click.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public Action<double, Image, ProdutoVW, decimal?> GridItemProdutoClick { get; set; }

        [System.ComponentModel.Browsable(false)]
        public PTriggerBox TxtProdutoPesquisa => this.txtProdutoPesquisa;

        [System.ComponentModel.Browsable(false)]
        public UcGridPanelAtendimentoGrupo GridPanelGrupos => this.gridPanelGrupos;

        [System.ComponentModel.Browsable(false)]
        public UcGridPanelAtendimentoProduto GridPanelProdutos => this.gridPanelProdutos;

        /// <summary>
        /// Passed to both the group query and the product query.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsGourmet { get; set; }

        /// <summary>
        /// Live state: whether the group grid is visible now, as opposed to
        /// IsGruposExpandidoSection, which is the stored preference.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        private bool IsGruposExpandido => GetIsGruposExpandido();

        [System.ComponentModel.Browsable(false)]
        private bool IsGruposExpandidoSection => GetIsGruposExpandidoSection();

        [System.ComponentModel.Browsable(false)]
        private bool IsPesquisaVisivel => GetIsPesquisaVisivel();

        /// <summary>
        /// Reads the stored search-visible preference, with a default of true.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        private bool IsProdutosExpandidoSection => GetIsPesquisaVisivelSection();

        [System.ComponentModel.Browsable(false)]
        private bool IsMostrarFotoNoGrid => GetIsMostrarFotoNoGrid();

        [System.ComponentModel.Browsable(false)]
        public bool IsFavoritos
        {
            // Read from the stored preference on every access, not from a field.
            get => GetIsFavoritos();
            // Assigning has side effects: it clears the search text, swaps the icon, stores the
            // value and reloads the products.
            set => SetIsFavoritos(value);
        }
        #endregion

        #region ctor
        public UcPanelConsultaProdutoTochScreen()
        {
            this.InitializeComponent();
            // Must run after InitializeComponent, because it restyles controls that the designer
            // code creates.
            this.InitComponent();
        }
        #endregion

        #region methods
        private void InitComponent()
        {
            this.lblHeaderGrupos.Font = new Font(this.lblHeaderGrupos.Font.Name, (float)9.75, FontStyle.Bold);
            this.gridPanelGrupos.TabStop = false;
            // The group grid grows and shrinks with its content, so this cap limits its height and
            // AutoScroll takes over beyond it.
            this.gridPanelGrupos.MaximumSize = this.GetGridPanelGrupoMaximumSize();

            this.lblHeaderProdutos.Font = new Font(this.lblHeaderProdutos.Font.Name, (float)9.75, FontStyle.Bold);
            this.GridPanelProdutos.TabStop = false;

            // Images and fonts are set here in code, because the designer leaves TriggerImage null
            // and the icons empty.
            this.txtProdutoPesquisa.TriggerImage = Veltatec.Win.UI.Properties.Resources.ImgBtnPesquisar;
            this.txtProdutoPesquisa.Font = new Font(this.txtProdutoPesquisa.Font.Name, (float)14.25, FontStyle.Regular);

            this.imgAtualizarGrupos.Image = Veltatec.Win.UI.Properties.Resources.ImgBtnAtualizar;
            this.imgExpandirRecolherGrupos.Image = Veltatec.Win.UI.Properties.Resources.ImgBtnSetaBaixo;
            this.imgPesquisa.Image = Veltatec.Win.UI.Properties.Resources.ImgBtnPesquisar;
            this.AplicarPadroes();
        }

        private void UcPanelConsultaProdutoTochScreen_Load(object sender, EventArgs e)
        {
            // Brings the icon and its Tag in line with the stored flag. When favorites mode was
            // left on, products load at once, with no text and no group filter because nothing is
            // selected yet.
            this.SetImgFavorito(this.IsFavoritos);
            if (this.IsFavoritos)
            {
                this.EfetuarProdutoPesquisa();
            }
        }

        /// <summary>
        /// Fixed colors for the group and product panels and headers.
        /// </summary>
        internal void AplicarPadroes()
        {
            this.pnlGrupos.BackColor = Color.WhiteSmoke;
            this.pnlLayoutHeaderGrupos.BackColor = Color.Gainsboro;
            this.pnlProdutos.BackColor = Color.WhiteSmoke;
            this.pnlLayoutHeaderProdutos.BackColor = Color.Gainsboro;
            this.pnlProdutoPesquisa.BackColor = Color.Gainsboro;
        }

        internal void AplicarTema(ColorThemeEnum colorThemEnum)
        {
            // The theme is applied first, so the AplicarPadroes colors that follow win over the
            // theme's colors for these panels.
            VeltatecColorThemeHelper.AplicarTema(this, colorThemEnum);
            this.AplicarPadroes();
        }

        private Size GetGridPanelGrupoMaximumSize()
        {
            // The tiles are taller when photos are shown: 202 pixels with photos and 168 without.
            // A width of 0 leaves the width unlimited.
            var heightMaximum = this.IsMostrarFotoNoGrid ? 202 : 168;
            return new Size(0, heightMaximum);
        }

        private Queue<UcGridItemAtendimentoGrupo> GetGridItemGrupoQueue()
        {
            // Created on first use. Later calls return the same instance.
            return this.gridItemGrupoQueue = this.gridItemGrupoQueue ?? new Queue<UcGridItemAtendimentoGrupo>();
        }

        internal void CarregarGrupoSeExpandidoVazio()
        {
            // Loads groups only when the grid is visible and holds no tiles, so repeated calls do
            // not reload a filled grid.
            if (this.IsGruposExpandido && this.gridPanelGrupos.Count == 0)
            {
                this.CarregarGrupo();
            }
        }

        internal void CarregarGrupo()
        {
            // While loading, the group grid gets TabStop and the wait cursor is shown. The finally
            // block below reverses both.
            this.AprepararControlesParaPesquisa(false);
            TaskUtils.RunContinueWith(
                () =>
                {
                    var produtosGrupos = ProdutoBusiness.GetAllProdutoGrupoGridPanelDataSource(this.IsGourmet);
                    var gridItemAtendimentoGrupoList = new List<UcGridItemAtendimentoGrupo>(produtosGrupos.Count);
                    foreach (var grupo in produtosGrupos)
                    {
                        // Each tile starts with the loader image and receives its real image later
                        // from CarregarImagemGrupo.
                        var gridItemGrupo = new UcGridItemAtendimentoGrupo(this.IsMostrarFotoNoGrid)
                        {
                            Id = grupo.Id,
                            Descricao = grupo.Descricao,
                            Imagem = Veltatec.Win.UI.Properties.Resources.ImgLoader,
                            Margin = new Padding(3),
                        };
                        gridItemGrupo.Click += this.GridItemGrupo_Click;

                        gridItemAtendimentoGrupoList.Add(gridItemGrupo);
                        // Every tile is queued for an image, whether photos are shown or not.
                        // CarregarImagemGrupo decides later whether to drain the queue.
                        this.GetGridItemGrupoQueue().Enqueue(gridItemGrupo);
                    }

                    return gridItemAtendimentoGrupoList;
                },
                tcs =>
                {
                    try
                    {
                        this.gridPanelGrupos.SuspendLayout();
                        // The old tiles are cleared before the outcome is checked, so a cancelled
                        // or failed reload leaves the group grid empty instead of stale.
                        this.gridPanelGrupos.ClearItems();

                        if (tcs.IsCanceled)
                            return;

                        if (tcs.IsFaulted)
                        {
                            this.AnalisarExcecao(tcs.Exception);
                            return;
                        }

                        var gridItemAtendimentoGrupoList = tcs.Result;
                        // An empty result still passes through finally, which resumes layout and
                        // restores the cursor.
                        if (gridItemAtendimentoGrupoList.Count == 0)
                            return;

                        foreach (var gridItemAtendimentoGrupo in gridItemAtendimentoGrupoList)
                        {
                            this.gridPanelGrupos.AddItem(gridItemAtendimentoGrupo);
                        }
                        // Image loading starts only after all tiles are in the grid.
                        this.CarregarImagemGrupo();
                    }
                    catch (Exception ex)
                    {
                        this.AnalisarExcecao(ex);
                    }
                    finally
                    {
                        this.gridPanelGrupos.ResumeLayout();
                        this.AprepararControlesParaPesquisa(true);
                    }
                }
            );
        }

        private void GridItemGrupo_Click(object sender, EventArgs e)
        {
            try
            {
                var produtoPesquisa = this.txtProdutoPesquisa.Text;
                var gridItemAtendimentoGrupo = (UcGridItemAtendimentoGrupo)sender;
                var grupoId = gridItemAtendimentoGrupo.Id;

                // IsAutoSelecionar is true, so when the group and the current search text match
                // exactly one product, that product goes straight to GridItemProdutoClick.
                this.CarregarProdutos(new ProdutoFiltroArgs
                {
                    Texto = produtoPesquisa,
                    GrupoId = grupoId,
                    IsAutoSelecionar = true,
                });
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        private void CarregarImagemGrupo()
        {
            try
            {
                // When photos are off, the tiles keep their loader image and the queue is not
                // drained.
                if (!this.IsMostrarFotoNoGrid)
                    return;

                if (this.GetGridItemGrupoQueue().Count == 0)
                    return;

                TaskUtils.RunContinueWith(this.CarregarImagemGrupoTask, this.CarregarImagemGrupoTaskCompleted);
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        private void CarregarImagemGrupoTask()
        {
            // Images are fetched one tile at a time, in queue order, inside a single task.
            while (this.GetGridItemGrupoQueue().Count > 0)
            {
                this.CarregarImagemGrupoCallback(this.GetGridItemGrupoQueue().Dequeue());
            }
        }

        /// <summary>
        /// Handles only cancellation and faults, because each image reaches its tile through
        /// PostCallback as soon as it is fetched.
        /// </summary>
        private void CarregarImagemGrupoTaskCompleted(TaskCompletionResult tcs)
        {
            try
            {
                if (tcs.IsCanceled)
                    return;

                if (tcs.IsFaulted)
                {
                    this.ShowError(tcs.Exception);
                    return;
                }
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        private void CarregarImagemGrupoCallback(UcGridItemAtendimentoGrupo gridRow)
        {
            // The image is fetched here inside the task, and only the assignment to the tile is
            // posted through PostCallback. A failed assignment is logged, not shown to the user.
            var produtoGrupoImagem = ProdutoHelper.GetProdutoGrupoImagem(gridRow.Id, AppConfig.Ambiente.IsOnline);

            gridRow.PostCallback(
                pGridRow =>
                {
                    try
                    {
                        pGridRow.Imagem = produtoGrupoImagem;
                    }
                    catch (Exception ex)
                    {
                        LogHelper.GravarLogTask(ex, string.Format("Falha ao mostrar a foto do grupo {0}", gridRow.Id), SistemaLogTipoEnum.Excecao);
                    }
                }
            );
        }

        private Queue<UcGridItemAtendimentoProduto> GetGridItemProdutoQueue()
        {
            // Created on first use and reused afterwards.
            return this.gridItemProdutoQueue = this.gridItemProdutoQueue ?? new Queue<UcGridItemAtendimentoProduto>();
        }

        private IList<UcGridItemAtendimentoProduto> MakeGridItemAtendimentoProdutoList(ProdutoVW produto)
        {
            // Wraps a single product, used for the scale-label result, in a one-element array.
            return this.MakeGridItemAtendimentoProdutoList(new[] { produto });
        }

        private IList<UcGridItemAtendimentoProduto> MakeGridItemAtendimentoProdutoList(IList<ProdutoVW> produtos)
        {
            var gridItemAtendimentoProdutoList = new List<UcGridItemAtendimentoProduto>(produtos.Count);
            // When photos are on, every tile shares the one loader image until its own image
            // arrives. When photos are off, tiles start with no image.
            var imagem = this.IsMostrarFotoNoGrid ? Veltatec.Win.UI.Properties.Resources.ImgLoader : null;

            foreach (var produto in produtos)
            {
                var gridItemAtendimentoProduto = new UcGridItemAtendimentoProduto(this.IsMostrarFotoNoGrid)
                {
                    Id = produto.Id,
                    Descricao = produto.Descricao,
                    Unidade = produto.Unidade,
                    Valor = produto.PrecoTabela,
                    Imagem = imagem,
                    SizeMode = PictureBoxSizeMode.CenterImage,
                    Margin = new Padding(3),
                    Favorito = produto.IsFavorito,
                };
                gridItemAtendimentoProduto.Click += this.GridItemProduto_Click;
                gridItemAtendimentoProduto.KeyDown += this.GridItemProduto_KeyDown;
                gridItemAtendimentoProduto.FavoritarItem += this.GridItemProduto_FavoritarItem;

                gridItemAtendimentoProdutoList.Add(gridItemAtendimentoProduto);
                lock (this.gridItemProdutoQueueLock)
                {
                    // Every tile is queued, but only the multi-tile path in
                    // CarregarProdutosTaskCompleted drains the queue.
                    this.GetGridItemProdutoQueue().Enqueue(gridItemAtendimentoProduto);
                }
            }
            return gridItemAtendimentoProdutoList;
        }

        private void PrepararCarregamentoProdutos()
        {
            this.Cursor = Cursors.WaitCursor;
            this.txtProdutoPesquisa.SelectAll();
            // The grid stays hidden while tiles are added, and ConcluirCarregamentoProdutos shows
            // it again.
            this.gridPanelProdutos.Visible = false;
            this.gridPanelProdutos.Invalidate();
            this.gridPanelProdutos.ClearItems();
            lock (this.gridItemProdutoQueueLock)
            {
                // Emptying the queue makes an image loop still running from an earlier search stop
                // at its next check, so it cannot fetch images for tiles that were just removed.
                this.GetGridItemProdutoQueue().Clear();
            }
        }

        private void ConcluirCarregamentoProdutos()
        {
            // Must run on every outcome. CarregarProdutosTaskCompleted calls it on cancel, on
            // fault and in its finally block.
            this.gridPanelProdutos.Visible = true;
            this.gridPanelProdutos.Invalidate();
            this.Cursor = Cursors.Default;
        }

        public void CarregarProduto(ProdutoVW produto)
        {
            // Shows one given product. ProdutoConsultaResult defaults IsAutoSelecionar to true, so
            // the single tile is selected and passed to GridItemProdutoClick with a null product
            // and a null quantity.
            this.PrepararCarregamentoProdutos();
            TaskUtils.RunContinueWith(() =>
            {
                var produtoExecuted = new[] { EntityUtils.FillEntity(produto, produto.PrimaryKey) };
                return new ProdutoConsultaResult
                {
                    Rows = MakeGridItemAtendimentoProdutoList(produtoExecuted),
                };
            }, CarregarProdutosTaskCompleted);
        }

        private void CarregarProdutos(ProdutoFiltroArgs filtroArgs)
        {
            this.PrepararCarregamentoProdutos();
            TaskUtils.RunContinueWith(() =>
            {
                // The price table id is used both for reading scale labels and for the regular
                // query.
                var tabelaPrecoId = AppConfig.Ambiente.TabelaPreco.Id;
                var result = new ProdutoConsultaResult
                {
                    IsAutoSelecionar = filtroArgs.IsAutoSelecionar,
                };

                // An empty or null text skips scale-label detection and goes straight to the
                // regular query.
                if (!string.IsNullOrEmpty(filtroArgs.Texto))
                {
                    //Bloco para caso de leitura de etiqueta de balanca
                    var isRequiredLeituraBalanca = filtroArgs.Texto.Length.In(8, 13)
                        && ValidatorHelper.ValidarEan(filtroArgs.Texto)
                        && BalancaParametroBusiness.IsCodigoBalanca(filtroArgs.Texto, false);
                    // The text is treated as a scale label only when it is 8 or 13 characters
                    // long, passes the EAN check and IsCodigoBalanca accepts it.
                    if (isRequiredLeituraBalanca)
                    {
                        var response = ProdutoHelper.GetProdutoLeituraBalanca(filtroArgs.Texto, tabelaPrecoId);
                        // Item1 is the product, Item2 the weighed quantity and Item3 the label
                        // value.
                        var produto = response.Item1;
                        var quantidade = response.Item2;
                        var valor = response.Item3;
                        // When no product comes back for the label, the code falls through to the
                        // regular text query with the same text.
                        if (produto != null)
                        {
                            // The price read from the label replaces the table price of the
                            // returned product, the price the order is charged at.
                            produto.PrecoTabela = valor;

                            // This early return produces exactly one tile, so the completion
                            // handler selects it and, when auto-selecting, forwards the product
                            // and the quantity.
                            result.Produto = produto;
                            result.Quantidade = quantidade;
                            result.Rows = this.MakeGridItemAtendimentoProdutoList(produto);
                            return result;
                        }
                    }
                }

                if (AppConfig.Sistema.IsPesquisaTextoLivre)
                {
                    // Prefixes "%" to the text, so "cafe" becomes "%cafe". A null text becomes
                    // "%", because string.Format writes null as an empty string.
                    filtroArgs.Texto = string.Format("%{0}", filtroArgs.Texto);
                }
                var produtos = ProdutoBusiness.GetAllProdutoGridPanelDataSource(
                    tabelaPrecoId,
                    filtroArgs.Texto,
                    filtroArgs.GrupoId,
                    this.IsGourmet,
                    this.IsFavoritos,
                    GetQuantidadeProdutosGrid()
                );
                result.Rows = this.MakeGridItemAtendimentoProdutoList(produtos);
                return result;
            }, this.CarregarProdutosTaskCompleted);
        }

        private void CarregarProdutosTaskCompleted(TaskCompletionResult<ProdutoConsultaResult> tcs)
        {
            try
            {
                // Cancel and fault return before the inner try, so each of them restores the grid
                // and the cursor itself.
                if (tcs.IsCanceled)
                {
                    this.ConcluirCarregamentoProdutos();
                    return;
                }

                if (tcs.IsFaulted)
                {
                    this.ConcluirCarregamentoProdutos();
                    this.ShowError(tcs.Exception);
                    return;
                }

                try
                {
                    var result = tcs.Result;

                    foreach (var gridRowProduto in result.Rows)
                    {
                        this.gridPanelProdutos.AddItem(gridRowProduto);
                    }

                    // With no rows, the inner finally still shows the grid again.
                    if (this.gridPanelProdutos.Count == 0)
                        return;

                    // With several rows, images come from the queue drain and nothing is
                    // auto-selected.
                    if (this.gridPanelProdutos.Count > 1)
                    {
                        this.CarregarImagemProduto();
                        return;
                    }

                    // From here exactly one tile exists. It is selected and its image is loaded
                    // directly, not through the queue.
                    var gridRow = this.gridPanelProdutos.GetRow(0);
                    gridRow.SelectItem();
                    if (this.IsMostrarFotoNoGrid)
                    {
                        this.CarregarImagemProduto(gridRow);
                    }
                    // False for a plain search such as the one started from Load or
                    // SetIsFavoritos, and true for a group click, a search-box trigger and
                    // CarregarProduto.
                    if (result.IsAutoSelecionar)
                    {
                        this.OnGridItemProdutoClick(gridRow.Id, gridRow.Imagem, result.Produto, result.Quantidade);
                    }
                }
                finally
                {
                    this.ConcluirCarregamentoProdutos();
                }
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        private void GridItemProduto_Click(object sender, EventArgs e)
        {
            try
            {
                var gridRow = (UcGridItemAtendimentoProduto)sender;
                // ContemImagem is false until an image has been assigned, so a click retries the
                // load for a tile whose image is missing.
                if (!gridRow.ContemImagem)
                {
                    this.CarregarImagemProduto(gridRow);
                }

                // When the image load above was started, it has already set Imagem to null, so the
                // callback receives a null image for that click.
                this.OnGridItemProdutoClick(gridRow);
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        /// <summary>
        /// Enter on a focused tile behaves like a click. Handled is set first so the key is not
        /// processed further.
        /// </summary>
        private void GridItemProduto_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                this.GridItemProduto_Click(sender, e);
            }
        }

        private void GridItemProduto_FavoritarItem(object sender, FavoritoEventArgs e)
        {
            try
            {
                // Saves the new favorite state.
                ProdutoHelper.FavoritarProduto(e.Id, e.Favorito);

                // Reloads the products only when a favorite is removed. Adding a favorite leaves
                // the grid as it is.
                if (!e.Favorito) this.EfetuarProdutoPesquisa();
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        private void OnGridItemProdutoClick(UcGridItemAtendimentoProduto gridItemProduto)
        {
            this.OnGridItemProdutoClick(gridItemProduto.Id, gridItemProduto.Imagem);
        }

        /// <summary>
        /// Produto and quantidade stay null except on the auto-select path, where a scale label can
        /// supply them.
        /// </summary>
        private void OnGridItemProdutoClick(double produtoId, Image imagem, ProdutoVW produto = null, decimal? quantidade = null)
        {
            this.GridItemProdutoClick?.Invoke(produtoId, imagem, produto, quantidade);
        }

        private void CarregarImagemProduto(UcGridItemAtendimentoProduto gridRow)
        {
            try
            {
                // The image is cleared before the fetch starts. Unlike the queue drain, this load
                // ignores IsMostrarFotoNoGrid, because it also serves clicks.
                gridRow.Imagem = null;

                TaskUtils.RunContinueWith(
                    () => this.CarregarImagemProdutoCallback(gridRow),
                    this.CarregarImagemProdutoTaskCompleted
                );
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }
        private void CarregarImagemProduto()
        {
            try
            {
                if (!this.IsMostrarFotoNoGrid)
                    return;

                if (this.GetGridItemProdutoQueue().Count == 0)
                    return;

                TaskUtils.RunContinueWith(
                    () =>
                    {
                        // The lock covers only the check and the dequeue, so a slow image fetch
                        // never blocks a new search from clearing the queue.
                        while (true)
                        {
                            UcGridItemAtendimentoProduto gridRow;
                            lock (this.gridItemProdutoQueueLock)
                            {
                                if (this.GetGridItemProdutoQueue().Count == 0)
                                    break;
                                gridRow = this.GetGridItemProdutoQueue().Dequeue();
                            }
                            this.CarregarImagemProdutoCallback(gridRow);
                        }
                    },
                    this.CarregarImagemProdutoTaskCompleted
                );
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        private void CarregarImagemProdutoCallback(UcGridItemAtendimentoProduto gridRow)
        {
            // Fetched inside the task. The result is applied on the tile through PostCallback.
            var produtoImagem = ProdutoHelper.GetProdutoImagem(gridRow.Id, AppConfig.Ambiente.IsOnline, false);
            gridRow.PostCallback(
                control => CarregarImagemProdutoCallback(control, produtoImagem)
            );
        }

        /// <summary>
        /// Also used from outside this class. A null image leaves ContemImagem false, so the next
        /// click on the tile tries again.
        /// </summary>
        internal static void CarregarImagemProdutoCallback(UcGridItemAtendimentoProduto pGridRow, Image pImage)
        {
            try
            {
                pGridRow.Imagem = pImage;
                // Zoom replaces the CenterImage mode used while the loader image was showing.
                pGridRow.SizeMode = PictureBoxSizeMode.Zoom;
                pGridRow.ContemImagem = pImage != null;
            }
            catch (Exception ex)
            {
                LogHelper.GravarLogTask(ex, string.Format("Falha ao mostrar a foto do produto {0}", pGridRow.Id), SistemaLogTipoEnum.Excecao);
            }
        }

        /// <summary>
        /// Handles only cancellation and faults, because success needs no further step.
        /// </summary>
        private void CarregarImagemProdutoTaskCompleted(TaskCompletionResult tcs)
        {
            try
            {
                if (tcs.IsCanceled)
                    return;

                if (tcs.IsFaulted)
                {
                    this.ShowError(tcs.Exception);
                    return;
                }
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }
        
        private static int GetQuantidadeProdutosGrid()
        {
            var quantidadeProdutosGrid = AppConfig.Restaurante.QuantidadeProdutosGrid;
            // A configured value of zero or less falls back to 50. For example, 0 gives 50 and 30
            // stays 30.
            return quantidadeProdutosGrid > 0 ? quantidadeProdutosGrid : 50;
        }

        /// <summary>
        /// Filter passed into the product load task. GrupoId is null when no group tile is
        /// selected, and Texto is null when the search box is empty.
        /// </summary>
        private struct ProdutoFiltroArgs
        {
            public double? GrupoId { get; set; }

            public string Texto { get; set; }

            public bool IsAutoSelecionar { get; set; }
        }

        /// <summary>
        /// IsAutoSelecionar defaults to true. Only CarregarProdutos overrides it, while
        /// CarregarProduto relies on the default.
        /// </summary>
        private sealed class ProdutoConsultaResult
        {
            public IList<UcGridItemAtendimentoProduto> Rows;

            public ProdutoVW Produto { get; set; }

            public decimal? Quantidade { get; set; }

            public bool IsAutoSelecionar { get; set; } = true;
        }
        #endregion

        /// <summary>
        /// Shared by the group panel and the product panel to draw their border.
        /// </summary>
        private void PnlGrupos_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawRectangle(e.Graphics, Color.Silver, 2);
        }

        /// <summary>
        /// Shared by both header rows to draw their bottom line.
        /// </summary>
        private void HeaderGrupos_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawBottonLine(e.Graphics, Color.Silver, 2);
        }

        internal void LoadDefault()
        {
            // Applies the stored layout: groups are collapsed unless the preference says
            // otherwise, and the search box is visible by default. Each call also writes the flag
            // back.
            this.ExpandirRecolherGrupos(this.IsGruposExpandidoSection);
            this.MostrarEsconderPesquisa(this.IsProdutosExpandidoSection);
        }

        internal void CarregarGrupoOuEfetuarProdutoPesquisa()
        {
            this.Focus();
            // When the group grid is empty and the preference says expanded, it only loads groups
            // and does not search.
            if (this.GridPanelGrupos.Count == 0 && this.IsGruposExpandidoSection)
            {
                this.CarregarGrupo();
                return;
            }

            // Otherwise it reloads the products only when a group tile is selected.
            if (this.GridPanelGrupos.SelectedRow != null)
            {
                this.EfetuarProdutoPesquisa();
            }
        }

        private void ExpandirRecolherGrupos()
        {
            // Toggles from the live visibility, not from the stored preference.
            this.ExpandirRecolherGrupos(!this.IsGruposExpandido);
        }

        private void ExpandirRecolherGrupos(bool value)
        {
            this.gridPanelGrupos.Visible = value;
            // The group selection is cleared on every toggle, expand or collapse.
            this.gridPanelGrupos.UnselectAllItems();
            // A down arrow is shown while collapsed, and an up arrow while expanded.
            this.imgExpandirRecolherGrupos.Image = !value
                ? Veltatec.Win.UI.Properties.Resources.ImgBtnSetaBaixo
                : Veltatec.Win.UI.Properties.Resources.ImgBtnSetaCima;

            this.pnlGrupos.Invalidate();
            GravarFormPreference(this, GRUPO_EXPANDIDO_SECTION, value);
        }

        private void ImgExpandirRecolherGrupos_Click(object sender, EventArgs e)
        {
            try
            {
                this.ExpandirRecolherGrupos();
                // Loads groups the first time the strip is expanded while empty.
                this.CarregarGrupoSeExpandidoVazio();
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        private void ImgAtualizarGrupos_Click(object sender, EventArgs e)
        {
            try
            {
                // Refreshing while collapsed expands the strip first, so the reloaded tiles are
                // visible.
                if (!this.IsGruposExpandido)
                {
                    this.ExpandirRecolherGrupos();
                }
                this.CarregarGrupo();
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        private void MostrarEsconderPesquisa()
        {
            this.MostrarEsconderPesquisa(!this.IsPesquisaVisivel);
        }

        private void MostrarEsconderPesquisa(bool value)
        {
            // Hiding the panel also hides txtProdutoPesquisa, which is what GetIsPesquisaVisiel
            // reads on the next toggle.
            this.pnlProdutoPesquisa.Visible = value;
            this.imgPesquisa.Image = !value
                ? Veltatec.Win.UI.Properties.Resources.ImgBtnPesquisar
                : Veltatec.Win.UI.Properties.Resources.ImgBtnPesquisarChecked;

            this.pnlProdutos.Invalidate();
            // Moves focus into the search box when it has just been shown.
            this.Focus();
            GravarFormPreference(this, PESQUISA_VISIVEL_SECTION, value);
        }

        private void ImgPesquisa_Click(object sender, EventArgs e)
        {
            try
            {
                this.MostrarEsconderPesquisa();
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        private void ImgFavoritos_Click(object sender, EventArgs e)
        {
            try
            {
                // The current state comes from the icon's Tag, set by SetImgFavorito. A null Tag
                // converts to false.
                var isFavoritos = Convert.ToBoolean(((PictureBox)sender).Tag);
                // The setter reloads the products before FavoritosChanged is raised.
                this.IsFavoritos = !isFavoritos;
                this.OnFavoritosChanged(this.IsFavoritos);
                this.Focus();
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        private void OnFavoritosChanged(bool value)
        {
            this.FavoritosChanged?.Invoke(this, new FavoritosChangedEventArgs { IsFavoritos = value });
        }

        private void SetImgFavorito(bool value)
        {
            // Keeps the Tag in step with the icon, because the click handler reads the state back
            // from the Tag.
            this.imgFavoritos.Tag = value;
            this.imgFavoritos.Image = value
                ? Veltatec.Win.UI.Properties.Resources.ImgBtnFavorito
                : Veltatec.Win.UI.Properties.Resources.ImgBtnFavoritoVazado;
        }

        private void EfetuarProdutoPesquisa(bool isAutoSelecionar = false)
        {
            string produtoPesquisa = null;
            // An empty box yields null, so the product query gets no text filter and scale-label
            // detection is skipped.
            if (this.txtProdutoPesquisa.Text.Length != 0)
            {
                produtoPesquisa = this.txtProdutoPesquisa.Text;
            }

            double? grupoId = null;
            var gridItemAtendimentoGrupo = this.gridPanelGrupos.SelectedRow;
            if (gridItemAtendimentoGrupo != null)
            {
                grupoId = gridItemAtendimentoGrupo.Id;
            }

            this.CarregarProdutos(new ProdutoFiltroArgs
            {
                Texto = produtoPesquisa,
                GrupoId = grupoId,
                IsAutoSelecionar = isAutoSelecionar,
            });
        }

        private void TxtProdutoPesquisa_TriggerClick(object sender, EventArgs e)
        {
            try
            {
                // When a tile is already selected, the trigger sends that tile instead of
                // searching again.
                if (this.GridPanelProdutos.CurrentItemIndex >= 0)
                {
                    this.OnGridItemProdutoClick(this.GridPanelProdutos.SelectedRow);
                    return;
                }

                // Searches with auto-select, so a single match is sent to the callback at once,
                // for example a scanned barcode or scale label.
                this.EfetuarProdutoPesquisa(true);
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        private void TxtProdutoPesquisa_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                switch (e.KeyCode)
                {
                    case Keys.Down: e.Handled = true; this.GridPanelProdutos.SelectNextItem(); break;
                    // Left and Right move through the tiles only while the box is empty, so they
                    // still move the caret when text is present.
                    case Keys.Right: e.Handled = true; if (this.txtProdutoPesquisa.Text.Length == 0) this.GridPanelProdutos.SelectNextItem(); break;
                    case Keys.Up: e.Handled = true; this.GridPanelProdutos.SelectPreviousItem(); break;
                    case Keys.Left: e.Handled = true; if (this.txtProdutoPesquisa.Text.Length == 0) this.GridPanelProdutos.SelectPreviousItem(); break;
                }
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        private void TxtProdutoPesquisa_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Typing drops any tile selection, so the next trigger runs a new search rather
                // than sending a tile chosen for the old text.
                if (this.GridPanelProdutos.CurrentItemIndex >= 0)
                {
                    this.GridPanelProdutos.UnselectAllItems();
                }
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        /// <summary>
        /// Obter se os grupos está expandido
        /// </summary>
        private bool GetIsGruposExpandido()
        {
            try
            {
                // Control.Visible is false while any parent is hidden as well. On an exception the
                // state counts as collapsed.
                return this.gridPanelGrupos.Visible;
            }
            catch
            {
                return false;
            }
        }

        private bool GetIsGruposExpandidoSection()
        {
            // Defaults to collapsed when the preference is read with no stored value.
            return LerFormPreference(this, GRUPO_EXPANDIDO_SECTION, false);
        }

        private bool GetIsPesquisaVisivel()
        {
            try
            {
                // Reads the box, not the panel that MostrarEsconderPesquisa toggles. The box
                // reports false once its panel is hidden.
                return this.txtProdutoPesquisa.Visible;
            }
            catch
            {
                return true;
            }
        }

        private bool GetIsPesquisaVisivelSection()
        {
            return LerFormPreference(this, PESQUISA_VISIVEL_SECTION, true);
        }

        private bool GetIsFavoritos()
        {
            return LerFormPreference(this, FAVORITOS_SECTION, false);
        }

        private void SetIsFavoritos(bool value)
        {
            // The text is cleared before the search, so switching modes always lists products
            // without a text filter.
            this.txtProdutoPesquisa.Text = string.Empty;
            this.SetImgFavorito(value);
            GravarFormPreference(this, FAVORITOS_SECTION, value);
            this.EfetuarProdutoPesquisa();
        }

        private static bool GetIsMostrarFotoNoGrid()
        {
            try
            {
                // Inverts the config flag. Any exception while reading it turns photos off.
                return !AppConfig.Restaurante.IsNaoMostrarFotoGrupoEProdutoNoGrid;
            }
            catch
            {
                return false;
            }
        }

        private void AprepararControlesParaPesquisa(bool value)
        {
            // With value false, as during a group load, the group grid gets TabStop and the wait
            // cursor shows. With value true both are reversed.
            this.gridPanelGrupos.TabStop = !value;
            this.Cursor = value ? Cursors.Default : Cursors.WaitCursor;
        }

        /// <summary>
        /// Hides the base method, so callers that hold this panel through a base-class reference
        /// get only the base behavior, without moving focus into the box.
        /// </summary>
        public new void Focus()
        {
            base.Focus();
            if (this.txtProdutoPesquisa.Visible)
            {
                this.txtProdutoPesquisa.Focus();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
