/*
 * Edits the boleto settings of a cedente record (wallet, bank account, CNAB layouts, remittance
 * codes, report links) and registers it with an online boleto API. The master page drives the
 * lifecycle through three events: the load event binds the text fields to entity columns,
 * fill-form loads the values that need conversion, and save-entity validates and writes them back.
 * Certificate files go through hidden fields as base64 text, so an uploaded file lasts until the
 * record is saved. The 'Gravar' button calls the API to create a client and then a carteira, and
 * puts both returned identifiers into text boxes that the save step writes into the entity.
 */
using System;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.Delegates;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Base.Utils;
using Veltatec.Base;
using PelnoDex.Web.Util;
using PelnoDex.Business.Cadastros.Sistema;
using PelnoDex.Web.Helpers;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;

namespace PelnoDex.Web.Cadastros.Financeiro {
    public partial class FrmCad_FinanceiroCedenteOperacao : WPCadastroOperacao {

        /// <summary>
        /// Casts the base master to the operation master type so its lifecycle events can be
        /// reached with their own types.
        /// </summary>
        public new Gui.Master.Pages.WMCadastroOperacao Master { get { return (Gui.Master.Pages.WMCadastroOperacao)base.Master; } }

        /// <summary>
        /// Runs on every request, so the handlers are attached again each time; base.Page_Load runs
        /// first, before the master's events are subscribed.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e) {
            base.Page_Load(sender, e);

            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnManualFillForm += Master_OnManualFillForm;
            Master.OnManualSaveEntity += Master_OnManualSaveEntity;

            fileUploadCertificadoBoletoApi.DirectEvents.FileSelected.Event += FileUploadCertificadoBoletoApi_FileSelected_Event;
            fileUploadCertificadoChavePrivadaBoletoApi.DirectEvents.FileSelected.Event += FileUploadCertificadoChavePrivadaBoletoApi_FileSelected_Event;
            btnGravarServidorBoletoApi.DirectClick += BtnGravarServidorBoletoApi_DirectClick;
            // The confirm prompt is built from the tooltip's HTML in lower case, so editing the
            // tooltip text also changes the question. The user's yes/no answer is passed as the
            // bool argument of the direct method below.
            btnLimparHiddenCertificadoBoletoApi.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente " + btnLimparHiddenCertificadoBoletoApiToolTip.Html.ToLower() + "?", e2 => BtnLimparHiddenCertificadoBoletoApi_Click(e2), (string)null, Ext.Net.MessageBox.Icon.WARNING);
            btnLimparHiddenCertificadoChavePrivadaBoletoApi.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente " + btnLimparHiddenCertificadoChavePrivadaBoletoApiToolTip.Html.ToLower() + "?", e2 => BtnLimparHiddenCertificadoChavePrivadaBoletoApi_Click(e2), (string)null, Ext.Net.MessageBox.Icon.WARNING);
        }

