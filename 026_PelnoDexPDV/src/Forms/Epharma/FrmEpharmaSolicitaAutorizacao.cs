/*
 * Runs a modal dialog that asks for, resumes or cancels a prescription authorization for the
 * current sale, and hands the authorized medicine list back to the caller. When the dialog is
 * shown it checks the sale's last stored transaction, starts the helper and fills the agreement
 * and state lists. It then either waits for input or resumes a pending authorization. Each service
 * call runs through RunTask. The wrapper methods turn the helper's bool/out results into one
 * object that the UI side tests with IsRetornoInvalido. nsuHost and InformacoesMedicamentos carry
 * the active authorization from the request or query step into the result dialog, its cancel path
 * and the saving of prescription copies.
 */
using Veltatec.Base.Utils;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.Epharma;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Epharma.Enums;
using PelnoDex.PDV.Epharma.Helpers;
using PelnoDex.PDV.Epharma.Model;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using static PelnoDex.PDV.Sistema.Global;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Business.Operacoes.Epharma;
using PelnoDex.PDV.Epharma.Utils;

namespace PelnoDex.PDV.Forms.Epharma
{
    public class FrmEpharmaSolicitaAutorizacao : FrmDialogConfirm
    {
        private TableLayoutPanel pnlLayout;
        private PictureBox imgEPharma;
        private TableLayoutPanel pnlPrincipal;
        private Label label1;
        private Label lblNumeroCartao;
        private Label lblDataReceita;
        private Label lblCRM;
        private Label lblUFCRM;
        private ComboBox cmbConvenios;
        private ComboBox cmbUFCRM;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtCRM;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtDataReceita;
        private Veltatec.Util.Lib.Windows.Controls.PTextBox txtNumeroCartao;
        private TableLayoutPanel pnlNumeroCartao;
        private Label lblSaldo;
        /// <summary>
        /// Host sequence number of the authorization on screen. It is set by SolicitarAutorizacao
        /// or ConsultarMostrarAutorizacao before MostrarRetorno runs, and later used to cancel the
        /// authorization and to save prescription copies.
        /// </summary>
        private string nsuHost;
        private readonly VendaVO vendaVO;

        /// <summary>
        /// Opens the dialog over the main form and returns true only when it closed with OK and an
        /// authorization brought back at least one medicine. The out list starts as an empty array,
        /// so a cancelled or closed dialog yields an empty list rather than a stale one.
        /// </summary>
        public static bool EfetuarSolicitacao(VendaVO venda, out IList<MedicamentoRetorno> informacoesMedicamentos)
        {
            informacoesMedicamentos = new MedicamentoRetorno[0];

            using (var form = new FrmEpharmaSolicitaAutorizacao(venda))
            {
                if (form.ShowDialog(PDV.Sistema.Global.FrmMain) == DialogResult.OK)
                {
                    informacoesMedicamentos = form.InformacoesMedicamentos;
                }

                // The null-conditional makes a null list compare as false instead of throwing.
                return informacoesMedicamentos?.Count > 0;
            }
        }

        /// <summary>
        /// Filled by a successful request or query and read by EfetuarSolicitacao after the dialog
        /// closes.
        /// </summary>
        private IList<MedicamentoRetorno> InformacoesMedicamentos { get; set; }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The parameterless constructor builds the controls; the sale-bound constructor chains to
        /// it and only stores the sale.
        /// </summary>
        public FrmEpharmaSolicitaAutorizacao()
        {
            InitializeComponent();
            InitComponents();
        }

        public FrmEpharmaSolicitaAutorizacao(VendaVO vendaVO) : this()
        {
            this.vendaVO = vendaVO;
        }

        private void InitComponents()
        {
            Title = "e-Pharma";

            // The input panel stays hidden until CarregarParametrosTaskCompleted has filled the
            // lists, so the operator cannot type into a half-loaded form.
            ActiveControl = txtNumeroCartao;
            FontSizeHelper.SetLargeFontSize(pnlPrincipal);
            ControlUtils.SetAutoSizeModelWhithAllParents(pnlPrincipal, AutoSizeMode.GrowAndShrink);
            pnlPrincipal.Visible = false;
            FontSizeHelper.SetContentFontSize(lblSaldo, FontStyle.Bold);

            // Confirm is wired here rather than in the designer code; the cancel button is only
            // relabelled as an exit button.
            BtnConfirmar.Click += BtnConfirmar_Click;
            BtnCancelar.Text = "Sair";
            BtnCancelar.Image = Veltatec.Win.UI.Properties.Resources.ImgBtnSair;
        }

