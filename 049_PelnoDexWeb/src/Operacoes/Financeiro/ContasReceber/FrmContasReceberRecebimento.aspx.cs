/*
 * Runs the receipt of one or more receivable instalments chosen in a parent list. On the first
 * load it reads the instalments named in the query string, opens a receipt through
 * ContasReceberRecebimentoBusiness, fills capital, interest, penalty and total, and stores the
 * receipt key, encrypted, in a hidden field so later post backs can reload it. The user adjusts
 * discount, interest and penalty, and the blur handlers keep each value and its percentage in
 * step. Confirming the values goes through the supervisor release control, which records them once
 * the release is accepted. The payment buttons then load child pages that post payments against
 * the remaining amount. Concluding saves everything in one transaction, optionally after a change
 * dialog, and closes the page inside its parent.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Ext.Net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Enums.Operacao.Liberacao;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Supervisao;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Master.Pages.Sistema;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber
{
    /// <summary>
    /// Ext.Net page that keeps its working state in text boxes and hidden fields rather than in
    /// server fields: Recebimento and ValorRestante are rebuilt on every request in Page_Load, so
    /// any handler can rely on them only after Page_Load has run.
    /// </summary>
    public class FrmContasReceberRecebimento : WPGenerica
    {
        #region Controles

        protected Viewport Viewport1;
        /// <summary>
        /// Change dialog, shown by PerguntarTroco when the receipt has change to give back and
        /// closed by btnConfirmarTroco_Click after the change has been committed.
        /// </summary>
        protected PWindow windowTroco;
        protected PPanel panelTroco2;
        protected PTextBox txtValorTroco;
        /// <summary>
        /// The three radios pick where the change goes: cash into a register or treasury, a credit
        /// movement for the client, or a new voucher.
        /// </summary>
        protected RadioGroup rdTipoTroco;
        protected Radio rdDinheiro;
        protected Radio rdCredito;
        protected Radio rdVale;
        protected CompositeField CompositeField3;
        /// <summary>
        /// Register search field for cash change; when the dialog opens, PerguntarTroco fills it
        /// with the user's default register if that register is open.
        /// </summary>
        protected PEntitySearchField txtRegistradoraTroco;
        protected PTextBox txtRegistradoraTrocoDescricao;
        protected CompositeField CompositeField4;
        /// <summary>
        /// Treasury search field; for cash change exactly one of this field and the register field
        /// may be filled.
        /// </summary>
        protected PEntitySearchField txtTesourariaTroco;
        protected PTextBox txtTesourariaTrocoDescricao;
        protected Toolbar Toolbar2;
        protected PButton btnConfirmarTroco;
        protected PButton btnCancelarTroco;
        /// <summary>
        /// Refresh button whose ClientID every payment child page receives as ParentButton;
        /// clicking it runs UpdateRecebimento so the totals and labels show the newly posted
        /// payments.
        /// </summary>
        protected PButton btnUpdate;
        protected PPanel PPanel1;
        protected PButton btnConfirmar;
        protected PButton btnCancelar;
        protected UcGridPanel GridConsulta;
        /// <summary>
        /// Stores the "values defined" flag between requests; read and written only through
        /// IsValoresDefinidos.
        /// </summary>
        protected PHidden HiddenIsValoresDefinidos;
        protected PHidden HiddenPreFilters;
        /// <summary>
        /// Holds the encrypted primary key of the receipt opened on the first load, which is the
        /// only link between requests and the receipt.
        /// </summary>
        protected PHidden HiddenOperacaoRecebimento;
        protected PHidden HiddenIsBaixaPessoasDiferentes;
        protected PPanel panelBody;
        /// <summary>
        /// Card panel whose ActiveIndex tracks the step: 0 for editing values, 1 for the payment
        /// summary, 2 while a payment child page is open.
        /// </summary>
        protected PPanel panelAcoes;
        protected PPanel panelValores;
        protected Toolbar toolBarValores;
        protected PButton btnConfirmarValores;
        /// <summary>
        /// Hidden fields handed to the release control in Page_Load so it can keep its key and
        /// filters across post backs.
        /// </summary>
        protected PHidden HiddenLiberacaoKey;
        protected PHidden HiddenLiberacaoPreFilters;
        protected PDateBox txtDataRecebimento;
        protected PTextBox txtValorCapital;
        protected PTextBox txtPercentualDescontoCapital;
        protected PTextBox txtValorDescontoCapital;
        protected PTextBox txtPercentualJuros;
        protected PTextBox txtValorJuros;
        /// <summary>
        /// Encrypted ceilings for interest and penalty; they hold the amounts computed on the first
        /// load, so any later reduction can be detected.
        /// </summary>
        protected PHidden hiddenValorJurosMaximo;
        protected PTextBox txtPercentualMulta;
        protected PTextBox txtValorMulta;
        protected PHidden hiddenValorMultaMaximo;
        protected PTextBox txtValorTotal;
        /// <summary>
        /// When checked, UpdateRecebimento hides every payment button except cash and card-to-bank,
        /// and the flag is passed to the cash and card-to-bank child pages.
        /// </summary>
        protected PCheckBox chkGerarLancamentosSeparados;
        protected PPanel panelFormaRecebimento;
        protected TableLayout tableLayout1;
        protected PPanel panelBotoes;
        protected PButton btnDuplicata;
        protected PButton btnDinheiro;
        protected PButton btnContaBancaria;
        protected PButton btnCartao;
        protected PButton btnCheque;
        protected PButton btnBoleto;
        protected PButton btnCredito;
        protected PButton btnVale;
        protected PButton btnPix;
        protected PButton btnVoltar;
        protected PPanel panelInfos;
        protected PPanel panelSubtotal;
        protected PLabel lblSubtotal;
        protected PPanel panelFormas;
        protected PLabel PLabel1;
        protected PLabel lblDinheiro;
        protected PLabel PLabel2;
        protected PLabel lblCartao;
        protected PLabel PLabel4;
        protected PLabel lblCheque;
        protected PLabel PLabel3;
        protected PLabel lblCredito;
        protected PLabel PLabel5;
        protected PLabel lblPix;
        protected PPanel panelValorPago;
        protected PLabel lblValorPago;
        protected PPanel panelRestante;
        protected PLabel lblRestante;
        protected PPanel panelTroco;
        protected PLabel lblTroco;
        /// <summary>
        /// Container into which the payment buttons load their child pages; UpdateRecebimento
        /// empties it again.
        /// </summary>
        protected PPanel panelRecebimento;

        #endregion

        #region Propriedades

        public string BtnIncluirTitle
        {
            get;
            set;
        }

        public string BtnIncluirUrl
        {
            get;
            set;
        }

        public string BtnDetalharTitle
        {
            get;
            set;
        }

        public string BtnDetalharUrl
        {
            get;
            set;
        }

        public DocumentoTipoEnum DocTipo
        {
            get;
            set;
        }

        public Boolean IsRenegociacao
        {
            get;
            set;
        }

        public Boolean IsRenegociada
        {
            get;
            set;
        }

        public Double Cliente
        {
            get;
            set;
        }

        /// <summary>
        /// Taken from the query string on every load; AbrirTelaImpressao uses it to address the
        /// parent tab.
        /// </summary>
        public String TabId
        {
            get;
            set;
        }

        /// <summary>
        /// Id of the parent list's grid; after a receipt is concluded its selection is cleared and
        /// it is reloaded through "parent." plus this id.
        /// </summary>
        public String GridId
        {
            get;
            set;
        }

        /// <summary>
        /// Backed by a hidden field so it survives post backs. It is set to false on the first load
        /// and by btnVoltar_Click, and set to true at the end of ConfirmarValores. Both
        /// ConcluirRecebimento and btnConfirmarTroco_Click refuse to proceed while it is false.
        /// </summary>
        public bool IsValoresDefinidos
        {
            get
            {
                return ConvertibleUtils.ToBoolean(HiddenIsValoresDefinidos.Text);
            }
            set
            {
                HiddenIsValoresDefinidos.Text = FormaterUtils.FormatBoolean(value);
            }
        }

        /// <summary>
        /// The text box is the store. The getter parses it with Brazilian number formatting and
        /// rounds it, so every read reflects what is currently shown on screen.
        /// </summary>
        public Decimal ValorCapital
        {
            get
            {
                return MathUtils.Round(ConvertibleUtils.ToDecimalPTBR(txtValorCapital.Text));
            }
            set
            {
                txtValorCapital.Text = FormaterUtils.FormatNumber(value);
            }
        }

        /// <summary>
        /// Base for the interest and penalty percentages. For example, capital 1000 with discount
        /// 100 gives 900, and 2% interest on it is 18.
        /// </summary>
        public Decimal ValorCapitalComDesconto
        {
            get
            {
                return MathUtils.Round(ValorCapital - ValorDescontoCapital);
            }
        }

        /// <summary>
        /// Reading this property can change the screen. If the typed discount exceeds the capital,
        /// the getter writes the capital back into the box and returns it. For example, with
        /// capital 500 and 600 typed, the box becomes 500 and 500 is returned.
        /// </summary>
        public Decimal ValorDescontoCapital
        {
            get
            {
                Decimal aux = MathUtils.Round(ConvertibleUtils.ToDecimalPTBR(txtValorDescontoCapital.Text));

                if (aux > ValorCapital)
                {
                    txtValorDescontoCapital.Text = FormaterUtils.FormatNumber(ValorCapital);
                    return ValorCapital;
                }
                else
                {
                    return aux;
                }
            }
            set
            {
                txtValorDescontoCapital.Text = FormaterUtils.FormatNumber(value);
            }
        }

        /// <summary>
        /// Rounded to the number of decimals that the percentage box itself shows, so a value
        /// computed from it matches what the user sees.
        /// </summary>
        public Decimal PercentualDescontoCapital
        {
            get
            {
                return MathUtils.RoundD(ConvertibleUtils.ToDecimalPTBR(txtPercentualDescontoCapital.Text), txtPercentualDescontoCapital.CasasDecimais);
            }
            set
            {
                txtPercentualDescontoCapital.SetTextValue(value);
            }
        }

        public Decimal ValorJuros
        {
            get
            {
                return MathUtils.Round(ConvertibleUtils.ToDecimalPTBR(txtValorJuros.Text));
            }
            set
            {
                txtValorJuros.Text = FormaterUtils.FormatNumber(value);
            }
        }

        /// <summary>
        /// Kept encrypted in a stateless hidden value, so the browser only ever holds the encrypted
        /// text. The getter decrypts, parses and rounds it. It is set once on the first load, equal
        /// to the computed interest, and VerificarLiberacoes compares the current interest against
        /// it.
        /// </summary>
        public Decimal ValorJurosMaximo
        {
            get
            {
                return MathUtils.Round(ConvertibleUtils.ToDecimalPTBR(Veltatec.Base.Utils.EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenValorJurosMaximo.StatelessValue))));
            }
            set
            {
                hiddenValorJurosMaximo.StatelessValue = Veltatec.Base.Utils.EncryptUtils.Encrypt(FormaterUtils.FormatNumber(value));
            }
        }

        /// <summary>
        /// Penalty ceiling, stored and read the same way as ValorJurosMaximo and compared by
        /// VerificarLiberacoes against the current penalty.
        /// </summary>
        public Decimal ValorMultaMaximo
        {
            get
            {
                return MathUtils.Round(ConvertibleUtils.ToDecimalPTBR(Veltatec.Base.Utils.EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenValorMultaMaximo.StatelessValue))));
            }
            set
            {
                hiddenValorMultaMaximo.StatelessValue = Veltatec.Base.Utils.EncryptUtils.Encrypt(FormaterUtils.FormatNumber(value));
            }
        }

        public Decimal PercentualJuros
        {
            get
            {
                return MathUtils.RoundD(ConvertibleUtils.ToDecimalPTBR(txtPercentualJuros.Text), txtPercentualJuros.CasasDecimais);
            }
            set
            {
                txtPercentualJuros.SetTextValue(value);
            }
        }

        public Decimal ValorMulta
        {
            get
            {
                return MathUtils.Round(ConvertibleUtils.ToDecimalPTBR(txtValorMulta.Text));
            }
            set
            {
                txtValorMulta.Text = FormaterUtils.FormatNumber(value);
            }
        }

        public Decimal PercentualMulta
        {
            get
            {
                return MathUtils.RoundD(ConvertibleUtils.ToDecimalPTBR(txtPercentualMulta.Text), txtPercentualMulta.CasasDecimais);
            }
            set
            {
                txtPercentualMulta.SetTextValue(value);
            }
        }

        /// <summary>
        /// Total shown to the user; it is set on the first load and again by CalcularValoresTotais
        /// on every value change.
        /// </summary>
        public Decimal ValorTotal
        {
            get
            {
                return MathUtils.Round(ConvertibleUtils.ToDecimalPTBR(txtValorTotal.Text));
            }
            set
            {
                txtValorTotal.Text = FormaterUtils.FormatNumber(value);
            }
        }

        /// <summary>
        /// Not persisted. Page_Load recomputes it on every request as ValorTotal minus the amount
        /// already posted for the receipt. For example, with a total of 300 and 120 posted, it is
        /// 180. Every payment button refuses to open a child page when it is zero or less.
        /// </summary>
        public Decimal ValorRestante
        {
            get
            {
                return MathUtils.Round(valorRestante);
            }
            set
            {
                valorRestante = value;
            }
        }

        /// <summary>
        /// Kept in a hidden field as an integer, 1 or 0, and converted back to a boolean. On the
        /// first load it comes from the company's financial preferences.
        /// </summary>
        public Boolean IsBaixaPessoasDiferentes
        {
            get
            {
                return ConvertibleUtils.ToBoolean(ConvertibleUtils.ToInteger(HiddenIsBaixaPessoasDiferentes.Value));
            }
            set
            {
                HiddenIsBaixaPessoasDiferentes.Value = ConvertibleUtils.ToInteger(value);
            }
        }

        public Boolean IsBaixarDocumentosLancamentosSeparados
        {
            get
            {
                return chkGerarLancamentosSeparados.Checked;
            }
            set
            {
                chkGerarLancamentosSeparados.Checked = value;
            }
        }

        /// <summary>
        /// Shared query template with five slots: IsInPanel, Operacao, ValorMaximo, Cliente and
        /// ParentButton. Each payment button appends its own parameters numbered from {5}, so the
        /// argument order in each String.Format must follow this sequence.
        /// </summary>
        private String QueryStringRecebimento = "?IsInPanel={0}&Operacao={1}&ValorMaximo={2}&Cliente={3}&ParentButton={4}";
        /// <summary>
        /// Created anew in OnInit on every request; its callbacks connect the release flow to
        /// VerificarLiberacoes, SupervisorPodeLiberar, PreencherDadosLiberacao and
        /// ConfirmarValores.
        /// </summary>
        private UcOperacaoLiberacao OperacaoLiberacaoControl;
        private DocumentoRecebimentoParcelaVO RecebimentoParcela;
        /// <summary>
        /// Loaded in Page_Load on every request, from IniciarRecebimento on the first load or from
        /// the hidden key afterwards; almost every handler below dereferences it.
        /// </summary>
        private DocumentoRecebimentoVO Recebimento;
        private Decimal valorRestante;

        #endregion

        #region Eventos

        /// <summary>
        /// Configures the grid's locking view before the page's controls are initialised.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// The release control is built in OnInit so that it exists, with the same ID, on every
        /// request before post back events are raised. Otherwise its events would not find their
        /// handlers. Its callbacks are attached here as well.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            OperacaoLiberacaoControl.SupervisorPodeLiberar = SupervisorPodeLiberar;
            OperacaoLiberacaoControl.LiberacaoAceita += ConfirmarValores;
            OperacaoLiberacaoControl.VerificarLiberacoes += VerificarLiberacoes;
            OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;

            panelBody.Controls.Add(OperacaoLiberacaoControl);
        }

        /// <summary>
        /// The list's selected instalments (PrimaryKeys) start the receipt on the first load; its key
        /// is kept in HiddenOperacaoRecebimento and the receipt read again on each post back.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // Query values are read on every request, including post backs, because the page
                // keeps no server state for them.
                var query = Request.QueryString;
                TabId = query["TabId"];
                GridId = query["GridId"];
                DocTipo = (DocumentoTipoEnum)ConvertibleUtils.ToInteger(query["DocTipo"]);
                IsRenegociacao = ConvertibleUtils.ToBoolean(query["IsRenegociacao"]);
                IsRenegociada = ConvertibleUtils.ToBoolean(query["IsRenegociada"]);

                // The hidden fields are handed over here, after OnInit has built the release
                // control, so the control reads its saved key and filters from this page's fields.
                OperacaoLiberacaoControl.HiddenLiberacaoKey = HiddenLiberacaoKey;
                OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = HiddenLiberacaoPreFilters;
                GridConsulta.PrepareGrid += GridConsultaFrmLoad;
                GridConsulta.PrepareGridFilters += GridConsultaPrepareGridFilters;
                GridConsulta.HiddenPreFilters = HiddenPreFilters;

                // Direct event handlers are attached on every request, because a post back only
                // reaches a handler that has been registered again on that request.
                btnConfirmarTroco.DirectClick += btnConfirmarTroco_Click;
                btnConfirmarValores.DirectClick += btnConfirmarValores_Click;
                btnConfirmar.DirectClick += btnConfirmar_Click;
                btnCancelar.DirectClick += btnCancelar_Click;
                btnUpdate.DirectClick += btnUpdate_Click;
                btnVoltar.DirectClick += btnVoltar_Click;
                btnDuplicata.DirectClick += BtnDuplicata_Click;
                btnDinheiro.DirectClick += BtnDinheiro_Click;
                btnContaBancaria.DirectClick += BtnContaBancaria_Click;
                btnCartao.DirectClick += BtnCartao_Click;
                btnCheque.DirectClick += BtnCheque_Click;
                btnBoleto.DirectClick += BtnBoleto_Click;
                btnCredito.DirectClick += BtnCredito_Click;
                btnVale.DirectClick += BtnVale_Click;
                btnPix.DirectClick += BtnPix_DirectClick;
                txtValorDescontoCapital.DirectEvents.Blur.Event += txtValorDescontoCapital_Blur;
                txtPercentualDescontoCapital.DirectEvents.Blur.Event += txtPercentualDescontoCapital_Blur;
                txtValorJuros.DirectEvents.Blur.Event += txtValorJuros_Blur;
                txtPercentualJuros.DirectEvents.Blur.Event += txtPercentualJuros_Blur;
                txtValorMulta.DirectEvents.Blur.Event += txtValorMulta_Blur;
                txtPercentualMulta.DirectEvents.Blur.Event += txtPercentualMulta_Blur;

                if (!IsPostBack)
                {
                    List<DocumentoParcelaReceberVO> parcelas = new List<DocumentoParcelaReceberVO>();
                    // The decrypted PrimaryKeys value is split on ';' and each piece is converted
                    // to a double id, so two ids produce two instalments. Each instalment is
                    // loaded with only the listed fields: capital, due date, type, status,
                    // contract, company and client.
                    foreach (double id in EncryptUtils.Decrypt(query["PrimaryKeys"]).Split(';').Select(ConvertibleUtils.ToDouble))
                    {
                        DocumentoParcelaReceberVO parcela = new DocumentoParcelaReceberVO();
                        parcelas.Add(EntityUtils.GetEntityByCriteria(parcela, ExpressionList.New<Expression<Func<Object>>>(() => parcela.Id, () => parcela.ValorCapitalTotal, () => parcela.DataVencimento,
                            () => parcela.Tipo, () => parcela.Situacao.Id, () => parcela.DocumentoContratoReceber.Id, () => parcela.DocumentoContratoReceber.Empresa.Id,
                            () => parcela.DocumentoContratoReceber.Cliente.Id), DetachedCriteria.New(() => parcela.Id == id)));
                    }

                    EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);
                    // The preference is stored before IniciarRecebimento, which receives it, so
                    // the receipt and the hidden flag agree.
                    IsBaixaPessoasDiferentes = PreferenciaEmpresaFinanceiroBusiness.IsBaixaPessoasDiferentes(empresa);
                    Recebimento = ContasReceberRecebimentoBusiness.IniciarRecebimento(parcelas, empresa, PageUtils.GetUsuarioLogado(Page), IsBaixaPessoasDiferentes, IsRenegociada);
                    HiddenOperacaoRecebimento.Text = Veltatec.Base.Utils.EncryptUtils.Encrypt(Recebimento.PrimaryKey);

                    ValorCapital = ContasReceberRecebimentoBusiness.GetTotalCapital(parcelas);
                    // The chained assignment sets the ceiling and the current value to the same
                    // amount, so VerificarLiberacoes asks for no interest release until the user
                    // lowers the interest.
                    ValorJurosMaximo = ValorJuros = ContasReceberRecebimentoBusiness.GetJuros(parcelas);
                    ValorMultaMaximo = ValorMulta = ContasReceberRecebimentoBusiness.GetMulta(parcelas);
                    // No discount applies yet, so the starting total is the plain sum. For
                    // example, capital 1000, interest 20 and penalty 10 give 1030.
                    ValorTotal = ValorCapital + ValorJuros + ValorMulta;
                    // The percentages are derived from the amounts just set, relative to the
                    // discounted capital, and are rounded to each box's decimals.
                    CalcularPercentualJuros();
                    CalcularPercentualMulta();
                    txtDataRecebimento.SetTextValue(DateTime.Now);
                    // A new receipt always starts with values undefined, so conclusion requires a
                    // pass through the release flow first.
                    IsValoresDefinidos = false;
                }
                else
                {
                    // On a post back the receipt is reloaded by the key saved on the first load;
                    // if the hidden field has lost it, the catch below shows the error.
                    Recebimento = EntityUtils.GetEntityByKeys(new DocumentoRecebimentoVO(), Veltatec.Base.Utils.EncryptUtils.Decrypt(HiddenOperacaoRecebimento.Text));
                }

                // Runs after both branches, so every handler sees the remaining amount as it
                // stands after any payments posted by child pages.
                ValorRestante = ValorTotal - ContasReceberRecebimentoBusiness.GetTotalLancado(Recebimento);
            }
            catch (Exception ex)
            {
                // Any failure during load is shown as a message box instead of an error page.
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Restricts the grid to receipt instalments of this receipt's operation and company; the
        /// grid is therefore empty until GravarValores has written rows for them.
        /// </summary>
        private void GridConsultaPrepareGridFilters()
        {
            DocumentoRecebimentoParcelaVO parcela = new DocumentoRecebimentoParcelaVO();
            GridConsulta.AddPreFilter(() => parcela.DocumentoRecebimento.Operacao.Id, Recebimento.Operacao.Id, true);
            GridConsulta.AddPreFilter(() => parcela.DocumentoRecebimento.Operacao.Empresa.Id, Recebimento.Operacao.Empresa.Id, true);
        }

        /// <summary>
        /// Gives each release request a fixed observation text identifying it as an instalment
        /// receipt.
        /// </summary>
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            operacaoLiberacao.Observacao = "Recebimento de Parcelas";
        }


        /// <summary>
        /// Raised by the release control. It adds one release request for each deviation that needs
        /// approval: any discount above zero, interest below its ceiling, and penalty below its
        /// ceiling. For example, with an interest ceiling of 20 and 15 typed, an interest reduction
        /// request is added with both amounts and the current percentage.
        /// </summary>
        protected void VerificarLiberacoes()
        {
            if (ValorDescontoCapital > 0)
            {
                OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.DescontoRecebimento(Recebimento, PercentualDescontoCapital, ValorDescontoCapital));
            }

            if (ValorJuros < ValorJurosMaximo)
            {
                OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.AbaterJurosRecebimento(Recebimento, ValorJurosMaximo, PercentualJuros, ValorJuros));
            }

            if (ValorMulta < ValorMultaMaximo)
            {
                OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.AbaterMultaRecebimento(Recebimento, ValorMultaMaximo, PercentualMulta, ValorMulta));
            }
        }

        /// <summary>
        /// Loads only the supervisor's three limits, then checks each kind of request that is
        /// present against the page's current percentages. Each failed check shows its own message
        /// and the checks do not stop at the first failure, so the user sees every limit exceeded.
        /// For example, with a 5% maximum discount and 8% on the page, release is refused. Any
        /// exception also returns false.
        /// </summary>
        private Boolean SupervisorPodeLiberar(SupervisorOperacionalVO supervisor, SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            try
            {
                supervisor = supervisor.FillEntity(
                    ExpressionList.New<Expression<Func<Object>>>(
                        () => supervisor.DescontoMaximoRecebimento,
                        () => supervisor.JurosMinimoRecebimento,
                        () => supervisor.MultaMinimaRecebimento
                    )
                );

                Boolean isPodeLiberar = true;

                IList<SupervisorOperacaoLiberacaoItemVO> operacaoLiberacaoItems = SupervisorOperacaoLiberacaoBusiness.GetOperacaoLiberacaoItems(operacaoLiberacao);

                if (operacaoLiberacaoItems.Any(x => x.SupervisorTipoLiberacaoItem.Id == (Int32)SupervisorTipoOperacaoLiberacao.DescontoRecebimento))
                {
                    if (PercentualDescontoCapital > supervisor.DescontoMaximoRecebimento)
                    {
                        ControlUtils.ShowApplicationError(String.Format("O desconto máximo permitido para este supervisor é de {0}%.", supervisor.DescontoMaximoRecebimento));
                        isPodeLiberar = false;
                    }
                }
                if (operacaoLiberacaoItems.Any(x => x.SupervisorTipoLiberacaoItem.Id == (Int32)SupervisorTipoOperacaoLiberacao.AbaterJurosRecebimento))
                {
                    if (PercentualJuros < supervisor.JurosMinimoRecebimento)
                    {
                        ControlUtils.ShowApplicationError(String.Format("O juros mínimo permitido para este supervisor é de {0}%.", supervisor.JurosMinimoRecebimento));
                        isPodeLiberar = false;
                    }
                }
                if (operacaoLiberacaoItems.Any(x => x.SupervisorTipoLiberacaoItem.Id == (Int32)SupervisorTipoOperacaoLiberacao.AbaterMultaRecebimento))
                {
                    if (PercentualMulta < supervisor.MultaMinimaRecebimento)
                    {
                        ControlUtils.ShowApplicationError(String.Format("A multa mínima permitida para este supervisor é de {0}%.", supervisor.MultaMinimaRecebimento));
                        isPodeLiberar = false;
                    }
                }

                return isPodeLiberar;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
                return false;
            }
        }

        private void btnConfirmarTroco_Click(Object sender, DirectEventArgs e)
        {
            try
            {
                // This check is repeated in ConcluirRecebimento, but here it stops the change from
                // being recorded at all.
                if (!IsValoresDefinidos)
                {
                    ControlUtils.ShowMessageBox("É necessário definir os valores antes da conclusão.");
                    return;
                }

                // For card documents the whole amount must be covered; a card receipt with
                // anything still remaining cannot give change.
                if (DocTipo == DocumentoTipoEnum.Cartao && ValorRestante > 0)
                {
                    ControlUtils.ShowMessageBox("Não é possível realizar recebimentos parciais de parcelas de cartões.");
                    return;
                }

                // The largest change the receipt allows for this total; the user may lower the
                // prefilled amount but not raise it.
                Decimal valorMaxTroco = ContasReceberRecebimentoBusiness.GetTotalTroco(Recebimento, ValorTotal);
                Decimal valorTroco = txtValorTroco.GetDecimalValue();

                if (valorTroco > valorMaxTroco)
                {
                    txtValorTroco.Focus();
                    throw new Exception("O valor do troco não pode ser maior do que o calculado.");
                }

                // A null result is treated as an empty field; only Id and company are loaded,
                // because only the company check and the movements need them.
                FinanceiroRegistradoraVO registradora = new FinanceiroRegistradoraVO();
                registradora = (FinanceiroRegistradoraVO)txtRegistradoraTroco.GetEntity<FinanceiroRegistradoraVO>(
                        ExpressionList.New<Expression<Func<Object>>>(
                            () => registradora.Id,
                            () => registradora.Empresa.Id
                        )
                    );

                FinanceiroTesourariaVO tesouraria = new FinanceiroTesourariaVO();
                tesouraria = (FinanceiroTesourariaVO)txtTesourariaTroco.GetEntity<FinanceiroTesourariaVO>(
                        ExpressionList.New<Expression<Func<Object>>>(
                            () => tesouraria.Id,
                            () => tesouraria.Empresa.Id
                        )
                    );

                // For cash change exactly one destination must be chosen: neither and both are
                // rejected. The credit and voucher options ignore both fields.
                if (tesouraria == null && registradora == null && rdDinheiro.Checked)
                {
                    txtRegistradoraTroco.Focus();
                    throw new Exception("Escolha uma registradora, uma tesouraria ou crédito/vale.");
                }

                if (tesouraria != null && registradora != null && rdDinheiro.Checked)
                {
                    txtRegistradoraTroco.Focus();
                    throw new Exception("Não é possível escolher uma registradora e uma tesouraria ao mesmo tempo.");
                }

                // Company checks use the receipt operation's company rather than the logged one,
                // so the register or treasury must belong to the company that owns the receipt.
                EmpresaVO empresaLogada = Recebimento.Operacao.Empresa;
                UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);

                FinanceiroCentroCustoVO centroCustoTroco = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoTroco(empresaLogada);

                // All three change paths use this cost centre, so it is checked before any
                // transaction starts.
                if (centroCustoTroco == null)
                {
                    throw new Exception("Centro de custo para troco não configurado nas preferências financeiras.");
                }

                // The operation id and receipt date, formatted dd/MM/yyyy, tag every movement
                // created below so they can be traced back to this receipt.
                String obs = String.Format("Troco de Recebimento[{0:0}] - {1:dd/MM/yyyy}", Recebimento.Operacao.Id, Recebimento.DataRecebimento);

                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        if (rdDinheiro.Checked)
                        {
                            // The change leaves the till, so the movements below are posted with
                            // the negated change amount.
                            RegistradoraAberturaVO registradoraAbertura;

                            if (registradora != null)
                            {
                                if (empresaLogada.Id != registradora.Empresa.Id)
                                {
                                    // Returns inside the using block before CommitTransaction, so
                                    // nothing is committed and the change window stays open.
                                    ControlUtils.ShowMessageBox("Não é possível realizar uma inclusão em uma registradora de outra empresa.");
                                    return;
                                }

                                // Only an open register has an opening record; without one the
                                // change cannot be posted there.
                                registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(registradora);

                                if (registradoraAbertura != null)
                                {
                                    RegistradoraMovimentacaoEspecieVO mov = RegistradoraBusiness.InserirMovimentacaoEspecie(em, empresaLogada, usuarioLogado, Recebimento.Operacao, Recebimento.Cliente.Pessoa, registradoraAbertura, -valorTroco, 0, centroCustoTroco, obs, null, false);
                                    em.Save(mov);
                                }
                                else
                                {
                                    ControlUtils.ShowMessageBox("Esta registradora não está aberta.");
                                    return;
                                }

                            }
                            else if(tesouraria != null)
                            {
                                if (empresaLogada.Id != tesouraria.Empresa.Id)
                                {
                                    ControlUtils.ShowMessageBox("Não é possível realizar uma inclusão em uma tesouraria de outra empresa.");
                                    return;
                                }

                                TesourariaMovimentacaoEspecieVO mov = TesourariaBusiness.InserirMovimentacaoEspecie(em, empresaLogada, usuarioLogado, Recebimento.Operacao, Recebimento.Cliente.Pessoa, tesouraria, -valorTroco, centroCustoTroco, obs);
                                em.Save(mov);
                            }
                        }
                        else if (rdCredito.Checked)
                        {
                            // Credit change creates an operation payment with the negated amount,
                            // then a credit movement for the client linked to that payment. The
                            // second save writes the link field.
                            FinanceiroFormaPagamentoVO formaPagamentoCredito = FormaPagamentoBusiness.GetFormaCredito();

                            if (formaPagamentoCredito == null)
                            {
                                throw new Exception("Não existe nenhuma forma de pagamento de crédito cadastrada.");
                            }

                            OperacaoPagamentoVO operacaoPagamento = OperacaoPagamentoBusiness.GerarOperacaoPagamento(Recebimento.Operacao, formaPagamentoCredito, -valorTroco, TipoOperacaoFinanceiraEnum.Recebimento, TipoOperacaoFinanceiraEnum.Credito);
                            operacaoPagamento.Persisted = true;

                            em.Save(operacaoPagamento);
                            
                            CreditoMovimentacaoVO movimentacao = CreditoBusiness.InserirMovimentacao(em, empresaLogada, usuarioLogado, Recebimento.Operacao, Recebimento.Cliente.Pessoa, -valorTroco, centroCustoTroco, obs);
                            movimentacao.OperacaoPagamento = operacaoPagamento;

                            em.Save(movimentacao, ()=> movimentacao.OperacaoPagamento);
                        }
                        else if (rdVale.Checked)
                        {
                            // For a voucher, the receipt's client is both sender and recipient,
                            // while the matching credit is inserted for the company's general
                            // consumer client, with the voucher attached.
                            String observacao = String.Format($"Saldo Inicial Vale - " + obs);
                            
                            PessoaVO pessoaRemetente = Recebimento.Cliente.Pessoa;
                            PessoaVO pessoaDestinatario = Recebimento.Cliente.Pessoa;
                            ClienteVW clienteConsumidor = new ClienteVW();

                            clienteConsumidor = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(em, empresaLogada, ExpressionList.New<Expression<Func<Object>>>(
                                                    () => clienteConsumidor.Pessoa.Id), false);

                            // The voucher code concatenates the integer of the receipt origin, the
                            // company id padded to two digits and the operation id padded to ten.
                            // For example, company 3 and operation 45 contribute "03" and
                            // "0000000045".
                            string codigoValeCredito = string.Format("{0}{1:00}{2:0000000000}", ConvertibleUtils.ToInteger(TipoValeOrigemEnum.Recebimento), Recebimento.Operacao.Empresa.Id, Recebimento.Operacao.Id);

                            ValeCreditoVO valeCredito = CreditoBusiness.GerarValeCredito(em, empresaLogada, usuarioLogado, Recebimento.Operacao, pessoaRemetente, pessoaDestinatario, valorTroco, codigoValeCredito, TipoOperacaoFinanceiraEnum.Recebimento);
                            CreditoBusiness.InserirCredito(em, empresaLogada, usuarioLogado, valeCredito.OperacaoOrigem, clienteConsumidor.Pessoa, valorTroco, centroCustoTroco, observacao, vale: valeCredito);
                        }

                        // All change movements commit together; the catch rolls them back and
                        // rethrows, so the outer catch shows the message.
                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // The change is committed in its own transaction before ConcluirRecebimento opens
                // another, so a failure during conclusion does not undo the change movements
                // already saved.
                windowTroco.Hide();

                ConcluirRecebimento();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Earlier release requests are cleared first, so each confirmation rebuilds them from the
        /// current values through VerificarLiberacoes. ConfirmarValores runs only when the control
        /// raises LiberacaoAceita.
        /// </summary>
        private void btnConfirmarValores_Click(Object sender, DirectEventArgs e)
        {
            try
            {
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Runs once the release is accepted. It first refreshes the payment summary, then saves
        /// the chosen receipt date if the user's preference allows, and then records the agreed
        /// values on the receipt through GravarValores with no received amount and no
        /// per-instalment callback. Finally it marks the values as defined and reloads the grid so
        /// the rows show the new per-instalment amounts.
        /// </summary>
        private void ConfirmarValores()
        {
            UpdateRecebimento();

            DateTime? dataAux = txtDataRecebimento.GetDateTime();
            if (dataAux != null)
            {
                UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);

                DocumentoRecebimentoVO documentoRecebimentoSalvar = Recebimento;

                // Without the preference the typed date is ignored and the receipt keeps the date
                // it was opened with.
                if (PreferenciaUsuarioFinanceiroBusiness.IsAlterarDataRecebimento(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
                {
                    documentoRecebimentoSalvar.DataRecebimento = ConvertibleUtils.ToDateTime(dataAux);
                    EntityUtils.SaveSingleOperation(documentoRecebimentoSalvar, () => documentoRecebimentoSalvar.DataRecebimento);
                }
            }

            ConfirmarRecebimentoArgs args = new ConfirmarRecebimentoArgs();

            args.Usuario = PageUtils.GetUsuarioLogado(Page);
            args.Recebimento = Recebimento;
            args.DocTipo = DocTipo;
            args.ValorCapital = ValorCapital;
            args.ValorTotal = ValorTotal;
            args.ValorRestante = ValorRestante;
            args.ValorRecebido = 0;
            args.ValorDescontoCapital = ValorDescontoCapital;
            args.PercentualDescontoCapital = PercentualDescontoCapital;
            args.ValorJuros = ValorJuros;
            args.PercentualJuros = PercentualJuros;
            args.ValorMulta = ValorMulta;
            args.PercentualMulta = PercentualMulta;
            args.ValorJurosMaximo = ValorJurosMaximo;
            args.ValorMultaMaximo = ValorMultaMaximo;

            ContasReceberRecebimentoBusiness.GravarValores(args, null);
            IsValoresDefinidos = true;
            GridConsulta.Reload();
        }

        /// <summary>
        /// When change is due and the payment is not split across different people, the change
        /// window opens and this click ends there; btnConfirmarTroco_Click then records the change
        /// and concludes. Otherwise the receipt is concluded directly.
        /// </summary>
        private void btnConfirmar_Click(Object sender, DirectEventArgs e)
        {
            try
            {
                if (!IsBaixaPessoasDiferentes && PerguntarTroco())
                {
                    return;
                }

                ConcluirRecebimento();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Returns true only when it has opened the change window. The window's fields are cleared,
        /// the default register is filled only if it is currently open, and the change amount
        /// starts at the maximum allowed.
        /// </summary>
        private Boolean PerguntarTroco()
        {
            Decimal valorMaxTroco = ContasReceberRecebimentoBusiness.GetTotalTroco(Recebimento, ValorTotal);

            if (valorMaxTroco > 0)
            {
                ControlUtils.LimpaTodosOsCamposNoContainer(windowTroco);

                UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

                RegistradoraAberturaVO registradoraAberturaPadrao = new RegistradoraAberturaVO();
                FinanceiroRegistradoraVO regPadrao = PreferenciaUsuarioFinanceiroBusiness.GetRegistradoraPadrao(PageUtils.GetEmpresaLogada(Page), usuario);

                if (regPadrao != null)
                {
                    registradoraAberturaPadrao = RegistradoraBusiness.GetRegistradoraAbertura(regPadrao, ExpressionList.New<Expression<Func<Object>>>(
                                () => registradoraAberturaPadrao.Id));

                    if (registradoraAberturaPadrao != null)
                    {
                        txtRegistradoraTroco.SearchEntity<FinanceiroRegistradoraVO>(regPadrao);
                    }
                }

                txtValorTroco.SetTextValue(valorMaxTroco);

                windowTroco.Show();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Concludes the receipt. It checks in order: values defined, discount bounds, full payment
        /// for card documents, a cash cost centre, and that none of the receipt's instalments is
        /// already liquidated. It then recomputes totals and saves through GravarRecebimento and
        /// PersistRecebimento in one transaction. Validation failures show a message and return;
        /// thrown exceptions end in the catch's message box.
        /// </summary>
        private void ConcluirRecebimento()
        {
            try
            {
                if (!IsValoresDefinidos)
                {
                    ControlUtils.ShowMessageBox("É necessário definir os valores antes da conclusão.");
                    return;
                }

                if (ValorDescontoCapital > ValorCapital)
                {
                    ControlUtils.ShowMessageBox(String.Format("O valor de desconto não pode ser maior que o valor capital."));
                    return;
                }

                if (PercentualDescontoCapital > 100)
                {
                    ControlUtils.ShowMessageBox(String.Format("O percentual de desconto não pode ser maior que 100%."));
                    return;
                }

                if (DocTipo == DocumentoTipoEnum.Cartao)
                {
                    if (ValorRestante > 0)
                    {
                        ControlUtils.ShowMessageBox("Não é possível realizar recebimentos parciais de parcelas de cartões.");
                        return;
                    }
                }

                FinanceiroCentroCustoVO centroCustoPadraoDinheiro = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoRecebimentoDinheiro(Recebimento.Operacao.Empresa);

                if (centroCustoPadraoDinheiro == null)
                {
                    throw new Exception("É necessário configurar um centro de custo para recebimentos em dinheiro nas preferências de empresa.");
                }

                UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);

                RegistradoraAberturaVO registradoraAbertura = null;

                // Renegotiations never pass a register, so PersistRecebimento receives null for
                // them; otherwise it receives the user's default register opening, or null if that
                // register is not open.
                if (IsRenegociacao == false)
                {
                    FinanceiroRegistradoraVO regPadrao = PreferenciaUsuarioFinanceiroBusiness.GetRegistradoraPadrao(PageUtils.GetEmpresaLogada(Page), usuarioLogado);

                    if (regPadrao != null)
                    {
                        registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(regPadrao);
                    }
                }

                DocumentoRecebimentoParcelaVO recebimentoParcelaVO = new DocumentoRecebimentoParcelaVO();
                // Counts this receipt's instalments that are already liquidated with an amount
                // greater than zero; a single one blocks conclusion, because every instalment
                // involved must still be open.
                var qtdLiquidadas = EntityUtils.Count(recebimentoParcelaVO, 
                    ExpressionList.New<Expression<Func<Object>>>(
                        () => recebimentoParcelaVO.DocumentoParcelaReceber.Id
                    ),
                    DetachedCriteria.New(
                        () => recebimentoParcelaVO.DocumentoRecebimento.Operacao.Id == Recebimento.Operacao.Id,
                        () => recebimentoParcelaVO.DocumentoRecebimento.Operacao.Empresa.Id == Recebimento.Operacao.Empresa.Id,
                        () => recebimentoParcelaVO.DocumentoParcelaReceber.ValorLiquidado > 0,
                        () => recebimentoParcelaVO.DocumentoParcelaReceber.Situacao.Liquidado == true
                    )
                );

                if (qtdLiquidadas > 0)
                {
                    throw new Exception("É necessário que todas as parcelas envolvidas no recebimento estejam abertas.");
                }

                // The capital is reread from the instalments before saving, so the values passed
                // below match the stored instalments.
                CalcularValoresTotais();
                // The amount actually received is the total minus what is still open. For example,
                // total 1030 with 30 remaining gives 1000.
                Decimal valorPagto = ValorTotal - ValorRestante;

                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        // OnGravarParcela is called for each instalment recorded, inside the same
                        // transaction, so boleto updates commit or roll back together with the
                        // receipt.
                        ContasReceberRecebimentoBusiness.GravarRecebimento(
                            em, 
                            new ConfirmarRecebimentoArgs()
                            {
                                Usuario = usuarioLogado,
                                Recebimento = Recebimento,
                                DocTipo = DocTipo,
                                ValorCapital = ValorCapital,
                                ValorTotal = ValorTotal,
                                ValorRestante = ValorRestante,
                                ValorRecebido = valorPagto,
                                ValorDescontoCapital = ValorDescontoCapital,
                                PercentualDescontoCapital = PercentualDescontoCapital,
                                ValorJuros = ValorJuros,
                                PercentualJuros = PercentualJuros,
                                ValorMulta = ValorMulta,
                                PercentualMulta = PercentualMulta,
                                ValorJurosMaximo = ValorJurosMaximo,
                                ValorMultaMaximo = ValorMultaMaximo,
                                IsRenegociacao = IsRenegociacao
                            },
                            OnGravarParcela
                        );

                        ContasReceberRecebimentoBusiness.PersistRecebimento(em, usuarioLogado, Recebimento, registradoraAbertura);

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                if (IsRenegociada == false)
                {
                    ControlUtils.ShowMessageBox("Recebimento concluído com sucesso.");
                }
                else
                {
                    ControlUtils.ShowMessageBox("Renegociação concluída com sucesso.");
                }

                // The print page opens only when the company preference asks for a receipt
                // printout at settlement.
                if (PreferenciaEmpresaFinanceiroBusiness.IsImprimirReciboNaBaixa(PageUtils.GetEmpresaLogada(Page)))
                {

                    AbrirTelaImpressao(Recebimento);

                }

                // The parent grid is cleared and reloaded so the settled instalments leave the
                // selection, and then the panel that hosts this page is closed.
                ControlUtils.Call(ExtHelper.ClearSelections("parent." + GridId));
                ControlUtils.Call(ExtHelper.ReloadGrid("parent." + GridId));
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Opens the print page for the receipt, passing its key and the people flag encrypted.
        /// Errors stay inside this method, so a printing problem does not turn a saved receipt into
        /// a failure message.
        /// </summary>
        private void AbrirTelaImpressao(DocumentoRecebimentoVO documentoRecebimento)
        {
            try
            {
                QueryStringArray queryString = QueryStringArray.New(
                    QueryString.New("DocumentoRecebimentoPrimaryKey", Veltatec.Base.Utils.EncryptUtils.Encrypt(documentoRecebimento.PrimaryKey)),
                    QueryString.New("IsBaixaPessoasDiferentes", Veltatec.Base.Utils.EncryptUtils.Encrypt(this.IsBaixaPessoasDiferentes.ToString()))
                );

                // Ensures the parent prefix appears exactly once: "tab1" becomes "parent.tab1",
                // while "parent.tab1" is left as it is.
                String parentButton = TabId.StartsWith("parent.") ? TabId : "parent." + TabId;

                WMImpressoes.AbrirPaginaImpressoes(Page, "Impressões de Recebimento", parentButton, "~/Operacoes/Impressoes/ContasReceber/FrmRecebimentoImpressoes.aspx", queryString, false, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Called by GravarRecebimento for each instalment; only boleto instalments are touched.
        /// The boleto row is read through the same manager, so it belongs to the open transaction,
        /// and it is flagged for a settlement remittance instead of a change remittance and stamped
        /// with the settlement time and user.
        /// </summary>
        void OnGravarParcela(IEntityManager em, DocumentoRecebimentoParcelaVO recebimentoParcela)
        {
            if (recebimentoParcela.DocumentoParcelaReceber.Tipo == DocumentoTipoEnum.Boleto)
            {
                BoletoParcelaReceberVO boletoParcela = new BoletoParcelaReceberVO();

                boletoParcela = EntityUtils.GetEntityByCriteria<BoletoParcelaReceberVO>(em,
                    boletoParcela,
                    ExpressionList.New<Expression<Func<Object>>>(() => boletoParcela.DocumentoParcelaReceber.Id),
                    DetachedCriteria.NewFromKeys(boletoParcela, recebimentoParcela.DocumentoParcelaReceber.PrimaryKey)
                );

                UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);

                boletoParcela.IsRemessaAlteracao = false;
                boletoParcela.IsRemessaBaixa = true;
                boletoParcela.DataUltimaBaixa = DateTime.Now;
                boletoParcela.UsuarioUltimaBaixa = usuarioLogado;

                em.Save(boletoParcela, () => boletoParcela.IsRemessaAlteracao, () => boletoParcela.IsRemessaBaixa, () => boletoParcela.DataUltimaBaixa);
            }
        }

        private void btnCancelar_Click(Object sender, DirectEventArgs e)
        {
            try
            {
                CancelarRecebimento();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Deletes the receipt and its postings in one transaction. The message is chosen inside
        /// the transaction but shown only after the commit, and any exception is rethrown after
        /// rollback to btnCancelar_Click, which shows it.
        /// </summary>
        private void CancelarRecebimento()
        {
            String msg;
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    
                    ContasReceberRecebimentoBusiness.ExcluirRecebimento(em, Recebimento);

                    if (IsRenegociada == false)
                    {
                        msg = "Recebimento cancelado.";
                    }
                    else
                    {
                        msg = "Renegociação cancelada.";
                    }
                    
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            ControlUtils.ShowMessageBox(msg);
            ControlUtils.Call(ControlUtils.GetDestroyParentControl());
        }

        private void btnUpdate_Click(Object sender, DirectEventArgs e)
        {
            UpdateRecebimento();
        }

        /// <summary>
        /// Builds the payment summary. It empties the child panel, switches to step 1, and hides
        /// the button panel when nothing remains. It then reads the posted totals per payment form
        /// and fills the labels, and decides which payment buttons are visible. The visibility
        /// rules run in sequence, so later rules override earlier ones: first by document type,
        /// then by the client's credit balance, then by the split flags.
        /// </summary>
        private void UpdateRecebimento()
        {
            panelRecebimento.ClearContent();

            panelAcoes.ActiveIndex = 1;
            if (ValorRestante <= 0)
            {
                panelBotoes.Hide();
                // Hiding the panel alone would leave its column width, so the client side
                // container width is also set to zero.
                ControlUtils.CallJavascript(String.Format("{0}.container.setWidth(0);", panelBotoes.ClientID));
            }

            Decimal vDinheiro = 0, vCartao = 0, vCheque = 0, vCredito = 0, vPix = 0;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                vDinheiro = ContasReceberRecebimentoBusiness.GetTotalLancadoDinheiro(em, Recebimento);
                vCartao = ContasReceberRecebimentoBusiness.GetTotalLancadoCartao(em, Recebimento);
                vCheque = ContasReceberRecebimentoBusiness.GetTotalLancadoCheque(em, Recebimento);
                vCredito = ContasReceberRecebimentoBusiness.GetTotalLancadoCredito(em, Recebimento);
                vPix = ContasReceberRecebimentoBusiness.GetTotalLancadoPix(em, Recebimento);
            }

            lblDinheiro.Text = FormaterUtils.FormatDecimal(vDinheiro);
            lblCartao.Text = FormaterUtils.FormatDecimal(vCartao);
            lblCheque.Text = FormaterUtils.FormatDecimal(vCheque);
            lblCredito.Text = FormaterUtils.FormatDecimal(vCredito);
            lblPix.Text = FormaterUtils.FormatDecimal(vPix);
            lblSubtotal.Text = FormaterUtils.FormatDecimal(ValorTotal);
            lblValorPago.Text = FormaterUtils.FormatDecimal(ValorTotal - ValorRestante);
            lblRestante.Text = FormaterUtils.FormatDecimal(ValorRestante);

            Decimal valorRecebido = vDinheiro + vCartao + vCheque + vCredito + vPix;
            Decimal valorTroco = 0;

            // Change is the excess received over the total. For example, 1100 received against
            // 1030 gives 70; paying less leaves it at zero.
            if (valorRecebido > ValorTotal)
            {
                valorTroco = valorRecebido - ValorTotal;
            }

            lblTroco.Text = FormaterUtils.FormatDecimal(valorTroco);

            String aux = Page.Request.QueryString["Cliente"];
            if (aux != null)
            {
                Cliente = ConvertibleUtils.ToDouble(aux);
            }

            // The duplicate button starts hidden on every refresh and is shown only for
            // renegotiated duplicates below.
            btnDuplicata.Hidden = true;

            switch (DocTipo)
            {
                case DocumentoTipoEnum.Duplicata:
                    // Renegotiating a duplicate allows only a new duplicate, so every other form
                    // is hidden; card-to-bank is not touched here.
                    if (IsRenegociada)
                    {
                        btnDuplicata.Hidden = false;
                        btnCartao.Hidden = true;
                        btnCheque.Hidden = true;
                        btnBoleto.Hidden = true;
                        btnCredito.Hidden = true;
                        btnVale.Hidden = true;
                        btnPix.Hidden = true;
                        btnDinheiro.Hidden = true;
                    }
                    else
                    {
                        btnCartao.Hidden = false;
                        btnCheque.Hidden = false;
                        btnCredito.Hidden = false;
                        btnVale.Hidden = false;
                        btnPix.Hidden = false;
                    }
                    break;

                case DocumentoTipoEnum.Boleto:
                    btnCheque.Hidden = false;
                    btnCredito.Hidden = false;
                    btnBoleto.Hidden = true;
                    btnVale.Hidden = true;
                    btnPix.Hidden = false;
                    break;

                case DocumentoTipoEnum.Cheque:
                    btnDinheiro.Hidden = false;
                    btnCartao.Hidden = false;
                    btnCheque.Hidden = false;
                    btnCredito.Hidden = false;
                    btnVale.Hidden = false;
                    btnPix.Hidden = false;
                    btnBoleto.Hidden = true;
                    break;

                // Card documents settle only through card-to-bank or credit, and the summary shows
                // paid and remaining instead of the per-form breakdown and change.
                case DocumentoTipoEnum.Cartao:
                    btnContaBancaria.Hidden = false;
                    btnCredito.Hidden = false;
                    btnDinheiro.Hidden = true;
                    btnCartao.Hidden = true;
                    btnCheque.Hidden = true;
                    btnBoleto.Hidden = true;
                    btnVale.Hidden = true;
                    btnPix.Hidden = true;
                    panelFormas.Hidden = true;
                    panelRestante.Hidden = false;
                    panelTroco.Hidden = true;
                    panelValorPago.Hidden = false;
                    break;
            }

            // Credit stays available only when the client has a positive balance; a balance of
            // zero or less hides it whatever the document type allowed.
            if (Recebimento.Cliente != null)
            {
                Decimal saldo = CreditoBusiness.GetSaldo(null, Recebimento.Cliente.Pessoa);
                if (saldo <= 0)
                {
                    btnCredito.Hidden = true;
                }
            }

            // When the payment is split across different people or posted separately, only cash,
            // unless the document is a card, and card-to-bank remain visible.
            if (IsBaixaPessoasDiferentes || IsBaixarDocumentosLancamentosSeparados)
            {

                if (DocTipo != DocumentoTipoEnum.Cartao)
                {
                    btnDinheiro.Hidden = false;
                }

                btnCartao.Hidden = true;
                btnCheque.Hidden = true;
                btnBoleto.Hidden = true;
                btnCredito.Hidden = true;
                btnVale.Hidden = true;
                btnPix.Hidden = true;
            }
            
        }

        /// <summary>
        /// Value from percentage. For example, 5% of capital 1000 gives a discount of 50.
        /// </summary>
        private void CalcularValorDescontoCapital()
        {
            ValorDescontoCapital = MathUtils.Round((PercentualDescontoCapital / 100) * ValorCapital);
        }

        /// <summary>
        /// Percentage from value, rounded to the box's decimals. For example, a discount of 50 on
        /// capital 1000 gives round(5000) / 1000 = 5.
        /// </summary>
        private void CalcularPercentualDescontoCapital()
        {
            PercentualDescontoCapital = MathUtils.RoundD(MathUtils.Round(ValorDescontoCapital * 100) / ValorCapital, txtPercentualDescontoCapital.CasasDecimais);
        }

        /// <summary>
        /// Interest is charged on the discounted capital. For example, 2% of 900 gives 18. A zero
        /// base yields zero interest.
        /// </summary>
        private void CalcularValorJuros()
        {
            if (ValorCapitalComDesconto != 0)
            {
                ValorJuros = MathUtils.Round((PercentualJuros / 100) * ValorCapitalComDesconto);
            }
            else
            {
                ValorJuros = 0;
            }
        }

        /// <summary>
        /// Same rule as interest. For example, 1% of 900 gives 9; a zero base yields zero.
        /// </summary>
        private void CalcularValorMulta()
        {
            if (ValorCapitalComDesconto != 0)
            {
                ValorMulta = MathUtils.Round((PercentualMulta / 100) * ValorCapitalComDesconto);
            }
            else
            {
                ValorMulta = 0;
            }
        }

        /// <summary>
        /// Percentage back from the interest value, so that value edits keep the percentage box
        /// consistent. For example, 18 on 900 gives 2; a zero base gives zero.
        /// </summary>
        private void CalcularPercentualJuros()
        {
            if (ValorCapitalComDesconto != 0)
            {
                PercentualJuros = MathUtils.RoundD(MathUtils.Round(ValorJuros * 100) / ValorCapitalComDesconto, txtPercentualJuros.CasasDecimais);
            }
            else
            {
                PercentualJuros = 0;
            }
        }

        /// <summary>
        /// Penalty percentage from value on the discounted capital. For example, 9 on 900 gives 1;
        /// a zero base gives zero.
        /// </summary>
        private void CalcularPercentualMulta()
        {
            if (ValorCapitalComDesconto != 0)
            {
                PercentualMulta = MathUtils.RoundD(MathUtils.Round(ValorMulta * 100) / ValorCapitalComDesconto, txtPercentualMulta.CasasDecimais);
            }
            else
            {
                PercentualMulta = 0;
            }
        }

        /// <summary>
        /// A new discount changes the base, so interest and penalty are recomputed from their
        /// existing percentages, and the percentages are then rederived to absorb rounding, before
        /// the total is updated.
        /// </summary>
        private void txtValorDescontoCapital_Blur(Object sender, DirectEventArgs e)
        {
            CalcularPercentualDescontoCapital();
            CalcularValorJuros();
            CalcularPercentualJuros();
            CalcularValorMulta();
            CalcularPercentualMulta();
            CalcularValoresTotais();
        }

        private void txtPercentualDescontoCapital_Blur(Object sender, DirectEventArgs e)
        {
            // A percentage above 100 is reset to zero instead of being capped, and the discount
            // value then follows it.
            if (PercentualDescontoCapital > 100)
            {
                PercentualDescontoCapital = 0;
            }

            CalcularValorDescontoCapital();
            CalcularValorJuros();
            CalcularPercentualJuros();
            CalcularValorMulta();
            CalcularPercentualMulta();
            CalcularValoresTotais();
        }

        /// <summary>
        /// Editing an amount updates its percentage; editing a percentage updates its amount.
        /// Either way the total is recomputed.
        /// </summary>
        private void txtValorJuros_Blur(Object sender, DirectEventArgs e)
        {
            CalcularPercentualJuros();
            CalcularValoresTotais();
        }

        private void txtPercentualJuros_Blur(Object sender, DirectEventArgs e)
        {
            CalcularValorJuros();
            CalcularValoresTotais();
        }

        private void txtValorMulta_Blur(Object sender, DirectEventArgs e)
        {
            CalcularPercentualMulta();
            CalcularValoresTotais();
        }

        private void txtPercentualMulta_Blur(Object sender, DirectEventArgs e)
        {
            CalcularValorMulta();
            CalcularValoresTotais();
        }

        /// <summary>
        /// Rereads the capital of every instalment linked to this receipt's operation and company,
        /// then sets the total to the discounted capital plus interest plus penalty. For example,
        /// capital 1000, discount 50, interest 18 and penalty 9 give 977.
        /// </summary>
        private void CalcularValoresTotais()
        {
            DocumentoRecebimentoParcelaVO parcela = new DocumentoRecebimentoParcelaVO();

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                IEnumerable<DocumentoParcelaReceberVO> docs = em.GetAllList(parcela, ExpressionList.New<Expression<Func<Object>>>(
                       () => parcela.DocumentoParcelaReceber.ValorCapitalTotal
                   ), EntityUtils.GetCriteria(() => parcela.DocumentoRecebimento.Operacao.Id == Recebimento.Operacao.Id, () => parcela.DocumentoRecebimento.Operacao.Empresa.Id == Recebimento.Operacao.Empresa.Id)).Select(x => x.DocumentoParcelaReceber);

                ValorCapital = ContasReceberRecebimentoBusiness.GetTotalCapital(docs.ToList());

                ValorTotal = ValorCapitalComDesconto + ValorJuros + ValorMulta;

                MathUtils.Round(ValorCapital);
                MathUtils.Round(ValorCapitalComDesconto);
                MathUtils.Round(ValorDescontoCapital);
                MathUtils.Round(ValorJurosMaximo);
                MathUtils.Round(ValorMultaMaximo);
                MathUtils.Round(ValorJuros);
                MathUtils.Round(ValorMulta);
                MathUtils.Round(ValorRestante);
                MathUtils.Round(ValorTotal);
                MathUtils.RoundD(PercentualDescontoCapital, txtPercentualDescontoCapital.CasasDecimais);
                MathUtils.RoundD(PercentualJuros, txtPercentualJuros.CasasDecimais);
                MathUtils.RoundD(PercentualMulta, txtPercentualMulta.CasasDecimais);
            }
        }

        /// <summary>
        /// Opens the new-duplicate page in the child panel to cover the remaining amount. Unlike
        /// the other buttons, it passes the operation key, the client key already encrypted, and
        /// the renegotiation flag as plain text.
        /// </summary>
        private void BtnDuplicata_Click(Object sender, DirectEventArgs e)
        {
            if (ValorRestante <= 0)
            {
                ControlUtils.ShowMessageBox("Não há valores restantes.");
                return;
            }

            String clientePrimaryKey = null;

            if (Recebimento.Cliente != null)
            {
                clientePrimaryKey = Veltatec.Base.Utils.EncryptUtils.Encrypt(Recebimento.Cliente.PrimaryKey);
            }

            panelAcoes.ActiveIndex = 2;
            // The remaining amount fills three slots: the maximum, the prefilled value and the
            // IsRenegociada field position. The btnUpdate ClientID lets the child page trigger a
            // refresh when it finishes.
            panelRecebimento.LoadContent(new LoadConfig(ControlUtils.ResolveUrl(Page, "~/Operacoes/Financeiro/ContasReceber/Duplicata/FrmInserirDuplicatas.aspx", String.Format(QueryStringRecebimento + "&IsRenegociada={6}&ValorPrePreenchido={7}&IsRecebimento={8}", "true", Veltatec.Base.Utils.EncryptUtils.Encrypt(Recebimento.Operacao.PrimaryKey), Veltatec.Base.Utils.EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), clientePrimaryKey, Veltatec.Base.Utils.EncryptUtils.Encrypt(btnUpdate.ClientID), Veltatec.Base.Utils.EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), IsRenegociada, Veltatec.Base.Utils.EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), "true")), LoadMode.Merge, true)
            {
                ShowMask = true
            });
        }

        /// <summary>
        /// Opens the card-to-bank page, looked up in the page repository by path so that its Id can
        /// go as PageId. It passes the receipt's own key rather than the operation's, and the
        /// separate-postings flag as 0 or 1.
        /// </summary>
        private void BtnContaBancaria_Click(Object sender, DirectEventArgs e)
        {
            if (ValorRestante <= 0)
            {
                ControlUtils.ShowMessageBox("Não há valores restantes.");
                return;
            }


            PageVO pagina = Repository.Paginas["~/Operacoes/Financeiro/ContasReceber/FrmRecebimentoParaCartao.aspx"];

            String clientePrimaryKey = null;

            if (Recebimento.Cliente != null)
            {
                clientePrimaryKey = Recebimento.Cliente.PrimaryKey;
            }

            string querystring = String.Format(QueryStringRecebimento + "&PageId={5}&IsRecebimento={6}&IsLancamentosSeparados={7}", "true", Veltatec.Base.Utils.EncryptUtils.Encrypt(Recebimento.PrimaryKey), Veltatec.Base.Utils.EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), Veltatec.Base.Utils.EncryptUtils.Encrypt(clientePrimaryKey), Veltatec.Base.Utils.EncryptUtils.Encrypt(btnUpdate.ClientID), pagina.Id, "true", FormaterUtils.FormatInteger(ConvertibleUtils.ToInteger(IsBaixarDocumentosLancamentosSeparados)));
            querystring = ControlUtils.ResolveUrl(Page, pagina.Url, querystring);

            panelAcoes.ActiveIndex = 2;
            panelRecebimento.LoadContent(new LoadConfig(querystring, LoadMode.Merge, true)
            {
                ShowMask = true
            });
        }

        /// <summary>
        /// Opens the cash page with the receipt key, the remaining amount as both maximum and
        /// prefilled value, and both split flags as 0 or 1. This is the one payment form left
        /// visible when payments are split.
        /// </summary>
        private void BtnDinheiro_Click(Object sender, DirectEventArgs e)
        {
            if (ValorRestante <= 0)
            {
                ControlUtils.ShowMessageBox("Não há valores restantes.");
                return;
            }
            PageVO pagina = Repository.Paginas["~/Operacoes/Financeiro/ContasReceber/FrmRecebimentoDinheiro.aspx"];

            String clientePrimaryKey = null;

            if (Recebimento.Cliente != null)
            {
                clientePrimaryKey = Recebimento.Cliente.PrimaryKey;
            }

            String url = String.Format(QueryStringRecebimento + "&PageId={5}&ValorPrePreenchido={6}&IsLancamentosSeparados={7}&IsBaixaPessoasDiferentes={8}&IsRecebimento={9}", "true", Veltatec.Base.Utils.EncryptUtils.Encrypt(Recebimento.PrimaryKey), Veltatec.Base.Utils.EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), Veltatec.Base.Utils.EncryptUtils.Encrypt(clientePrimaryKey), Veltatec.Base.Utils.EncryptUtils.Encrypt(btnUpdate.ClientID), pagina.Id, Veltatec.Base.Utils.EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), FormaterUtils.FormatInteger(ConvertibleUtils.ToInteger(IsBaixarDocumentosLancamentosSeparados)), FormaterUtils.FormatInteger(ConvertibleUtils.ToInteger(IsBaixaPessoasDiferentes)), "true");
            url = ControlUtils.ResolveUrl(Page, pagina.Url, url);

            panelAcoes.ActiveIndex = 2;
            panelRecebimento.LoadContent(new LoadConfig(url, LoadMode.Merge, true)
            {
                ShowMask = true
            });
        }

        /// <summary>
        /// Opens the card entry page at a fixed path, keyed by the operation, with the remaining
        /// amount as both maximum and prefilled value.
        /// </summary>
        private void BtnCartao_Click(Object sender, DirectEventArgs e)
        {
            if (ValorRestante <= 0)
            {
                ControlUtils.ShowMessageBox("Não há valores restantes."); return;
            }

            String clientePrimaryKey = null;

            if (Recebimento.Cliente != null)
            {
                clientePrimaryKey = Recebimento.Cliente.PrimaryKey;
            }

            String url = String.Format(QueryStringRecebimento + "&ValorPrePreenchido={5}&IsRecebimento={6}", "true", Veltatec.Base.Utils.EncryptUtils.Encrypt(Recebimento.Operacao.PrimaryKey), Veltatec.Base.Utils.EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), Veltatec.Base.Utils.EncryptUtils.Encrypt(clientePrimaryKey), Veltatec.Base.Utils.EncryptUtils.Encrypt(btnUpdate.ClientID), Veltatec.Base.Utils.EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), "true");
            url = ControlUtils.ResolveUrl(Page, "~/Operacoes/Financeiro/ContasReceber/Cartao/FrmInserirCartoes.aspx", url);

            panelAcoes.ActiveIndex = 2;
            panelRecebimento.LoadContent(new LoadConfig(url, LoadMode.Merge, true)
            {
                ShowMask = true
            });
        }

        /// <summary>
        /// Cheque entry works like card entry, but IsRecebimento comes before ValorPrePreenchido in
        /// the query.
        /// </summary>
        private void BtnCheque_Click(Object sender, DirectEventArgs e)
        {
            if (ValorRestante <= 0)
            {
                ControlUtils.ShowMessageBox("Não há valores restantes.");
                return;
            }

            String clientePrimaryKey = null;

            if (Recebimento.Cliente != null)
            {
                clientePrimaryKey = Recebimento.Cliente.PrimaryKey;
            }

            String url = String.Format(QueryStringRecebimento + "&IsRecebimento={5}&ValorPrePreenchido={6}", "true", Veltatec.Base.Utils.EncryptUtils.Encrypt(Recebimento.Operacao.PrimaryKey), Veltatec.Base.Utils.EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), Veltatec.Base.Utils.EncryptUtils.Encrypt(clientePrimaryKey), Veltatec.Base.Utils.EncryptUtils.Encrypt(btnUpdate.ClientID), "true", Veltatec.Base.Utils.EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)));
            url = ControlUtils.ResolveUrl(Page, "~/Operacoes/Financeiro/ContasReceber/Cheque/FrmInserirCheques.aspx", url);

            panelAcoes.ActiveIndex = 2;
            panelRecebimento.LoadContent(new LoadConfig(url, LoadMode.Merge, true)
            {
                ShowMask = true
            });
        }

        /// <summary>
        /// Boleto entry builds the same query as cheque entry, pointing to the boleto page.
        /// </summary>
        private void BtnBoleto_Click(Object sender, DirectEventArgs e)
        {
            if (ValorRestante <= 0)
            {
                ControlUtils.ShowMessageBox("Não há valores restantes.");
                return;
            }

            String clientePrimaryKey = null;

            if (Recebimento.Cliente != null)
            {
                clientePrimaryKey = Recebimento.Cliente.PrimaryKey;
            }

            String url = String.Format(QueryStringRecebimento + "&IsRecebimento={5}&ValorPrePreenchido={6}", "true", Veltatec.Base.Utils.EncryptUtils.Encrypt(Recebimento.Operacao.PrimaryKey), Veltatec.Base.Utils.EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), Veltatec.Base.Utils.EncryptUtils.Encrypt(clientePrimaryKey), Veltatec.Base.Utils.EncryptUtils.Encrypt(btnUpdate.ClientID), "true", Veltatec.Base.Utils.EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)));
            url = ControlUtils.ResolveUrl(Page, "~/Operacoes/Financeiro/ContasReceber/Boleto/FrmInserirBoletos.aspx", url);

            panelAcoes.ActiveIndex = 2;
            panelRecebimento.LoadContent(new LoadConfig(url, LoadMode.Merge, true)
            {
                ShowMask = true
            });
        }

        /// <summary>
        /// Opens the credit page from the repository, keyed by the receipt. UpdateRecebimento hides
        /// this button when the client has no positive balance.
        /// </summary>
        private void BtnCredito_Click(Object sender, DirectEventArgs e)
        {
            if (ValorRestante <= 0)
            {
                ControlUtils.ShowMessageBox("Não há valores restantes.");
                return;
            }

            PageVO pagina = Repository.Paginas["~/Operacoes/Financeiro/ContasReceber/FrmRecebimentoCredito.aspx"];

            String clientePrimaryKey = null;

            if (Recebimento.Cliente != null)
            {
                clientePrimaryKey = Recebimento.Cliente.PrimaryKey;
            }

            String url = String.Format(QueryStringRecebimento + "&PageId={5}&ValorPrePreenchido={6}&IsRecebimento={7}", "true", Veltatec.Base.Utils.EncryptUtils.Encrypt(Recebimento.PrimaryKey), Veltatec.Base.Utils.EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), Veltatec.Base.Utils.EncryptUtils.Encrypt(clientePrimaryKey), Veltatec.Base.Utils.EncryptUtils.Encrypt(btnUpdate.ClientID), pagina.Id, Veltatec.Base.Utils.EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), "true");
            url = ControlUtils.ResolveUrl(Page, pagina.Url, url);

            panelAcoes.ActiveIndex = 2;
            panelRecebimento.LoadContent(new LoadConfig(url, LoadMode.Merge, true)
            {
                ShowMask = true
            });
        }

        /// <summary>
        /// Opens the voucher page from the repository, with the same query layout as credit.
        /// </summary>
        private void BtnVale_Click(Object sender, DirectEventArgs e)
        {
            if (ValorRestante <= 0)
            {
                ControlUtils.ShowMessageBox("Não há valores restantes.");
                return;
            }

            PageVO pagina = Repository.Paginas["~/Operacoes/Financeiro/ContasReceber/FrmRecebimentoVale.aspx"];

            String clientePrimaryKey = null;

            if (Recebimento.Cliente != null)
            {
                clientePrimaryKey = Recebimento.Cliente.PrimaryKey;
            }

            String url = String.Format(QueryStringRecebimento + "&PageId={5}&ValorPrePreenchido={6}&IsRecebimento={7}", "true", Veltatec.Base.Utils.EncryptUtils.Encrypt(Recebimento.PrimaryKey), Veltatec.Base.Utils.EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), Veltatec.Base.Utils.EncryptUtils.Encrypt(clientePrimaryKey), Veltatec.Base.Utils.EncryptUtils.Encrypt(btnUpdate.ClientID), pagina.Id, Veltatec.Base.Utils.EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), "true");
            url = ControlUtils.ResolveUrl(Page, pagina.Url, url);

            panelAcoes.ActiveIndex = 2;
            panelRecebimento.LoadContent(new LoadConfig(url, LoadMode.Merge, true)
            {
                ShowMask = true
            });
        }

        /// <summary>
        /// Opens the Pix page from the repository, with the same query layout as credit and
        /// voucher.
        /// </summary>
        private void BtnPix_DirectClick(object sender, DirectEventArgs e)
        {
            if (ValorRestante <= 0)
            {
                ControlUtils.ShowMessageBox("Não há valores restantes.");
                return;
            }

            PageVO pagina = Repository.Paginas["~/Operacoes/Financeiro/ContasReceber/FrmRecebimentoPix.aspx"];

            String clientePrimaryKey = null;

            if (Recebimento.Cliente != null)
            {
                clientePrimaryKey = Recebimento.Cliente.PrimaryKey;
            }

            String url = String.Format(QueryStringRecebimento + "&PageId={5}&ValorPrePreenchido={6}&IsRecebimento={7}", "true", Veltatec.Base.Utils.EncryptUtils.Encrypt(Recebimento.PrimaryKey), Veltatec.Base.Utils.EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), Veltatec.Base.Utils.EncryptUtils.Encrypt(clientePrimaryKey), Veltatec.Base.Utils.EncryptUtils.Encrypt(btnUpdate.ClientID), pagina.Id, Veltatec.Base.Utils.EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(ValorRestante)), "true");
            url = ControlUtils.ResolveUrl(Page, pagina.Url, url);

            panelAcoes.ActiveIndex = 2;
            panelRecebimento.LoadContent(new LoadConfig(url, LoadMode.Merge, true)
            {
                ShowMask = true
            });
        }

        /// <summary>
        /// Going back to edit values is allowed only while nothing has been posted, that is, while
        /// the remaining amount still equals the total. Going back also clears the defined flag, so
        /// the values must be confirmed again.
        /// </summary>
        private void btnVoltar_Click(Object sender, DirectEventArgs e)
        {
            if (ValorRestante == ValorTotal)
            {
                IsValoresDefinidos = false;
                panelAcoes.ActiveIndex = 0;
            }
            else
            {
                ControlUtils.ShowMessageBox("Não é possível redefinir valores após lançamentos, primeiramente cancele a operação.");
            }
        }

        /// <summary>
        /// Configures the receipt grid when it is prepared. Rows are not loaded automatically and
        /// are not paged, since ConfirmarValores reloads the grid explicitly. Rows are ordered by
        /// due date and then by id.
        /// </summary>
        private void GridConsultaFrmLoad(ConsultaEventArgs args)
        {
            DocumentoRecebimentoParcelaVO entityInstance = new DocumentoRecebimentoParcelaVO();
            // The field is assigned the same instance that the column expressions below refer to.
            RecebimentoParcela = entityInstance;

            args.GridPanel.SearchConfig.Title = "Recebimento";

            if (IsRenegociacao)
            {
                panelAcoes.SetTitle("Renegociação");
            }

            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(
                () => entityInstance.DocumentoParcelaReceber.DataVencimento, 
                () => entityInstance.DocumentoParcelaReceber.Id
            );

            // Status icon column: the renderers are nested with IsLiquidada outermost, then
            // IsVencida, then IsVenceHoje, and the green circle is the innermost remaining case.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber, new ColumnMetaData()
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalRenderer(new ImageRenderer()
                {
                    ImageClass = "css-class-icon-GreenCheck",
                    Renderer = new EmptyRenderer()
                },
                new ConditionalRenderer(new ImageRenderer()
                {
                    ImageClass = "css-class-icon-RedCircle",
                    Renderer = new EmptyRenderer()
                },
                new ConditionalRenderer(new ImageRenderer()
                {
                    ImageClass = "css-class-icon-BlueCircle",
                    Renderer = new EmptyRenderer()
                }, new ImageRenderer()
                        {
                            ImageClass = "css-class-icon-GreenCircle",
                            Renderer = new EmptyRenderer()
                        },
                    ContaReceberDocumentoParcelaBusiness.IsVenceHoje),
                ContaReceberDocumentoParcelaBusiness.IsVencida),
                ContaReceberDocumentoParcelaBusiness.IsLiquidada)
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.NumeroDocumento, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Número",
                Width = 90,
                Alignment = Alignment.Right
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.DataEmissao, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Emissão",
                Width = 80,
                Renderer = new DateRenderer(),
                Alignment = Alignment.Right
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.DataVencimento, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Vencimento",
                Width = 80,
                Renderer = new ConditionalRenderer(new CustomTextRenderer()
                {
                    TextRenderer = new DateRenderer()
                },
                new CustomTextRenderer()
                {
                    TextRenderer = new DateRenderer(),
                },
                PelnoDex.Business.Operacoes.Financeiro.ContasReceber.ContaReceberDocumentoParcelaBusiness.IsVencida),
                Alignment = Alignment.Right
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ValorCapitalReceber, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Capital",
                Width = 90,
                Renderer = new DoubleRenderer(),
                Alignment = Alignment.Left
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.Parcela, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Parcela",
                Width = 75,
                Renderer = new IntegerRenderer(),
                Alignment = Alignment.Left
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.QuantidadeParcelas, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Qtd",
                Width = 50,
                Renderer = new IntegerRenderer(),
                Alignment = Alignment.Left
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.Situacao.Descricao, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Situação",
                Width = 90
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Id, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Contrato",
                Width = 80,
                Renderer = new IntegerRenderer(),
                Alignment = Alignment.Left
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ValorDescontoReceber, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Desconto",
                Width = 90,
                Renderer = new DoubleRenderer(),
                Alignment = Alignment.Left
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ValorJurosReceber, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Juros",
                Width = 90,
                Renderer = new DoubleRenderer(),
                Alignment = Alignment.Left
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ValorMultaReceber, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Multa",
                Width = 90,
                Renderer = new DoubleRenderer(),
                Alignment = Alignment.Left
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ValorTotalReceber, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Total",
                Width = 90,
                Renderer = new DoubleRenderer(),
                Alignment = Alignment.Left
            });

            // The grid's entity type is taken from the runtime type of the instance that the
            // column expressions use.
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = ((Object)entityInstance).GetType();
        }

        /// <summary>
        /// Typed access to the page's master as WMGenericBase.
        /// </summary>
        public WMGenericBase Master
        {
            get
            {
                return (WMGenericBase)base.Master;
            }
        }

        #endregion

    }
}