        /// <summary>
        /// Binds each plain field to its entity property and sets up the search fields. The layout
        /// radios, certificate password and certificate files are not bound here; they are handled
        /// by hand in the fill and save handlers.
        /// </summary>
        private void Master_OnFrmLoad(FrmLoadEventArgs args) {
            // This instance only names properties inside the expression lambdas. Its values are
            // never read.
            FinanceiroCedenteVO entityInstance = new FinanceiroCedenteVO();
            txtCodigo.SetDataColumn(() => entityInstance.Id);
            txtCarteira.SetDataColumn(() => entityInstance.Carteira);
            txtCodigoRemessa.SetDataColumn(() => entityInstance.CodigoRemessa);
            chkCobrancaRegistrada.SetDataColumn(() => entityInstance.CobrancaRegistrada);

            FinanceiroContaBancariaVO contaBancaria = new FinanceiroContaBancariaVO();
            txtContaBancaria.SetDataColumn(() => entityInstance.ContaBancaria);
            txtContaBancaria.DefaultTextControl = txtContaBancariaNome;
            txtContaBancaria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancaria.aspx";
            // Only accounts whose Ativo column is true are offered in the lookup. The
            // contaBancaria instance above is there only to name that column.
            txtContaBancaria.AddPreFilter(() => contaBancaria.Ativo, true);
            txtContaBancaria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtContaBancaria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtNumeroConvenio.SetDataColumn(() => entityInstance.NumeroConvenio);
            txtDiasProtesto.SetDataColumn(() => entityInstance.DiasProtesto);
            txtInstrucao.SetDataColumn(() => entityInstance.Instrucao);

            // CNAB Remessa
            txtVersaoRemessa.SetDataColumn(() => entityInstance.VersaoRemessa);
            txtVersaoLoteRemessa.SetDataColumn(() => entityInstance.VersaoLoteRemessa);

            txtCodigoRemessaInclusao.SetDataColumn(() => entityInstance.CodigoRetornoMovimentoInclusao);
            txtCodigoRemessaInclusaoComProtesto.SetDataColumn(() => entityInstance.CodigoRetornoMovimentoInclusaoComProtesto);
            txtCodigoRemessaLiquidacao.SetDataColumn(() => entityInstance.CodigoRetornoMovimentoLiquidacao);
            txtCodigoRemessaAlteracao.SetDataColumn(() => entityInstance.CodigoRetornoMovimentoAlteracao);
            txtCodigoRemessaBaixa.SetDataColumn(() => entityInstance.CodigoRetornoMovimentoBaixa);

            txtCodigoUltimoNossoNumero.SetDataColumn(() => entityInstance.CodigoUltimoNossoNumero);

            // Boleto Online VeltatecApi
            chkUsarPixBoletoApi.SetDataColumn(() => entityInstance.UsarPixBoletoApi);
            txtClientIdBoletoApi.SetDataColumn(() => entityInstance.ClientIdBoletoApi);
            txtClientKeyBoletoApi.SetDataColumn(() => entityInstance.ClientKeyBoletoApi);
            txtClientSecretIdBoletoApi.SetDataColumn(() => entityInstance.ClientSecretIdBoletoApi);
            txtDevKeyBoletoApi.SetDataColumn(() => entityInstance.DevKeyBoletoApi);
            txtIdeClientBoletoApi.SetDataColumn(() => entityInstance.IdeClientBoletoApi);
            txtIdeCarteiraBoletoApi.SetDataColumn(() => entityInstance.IdeCarteiraBoletoApi);

            txtRelatorio.SetDataColumn(() => entityInstance.Relatorio);
            txtRelatorio.DefaultTextControl = txtRelatorioDescricao;
            txtRelatorio.ConsultaUrl = "~/Cadastros/Sistema/Relatorio/FrmCad_Relatorio.aspx";
            txtRelatorio.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtRelatorio.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtRelatorioVenda.SetDataColumn(() => entityInstance.RelatorioVenda);
            txtRelatorioVenda.DefaultTextControl = txtRelatorioVendaDescricao;
            txtRelatorioVenda.ConsultaUrl = "~/Cadastros/Sistema/Relatorio/FrmCad_Relatorio.aspx";
            txtRelatorioVenda.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtRelatorioVenda.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
        }