        /// <summary>
        /// Loading waits for Shown so that the dialog is already visible while RunTask does its
        /// work.
        /// </summary>
        private void FrmEpharmaSolicitaAutorizacao_Shown(object sender, EventArgs e)
        {
            try
            {
                CarregarParametros();

            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void LblSaldo_Click(object sender, EventArgs e)
        {
            try
            {
                ConsultarSaldo();

            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                SolicitarAutorizacao();

            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Any edit to the card number clears the shown balance, so a balance fetched for another
        /// card is never left next to the new number.
        /// </summary>
        private void TxtNumeroCartao_TextChanged(object sender, EventArgs e)
        {
            try
            {
                MostrarSaldo(null);
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        #region Task e Callbacks

        /// <summary>
        /// RunTask yields either an invalid-return marker, the transaction to resume, or null. Only
        /// a non-marker result goes on to fill the form.
        /// </summary>
        private void CarregarParametros()
        {
            MostrarSaldo(null);

            dynamic result = RunTask("Carregando parâmetros", CarregarParametrosTask);

            if (EpharmaHelper.IsRetornoInvalido(result, out String message))
            {
                ShowWarning(MethodBase.GetCurrentMethod(), message);
            }
            else
            {
                CarregarParametrosTaskCompleted(result);
            }
        }

        /// <summary>
        /// Decides which earlier transaction, if any, to resume. If a sent authorization has a
        /// valid return and the sale already holds items at the authorized price, the dialog is
        /// blocked. A sent one without that conflict, or an abandoned one, is kept. Anything else
        /// becomes null. The transaction check runs before Inicializar, so the blocking message
        /// wins over an initialization failure.
        /// </summary>
        private object CarregarParametrosTask()
        {
            var epharmaTransacao = EpharmaBusiness.GetUltimaTransacaoByVenda(vendaVO);
            if (EpharmaHelper.IsEnvioTransacaoAutorizacaoValido(epharmaTransacao))
            {
                if (EpharmaHelper.IsRetornoTransacaoAutorizacaoValido(epharmaTransacao)
                    && VendaBusiness.ContemVendaItemComPrecoEpharma(vendaVO))
                {
                    return EpharmaHelper.CreateRetornoInvalido("Favor cancelar ou concluir a autorização contida na venda atual.");
                }
            }
            else if (!EpharmaHelper.IsEnvioTransacaoAutorizacaoAbandonado(epharmaTransacao))
            {
                epharmaTransacao = null;
            }

            if (!EpharmaHelper.Inicializar(out String message))
            {
                return EpharmaHelper.CreateRetornoInvalido(message);
            }

            return epharmaTransacao;
        }

        private void CarregarParametrosTaskCompleted(object result)
        {
            var convenioDataSource = new ConvenioDataSource();

            cmbConvenios.DisplayMember = nameof(convenioDataSource.NomeConvenio);
            cmbConvenios.ValueMember = nameof(convenioDataSource.CodigoConvenio);
            cmbConvenios.Items.Clear();

            foreach (var convenio in AppConfig.Epharma.Parametros.Convenios)
            {
                cmbConvenios.Items.Add(new ConvenioDataSource
                {
                    CodigoConvenio = convenio.CodigoConvenio,
                    NomeConvenio = convenio.NomeConvenio,
                    CodigoTabelaPreco = convenio.TipoTabelaPreco
                });
            }
            // Setting SelectedIndex to 0 throws ArgumentOutOfRangeException when the configured
            // agreement list is empty; the Shown handler then passes the exception to
            // AnalisarExcecao. With exactly one agreement the combo is locked on it.
            cmbConvenios.SelectedIndex = 0;
            cmbConvenios.Enabled = cmbConvenios.Items.Count > 1;

            cmbUFCRM.Items.Clear();

            foreach (var uf in AppConfig.Epharma.Parametros.UFS)
            {
                cmbUFCRM.Items.Add(uf.Sigla);
            }

            // The company's state is preselected as the prescriber's state, which saves a step
            // when both match.
            if (!string.IsNullOrEmpty(AppConfig.Empresa.Uf))
            {
                cmbUFCRM.SelectedItem = AppConfig.Empresa.Uf;
            }

            pnlPrincipal.Visible = true;
            CenterToParent();
            Update();

            txtNumeroCartao.Focus();

            // A resumed transaction with response code "77" only prefills its card number,
            // selected so that typing replaces it. Any other code is queried again and shown as an
            // existing authorization.
            if (result is EpharmaTransacaoVO epharmaTransacao)
            {
                if (epharmaTransacao.CodigoResposta == "77")
                {
                    txtNumeroCartao.Text = epharmaTransacao.NumeroCartao;
                    txtNumeroCartao.SelectAll();
                }
                else
                {
                    ConsultarMostrarAutorizacao(epharmaTransacao);
                }
            }
        }

        private void ConsultarSaldo()
        {
            if (ControlUtils.FieldIsNull(txtNumeroCartao, lblNumeroCartao))
            {
                return;
            }

            // The label is set and repainted before RunTask blocks, so the operator sees the wait
            // text during the query.
            lblSaldo.Text = "Aguarde...";
            lblSaldo.Font = new Font(lblSaldo.Font, FontStyle.Regular);
            lblSaldo.Update();

            var convenio = (ConvenioDataSource)cmbConvenios.SelectedItem;

            dynamic result = RunTask("Consultando saldo", () => ConsultarSaldo(txtNumeroCartao.Text, convenio.CodigoConvenio));

            // The label is reset first, so on failure the operator is left with the prompt and not
            // the wait text.
            MostrarSaldo(null);

            if (EpharmaHelper.IsRetornoInvalido(result, out String message))
            {
                ShowWarning(MethodBase.GetCurrentMethod(), message);
            }
            else
            {
                SaldoRetorno saldoRetorno = result;
                MostrarSaldo(saldoRetorno.Saldo);

                if (saldoRetorno.ValidadeSaldo != null)
                {
                    // The expiry date is shown as month and year only.
                    ShowInformation("Validade: " + Veltatec.Base.Utils.FormaterUtils.FormatDate(saldoRetorno.ValidadeSaldo.Value, "MM/YY"));
                }
            }
        }

        /// <summary>
        /// Turns the helper's bool-and-out result into a single object: the balance on success, or
        /// an invalid-return marker that carries the message.
        /// </summary>
        private object ConsultarSaldo(string numeroCartao, string codigoConvenio)
        {
            if (EpharmaHelper.ConsultarSaldo(numeroCartao, codigoConvenio, out SaldoRetorno saldoRetorno, out string message))
            {
                return saldoRetorno;
            }
            else
            {
                return EpharmaHelper.CreateRetornoInvalido(message);
            }
        }

        /// <summary>
        /// The fields are checked in screen order: card, prescription date, prescriber number,
        /// agreement, then state. The first empty one stops the request.
        /// </summary>
        private void SolicitarAutorizacao()
        {
            if (ControlUtils.FieldIsNull(txtNumeroCartao, lblNumeroCartao))
            {
                return;
            }

            if (ControlUtils.FieldIsNull(txtDataReceita, lblDataReceita))
            {
                return;
            }

            if (ControlUtils.FieldIsNull(txtCRM, lblCRM))
            {
                return;
            }

            var convenioDataSource = (ConvenioDataSource)cmbConvenios.SelectedItem;
            if (convenioDataSource == null)
            {
                ShowWarning(MethodBase.GetCurrentMethod(), "Selecione um convênio.");
                cmbConvenios.Focus();
                return;
            }

            var ufCrm = (string)cmbUFCRM.SelectedItem;
            if (string.IsNullOrEmpty(ufCrm))
            {
                ShowWarning(MethodBase.GetCurrentMethod(), "Selecione a UF CRM do profisional.");
                cmbUFCRM.Focus();
                return;
            }

            var args = new SolicitacaoAutorizacaoArgs
            {
                NumeroCartao = txtNumeroCartao.Text,
                CodigoConvenio = convenioDataSource.CodigoConvenio,
                CodigoTabelaPreco = convenioDataSource.CodigoTabelaPreco,
                DataReceita = (DateTime)ConvertibleUtils.ToDateTime(txtDataReceita.Text),
                IdProfissional = txtCRM.Text,
                UfProfissional = ufCrm
            };

            dynamic result = RunTask("Solicitando autorização", () => SolicitarAutorizacao(args));

            if (EpharmaHelper.IsRetornoInvalido(result, out String message))
            {
                ShowWarning(MethodBase.GetCurrentMethod(), message);
            }
            else
            {
                // On success the inputs are locked, so the values on screen stay the ones that
                // were authorized while the result dialog is open.
                var autorizacao = (AutorizacaoRetorno)result;
                nsuHost = autorizacao.NSUHost;
                InformacoesMedicamentos = autorizacao.InformacoesMedicamentos;

                cmbConvenios.Enabled = false;
                txtNumeroCartao.Enabled = false;
                txtDataReceita.Enabled = false;
                txtCRM.Enabled = false;
                cmbUFCRM.Enabled = false;

                this.Update();

                var paciente = autorizacao.DadosPacientes?.FirstOrDefault()?.Nome;
                var cartao = autorizacao.InformacaoConsultaReceita?.InformacaoReceita?.DataValidadeConsulta;

                MostrarRetorno(autorizacao.CodigoResposta, paciente, cartao, autorizacao.CopiaReceita.GetValueOrDefault());
            }
        }

        /// <summary>
        /// The callback lets the helper ask the operator to choose among several patients.
        /// InvokeIfRequired moves the selection dialog to the UI thread when the task runs
        /// elsewhere. A declined selection returns an empty string instead of a name.
        /// </summary>
        private object SolicitarAutorizacao(SolicitacaoAutorizacaoArgs args)
        {
            if (EpharmaHelper.SolicitacaoAutorizacao(args.NumeroCartao, args.CodigoConvenio, args.CodigoTabelaPreco, args.DataReceita, args.IdProfissional,
                args.UfProfissional, vendaVO, pacientes =>
                {
                    string paciente = string.Empty;
                    if (!this.InvokeIfRequired(form => FrmEpharmaSelecionaItem.SelecionarPaciente(form, pacientes, out paciente)))
                    {
                        return string.Empty;
                    }

                    return paciente;
                }, out AutorizacaoRetorno autorizacaoRetorno, out string message))
            {
                return autorizacaoRetorno;
            }
            else
            {
                return EpharmaHelper.CreateRetornoInvalido(message);
            }
        }

        /// <summary>
        /// Resumes an earlier authorization. The form is refilled from the service's reply; the
        /// prescription date falls back to today when the reply has none. The inputs are then
        /// locked just as after a new request.
        /// </summary>
        private void ConsultarMostrarAutorizacao(EpharmaTransacaoVO epharmaTransacao)
        {
            dynamic result = RunTask($"Consultando autorização {epharmaTransacao.NSUHost}", () => ConsultarAutorizacao(epharmaTransacao));

            if (EpharmaHelper.IsRetornoInvalido(result, out string message))
            {
                ShowWarning(MethodBase.GetCurrentMethod(), message);
            }
            else
            {
                var resultado = result as ConsultaAutorizacaoResult;
                nsuHost = resultado.NSUHost;

                var autorizacao = resultado.ConsultaAutorizacaoRetorno;
                InformacoesMedicamentos = autorizacao.InformacoesMedicamentos;

                txtNumeroCartao.Text = autorizacao.NumeroCartao;
                txtDataReceita.Text = Convert.ToString(autorizacao.InformacaoConsultaReceita?.InformacaoReceita?.InformacaoReceitaCadastradaAnteriormente?.DataReceitaMedica ?? DateTime.Now.Date);
                txtCRM.Text = autorizacao.InformacaoConsultaReceita?.InformacaoReceita?.InformacaoReceitaCadastradaAnteriormente?.IdentificadorProfissional;
                cmbUFCRM.SelectedItem = autorizacao.InformacaoConsultaReceita?.InformacaoReceita?.InformacaoReceitaCadastradaAnteriormente?.UFMedico;

                cmbConvenios.Enabled = false;
                txtNumeroCartao.Enabled = false;
                txtDataReceita.Enabled = false;
                txtCRM.Enabled = false;
                cmbUFCRM.Enabled = false;

                this.Update();

                var paciente = autorizacao.DadosPacientes.FirstOrDefault()?.Nome;
                var cartao = autorizacao.InformacaoConsultaReceita?.InformacaoReceita?.DataValidadeConsulta;

                MostrarRetorno(autorizacao.CodigoResposta, paciente, cartao, autorizacao.CopiaReceita.GetValueOrDefault());
            }
        }

        /// <summary>
        /// Queries the stored authorization. When its saved XML reply lists any medicine with a
        /// rejection reason, the authorization is cancelled and the operator is told to request
        /// again. A failed cancellation reports its own message instead.
        /// </summary>
        private object ConsultarAutorizacao(EpharmaTransacaoVO epharmaTransacao)
        {
            if (EpharmaHelper.ConsultarAutorizacao(epharmaTransacao.NumeroCartao, epharmaTransacao.CodigoConvenio, epharmaTransacao.NSUHost, out ConsultaAutorizacaoRetorno consultaAutorizacaoRetorno, out string message, out string motivoTerminou))
            {
                if (!string.IsNullOrEmpty(epharmaTransacao.XmlRetorno))
                {
                   var autorizacaoRetorno = SerializerUtils.XmlDeserialize<AutorizacaoRetorno>(epharmaTransacao.XmlRetorno);

                    var medicamentosRetorno = autorizacaoRetorno.InformacoesMedicamentos;
                    if (medicamentosRetorno.Any(m => !string.IsNullOrEmpty(m.MotivoRejeicao)))
                    {
                        if (!EpharmaHelper.CancelarAutorizacao(epharmaTransacao, out string mensagemCancelar))
                        {
                            return EpharmaHelper.CreateRetornoInvalido(mensagemCancelar);
                        }

                        return EpharmaHelper.CreateRetornoInvalido("Favor solicitar autorização novamente." + "\n" + "A anterior contém rejeição.");
                    }
                }

                return new ConsultaAutorizacaoResult()
                {
                    NSUHost = epharmaTransacao.NSUHost,
                    ConsultaAutorizacaoRetorno = consultaAutorizacaoRetorno
                };
            }
            else if (motivoTerminou == "76" || consultaAutorizacaoRetorno.CodigoResposta == "77")
            {
                return EpharmaHelper.CreateRetornoInvalido("Favor solicitar autorização novamente." + "\n" + "A anterior contém rejeição.");
            }
            else
            {
                return EpharmaHelper.CreateRetornoInvalido(message);
            }
        }

        /// <summary>
        /// Cancels the authorization in nsuHost. On success the form closes without setting
        /// DialogResult, so EfetuarSolicitacao gets no OK and returns false.
        /// </summary>
        private void CancelarAutorizacao()
        {
            dynamic result = RunTask("Cancelando autorização " + nsuHost, () =>
            {
                if (!EpharmaHelper.CancelarAutorizacao(nsuHost, out string mensagem))
                {
                    return EpharmaHelper.CreateRetornoInvalido(mensagem);
                }

                return null;
            });

            if (EpharmaHelper.IsRetornoInvalido(result, out String message))
            {
                ShowWarning(MethodBase.GetCurrentMethod(), message);
            }
            else
            {
                this.Close();
            }
        }
        #endregion

        #region Métodos
        /// <summary>
        /// Opens the result dialog with two callbacks. Confirming saves any prescription copies
        /// under nsuHost, then closes this form with OK, which hands InformacoesMedicamentos to the
        /// caller. Declining runs CancelarAutorizacao.
        /// </summary>
        private void MostrarRetorno(string codigoResposta, string paciente, DateTime? validade, CopiaReceitaEnum copiaReceita)
        {
            FrmEpharmaAutorizacaoRetorno.MostrarRetorno(nsuHost, codigoResposta, paciente, validade, copiaReceita, InformacoesMedicamentos,
                copiasReceitas =>
                {
                    if (copiasReceitas?.Any() == true)
                    {
                        EpharmaBusiness.GravarCopiasReceitas(nsuHost, copiasReceitas);
                    }

                    DialogResult = DialogResult.OK;
                    this.Close();

                }, CancelarAutorizacao);
        }

        /// <summary>
        /// Only a positive amount is shown, in bold as currency with two decimals; for example,
        /// 12.5 appears as a two-decimal currency value. Null, zero or a negative amount brings
        /// back the plain clickable prompt.
        /// </summary>
        private void MostrarSaldo(Decimal? saldo)
        {
            if ((saldo ?? 0) > 0)
            {
                lblSaldo.Text = Veltatec.Base.Utils.FormaterUtils.FormatCurrency(saldo, 2);
                lblSaldo.Font = new Font(lblSaldo.Font, FontStyle.Bold);
            }
            else
            {
                lblSaldo.Text = "Saldo >>";
                lblSaldo.Font = new Font(lblSaldo.Font, FontStyle.Regular);
            }
            lblSaldo.Update();
        }
        #endregion

        #region Eventos

        /// <summary>
        /// Enter on the last field submits the form, but only while confirm is enabled. Handled
        /// stops the key from being processed again after the click.
        /// </summary>
        private void CmbUFCRM_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Enter)
                {
                    if (BtnConfirmar.Enabled)
                    {
                        e.Handled = true;
                        BtnConfirmar.PerformClick();
                    }
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }
        #endregion

        #region Componentes e Disposes

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: a logo row above a two-column grid of labels and inputs, with the
        /// balance label beside the card number. The prescription date uses a date mask, and the
        /// Shown, TextChanged, Click and KeyDown handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmEpharmaSolicitaAutorizacao));
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.imgEPharma = new System.Windows.Forms.PictureBox();
            this.pnlPrincipal = new System.Windows.Forms.TableLayoutPanel();
            this.cmbUFCRM = new System.Windows.Forms.ComboBox();
            this.txtCRM = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtDataReceita = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lblNumeroCartao = new System.Windows.Forms.Label();
            this.lblDataReceita = new System.Windows.Forms.Label();
            this.lblCRM = new System.Windows.Forms.Label();
            this.lblUFCRM = new System.Windows.Forms.Label();
            this.cmbConvenios = new System.Windows.Forms.ComboBox();
            this.pnlNumeroCartao = new System.Windows.Forms.TableLayoutPanel();
            this.txtNumeroCartao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblSaldo = new System.Windows.Forms.Label();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgEPharma)).BeginInit();
            this.pnlPrincipal.SuspendLayout();
            this.pnlNumeroCartao.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(587, 409);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(587, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(587, 321);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 353);
            this.bottomBar.Size = new System.Drawing.Size(587, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.imgEPharma, 0, 0);
            this.pnlLayout.Controls.Add(this.pnlPrincipal, 0, 1);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 2;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Size = new System.Drawing.Size(567, 301);
            this.pnlLayout.TabIndex = 0;
            // 
            // imgEPharma
            // 
            this.imgEPharma.Dock = System.Windows.Forms.DockStyle.Top;
            this.imgEPharma.Image = ((System.Drawing.Image)(resources.GetObject("imgEPharma.Image")));
            this.imgEPharma.Location = new System.Drawing.Point(0, 0);
            this.imgEPharma.Margin = new System.Windows.Forms.Padding(0);
            this.imgEPharma.Name = "imgEPharma";
            this.imgEPharma.Size = new System.Drawing.Size(567, 102);
            this.imgEPharma.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.imgEPharma.TabIndex = 5;
            this.imgEPharma.TabStop = false;
            // 
            // pnlPrincipal
            // 
            this.pnlPrincipal.ColumnCount = 2;
            this.pnlPrincipal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlPrincipal.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlPrincipal.Controls.Add(this.cmbUFCRM, 1, 4);
            this.pnlPrincipal.Controls.Add(this.txtCRM, 1, 3);
            this.pnlPrincipal.Controls.Add(this.txtDataReceita, 1, 2);
            this.pnlPrincipal.Controls.Add(this.label1, 0, 0);
            this.pnlPrincipal.Controls.Add(this.lblNumeroCartao, 0, 1);
            this.pnlPrincipal.Controls.Add(this.lblDataReceita, 0, 2);
            this.pnlPrincipal.Controls.Add(this.lblCRM, 0, 3);
            this.pnlPrincipal.Controls.Add(this.lblUFCRM, 0, 4);
            this.pnlPrincipal.Controls.Add(this.cmbConvenios, 1, 0);
            this.pnlPrincipal.Controls.Add(this.pnlNumeroCartao, 1, 1);
            this.pnlPrincipal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlPrincipal.Location = new System.Drawing.Point(0, 102);
            this.pnlPrincipal.Margin = new System.Windows.Forms.Padding(0);
            this.pnlPrincipal.Name = "pnlPrincipal";
            this.pnlPrincipal.Padding = new System.Windows.Forms.Padding(0, 10, 0, 10);
            this.pnlPrincipal.RowCount = 6;
            this.pnlPrincipal.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlPrincipal.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlPrincipal.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlPrincipal.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlPrincipal.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlPrincipal.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlPrincipal.Size = new System.Drawing.Size(567, 199);
            this.pnlPrincipal.TabIndex = 7;
            // 
            // cmbUFCRM
            // 
            this.cmbUFCRM.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbUFCRM.FormattingEnabled = true;
            this.cmbUFCRM.Location = new System.Drawing.Point(113, 144);
            this.cmbUFCRM.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.cmbUFCRM.Name = "cmbUFCRM";
            this.cmbUFCRM.Size = new System.Drawing.Size(154, 26);
            this.cmbUFCRM.TabIndex = 9;
            this.cmbUFCRM.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CmbUFCRM_KeyDown);
            // 
            // txtCRM
            // 
            this.txtCRM.BorderColor = System.Drawing.Color.Silver;
            this.txtCRM.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtCRM.BorderWidth = 1;
            this.txtCRM.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtCRM.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtCRM.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtCRM.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtCRM.Decimals = 3;
            this.txtCRM.IsEnterTab = true;
            this.txtCRM.IsRequired = false;
            this.txtCRM.IsSelctAllOnEnter = true;
            this.txtCRM.Location = new System.Drawing.Point(113, 111);
            this.txtCRM.Name = "txtCRM";
            this.txtCRM.Size = new System.Drawing.Size(259, 25);
            this.txtCRM.TabIndex = 8;
            this.txtCRM.TextMaxLength = 0;
            // 
            // txtDataReceita
            // 
            this.txtDataReceita.BorderColor = System.Drawing.Color.Silver;
            this.txtDataReceita.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDataReceita.BorderWidth = 1;
            this.txtDataReceita.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtDataReceita.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtDataReceita.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtDataReceita.DataType = Veltatec.Base.Enums.DataType.Date;
            this.txtDataReceita.Decimals = 3;
            this.txtDataReceita.InsertKeyMode = System.Windows.Forms.InsertKeyMode.Overwrite;
            this.txtDataReceita.IsEnterTab = true;
            this.txtDataReceita.IsRequired = false;
            this.txtDataReceita.IsSelctAllOnEnter = true;
            this.txtDataReceita.Location = new System.Drawing.Point(113, 80);
            this.txtDataReceita.Mask = "00/00/0000";
            this.txtDataReceita.Name = "txtDataReceita";
            this.txtDataReceita.Size = new System.Drawing.Size(154, 25);
            this.txtDataReceita.TabIndex = 7;
            this.txtDataReceita.TextMaxLength = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(3, 11);
            this.label1.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(104, 34);
            this.label1.TabIndex = 0;
            this.label1.Text = "Convênio:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblNumeroCartao
            // 
            this.lblNumeroCartao.AutoSize = true;
            this.lblNumeroCartao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblNumeroCartao.Location = new System.Drawing.Point(3, 47);
            this.lblNumeroCartao.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblNumeroCartao.Name = "lblNumeroCartao";
            this.lblNumeroCartao.Size = new System.Drawing.Size(104, 29);
            this.lblNumeroCartao.TabIndex = 1;
            this.lblNumeroCartao.Text = "N. Cartão:";
            this.lblNumeroCartao.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblDataReceita
            // 
            this.lblDataReceita.AutoSize = true;
            this.lblDataReceita.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDataReceita.Location = new System.Drawing.Point(3, 78);
            this.lblDataReceita.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblDataReceita.Name = "lblDataReceita";
            this.lblDataReceita.Size = new System.Drawing.Size(104, 29);
            this.lblDataReceita.TabIndex = 2;
            this.lblDataReceita.Text = "Data da Receita:";
            this.lblDataReceita.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblCRM
            // 
            this.lblCRM.AutoSize = true;
            this.lblCRM.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblCRM.Location = new System.Drawing.Point(3, 109);
            this.lblCRM.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblCRM.Name = "lblCRM";
            this.lblCRM.Size = new System.Drawing.Size(104, 29);
            this.lblCRM.TabIndex = 3;
            this.lblCRM.Text = "N. CRM:";
            this.lblCRM.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblUFCRM
            // 
            this.lblUFCRM.AutoSize = true;
            this.lblUFCRM.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblUFCRM.Location = new System.Drawing.Point(3, 140);
            this.lblUFCRM.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblUFCRM.Name = "lblUFCRM";
            this.lblUFCRM.Size = new System.Drawing.Size(104, 34);
            this.lblUFCRM.TabIndex = 4;
            this.lblUFCRM.Text = "UF CRM:";
            this.lblUFCRM.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbConvenios
            // 
            this.cmbConvenios.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbConvenios.FormattingEnabled = true;
            this.cmbConvenios.Location = new System.Drawing.Point(113, 15);
            this.cmbConvenios.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.cmbConvenios.Name = "cmbConvenios";
            this.cmbConvenios.Size = new System.Drawing.Size(259, 26);
            this.cmbConvenios.TabIndex = 5;
            // 
            // pnlNumeroCartao
            // 
            this.pnlNumeroCartao.AutoSize = true;
            this.pnlNumeroCartao.ColumnCount = 2;
            this.pnlNumeroCartao.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlNumeroCartao.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlNumeroCartao.Controls.Add(this.txtNumeroCartao, 0, 0);
            this.pnlNumeroCartao.Controls.Add(this.lblSaldo, 1, 0);
            this.pnlNumeroCartao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlNumeroCartao.Location = new System.Drawing.Point(110, 46);
            this.pnlNumeroCartao.Margin = new System.Windows.Forms.Padding(0);
            this.pnlNumeroCartao.Name = "pnlNumeroCartao";
            this.pnlNumeroCartao.RowCount = 1;
            this.pnlNumeroCartao.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlNumeroCartao.Size = new System.Drawing.Size(457, 31);
            this.pnlNumeroCartao.TabIndex = 6;
            // 
            // txtNumeroCartao
            // 
            this.txtNumeroCartao.BorderColor = System.Drawing.Color.Silver;
            this.txtNumeroCartao.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtNumeroCartao.BorderWidth = 1;
            this.txtNumeroCartao.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtNumeroCartao.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtNumeroCartao.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtNumeroCartao.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtNumeroCartao.Decimals = 3;
            this.txtNumeroCartao.IsEnterTab = true;
            this.txtNumeroCartao.IsRequired = false;
            this.txtNumeroCartao.IsSelctAllOnEnter = true;
            this.txtNumeroCartao.Location = new System.Drawing.Point(3, 3);
            this.txtNumeroCartao.Name = "txtNumeroCartao";
            this.txtNumeroCartao.Size = new System.Drawing.Size(259, 25);
            this.txtNumeroCartao.TabIndex = 6;
            this.txtNumeroCartao.TextMaxLength = 0;
            this.txtNumeroCartao.TextChanged += new System.EventHandler(this.TxtNumeroCartao_TextChanged);
            // 
            // lblSaldo
            // 
            this.lblSaldo.AutoSize = true;
            this.lblSaldo.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblSaldo.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblSaldo.Location = new System.Drawing.Point(268, 1);
            this.lblSaldo.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblSaldo.Name = "lblSaldo";
            this.lblSaldo.Size = new System.Drawing.Size(50, 29);
            this.lblSaldo.TabIndex = 7;
            this.lblSaldo.Text = "Saldo >";
            this.lblSaldo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblSaldo.Click += new System.EventHandler(this.LblSaldo_Click);
            // 
            // FrmEpharmaSolicitaAutorizacao
            // 
            this.ClientSize = new System.Drawing.Size(589, 411);
            this.Name = "FrmEpharmaSolicitaAutorizacao";
            this.Shown += new System.EventHandler(this.FrmEpharmaSolicitaAutorizacao_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imgEPharma)).EndInit();
            this.pnlPrincipal.ResumeLayout(false);
            this.pnlPrincipal.PerformLayout();
            this.pnlNumeroCartao.ResumeLayout(false);
            this.pnlNumeroCartao.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        #region Classes auxiliares
        /// <summary>
        /// An agreement item placed directly in the combo. ToString supplies the display text, and
        /// CodigoTabelaPreco holds the configured price-table type that is sent with the request.
        /// </summary>
        private sealed class ConvenioDataSource
        {
            public string CodigoConvenio { get; set; }
            public string NomeConvenio { get; set; }
            public int CodigoTabelaPreco { get; set; }

            public override string ToString()
            {
                return NomeConvenio ?? base.ToString();
            }
        }

        /// <summary>
        /// Carries the card and agreement into the task closure; in this form it is used only as
        /// the base of the request arguments.
        /// </summary>
        private class ConsultaArgs
        {
            public string NumeroCartao { get; set; }

            public string CodigoConvenio { get; set; }
        }

        private sealed class SolicitacaoAutorizacaoArgs : ConsultaArgs
        {
            public int CodigoTabelaPreco { get; set; }

            public DateTime DataReceita { get; set; }

            public string IdProfissional { get; set; }

            public string UfProfissional { get; set; }
        }

        /// <summary>
        /// Pairs the query reply with the host sequence number taken from the stored transaction,
        /// which is what ConsultarMostrarAutorizacao puts into nsuHost.
        /// </summary>
        public class ConsultaAutorizacaoResult
        {
            public string NSUHost { get; set; }

            public ConsultaAutorizacaoRetorno ConsultaAutorizacaoRetorno { get; set; }
        }
        #endregion
    }
}
