/*
 * A paging bar wrapped around an inner grid of UcGridItemAtendimentoMapa items. The caller hands
 * over one page of items plus the total record count through SetDataSource, which fills the inner
 * grid and then runs UpdateUI to recompute the page count, button states and labels. Each
 * navigation button moves CurrentPage, sets skip = CurrentPage * PageWidth, refreshes the UI and
 * raises GridViewNavigate with that skip, so the caller can fetch that page and call SetDataSource
 * again. Selection and item access pass straight through to the inner grid, and WndProc raises
 * GridViewResize on size messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PelnoDex.PDV.Gui.UserControls.GridRow;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Utils;
using VeltatecWinUIExtensions = Veltatec.Win.UI.Extensions.ControlExtension;

namespace PelnoDex.PDV.Gui.Panels.GridPanel
{
    public partial class UcGridPanelAtendimentoMapaPagination : UserControl
    {
        /// <summary>
        /// Offset of the first record on the current page. The navigation handlers write it and
        /// UpdateUI reads it for the range label; ResetPages leaves it unchanged.
        /// </summary>
        private int skip;
        /// <summary>
        /// Computed by UpdateUI and read by the last-page handler, so it holds the value from the
        /// most recent UpdateUI call.
        /// </summary>
        private int totalPages;

        /// <summary>
        /// Records per page, set to 50 in InitComponent. UpdateUI divides by it, so it must not be
        /// zero.
        /// </summary>
        [Browsable(false)]
        public int PageWidth { get; set; }

        /// <summary>
        /// Zero-based; the labels show CurrentPage + 1.
        /// </summary>
        [Browsable(false)]
        public int CurrentPage { get; private set; }

        [Browsable(false)]
        public int TotalCount { get; private set; }

        [Browsable(false)]
        public int CurrentItemIndex => gridPanelAtendimentoMapa.CurrentItemIndex;

        [Browsable(false)]
        public UcGridItemAtendimentoMapa SelectedItem => gridPanelAtendimentoMapa.SelectedItem;

        [Browsable(false)]
        public IEnumerable<UcGridItemAtendimentoMapa> Items => gridPanelAtendimentoMapa.Items;

        public event EventHandler<Veltatec.Win.UI.Args.PDataGridViewPaginationEventArgs> GridViewNavigate;
        public event EventHandler<Veltatec.Win.UI.Args.PDataGridViewResizeEventArgs> GridViewResize;

        /// <summary>
        /// Flips on every WM_SIZE. It starts at MouseDown, so the first resize reports MouseDown,
        /// the second Sizing, the third MouseDown again, and so on.
        /// </summary>
        private Veltatec.Win.UI.Enums.PDataGridViewResizeState ResizeState = Veltatec.Win.UI.Enums.PDataGridViewResizeState.MouseDown;

        public UcGridPanelAtendimentoMapaPagination()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it configures the buttons and panels
            // created there.
            InitComponent();
        }

        private void InitComponent()
        {
            // The buttons stay disabled until UpdateUI enables them from the page counts.
            DoubleBuffered = true;
            PageWidth = 50;
            ((Control)btnPrimeiraPagina).Enabled = false;
            ((Control)btnVoltarPagina).Enabled = false;
            ((Control)btnAvancarPagina).Enabled = false;
            ((Control)btnUltimaPagina).Enabled = false;
            // The side slots stay hidden until AddControl puts something in them.
            leftContent.Visible = false;
            rightContent.Visible = false;
            rightContent.AutoSize = true;

            ((Control)btnAvancarPagina).Click += BtnAvancarPagina_Click;
            ((Control)btnVoltarPagina).Click += BtnVoltarPagina_Click;
            ((Control)btnPrimeiraPagina).Click += BtnPrimeiraPagina_Click;
            ((Control)btnUltimaPagina).Click += BtnUltimaPagina_Click;

            // TotalCount is still 0 here, so the label reads "nenhum registro".
            MostrarTotalRecordsInfo();
        }

        private void UpdateUI()
        {
            // Ceiling division. With TotalCount 120 and PageWidth 50: 120 / 50 = 2, the remainder
            // 20 is above 0, so there are 3 pages. A TotalCount of 0 gives 0 pages.
            totalPages = TotalCount / PageWidth;
            if (TotalCount % PageWidth > 0)
            {
                totalPages++;
            }
            // Captured in a local so each lambda below sees the one-based page from this call.
            // With 3 pages, page 1 disables back/first and page 3 disables next/last.
            var currentPage = CurrentPage + 1;
            VeltatecWinUIExtensions.BeginInvoke<Veltatec.Util.Lib.Windows.Controls.PButton>(btnAvancarPagina, (control) => control.Enabled = currentPage < totalPages);
            VeltatecWinUIExtensions.BeginInvoke<Veltatec.Util.Lib.Windows.Controls.PButton>(btnUltimaPagina, (control) => control.Enabled = currentPage < totalPages);
            VeltatecWinUIExtensions.BeginInvoke<Veltatec.Util.Lib.Windows.Controls.PButton>(btnVoltarPagina, (control) => control.Enabled = currentPage > 1);
            VeltatecWinUIExtensions.BeginInvoke<Veltatec.Util.Lib.Windows.Controls.PButton>(btnPrimeiraPagina, (control) => control.Enabled = currentPage > 1);
            VeltatecWinUIExtensions.BeginInvoke<Label>(lblPaginaAtual, (control) => control.Text = Convert.ToString(currentPage));
            VeltatecWinUIExtensions.BeginInvoke<Label>(lblTotalPaginas, (control) => control.Text = Convert.ToString(totalPages));
            // Range label. For page 2 of 120 records, skip is 50, so it shows 51 à 100; on the
            // last page the upper bound is clamped to TotalCount, giving 101 à 120.
            MostrarTotalRecordsInfo(skip + 1, currentPage < totalPages ? PageWidth + skip : TotalCount);
            Invalidate();
        }

        private void MostrarTotalRecordsInfo(int registroDe = 0, int registroA = 0)
        {
            // The zero defaults never reach the text, because a TotalCount of 0 switches the label
            // to the no-records message.
            VeltatecWinUIExtensions.InvokeIfRequired<Label, string>(lblTotalRegistros, (control) => control.Text = TotalCount == 0 ? "nenhum registro" : $"{registroDe} à {registroA} de {TotalCount} registro(s)");
        }

        /// <summary>
        /// Only clears the counters; the labels and buttons keep their text until UpdateUI runs
        /// again, for example through SetDataSource.
        /// </summary>
        public void ResetPages()
        {
            CurrentPage = 0;
            totalPages = 0;
            TotalCount = 0;
        }

        /// <summary>
        /// Any other position adds nothing but still repaints.
        /// </summary>
        public void AddControl(Control control, ControlPosition position)
        {
            if (position == ControlPosition.Left)
            {
                leftContent.Controls.Add(control);
                leftContent.Visible = true;
            }
            else if (position == ControlPosition.Right)
            {
                rightContent.Controls.Add(control);
                rightContent.Visible = true;
            }
            Invalidate();
        }

        private void BtnPrimeiraPagina_Click(object sender, EventArgs e)
        {
            try
            {
                // UpdateUI runs before the event, so the buttons and labels already reflect the
                // new page while the caller loads it.
                CurrentPage = 0;
                skip = CurrentPage * PageWidth;
                UpdateUI();

                GridViewNavigate?.Invoke(this, new Veltatec.Win.UI.Args.PDataGridViewPaginationEventArgs
                {
                    Skip = skip
                });
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BtnAvancarPagina_Click(object sender, EventArgs e)
        {
            try
            {
                // Prefix increment, so the page changes before the multiply: page 0 becomes 1, and
                // skip = 1 * 50 = 50.
                skip = ++CurrentPage * PageWidth;
                UpdateUI();

                GridViewNavigate?.Invoke(this, new Veltatec.Win.UI.Args.PDataGridViewPaginationEventArgs
                {
                    Skip = skip
                });
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BtnVoltarPagina_Click(object sender, EventArgs e)
        {
            try
            {
                // Prefix decrement: page 2 becomes 1, and skip = 50. The back button is disabled
                // on the first page, which keeps the page from going below 0 through the UI.
                skip = --CurrentPage * PageWidth;
                UpdateUI();

                GridViewNavigate?.Invoke(this, new Veltatec.Win.UI.Args.PDataGridViewPaginationEventArgs
                {
                    Skip = skip
                });
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BtnUltimaPagina_Click(object sender, EventArgs e)
        {
            try
            {
                // With 3 pages this selects zero-based page 2, so skip = 100.
                CurrentPage = totalPages - 1;
                skip = CurrentPage * PageWidth;
                UpdateUI();

                GridViewNavigate?.Invoke(this, new Veltatec.Win.UI.Args.PDataGridViewPaginationEventArgs
                {
                    Skip = skip
                });
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Clears the inner grid, then passes an empty list with count 0, so SetDataSource re-shows
        /// the grid, disables the button bar and shows the no-records label.
        /// </summary>
        public void SetEmptyDataSource()
        {
            gridPanelAtendimentoMapa.Visible = false;
            gridPanelAtendimentoMapa.ClearItems();
            SetDataSource(new UcGridItemAtendimentoMapa[0], 0, null);
        }

        public void SetDataSource(IList<UcGridItemAtendimentoMapa> items, 
                                       int totalCount, 
                                       Action<UcGridItemAtendimentoMapa> onAddGridItem)
        {
            try
            {
                // Stored before the items are added, so UpdateUI in finally uses this count even
                // when no item is added.
                TotalCount = totalCount;
                Cursor = Cursors.WaitCursor;
                // Drawing is suspended and the grid and bar are hidden while items are added one
                // by one; finally restores them on both success and failure.
                Veltatec.Win.UI.Utils.DrawingHelper.SuspendDrawing(this);
                gridPanelAtendimentoMapa.Visible = false;
                pnlBotoes.Enabled = false;

                foreach (var item in items)
                {
                    // Runs before each item joins the grid, letting the caller prepare the item
                    // first. A null callback is skipped.
                    onAddGridItem?.Invoke(item);
                    gridPanelAtendimentoMapa.AddItem(item);
                }
            }
            catch
            {
                // Any failure zeroes the count, so finally leaves the button bar disabled and the
                // label shows no records.
                TotalCount = 0;
            }
            finally
            {
                gridPanelAtendimentoMapa.Visible = true;
                // The bar stays disabled when there are no records.
                pnlBotoes.Enabled = TotalCount > 0;
                Veltatec.Win.UI.Utils.DrawingHelper.ResumeDrawing(this, true);
                Cursor = Cursors.Default;
                // Runs last, after drawing resumes, to recompute pages and labels from the new
                // TotalCount.
                UpdateUI();
            }
        }

        public void ClearItems()
        {
            // Disables navigation until SetDataSource enables it again for a non-zero count.
            pnlBotoes.Enabled = false;
            gridPanelAtendimentoMapa.ClearItems();
        }

        public UcGridItemAtendimentoMapa GetItem(int index)
        {
            return gridPanelAtendimentoMapa.GetItem(index);
        }

        public void SelectItem(int index)
        {
            gridPanelAtendimentoMapa.SelectItem(index);
        }

        public void SelectNextItem()
        {
            gridPanelAtendimentoMapa.SelectNextItem();
        }

        public void SelectPreviousItem()
        {
            gridPanelAtendimentoMapa.SelectPreviousItem();
        }

        public void UnselectAllItems()
        {
            gridPanelAtendimentoMapa.UnselectAllItems();
        }

        private void PnlBotoes_Paint(object sender, PaintEventArgs e)
        {
            VeltatecWinUIExtensions.DrawTopLine((Control)sender, e.Graphics);
        }

        private void UcGridPanelAtendimentoMapaPagination_Paint(object sender, PaintEventArgs e)
        {
            VeltatecWinUIExtensions.DrawRectangle((Control)sender, e.Graphics, Color.Silver, 2F);
        }

        /// <summary>
        /// Resizes each direct child of the button bar that is a Button; labels and side panels are
        /// unaffected.
        /// </summary>
        public void SetButonSize(int width, int height)
        {
            foreach (var button in pnlBotoes.Controls.OfType<Button>())
            {
                button.Size = new Size(width, height);
            }
        }

        private void ShowError(Exception ex)
        {
            // Logs the exception, then shows its message on the form that hosts this control.
            LogHelper.GravarLogTask(ex, Domain.Enums.SistemaLogTipoEnum.Pedido);
            VeltatecWinUIExtensions.InvokeIfRequired<Form>(FindForm(), (form) => PdvControlUtils.ShowError(form, ex.Message));
        }

        protected override void WndProc(ref Message m)
        {
            // WM_SIZE is the standard Win32 message number 0x0005.
            const int WM_SIZE = 5;

            if (m.Msg == WM_SIZE)
            {
                // Raised before base processing, with the state as it was before the toggle below.
                GridViewResize?.Invoke(this, new Veltatec.Win.UI.Args.PDataGridViewResizeEventArgs
                {
                    State = ResizeState
                });

                if (ResizeState == Veltatec.Win.UI.Enums.PDataGridViewResizeState.MouseDown)
                {
                    ResizeState = Veltatec.Win.UI.Enums.PDataGridViewResizeState.Sizing;
                }
                else
                {
                    ResizeState = Veltatec.Win.UI.Enums.PDataGridViewResizeState.MouseDown;
                }
            }

            base.WndProc(ref m);
        }
    }
}
