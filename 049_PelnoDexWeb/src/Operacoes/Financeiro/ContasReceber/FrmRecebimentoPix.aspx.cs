/*
 * Records a Pix payment received against a receivable operation. Page_Load runs on every request:
 * it sets up the bank-account and cost-center lookups and reads the encrypted query string into
 * the page fields. On the first load only, it also fills in a default cost center and Pix account
 * and shows that account's key and QR code. Changing the account refreshes the key display through
 * the blur handler. BtnConfirmar_Click relies on the fields Page_Load filled in. It checks the
 * input, then writes a cash movement and an immediate receipt operation in one transaction, and
 * finally either returns control to the parent window or clears the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Base;
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Web.Util;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber
{
    public partial class FrmRecebimentoPix : Gui.Web.Pages.WPGenerica
    {
        #region Properties

        /// <summary>
        /// Hides the inherited Master with a version cast to the generic master type, so callers
        /// get its members without casting.
        /// </summary>
        public new Gui.Master.Pages.WMGenericBase Master
        {
            get { return (Gui.Master.Pages.WMGenericBase)base.Master; }
        }

        #endregion

        #region Attributes

        /// <summary>
        /// Set by decrypting the query string on each request, because the page instance does not
        /// live across postbacks; the confirm handler uses it to load the operation's installments.
        /// </summary>
        private string operacaoPrimaryKey;
        /// <summary>
        /// Null when the query string carries no ValorMaximo, and then the confirm handler sets no
        /// upper limit.
        /// </summary>
        private decimal? valorMaximo;
        /// <summary>
        /// When not null, closing the page or confirming clicks this parent button instead of
        /// destroying the parent control.
        /// </summary>
        private string parentButton;
        private UsuarioVO usuario;
        private EmpresaVO empresa;

        #endregion

        #region Events

        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                base.Page_Load(sender, e);

                FinanceiroContaBancariaVO contaBancaria = new FinanceiroContaBancariaVO();
                // Limits the account lookup to active accounts that have a Pix key, so only
                // accounts whose key can be shown are offered.
                txtContaBancaria.SetDataColumn(() => contaBancaria);
                txtContaBancaria.DefaultTextControl = txtContaBancariaDescricao;
                txtContaBancaria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancaria.aspx";
                txtContaBancaria.AddPreFilter(() => contaBancaria.Ativo, true);
                txtContaBancaria.AddPreFilter(() => contaBancaria.ChavePix != null);
                txtContaBancaria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtContaBancaria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // Redraws the key label and QR code whenever the selected account changes.
                txtContaBancaria.DirectEvents.Blur.Event += TxtContaBancaria_Blur;

                FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                txtCentroCusto.SetDataColumn(() => centroCusto);
                txtCentroCusto.DefaultTextControl = txtCentroCustoDescricao;
                txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtValor.NextComponentFocus = btnConfirmar;

                if (Page.Request.QueryString.Count > 0)
                {
                    var parameters = Page.Request.QueryString;
                    PageId = Convert.ToInt32(parameters[QUERY_STRING_PAGE_ID]);
                    operacaoPrimaryKey = EncryptUtils.Decrypt(parameters["Operacao"]);

                    if (parameters["ValorMaximo"] != null)
                    {
                        valorMaximo = ConvertibleUtils.ToDecimalPTBR(EncryptUtils.Decrypt(parameters["ValorMaximo"]));
                    }
                    if (parameters["ValorPrePreenchido"] != null)
                    {
                        decimal valorPrePreenchido = ConvertibleUtils.ToDecimalPTBR(EncryptUtils.Decrypt(parameters["ValorPrePreenchido"]));
                        // The prefilled amount is written only on the first load, so a postback
                        // does not overwrite a value the user has typed.
                        if (!IsPostBack)
                        {
                            txtValor.SetTextValue(valorPrePreenchido, false);
                        }
                    }
                    if (parameters["ParentButton"] != null)
                    {
                        parentButton = EncryptUtils.Decrypt(parameters["ParentButton"]);
                        // Handlers are appended in this order: hide the parent control first, then
                        // click the named parent button.
                        btnVoltar.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetHideParentControl();
                        btnVoltar.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetParentButtonClick(parentButton);
                    }
                    else
                    {
                        btnVoltar.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetDestroyParentControl();
                    }
                }

                empresa = PageUtils.GetEmpresaLogada(Page);
                usuario = PageUtils.GetUsuarioLogado(Page);

                PageVO page = Repository.PaginasById[PageId];

                formPanel.Title = page.TituloPage;

                if (!IsPostBack)
                {
                    // The company preference wins; the cost center of the operation's first
                    // installment is used only when the preference gives none.
                    FinanceiroCentroCustoVO centroCustoPadrao = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoRecebimentoPix(empresa);
                    txtCentroCusto.SearchEntity(centroCustoPadrao);

                    if (centroCustoPadrao == null)
                    {
                        DocumentoRecebimentoParcelaVO recebimentoOperacaoParcela = new DocumentoRecebimentoParcelaVO();
                        // Only the cost center and the operation/company ids are requested, which
                        // is all the fallback needs.
                        IList<DocumentoRecebimentoParcelaVO> recebimentoOperacaoParcelas = ContasReceberRecebimentoBusiness.GetRecebimentoParcelas(operacaoPrimaryKey, ExpressionList.New(
                            () => recebimentoOperacaoParcela.DocumentoParcelaReceber.CentroCusto,
                            () => recebimentoOperacaoParcela.DocumentoParcelaReceber.OperacaoRecebimento.Operacao.Id,
                            () => recebimentoOperacaoParcela.DocumentoParcelaReceber.OperacaoRecebimento.Operacao.Empresa.Id
                        ));
                        DocumentoRecebimentoParcelaVO primeiroRecebimentoOperacaParcela = recebimentoOperacaoParcelas.FirstOrDefault();
                        if (primeiroRecebimentoOperacaParcela != null)
                        {
                            txtCentroCusto.SearchEntity(primeiroRecebimentoOperacaParcela.DocumentoParcelaReceber.CentroCusto);
                        }
                    }

                    FinanceiroContaBancariaVO contaPix = ContaBancariaBusiness.GetContaBancariaPixPadrao();
                    txtContaBancaria.SearchEntity(contaPix);
                    // Shows the default account's key right away, without waiting for a blur.
                    PreencherDadosPix(contaPix);

                    formPanel.Disabled = false;
                }
            }
            catch (Exception ex)
            {
                // Any setup failure is reported as an application error instead of breaking the
                // page.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #region PreencherDadosPix

        /// <summary>
        /// Clears the previous label and hides the QR panel before rendering, so nothing from a
        /// previously selected account is left showing. With no account or an empty key, it returns
        /// early from inside the try. That return also skips the QR block, so a QR payload with no
        /// key is never drawn.
        /// </summary>
        private void PreencherDadosPix(FinanceiroContaBancariaVO contaPix)
        {
            try
            {
                lblChave.Text = string.Empty;
                pnlBarCode.Hidden = true;

                if (string.IsNullOrEmpty(contaPix?.ChavePix))
                {
                    return;
                }

                // Key types are tried in a fixed order: CPF, CNPJ, lower-cased e-mail, and
                // anything else is formatted as a phone number. A key that passes an earlier check
                // is never tested against a later one.
                if (ValidatorHelper.ValidarCpf(contaPix.ChavePix))
                {
                    lblChave.Text = FormaterUtils.FormatCpf(contaPix.ChavePix);
                }
                else if (ValidatorHelper.ValidarCnpj(contaPix.ChavePix))
                {
                    lblChave.Text = FormaterUtils.FormatCnpj(contaPix.ChavePix);
                }
                else if (ValidatorHelper.ValidarEmail(contaPix.ChavePix.ToLower()))
                {
                    lblChave.Text = contaPix.ChavePix.ToLower();
                }
                else
                {
                    lblChave.Text = FormaterUtils.FormatPhone(contaPix.ChavePix);
                }
            }
            catch
            {
                // If a validator or formatter throws, the raw key is shown unformatted.
                lblChave.Text = contaPix?.ChavePix;
            }

            // Runs outside the try, so a QR generation error goes to the caller's catch. The image
            // is generated at the image control's own width and height.
            if (!string.IsNullOrEmpty(contaPix?.ChavePixQrCode))
            {
                imgBarCode.SetSrc(ImageUtils.GerarQRCode(imgBarCode.Width, imgBarCode.Height, contaPix.ChavePixQrCode));

                pnlBarCode.Hidden = false;
            }
        }

        #endregion

        #region TxtContaBancaria_Blur

        private void TxtContaBancaria_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                PEntitySearchField psfTxtContaBancaria = (PEntitySearchField)sender;
                // The lookup can be cleared, leaving no entity; PreencherDadosPix handles null by
                // just clearing the display.
                FinanceiroContaBancariaVO contaPix = psfTxtContaBancaria.GetEntity<FinanceiroContaBancariaVO>();
                PreencherDadosPix(contaPix);
            }
            catch (Exception applicationException)
            {
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox(applicationException.Message);
            }
        }

        #endregion

        #region btnConfirmar

        /// <summary>
        /// The checks run in this order: cost center, Pix account, non-zero amount, maximum. Each
        /// one stops at the first failure with a message and writes nothing.
        /// </summary>
        protected void BtnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                FinanceiroCentroCustoVO centroCusto = txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();
                if (centroCusto == null)
                {
                    ControlUtils.ShowMessageBox("Selecione um centro de custo.");
                    return;
                }

                FinanceiroContaBancariaVO contaPix = txtContaBancaria.GetEntity<FinanceiroContaBancariaVO>();
                if (contaPix == null)
                {
                    ControlUtils.ShowMessageBox("Selecione uma conta de Pix.");
                    return;
                }

                decimal valor = txtValor.GetDecimalValue();
                if (valor == decimal.Zero)
                {
                    ControlUtils.ShowMessageBox("O valor não pode ser zero.");
                    return;
                }

                // The comparison on a nullable decimal is false when valorMaximo is null. With a
                // maximum of 100, an amount of 150 is rejected, while 100 is accepted.
                if (valor > valorMaximo)
                {
                    ControlUtils.ShowMessageBox("O valor não pode ser maior que o valor restante.");
                    return;
                }

                DocumentoRecebimentoParcelaVO recebimentoOperacaoParcela = new DocumentoRecebimentoParcelaVO();
                // The installments are reloaded with the document number and client name, which
                // the movement's observation text needs.
                IList<DocumentoRecebimentoParcelaVO> recebimentoOperacaoParcelas = ContasReceberRecebimentoBusiness.GetRecebimentoParcelas(operacaoPrimaryKey, ExpressionList.New(
                    () => recebimentoOperacaoParcela.DocumentoParcelaReceber.NumeroDocumento,
                    () => recebimentoOperacaoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao,
                    () => recebimentoOperacaoParcela.DocumentoParcelaReceber.OperacaoRecebimento.Operacao.Id,
                    () => recebimentoOperacaoParcela.DocumentoParcelaReceber.OperacaoRecebimento.Operacao.Empresa.Id
                ));
                DocumentoRecebimentoParcelaVO primeiroRecebimentoOperacaParcela = recebimentoOperacaoParcelas.FirstOrDefault();
                DocumentoParcelaReceberVO parcelaReceber = primeiroRecebimentoOperacaParcela?.DocumentoParcelaReceber;
                if (parcelaReceber == null)
                {
                    // This exception is caught by the outer handler and shown as a message;
                    // nothing has been written yet.
                    throw new InvalidOperationException("Operação de recebimento '" + operacaoPrimaryKey + "' inválida.");
                }
                string numeroDocumento = parcelaReceber.NumeroDocumento;
                PessoaVO pessoaCliente = parcelaReceber.DocumentoContratoReceber.Cliente.Pessoa;
                string complementoObservacao;

                // The text prefix depends on the document type. Boleto number 123 for client A
                // gives "Rec. Boleto: 123 - A"; any other type gives "Rec. Doc.: 123 - A".
                if (primeiroRecebimentoOperacaParcela.DocumentoParcelaReceber.Tipo == DocumentoTipoEnum.Boleto)
                {
                    complementoObservacao = "Rec. Boleto: " + numeroDocumento + " - " + pessoaCliente.NomeRazao;
                }
                else
                {
                    complementoObservacao = "Rec. Doc.: " + numeroDocumento + " - " + pessoaCliente.NomeRazao;
                }

                // The movement and the receipt operation share one entity manager and transaction,
                // so either both are stored or neither is.
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        OperacaoVO operacaoRecebimento = primeiroRecebimentoOperacaParcela.DocumentoRecebimento.Operacao;
                        ContaBancariaMovimentacaoEspecieVO movimentacaoEspecie = ContaBancariaBusiness.InserirMovimentacaoEspecie(
                            em, empresa, usuario, operacaoRecebimento, pessoaCliente, contaPix,
                            valor, centroCusto, complementoObservacao, numeroDocumento
                        );
                        // The Pix receipt operation is generated for the same amount and attached
                        // to the movement. It is saved ahead of the movement that points to it.
                        movimentacaoEspecie.OperacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimentoAVista(
                            em, operacaoRecebimento, valor, TipoOperacaoFinanceiraEnum.Recebimento, TipoOperacaoFinanceiraEnum.Pix
                        );
                        em.Save(movimentacaoEspecie.OperacaoRecebimento);
                        em.Save(movimentacaoEspecie);

                        em.CommitTransaction();
                    }
                    catch
                    {
                        // Rolls back and then rethrows, so the outer catch still shows the error
                        // to the user.
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // Opened from a parent button: hide this window and click the parent's button.
                // Otherwise every field is cleared so that another receipt can be entered.
                if (parentButton != null)
                {
                    PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.Call(PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetHideParentControl());
                    PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.Call(PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetParentButtonClick(parentButton));
                }
                else
                {
                    ControlUtils.LimpaTodosOsCamposNoContainer(formPanel);
                }
            }
            catch (Exception applicationException)
            {
                ControlUtils.ShowMessageBox(applicationException.Message);
            }
        }

        #endregion

        #endregion
    }
}