        /// <summary>
        /// Puts into the controls the values that simple column binding cannot carry: the layout
        /// ints, the encrypted password, the zipped certificates and the two report lookups.
        /// </summary>
        private void Master_OnManualFillForm(ManualOperationEventArgs args) {
            FinanceiroCedenteVO cedente = (FinanceiroCedenteVO)args.EntityInstance;

            // Layout
            if (cedente.Layout == (int)FinanceiroCedenteVO.LayoutType.CNAB240) {
                rdCnab240.Checked = true;
            } else if (cedente.Layout == (int)FinanceiroCedenteVO.LayoutType.CNAB400) {
                rdCnab400.Checked = true;
            }

            // Layout de Retorno
            if (cedente.LayoutRetorno == (int)FinanceiroCedenteVO.LayoutType.CNAB240) {
                rdCnab240Retorno.Checked = true;
            } else if (cedente.LayoutRetorno == (int)FinanceiroCedenteVO.LayoutType.CNAB400) {
                rdCnab400Retorno.Checked = true;
            }

            // Boleto Online - API
            txtCertificadoSenhaBoletoApi.Text = cedente.CertificadoSenhaBoletoApi?.Decrypt();
            // hidden
            hiddenCertificadoBoletoApi.StatelessValue = cedente.CertificadoBoletoApi?.GetBase64StringFromZipedBytes();
            hiddenCertificadoChavePrivadaBoletoApi.StatelessValue = cedente.CertificadoChavePrivadaBoletoApi?.GetBase64StringFromZipedBytes();
            // Show FileName (somente visualização)
            PajetNetControUtils.FormatHasDataFromHiddenAssociated(fileUploadCertificadoBoletoApi, hiddenCertificadoBoletoApi);
            PajetNetControUtils.FormatHasDataFromHiddenAssociated(fileUploadCertificadoChavePrivadaBoletoApi, hiddenCertificadoChavePrivadaBoletoApi);

            // Reloads the record by its primary key, asking only for the Id and Titulo of both
            // reports. The local variable now points to the reloaded copy, not to
            // args.EntityInstance, so the lookups below read from it.
            cedente = EntityUtils.GetEntityByCriteria(cedente, ExpressionList.New(() => cedente.Relatorio.Id, () => cedente.Relatorio.Titulo, () => cedente.RelatorioVenda.Id, () => cedente.RelatorioVenda.Titulo), DetachedCriteria.NewFromKeys(cedente, cedente.PrimaryKey));

            // Relatório cedente
            if (cedente.Relatorio != null) {
                RelatorioVO relatorio = (RelatorioVO)cedente.Relatorio;
                txtRelatorio.SearchEntity(relatorio);
            }

            // Relatório venda
            if (cedente.RelatorioVenda != null) {
                RelatorioVO relatorioVenda = (RelatorioVO)cedente.RelatorioVenda;
                txtRelatorioVenda.SearchEntity(relatorioVenda);
            }

            args.IsOperationOk = true;
        }

        /// <summary>
        /// Validates the form, then copies the values that the bindings do not handle into the
        /// entity. Any exception thrown here stops the save.
        /// </summary>
        private void Master_OnManualSaveEntity(ManualOperationEventArgs args) {
            FinanceiroCedenteVO cedente = (FinanceiroCedenteVO)args.EntityInstance;

            int diaProtesto = txtDiasProtesto.GetIntegerValue();
            // Protest days need a protest inclusion code. For example, 5 days with an empty code
            // focuses the field and throws; 0 days with an empty code passes.
            if (StringUtils.IsEmpty(txtCodigoRemessaInclusaoComProtesto.Text) && diaProtesto > 0) {
                txtCodigoRemessaInclusaoComProtesto.Focus();
                throw new Exception("É necessário incluir um código para inclusão de boletos com protesto caso os dias para protesto for maior que zero.");
            }

            // Layout
            if (rdCnab240.Checked == true) {
                cedente.Layout = (int)FinanceiroCedenteVO.LayoutType.CNAB240;
            } else if (rdCnab400.Checked == true) {
                cedente.Layout = (int)FinanceiroCedenteVO.LayoutType.CNAB400;
            }

            // Layout de Retorno
            if (rdCnab240Retorno.Checked == true) {
                cedente.LayoutRetorno = (int)FinanceiroCedenteVO.LayoutType.CNAB240;
            } else if (rdCnab400Retorno.Checked == true) {
                cedente.LayoutRetorno = (int)FinanceiroCedenteVO.LayoutType.CNAB400;
            }

            // Boleto Online - API (usados para gerar as chaves por meio do botão 'Gravar')
            UserControlsExtension.SetEntityValue(cedente, txtIdeClientBoletoApi);
            UserControlsExtension.SetEntityValue(cedente, txtIdeCarteiraBoletoApi);

            // encrypt value
            cedente.CertificadoSenhaBoletoApi = txtCertificadoSenhaBoletoApi.Text.Encrypt();
            // hidden            
            cedente.CertificadoBoletoApi = hiddenCertificadoBoletoApi.GetBytesFromBase64String().Zip();
            cedente.CertificadoChavePrivadaBoletoApi = hiddenCertificadoChavePrivadaBoletoApi.GetBytesFromBase64String().Zip();

            args.IsOperationOk = true;
        }

