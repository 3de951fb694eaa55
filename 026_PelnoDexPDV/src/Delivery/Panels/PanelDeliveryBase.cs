/*
 * Shows a delivery hub's orders in a grid and lets the operator search, filter, accept, print and
 * turn the current order into a sale. The constructor wires the timer and builds the controls;
 * InitComponent then adds the grid columns, restores the saved filters and routes every button
 * through Executar. Manual and timed searches both set IsPesquisando and end in
 * ConsultarPedidosCompleted, which stores the fetched list in pedidos and calls MostrarPedidos.
 * Because MostrarPedidos filters that stored list locally, a filter change redraws the grid
 * without a new search. Filter changes are saved as form preferences and restart the timer through
 * AtualizarTimer.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Veltatec.Api.eCommerce.Client.Results;
using Veltatec.Base.Utils;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Extensions;
using PelnoDex.PDV.Delivery.Arguments;
using PelnoDex.PDV.Delivery.Services;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Helpers;

#endregion

namespace PelnoDex.PDV.Delivery.Panels
{
    /// <summary>
    /// Tab of a delivery hub's orders: lists them (filtered by status, type and date), accepts,
    /// prints and sells the chosen one; refreshes on a timer when automatic search is on, then
    /// accepts the pending orders (when the provider allows) and prints the accepted ones.
    /// </summary>
    public abstract class PanelDeliveryBase : PanelGenericoVenda
    {
        #region Private Fields

        /// <summary>
        /// Also handed to pnlFiltros. Its StatusMapper turns each order's status into the value the
        /// status filter compares and the text the grid shows.
        /// </summary>
        private readonly IDeliveryService deliveryService;
        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread; it stays off until AtualizarTimer
        /// enables it.
        /// </summary>
        private readonly Timer timerConsulta;
        /// <summary>
        /// The last fetched list, unfiltered; it starts empty so MostrarPedidos works before the
        /// first search returns.
        /// </summary>
        private IList<Pedido> pedidos = new Pedido[0];

        private TableLayoutPanel pnlLayout;
        private FlowLayoutPanel pnlBotoes;
        private Button btnFiltros;
        private Button btnAtualizar;
        private Button btnAceitar;
        private Button btnImprimir;
        private Button btnVender;
        private Label lblStatus;
        private PDataGridView dataGridPedidos;
        private PanelDeliveryFiltrosPesquisa pnlFiltros;

        #endregion

        #region Settings of each provider

        /// <summary>
        /// Keys of the saved form preferences; each provider supplies its own, so two delivery tabs
        /// keep separate filters.
        /// </summary>
        protected abstract string CONSULTA_AUTOMATICA_SECTION { get; }
        protected abstract string SOMENTE_DATA_ATUAL_SECTION { get; }
        protected abstract string CHECKED_STATUS_SECTION { get; }
        protected abstract string CHECKED_TIPOS_SECTION { get; }
        protected abstract bool IsAceiteAutomatico { get; }

        /// <summary>
        /// Seconds between automatic searches.
        /// </summary>
        protected abstract int TempoAtualizarPedidos { get; }
        /// <summary>
        /// Gates the search on entering the tab and the timer, but the Atualizar button calls
        /// ConsultarPedidos without checking it.
        /// </summary>
        protected abstract bool IsPodeConsultarPedidos { get; }

        #endregion

        /// <summary>
        /// Raised before every search: the handler checks the provider's module licence and throws
        /// when it is not released.
        /// </summary>
        public event EventHandler ChecaModuloDelivery;

        /// <summary>
        /// True from the start of a search until ConsultarPedidosCompleted runs. Only the timer
        /// reads it, so a manual search can still start while another one is running.
        /// </summary>
        public bool IsPesquisando { get; private set; }

        protected PanelDeliveryBase(IDeliveryService deliveryService)
        {
            this.deliveryService = deliveryService;
            // Created before InitializeComponent and left disabled; its interval is set only in
            // AtualizarTimer.
            timerConsulta = new Timer();
            timerConsulta.Tick += TimerConsulta_Tick;

            InitializeComponent();
            InitComponent();
        }

        #region Private Methods

        private void InitComponent()
        {
            dataGridPedidos.ConfigureDefaultAttributes();
            dataGridPedidos.SetDefaultFontSize();
            // Column names and DataPropertyName come from nameof on PedidoGridRow, so renaming a
            // row property keeps the binding.
            AddColumn(nameof(PedidoGridRow.Pedido), "Pedido", DataGridViewAutoSizeColumnMode.AllCells, null);
            AddColumn(nameof(PedidoGridRow.Data), "Data/Hora", DataGridViewAutoSizeColumnMode.AllCells, "dd/MM/yyyy HH:mm");
            AddColumn(nameof(PedidoGridRow.Cliente), "Cliente", DataGridViewAutoSizeColumnMode.Fill, null);
            AddColumn(nameof(PedidoGridRow.Tipo), "Tipo", DataGridViewAutoSizeColumnMode.AllCells, null);
            AddColumn(nameof(PedidoGridRow.Status), "Status", DataGridViewAutoSizeColumnMode.AllCells, null);
            AddColumn(nameof(PedidoGridRow.Total), "Total", DataGridViewAutoSizeColumnMode.AllCells, "#,##0.00")
                .DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            // The saved filters come back before the service is given, then the lists are
            // rebuilt from the service's statuses and types and ticked again.
            pnlFiltros.DeliveryService = deliveryService;
            // Defaults when nothing is saved: only today's orders, every status and type (empty
            // lists) and automatic search off.
            pnlFiltros.IsSomenteDataAtual = LerFormPreference(this, SOMENTE_DATA_ATUAL_SECTION, true);
            pnlFiltros.CheckedStatus = Split(LerFormPreference(this, CHECKED_STATUS_SECTION, string.Empty));
            pnlFiltros.CheckedTipos = Split(LerFormPreference(this, CHECKED_TIPOS_SECTION, string.Empty));
            pnlFiltros.IsConsultaAutomatica = LerFormPreference(this, CONSULTA_AUTOMATICA_SECTION, false);
            pnlFiltros.MostrarSomenteDataAtual();
            pnlFiltros.FiltrosPesquisaChanged += PnlFiltros_FiltrosPesquisaChanged;

            // Every action button goes through Executar, so an exception thrown before a task
            // starts is shown by AnalisarExcecao instead of escaping the click.
            btnFiltros.Click += (sender, e) => pnlFiltros.Show(btnFiltros);
            btnAtualizar.Click += (sender, e) => Executar(ConsultarPedidos);
            btnAceitar.Click += (sender, e) => Executar(AceitarPedido);
            btnImprimir.Click += (sender, e) => Executar(ImprimirPedido);
            btnVender.Click += (sender, e) => Executar(VenderPedido);
        }

        /// <summary>
        /// Inverse of the string.Join(";") in PnlFiltros_FiltrosPesquisaChanged: null gives an
        /// empty list and "a;;b;" gives ["a", "b"]. A value that itself contains ';' would come
        /// back as two entries.
        /// </summary>
        private static IList<string> Split(string value) =>
            (value ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

        private DataGridViewColumn AddColumn(string name, string header, DataGridViewAutoSizeColumnMode autoSize, string format)
        {
            var column = new DataGridViewTextBoxColumn
            {
                Name = name,
                DataPropertyName = name,
                HeaderText = header,
                AutoSizeMode = autoSize,
                DefaultCellStyle = new DataGridViewCellStyle { Format = format }
            };
            dataGridPedidos.AddColumn(column);
            return column;
        }

        /// <summary>
        /// Catches only what runs synchronously; a search that fails inside its task reaches
        /// AnalisarExcecao through ConsultarPedidosCompleted instead.
        /// </summary>
        private void Executar(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void PnlFiltros_FiltrosPesquisaChanged(object sender, DeliveryFiltrosPesquisaChangedEventArgs e)
        {
            GravarFormPreference(this, CONSULTA_AUTOMATICA_SECTION, e.IsConsultaAutomatica);
            GravarFormPreference(this, SOMENTE_DATA_ATUAL_SECTION, e.IsSomenteDataAtual);
            GravarFormPreference(this, CHECKED_STATUS_SECTION, string.Join(";", e.CheckedStatus));
            GravarFormPreference(this, CHECKED_TIPOS_SECTION, string.Join(";", e.CheckedTipos));
            // The timer restarts with the new setting and the stored list is filtered again; no
            // search is made here.
            AtualizarTimer();
            MostrarPedidos();
        }

        private void AtualizarTimer()
        {
            // Disabling first resets the count, so a changed interval takes effect from now. Max
            // keeps a zero or negative setting at one second: 0 gives 1000 ms and 30 gives 30000
            // ms.
            timerConsulta.Enabled = false;
            if (pnlFiltros.IsConsultaAutomatica && IsPodeConsultarPedidos)
            {
                timerConsulta.Interval = Math.Max(TempoAtualizarPedidos, 1) * 1000;
                timerConsulta.Enabled = true;
            }
        }

        private void TimerConsulta_Tick(object sender, EventArgs e)
        {
            // A search still running is not started again.
            if (IsPesquisando)
            {
                return;
            }

            try
            {
                // The licence check runs before every timed search. If it throws, the catch below
                // turns the timer off, and it stays off until AtualizarTimer runs again on a
                // filter change or on entering the tab.
                ChecaModuloDelivery?.Invoke(this, EventArgs.Empty);
                ConsultarPedidosAutomatico();
            }
            catch (Exception ex)
            {
                timerConsulta.Enabled = false;
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// The timer's search: accepts the pending orders when the provider accepts automatically,
        /// then prints the accepted ones not yet printed, and shows the list.
        /// </summary>
        private void ConsultarPedidosAutomatico()
        {
            // Set before the task starts so that the next tick is skipped; only
            // ConsultarPedidosCompleted clears it.
            IsPesquisando = true;
            RunTaskContinueWith(async () =>
            {
                var result = await deliveryService.ConsultarPedidos();
                // When Pedidos is null, ?.Count gives null and the comparison is false, so nothing
                // is accepted or printed on an error or an empty list.
                if (string.IsNullOrEmpty(result.ErroMsg) && result.Pedidos?.Count > 0)
                {
                    if (IsAceiteAutomatico)
                    {
                        // Awaited so that acceptance finishes before printing starts.
                        await deliveryService.AceitarPedidos(result.Pedidos, null, ShowToastWarning, ShowToastError, ShowToastError);
                    }
                    deliveryService.ImprimirPedidosPendendes(result.Pedidos, null, ShowToastWarning, ShowToastError);
                }
                return result;
            }, ConsultarPedidosCompleted);
        }

        private void ConsultarPedidos()
        {
            // Checked before IsPesquisando is set, so a throwing licence check leaves the flag
            // untouched and the exception reaches Executar.
            ChecaModuloDelivery?.Invoke(this, EventArgs.Empty);

            IsPesquisando = true;
            RunTaskContinueWith("Consultando pedidos", () => deliveryService.ConsultarPedidos(), ConsultarPedidosCompleted);
        }

        private void ConsultarPedidosCompleted(TaskCompletionResult<(IList<Pedido> Pedidos, string ErroMsg, TimeSpan? ResponseTime)> taskCompletion)
        {
            // Cleared first so that a canceled or failed search does not block later timer ticks.
            IsPesquisando = false;
            try
            {
                // A canceled search keeps the current list and status text.
                if (taskCompletion.IsCanceled)
                    return;

                if (taskCompletion.IsFaulted)
                    throw taskCompletion.Exception;

                var result = taskCompletion.Result;
                // A null list becomes an empty one so that MostrarPedidos always has a list to
                // filter.
                pedidos = result.Pedidos ?? new Pedido[0];
                // A failed search shows the last list kept, with the hub's message.
                lblStatus.Text = string.IsNullOrEmpty(result.ErroMsg)
                    ? $"Atualizado às {DateTime.Now:HH:mm:ss}"
                    : result.ErroMsg;
                MostrarPedidos();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void MostrarPedidos()
        {
            var status = pnlFiltros.CheckedStatus;
            var tipos = pnlFiltros.CheckedTipos;
            // Compared with the date part of each order's Data, so with date-only on, an order
            // with no date is dropped, because null never equals hoje.
            var hoje = DateTime.Now.Date;

            // No ticked status (or type) means every status (or type).
            var rows = pedidos
                .Where(p => status.Count == 0 || status.Contains(deliveryService.StatusMapper.Map(p.Status).GetValueAsString()))
                .Where(p => tipos.Count == 0 || tipos.Contains(p.TipoPedido.GetValueAsString()))
                .Where(p => !pnlFiltros.IsSomenteDataAtual || p.Data?.Date == hoje)
                .OrderByDescending(p => p.Data)
                .Select(p => new PedidoGridRow(p, deliveryService.StatusMapper.Map(p.Status).Description()))
                .ToList();

            // With date-only off, orders with no date sort after all dated ones, because a null
            // DateTime? compares lowest.
            dataGridPedidos.DataSource = rows;
            btnAceitar.Enabled = btnImprimir.Enabled = btnVender.Enabled = rows.Count > 0;
        }

        private Pedido GetPedidoSelecionado()
        {
            // CurrentRow is checked first. With no current row the operator gets a warning, and
            // callers receive null and stop.
            var row = dataGridPedidos.CurrentRow == null ? null : dataGridPedidos.GetCurrentDataRow<PedidoGridRow>();
            if (row == null)
            {
                ShowWarning("Selecione um pedido.");
            }
            return row?.Source;
        }

        private void AceitarPedido()
        {
            var pedido = GetPedidoSelecionado();
            if (pedido == null)
                return;

            // After accepting, a new search runs, which also repeats the licence check and reloads
            // the list.
            RunTask("Aceitando pedido", () => deliveryService.AceitarPedido(pedido, ShowToastSucess, ShowToastWarning, ShowToastError, ShowToastError));
            ConsultarPedidos();
        }

        private void ImprimirPedido()
        {
            var pedido = GetPedidoSelecionado();
            if (pedido == null)
                return;

            RunTask("Imprimindo pedido", () => deliveryService.ImprimirPedido(pedido, ShowToastSucess));
        }

        /// <summary>
        /// The chosen order becomes a sale on the sale tab (an order already sold is refused).
        /// </summary>
        private void VenderPedido()
        {
            var pedido = GetPedidoSelecionado();
            if (pedido == null)
                return;

            // A null accepted order means the sale is refused; the second value of the tuple is
            // not used.
            var (pedidoAceito, _) = deliveryService.ChecarSePodeEfetuarVenda(FrmMain, pedido);
            if (pedidoAceito == null)
                return;

            FrmMain.GerarVendaDelivery(pedidoAceito);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Called when the tab is selected: searches when the provider's settings allow it and
        /// starts the timer of the automatic search.
        /// </summary>
        internal void ConsultarPedidosPedidosAoEntrar()
        {
            // Runs inside Executar so that a licence exception on entering the tab is shown rather
            // than thrown; without permission neither the search nor the timer starts.
            Executar(() =>
            {
                if (!IsPodeConsultarPedidos)
                    return;

                ConsultarPedidos();
                AtualizarTimer();
            });
        }

        /// <summary>
        /// A searches; F filters; F9 accepts, I prints and F12 sells the current order.
        /// </summary>
        public void DoKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.A)
            {
                e.SuppressKeyPress = true;
                btnAtualizar.PerformClick();
            }
            else if (e.KeyCode == Keys.F)
            {
                e.SuppressKeyPress = true;
                btnFiltros.PerformClick();
            }
            else if (e.KeyCode == Keys.F9 && btnAceitar.Enabled)
            {
                e.SuppressKeyPress = true;
                btnAceitar.PerformClick();
            }
            else if (e.KeyCode == Keys.I && btnImprimir.Enabled)
            {
                e.SuppressKeyPress = true;
                btnImprimir.PerformClick();
            }
            else if (e.KeyCode == Keys.F12 && btnVender.Enabled)
            {
                e.SuppressKeyPress = true;
                btnVender.PerformClick();
            }
        }

        #endregion

        #region Component

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the timer stops further ticks, so no search starts after the panel is
                // gone.
                timerConsulta.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a one-column layout: the grid fills the top row, then the status label, then the
        /// button strip. The strip flows right to left, so the buttons, added Vender first, appear
        /// from left to right as Filtros, Atualizar, Aceitar, Imprimir, Vender. pnlFiltros is
        /// created but not added to any container, because it is shown on demand from btnFiltros.
        /// </summary>
        private void InitializeComponent()
        {
            pnlLayout = new TableLayoutPanel();
            pnlBotoes = new FlowLayoutPanel();
            btnFiltros = new Button();
            btnAtualizar = new Button();
            btnAceitar = new Button();
            btnImprimir = new Button();
            btnVender = new Button();
            lblStatus = new Label();
            dataGridPedidos = new PDataGridView();
            pnlFiltros = new PanelDeliveryFiltrosPesquisa();

            pnlLayout.SuspendLayout();
            SuspendLayout();

            pnlLayout.ColumnCount = 1;
            pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlLayout.RowCount = 3;
            pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.Dock = DockStyle.Fill;
            pnlLayout.Margin = new Padding(0);
            pnlLayout.Controls.Add(dataGridPedidos, 0, 0);
            pnlLayout.Controls.Add(lblStatus, 0, 1);
            pnlLayout.Controls.Add(pnlBotoes, 0, 2);

            dataGridPedidos.Dock = DockStyle.Fill;
            dataGridPedidos.Name = "dataGridPedidos";

            lblStatus.AutoSize = true;
            lblStatus.Name = "lblStatus";

            pnlBotoes.AutoSize = true;
            pnlBotoes.Dock = DockStyle.Fill;
            pnlBotoes.FlowDirection = FlowDirection.RightToLeft;
            pnlBotoes.Controls.Add(btnVender);
            pnlBotoes.Controls.Add(btnImprimir);
            pnlBotoes.Controls.Add(btnAceitar);
            pnlBotoes.Controls.Add(btnAtualizar);
            pnlBotoes.Controls.Add(btnFiltros);

            SetButton(btnVender, "Vender (F12)");
            SetButton(btnImprimir, "Imprimir (I)");
            SetButton(btnAceitar, "Aceitar (F9)");
            SetButton(btnAtualizar, "Atualizar (A)");
            SetButton(btnFiltros, "Filtros (F)");

            pnlMain.Controls.Add(pnlLayout);
            Name = "PanelDeliveryBase";

            pnlLayout.ResumeLayout(false);
            pnlLayout.PerformLayout();
            ResumeLayout(false);
        }

        /// <summary>
        /// AutoSize with a 150×45 minimum lets a long caption widen a button but never shrinks it
        /// below that size.
        /// </summary>
        private static void SetButton(Button button, string text)
        {
            button.AutoSize = true;
            button.MinimumSize = new System.Drawing.Size(150, 45);
            button.FlatStyle = FlatStyle.Flat;
            button.Text = text;
        }

        #endregion

        /// <summary>
        /// A row of the grid: the order's number, date, customer, type, status and total.
        /// </summary>
        private sealed class PedidoGridRow
        {
            /// <summary>
            /// The status arrives already described, because turning it into text needs the
            /// service's StatusMapper, which the row does not hold.
            /// </summary>
            public PedidoGridRow(Pedido pedido, string status)
            {
                Source = pedido;
                Status = status;
            }

            public Pedido Source { get; }
            /// <summary>
            /// Falls back to Codigo only when IdePedido is null; an empty IdePedido is shown as
            /// empty.
            /// </summary>
            public string Pedido => Source.IdePedido ?? Source.Codigo;
            public DateTime? Data => Source.Data;
            public string Cliente => Source.Nome;
            public string Tipo => Source.TipoPedido.Description();
            public string Status { get; }
            public decimal Total => Source.Total;
        }
    }
}
