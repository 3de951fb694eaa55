/*
 * Builds one flat button per table-service action in a one-column, auto-sizing table, each in its
 * own new row, and wraps the panel in a FrmPopup1. Show opens that popup centered above the
 * control it is given. The buttons are exposed as get-only properties, so owners can subscribe to
 * their clicks and toggle their visibility, but cannot replace them.
 */
using System.Drawing;
using System.Windows.Forms;
using Veltatec.Win.UI.Gui.Forms;
using PelnoDex.PDV.Gui.Panels;

namespace PelnoDex.PDV.Panels.Venda
{
    /// <summary>
    /// Popup menu with the table-service action buttons. Its own click handlers only hide the
    /// popup; the owners (PanelAtendimentoMesa, FrmAtendimentoMesaEfetuaPedido) attach the actions
    /// and show or hide the buttons for the current state.
    /// </summary>
    public class PanelAtendimentoMesaAcoes : PanelGenerico
    {
        /// <summary>
        /// Assigned last in the constructor. The click lambdas read this field only when a button
        /// is clicked, so creating it after the buttons works.
        /// </summary>
        private readonly FrmPopup1 popupAcoes;
        private readonly TableLayoutPanel pnlLayout;

        internal Button BtnEfetuarPedido { get; }
        internal Button BtnEfetuarPedidoPesoRapido { get; }
        internal Button BtnAutoAtendimento { get; }
        internal Button BtnConsumidor { get; }
        internal Button BtnInformarCompradorDescricao { get; }
        internal Button BtnInformarObservacao { get; }
        internal Button BtnInformarLocalizacao { get; }
        internal Button BtnEfetuarTransferencia { get; }
        internal Button BtnAlterarComanda { get; }
        internal Button BtnBloquearComanda { get; }
        internal Button BtnConsultar { get; }
        internal Button BtnImprimir { get; }
        internal Button BtnImprimirControleEntrega { get; }
        internal Button BtnEfetuarPagamento { get; }
        internal Button BtnEncerrar { get; }
        internal Button BtnCancelar { get; }

        public PanelAtendimentoMesaAcoes()
        {
            // GrowAndShrink lets the table shrink to fit its buttons instead of keeping extra
            // space.
            pnlLayout = new TableLayoutPanel
            {
                ColumnCount = 1,
                Dock = DockStyle.Fill,
                Margin = new Padding(0),
                Padding = new Padding(10, 10, 10, 5),
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };
            pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

            // Call order is display order, since each AddButton appends a row below the previous
            // one.
            BtnEfetuarPedido = AddButton("Efetuar Pedido");
            BtnEfetuarPedidoPesoRapido = AddButton("Pedido Peso Rápido");
            BtnAutoAtendimento = AddButton("Auto Atendimento");
            BtnConsumidor = AddButton("Consumidor");
            BtnInformarCompradorDescricao = AddButton("Informar Comprador");
            BtnInformarObservacao = AddButton("Informar Observação");
            BtnInformarLocalizacao = AddButton("Informar Localização");
            BtnEfetuarTransferencia = AddButton("Transferir Itens");
            BtnAlterarComanda = AddButton("Trocar Mesa/Comanda");
            BtnBloquearComanda = AddButton("Bloquear/Desbloquear");
            BtnConsultar = AddButton("Consultar");
            BtnImprimir = AddButton("Imprimir Conferência");
            BtnImprimirControleEntrega = AddButton("Imprimir Controle Entrega");
            BtnEfetuarPagamento = AddButton("Efetuar Pagamento");
            BtnEncerrar = AddButton("Encerrar");
            BtnCancelar = AddButton("Cancelar");

            pnlMain.Controls.Add(pnlLayout);
            // The panel and pnlMain also grow and shrink, so the panel's size follows the table's.
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            pnlMain.AutoSize = true;
            pnlMain.AutoSizeMode = AutoSizeMode.GrowAndShrink;

            popupAcoes = new FrmPopup1(this);
        }

        private Button AddButton(string text)
        {
            // Fixed 260×42 size. Left and right anchors stretch the button to the column width.
            var button = new Button
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                BackColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                ForeColor = Color.Black,
                ImageAlign = ContentAlignment.MiddleLeft,
                Margin = new Padding(0, 0, 0, 5),
                Size = new Size(260, 42),
                Text = text,
                UseVisualStyleBackColor = true
            };
            // The popup closes before the owner's action runs.
            button.Click += (sender, e) => popupAcoes.Hide();
            // One auto-size row per button. The button lands in the row numbered by the current
            // control count, so the first goes in row 0 and the sixteenth in row 15.
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.Controls.Add(button, 0, pnlLayout.Controls.Count);
            return button;
        }

        public void Show(Control control)
        {
            // Shown centered above the given control, not at the mouse.
            popupAcoes.Show(control, FrmPopup1.PopUpPosition.AboveCenter);
        }
    }
}