        /// <summary>
        /// Reads the posted file bytes, passing the DirectEvent's success flag on to the helper,
        /// and returns them as base64 for a hidden field.
        /// </summary>
        private string GetBase64FromFileUploadField(PFileUploadField fileUpload, bool success) {
            return Convert.ToBase64String(PajetNetControUtils.GetPostedPostedFileAsBytes(fileUpload, success));
        }

        /// <summary>
        /// Stores the uploaded certificate in the hidden field so that it is kept across requests
        /// until the record is saved, then marks the upload field as holding data. Errors are shown
        /// to the user, not thrown.
        /// </summary>
        private void FileUploadCertificadoBoletoApi_FileSelected_Event(object sender, Ext.Net.DirectEventArgs e) {
            try {
                PFileUploadField fileUpload = (PFileUploadField)sender;
                hiddenCertificadoBoletoApi.StatelessValue = GetBase64FromFileUploadField(fileUpload, e.Success);

                // Show FileName (somente visualização)
                PajetNetControUtils.FormatHasDataFromHiddenAssociated(fileUpload, hiddenCertificadoBoletoApi);
            } catch (Exception ex) {
                ex.ShowApplicationError();
            }
        }

        /// <summary>
        /// Same flow as the certificate upload, for the private key file and its own hidden field.
        /// </summary>
        private void FileUploadCertificadoChavePrivadaBoletoApi_FileSelected_Event(object sender, Ext.Net.DirectEventArgs e) {
            try {
                PFileUploadField fileUpload = (PFileUploadField)sender;
                hiddenCertificadoChavePrivadaBoletoApi.StatelessValue = GetBase64FromFileUploadField(fileUpload, e.Success);

                // Show FileName (somente visualização)
                PajetNetControUtils.FormatHasDataFromHiddenAssociated(fileUpload, hiddenCertificadoChavePrivadaBoletoApi);
            } catch (Exception ex) {
                ex.ShowApplicationError();
            }
        }

        /// <summary>
        /// Exposed to client script under the given namespace and called with the answer from the
        /// confirm dialog set up in Page_Load; ShowMask is set for the call.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Cadastros.Financeiro", ShowMask = true)]
        public void BtnLimparHiddenCertificadoBoletoApi_Click(bool value) {
            try {
                // A 'no' answer leaves the stored certificate untouched.
                if (value == false) {
                    return;
                }

                // Clears both the hidden value and the upload field's display. The stored
                // certificate changes only when the record is saved.
                PajetNetControUtils.ClearDataFromFileUploadFieldAssociated(hiddenCertificadoBoletoApi, fileUploadCertificadoBoletoApi);
            } catch (Exception ex) {
                ex.ShowApplicationError();
            }
        }

        /// <summary>
        /// Same confirm-then-clear flow as the certificate button, for the private key.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Cadastros.Financeiro", ShowMask = true)]
        public void BtnLimparHiddenCertificadoChavePrivadaBoletoApi_Click(bool value) {
            try {
                if (value == false) {
                    return;
                }

                PajetNetControUtils.ClearDataFromFileUploadFieldAssociated(hiddenCertificadoChavePrivadaBoletoApi, fileUploadCertificadoChavePrivadaBoletoApi);
            } catch (Exception ex) {
                ex.ShowApplicationError();
            }
        }

