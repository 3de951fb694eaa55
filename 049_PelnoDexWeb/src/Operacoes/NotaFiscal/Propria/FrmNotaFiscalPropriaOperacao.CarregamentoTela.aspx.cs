/*
 * Fills the own-issued invoice form from the NotaFiscalPropria state, then locks or unlocks
 * editing depending on whether the invoice carries a protocol number. It also switches the product
 * detail window between editing and read-only viewing, and loads the billing and return-billing
 * tabs as embedded pages. Those tabs find the invoice through the hiddenNotaPrimaryKey field and
 * receive their parameters as partly encrypted query strings. Button handlers check their
 * preconditions by throwing exceptions and report failures through ControlUtils, either as
 * application errors or as notifications.
 */
using Veltatec.Api.Client;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Transportadora.Views;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Domain.Relatorio;
using PelnoDex.Liberacao.Model;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using System.Net.Http;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Propria
{
    public partial class FrmNotaFiscalPropriaOperacao : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Copies the invoice's header, dates, transport data and tax totals into the form
        /// controls, sets the edit state and the send button from the protocol number, then reloads
        /// the product grid. Every value here is read from NotaFiscalPropria, so the order of calls
        /// matters.
        /// </summary>
        private void CarregarTelaNotaFiscal()
        {
            // Runs first because every NotaFiscalPropria read below uses the state LoadNotaFiscal
            // leaves behind.
            LoadNotaFiscal();

            txtModelo.SearchEntity<NotaFiscalModeloVO>(NotaFiscalPropria.Modelo);

            txtSerie.SetTextValue(NotaFiscalPropria.Serie);
            txtNumero.SetTextValue(NotaFiscalPropria.Numero);
            txtChave.SetTextValue(NotaFiscalPropria.Chave);
            txtPedido.SetTextValue(NotaFiscalPropria.Pedido);

            txtChaveReferenciada.Text = NotaFiscalPropria.ChaveReferenciada;

            txtCfop.SearchEntity<EfdCfopVO>(NotaFiscalPropria.Cfop);
            txtDestinatario.SearchEntity<PessoaVO>(NotaFiscalPropria.DestinatarioPessoa);

            txtDataEmissao.SetTextValue(NotaFiscalPropria.DataEmissao);
            txtDataLancamento.SetTextValue(NotaFiscalPropria.DataLancamento);

            // When the invoice has no regime fiscal of its own, the field shows the regime that
            // PreferenciaEmpresaEFDBusiness returns for the invoice's company instead.
            if (NotaFiscalPropria.RegimeFiscal == null)
            {
                EfdRegimeFiscalVO regimeFiscal = PelnoDex.Business.Preferencias.Empresa.EFD.PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(NotaFiscalPropria.Empresa, false);
                txtRegimeFiscal.SearchEntity<EfdRegimeFiscalVO>(regimeFiscal);
            }
            else
            {
                txtRegimeFiscal.SearchEntity<EfdRegimeFiscalVO>(NotaFiscalPropria.RegimeFiscal);
            }

            // The hour field is filled from DataEmissao, the same value given to the date field,
            // while the exit date and exit hour come from two separate properties.
            txtHoraEmissao.SetTextValue(NotaFiscalPropria.DataEmissao);

            // Exit date and hour are nullable and are set only when they have a value. When null,
            // the control is not touched and keeps whatever it already held.
            if (NotaFiscalPropria.DataSaida.HasValue)
                txtDataSaida.SetTextValue(NotaFiscalPropria.DataSaida);

            if (NotaFiscalPropria.HoraSaida.HasValue)
                txtHoraSaida.SetTextValue(NotaFiscalPropria.HoraSaida);

            txtObservacao.SetTextValue(NotaFiscalPropria.Observacao);
            chkNaoContabilizaEstoque.Checked = NotaFiscalPropria.IsNaoContabilizaEstoque;

            cmbFinalidadeNota.SetValueAndFireSelect(NotaFiscalPropria.Finalidade);
            // A null PresencaComprador is shown as Presencial, so a stored null still displays
            // that option.
            cmbPresencaComprador.SetTextValue(NotaFiscalPropria.PresencaComprador ?? PresencaCompradorEnum.Presencial);

            DisablePrimaryControls();

            // The carrier is looked up only when the invoice has a carrier person.
            // TransportadoraVW is queried by that person's Id and loads just its own Id and
            // NomeRazao, which the text field then receives.
            if (NotaFiscalPropria.TransportadoraPessoa != null)
            {
                TransportadoraVW transportadoraVW = new TransportadoraVW();

                var transportadora = EntityUtils.GetEntityByCriteria<TransportadoraVW>(transportadoraVW,
                    ExpressionList.New(() => transportadoraVW.Id, () => transportadoraVW.PessoaJuridica.Pessoa.NomeRazao),
                    DetachedCriteria.New(() => transportadoraVW.PessoaJuridica.Pessoa.Id == NotaFiscalPropria.TransportadoraPessoa.Pessoa.Id)
                    );

                txtTransportadora.SetTextValue(transportadora);
            }

            cmbModalidadeFrete.SetTextValue(NotaFiscalPropria.TransportadoraModalidadeFrete);

            txtTransportadoraEspecie.SetTextValue(NotaFiscalPropria.TransportadoraEspecie);
            txtTransportadoraMarca.SetTextValue(NotaFiscalPropria.TransportadoraMarcaVolumes);
            txtTransportadoraNumeracao.SetTextValue(NotaFiscalPropria.TransportadoraNumeracao);
            txtTransportadoraPesoBruto.SetTextValue(NotaFiscalPropria.TransportadoraPesoBruto);
            txtTransportadoraPesoLiquido.SetTextValue(NotaFiscalPropria.TransportadoraPesoLiquido);
            txtTransportadoraQuantidade.SetTextValue(NotaFiscalPropria.TransportadoraQuantidade);

            txtBaseCalculoIcms.SetTextValue(NotaFiscalPropria.BaseCalculoIcmsValor);
            txtValorIcms.SetTextValue(NotaFiscalPropria.IcmsValor);
            txtBaseCalculoIcmsSt.SetTextValue(NotaFiscalPropria.BaseCalculoIcmsStValor);
            txtValorIcmsSt.SetTextValue(NotaFiscalPropria.IcmsStValor);
            txtValorProdutos.SetTextValue(NotaFiscalPropria.TotalProdutosValor);
            txtValorFrete.SetTextValue(NotaFiscalPropria.FreteValor);
            txtValorSeguro.SetTextValue(NotaFiscalPropria.SeguroValor);
            txtValorDesconto.SetTextValue(NotaFiscalPropria.DescontoValor);
            txtValorOutrasDespesas.SetTextValue(NotaFiscalPropria.OutrasDespesasValor);
            // The item count is not read from the invoice. NotaFiscalPropriaBusiness.GetItensCount
            // is asked for it, with null as the second argument.
            txtQtdItens.SetTextValue(NotaFiscalPropriaBusiness.GetItensCount(NotaFiscalPropria, null));

            txtBaseCalculoIpi.SetTextValue(NotaFiscalPropria.BaseCalculoIpiValor);
            txtValorIpi.SetTextValue(NotaFiscalPropria.IpiValor);
            txtBaseCalculoPis.SetTextValue(NotaFiscalPropria.BaseCalculoPisValor);
            txtValorPis.SetTextValue(NotaFiscalPropria.PisValor);
            txtBaseCalculoCofins.SetTextValue(NotaFiscalPropria.BaseCalculoCofinsValor);
            txtValorCofins.SetTextValue(NotaFiscalPropria.CofinsValor);
            txtValorFcp.SetTextValue(NotaFiscalPropria.FcpValor);
            txtValorFcpSt.SetTextValue(NotaFiscalPropria.FcpStValor);
            txtValorTotal.SetTextValue(NotaFiscalPropria.TotalNotaValor);

            // With a protocol number, BlockEdit(true, false) runs and the send button is enabled
            // only when the state is Cancelada. With no protocol number, the button is always
            // enabled. For example, an Autorizada invoice with a protocol leaves the button in
            // whatever state it already had.
            if (!StringUtils.IsEmpty(NotaFiscalPropria.NumeroProtocolo))
            {
                BlockEdit(true, false);

                if (NotaFiscalPropria.Estado == NotaFiscalPropriaEstado.Cancelada)
                    btnGerarAssinarEnviar.Disabled = false;
            }
            else
            {
                btnGerarAssinarEnviar.Disabled = false;
            }

            // The product grid is reloaded only after every header field is set, and focus goes to
            // the access-key field.
            gridProdutos.Reload();
            txtChave.Focus();
        }

        /// <summary>
        /// Opens a product line for viewing. The window is filled first, then switched to
        /// read-only. If FillWindowProduto throws, the window is not switched and the error is
        /// shown as an application error.
        /// </summary>
        private void BtnDetalharProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                FillWindowProduto();

                WindowProdutosBlock(true);
            }
            catch (Exception ex)
            {
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Leaves the read-only product view. It hides the window, restores its editing state and
        /// clears both the product window and the import-declaration window, so the next opening
        /// starts from empty fields.
        /// </summary>
        private void BtnVoltarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                windowProduto.Hide();
                WindowProdutosBlock(false);
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
                LimpaTodosOsCamposNoWindowDeclaracaoImportacao();
            }
            catch (Exception ex)
            {
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// A value of true gives read-only viewing: Confirm and Cancel are hidden, Back is shown
        /// and every listed product input is disabled. A value of false reverses all of these.
        /// BtnDetalharProduto_Click passes true and BtnVoltarProduto_Click passes false.
        /// </summary>
        private void WindowProdutosBlock(Boolean value)
        {
            btnConfirmarProduto.Hidden = value;
            btnCancelarProduto.Hidden = value;
            btnVoltarProduto.Hidden = !value;

            txtProdutoConsulta.Disabled = value;
            txtProdutoCfop.Disabled = value;
            txtProdutoNCM.Disabled = value;
            txtProdutoQuantidade.Disabled = value;
            txtProdutoPreco.Disabled = value;
            txtProdutoDescontoValor.Disabled = value;
            txtProdutoPrecoTotalLiquido.Disabled = value;
            txtProdutoFreteValor.Disabled = value;
            txtProdutoSeguroValor.Disabled = value;
            txtProdutoOutrasDespesasValor.Disabled = value;

            txtProdutoCstIcms.Disabled = value;
            txtProdutoIcmsPercentual.Disabled = value;
            txtProdutoIcmsCreditoPercentual.Disabled = value;
            txtProdutoReducaoIcmsPercentual.Disabled = value;
            txtProdutoBaseCalculoIcms.Disabled = value;
            txtProdutoBaseCalculoIcmsCredito.Disabled = value;
            txtProdutoIcmsValor.Disabled = value;
            txtProdutoIcmsCreditoValor.Disabled = value;

            cmbModalidadeSt.Disabled = value;
            txtProdutoMvaPercentual.Disabled = value;
            txtProdutoPautaValor.Disabled = value;
            txtProdutoIcmsStPercentual.Disabled = value;
            txtProdutoReducaoIcmsPercentual.Disabled = value;
            txtProdutoBaseCalculoIcmsSt.Disabled = value;
            txtProdutoIcmsStValor.Disabled = value;

            txtProdutoCstIpi.Disabled = value;
            txtProdutoIpiPercentual.Disabled = value;
            txtProdutoBaseCalculoIpi.Disabled = value;
            txtProdutoIpiValor.Disabled = value;

            txtProdutoCstPis.Disabled = value;
            txtProdutoPisPercentual.Disabled = value;
            txtProdutoBaseCalculoPis.Disabled = value;
            txtProdutoPisValor.Disabled = value;

            txtProdutoCstCofins.Disabled = value;
            txtProdutoCofinsPercentual.Disabled = value;
            txtProdutoBaseCalculoCofins.Disabled = value;
            txtProdutoCofinsValor.Disabled = value;

            txtProdutoDescontoPercentual.Disabled = value;
            txtProdutoFretePercentual.Disabled = value;
            txtProdutoOutrasDespesasPercentual.Disabled = value;
            txtProdutoReducaoIcmsStPercentual.Disabled = value;
            txtProdutoIcmsStCreditoPercentual.Disabled = value;
            txtProdutoFcpPercentual.Disabled = value;
            txtProdutoFcpValor.Disabled = value;
            txtProdutoFcpStPercentual.Disabled = value;
            txtProdutoFcpStValor.Disabled = value;
            txtProdutoPedidoItem.Disabled = value;
        }

        /// <summary>
        /// Loads the receivable-billing page into its tab each time the tab is activated. It
        /// returns without doing anything while the hidden key is null or formats to an empty
        /// string, which is the case for an invoice that has no key yet.
        /// </summary>
        private void PnlFaturamento_Activate(object sender, DirectEventArgs e)
        {
            if (hiddenNotaPrimaryKey.StatelessValue == null || StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
                return;

            String strPK = FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue);
            NotaFiscalPropriaVO notaFiscalPropria = new NotaFiscalPropriaVO();
            // Only the operation Id, the company Id and the total are fetched, which is enough to
            // build the query string below.
            notaFiscalPropria = EntityUtils.GetEntityByCriteria<NotaFiscalPropriaVO>(notaFiscalPropria,
                ExpressionList.New(() => notaFiscalPropria.Operacao.Id, () => notaFiscalPropria.Operacao.Empresa.Id, () => notaFiscalPropria.TotalNotaValor),
                DetachedCriteria.NewFromKeys<NotaFiscalPropriaVO>(notaFiscalPropria, strPK));

            // The operation key and the total are encrypted before being passed to the embedded
            // page.
            var defaultLayout = QueryStringArray.New(QueryString.New("Operacao", EncryptUtils.Encrypt(notaFiscalPropria.Operacao.PrimaryKey)),
                                                     QueryString.New("ValorTotal", EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(notaFiscalPropria.TotalNotaValor))));

            // OperacaoTipo is added only in Detalhar mode, as its integer value and unencrypted.
            // In other modes the embedded page gets no OperacaoTipo parameter.
            if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
                defaultLayout.Add(QueryString.New("OperacaoTipo", FormaterUtils.FormatString(ConvertibleUtils.ToInteger(OperacaoTipo))));

            // The tab content is cleared before LoadPage, so each activation shows a fresh page
            // rather than keeping the previous one.
            pnlFaturamento.ClearContent();
            ControlUtils.LoadPage(pnlFaturamento, "~/Operacoes/FaturamentoReceber/FrmOperacaoFaturamentoReceber.aspx", defaultLayout);
        }

        /// <summary>
        /// Same flow as PnlFaturamento_Activate, but for return billing, and it does nothing when
        /// the hidden key is empty. It fetches more fields than the billing tab because the query
        /// string also needs the recipient, the invoice state and the CFOP entry flag.
        /// </summary>
        private void pnlFaturamentoDevolucao_Activate(object sender, DirectEventArgs e)
        {
            if (hiddenNotaPrimaryKey.StatelessValue != null && !StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
            {
                String strPK = FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue);
                NotaFiscalPropriaVO notaFiscalPropria = new NotaFiscalPropriaVO();
                notaFiscalPropria = EntityUtils.GetEntityByCriteria<NotaFiscalPropriaVO>(
                    notaFiscalPropria,
                    ExpressionList.New(
                        () => notaFiscalPropria.Operacao.Id,
                        () => notaFiscalPropria.Operacao.Empresa.Id,
                        () => notaFiscalPropria.Estado,
                        () => notaFiscalPropria.DestinatarioPessoa.Id,
                        () => notaFiscalPropria.TotalNotaValor,
                        () => notaFiscalPropria.Cfop.IsDevolucao,
                        () => notaFiscalPropria.Cfop.IsEntrada),
                    DetachedCriteria.NewFromKeys<NotaFiscalPropriaVO>(notaFiscalPropria, strPK));

                // IsDevolucao is always "true". IsFornecedor is the inverse of Cfop.IsEntrada, so
                // an entry CFOP gives "False" in the FormatBoolean form. IsGerarFinanceiro is
                // "true" only for Autorizada invoices. Tipo is the three billing types joined with
                // "|" and then encrypted as a single value.
                var defaultLayout = QueryStringArray.New(
                    QueryString.New("Operacao", EncryptUtils.Encrypt(notaFiscalPropria.Operacao.PrimaryKey)),
                    QueryString.New("Pessoa", EncryptUtils.Encrypt(notaFiscalPropria.DestinatarioPessoa.PrimaryKey)),
                    QueryString.New("ValorTotal", EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(notaFiscalPropria.TotalNotaValor))),
                    QueryString.New("IsDevolucao", "true"),
                    QueryString.New("IsFornecedor", FormaterUtils.FormatBoolean(!notaFiscalPropria.Cfop.IsEntrada)),
                    QueryString.New("IsGerarFinanceiro", notaFiscalPropria.Estado == NotaFiscalPropriaEstado.Autorizada ? "true" : "false"),
                    QueryString.New("Tipo",
                        EncryptUtils.Encrypt(FormaterUtils.FormatString(FaturamentoTipoEnum.Dinheiro) + "|" +
                                             FormaterUtils.FormatString(FaturamentoTipoEnum.Duplicata) + "|" +
                                             FormaterUtils.FormatString(FaturamentoTipoEnum.Credito))));

                if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
                    defaultLayout.Add(QueryString.New("OperacaoTipo", FormaterUtils.FormatString(ConvertibleUtils.ToInteger(OperacaoTipo))));

                pnlFaturamentoDevolucao.ClearContent();
                ControlUtils.LoadPage(pnlFaturamentoDevolucao, "~/Operacoes/FaturamentoReceber/FrmOperacaoFaturamentoReceber.aspx", defaultLayout);
            }
        }

        /// <summary>
        /// Opens the customer identification window. The model must be filled and its Id must equal
        /// "65". If a recipient is filled, it must be the company's general consumer. An empty
        /// recipient passes this check. Any failure is shown as a notification instead of opening
        /// the window.
        /// </summary>
        private void btnInserirDestinatario_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (StringUtils.IsEmpty(txtModelo.Text))
                    throw new Exception("Preencha o Modelo da Nota.");

                NotaFiscalModeloVO notaFiscalModeloVO = new NotaFiscalModeloVO();
                notaFiscalModeloVO = txtModelo.GetEntity<NotaFiscalModeloVO>(ExpressionList.New(() => notaFiscalModeloVO.Id));

                // The model Id is compared as a string, so only the exact text "65" passes.
                if (notaFiscalModeloVO.Id != "65")
                    throw new Exception("Identificação permitida apenas para notas modelo 65.");

                if (!StringUtils.IsEmpty(txtDestinatario.Text))
                {
                    PessoaVO pessoaVO = new PessoaVO();
                    pessoaVO = txtDestinatario.GetEntity<PessoaVO>(ExpressionList.New(() => pessoaVO.Id));

                    // Compares the selected person's Id with the person of the general-consumer
                    // client configured for the logged-in company.
                    if (pessoaVO.Id != PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(PageUtils.GetEmpresaLogada(Page)).Pessoa.Id)
                        throw new Exception("Identificação permitida apenas para cliente consumidor padrão.");
                }

                NotaFiscalPropriaVO notaFiscalPropriaVO = new NotaFiscalPropriaVO();
                // Only DestinatarioCpfCnpj is filled into the current NotaFiscalPropria. The new
                // notaFiscalPropriaVO instance serves just to name that property in the
                // expression.
                NotaFiscalPropria = EntityUtils.FillEntity(NotaFiscalPropria, ExpressionList.New(() => notaFiscalPropriaVO.DestinatarioCpfCnpj));
                txtIdentificacaoCpfCnpj.SetValue(NotaFiscalPropria.DestinatarioCpfCnpj);
                windowIdentificacaoCliente.Show();
            }
            catch (Exception ex)
            {
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Appends the chosen stock message's Observacao to the observation text as a new "- "
        /// line. For example, a text of "A\n" and a message of "B" give "A\n- B\n".
        /// </summary>
        private void btnInserirMensagem_Click(object sender, DirectEventArgs e)
        {
            MensagemNFeVO mensagemNFe = new MensagemNFeVO();

            mensagemNFe = txtMensagem.GetEntity<MensagemNFeVO>(ExpressionList.New(() => mensagemNFe.Id, () => mensagemNFe.Descricao, () => mensagemNFe.Observacao));

            // When GetEntity returns null, the observation is left unchanged. Unlike the other
            // handlers, this one has no try/catch, so exceptions are not routed through
            // ControlUtils.
            if (mensagemNFe != null)
                txtObservacao.SetTextValue(txtObservacao.Text + "- " + mensagemNFe.Observacao + "\n");
        }
    }
}
