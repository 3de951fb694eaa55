/*
 * Builds a popup filter panel for delivery-order searches, with two check boxes and two checked
 * lists for order status and order type. The panel is shown in a FrmPopup1 anchored under a given
 * control and hidden by the OK button. Every change to any filter raises FiltrosPesquisaChanged
 * with a snapshot of all four current filter values plus which filter changed. Both lists are
 * filled from the assigned delivery service or, when it gives nothing, from every value of the
 * enum, and are filled again each time a service is set.
 */
using Veltatec.Api.eCommerce.Client.Enums;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.Forms;
using PelnoDex.PDV.Delivery.Arguments;
using PelnoDex.PDV.Delivery.Enums;
using PelnoDex.PDV.Delivery.Services;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Helpers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PelnoDex.PDV.Delivery.Panels
{
    public partial class PanelDeliveryFiltrosPesquisa : PanelGenerico
    {
        /// <summary>
        /// Popup host for this panel, created once in InitComponent; Show opens it and
        /// BtnFechar_Click hides it.
        /// </summary>
        private FrmPopup1 popupAcoes;

        private IDeliveryService _deliveryService;

        internal IDeliveryService DeliveryService
        {
            get { return _deliveryService; }
            // Assigning a service rebuilds both lists, which drops any checks made before the
            // assignment.
            set { SetDeliveryService(value); }
        }

        public bool IsConsultaAutomatica { get => GetIsConsultaAutomatica(); set => chkConsultaAutomatica.Checked = value; }
        public bool IsSomenteDataAtual { get => GetIsSomenteDataAtual(); set => chkSomenteDataAtual.Checked = value; }
        /// <summary>
        /// The setters only check matching items; they never uncheck items missing from the given
        /// list.
        /// </summary>
        public IList<string> CheckedStatus { get => GetCheckedStatus(); set => SetCheckedStatus(value); }
        public IList<string> CheckedTipos { get => GetCheckedTipos(); set => SetCheckedTipos(value); }

        public event EventHandler<DeliveryFiltrosPesquisaChangedEventArgs> FiltrosPesquisaChanged;

        public PanelDeliveryFiltrosPesquisa()
        {
            InitializeComponent();
            // Must run after InitializeComponent because it uses the designer's controls and
            // replaces their placeholder list items.
            InitComponent();
        }

        private void InitComponent()
        {
            popupAcoes = new FrmPopup1(this);

            AutoSize = true;
            pnlMain.AutoSize = true;
            pnlLayout.AutoSize = true;

            BackColor = Color.White;
            btnFechar.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnConfirmar);

            chkConsultaAutomatica.SetDefaultFontSize(FontStyle.Bold);
            chkConsultaAutomatica.CheckedChanged += ChkConsultaAutomatica_CheckedChanged;

            chkSomenteDataAtual.SetDefaultFontSize(FontStyle.Bold);
            chkSomenteDataAtual.CheckedChanged += ChkSomenteDataAtual_CheckedChanged;

            // ItemCheck is subscribed, not SelectedIndexChanged, despite the handler names; both
            // lists route through RaiseAfterItemCheck.
            chkListStatus.ItemCheck += ChkListStatus_SelectedIndexChanged;
            chkListTipo.ItemCheck += ChkListTipo_SelectedIndexChanged;

            PopularStatus();
            PopularTipos();
        }

        public void Show(Control control)
        {
            popupAcoes.Show(control, FrmPopup1.PopUpPosition.UnderLeft);
        }

        private void ChkConsultaAutomatica_CheckedChanged(object sender, EventArgs e)
        {
            OnFiltrosPesquisaChanged(sender, DeliveryFiltrosPesquisaTipo.ConsultaAutomatica);
        }

        private void ChkSomenteDataAtual_CheckedChanged(object sender, EventArgs e)
        {
            OnFiltrosPesquisaChanged(sender, DeliveryFiltrosPesquisaTipo.SomenteDataAtual);
        }

        private void ChkListStatus_SelectedIndexChanged(object sender, EventArgs e)
        {
            RaiseAfterItemCheck(sender, DeliveryFiltrosPesquisaTipo.CheckedStatus);
        }

        private void ChkListTipo_SelectedIndexChanged(object sender, EventArgs e)
        {
            RaiseAfterItemCheck(sender, DeliveryFiltrosPesquisaTipo.CheckedTipos);
        }

        /// <summary>
        /// Without a window handle BeginInvoke cannot be used, so the event is raised at once
        /// instead.
        /// </summary>
        private void RaiseAfterItemCheck(object sender, DeliveryFiltrosPesquisaTipo tipo)
        {
            // ItemCheck fires before the checked state is applied, so the raise is queued until after it.
            if (IsHandleCreated)
                BeginInvoke((Action)(() => OnFiltrosPesquisaChanged(sender, tipo)));
            else
                OnFiltrosPesquisaChanged(sender, tipo);
        }

        private void OnFiltrosPesquisaChanged(object sender, DeliveryFiltrosPesquisaTipo tipo)
        {
            // Each property read goes through InvokeIfRequired, so the snapshot is taken on the
            // control's thread even if this runs elsewhere.
            var args = new DeliveryFiltrosPesquisaChangedEventArgs
            {
                IsConsultaAutomatica = IsConsultaAutomatica,
                IsSomenteDataAtual = IsSomenteDataAtual,
                CheckedStatus = CheckedStatus,
                CheckedTipos = CheckedTipos,
                Tipo = tipo
            };

            FiltrosPesquisaChanged?.Invoke(sender, args);
        }

        private void PopularStatus()
        {
            // Falls back to all StatusPedido values when there is no service or its StatusPedidos
            // is null.
            IEnumerable<StatusPedido> source = DeliveryService?.StatusPedidos ?? EnumUtils.GetValues<StatusPedido>();
            var dataSources = source.Select(x => new StatusPedidoDataSource { Status = x });

            // Clearing first keeps repeated calls from SetDeliveryService from duplicating
            // entries.
            chkListStatus.Items.Clear();

            foreach (var ds in dataSources)
            {
                chkListStatus.Items.Add(ds);
            }
        }

        private void PopularTipos()
        {
            IEnumerable<TipoPedido> source = DeliveryService?.TiposPedidos ?? EnumUtils.GetValues<TipoPedido>();
            var dataSources = source.Select(x => new TipoPedidoDataSource { Tipo = x });

            chkListTipo.Items.Clear();

            foreach (var ds in dataSources)
            {
                chkListTipo.Items.Add(ds);
            }
        }


        private bool GetIsConsultaAutomatica()
        {
            return chkConsultaAutomatica.InvokeIfRequired(checkBox => checkBox.Checked);
        }

        private bool GetIsSomenteDataAtual()
        {
            return chkSomenteDataAtual.InvokeIfRequired(checkBox => checkBox.Checked);
        }

        private IList<string> GetCheckedStatus()
        {
            // Returns each checked status as the string from GetValueAsString, the same form
            // SetCheckedStatus matches against.
            return chkListStatus
                .InvokeIfRequired(checkedListBox => checkedListBox.CheckedItems.Cast<StatusPedidoDataSource>()
                .Select(ds => ds.Status.GetValueAsString())).ToList();
        }

        private void SetCheckedStatus(IList<string> values)
        {
            // Nothing can match before the list is populated, so it returns early.
            if (chkListStatus.Items.Count == 0) return;

            foreach (var value in values)
            {
                // Blank or whitespace-only values are skipped; for example, {" ", "2"} only tries
                // to match "2".
                if (string.IsNullOrEmpty(value.Trim())) continue;

                // Every item is compared, so a value matching several items checks all of them.
                // Each SetItemChecked that changes a state fires ItemCheck, which queues one
                // FiltrosPesquisaChanged per newly checked item.
                for (var i = 0; i < chkListStatus.Items.Count; i++)
                {
                    if (!(chkListStatus.Items[i] is StatusPedidoDataSource ds))
                        continue;

                    if (ds.Status.GetValueAsString().Equals(value))
                    {
                        chkListStatus.SetItemChecked(i, true);
                    }
                }
            }
        }

        private IList<string> GetCheckedTipos()
        {
            return chkListTipo
                .InvokeIfRequired(checkedListBox => checkedListBox.CheckedItems.Cast<TipoPedidoDataSource>()
                .Select(ds => ds.Tipo.GetValueAsString())).ToList();
        }

        private void SetCheckedTipos(IList<string> values)
        {
            // Same matching as SetCheckedStatus, against the type list.
            if (chkListTipo.Items.Count == 0) return;

            foreach (var value in values)
            {
                for (var i = 0; i < chkListTipo.Items.Count; i++)
                {
                    // Skips any item that is not a TipoPedidoDataSource.
                    if (!(chkListTipo.Items[i] is TipoPedidoDataSource ds))
                        continue;

                    if (ds.Tipo.GetValueAsString().Equals(value))
                    {
                        chkListTipo.SetItemChecked(i, true);
                    }
                }
            }
        }

        public void MostrarSomenteDataAtual()
        {
            // Appends today's date, formatted by FormatDate, to the check box caption so the user
            // sees which day the filter means.
            chkSomenteDataAtual
                .InvokeIfRequired(checkBox => checkBox.Text = $"Somente Data Atual ({DateTime.Now.Date.FormatDate()})");
        }

        private void BtnFechar_Click(object sender, EventArgs e)
        {
            // Only hides the popup; the filter values were already published as each change
            // happened.
            popupAcoes.Hide();
        }

        /// <summary>
        /// Draws a 2-pixel silver border around the panel on each paint.
        /// </summary>
        private void PanelZeDeliveryFiltrosPesquisa_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawRectangle(e.Graphics, Color.Silver, 2);
        }


        private void SetDeliveryService(IDeliveryService deliveryService)
        {
            _deliveryService = deliveryService;

            PopularStatus();
            PopularTipos();
        }

        /// <summary>
        /// Wraps the enum so the list shows its Description() text while the checked items still
        /// carry the enum value.
        /// </summary>
        private sealed class StatusPedidoDataSource
        {
            public StatusPedido Status { get; set; }

            public override string ToString()
            {
                // CheckedListBox displays items through ToString, so this sets the visible label.
                return Status.Description();
            }
        }

        private sealed class TipoPedidoDataSource
        {
            public TipoPedido Tipo { get; set; }

            public override string ToString()
            {
                // Gives each type entry its Description() text as the visible label.
                return Tipo.Description();
            }
        }
    }
}
