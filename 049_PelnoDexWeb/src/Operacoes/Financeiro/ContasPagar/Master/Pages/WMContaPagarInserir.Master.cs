/*
 * Drives the screen for entering new accounts-payable parcels and re-running their split before
 * they are saved. A content page subscribes to the events. On load the query string and lookup
 * fields are set up, then PrepareControls gives the content page a chance to adjust the form. The
 * Lancar button validates the header fields and raises GridParcelasFillData so the content page
 * fills the parcel grid, which is then shown in a window. There the user can edit a parcel's value
 * (the rest are re-split to keep the total) and confirm. Confirming goes through the release
 * control, whose LiberacaoAceita event calls Inserir; Inserir raises InserirPacelas to persist the
 * parcels, applies any cost-center split and closes the tab.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Master.Pages;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using Ext.Net;
using PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages {
    /// <summary>
    /// Master page shared by the accounts-payable insert screens; the screen-specific work is
    /// delegated through the events declared below.
    /// </summary>
    public class WMContaPagarInserir : WMGenericClass {

        #region Controls

        protected UcCentroCustoRateio ucCentroCustoRateio;
        protected Viewport Viewport1;
        protected PPanel PPanel1;
        protected Toolbar Toolbar1;
        protected PButton btnLancar;
        protected PButton btnVoltar;
        protected PWindow Window;
        protected System.Web.UI.WebControls.ContentPlaceHolder contentInserirGrid;
        public PPanel PanelTitulo;
        protected CompositeField CompositeField1;
        protected PEntitySearchField txtPessoa;
        protected PTextBox txtPessoaDescricao;
        protected CompositeField cpfCentroCusto;
        protected PEntitySearchField txtCentroCusto;
        protected PTextBox txtCentroCustoDescricao;
        protected CompositeField cpfFormaPagamento;
        public PEntitySearchField TxtFormaPagamento;
        protected PTextBox txtFormaPagamentoDescricao;
        protected CompositeField cpfPortador;
        protected PEntitySearchField txtPortador;
        protected PTextBox txtPortadorDescricao;
        protected PTextBox txtParcelas;
        protected PTextBox txtValor;
        public PDateBox txtDataEmissao;
        protected PDateBox txtDataPrimeiroVencimento;
        protected PPanel PanelContentPlaces;
        protected System.Web.UI.WebControls.ContentPlaceHolder contentInserirCampos;
        protected PPanel PanelCamposAdicionais;
        protected System.Web.UI.WebControls.ContentPlaceHolder contentInsertCamposAdicionais;
        protected PTextBox txtReferencia;
        protected PTextArea txtObservacao;
        protected PHidden HiddenLiberacaoKey;
        protected PHidden HiddenPreFilters;

        #endregion Controls

        #region Properties

        /// <summary>
        /// Client id of the tab hosting this page, read from the TabId query value; used to hide or
        /// destroy that tab when leaving.
        /// </summary>
        public string TabPanelId { get; set; }

        public string GridPanelId { get; set; }

        /// <summary>
        /// Decrypted Operacao query value; when present, Inserir loads that operation and marks the
        /// arguments as not persisted, and the contract split button is not offered.
        /// </summary>
        public string OperacaoPrimaryKey { get; set; }

        /// <summary>
        /// Optional upper bound on the launched value, checked in LancarParcelas; null means no
        /// bound.
        /// </summary>
        public decimal? ValorMaximo { get; set; }

        /// <summary>
        /// Person loaded from the encrypted Pessoa keys; it only fills and locks the person field
        /// when IsRenegociada is also true.
        /// </summary>
        public PessoaVO Pessoa { get; set; }

        /// <summary>
        /// Decrypted ParentButton query value; when set, leaving the page hides the tab and clicks
        /// this button instead of destroying the tab.
        /// </summary>
        public string ParentButton { get; set; }

        /// <summary>
        /// Release control created in OnInit; its events route confirmation into
        /// VerificarLiberacoes, PreencherDadosLiberacao and Inserir.
        /// </summary>
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }

        /// <summary>
        /// Parcel grid; Page_Load dereferences it right after PrepareControls, so it must be
        /// assigned by then.
        /// </summary>
        public UcGridUnpersistentBaseControl GridParcelas { get; set; }

        /// <summary>
        /// Button that applies the value typed in TxtValorParcela to the selected parcel; like
        /// GridParcelas it must be set before Page_Load wires its click.
        /// </summary>
        public PButton BtnAlterar { get; set; }

        public bool IsRenegociada { get; set; }

        /// <summary>
        /// Edit box that receives the selected parcel's value on row select and is read by
        /// btnAlterar_Click.
        /// </summary>
        public PTextBox TxtValorParcela { get; set; }

        #endregion Properties

        #region Events

        /// <summary>
        /// Raised once per Page_Load after the lookup fields are configured and before the grid
        /// buttons are wired, so a handler can supply GridParcelas, BtnAlterar and TxtValorParcela.
        /// </summary>
        public event Action PrepareControls;

        public event Action<PelnoDexEntity> GridParcelasRowSelect;

        /// <summary>
        /// Raised by LancarParcelas after validation with the header data; the handler is expected
        /// to load the generated parcels into GridParcelas.
        /// </summary>
        public event Action<ContasPagarParcelasEventArgs> GridParcelasFillData;

        /// <summary>
        /// Extra validation from the content page; returning false stops LancarParcelas silently,
        /// so the handler must show its own message.
        /// </summary>
        public event Func<Boolean> ValidateForm;

        /// <summary>
        /// Called before any built-in check with the launched value by reference, so a handler can
        /// replace the value that is then validated and sent to GridParcelasFillData.
        /// </summary>
        public event BeginValidateFormDelegate BeginValidateForm;

        public event Action<PelnoDexEntity> AlterarParcelaClick;

        /// <summary>
        /// Veto on confirmation: returning false stops btnConfirmar_Click before the release check;
        /// with no subscriber confirmation always proceeds.
        /// </summary>
        public event Func<List<PelnoDexEntity>, Boolean> ConfirmarClick;

        /// <summary>
        /// Persists the parcels during Inserir; an exception is shown as a message and aborts the
        /// insert, while a null result raises an error.
        /// </summary>
        public event Func<ContasPagarParcelasEventArgs, List<DocumentoParcelaPagarVO>> InserirPacelas;

        #endregion Events

        #region Methods

        /// <summary>
        /// The release control is built here, before Page_Load, so it exists on every request and
        /// its server events can be routed back to this page.
        /// </summary>
        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
            OperacaoLiberacaoControl = new UcOperacaoLiberacao { ID = "OperacaoLiberacaoControl" };
            OperacaoLiberacaoControl.LiberacaoAceita += Inserir;
            OperacaoLiberacaoControl.VerificarLiberacoes += VerificarLiberacoes;
            OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;
            PanelTitulo.Controls.Add(OperacaoLiberacaoControl);
        }

        /// <summary>
        /// Copies the panel title into the release request's observation so the supervisor sees
        /// which screen asked for it.
        /// </summary>
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao) {
            operacaoLiberacao.Observacao = PanelTitulo.Title;
        }

        protected override void Page_Load(Object sender, EventArgs e) {
            base.Page_Load(sender, e);

            // The hidden fields live in the markup, so they are handed to the release control on
            // each load rather than in OnInit.
            OperacaoLiberacaoControl.HiddenLiberacaoKey = HiddenLiberacaoKey;
            OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = HiddenPreFilters;

            try {

                //Faz set dos tamanhos dos campos entidades que compõem a máscara tela
                SetControlsMaxLength();

                //Faz parse de campos na querystring
                if (Page.Request.QueryString.Count > 0) {
                    // All query values except TabId, GridId and IsRenegociada arrive encrypted and
                    // are decrypted before use.
                    NameValueCollection qsCol = Page.Request.QueryString;
                    TabPanelId = qsCol["TabId"];
                    GridPanelId = qsCol["GridId"];
                    OperacaoPrimaryKey = EncryptUtils.Decrypt(qsCol["Operacao"]);
                    if (qsCol["ValorMaximo"] != null) {

                        // Parsed with Brazilian number formatting, so a decrypted "1.234,56"
                        // becomes 1234.56.
                        ValorMaximo = ConvertibleUtils.ToDecimalPTBR(EncryptUtils.Decrypt(qsCol["ValorMaximo"]));
                    }
                    if (qsCol["ParentButton"] != null) {
                        ParentButton = EncryptUtils.Decrypt(qsCol["ParentButton"]);
                        // With a parent button, Voltar hides this tab and then clicks that button;
                        // otherwise it destroys the tab, matching what Inserir does after saving.
                        btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl(TabPanelId);
                        btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(ParentButton);
                    } else {
                        btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl(TabPanelId);
                    }
                    if (qsCol["Pessoa"] != null) {
                        Pessoa = EntityUtils.GetEntityByKeys(new PessoaVO(), EncryptUtils.Decrypt(qsCol["Pessoa"]));
                    }
                    if (qsCol["IsRenegociada"] != null) {
                        IsRenegociada = ConvertibleUtils.ToBoolean(qsCol["IsRenegociada"]);
                    }
                    if (qsCol["ValorPrePreenchido"] != null) {
                        // Only applied on the first load so a value the user has typed survives
                        // postbacks.
                        if (!IsPostBack) {
                            txtValor.SetTextValue(ConvertibleUtils.ToDecimalPTBR(EncryptUtils.Decrypt(qsCol["ValorPrePreenchido"])), false);
                        }
                    }
                }

                // Each lookup field is bound to its entity type, given its description box, its
                // search page and the handlers that open the search on trigger click or special
                // key.
                PessoaVO pessoa = new PessoaVO();
                txtPessoa.SetDataColumn(() => pessoa);
                txtPessoa.DefaultTextControl = txtPessoaDescricao;
                txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
                txtPessoa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtPessoa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();
                TxtFormaPagamento.SetDataColumn(() => formaPagamento);
                TxtFormaPagamento.DefaultTextControl = txtFormaPagamentoDescricao;
                // Restricts the payment-form lookup to records whose IsInativo is false.
                TxtFormaPagamento.AddPreFilter(() => formaPagamento.IsInativo, false);
                TxtFormaPagamento.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroFormaPagamento.aspx";
                TxtFormaPagamento.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                TxtFormaPagamento.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // On blur the chosen payment form decides whether the parcel count is editable or
                // fixed.
                TxtFormaPagamento.DirectEvents.Blur.Event += txtFormaPagamento_Blur;

                FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                txtCentroCusto.SetDataColumn(() => centroCusto);
                txtCentroCusto.DefaultTextControl = txtCentroCustoDescricao;
                txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                FinanceiroPortadorVO portador = new FinanceiroPortadorVO();
                txtPortador.SetDataColumn(() => portador);
                txtPortador.DefaultTextControl = txtPortadorDescricao;
                txtPortador.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroPortador.aspx";
                txtPortador.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtPortador.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtObservacao.IgnoreBlurInitValue = true;

                // A renegotiation locks the person to the one passed in the query string.
                if (Pessoa != null && IsRenegociada) {
                    txtPessoa.SetTextValue(Pessoa);
                    txtPessoa.Disabled = true;
                }

                if (PrepareControls != null) {
                    PrepareControls();
                }

                //Configura botões de seleção de parcela

                PButton btnConfirmar = new PButton();
                // The grid buttons are created on every request, postbacks included, because
                // dynamically added controls must exist again for their click events to be raised.
                btnConfirmar.ID = "btnConfirmar";
                btnConfirmar.Text = "Confirmar";
                btnConfirmar.IconCls = "css-class-btnConfirmar";
                btnConfirmar.DirectClick += btnConfirmar_Click;

                PButton btnVoltarGrid = new PButton();
                btnVoltarGrid.ID = "btnVoltar";
                btnVoltarGrid.Text = "Voltar";
                btnVoltarGrid.IconCls = "css-class-btnVoltar";
                btnVoltarGrid.IsBlockScreen = false;
                // Grid Voltar only hides the window on the client; it takes no server round trip,
                // hence IsBlockScreen is false.
                btnVoltarGrid.Listeners.Click.Handler += ControlUtils.GetHideWindowScript(this.Window.ClientID);

                // Hiding the parcel window discards any pending release state.
                Window.DirectEvents.Hide.Event += Window_BeforeClose;

                BtnAlterar.DirectEvents.Click.Event += btnAlterar_Click;

                // The client blocks the screen when a row is selected and unblocks it when the
                // server row-select event completes, so edits cannot race the value copy.
                GridParcelas.EntityGridUnpersistent.RowSelect += GridParcelas_RowSelect;
                ((RowSelectionModel)GridParcelas.EntityGridUnpersistent.GridPanel.SelectionModel.Primary).Listeners.RowSelect.Handler += ExtHelper.BlockScreen();
                ((RowSelectionModel)GridParcelas.EntityGridUnpersistent.GridPanel.SelectionModel.Primary).DirectEvents.RowSelect.Complete += ExtHelper.UnblockScreen();
                GridParcelas.EntityGridUnpersistent.HidePagination();

                GridParcelas.EntityGridUnpersistent.ToolBarItems.Add(btnConfirmar);
                GridParcelas.EntityGridUnpersistent.ToolBarItems.Add(btnVoltarGrid);

                // Contract split is only offered for entries not tied to an existing operation;
                // Inserir applies the split under the same condition.
                if (String.IsNullOrEmpty(OperacaoPrimaryKey)) {
                    PButton btnRateio = new PButton();
                    btnRateio.ID = "btnRateio";
                    btnRateio.Text = "Ratear Contrato";
                    btnRateio.IconCls = "css-class-icon-Rateio";
                    btnRateio.DirectClick += btnRateio_Click;
                    GridParcelas.EntityGridUnpersistent.ToolBarItems.Add(btnRateio);
                }

                // Emission date defaults to today only on the first load.
                if (!IsPostBack) {
                    txtDataEmissao.SetTextValue(DateTime.Now);
                }
            } catch (Exception ex) {
                // Any setup failure is reported as an application error instead of breaking the
                // page.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void GridParcelas_RowSelect(object sender, DirectEventArgs e) {
            DocumentoParcelaPagarImpl entity = GridParcelas.GetSelectedEntity<DocumentoParcelaPagarImpl>();
            // Copies the selected parcel's value into the edit box and focuses it, so the user can
            // change it and press BtnAlterar.
            TxtValorParcela.SetTextValue(entity.DocumentoParcelaPagar.ValorCapitalTotal, false);
            ControlUtils.Call(TxtValorParcela.SetFocus());
            if (GridParcelasRowSelect != null) {
                GridParcelasRowSelect(entity);
            }
        }

        /// <summary>
        /// Replaces the selected parcel's value and re-splits what remains of the original total
        /// evenly over the later parcels, rounding down to cents and putting any leftover cent on
        /// the last parcel.
        /// </summary>
        private void btnAlterar_Click(object sender, DirectEventArgs e) {
            try {
                // Nothing to change when no row is selected; SelectedIndex is negative in that
                // case.
                RowSelectionModel selectionModel = GridParcelas.EntityGridUnpersistent.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (selectionModel.SelectedIndex < 0) {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }
                string selectedId = GridParcelas.GetSelectedId;
                decimal valorNovo = TxtValorParcela.GetDecimalValue();

                List<DocumentoParcelaPagarImpl> parcelas = GridParcelas.GetEntityList<DocumentoParcelaPagarImpl>();
                // The grand total before the edit; the re-split keeps the sum of all parcels equal
                // to it.
                decimal valorOriginalTotal = parcelas.Sum(parcela => parcela.DocumentoParcelaPagar.ValorCapitalTotal);

                // Sum of parcels numbered before the selected one, plus the new value; if this
                // exceeds the total, the later parcels would need negative values, so the edit is
                // refused.
                decimal valorAcumulado
                   = parcelas
                   .Where(x => x.DocumentoParcelaPagar.Parcela < ConvertibleUtils.ToInteger(selectedId))
                   .Sum(parcela => parcela.DocumentoParcelaPagar.ValorCapitalTotal);

                valorAcumulado = valorAcumulado + valorNovo;

                if (valorAcumulado > valorOriginalTotal) {
                    throw new Exception("O valor da parcela não pode exceder o total do montande lançado.");
                }

                // Parcels touched by the edit, keyed by their formatted parcel number, which is
                // the same form as the grid row id.
                Dictionary<string, DocumentoParcelaPagarImpl> parcelasSalvar = new Dictionary<string, DocumentoParcelaPagarImpl>(); //Todas as parcelas alteradas
                decimal diferenca = 0; //Diferença para novo valor da parcela
                decimal diferencaNaoCorrigida = 0;
                decimal valorAcumuladoAux = 0;
                decimal totalAcumulado = 0;

                // Stays null until the selected parcel is reached; a comparison with a null int?
                // is false, so parcels before it are left unchanged.
                int? parcelaVerificacao = null;
                int parcelaAtual = 0;
                // parcelaAtual counts grid positions, so parcelas.Count - parcelaAtual is the
                // number of rows after the selected one.
                foreach (var parcela in parcelas) {
                    parcelaAtual++;
                    if (FormaterUtils.FormatInteger(parcela.DocumentoParcelaPagar.Parcela) == (string)selectedId) {
                        parcela.DocumentoParcelaPagar.ValorCapitalTotal = valorNovo;
                        parcelaVerificacao = parcela.DocumentoParcelaPagar.Parcela;

                        // totalAcumulado holds only the parcels before this one here, so diferenca
                        // is what the later parcels must share.
                        diferenca = valorOriginalTotal - totalAcumulado - valorNovo;

                        diferencaNaoCorrigida = diferenca;

                        if (diferenca >= 0 && (parcelas.Count - parcelaAtual) > 0) {
                            // Example: four parcels of 25 and parcel 1 set to 30 gives diferenca
                            // 70; 70 / 3 rounded down is 23.33, the three later parcels get 23.33
                            // each, and 0.01 is left in diferencaNaoCorrigida.
                            valorAcumuladoAux = MathUtils.RoundDown(diferenca / (parcelas.Count - parcelaAtual), 2);
                            // A zero share means the remainder cannot cover one cent per later
                            // parcel, e.g. total 100 with parcel 1 set to 100.
                            if (valorAcumuladoAux <= 0) {
                                throw new Exception("Não é possível alterar para um valor que deixe outras parcelas com valor zero.");
                            }
                        }
                        parcelasSalvar.AddOverride(parcela.DocumentoParcelaPagar.Parcela.FormatInteger(), parcela);
                    }

                    // Every parcel after the selected one gets the equal share, and the share is
                    // deducted from the uncorrected difference.
                    if (parcela.DocumentoParcelaPagar.Parcela > parcelaVerificacao) {
                        parcela.DocumentoParcelaPagar.ValorCapitalTotal = valorAcumuladoAux;
                        diferencaNaoCorrigida -= parcela.DocumentoParcelaPagar.ValorCapitalTotal;
                        parcelasSalvar.AddOverride(parcela.DocumentoParcelaPagar.Parcela.FormatInteger(), parcela);
                    }

                    // Runs after the update, so for later rows it adds the new values.
                    totalAcumulado += parcela.DocumentoParcelaPagar.ValorCapitalTotal;
                }

                //Validação para acertar a última parcela caso a diferença tenha ficado quebrada
                if (diferencaNaoCorrigida != 0) {
                    // The remaining cents go onto the last parcel, e.g. 23.33 + 0.01 = 23.34 in
                    // the example above. When the selected parcel is itself the last, no share is
                    // computed and the whole difference goes back onto it. Example: four parcels
                    // of 25 with parcel 4 set to 20 ends with parcel 4 at 25 again.
                    DocumentoParcelaPagarImpl parcelaAcerto = parcelas.Last();
                    parcelaAcerto.DocumentoParcelaPagar.ValorCapitalTotal += diferencaNaoCorrigida;

                    // A negative leftover could push the last parcel to zero or below, which is
                    // refused like a zero share.
                    if (parcelaAcerto.DocumentoParcelaPagar.ValorCapitalTotal <= 0) {
                        throw new Exception("Não é possível alterar para um valor que deixe outras parcelas com valor zero.");
                    }

                    parcelasSalvar.AddOverride(parcelaAcerto.DocumentoParcelaPagar.Parcela.FormatInteger(), parcelaAcerto);
                }

                // Handed the selected parcel after its new value is applied; indexing by
                // selectedId assumes the loop found a parcel with that number.
                if (AlterarParcelaClick != null) {
                    AlterarParcelaClick(parcelasSalvar[((string)selectedId)]);
                }

                // Pushes every touched parcel back into the grid row with the same id, then
                // reselects the edited row and refocuses the edit box for the next change.
                foreach (var parcela in parcelasSalvar) {
                    GridParcelas.EntityGridUnpersistent.UpdateGrid(parcela.Value.DocumentoParcelaPagar.Parcela.FormatInteger(), parcela.Value);
                }
                ControlUtils.Call(ExtHelper.SelectById(GridParcelas.EntityGridUnpersistent.RowSelModel, selectedId));
                ControlUtils.Call(TxtValorParcela.SetFocus());
            } catch (Exception ex) {
                // Validation exceptions from the re-split show up only as a message box; the grid
                // is left unchanged.
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private void Window_BeforeClose(Object sender, DirectEventArgs e) {
            OperacaoLiberacaoControl.ClearOperacaoLiberacao();
        }

        /// <summary>
        /// A payment form without a maximum fixes the count to its QuantidadeParcelas and locks the
        /// field; one with a maximum leaves the field editable, and LancarParcelas then caps it.
        /// </summary>
        private void txtFormaPagamento_Blur(object sender, DirectEventArgs e) {
            PEntitySearchField searchField = (PEntitySearchField)sender;
            FinanceiroFormaPagamentoVO vo = searchField.GetEntity<FinanceiroFormaPagamentoVO>();
            if (vo != null) {
                if (vo.UsaMaxParcelas) {
                    txtParcelas.ReadOnly = false;
                } else {
                    txtParcelas.ReadOnly = true;
                    txtParcelas.Text = FormaterUtils.FormatInteger(vo.QuantidadeParcelas);
                }
            }
        }

        /// <summary>
        /// Sends every row of the grid to the content page for approval before the release check
        /// starts.
        /// </summary>
        private void btnConfirmar_Click(object sender, DirectEventArgs e) {
            List<PelnoDexEntity> parcelas = GridParcelas.GetEntityList<PelnoDexEntity>();

            Boolean retorno = true;
            if (ConfirmarClick != null) {
                retorno = ConfirmarClick(parcelas);
            }

            if (!retorno) {
                return;
            }

            // Hands over to the release control; its LiberacaoAceita event was wired in OnInit to
            // Inserir, which does the actual save.
            OperacaoLiberacaoControl.OnVerificarLiberacoes();
        }

        /// <summary>
        /// Opens the cost-center split with a transient open parcel carrying the whole launched
        /// value, so the split is sized on the full contract amount.
        /// </summary>
        private void btnRateio_Click(object sender, DirectEventArgs e) {
            try {
                DocumentoParcelaPagarVO parcela = new DocumentoParcelaPagarVO();
                parcela.ValorCapitalTotal = txtValor.GetDecimalValue();
                parcela.Situacao = DocumentoSituacaoBusiness.GetDocumentoSituacao(DocumentoSituacaoEnum.Aberto);
                ucCentroCustoRateio.Open(parcela);
            }catch (Exception ex) {
                throw ex;
            }
        }

        protected void btnLancar_Click(object sender, DirectEventArgs e) {
            LancarParcelas();
        }

        /// <summary>
        /// Validates the header fields in a fixed order, builds the parcel arguments, lets the
        /// content page generate the grid and then shows the parcel window.
        /// </summary>
        protected void LancarParcelas() {
            try {
                PessoaVO pessoa = txtPessoa.GetEntity<PessoaVO>();

                FinanceiroFormaPagamentoVO formaPagamento = TxtFormaPagamento.GetEntity<FinanceiroFormaPagamentoVO>();

                FinanceiroPortadorVO portador = txtPortador.GetEntity<FinanceiroPortadorVO>();

                decimal valorParcelas = txtValor.GetDecimalValue();

                // An empty count becomes -1, which passes the zero check below and reaches the
                // content page as is.
                Int32 quantidadeParcelas = (txtParcelas.IsEmpty) ? -1 : txtParcelas.GetIntegerValue();

                FinanceiroCentroCustoVO centoCusto = txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();

                DateTime? primeiroVencimento = txtDataPrimeiroVencimento.GetDateTime();

                DateTime? dataEmissao = txtDataEmissao.GetDateTime();

                // Runs before the checks below, so any value it substitutes is what gets
                // validated.
                if (BeginValidateForm != null) {
                    BeginValidateForm(ref valorParcelas);
                }

                // Thrown rather than shown directly, but the catch below turns it into the same
                // kind of message box.
                if (dataEmissao == null) {
                    throw new Exception("É necessário preencher a data de emissão.");
                }

                // Each missing lookup shows a message, focuses its field and stops without
                // touching the grid.
                if (pessoa == null) {
                    ControlUtils.ShowMessageBox("É necessário selecionar um cliente.");
                    txtPessoa.Focus();
                    return;
                }

                if (centoCusto == null) {
                    ControlUtils.ShowMessageBox("É necessário selecionar um centro de custo.");
                    txtCentroCusto.Focus();
                    return;
                }

                if (formaPagamento == null) {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma forma de pagamento.");
                    TxtFormaPagamento.Focus();
                    return;
                }

                // The typed count is checked against the form's maximum only when the form uses
                // one; otherwise the blur handler already fixed the count.
                if (formaPagamento.UsaMaxParcelas) {
                    int quantidadeInformada = txtParcelas.GetIntegerValue();
                    if (quantidadeInformada > formaPagamento.QuantidadeParcelas) {
                        ControlUtils.ShowMessageBox(string.Format("Você não pode adicionar mais que {0} parcelas!", formaPagamento.QuantidadeParcelas));
                        txtParcelas.Focus();
                        return;
                    }
                }

                if (quantidadeParcelas == 0) {
                    ControlUtils.ShowMessageBox("A quantidade de parcelas deve ser maior que zero.");
                    txtValor.Focus();
                    return;
                }

                // Zero or negative values are refused before the optional ValorMaximo bound is
                // tested.
                if (valorParcelas <= 0) {
                    ControlUtils.ShowMessageBox("O valor deve ser maio que zero.");
                    txtValor.Focus();
                    return;
                }

                if (ValorMaximo != null && valorParcelas > ValorMaximo) {
                    ControlUtils.ShowMessageBox(String.Format("O valor não pode ser maior que {0}.", ValorMaximo));
                    txtValor.Focus();
                    return;
                }

                // The content page's own validation runs last, only after all built-in checks have
                // passed.
                if (ValidateForm != null) {
                    if (!ValidateForm()) {
                        return;
                    }
                }

                //Recupera parcelas
                GridParcelas.ClearData();

                // The grid is cleared first, so the handler below always fills it from scratch.
                ContasPagarParcelasEventArgs args = new ContasPagarParcelasEventArgs();
                args.FormaPagamento = formaPagamento;
                args.Portador = portador;
                args.Pessoa = txtPessoa.GetEntity<PessoaVO>();
                // Company and user come from the logged-in session, not from the form.
                args.Empresa = PageUtils.GetEmpresaLogada(this.Page);
                args.Usuario = PageUtils.GetUsuarioLogado(this.Page);
                args.CentroCusto = centoCusto;
                args.Valor = valorParcelas;
                args.QuantidadeParcelas = quantidadeParcelas;
                args.DataEmissao = dataEmissao;
                args.PrimeiroVencimento = primeiroVencimento;
                args.Referencia = txtReferencia.Text;
                args.Observacao = txtObservacao.Text;

                if (GridParcelasFillData != null) {
                    GridParcelasFillData(args);
                }

                // The window opens even when no GridParcelasFillData handler is attached, in which
                // case the grid stays empty.
                this.Window.Show();
            } catch (Exception ex) {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        protected void VerificarLiberacoes() {
            var pessoa = txtPessoa.GetEntity<PessoaVO>();
            var valorParcelas = txtValor.GetDecimalValue();
        }

        /// <summary>
        /// Rebuilds the header arguments from the form fields (value, count and dates are not set
        /// here) and asks the content page to persist the parcels.
        /// </summary>
        protected void Inserir() {
            ContasPagarParcelasEventArgs args = new ContasPagarParcelasEventArgs();
            args.FormaPagamento = TxtFormaPagamento.GetEntity<FinanceiroFormaPagamentoVO>();
            args.Portador = txtPortador.GetEntity<FinanceiroPortadorVO>();
            args.Pessoa = txtPessoa.GetEntity<PessoaVO>();
            args.Empresa = PageUtils.GetEmpresaLogada(Page);
            args.Usuario = PageUtils.GetUsuarioLogado(Page);
            args.CentroCusto = txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();
            args.Referencia = txtReferencia.Text;
            args.Observacao = txtObservacao.Text;
            // Persisted is true for a stand-alone entry and false when the parcels belong to an
            // existing operation.
            args.Persisted = true;

            if (!String.IsNullOrEmpty(OperacaoPrimaryKey)) {
                args.Operacao = new OperacaoVO();
                OperacaoVO operacao = new OperacaoVO();
                // Loads the operation whose Id and Empresa.Id match the key taken from the query
                // string.
                args.Operacao = EntityUtils.GetEntityByCriteria(operacao, ExpressionList.New(() => operacao.Id, () => operacao.Empresa.Id), DetachedCriteria.NewFromKeys(operacao, OperacaoPrimaryKey));
                args.Persisted = false;
            }

            //recupera parcelas
            List<DocumentoParcelaPagarVO> parcelas = new List<DocumentoParcelaPagarVO>();
            // A failure here keeps the window open so the user can fix the data and confirm again.
            try {
                if (InserirPacelas != null) {
                    parcelas = InserirPacelas(args);
                }
            } catch (Exception e) {
                ControlUtils.ShowMessageBox(e.Message);
                return;
            }

            // Not caught here, unlike failures raised inside the handler.
            if (parcelas == null)
                throw new Exception("Erro ao recuperar parcelas lançadas. Por favor entre em contato com o suporte.");

            // The saved parcels are passed to the split as financial records.
            List<IRegistroFinanceiro> registroFinanceiroList = new List<IRegistroFinanceiro>();
            foreach (var parcela in parcelas)
                registroFinanceiroList.Add(parcela);

            // The split is applied only when the Ratear Contrato button was offered and the user
            // filled at least one split line.
            if (String.IsNullOrEmpty(OperacaoPrimaryKey)) {
                List<CentroCustoRateioVO> centroCustoRateioList = ucCentroCustoRateio.GetCentroCustoRateioList();
                if (centroCustoRateioList.Count > 0) {
                    UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);
                    CentroCustoRateioBusiness.CentroCustoRatearContrato(usuarioLogado, centroCustoRateioList, registroFinanceiroList);
                }
            }

            // After saving, the window closes and the tab is left the same way Voltar leaves it:
            // with a parent button it is hidden and the parent clicked, otherwise it is destroyed.
            this.Window.Hide();

            if (ParentButton != null) {
                ControlUtils.Call(ControlUtils.GetHideParentControl(TabPanelId));
                ControlUtils.Call(ControlUtils.GetParentButtonClick(ParentButton));
            } else {
                ControlUtils.Call(ControlUtils.GetDestroyParentControl(TabPanelId));
            }
        }

        /// <summary>
        /// Input limits follow the column sizes declared on DocumentoParcelaPagarVO, so the form
        /// cannot take text the parcel columns cannot store.
        /// </summary>
        public void SetControlsMaxLength() {
            DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();
            txtObservacao.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => documentoParcela.Observacoes).StringMaxSize;
            txtParcelas.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => documentoParcela.Parcela).StringMaxSize;
            txtReferencia.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => documentoParcela.Referencia).StringMaxSize;
            txtValor.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => documentoParcela.ValorCapitalTotal).StringMaxSize;
        }

        /// <summary>
        /// Typed access to the outer master page; the cast fails if the page is nested in any other
        /// master type.
        /// </summary>
        public WMGenericBase Master {
            get {
                return (WMGenericBase)base.Master;
            }
        }

        #endregion Methods

    }
}
