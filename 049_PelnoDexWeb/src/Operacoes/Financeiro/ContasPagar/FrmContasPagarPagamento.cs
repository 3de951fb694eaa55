/*
 * Runs the payment of one or more payable instalments picked in a parent list. On the first
 * request it loads those instalments from the encrypted keys in the query string, opens a payment
 * through ContasPagarPagamentoBusiness and fills the capital, interest and total fields. Later
 * requests re-read that payment from the encrypted key kept in a hidden field. The user edits
 * discount and interest (blur handlers keep each value and its percentage in step), confirms the
 * values, then records amounts through child pages loaded into panelPagamento, which call back
 * through btnUpdate. Concluding checks the instalments, then confirms, persists and apportions the
 * payment over cost centres inside one transaction, while cancelling deletes the payment.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Pagamento;
using PelnoDex.Business.Operacoes.Financeiro.CreditoFornecedor;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Relatorios.Operacoes.Financeiro.ContasPagar;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar
{
    /// <summary>
    /// Page state that must survive requests is kept in controls and hidden fields, not in instance
    /// fields, because ASP.NET builds a new page object for every request. Most handlers read
    /// Pagamento and ValorRestante, which Page_Load sets before any direct event handler runs.
    /// </summary>
    public class FrmContasPagarPagamento : WPGenerica
    {
        /// <summary>
        /// GridConsultaFrmLoad sets this to the instance whose property expressions the grid
        /// columns are built from.
        /// </summary>
        public DocumentoPagamentoParcelaVO PagamentoParcela;
        /// <summary>
        /// Created by IniciarPagamento on the first request and rebuilt from
        /// HiddenOperacaoPagamento on each post back. If Page_Load's try block fails early, it
        /// stays null and later handlers that dereference it fail inside their own catch blocks.
        /// </summary>
        public DocumentoPagamentoVO Pagamento;

        /// <summary>
        /// Composite format for the child payment pages. The six slots are filled in this order:
        /// panel flag, operation key, maximum value, person, parent button and prefilled value. The
        /// handlers below add their own parameters from slot {6} on. Cash and credit pass the
        /// encrypted Pagamento key in slot {1`}, while card, cheque, duplicata and boleto pass
        /// Pagamento.Operacao's key.
        /// </summary>
        public string QueryStringPagamento = "?IsInPanel={0}&Operacao={1}&ValorMaximo={2}&Pessoa={3}&ParentButton={4}&ValorPrePreenchido={5}";
        /// <summary>
        /// Backing field for ValorRestante. It is not carried between requests, so Page_Load
        /// recomputes it every time.
        /// </summary>
        public decimal valorRestante = 0;
        /// <summary>
        /// Filled only on the first request, from the decrypted ';'-separated PrimaryKeys
        /// parameter. On post backs it stays null.
        /// </summary>
        private double[] primaryKeyList;

        #region Controls

        protected UcCentroCustoRateio ucCentroCustoRateio;
        protected Viewport Viewport1;
        protected PWindow windowJurosParcela;
        protected PPanel panelJuros;
        protected Toolbar Toolbar2;
        protected PButton btnConfirmarJurosParcela;
        protected PButton btnCancelarJurosParcela;
        protected PTextBox txtPercentualJurosParcela;
        /// <summary>
        /// Its ClientID is passed encrypted to every child payment page as ParentButton, so a child
        /// page can trigger UpdatePagamento here once it has recorded an amount.
        /// </summary>
        protected PButton btnUpdate;
        protected PPanel PPanel1;
        protected PButton btnConfirmar;
        protected PButton btnCancelar;
        protected UcGridPanel GridConsulta;
        /// <summary>
        /// Holds the key of the instalment row whose interest window is open, between
        /// menuAlterarJuros_DirectClick and btnConfirmarJurosParcela_Click.
        /// </summary>
        protected PHidden GridConsultaHiddenPrimaryKey;
        protected Menu GridConsultaContextMenu;
        /// <summary>
        /// Backs IsValoresDefinidos, so the "values confirmed" state survives post backs.
        /// </summary>
        protected PHidden HiddenIsValoresDefinidos;
        protected PHidden HiddenPreFilters;
        /// <summary>
        /// Encrypted primary key of the current payment. Page_Load decrypts it on every post back
        /// to reload Pagamento.
        /// </summary>
        protected PHidden HiddenOperacaoPagamento;
        protected PPanel panelBody;
        protected Toolbar toolBar1;
        /// <summary>
        /// Panel whose ActiveIndex switches the view. Index 0 is shown by btnVoltar, index 1
        /// (payment summary and form buttons) by UpdatePagamento, and index 2 (a loaded child page)
        /// by the payment-form handlers.
        /// </summary>
        protected PPanel panelAcoes;
        protected PPanel panelValores;
        protected Toolbar toolBarValores;
        protected PButton btnConfirmarValores;
        protected PDateBox txtDataPagamento;
        protected PTextBox txtValorCapital;
        protected PTextBox txtPercentualDescontoCapital;
        protected PTextBox txtValorDescontoCapital;
        protected PTextBox txtPercentualJurosMulta;
        protected PTextBox txtValorJurosMulta;
        /// <summary>
        /// Holds the encrypted maximum interest amount behind ValorJurosMaximo.
        /// </summary>
        protected PHidden hiddenValorJurosMaximo;
        protected PTextBox txtValorTotal;
        protected PCheckBox chkGerarLancamentosSeparados;
        protected PPanel panelFormaPagamento;
        protected TableLayout tableLayout1;
        protected PPanel panelBotoes;
        protected PButton btnDuplicata;
        protected PButton btnBoleto;
        protected PButton btnDinheiro;
        protected PButton btnCartao;
        protected PButton btnCheque;
        protected PButton btnCredito;
        protected PPanel panelInfos;
        protected PPanel panelSubtotal;
        protected PLabel lblSubtotal;
        protected PButton btnVoltar;
        protected PPanel panelFormas;
        protected PLabel PLabel1;
        protected PLabel lblDinheiro;
        protected PLabel PLabel2;
        protected PLabel lblCartao;
        protected PLabel PLabel4;
        protected PLabel lblCheque;
        protected PLabel PLabel3;
        protected PLabel lblCredito;
        protected PPanel panelValorPago;
        protected PLabel lblValorPago;
        protected PPanel panelRestante;
        protected PLabel lblRestante;
        protected PPanel panelTroco;
        protected PLabel lblTroco;
        /// <summary>
        /// Host for the child payment page. UpdatePagamento clears it, and each payment-form button
        /// loads a new page into it.
        /// </summary>
        protected PPanel panelPagamento;

        #endregion Controls

        #region Properties

        public string BtnIncluirTitle { get; set; }

        public string BtnIncluirUrl { get; set; }

        public string BtnDetalharTitle { get; set; }

        public string BtnDetalharUrl { get; set; }

        public DocumentoTipoEnum DocTipo { get; set; }

        public bool IsRenegociacao { get; set; }

        public bool IsRenegociada { get; set; }

        public double Pessoa { get; set; }

        public string TabId { get; set; }

        public string GridId { get; set; }

        /// <summary>
        /// Read and written through the hidden field. btnConfirmarValores sets it true, the first
        /// request and btnVoltar set it false, and btnConfirmar refuses to conclude while it is
        /// false.
        /// </summary>
        public bool IsValoresDefinidos
        {
            get
            {
                return ConvertibleUtils.ToBoolean(this.HiddenIsValoresDefinidos.Text);
            }
            set
            {
                this.HiddenIsValoresDefinidos.Text = FormaterUtils.FormatBoolean(value);
            }
        }

        /// <summary>
        /// Parses the field text with ToDecimalPTBR and rounds to the box's CasasDecimais. The
        /// setter formats with the same number of places, so a value written and read back keeps
        /// that precision.
        /// </summary>
        public decimal ValorCapital
        {
            get
            {
                return MathUtils.RoundD(ConvertibleUtils.ToDecimalPTBR(this.txtValorCapital.Text), this.txtValorCapital.CasasDecimais);
            }
            set
            {
                this.txtValorCapital.Text = FormaterUtils.FormatNumber(value, this.txtValorCapital.CasasDecimais);
            }
        }

        /// <summary>
        /// Base for the interest percentage and for the total. For example, capital 1000.00 with
        /// discount 50.00 gives 950.00, rounded to 2 places.
        /// </summary>
        public decimal ValorCapitalComDesconto
        {
            get { return MathUtils.Round((ValorCapital) - ValorDescontoCapital, 2); }
        }

        public decimal ValorDescontoCapital
        {
            get
            {
                return MathUtils.RoundD(ConvertibleUtils.ToDecimalPTBR(this.txtValorDescontoCapital.Text), this.txtValorDescontoCapital.CasasDecimais);
            }
            set
            {
                this.txtValorDescontoCapital.Text = FormaterUtils.FormatNumber(value, this.txtValorDescontoCapital.CasasDecimais);
            }
        }

        public decimal PercentualDescontoCapital
        {
            get
            {
                return MathUtils.RoundD(ConvertibleUtils.ToDecimalPTBR(this.txtPercentualDescontoCapital.Text), this.txtPercentualDescontoCapital.CasasDecimais);
            }
            set
            {
                this.txtPercentualDescontoCapital.Text = FormaterUtils.FormatNumber(value, this.txtPercentualDescontoCapital.CasasDecimais);
            }
        }

        public decimal ValorJurosMulta
        {
            get
            {
                return MathUtils.RoundD(ConvertibleUtils.ToDecimalPTBR(this.txtValorJurosMulta.Text), this.txtValorJurosMulta.CasasDecimais);
            }
            set
            {
                this.txtValorJurosMulta.Text = FormaterUtils.FormatNumber(value, this.txtValorJurosMulta.CasasDecimais);
            }
        }

        /// <summary>
        /// Kept in the hidden field's StatelessValue in encrypted form and rounded to 2 places both
        /// ways. It is set on the first request and after a per-instalment rate change, and is
        /// passed to GravarValores and ConfirmarPagamento with the other amounts.
        /// </summary>
        public decimal ValorJurosMaximo
        {
            get
            {
                return MathUtils.Round(ConvertibleUtils.ToDecimalPTBR(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenValorJurosMaximo.StatelessValue))), 2);
            }
            set
            {
                hiddenValorJurosMaximo.StatelessValue = EncryptUtils.Encrypt(FormaterUtils.FormatNumber(value, 2));
            }
        }

        public decimal PercentualJurosMulta
        {
            get
            {
                return MathUtils.RoundD(ConvertibleUtils.ToDecimalPTBR(this.txtPercentualJurosMulta.Text), this.txtPercentualJurosMulta.CasasDecimais);
            }
            set
            {
                this.txtPercentualJurosMulta.Text = FormaterUtils.FormatNumber(value, this.txtPercentualJurosMulta.CasasDecimais);
            }
        }

        /// <summary>
        /// Total to pay as typed or calculated in the form. ValorRestante, the paid label and the
        /// ValorPago sent on conclusion are all derived from it.
        /// </summary>
        public decimal ValorTotal
        {
            get
            {
                return MathUtils.RoundD(ConvertibleUtils.ToDecimalPTBR(this.txtValorTotal.Text), this.txtValorTotal.CasasDecimais);
            }
            set
            {
                this.txtValorTotal.Text = FormaterUtils.FormatNumber(value, this.txtValorTotal.CasasDecimais);
            }
        }

        /// <summary>
        /// Reads round the backing field to 2 places; the setter stores the value unrounded.
        /// </summary>
        public decimal ValorRestante
        {
            get
            {
                return MathUtils.Round(valorRestante, 2);
            }
            set
            {
                valorRestante = value;
            }
        }

        /// <summary>
        /// When checked, btnConfirmar apportions each instalment on its own and UpdatePagamento
        /// hides the card, cheque, credit, boleto and duplicata buttons. The cash page also
        /// receives this flag as 0 or 1.
        /// </summary>
        public bool IsPagarDocumentosLancamentosSeparados
        {
            get
            {
                return this.chkGerarLancamentosSeparados.Checked;
            }
            set
            {
                this.chkGerarLancamentosSeparados.Checked = value;
            }
        }

        /// <summary>
        /// Sets the grid locking view in PreInit, after the base call and before the page's
        /// controls are initialised.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// Typed access to the master page. The cast throws if the page runs under a master of
        /// another type.
        /// </summary>
        public WMGenericBase Master
        {
            get
            {
                return (WMGenericBase)Page.Master;
            }
        }

        #endregion Properties

        #region Page Events

        /// <summary>
        /// The list's selected instalments (PrimaryKeys) start the payment on the first load; its key
        /// is kept in HiddenOperacaoPagamento and the payment read again on each post back.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            // Base loading runs first. Everything after it sits in a try block, so a failure only
            // shows a message box and leaves the page partly initialised.
            base.Page_Load(sender, e);

            try
            {
                var query = this.Request.QueryString;
                // TabId and GridId name the parent tab and grid that btnConfirmar prints to and
                // reloads. The other parameters are read on every request, because they are not
                // stored anywhere else.
                this.TabId = query["TabId"];
                this.GridId = query["GridId"];
                this.DocTipo = (DocumentoTipoEnum)ConvertibleUtils.ToInteger(query["DocTipo"]);
                this.IsRenegociacao = ConvertibleUtils.ToBoolean(query["IsRenegociacao"]);
                this.IsRenegociada = ConvertibleUtils.ToBoolean(query["IsRenegociada"]);

                // Grid and button handlers are attached on every request, since ASP.NET does not
                // keep event subscriptions between requests and direct events are dispatched only
                // after this load step.
                this.GridConsulta.PrepareGrid += this.GridConsultaFrmLoad;
                this.GridConsulta.PrepareGridFilters += this.GridConsultaPrepareGridFilters;
                this.GridConsulta.HiddenPreFilters = this.HiddenPreFilters;

                this.btnConfirmarJurosParcela.DirectClick += this.btnConfirmarJurosParcela_Click;
                this.btnConfirmarValores.DirectClick += this.btnConfirmarValores_Click;
                this.btnConfirmar.DirectClick += this.btnConfirmar_Click;
                this.btnCancelar.DirectClick += this.btnCancelar_Click;
                this.btnUpdate.DirectClick += this.btnUpdate_Click;
                this.btnVoltar.DirectClick += this.btnVoltar_Click;
                this.btnDinheiro.DirectClick += this.btnDinheiro_Click;
                this.btnCredito.DirectClick += this.btnCredito_Click;
                this.btnCartao.DirectClick += this.btnCartao_Click;
                this.btnCheque.DirectClick += this.btnCheque_Click;
                this.btnDuplicata.DirectClick += this.btnDuplicata_Click;
                this.btnBoleto.DirectClick += this.btnBoleto_Click;
                // Blur handlers keep each amount and its percentage in step, server side, whenever
                // the user leaves one of the four fields.
                this.txtValorDescontoCapital.DirectEvents.Blur.Event += this.txtValorDescontoCapital_Blur;
                this.txtPercentualDescontoCapital.DirectEvents.Blur.Event += this.txtPercentualDescontoCapital_Blur;
                this.txtValorJurosMulta.DirectEvents.Blur.Event += this.txtValorJurosMulta_Blur;
                this.txtPercentualJurosMulta.DirectEvents.Blur.Event += this.txtPercentualJurosMulta_Blur;

                // Only the first request creates the payment. Later requests must reuse the same
                // one, or every post back would open a new payment.
                if (!this.IsPostBack)
                {
                    // A missing or undecryptable PrimaryKeys value fails here and ends in the
                    // catch, so no payment is created.
                    this.primaryKeyList = EncryptUtils.Decrypt(query["PrimaryKeys"]).Split(';').Select(ConvertibleUtils.ToDouble).ToArray();
                    List<DocumentoParcelaPagarVO> parcelas = new List<DocumentoParcelaPagarVO>();
                    foreach (double id in this.primaryKeyList)
                    {
                        DocumentoParcelaPagarVO parcela = new DocumentoParcelaPagarVO();
                        // Each instalment is fetched by id with only the listed fields. Capital,
                        // due date, daily rate, situation and the contract's person are what the
                        // business calls below use.
                        parcelas.Add(EntityUtils.GetEntityByCriteria(parcela, ExpressionList.New(() => parcela.Id, () => parcela.ValorCapitalTotal, () => parcela.DataVencimento,
                            () => parcela.PercentualJurosDiario, () => parcela.Situacao.Id, () => parcela.DocumentoContratoPagar.Id, () => parcela.DocumentoContratoPagar.Pessoa.Id),
                            DetachedCriteria.New(() => parcela.Id == id)));
                    }

                    // Opens the payment for the logged-in company and user. IsRenegociada is
                    // passed through as given in the query string.
                    this.Pagamento = ContasPagarPagamentoBusiness.IniciarPagamento(parcelas, PageUtils.GetEmpresaLogada(this.Page), PageUtils.GetUsuarioLogado(this.Page), this.IsRenegociada);
                    // The key is stored encrypted so post backs can rebuild Pagamento without
                    // sending the raw id to the client.
                    this.HiddenOperacaoPagamento.Text = EncryptUtils.Encrypt(this.Pagamento.PrimaryKey);

                    this.ValorCapital = ContasPagarPagamentoBusiness.GetTotalCapital(parcelas);
                    // Interest starts at its computed amount, which is also saved as the maximum.
                    // For example, capital 1000.00 with interest 30.00 gives a total of 1030.00
                    // and an interest percentage of 3.
                    this.ValorJurosMaximo = this.ValorJurosMulta = ContasPagarPagamentoBusiness.GetJurosMulta(parcelas);
                    this.ValorTotal = this.ValorCapital + this.ValorJurosMulta;
                    this.CalcularPercentualJurosMulta();
                    this.txtDataPagamento.SetTextValue(DateTime.Now);
                    // Values start unconfirmed, so the user has to press btnConfirmarValores
                    // before concluding.
                    this.IsValoresDefinidos = false;
                }
                else
                {
                    // On post backs the payment is read again by its decrypted key. Fields typed
                    // since then come from the form controls, not from this entity.
                    this.Pagamento = EntityUtils.GetEntityByKeys(new DocumentoPagamentoVO(), EncryptUtils.Decrypt(this.HiddenOperacaoPagamento.Text));
                }

                // Recomputed on every request from the form total and what has been recorded so
                // far. For example, total 1030.00 with 400.00 recorded leaves 630.00.
                this.ValorRestante = this.ValorTotal - ContasPagarPagamentoBusiness.GetTotalLancado(this.Pagamento);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Restricts the grid to rows of this payment's operation and company, so only the
        /// instalments in this payment are listed.
        /// </summary>
        private void GridConsultaPrepareGridFilters()
        {
            DocumentoPagamentoParcelaVO parcela = new DocumentoPagamentoParcelaVO();
            this.GridConsulta.AddPreFilter(() => parcela.DocumentoPagamento.Operacao.Id, this.Pagamento.Operacao.Id, true);
            this.GridConsulta.AddPreFilter(() => parcela.DocumentoPagamento.Operacao.Empresa.Id, this.Pagamento.Operacao.Empresa.Id, true);
        }

        /// <summary>
        /// Opens the daily-rate editor for one grid row. It reads the row key from the PrimaryKey
        /// extra parameter, loads the row with its rate and operation ids, and rejects rows that
        /// belong to another payment. It then keeps the key in GridConsultaHiddenPrimaryKey for
        /// btnConfirmarJurosParcela_Click and shows the window holding the current rate.
        /// </summary>
        private void menuAlterarJuros_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                string primaryKey = e.ExtraParams["PrimaryKey"];

                DocumentoPagamentoParcelaVO pagamentoParcela = new DocumentoPagamentoParcelaVO();

                pagamentoParcela = EntityUtils.GetEntityByCriteria<DocumentoPagamentoParcelaVO>(pagamentoParcela, ExpressionList.New(
                    () => pagamentoParcela.DocumentoParcelaPagar.PercentualJurosDiario,
                    () => pagamentoParcela.DocumentoPagamento.Operacao.Id,
                    () => pagamentoParcela.DocumentoPagamento.Operacao.Empresa.Id
                    ), DetachedCriteria.NewFromKeys<DocumentoPagamentoParcelaVO>(pagamentoParcela, primaryKey));

                this.ValidarParcelaPagamento(pagamentoParcela);

                this.GridConsultaHiddenPrimaryKey.Value = primaryKey;
                this.txtPercentualJurosParcela.SetTextValue(pagamentoParcela.DocumentoParcelaPagar.PercentualJurosDiario);

                this.windowJurosParcela.Show();
                this.txtPercentualJurosParcela.Focus();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Saves a new daily rate for the row chosen in the interest window, then rewrites the
        /// payment values and refreshes the form amounts from the rows that GravarValores returns.
        /// </summary>
        private void btnConfirmarJurosParcela_Click(object sender, DirectEventArgs e)
        {
            try
            {
                decimal percentualJurosDiario = this.txtPercentualJurosParcela.GetDecimalValue();

                // Zero is accepted, so the rate can be cleared; only negative rates are rejected.
                if (percentualJurosDiario < 0)
                    throw new Exception("Percentual de juros inválido.");

                DocumentoPagamentoParcelaVO pagamentoParcela = new DocumentoPagamentoParcelaVO();

                // The row is reloaded from the key stored in the hidden field, because that value
                // came back from the client and has to be checked again against this payment.
                pagamentoParcela = EntityUtils.GetEntityByCriteria<DocumentoPagamentoParcelaVO>(pagamentoParcela, ExpressionList.New(
                    () => pagamentoParcela.DocumentoParcelaPagar.Id,
                    () => pagamentoParcela.DocumentoPagamento.Operacao.Id,
                    () => pagamentoParcela.DocumentoPagamento.Operacao.Empresa.Id
                    ), DetachedCriteria.NewFromKeys<DocumentoPagamentoParcelaVO>(pagamentoParcela, FormaterUtils.FormatString(this.GridConsultaHiddenPrimaryKey.Value)));

                this.ValidarParcelaPagamento(pagamentoParcela);

                pagamentoParcela.DocumentoParcelaPagar.PercentualJurosDiario = percentualJurosDiario;

                // Only PercentualJurosDiario is written, so the other fields of the instalment are
                // left as they are.
                EntityUtils.SaveSingleOperation(pagamentoParcela.DocumentoParcelaPagar, () =>
                    pagamentoParcela.DocumentoParcelaPagar.PercentualJurosDiario);


                // ValorPago is 0, since this only recalculates the values and nothing is being
                // paid here.
                ConfirmarPagamentoArgs args = new ConfirmarPagamentoArgs();
                args.Usuario = PageUtils.GetUsuarioLogado(this.Page);
                args.Pagamento = this.Pagamento;
                args.DocTipo = this.DocTipo;
                args.ValorCapital = this.ValorCapital;
                args.ValorTotal = this.ValorTotal;
                args.ValorRestante = this.ValorRestante;
                args.ValorPago = 0;
                args.ValorDescontoCapital = this.ValorDescontoCapital;
                args.PercentualDescontoCapital = this.PercentualDescontoCapital;
                args.ValorJuros = this.ValorJurosMulta;
                args.PercentualJuros = this.PercentualJurosMulta;
                args.ValorJurosMaximo = this.ValorJurosMaximo;
                IList<DocumentoPagamentoParcelaVO> parcelaPagamentoList = ContasPagarPagamentoBusiness.GravarValores(args);

                // Capital, maximum interest and interest are rebuilt from the instalments as
                // updated by GravarValores. This drops any interest amount typed by hand in favour
                // of the newly computed one.
                List<DocumentoParcelaPagarVO> listParcela = parcelaPagamentoList.Select(x => x.DocumentoParcelaPagar).ToList();
                this.ValorCapital = ContasPagarPagamentoBusiness.GetTotalCapital(listParcela);
                this.ValorJurosMaximo = ContasPagarPagamentoBusiness.GetJurosMulta(listParcela);
                this.ValorJurosMulta = ContasPagarPagamentoBusiness.GetJurosMulta(listParcela);
                // Unlike the first request, this total subtracts the discount. For example,
                // capital 1000.00, discount 50.00 and interest 20.00 give 970.00.
                this.ValorTotal = (this.ValorCapital - this.ValorDescontoCapital) + this.ValorJurosMulta;

                this.CalcularPercentualJurosMulta();

                // The grid reloads so the row shows the new rate and interest.
                this.GridConsulta.Reload();
                this.windowJurosParcela.Hide();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Throws unless the row exists, is linked to a payment, operation and company, and has the
        /// same operation and company ids as this payment. The null tests come first, so later
        /// tests never dereference a missing link.
        /// </summary>
        private void ValidarParcelaPagamento(DocumentoPagamentoParcelaVO pagamentoParcela)
        {
            if (pagamentoParcela == null || pagamentoParcela.DocumentoPagamento == null || pagamentoParcela.DocumentoPagamento.Operacao == null
                || pagamentoParcela.DocumentoPagamento.Operacao.Empresa == null
                || pagamentoParcela.DocumentoPagamento.Operacao.Id != this.Pagamento.Operacao.Id
                || pagamentoParcela.DocumentoPagamento.Operacao.Empresa.Id != this.Pagamento.Operacao.Empresa.Id)
                throw new Exception("Parcela não pertence a este pagamento.");
        }

        /// <summary>
        /// Confirms the amounts typed in the values panel. UpdatePagamento runs first, so the view
        /// switches to the payment-form panel even if a later step throws.
        /// </summary>
        private void btnConfirmarValores_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.UpdatePagamento();

                DateTime? dataPagamento = this.txtDataPagamento.GetDateTime();
                // An empty date field skips this block. The date is then saved only if the user's
                // financial preference allows changing it, and only that one field is written.
                if (dataPagamento != null)
                {
                    UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                    var recebimento = this.Pagamento;

                    if (PreferenciaUsuarioFinanceiroBusiness.IsAlterarDataRecebimento(PageUtils.GetEmpresaLogada(this.Page), usuario))
                    {
                        recebimento.DataPagamento = ConvertibleUtils.ToDateTime(dataPagamento);

                        EntityUtils.SaveSingleOperation(recebimento, () => recebimento.DataPagamento);
                    }
                }

                // Passes the form's current capital, discount, interest and remaining values to
                // GravarValores, with ValorPago at 0.
                ConfirmarPagamentoArgs args = new ConfirmarPagamentoArgs();
                args.Usuario = PageUtils.GetUsuarioLogado(this.Page);
                args.Pagamento = this.Pagamento;
                args.DocTipo = this.DocTipo;
                args.ValorCapital = this.ValorCapital;
                args.ValorTotal = this.ValorTotal;
                args.ValorRestante = this.ValorRestante;
                args.ValorPago = 0;
                args.ValorDescontoCapital = this.ValorDescontoCapital;
                args.PercentualDescontoCapital = this.PercentualDescontoCapital;
                args.ValorJuros = this.ValorJurosMulta;
                args.PercentualJuros = this.PercentualJurosMulta;
                args.ValorJurosMaximo = this.ValorJurosMaximo;
                ContasPagarPagamentoBusiness.GravarValores(args);

                // Set only after GravarValores returns, so if it fails, concluding stays blocked.
                this.IsValoresDefinidos = true;

                this.GridConsulta.Reload();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Concludes the payment once the values are confirmed and the checks pass.
        /// </summary>
        private void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (!this.IsValoresDefinidos)
                {
                    ControlUtils.ShowMessageBox("É necessário definir os valores antes da conclusão.");
                    return;
                }

                // These guards repeat the blur-handler limits, because a value can reach here
                // without its blur event having run.
                if (ValorDescontoCapital > ValorCapital)
                {
                    ControlUtils.ShowMessageBox("O valor de desconto não pode ser maior que o valor capital.");
                    return;
                }

                if (PercentualDescontoCapital > 100)
                {
                    ControlUtils.ShowMessageBox("O percentual de desconto não pode ser maior que 100%.");
                    return;
                }

                DocumentoPagamentoParcelaVO pagamentoParcelaVO = new DocumentoPagamentoParcelaVO();

                // Counts this operation's instalments that already show a liquidated amount and a
                // liquidated situation. Any such instalment stops the conclusion through the outer
                // catch.
                var qtdParcelas = EntityUtils.Count<DocumentoPagamentoParcelaVO>(pagamentoParcelaVO, ExpressionList.New(
                       () => pagamentoParcelaVO.DocumentoParcelaPagar.Id), DetachedCriteria.New(
                       () => pagamentoParcelaVO.DocumentoPagamento.Operacao.Id == this.Pagamento.Operacao.Id,
                       () => pagamentoParcelaVO.DocumentoPagamento.Operacao.Empresa.Id == this.Pagamento.Operacao.Empresa.Id,
                       () => pagamentoParcelaVO.DocumentoParcelaPagar.ValorLiquidado > 0,
                       () => pagamentoParcelaVO.DocumentoParcelaPagar.Situacao.Liquidado == true));

                if (qtdParcelas > 0)
                    throw new Exception("É necessário que todas as parcelas envolvidas no pagamento estejam abertas.");

                #region SALVA NO BANCO

                // Capital is re-read from the database and the total recomputed before the amount
                // paid is derived from it.
                CalcularValoresTotais();

                // ValorRestante still holds the figure computed in Page_Load. For example, total
                // 1030.00 with nothing remaining gives a paid amount of 1030.00.
                decimal ValorPago = this.ValorTotal - this.ValorRestante;

                #region CONSULTAS NO BANCO

                // Every write from here to the commit goes through this one entity manager. Any
                // exception rolls all of them back and is rethrown to the outer catch, which shows
                // its message.
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                        // Passes IsRenegociacao only here, on top of the amounts sent to
                        // GravarValores elsewhere.
                        ContasPagarPagamentoBusiness.ConfirmarPagamento(em, new ConfirmarPagamentoArgs
                        {
                            Usuario = usuario,
                            Pagamento = this.Pagamento,
                            DocTipo = this.DocTipo,
                            ValorCapital = this.ValorCapital,
                            ValorTotal = this.ValorTotal,
                            ValorRestante = this.ValorRestante,
                            ValorPago = ValorPago,
                            ValorDescontoCapital = this.ValorDescontoCapital,
                            PercentualDescontoCapital = this.PercentualDescontoCapital,
                            ValorJuros = this.ValorJurosMulta,
                            PercentualJuros = this.PercentualJurosMulta,
                            ValorJurosMaximo = this.ValorJurosMaximo,
                            IsRenegociacao = this.IsRenegociacao
                        });

                        // The payment is persisted after ConfirmarPagamento, on the same
                        // transaction.
                        ContasPagarPagamentoBusiness.PersistPagamento(em, this.Pagamento);

                        DocumentoPagamentoParcelaVO documentoPagamentoParcelaVO = new DocumentoPagamentoParcelaVO();

                        // Loads every row of this operation with the fields the apportionment
                        // needs: the instalment's financial record and company, its cost centre,
                        // capital, liquidated amount, and the interest paid on the row.
                        IList<DocumentoPagamentoParcelaVO> documentoPagamentoParcelaList =
                            em.GetAllList<DocumentoPagamentoParcelaVO>(documentoPagamentoParcelaVO, ExpressionList.New(
                              () => documentoPagamentoParcelaVO.DocumentoParcelaPagar.RegistroFinanceiro.Id,
                              () => documentoPagamentoParcelaVO.DocumentoParcelaPagar.RegistroFinanceiro.Empresa.Id,
                              () => documentoPagamentoParcelaVO.DocumentoParcelaPagar.CentroCusto.Id,
                              () => documentoPagamentoParcelaVO.DocumentoParcelaPagar.ValorCapitalTotal,
                              () => documentoPagamentoParcelaVO.DocumentoParcelaPagar.ValorLiquidado,
                              () => documentoPagamentoParcelaVO.ValorJurosPago
                              ), DetachedCriteria.New(
                              () => documentoPagamentoParcelaVO.DocumentoPagamento.Operacao.Id == this.Pagamento.Operacao.Id,
                              () => documentoPagamentoParcelaVO.DocumentoPagamento.Operacao.Empresa.Id == this.Pagamento.Operacao.Empresa.Id
                              ));

                        // In separate mode each instalment is apportioned on its own. New lists
                        // are built on every pass, so one instalment's interest entry and records
                        // are not carried into the next.
                        if (this.IsPagarDocumentosLancamentosSeparados)
                        {
                            foreach (DocumentoPagamentoParcelaVO pagamentoParcela in documentoPagamentoParcelaList)
                            {
                                List<CentroCustoRateioVO> centroCustoRateioOrigemList = new List<CentroCustoRateioVO>();
                                List<IRegistroFinanceiro> registroFinanceiroOrigemList = new List<IRegistroFinanceiro>();

                                registroFinanceiroOrigemList.Add(pagamentoParcela.DocumentoParcelaPagar);

                                // Only rows with interest paid get an entry for the company's
                                // interest cost centre.
                                if (pagamentoParcela.ValorJurosPago > 0)
                                {
                                    AddCentroCustoRateioJuros(centroCustoRateioOrigemList, pagamentoParcela.ValorJurosPago);
                                }

                                // The generated records come from this instalment's own financial
                                // record, and the amount apportioned is its ValorLiquidado.
                                var registroFinanceiroGeradoList = ContasPagarPagamentoBusiness.GetRegistroFinanceiroGeradoIndividual(em, pagamentoParcela.DocumentoParcelaPagar.RegistroFinanceiro, this.Pagamento);

                                GerarRateio(em, usuario, registroFinanceiroOrigemList, centroCustoRateioOrigemList, registroFinanceiroGeradoList,
                                    pagamentoParcela.DocumentoParcelaPagar.ValorLiquidado);
                            }
                        }
                        else
                        {
                            // In combined mode every instalment is an origin for a single
                            // apportionment.
                            List<CentroCustoRateioVO> centroCustoRateioOrigemList = new List<CentroCustoRateioVO>();
                            List<IRegistroFinanceiro> registroFinanceiroOrigemList = new List<IRegistroFinanceiro>();

                            foreach (var pagamentoParcela in documentoPagamentoParcelaList)
                            {
                                registroFinanceiroOrigemList.Add(pagamentoParcela.DocumentoParcelaPagar);
                            }

                            // Here the interest comes from the form's ValorJurosMulta rather than
                            // from each row's ValorJurosPago.
                            if (ValorJurosMulta > 0)
                            {
                                AddCentroCustoRateioJuros(centroCustoRateioOrigemList, ValorJurosMulta);
                            }

                            var registroFinanceiroGeradoList = ContasPagarPagamentoBusiness.GetRegistroFinanceiroGeradoList(em, this.Pagamento);
                            // The whole paid amount is spread over all records generated for the
                            // payment.
                            GerarRateio(em, usuario, registroFinanceiroOrigemList, centroCustoRateioOrigemList, registroFinanceiroGeradoList, ValorPago);
                        }

                        // The commit runs only after every apportionment has succeeded. The
                        // messages, printing and closing below run only after it.
                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                #endregion CONSULTAS NO BANCO

                if (!this.IsRenegociada)
                    ControlUtils.ShowMessageBox(string.Format("Pagamento concluído com sucesso!"));
                else
                    ControlUtils.ShowMessageBox(string.Format("Renegociação concluída com sucesso!"));

                // Prints the receipt into the parent tab named by TabId.
                ContasPagarReportUtils.PrintContasPagarReciboTab(this.Page, "parent." + this.TabId, this.Pagamento);

                // Clears the selection in the parent list and reloads it, so the paid instalments
                // no longer show as selected.
                ControlUtils.Call(ExtHelper.ClearSelections("parent." + this.GridId));
                ControlUtils.Call(ExtHelper.ReloadGrid("parent." + this.GridId));

                // Closes the container that hosts this page.
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());

                #endregion SALVA NO BANCO
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Adds an entry for the company's interest cost centre, taken from the company's financial
        /// preferences. If that centre is not set it throws, and inside btnConfirmar's transaction
        /// this rolls the whole conclusion back.
        /// </summary>
        private void AddCentroCustoRateioJuros(List<CentroCustoRateioVO> centroCustoRateioOrigemList, decimal valor)
        {
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
            FinanceiroCentroCustoVO centroCustoJuros = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoJuros(empresa);

            if (centroCustoJuros == null)
                throw new Exception("Parâmetro Centro de Custo do Juros não está configurado na Preferência do Contas à Pagar.");

            CentroCustoRateioVO centroCustoRateioJuros = new CentroCustoRateioVO();
            centroCustoRateioJuros.CentroCusto = centroCustoJuros;
            centroCustoRateioJuros.Valor = valor;

            centroCustoRateioOrigemList.Add(centroCustoRateioJuros);
        }

        /// <summary>
        /// Completes the origin list and apportions valorRecebido over the generated records.
        /// </summary>
        private void GerarRateio(IEntityManager em, UsuarioVO usuario, List<IRegistroFinanceiro> registroFinanceiroOrigemList, List<CentroCustoRateioVO> centroCustoRateioOrigemList,
            List<IRegistroFinanceiro> registroFinanceiroGeradoList, decimal valorRecebido)
        {
            #region Parcelas selecionados
            // The instalments' own cost-centre entries are appended after any interest entry
            // already in the list.
            List<CentroCustoRateioVO> rateioOrigemParcelaList =
                CentroCustoRateioBusiness.GetCentroCustoRateioOrigemList(em, registroFinanceiroOrigemList);

            centroCustoRateioOrigemList.AddRange(rateioOrigemParcelaList);
            #endregion

            CentroCustoRateioBusiness.GerarRateio(em, usuario, centroCustoRateioOrigemList, registroFinanceiroGeradoList, valorRecebido);
        }

        private void btnCancelar_Click(object sender, DirectEventArgs e)
        {
            CancelarPagamento();
        }

        /// <summary>
        /// Deletes the payment, shows a message matching IsRenegociada and closes the host
        /// container. It has no try/catch, so a failed deletion is left to the caller.
        /// </summary>
        private void CancelarPagamento()
        {
            ContasPagarPagamentoBusiness.ExcluirPagamento(this.Pagamento);

            if (!IsRenegociada)
                ControlUtils.ShowMessageBox(string.Format("Pagamento cancelado."));
            else
                ControlUtils.ShowMessageBox(string.Format("Renegociação cancelada."));

            ControlUtils.Call(ControlUtils.GetDestroyParentControl());
        }

        private void btnUpdate_Click(object sender, DirectEventArgs e)
        {
            this.UpdatePagamento();
        }

        /// <summary>
        /// Shows the payment-form panel with the current totals, and decides which payment-form
        /// buttons are visible.
        /// </summary>
        private void UpdatePagamento()
        {
            // Clears any child payment page still loaded from an earlier step.
            this.panelPagamento.ClearContent();
            this.panelAcoes.ActiveIndex = 1;

            // The button panel is hidden once nothing remains to pay, and this method never shows
            // it again.
            if (ValorRestante <= 0)
            {
                this.panelBotoes.Hide();
            }

            // Each label shows what has been recorded so far for one payment form, as read through
            // the business layer.
            this.lblDinheiro.Text = FormaterUtils.FormatDecimal(ContasPagarPagamentoBusiness.GetTotalLancadoDinheiro(this.Pagamento));
            this.lblCartao.Text = FormaterUtils.FormatDecimal(ContasPagarPagamentoBusiness.GetTotalLancadoCartao(this.Pagamento));
            this.lblCheque.Text = FormaterUtils.FormatDecimal(ContasPagarPagamentoBusiness.GetTotalLancadoCheque(this.Pagamento));
            this.lblCredito.Text = FormaterUtils.FormatDecimal(ContasPagarPagamentoBusiness.GetTotalLancadoCredito(this.Pagamento));

            this.lblSubtotal.Text = FormaterUtils.FormatDecimal(this.ValorTotal);

            // Paid equals total minus remaining. For example, 1030.00 − 630.00 shows 400.00.
            this.lblValorPago.Text = FormaterUtils.FormatDecimal(this.ValorTotal - this.ValorRestante);
            this.lblRestante.Text = FormaterUtils.FormatDecimal(this.ValorRestante);
            this.lblTroco.Text = FormaterUtils.FormatDecimal(ContasPagarPagamentoBusiness.GetTotalTrocoDinheiro(this.Pagamento));

            // Chooses the visible buttons by document type. Renegotiated duplicatas allow only
            // duplicata, and renegotiated boletos allow boleto and cash. Other cases use cash,
            // cheque or card, and a DocTipo not listed leaves visibility unchanged.
            switch (DocTipo)
            {
                case DocumentoTipoEnum.Duplicata:
                    if (IsRenegociada)
                    {
                        this.btnDuplicata.Show();

                        this.btnBoleto.Hide();
                        this.btnCheque.Hide();
                        this.btnDinheiro.Hide();
                        this.btnCartao.Hide();
                    }
                    else
                    {
                        this.btnDinheiro.Show();
                        this.btnCheque.Show();
                        this.btnCartao.Show();

                        this.btnDuplicata.Hide();
                        this.btnBoleto.Hide();
                    }
                    break;
                case DocumentoTipoEnum.Boleto:
                    if (IsRenegociada)
                    {
                        this.btnBoleto.Show();

                        this.btnCheque.Hide();
                        this.btnDinheiro.Show();
                        this.btnCartao.Hide();
                        this.btnDuplicata.Hide();
                    }
                    else
                    {
                        this.btnDinheiro.Show();
                        this.btnCheque.Show();
                        this.btnCartao.Show();
                        this.btnDuplicata.Hide();
                        this.btnBoleto.Hide();
                    }
                    break;
                case DocumentoTipoEnum.Cheque:
                    this.btnDinheiro.Show();
                    this.btnCartao.Show();

                    this.btnDuplicata.Hide();
                    this.btnBoleto.Hide();
                    this.btnCheque.Hide();
                    break;

                case DocumentoTipoEnum.DevolucaoCredito:
                    this.btnDinheiro.Show();

                    this.btnDuplicata.Hide();
                    this.btnBoleto.Hide();
                    this.btnCartao.Hide();
                    this.btnCheque.Hide();
                    this.btnCredito.Hide();
                    break;
            }

            // The credit button depends on the supplier's credit balance: it is shown only when
            // that balance is positive. With no person, or for DevolucaoCredito, its visibility is
            // left as the switch set it.
            if (Pagamento.Pessoa != null && DocTipo != DocumentoTipoEnum.DevolucaoCredito)
            {
                decimal ValorCredito = CreditoFornecedorBusiness.GetSaldo(null, Pagamento.Pessoa);

                if (ValorCredito > 0)
                    this.btnCredito.Show();
                else
                    this.btnCredito.Hide();
            }

            // Separate mode runs last, so it overrides the earlier choices and leaves at most the
            // cash button visible.
            if (IsPagarDocumentosLancamentosSeparados)
            {
                this.btnCartao.Hide();
                this.btnCheque.Hide();
                this.btnCredito.Hide();
                this.btnBoleto.Hide();
                this.btnDuplicata.Hide();
            }
        }

        /// <summary>
        /// Discount from percentage over the undiscounted capital. For example, 5% of 1000.00 gives
        /// 50.00, rounded to 2 places.
        /// </summary>
        private void CalcularValorDescontoCapital()
        {
            ValorDescontoCapital = MathUtils.Round((PercentualDescontoCapital / 100) * ValorCapital, 2);
        }

        /// <summary>
        /// Inverse of the above, kept to 5 decimal places. For example, 50.00 × 100 = 5000.00, and
        /// 5000.00 / 1000.00 gives 5.
        /// </summary>
        private void CalcularPercentualDescontoCapital()
        {
            PercentualDescontoCapital = MathUtils.RoundD(MathUtils.Round(ValorDescontoCapital * 100, 2) / ValorCapital, 5);
        }

        /// <summary>
        /// Interest from percentage over the discounted capital. For example, 3% of 950.00 gives
        /// 28.50. A zero base gives zero interest.
        /// </summary>
        private void CalcularValorJurosMulta()
        {
            if (this.ValorCapitalComDesconto != 0)
                this.ValorJurosMulta = MathUtils.Round((this.PercentualJurosMulta / 100) * ValorCapitalComDesconto, 2);
            else
                this.ValorJurosMulta = 0;
        }

        /// <summary>
        /// Inverse of the above. For example, 28.50 × 100 = 2850, and 2850 / 950.00 gives 3. A zero
        /// base sets the percentage to 0 instead of dividing.
        /// </summary>
        private void CalcularPercentualJurosMulta()
        {
            if (this.ValorCapitalComDesconto != 0)
                this.PercentualJurosMulta = MathUtils.RoundD(MathUtils.Round(this.ValorJurosMulta * 100, 2) / ValorCapitalComDesconto, 5);
            else
                this.PercentualJurosMulta = 0;
        }

        /// <summary>
        /// A discount above capital is clamped to the capital. In that branch the percentages and
        /// totals are not recalculated.
        /// </summary>
        private void txtValorDescontoCapital_Blur(object sender, DirectEventArgs e)
        {
            if (ValorDescontoCapital > ValorCapital)
                ValorDescontoCapital = ValorCapital;
            else
            {
                // The interest percentage is recomputed too, since its base, the discounted
                // capital, has changed, while the interest amount stays as it was.
                CalcularPercentualDescontoCapital();
                CalcularPercentualJurosMulta();
                CalcularValoresTotais();
            }
        }

        private void txtPercentualDescontoCapital_Blur(object sender, DirectEventArgs e)
        {
            // A percentage over 100 is reset to 0, and in that branch nothing else is
            // recalculated.
            if (PercentualDescontoCapital > 100)
                PercentualDescontoCapital = 0;
            else
            {
                CalcularValorDescontoCapital();
                CalcularPercentualJurosMulta();
                CalcularValoresTotais();
            }
        }

        /// <summary>
        /// An edited interest amount keeps its value, and its percentage and the total follow it.
        /// </summary>
        private void txtValorJurosMulta_Blur(object sender, DirectEventArgs e)
        {
            CalcularPercentualJurosMulta();
            CalcularValoresTotais();
        }

        /// <summary>
        /// An edited interest percentage sets the amount, and the total follows it.
        /// </summary>
        private void txtPercentualJurosMulta_Blur(object sender, DirectEventArgs e)
        {
            CalcularValorJurosMulta();
            CalcularValoresTotais();
        }

        /// <summary>
        /// Reloads the capital of every instalment in this operation from the database, then sets
        /// the total to discounted capital plus interest. For example, 1000.00 − 50.00 + 28.50
        /// gives 978.50. The interest amount is not recomputed here.
        /// </summary>
        private void CalcularValoresTotais()
        {
            DocumentoPagamentoParcelaVO parcela = new DocumentoPagamentoParcelaVO();

            var list = EntityUtils.GetAll<DocumentoPagamentoParcelaVO>(parcela, ExpressionList.New(
                () => parcela.DocumentoParcelaPagar.ValorCapitalTotal,
                () => parcela.DocumentoParcelaPagar.ValorRestante
                ), DetachedCriteria.New(
                () => parcela.DocumentoPagamento.Operacao.Id == this.Pagamento.Operacao.Id,
                () => parcela.DocumentoPagamento.Operacao.Empresa.Id == this.Pagamento.Operacao.Empresa.Id
                )).Select(x => x.DocumentoParcelaPagar);

            ValorCapital = ContasPagarPagamentoBusiness.GetTotalCapital(list.ToList());

            ValorTotal = this.ValorCapitalComDesconto + this.ValorJurosMulta;
        }

        /// <summary>
        /// Loads the cash page into panelPagamento. The handler stops with a message when nothing
        /// remains to pay.
        /// </summary>
        private void btnDinheiro_Click(object sender, DirectEventArgs e)
        {
            if (ValorRestante <= 0)
                ControlUtils.ShowMessageBox("Não há valores restantes.");
            else
            {
                // The page is looked up by its path in Repository.Paginas, which also supplies its
                // PageId.
                PageVO page = Repository.Paginas["~/Operacoes/Financeiro/ContasPagar/FrmPagamentoDinheiro.aspx"];

                // With no person, a null argument is formatted as an empty string, so Pessoa goes
                // out empty.
                string encryptedPessoa = null;
                if (Pagamento.Pessoa != null)
                    encryptedPessoa = EncryptUtils.Encrypt(Pagamento.Pessoa.PrimaryKey);

                this.panelAcoes.ActiveIndex = 2;
                // The remaining amount is sent twice, encrypted, as ValorMaximo and
                // ValorPrePreenchido. The separate-mode flag goes out unencrypted as 0 or 1.
                this.panelPagamento.LoadContent(new LoadConfig(ControlUtils.ResolveUrl(Page, page.Url,
                    string.Format(QueryStringPagamento + "&PageId={6}&IsPagarDocumentosLancamentosSeparados={7}", "true", EncryptUtils.Encrypt(Pagamento.PrimaryKey),
                    EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), encryptedPessoa, EncryptUtils.Encrypt(this.btnUpdate.ClientID), EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), page.Id, FormaterUtils.FormatInteger(ConvertibleUtils.ToInteger(this.IsPagarDocumentosLancamentosSeparados)))),
                    LoadMode.Merge, true
                ) { ShowMask = true });
            }
        }

        /// <summary>
        /// Loads the credit page the same way as the cash page, but without the separate-mode flag.
        /// </summary>
        private void btnCredito_Click(object sender, DirectEventArgs e)
        {
            if (ValorRestante <= 0)
                ControlUtils.ShowMessageBox("Não há valores restantes.");
            else
            {
                PageVO page = Repository.Paginas["~/Operacoes/Financeiro/ContasPagar/FrmPagamentoCredito.aspx"];

                string encryptedPessoa = null;
                if (Pagamento.Pessoa != null)
                    encryptedPessoa = EncryptUtils.Encrypt(Pagamento.Pessoa.PrimaryKey);

                this.panelAcoes.ActiveIndex = 2;
                this.panelPagamento.LoadContent(new LoadConfig(ControlUtils.ResolveUrl(Page, page.Url,
                    string.Format(QueryStringPagamento + "&PageId={6}", "true", EncryptUtils.Encrypt(Pagamento.PrimaryKey),
                    EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), encryptedPessoa, EncryptUtils.Encrypt(this.btnUpdate.ClientID), EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), page.Id)),
                    LoadMode.Merge, true
                ) { ShowMask = true });
            }
        }

        /// <summary>
        /// Loads the card page from a fixed path, with no PageId. Slot {1} carries the operation's
        /// key here instead of the payment's.
        /// </summary>
        private void btnCartao_Click(object sender, DirectEventArgs e)
        {
            if (ValorRestante <= 0)
                ControlUtils.ShowMessageBox("Não há valores restantes.");
            else
            {
                string encryptedPessoa = null;
                if (Pagamento.Pessoa != null)
                    encryptedPessoa = EncryptUtils.Encrypt(Pagamento.Pessoa.PrimaryKey);

                this.panelAcoes.ActiveIndex = 2;
                this.panelPagamento.LoadContent(new LoadConfig(ControlUtils.ResolveUrl(Page, "~/Operacoes/Financeiro/ContasPagar/Cartao/FrmInserirCartoes.aspx",
                    string.Format(QueryStringPagamento, "true", EncryptUtils.Encrypt(Pagamento.Operacao.PrimaryKey),
                    EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), encryptedPessoa, EncryptUtils.Encrypt(this.btnUpdate.ClientID), EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)))),
                    LoadMode.Merge, true
                ) { ShowMask = true });
            }
        }

        /// <summary>
        /// Loads the cheque page. It builds the same parameters as the card handler, also with the
        /// operation's key.
        /// </summary>
        private void btnCheque_Click(object sender, DirectEventArgs e)
        {
            if (ValorRestante <= 0)
                ControlUtils.ShowMessageBox("Não há valores restantes.");
            else
            {
                string encryptedPessoa = null;
                if (Pagamento.Pessoa != null)
                    encryptedPessoa = EncryptUtils.Encrypt(Pagamento.Pessoa.PrimaryKey);

                this.panelAcoes.ActiveIndex = 2;
                this.panelPagamento.LoadContent(new LoadConfig(ControlUtils.ResolveUrl(Page, "~/Operacoes/Financeiro/ContasPagar/Cheque/FrmInserirCheques.aspx",
                    string.Format(QueryStringPagamento, "true", EncryptUtils.Encrypt(Pagamento.Operacao.PrimaryKey),
                    EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), encryptedPessoa, EncryptUtils.Encrypt(this.btnUpdate.ClientID), EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)))),
                    LoadMode.Merge, true
                ) { ShowMask = true });
            }
        }

        /// <summary>
        /// Loads the duplicata page. IsRenegociada is appended as plain text, not encrypted.
        /// </summary>
        private void btnDuplicata_Click(object sender, DirectEventArgs e)
        {
            if (ValorRestante <= 0)
                ControlUtils.ShowMessageBox("Não há valores restantes.");
            else
            {
                string encryptedPessoa = null;
                if (Pagamento.Pessoa != null)
                    encryptedPessoa = EncryptUtils.Encrypt(Pagamento.Pessoa.PrimaryKey);

                this.panelAcoes.ActiveIndex = 2;
                this.panelPagamento.LoadContent(new LoadConfig(ControlUtils.ResolveUrl(Page, "~/Operacoes/Financeiro/ContasPagar/Duplicata/FrmInserirDuplicatas.aspx",
                    string.Format(QueryStringPagamento + "&IsRenegociada={6}", "true", EncryptUtils.Encrypt(Pagamento.Operacao.PrimaryKey),
                    EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), encryptedPessoa, EncryptUtils.Encrypt(this.btnUpdate.ClientID), EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), IsRenegociada)),
                    LoadMode.Merge, true
                ) { ShowMask = true });
            }
        }

        /// <summary>
        /// Loads the boleto page. It builds the same parameters as the duplicata handler, including
        /// the plain IsRenegociada.
        /// </summary>
        private void btnBoleto_Click(object sender, DirectEventArgs e)
        {
            if (ValorRestante <= 0)
                ControlUtils.ShowMessageBox("Não há valores restantes.");
            else
            {
                string encryptedPessoa = null;
                if (Pagamento.Pessoa != null)
                    encryptedPessoa = EncryptUtils.Encrypt(Pagamento.Pessoa.PrimaryKey);

                this.panelAcoes.ActiveIndex = 2;
                this.panelPagamento.LoadContent(new LoadConfig(ControlUtils.ResolveUrl(Page, "~/Operacoes/Financeiro/ContasPagar/Boleto/FrmInserirBoletos.aspx", string.Format(QueryStringPagamento + "&IsRenegociada={6}", "true", EncryptUtils.Encrypt(Pagamento.Operacao.PrimaryKey),
                    EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), encryptedPessoa, EncryptUtils.Encrypt(this.btnUpdate.ClientID), EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), IsRenegociada)),
                    LoadMode.Merge, true
                ) { ShowMask = true });
            }
        }

        /// <summary>
        /// Going back to edit the values is allowed only while nothing has been recorded, that is
        /// while remaining equals total. It also clears the confirmation, so the values must be
        /// confirmed again before concluding.
        /// </summary>
        private void btnVoltar_Click(object sender, DirectEventArgs e)
        {
            if (ValorRestante == ValorTotal)
            {
                IsValoresDefinidos = false;

                this.panelAcoes.ActiveIndex = 0;
            }
            else
            {
                ControlUtils.ShowMessageBox("Não é possível redefinir valores após lançamentos, primeiramente cancele a operação.");
            }
        }

        #endregion Page Events

        #region Custom_Events

        /// <summary>
        /// Builds the grid's columns against a fresh DocumentoPagamentoParcelaVO instance.
        /// </summary>
        private void GridConsultaFrmLoad(ConsultaEventArgs args)
        {
            DocumentoPagamentoParcelaVO pagamentoParcelaVO = new DocumentoPagamentoParcelaVO();
            this.PagamentoParcela = pagamentoParcelaVO;

            args.GridPanel.SearchConfig.Title = "Pagamento";

            if (IsRenegociacao)
                this.panelAcoes.SetTitle("Renegociação");

            // Auto-load and paging are off, so the rows come only from explicit Reload calls, all
            // in a single page.
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;

            // Status icon column. The outermost renderer tests IsLiquidada; the nested renderers
            // test IsVencida and then IsVenceHoje, and the green circle is the innermost
            // alternative.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pagamentoParcelaVO.DocumentoParcelaPagar, new ColumnMetaData
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalRenderer(new ImageRenderer
                {
                    ImageClass = "css-class-icon-GreenCheck",
                    Renderer = new EmptyRenderer()
                }, new ConditionalRenderer(new ImageRenderer
                {
                    ImageClass = "css-class-icon-RedCircle",
                    Renderer = new EmptyRenderer()
                }, new ConditionalRenderer(new ImageRenderer
                {
                    ImageClass = "css-class-icon-BlueCircle",
                    Renderer = new EmptyRenderer()
                }, new ImageRenderer
                {
                    ImageClass = "css-class-icon-GreenCircle",
                    Renderer = new EmptyRenderer()
                }, PelnoDex.Business.Operacoes.Financeiro.ContasPagar.ContaPagarDocumentoParcelaBusiness.IsVenceHoje), PelnoDex.Business.Operacoes.Financeiro.ContasPagar.ContaPagarDocumentoParcelaBusiness.IsVencida), PelnoDex.Business.Operacoes.Financeiro.ContasPagar.ContaPagarDocumentoParcelaBusiness.IsLiquidada),
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pagamentoParcelaVO.DocumentoParcelaPagar.NumeroDocumento, new ColumnMetaData
            {
                Sortable = false,
                Header = "Número",
                Width = 90,
                Alignment = Ext.Net.Alignment.Center
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pagamentoParcelaVO.DocumentoParcelaPagar.DataEmissao, new ColumnMetaData
            {
                Header = "Emissão",
                Width = 80,
                Renderer = new DateRenderer(),
                Alignment = Ext.Net.Alignment.Center
            });
            // The due date is rendered by one of two date renderers, chosen by IsVencida.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pagamentoParcelaVO.DocumentoParcelaPagar.DataVencimento, new ColumnMetaData
            {
                Header = "Vencimento",
                Width = 80,
                Renderer = new ConditionalRenderer(new CustomTextRenderer
                {
                    TextRenderer = new DateRenderer()
                }, new CustomTextRenderer
                {
                    TextRenderer = new DateRenderer()
                }, ContaPagarDocumentoParcelaBusiness.IsVencida),
                Alignment = Ext.Net.Alignment.Center
            });
            // Capital, discount, interest and total come from the payment row itself. Number,
            // dates, instalment count and situation come from the linked instalment and its
            // contract.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pagamentoParcelaVO.ValorCapitalPagar, new ColumnMetaData
            {
                Header = "Capital",
                Width = 90,
                Renderer = new DoubleRenderer(),
                Alignment = Ext.Net.Alignment.Right
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pagamentoParcelaVO.DocumentoParcelaPagar.Parcela, new ColumnMetaData
            {
                Header = "Parcela",
                Width = 75,
                Renderer = new IntegerRenderer(),
                Alignment = Ext.Net.Alignment.Right
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pagamentoParcelaVO.DocumentoParcelaPagar.DocumentoContratoPagar.QuantidadeParcelas, new ColumnMetaData
            {
                Header = "Qtd",
                Width = 50,
                Renderer = new IntegerRenderer(),
                Alignment = Ext.Net.Alignment.Right
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pagamentoParcelaVO.DocumentoParcelaPagar.Situacao.Descricao, new ColumnMetaData
            {
                Sortable = false,
                Header = "Situação",
                Width = 90
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pagamentoParcelaVO.DocumentoParcelaPagar.DocumentoContratoPagar.Id, new ColumnMetaData
            {
                Header = "Contrato",
                Width = 80,
                Renderer = new IntegerRenderer(),
                Alignment = Ext.Net.Alignment.Right
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pagamentoParcelaVO.ValorDescontoPagar, new ColumnMetaData
            {
                Header = "Desconto",
                Width = 90,
                Renderer = new DoubleRenderer(),
                Alignment = Ext.Net.Alignment.Right
            });
            // Shows the instalment's daily rate, which menuAlterarJuros_DirectClick and
            // btnConfirmarJurosParcela_Click read and change.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pagamentoParcelaVO.DocumentoParcelaPagar.PercentualJurosDiario, new ColumnMetaData
            {
                Header = "Juros ao Dia (%)",
                Width = 120,
                Renderer = new DoubleRenderer(),
                Alignment = Ext.Net.Alignment.Right
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pagamentoParcelaVO.ValorJurosPagar, new ColumnMetaData
            {
                Header = "Juros (R$)",
                Width = 100,
                Renderer = new DoubleRenderer(),
                Alignment = Ext.Net.Alignment.Right
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pagamentoParcelaVO.ValorTotalPagar, new ColumnMetaData
            {
                Header = "Total",
                Width = 90,
                Renderer = new DoubleRenderer(),
                Alignment = Ext.Net.Alignment.Right
            });
            // Tells the grid which entity instance and type the column expressions above belong
            // to, so it can query them.
            args.GridPanel.SearchConfig.EntityInstance = pagamentoParcelaVO;
            args.GridPanel.EntityType = pagamentoParcelaVO.GetType();
        }

        #endregion Custom_Events
    }
}