        /// <summary>
        /// Registers this cedente with the online boleto API in two steps: first a client for the
        /// company's CNPJ, then a carteira for that client. The returned identifiers go only into
        /// the text boxes and are stored only when the record is saved. If the carteira step fails,
        /// the new client id is already in its box.
        /// </summary>
        private void BtnGravarServidorBoletoApi_DirectClick(object sender, Ext.Net.DirectEventArgs e) {
            try {
                FinanceiroContaBancariaVO contaBancaria = new FinanceiroContaBancariaVO();
                // Loads the selected account with only the columns used below, including the
                // bank's Id and Descricao.
                contaBancaria = txtContaBancaria.GetEntity<FinanceiroContaBancariaVO>(ExpressionList.New(() => contaBancaria.Id, () => contaBancaria.Banco.Id, () => contaBancaria.Banco.Descricao, () => contaBancaria.Descricao, () => contaBancaria.Agencia, () => contaBancaria.OperacaoConta, () => contaBancaria.NumeroConta));
                if (contaBancaria == null) {
                    throw new InvalidOperationException("É necessário informar a Conta Bancária.");
                }

                if (contaBancaria.Banco == null) {
                    throw new InvalidOperationException("É necessário informar um Banco para Conta Bancária.");
                }

                // NumeroConta e digito
                string[] numeroContaComDigitoArr = contaBancaria.NumeroConta.Trim().Split('-');
                if (numeroContaComDigitoArr.Length == 0) {
                    throw new InvalidOperationException($"Conta Bancária com Número '{contaBancaria.NumeroConta}' inválido.");
                }

                // certificadoBase64
                var certificadoBase64 = PajetNetControUtils.GetValueAsString(hiddenCertificadoBoletoApi);
                if (string.IsNullOrEmpty(certificadoBase64)) {
                    throw new InvalidOperationException($"É necessário selecionar um certificado.");
                }

                // cnpj
                EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(Page);
                // The company id is read as a double, the type that EmpresaBusiness.GetCnpj takes.
                double empresaId = (double)empresaLogada.Id;
                string cnpj = EmpresaBusiness.GetCnpj(empresaId);
                if (string.IsNullOrEmpty(cnpj)) {
                    throw new InvalidOperationException($"Falha ao obter CNPJ da empresa '{empresaId}'.");
                }

                // Cria client
                string ideClient = TaskUtils.Run<string>(async () => {
                    return await VeltatecApiBoletoHelper.CriarClient(cnpj);
                });
                txtIdeClientBoletoApi.Text = ideClient;

                // multa
                // juros
                decimal multa = PreferenciaEmpresaFinanceiroBusiness.GetTaxaMulta(empresaLogada);
                decimal juros = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(empresaLogada);

                // Cria carteira
                double bancoId = (double)contaBancaria.Banco.Id;
                // An account with no description of its own uses the bank's description.
                string descricao = string.IsNullOrEmpty(contaBancaria.Descricao) ? contaBancaria.Banco.Descricao : contaBancaria.Descricao;
                string agencia = contaBancaria.Agencia;
                string posto = contaBancaria.OperacaoConta;
                string[] numeroContaComDigitoArr2 = contaBancaria.NumeroConta.Trim().Split('-');
                // For example, '12345-6' gives conta '12345' and contaDv '6'; '12345' gives
                // contaDv null.
                string conta = numeroContaComDigitoArr2.Length > 0 ? numeroContaComDigitoArr2[0] : null;
                string contaDv = numeroContaComDigitoArr2.Length > 1 ? numeroContaComDigitoArr2[1] : null;
                string carteira = txtCarteira.Text;
                // Uses ToTryInteger on the raw text, while the save step reads the same field with
                // GetIntegerValue.
                int diaProtesto = txtDiasProtesto.Text.ToTryInteger();
                bool usarPix = chkUsarPixBoletoApi.Checked;
                string clientId = txtClientIdBoletoApi.Text;
                string clientKey = txtClientKeyBoletoApi.Text;
                string devKey = txtDevKeyBoletoApi.Text;
                string clientSecretId = txtClientSecretIdBoletoApi.Text;
                string certificadoChavePrivadaBase64 = PajetNetControUtils.GetValueAsString(hiddenCertificadoChavePrivadaBoletoApi);
                // The password is read as the plain text typed in the box, not the encrypted form
                // kept in the entity.
                string certificadoSenha = txtCertificadoSenhaBoletoApi.Text;

                var ideCarteira = TaskUtils.Run<string>(async () => {
                    return await VeltatecApiBoletoHelper.CriarCarteira(cnpj, ideClient, bancoId, descricao, agencia, posto, conta, contaDv, carteira, diaProtesto, multa, juros, usarPix, clientId, clientKey, devKey, clientSecretId, certificadoBase64, certificadoChavePrivadaBase64, certificadoSenha);
                });
                txtIdeCarteiraBoletoApi.Text = ideCarteira;

                // Shown only after both API calls return; any exception above skips it and goes to
                // ShowApplicationError.
                ControlUtils.ShowNotification($"Serviço de Boleto Online configurado com sucesso.", (Ext.Net.Icon)966, 3500);
            } catch (Exception ex) {
                ex.ShowApplicationError();
            }
        }
    }
}
