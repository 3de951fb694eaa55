/*
 * Collects an amount, a note and cost centres for a cash withdrawal (Sangria) or supply
 * (Suprimento) and hands them back as business args. EfetuarSangria and EfetuarSuprimento build
 * the form for one type, show it modally, and return the form's args object only when it closes
 * with OK. The constructor wires the cost-centre lookup and the confirm handler. On Shown the
 * title and hint text are set, and for Sangria the operation list is filled. Confirm resolves the
 * cost centre, validates the amount, fills the args and sets OK. Pressing Enter in the note field
 * triggers confirm as well.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Forms.Consultas.Financeiro;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;
using System;
using System.Collections.Generic;
using System.Linq;
using PDV_BUS = PelnoDex.PDV.Enums;

namespace PelnoDex.PDV.Forms.Financeiro.SangriaSuprimento
{
    public partial class FrmSangriaSuprimento : FrmDialogConfirm
    {
        /// <summary>
        /// Assigned by the typed constructor after this() has run, so the parameterless constructor
        /// leaves it at the enum's default.
        /// </summary>
        private readonly PDV_BUS.SangriaSuprimentoTipoEnum tipo;
        /// <summary>
        /// One instance per form, filled only by a successful confirm; the static methods return
        /// this same object.
        /// </summary>
        private EfetuaSangriaSuprimentoBusinessArgs SangriaSuprimentoArgs { get; set; } = new EfetuaSangriaSuprimentoBusinessArgs();

        /// <summary>
        /// Returns true with args only when the dialog closes with OK; any other result leaves args
        /// null.
        /// </summary>
        public static bool EfetuarSangria(out EfetuaSangriaSuprimentoBusinessArgs args)
        {
            args = null;
            using(var form = new FrmSangriaSuprimento(PDV_BUS.SangriaSuprimentoTipoEnum.Sangria))
            {
                if (form.ShowDialog(PDV.Sistema.Global.FrmMain) == System.Windows.Forms.DialogResult.OK)
                {
                    args = form.SangriaSuprimentoArgs;
                }
                    
            }
            return args != null;
        }

        public static bool EfetuarSuprimento(out EfetuaSangriaSuprimentoBusinessArgs args)
        {
            args = null;
            using (FrmSangriaSuprimento form = new FrmSangriaSuprimento(PDV_BUS.SangriaSuprimentoTipoEnum.Suprimento))
            {
                if (form.ShowDialog(PDV.Sistema.Global.FrmMain) == System.Windows.Forms.DialogResult.OK)
                    args = form.SangriaSuprimentoArgs;
            }
            return args != null;
        }

        /// <summary>
        /// InitializeComponent must come first because InitComponent configures the
        /// designer-created controls.
        /// </summary>
        public FrmSangriaSuprimento()
        {
            InitializeComponent();
            InitComponent();
        }

        /// <summary>
        /// InitComponent runs before tipo is assigned, which is fine because it never reads tipo.
        /// </summary>
        public FrmSangriaSuprimento(PDV_BUS.SangriaSuprimentoTipoEnum tipo)
            : this()
        {
            this.tipo = tipo;
        }

        private void InitComponent()
        {
            this.ActiveControl = this.txtValor;
            this.pnlLayout.Font = new System.Drawing.Font(this.Font.Name, FONT_SIZE_LARGE, System.Drawing.FontStyle.Regular);
            ControlUtils.SetAutoSizeModelWhithAllParents(this.pnlLayout, System.Windows.Forms.AutoSizeMode.GrowAndShrink);
            FontSizeHelper.SetTitleFontSize(this.lblInfo, System.Drawing.FontStyle.Bold);
            // This one instance supplies both the lookup's entity type and the IsDebito property
            // captured by the pre-filter lambda, which is paired with true.
            var centroCustoGestor = new FinanceiroCentroCustoGestorVO();
            this.txtCentroCustoGestor.EntityType = centroCustoGestor.GetType();
            this.txtCentroCustoGestor.DefaultTextControl = this.txtCentroGestorDescricao;
            this.txtCentroCustoGestor.FormSearchType = typeof(FrmFinanceiroCentroCustoSangria);
            this.txtCentroCustoGestor.AddPreFilter(() => centroCustoGestor.IsDebito, true);
            // Attached here, so confirm logic runs in addition to whatever the base button does.
            this.BtnConfirmar.Click += BtnConfirmar_Click;
        }

        private void FrmEfetuaSangriaSuprimento_Shown(object sender, EventArgs e)
        {
            try
            {
                // The wait cursor plus Update repaints before the business query below; finally
                // restores the cursor even if it throws.
                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                this.Update();
                var strTitulo = EnumUtils.Description(this.tipo);
                this.Title = strTitulo;
                // For a Sangria, "Preencha os campos" becomes "Preencha os campos para efetuar a "
                // + the lowercase description + "."; Suprimento uses "o ".
                lblInfo.Text = $"{lblInfo.Text} para efetuar {(this.tipo == PDV_BUS.SangriaSuprimentoTipoEnum.Sangria ? "a " : "o ")}{strTitulo.ToLower()}.";
                // Suprimento needs no user choice because confirm fetches its cost centre
                // directly.
                if (this.tipo == PDV_BUS.SangriaSuprimentoTipoEnum.Suprimento)
                {
                    this.cmbTipoSangria.Visible = false;
                    this.lblCentroCustoGestor.Visible = false;
                    this.pnlCentroCustoGestor.Visible = false;
                }
                else
                {
                    // The manager cost-centre row is shown only when the business layer reports
                    // such a centre exists.
                    var isContemTipoSangriaGestor = FinanceiroCentroCustoBusiness.ContemCentroCustoDebitoGestor();
                    this.lblCentroCustoGestor.Visible = isContemTipoSangriaGestor;
                    this.pnlCentroCustoGestor.Visible = isContemTipoSangriaGestor;

                    this.cmbTipoSangria.Items.Clear();
                    this.cmbTipoSangria.ValueMember = nameof(TipoSangriaDataSource.Index);
                    this.cmbTipoSangria.DisplayMember = nameof(TipoSangriaDataSource.Description);
                    // Each entry pairs a number with an enum description; confirm passes the
                    // number unchanged to GetCentroCusto.
                    cmbTipoSangria.Items.AddRange(new[]
                    {
                        new TipoSangriaDataSource() { Index = 14, Description = EnumUtils.Description(Domain.Enums.TipoLancamentoEnum.LiberacaoCaixaEntregaLoja) },
                        new TipoSangriaDataSource() { Index = 15, Description = EnumUtils.Description(Domain.Enums.TipoLancamentoEnum.OrdinariaCaixaEntregaMalote) },
                        new TipoSangriaDataSource() { Index = 16, Description = EnumUtils.Description(Domain.Enums.TipoLancamentoEnum.LiberacaoAutoatendimentoEntregaLoja) },
                        new TipoSangriaDataSource() { Index = 17, Description = EnumUtils.Description(Domain.Enums.TipoLancamentoEnum.OrdinariaAutoatendimentoEntregaMalote) },
                        new TipoSangriaDataSource() { Index = 18, Description = EnumUtils.Description(Domain.Enums.TipoLancamentoEnum.OrdinariaAutoatendimentoNFCe) },
                        new TipoSangriaDataSource() { Index = 29, Description = EnumUtils.Description(Domain.Enums.TipoLancamentoEnum.AuditoriaFinalizacao) },
                        new TipoSangriaDataSource() { Index = 30, Description = EnumUtils.Description(Domain.Enums.TipoLancamentoEnum.LiberacaoAutoatendimentoBoleto) },
                        new TipoSangriaDataSource() { Index = 32, Description = EnumUtils.Description(Domain.Enums.TipoLancamentoEnum.AuditoriaSangriaPix) }
                    });
                    // Preselecting the first entry means the empty-selection guard in confirm
                    // rarely triggers.
                    this.cmbTipoSangria.SelectedIndex = 0;
                }
                this.Update();
            }
            finally
            {
                this.Cursor = System.Windows.Forms.Cursors.Default;
            }
        }

        private sealed class TipoSangriaDataSource
        {
            public int Index { get; set; }
            public string Description { get; set; }
            public override string ToString()
            {
                // Falls back to the type name when Description is null.
                return this.Description ?? base.ToString();
            }
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                FinanceiroCentroCustoVO centroCusto = null;
                // Suprimento takes its fixed cost centre; Sangria maps the chosen operation's
                // Index.
                if (tipo == PDV_BUS.SangriaSuprimentoTipoEnum.Suprimento)
                {
                    centroCusto = FinanceiroCentroCustoBusiness.GetCentroCustoSuprimento();
                }
                else
                {
                    if (cmbTipoSangria.SelectedIndex < 0)
                    {
                        ShowWarning("Selecione uma operação de sangria.");
                        cmbTipoSangria.Focus();
                        return;
                    }
                    // The cast holds because the combo is only ever filled with
                    // TipoSangriaDataSource items.
                    centroCusto = FinanceiroCentroCustoBusiness.GetCentroCusto(((TipoSangriaDataSource)this.cmbTipoSangria.SelectedItem).Index);
                }

                // On a failed check the method returns without setting DialogResult, so the dialog
                // stays open with nothing assigned.
                if (!ControlUtils.ValidarNumericField(this.txtValor, this.lblValor, false))
                {
                    return;
                }
                this.SangriaSuprimentoArgs.Tipo = this.tipo;
                this.SangriaSuprimentoArgs.Valor = this.txtValor.DecimalValue;
                this.SangriaSuprimentoArgs.Observacao = this.txtObservacao.Text;
                this.SangriaSuprimentoArgs.CentroCusto = centroCusto;
                // Read even when the manager row is hidden, as for Suprimento.
                this.SangriaSuprimentoArgs.CentroCustoGestor = this.txtCentroCustoGestor.GetEntity<FinanceiroCentroCustoGestorVO>();
                // Setting DialogResult closes the modal form, and the static caller then returns
                // the args.
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
            }
            catch (Exception ex)
            {
                // The dialog stays open; partly filled args are only returned if a later confirm
                // succeeds.
                this.ShowError(ex);
            }
        }

        private void TxtObservacao_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            try
            {
                // Enter is consumed rather than inserting a new line in the note, and confirms the
                // form.
                if (e.KeyCode == System.Windows.Forms.Keys.Return)
                {
                    e.Handled = true;
                    this.BtnConfirmar.PerformClick();
                }
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }
    }
}
