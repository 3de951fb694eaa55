/*
 * Records a receipt against a receivable operation paid with a credit voucher ("vale"). Page_Load
 * decrypts the query-string parameters into instance fields on every request and wires the lookup
 * and blur events. On first load it also defaults the cost center, from the company preference or
 * else from the first parcel of the operation. Leaving the voucher field looks up the voucher,
 * shows its balance and lowers the amount if it exceeds it. Confirm validates the cost center, the
 * amount, the caller's cap and the balance, then saves a credit movement and a cash receipt
 * operation in one transaction.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using PelnoDex.Business.Cadastros.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber
{
    public partial class FrmRecebimentoVale : WPGenerica
    {
        /// <summary>
        /// Decrypted from the "Operacao" parameter and used to load the parcels; stays null when
        /// the request carries no query string.
        /// </summary>
        private string operacaoPrimaryKey;
        /// <summary>
        /// Null when the caller sends no "ValorMaximo", in which case BtnConfirmar_Click applies no
        /// cap beyond the voucher balance.
        /// </summary>
        private decimal? valorMaximo;
        /// <summary>
        /// Non-null means the page runs inside a parent window: Voltar and a successful confirm
        /// hide it and click this parent button instead of destroying or clearing.
        /// </summary>
        private string parentButton;
        /// <summary>
        /// Both are reassigned in Page_Load on every request, which the direct-event handlers rely
        /// on because the page object is rebuilt per request.
        /// </summary>
        private UsuarioVO usuario;
        private EmpresaVO empresa;

        public new WMGenericBase Master
        {
            get
            {
                return (WMGenericBase)base.Master;
            }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                base.Page_Load(sender, e);

                FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                txtCentroCusto.SetDataColumn(() => centroCusto);
                txtCentroCusto.DefaultTextControl = txtCentroCustoDescricao;
                txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // Client-side guard run before the server blur event: a code that is not 13
                // characters long resets the balance label to 0,00, and returning false stops
                // TxtIdControle_Blur from being called, so no lookup is made for a 12-character
                // entry.
                txtIdControle.DirectEvents.Blur.Before = @"
                    if (this.getValue().length != 13) {
                        " + lblSaldo.ClientID + @".setValue('0,00');
                        return false;
                    }
                ";
                txtIdControle.DirectEvents.Blur.Event += TxtIdControle_Blur;
                txtValor.NextComponentFocus = btnConfirmar;

                if (Request.QueryString.Count > 0)
                {
                    NameValueCollection parameters = Request.QueryString;

                    // Convert.ToInt32 turns a missing page id into 0.
                    PageId = Convert.ToInt32(parameters[QUERY_STRING_PAGE_ID]);
                    operacaoPrimaryKey = EncryptUtils.Decrypt(parameters["Operacao"]);

                    if (parameters["ValorMaximo"] != null)
                    {
                        this.valorMaximo = EncryptUtils.Decrypt(parameters["ValorMaximo"]).ToDecimalPTBR();
                    }

                    if (parameters["ValorPrePreenchido"] != null)
                    {
                        decimal valorPrePreenchido = EncryptUtils.Decrypt(parameters["ValorPrePreenchido"]).ToDecimalPTBR();

                        // Prefilled only on the first load so a postback does not overwrite an
                        // amount the user has edited.
                        if (!IsPostBack)
                        {
                            txtValor.SetTextValue(valorPrePreenchido);
                        }
                    }

                    // With a parent button, Voltar hides the parent container and then clicks that
                    // button; without one it destroys the parent control.
                    if (parameters["ParentButton"] != null)
                    {
                        this.parentButton = EncryptUtils.Decrypt(parameters["ParentButton"]);
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl();
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(parentButton);
                    }
                    else
                    {
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                    }
                }

                empresa = PageUtils.GetEmpresaLogada(Page);
                usuario = PageUtils.GetUsuarioLogado(Page);

                PageVO pagina = Repository.PaginasById[PageId];
                this.formPanel.Title = pagina.TituloPage;

                // Defaults are applied only on the first load; later postbacks keep whatever cost
                // center the user picked.
                if (!IsPostBack)
                {
                    // Programa de PreferenciaEmpresa
                    FinanceiroCentroCustoVO centroCustoRecebimentoVale = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoRecebimentoVale(empresa);

                    // Called even when the preference is null; the fallback below then searches
                    // again with the parcel's cost center.
                    this.txtCentroCusto.SearchEntity(centroCustoRecebimentoVale);

                    if (centroCustoRecebimentoVale == null)
                    {
                        DocumentoRecebimentoParcelaVO recebimentoOperacaoParcela = new DocumentoRecebimentoParcelaVO();
                        // The expression list names which related properties
                        // GetRecebimentoParcelas loads; only the cost center and the operation and
                        // company ids are needed here.
                        var recebimentoParcelas = ContasReceberRecebimentoBusiness.GetRecebimentoParcelas(operacaoPrimaryKey, ExpressionList.New(
                            () => recebimentoOperacaoParcela.DocumentoParcelaReceber.CentroCusto,
                            () => recebimentoOperacaoParcela.DocumentoParcelaReceber.OperacaoRecebimento.Operacao.Id,
                            () => recebimentoOperacaoParcela.DocumentoParcelaReceber.OperacaoRecebimento.Operacao.Empresa.Id
                        ));

                        // Only the first parcel is consulted, so with several parcels the first
                        // one's cost center wins; with none the field keeps the null search.
                        DocumentoRecebimentoParcelaVO documentoRecebimentoParcela = recebimentoParcelas.FirstOrDefault();

                        if (documentoRecebimentoParcela != null)
                        {
                            this.txtCentroCusto.SearchEntity(documentoRecebimentoParcela.DocumentoParcelaReceber.CentroCusto);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void TxtIdControle_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // An unknown voucher throws inside GetValeCredito and ends up in the message box,
                // leaving the balance label and amount unchanged.
                ValeCreditoVW valeCredito = GetValeCredito();

                var saldo = CreditoBusiness.GetValeCreditoSaldo(valeCredito);

                this.lblSaldo.Text = FormaterUtils.FormatDecimal(saldo, CultureUtils.PT_BR, 2, true);

                var valorAtualPreenchido = this.txtValor.GetDecimalValue();
                // Clamp example: amount 150,00 with balance 100,00 sets the field to 100,00; with
                // balance -5,00 it is set to 0 instead of a negative value.
                if (valorAtualPreenchido > saldo)
                {
                    if (saldo < 0)
                    {
                        saldo = 0;
                    }

                    txtValor.SetTextValue(saldo);
                    txtValor.SelectText();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private ValeCreditoVW GetValeCredito()
        {
            // The barcode text is passed unchanged; a null result becomes an
            // InvalidOperationException naming the code.
            string idValeCodigoBarras = txtIdControle.Text;

            ValeCreditoVW valeCredito = CreditoBusiness.GetValeCredito(this.empresa, idValeCodigoBarras, null);

            if (valeCredito == null)
            {
                throw new InvalidOperationException("Vale '" + idValeCodigoBarras + "' inválido.");
            }

            return valeCredito;
        }

        protected void BtnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // Checks run cheapest first and each failure shows a message and returns before
                // any database write.
                FinanceiroCentroCustoVO centroCusto = this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();
                if (centroCusto == null)
                {
                    ControlUtils.ShowMessageBox("Selecione um centro de custo.");
                    return;
                }

                decimal valorInformado = this.txtValor.GetDecimalValue();

                // Zero and negative amounts are rejected here; the amount is also checked against
                // ValorMaximo and the voucher balance below.
                if (valorInformado <= 0)
                {
                    ControlUtils.ShowMessageBox("O valor deve ser maior que zero.");
                    return;
                }

                // valorMaximo is nullable, so with no cap the HasValue test skips this check.
                if (valorMaximo.HasValue && valorInformado > valorMaximo)
                {
                    ControlUtils.ShowMessageBox("O valor não pode ser maior que o valor restante.");
                    return;
                }

                // The balance is fetched again here because the blur result may be stale or the
                // blur may have been skipped by the 13-character guard.
                ValeCreditoVW valeCredito = GetValeCredito();
                var saldo = CreditoBusiness.GetValeCreditoSaldo(valeCredito);
                if (valorInformado > saldo)
                {
                    ControlUtils.ShowMessageBox("O saldo do vale é (" + FormaterUtils.FormatCurrency(saldo, 2) + ") insuficiente para este valor.");
                    return;
                }

                DocumentoRecebimentoParcelaVO recebimentoOperacaoParcela = new DocumentoRecebimentoParcelaVO();
                // This load asks for the document number and client name used to build the
                // movement description.
                var recebimentoParcelas = ContasReceberRecebimentoBusiness.GetRecebimentoParcelas(operacaoPrimaryKey, ExpressionList.New(
                    () => recebimentoOperacaoParcela.DocumentoParcelaReceber.NumeroDocumento,
                    () => recebimentoOperacaoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao,
                    () => recebimentoOperacaoParcela.DocumentoParcelaReceber.OperacaoRecebimento.Operacao.Id,
                    () => recebimentoOperacaoParcela.DocumentoParcelaReceber.OperacaoRecebimento.Operacao.Empresa.Id
                ));

                DocumentoRecebimentoParcelaVO documentoRecebimentoParcela = recebimentoParcelas.FirstOrDefault();
                DocumentoParcelaReceberVO documentoParcelaReceber = documentoRecebimentoParcela?.DocumentoParcelaReceber;

                // Null covers both an operation with no parcels and a parcel whose
                // DocumentoParcelaReceber was not loaded.
                if (documentoParcelaReceber == null)
                {
                    throw new InvalidOperationException("Operação de recebimento '" + operacaoPrimaryKey + "' inválida.");
                }

                string numeroDocumento = documentoParcelaReceber.NumeroDocumento;
                var pessoa = ((ClienteVO)documentoParcelaReceber.DocumentoContratoReceber.Cliente).Pessoa;

                string descricao;
                // Example: a boleto numbered 123 for client X gives "Rec. Boleto: 123 - X"; every
                // other document type uses the "Rec. Doc.:" prefix.
                if (documentoRecebimentoParcela.DocumentoParcelaReceber.Tipo == PelnoDex.Domain.Enums.Financeiro.DocumentoTipoEnum.Boleto)
                {
                    descricao = "Rec. Boleto: " + numeroDocumento + " - " + pessoa.NomeRazao;
                }
                else
                {
                    descricao = "Rec. Doc.: " + numeroDocumento + " - " + pessoa.NomeRazao;
                }

                // The movement and the receipt operation are saved in one transaction, so either
                // both persist or neither does.
                using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        manager.BeginTransaction();

                        ClienteVW clienteConsumidor = new ClienteVW();
                        // The movement is posted against the company's general consumer client,
                        // not the document's client; only its Pessoa id is requested.
                        clienteConsumidor = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(manager, this.empresa, ExpressionList.New(
                            (Expression<Func<object>>)(() => clienteConsumidor.Pessoa.Id)
                        ), false);

                        var operacao = documentoRecebimentoParcela.DocumentoRecebimento.Operacao;

                        CreditoMovimentacaoVO creditoMovimentacao = CreditoBusiness.InserirMovimentacao(manager, this.empresa, this.usuario, operacao, ((ClienteVO)clienteConsumidor).Pessoa, valorInformado, centroCusto, descricao, numeroDocumento, vale: valeCredito);

                        // The generated cash receipt operation, typed as a Recebimento paid by
                        // Vale, is attached to the movement before either is saved.
                        creditoMovimentacao.OperacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimentoAVista(manager, operacao, valorInformado, PelnoDex.Domain.Enums.Financeiro.TipoOperacaoFinanceiraEnum.Recebimento, PelnoDex.Domain.Enums.Financeiro.TipoOperacaoFinanceiraEnum.Vale);

                        // The receipt operation is saved before the movement that references it.
                        manager.Save(creditoMovimentacao.OperacaoRecebimento);
                        manager.Save(creditoMovimentacao);

                        manager.CommitTransaction();
                    }
                    catch
                    {
                        // Rollback and rethrow so the outer catch shows the error and the parent
                        // window is neither notified nor the form cleared.
                        manager.RollbackTransaction();

                        throw;
                    }
                }

                // After a successful commit the parent window is closed and refreshed through its
                // button, or the form is cleared for the next receipt.
                if (this.parentButton != null)
                {
                    ControlUtils.Call(ControlUtils.GetHideParentControl());
                    ControlUtils.Call(ControlUtils.GetParentButtonClick(parentButton));
                }
                else
                {
                    ControlUtils.LimpaTodosOsCamposNoContainer(this.formPanel);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
    }
}
