/*
 * Lets the user send a correction letter (CC-e) for one of the company's own invoices, chosen by
 * the encrypted PrimaryKey query value. On first load it shows the invoice key, proposes the next
 * correction sequence and fills the fixed terms-of-use text. On confirm it reloads the invoice,
 * passes the typed text and sequence to NotaFiscalPropriaBusiness.EnviarCartaCorrecao, shows the
 * returned message, prints any returned letter into the parent tab and closes the window. Both
 * steps decrypt the same query value, so the page only works when opened with it.
 */
namespace PelnoDex.Web.Operacoes.NotaFiscal.Propria
{
    using Veltatec.Base.Utils;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Utils;
    using PelnoDex.Business.Operacoes.NotaFiscal;
    using PelnoDex.Domain.Entities.Cadastro.Seguranca;
    using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.Relatorios.Operacoes.NotaFiscal;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Entity.Extensions;
    using PelnoDex.Web.UI.Utils;
    using System;

    using Ext.Net;

    public class FrmNotaFiscalPropriaCartaCorrecaoOperacao : WPGenerica
    {
        protected Ext.Net.Viewport Viewport1;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        protected Ext.Net.Toolbar Toolbar1;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected Ext.Net.TabPanel tabPanel;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlObs;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtChave;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtSequencia;
        protected PelnoDex.Web.UI.Entity.Controls.PTextArea txtCondicaoUso;
        protected PelnoDex.Web.UI.Entity.Controls.PTextArea txtTexto;

        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                base.Page_Load(sender, e);

                // The client confirm result is sent as the raw "Confirmacao" extra parameter. It
                // is added on every load, postbacks included, so every Click direct event carries
                // it, and btnConfirmar_Click acts only when it equals "true".
                this.btnConfirmar.DirectEvents.Click.ExtraParams.Add(new Parameter("Confirmacao", string.Format("confirmar('Deseja realmente enviar esta CC-e?')"), ParameterMode.Raw));

                if (!IsPostBack)
                {
                    var chave = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);

                    NotaFiscalPropriaVO notaFiscalPropria = new NotaFiscalPropriaVO();
                    notaFiscalPropria = notaFiscalPropria.GetEntityByCriteria<NotaFiscalPropriaVO>(ExpressionList.New(() => notaFiscalPropria.Chave), DetachedCriteria.NewFromKeys<NotaFiscalPropriaVO>(notaFiscalPropria, chave));

                    this.txtChave.SetTextValue(notaFiscalPropria.Chave);
                    // The proposed sequence is one past the highest sequence already recorded for
                    // this invoice: a highest value of 2 gives 3. On confirm the value is read
                    // back from the field, so whatever the field then holds is what gets sent.
                    var sequencia = NotaFiscalPropriaBusiness.GetCartaCorrecaoMaxSequencia(notaFiscalPropria) + 1;
                    this.txtSequencia.SetTextValue(sequencia);
                    this.txtCondicaoUso.SetTextValue("A Carta de Correcao e disciplinada pelo paragrafo 1o-A do art. 7o do Convenio S/N, de 15 de dezembro de 1970 e pode ser utilizada para regularizacao de erro ocorrido na emissao de documento fiscal, desde que o erro nao esteja relacionado com: I - as variaveis que determinam o valor do imposto tais como: base de calculo, aliquota, diferenca de preco, quantidade, valor da operacao ou da prestacao; II - a correcao de dados cadastrais que implique mudanca do remetente ou do destinatario; III - a data de emissao ou de saida.");

                    this.txtTexto.Focus();
                    // Cancel only closes the hosting window on the client, and the handler is
                    // appended on first load only.
                    this.btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                }
            }
            catch
            {
                throw;
            }
        }

        public void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Any value other than the exact string "true" means the user declined, and the
                // call ends silently.
                if (e.ExtraParams["Confirmacao"] != "true")
                    return;

                UsuarioVO usuarioVo = this.GetUsuarioLogado();

                var chave = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);

                NotaFiscalPropriaVO nfe = new NotaFiscalPropriaVO();
                // The invoice is reloaded by the same decrypted key, and only the listed columns
                // are requested for the send.
                nfe = nfe.GetEntityByCriteria<NotaFiscalPropriaVO>(ExpressionList.New(() => nfe.NumeroProtocolo
                                                                                            , () => nfe.Chave
                                                                                            , () => nfe.Modelo.Id
                                                                                            , () => nfe.Motivo
                                                                                            , () => nfe.Estado
                                                                                            , () => nfe.NumeroProtocoloCancelamento)
                                                                                            , DetachedCriteria.NewFromKeys<NotaFiscalPropriaVO>(nfe, chave));

                // Server.MapPath("~") passes the site's physical root, and the text and sequence
                // go exactly as they are in the fields.
                var retorno = NotaFiscalPropriaBusiness.EnviarCartaCorrecao(nfe, usuarioVo, Server.MapPath("~"), this.txtTexto.Text, this.txtSequencia.GetIntegerValue());

                ControlUtils.ShowMessageBox(retorno.Msg);

                if (retorno.CartaoCorrecao != null)
                {
                    // The print target is "parent." followed by the TabId from the request, so the
                    // letter opens in a tab of the parent page.
                    NotaFiscalPropriaReportUtils.PrintCartaCorrecaoTab(Page, "parent." + this.Request["TabId"], retorno.CartaoCorrecao);
                }

                // The window is closed whether or not a letter came back, and the message box has
                // already been queued.
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
            catch (Exception ex)
            {
                // Failures are shown as an application error instead of propagating, and in that
                // case the window stays open.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        public WMGenericBase Master { get { return ((WMGenericBase)Page.Master); } }
    }
}
