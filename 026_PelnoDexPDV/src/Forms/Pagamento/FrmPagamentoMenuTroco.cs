/*
 * A modal dialog for choosing the payment means used to give change for a payment form. When
 * shown, it loads the payment form by id with its means, then queries payment forms whose means is
 * cash or voucher, adding credit when the reference means is not cash. It keeps one entry per
 * means and lists them numbered. Confirming, by button or Enter, reloads the chosen means by id
 * and closes with OK only if it is found. Callers go through SelecionarMeioPagamentoTroco, which
 * builds the form with the payment form id, shows it and returns the choice through an out
 * parameter.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Veltatec.Win.UI.Utils;

using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Gui.Forms;

using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using System.Collections.Generic;

namespace PelnoDex.PDV.Forms.Pagamento
{
    public class FrmPagamentoMenuTroco : FrmDialogConfirm
    {
        /// <summary>
        /// Set only by the confirm handler and read by SelecionarMeioPagamentoTroco after the
        /// dialog closes with OK.
        /// </summary>
        private FinanceiroMeioPagamentoVO MeioPagamentoTroco { get; set; }
        /// <summary>
        /// Assigned only by the parameterized constructor and read in the Shown handler; the
        /// parameterless constructor leaves it at 0.
        /// </summary>
        private readonly double formaPagamentoId;

        #region [ Components ]

        private TableLayoutPanel pnlLayout;
        private Label lblMsg;
        private ListBox listBoxOptions;
        private IContainer components = null;

        #endregion

        #region [ Constructors ]


        public FrmPagamentoMenuTroco()
        {
            InitializeComponent();
            InitComponent();
        }
        

        /// <summary>
        /// Chains to this() so the controls exist before the id is stored; the id is used only
        /// later, when the form is shown.
        /// </summary>
        public FrmPagamentoMenuTroco(double formaPagamentoId)
            : this()
        {
            this.formaPagamentoId = formaPagamentoId;
        }

        #endregion

        #region [ Methods ]

        /// <summary>
        /// Inicializa as propriedades deste componente
        /// </summary>
        private void InitComponent()
        {
            Title = "Tipo de Troco";

            // Gives the list initial focus so arrow keys and Enter act on it directly.
            ActiveControl = listBoxOptions;

            pnlLayout.Font = new System.Drawing.Font(Font.Name, FONT_SIZE_LARGE, System.Drawing.FontStyle.Regular);

            // These strings must match the property names of MeioPagamentoTrocoDataSource, or
            // binding shows the wrong text and value.
            listBoxOptions.ValueMember = "Id";
            listBoxOptions.DisplayMember = "Descricao";

            // adiciona os eventos dos compoenentes
            BtnConfirmar.Click += BtnConfirmar_Click;
        }

        /// <summary>
        /// Método acionado quando o formulário é exibido
        /// </summary>
        private void FrmPagamentoMenuTroco_Shown(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                // Esconde todos os controles do formulário esperando que seja carregado todas as informações dos controles e os dados do banco
                pnlLayout.EsconderControle();
            
                using(var manager = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
                {
                    // Obtém a forma de pagamento
                    var formaPagamento = new FinanceiroFormaPagamentoVO();
                    // Lists MeioPagamento in the fetch expressions so the related means is loaded
                    // together with the form.
                    formaPagamento = manager.GetEntityByCriteria<FinanceiroFormaPagamentoVO>(formaPagamento, ExpressionList.New(() => formaPagamento.MeioPagamento),
                        DetachedCriteria.New(() => formaPagamento.Id == formaPagamentoId));

                    // The exception goes to the catch below, which shows the error and closes the
                    // dialog as cancelled.
                    if (formaPagamento == null || formaPagamento.MeioPagamento == null)
                        throw new InvalidOperationException(string.Format("Forma de pagamento {0} inválida.", formaPagamentoId));

                    var meioPagamentoRef = formaPagamento.MeioPagamento;

                    // Obtém as formas disponíveis para troco
                    formaPagamento = new FinanceiroFormaPagamentoVO();

                    var joinCriteria = new DetachedCriteria();
                    joinCriteria.Conjunction = Restrictions.Conjunction();

                    // The conditions are ORed, so with a cash reference means only cash and
                    // voucher forms are listed, and otherwise credit forms are listed as well.
                    var junction = Restrictions.Disjunction();
                    junction.Add(() => formaPagamento.MeioPagamento.Dinheiro == true);
                    junction.Add(() => formaPagamento.MeioPagamento.Vale == true);

                    if (!meioPagamentoRef.Dinheiro)
                        junction.Add(() => formaPagamento.MeioPagamento.Credito == true);

                    joinCriteria.Conjunction.Add(junction);

                    var formasTroco = manager.GetAllArray<FinanceiroFormaPagamentoVO>(formaPagamento,
                        ExpressionList.New(() => formaPagamento.MeioPagamento.Descricao),
                        joinCriteria);

                    // Several payment forms can share one means; Distinct keeps the first form for
                    // each means id, so each means appears once in the list.
                    formasTroco = formasTroco.Distinct(new FormaPagamentoComparer()).ToArray();

                    // Exibe na lista
                    var source = new MeioPagamentoTrocoDataSource[formasTroco.Length];

                    for (int i = 0; i < formasTroco.Length; i++)
                    {
                        var formaTroco = formasTroco[i];
                        meioPagamentoRef = formaTroco.MeioPagamento;

                        // The position is one-based and the description is capitalized, so index 0
                        // with "DINHEIRO" shows "1 - Dinheiro"; an empty description throws here
                        // and ends in the catch.
                        var descricao = string.Format("{0} - {1}", i + 1, char.ToUpper(meioPagamentoRef.Descricao[0]).ToString() + meioPagamentoRef.Descricao.Substring(1).ToLower());

                        source[i] = new MeioPagamentoTrocoDataSource
                        {
                            Id = meioPagamentoRef.Id.Value,
                            Descricao = descricao
                        };
                    }
                    
                    listBoxOptions.DataSource = source;
                }

                // Mostra todos os controles do formulário
                pnlLayout.MostrarControle();
            }
            catch (Exception ex)
            {
                ShowError(ex);

                // Closing with Cancel makes SelecionarMeioPagamentoTroco return false.
                DialogResult = DialogResult.Cancel;
                Close();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
        
        /// <summary>
        /// Método responsável por todas as funções dos eventos KeyPress deste formulário
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnFormKeyPress(object sender, KeyPressEventArgs e)
        {
            ControlUtils.CloseFormWhenEscapeKeyPress(this, e);
        }

        private void ListBoxOptions_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter goes through PerformClick so it follows the same validation as the button.
            if (e.KeyChar == ((ushort)Keys.Enter))
            {
                e.Handled = true;
                BtnConfirmar.PerformClick();
            }
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                // With nothing selected the dialog stays open and focus returns to the list.
                if (listBoxOptions.SelectedIndex < 0)
                {
                    ShowWarning("Selecione uma opção.");
                    listBoxOptions.Focus();
                    return;
                }

                var selected = (MeioPagamentoTrocoDataSource)listBoxOptions.SelectedItem;
                // The means is reloaded through the business layer; a null result sets Cancel, and
                // setting DialogResult closes the modal form either way.
                MeioPagamentoTroco = FinanceiroFormaPagamentoBusiness.GetMeioPagamentoById(selected.Id);

                DialogResult = MeioPagamentoTroco == null
                    ? DialogResult.Cancel
                    : DialogResult.OK;
            }
            catch (Exception ex)
            {
                // DialogResult is left unchanged here, so after an error the dialog stays open for
                // another attempt.
                ShowError(ex);
            }
        }

        /// <summary>
        /// Exibe o formulário
        /// </summary>
        public static bool SelecionarMeioPagamentoTroco(IWin32Window owner, FinanceiroFormaPagamentoVO formaPagamento, out FinanceiroMeioPagamentoVO meioPagamentoTroco)
        {
            meioPagamentoTroco = null;

            if (formaPagamento == null)
                throw new ArgumentNullException("formaPagamento");

            // Id.Value throws if the payment form has no id; the value is cast to double to pick
            // the constructor that takes the id.
            using (var form = new FrmPagamentoMenuTroco((double) formaPagamento.Id.Value))
            {
                if (form.ShowDialog(owner) == DialogResult.OK)
                    meioPagamentoTroco = form.MeioPagamentoTroco;
            }

            // Returns true only when the dialog ended with OK and the reloaded means was not null.
            return meioPagamentoTroco != null;
        }

        /// <summary>
        /// Método responsável por liberar memória do que foi utilizado neste formulário
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region [ Auto generated Methods ]

        /// <summary>
        /// Método responsável pela inicialização dos componentes deste formulário
        /// </summary>
        private void InitializeComponent()
        {
            pnlLayout = new TableLayoutPanel();
            lblMsg = new Label();
            listBoxOptions = new ListBox();
            pnlMain.SuspendLayout();
            pnlContent.SuspendLayout();
            pnlLayout.SuspendLayout();
            SuspendLayout();
            // 
            // pnlMain
            // 
            pnlMain.Size = new System.Drawing.Size(359, 336);
            // 
            // titleBar
            // 
            titleBar.Size = new System.Drawing.Size(359, 32);
            // 
            // pnlContent
            // 
            pnlContent.Controls.Add(pnlLayout);
            pnlContent.Size = new System.Drawing.Size(359, 248);
            // 
            // bottomBar
            // 
            bottomBar.Location = new System.Drawing.Point(0, 280);
            bottomBar.Size = new System.Drawing.Size(359, 56);
            // 
            // pnlLayout
            // 
            pnlLayout.ColumnCount = 1;
            pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlLayout.Controls.Add(lblMsg, 0, 0);
            pnlLayout.Controls.Add(listBoxOptions, 0, 1);
            pnlLayout.Dock = DockStyle.Fill;
            pnlLayout.Location = new System.Drawing.Point(10, 10);
            pnlLayout.Name = "pnlLayout";
            pnlLayout.RowCount = 2;
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlLayout.Size = new System.Drawing.Size(339, 228);
            pnlLayout.TabIndex = 1;
            // 
            // lblMsg
            // 
            lblMsg.AutoSize = true;
            lblMsg.Location = new System.Drawing.Point(3, 3);
            lblMsg.Margin = new Padding(3);
            lblMsg.Name = "lblMsg";
            lblMsg.Size = new System.Drawing.Size(216, 26);
            lblMsg.TabIndex = 0;
            lblMsg.Text = "Selecione uma opção";
            // 
            // listBoxOptions
            // 
            listBoxOptions.Dock = DockStyle.Fill;
            listBoxOptions.FormattingEnabled = true;
            listBoxOptions.ItemHeight = 26;
            listBoxOptions.Location = new System.Drawing.Point(3, 35);
            listBoxOptions.Name = "listBoxOptions";
            listBoxOptions.Size = new System.Drawing.Size(333, 190);
            listBoxOptions.TabIndex = 1;
            listBoxOptions.KeyPress += ListBoxOptions_KeyPress;
            // 
            // FrmPagamentoMenuTroco
            // 
            ClientSize = new System.Drawing.Size(361, 338);
            Name = "FrmPagamentoMenuTroco";
            Shown += FrmPagamentoMenuTroco_Shown;
            pnlMain.ResumeLayout(false);
            pnlMain.PerformLayout();
            pnlContent.ResumeLayout(false);
            pnlLayout.ResumeLayout(false);
            pnlLayout.PerformLayout();
            ResumeLayout(false);
        }

        /// <summary>
        /// Bound to the list as its data source; Id carries the means id and Descricao the numbered
        /// text shown.
        /// </summary>
        private struct MeioPagamentoTrocoDataSource
        {
            public double Id { get; set; }
            public string Descricao { get; set; }
        }


        /// <summary>
        /// Treats two payment forms as equal when their means ids match, so the Distinct call
        /// collapses forms that share a means.
        /// </summary>
        private sealed class FormaPagamentoComparer : IEqualityComparer<FinanceiroFormaPagamentoVO>
        {
            public bool Equals(FinanceiroFormaPagamentoVO x, FinanceiroFormaPagamentoVO y)
            {
                if (ReferenceEquals(x, y)) return true;

                if (ReferenceEquals(x, null) || ReferenceEquals(y, null)) return false;

                // Reads MeioPagamento on both items, so each non-null item must have its means
                // loaded, as the query's expression list does.
                return x.MeioPagamento.Id == y.MeioPagamento.Id;
            }

            public int GetHashCode(FinanceiroFormaPagamentoVO obj)
            {
                if (ReferenceEquals(obj, null)) return 0;
                // Hashes the same means id that Equals compares, so equal items land in the same
                // bucket.
                return obj.MeioPagamento.Id.GetHashCode();
            }
        }

        #endregion
    }
}
