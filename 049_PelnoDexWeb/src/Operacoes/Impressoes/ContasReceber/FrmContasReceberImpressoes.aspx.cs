/*
 * Builds the print-options page for receivable installments whose keys arrive as a JSON list in
 * the query string. Page_Load reads the keys and an optional TabId, points the WMImpressoes master
 * at the first key, and hooks the parameter and before-load callbacks. When the master runs
 * BeforeLoadImpressoes, the page registers the person lookups and adds Recibo, Duplicata or Boleto
 * buttons, depending on what the first key is linked to. Each button brings a print handler, an
 * e-mail handler that opens the master's mail window, and an attachment builder that copies report
 * parameters into PrepareImpressaoArgs for the master.
 */
using System;
using System.Collections.Generic;
using Veltatec.Base.Utils;
using System.Linq;
using Ext.Net;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Serializers;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Reports;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Domain.Relatorio;
using PelnoDex.Web.Gui.Controls.Operacao.Email;
using PelnoDex.Web.Gui.Master.Pages.Sistema;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Relatorios.Operacoes.Financeiro.ContasReceber;
using PelnoDex.Web.Relatorios.Operacoes.Financeiro.ContasReceber.Boleto;
using PelnoDex.Web.Relatorios.Operacoes.Financeiro.ContasReceber.Duplicatas;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Operacoes.Impressoes.ContasReceber
{
    public partial class FrmContasReceberImpressoes: WPGenerica
    {
        /// <summary>
        /// Keys of the selected installments, parsed once per request in Page_Load. Most lookups
        /// use only the first key; the duplicata and boleto report parameters and the e-mail
        /// recipient check take the whole list.
        /// </summary>
        private List<string> PrimaryKeyList { get; set; }
        /// <summary>
        /// Tab id handed on to the boleto page opened by BoletosImpressao_Click; it stays null when
        /// the query string carries none.
        /// </summary>
        private string TabId { get; set; }

        //--------------------------------------------------------------------------
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            JsonSerializer jser = new JsonSerializer();
            // PrimaryKeys holds a JSON array of strings, e.g. ["12","15"] yields two keys; the
            // First() calls below need at least one key in the list.
            this.PrimaryKeyList = jser.Deserialize<List<string>>(this.Request.QueryString["PrimaryKeys"]);

            // Only a non-empty TabId is kept, so a blank parameter leaves TabId null.
            if (!StringUtils.IsEmpty(this.Request.QueryString["TabId"]))
            {
                this.TabId = this.Request.QueryString["TabId"];
            }
            this.Master.MenuId = this.MenuId;
            // The master works from a single key, so with several selected installments the first
            // one stands for all of them.
            this.Master.PrimaryKey = this.PrimaryKeyList.First();

            //Parametros Impressao
            this.Master.GetParameterDictionary += this.GetParameterRecebimentoList;
            // Assigned with = rather than +=, so this handler replaces any callback set before;
            // the master calls it before loading its print buttons.
            this.Master.BeforeLoadImpressoes = this.Master_BeforeLoadImpressoes;
        }

        #region Master
        /// <summary>
        /// Recupera a referência da master da página.
        /// </summary>
        public WMImpressoes Master
        {
            get
            {
                // The cast ties this page to a WMImpressoes master page; under any other master it
                // throws InvalidCastException.
                return (WMImpressoes)this.Page.Master;
            }
        }

        /// <summary>
        /// Função chamada antes de carregar os botões de impressão.
        /// </summary>
        /// <returns></returns>
        private bool Master_BeforeLoadImpressoes()
        {
            // The two lookups differ: the plain one reads only the first key, while the e-mail one
            // walks every key and demands a single client.
            this.Master.OnGetPessoa = this.Master_OnGetPessoaDocumentoParcela;
            this.Master.OnGetPessoaToEmail = this.Master_OnGetPessoaDocumentoParcelaEmail;

            // The receipt is offered only for exactly one selected installment, because its report
            // parameters are built from the first key alone.
            if (this.PrimaryKeyList.Count == 1)
            {
                //Consulta Documento Vinculado
                DocumentoParcelaReceberVO parcelaReceberVO = new DocumentoParcelaReceberVO();
                // The expression list narrows the fetch to the id, the operation id and the
                // company id of the linked receipt document, looked up by the first key.
                parcelaReceberVO = EntityUtils.GetEntityByCriteria<DocumentoParcelaReceberVO>(parcelaReceberVO, ExpressionList.New(() => parcelaReceberVO.Id, () => parcelaReceberVO.DocumentoRecebimento.Operacao.Id, () => parcelaReceberVO.DocumentoRecebimento.Operacao.Empresa.Id),
                                                                   DetachedCriteria.NewFromKeys<DocumentoParcelaReceberVO>(parcelaReceberVO, this.PrimaryKeyList.First()));
                // A null DocumentoRecebimento means the installment has no linked receipt
                // document, so no Recibo button is added.
                if (parcelaReceberVO.DocumentoRecebimento != null)
                {
                    this.Master.AddButton("Recibo", "E_Recibo", this.ReciboImpressao_Click, this.ReciboEmail_Click, false, "Imprimir Recibo", this.ReciboEmailAnexo);
                }
            }

            //Impressão Parcela
            this.DocumentoParcelaReceberConfig();

            return false;
        }
        #endregion

        #region DocumentoParcelaReceber

        /// <summary>
        /// Picks the installment print type: a duplicata match wins, and the boleto lookup runs
        /// only when no duplicata row matches the first key; with neither match no extra button is
        /// added.
        /// </summary>
        private void DocumentoParcelaReceberConfig()
        {
            //Duplicata Parcela Receber
            DuplicataParcelaReceberVO duplicataParcelaReceber = new DuplicataParcelaReceberVO();
            // Fetches only the linked installment's id and situation, which
            // DuplicataParcelaReceberConfig compares against the open situation.
            duplicataParcelaReceber = EntityUtils.GetEntityByCriteria<DuplicataParcelaReceberVO>(duplicataParcelaReceber, ExpressionList.New(() => duplicataParcelaReceber.DocumentoParcelaReceber.Id, () => duplicataParcelaReceber.DocumentoParcelaReceber.Situacao.Id),
                                                                                 DetachedCriteria.NewFromKeys(duplicataParcelaReceber, this.PrimaryKeyList.First()));
            // A null result means the first key has no duplicata row, which sends control to the
            // boleto check.
            if (duplicataParcelaReceber != null)
            {
                this.DuplicataParcelaReceberConfig(duplicataParcelaReceber);
            }
            else
            {
                //Boleto Parcela Receber
                BoletoParcelaReceberVO boletoParcelaReceber = new BoletoParcelaReceberVO();
                boletoParcelaReceber = EntityUtils.GetEntityByCriteria<BoletoParcelaReceberVO>(boletoParcelaReceber, ExpressionList.New(() => boletoParcelaReceber.DocumentoParcelaReceber.Id, () => boletoParcelaReceber.DocumentoParcelaReceber.Situacao.Id),
                                                                                 DetachedCriteria.NewFromKeys(boletoParcelaReceber, this.PrimaryKeyList.First()));
                
                if (boletoParcelaReceber != null)
                {
                    this.BoletoParcelaReceberConfig(boletoParcelaReceber);
                }
            }
        }
        #endregion

        #region Duplicata
        //--------------------------------------------------------------------------

        /// <summary>
        /// Realiza a configura?o do frame de impress?o das duplicatas para parcelas de receber.
        /// </summary>
        /// <param name="duplicata">Informa??es da duplicata da parcela a receber.</param>
        private void DuplicataParcelaReceberConfig(DuplicataParcelaReceberVO duplicata)
        {
            // Consulta??o de situa??es dos documentos.
            DocumentoSituacaoVO situacaoPendente = DocumentoSituacaoBusiness.GetDocumentoSituacao(DocumentoSituacaoEnum.Aberto);

            // Verifica a situa??o do documento. Caso esteja fechada perde acesso a impress?o.
            if (duplicata.DocumentoParcelaReceber.Situacao.Id == situacaoPendente.Id)
            {
                // The button appears only while the installment's situation id equals the Aberto
                // situation id; for example, if Aberto has id 1 and the installment's situation id
                // is 2, nothing is added.
                this.Master.AddButton("Duplicata", "E_Duplicata", this.DuplicatasImpressao_Click, this.DuplicatasEmail_Click, false, "Imprimir Duplicatas", this.DuplicatasEmailAnexo);
            }
        }
        #endregion
        #region Boleto
        /// <summary>
        /// Realiza a configura?o do frame de impress?o dos boletos para parcelas de receber.
        /// </summary>
        /// <param name="boleto">Informa??es do boleto da parcela a receber.</param>
        private void BoletoParcelaReceberConfig(BoletoParcelaReceberVO boleto)
        {
            // Consulta??o de situa??es dos documentos.
            DocumentoSituacaoVO situacaoPendente = DocumentoSituacaoBusiness.GetDocumentoSituacao(DocumentoSituacaoEnum.Aberto);

            // Verifica a situa??o do documento. Caso esteja fechada perde acesso ? impress?o.
            if (boleto.DocumentoParcelaReceber.Situacao.Id == situacaoPendente.Id)
            {
                // Same rule as for duplicatas: any situation other than Aberto leaves the boleto
                // button out.
                this.Master.AddButton("Boleto", "E_Boleto", this.BoletosImpressao_Click, this.BoletosEmail_Click, false, "Imprimir Boletos", this.BoletosEmailAnexo);
            }
        }
        #endregion
        #region Pessoa
        /// <summary>
        /// Recupera o pessoa do contrato a receber
        /// </summary>
        /// <returns></returns>
        private PessoaVO Master_OnGetPessoaDocumentoParcela()
        {
            DocumentoParcelaReceberVO parcelaReceberVO = new DocumentoParcelaReceberVO();
            parcelaReceberVO = EntityUtils.GetEntityByCriteria<DocumentoParcelaReceberVO>(parcelaReceberVO, ExpressionList.New(() => parcelaReceberVO.DocumentoContratoReceber.Cliente.Pessoa.Id),
                                                    DetachedCriteria.NewFromKeys<DocumentoParcelaReceberVO>(parcelaReceberVO, this.PrimaryKeyList.First()));
            // With no contract, or a contract without a client, the master gets null and so no
            // person.
            if (parcelaReceberVO.DocumentoContratoReceber == null || parcelaReceberVO.DocumentoContratoReceber.Cliente == null)
            {
                return null;
            }
            return parcelaReceberVO.DocumentoContratoReceber.Cliente.Pessoa;
        }

        /// <summary>
        /// The person the e-mail of the selected installments goes to: their client, who must be
        /// the same for all of them (one e-mail goes to one client).
        /// </summary>
        private PessoaVO Master_OnGetPessoaDocumentoParcelaEmail()
        {
            // Holds the client found for the keys already visited; it is null until the first key
            // is processed.
            PessoaVO pessoa = null;
            foreach (var primaryKey in this.PrimaryKeyList)
            {
                DocumentoParcelaReceberVO parcelaReceberVO = new DocumentoParcelaReceberVO();
                parcelaReceberVO = EntityUtils.GetEntityByCriteria<DocumentoParcelaReceberVO>(parcelaReceberVO, ExpressionList.New(() => parcelaReceberVO.DocumentoContratoReceber.Cliente.Pessoa.Id),
                                                        DetachedCriteria.NewFromKeys<DocumentoParcelaReceberVO>(parcelaReceberVO, primaryKey));
                // A single installment without a contract or client makes the whole result null,
                // even if the other installments have one.
                if (parcelaReceberVO == null || parcelaReceberVO.DocumentoContratoReceber == null || parcelaReceberVO.DocumentoContratoReceber.Cliente == null)
                {
                    return null;
                }

                var pessoaParcela = parcelaReceberVO.DocumentoContratoReceber.Cliente.Pessoa;
                // Clients are compared by Id, not by reference; for example, two keys of client 7
                // pass, and a third key of client 9 throws.
                if (pessoa != null && !Equals(pessoa.Id, pessoaParcela.Id))
                {
                    // The exception is not caught here, so it propagates to whoever asked the
                    // master for the recipient.
                    throw new Exception("As parcelas selecionadas são de clientes diferentes; o e-mail vai a um só cliente.");
                }
                pessoa = pessoaParcela;
            }
            // An empty key list skips the loop and returns null.
            return pessoa;
        }
        #endregion

        #region Recibo
        /// <summary>
        /// Monta os parametros do relat?rio.
        /// </summary>
        private ContasReceberReportParamentros GetContasReceberReciboParamentros()
        {
            DocumentoParcelaReceberVO parcelaReceberVO = new DocumentoParcelaReceberVO();
            // Same narrowed fetch as in Master_BeforeLoadImpressoes, so the receipt report always
            // describes the first key only.
            parcelaReceberVO = EntityUtils.GetEntityByCriteria<DocumentoParcelaReceberVO>(parcelaReceberVO, ExpressionList.New(() => parcelaReceberVO.Id, () => parcelaReceberVO.DocumentoRecebimento.Operacao.Id, () => parcelaReceberVO.DocumentoRecebimento.Operacao.Empresa.Id),
                                                    DetachedCriteria.NewFromKeys<DocumentoParcelaReceberVO>(parcelaReceberVO, this.PrimaryKeyList.First()));
            return ContasReceberReportUtils.GetContasReceberReciboParamentros(parcelaReceberVO);
        }
        /// <summary>
        /// Monta os parametros do relat?rio.
        /// </summary>
        private ContasReceberReportParamentros GetContasReceberDuplicatasParamentros()
        {
            // Passes the full key list, so one duplicata report can cover every selected
            // installment.
            return ContasReceberDuplicatasReportUtils.GetContasReceberDuplicatasParamentros(this.PrimaryKeyList);
        }
        /// <summary>
        /// Monta os parametros do relat?rio.
        /// </summary>
        private ContasReceberReportParamentros GetContasReceberBoletosParamentros()
        {
            // The boleto utilities may return null; both callers of this method check for that.
            return ContasReceberBoletoReportUtils.GetContasReceberBoletosParamentros(this.PrimaryKeyList);
        }

        private void ReciboImpressao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ContasReceberReportParamentros reportParamentros = this.GetContasReceberReciboParamentros();
                // Any failure while building parameters or printing is shown as an error
                // notification instead of escaping the direct event.
                this.Master.Imprimir("Recibo", reportParamentros.Relatorio, reportParamentros.ParameterList, true);
            }
            catch (Exception exc)
            {
                ControlUtils.ShowNotificationError(exc);
            }
        }
        private void ReciboEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The clicked control's Tag is passed as the third argument, so the sender must be
                // a PButton with a non-null Tag; otherwise the cast or ToString throws, and the
                // catch shows it as a notification.
                this.Master.OpenMailWindow("Recibo", this.PrimaryKeyList.First(), ((PButton)sender).Tag.ToString());
            }
            catch (Exception exc)
            {
                ControlUtils.ShowNotificationError(exc);
            }
        }

        /// <summary>
        /// Builds the receipt attachment through the master from the same parameters used for
        /// printing, so the printed receipt and the e-mailed receipt use the same report and
        /// values.
        /// </summary>
        private EmailAnexoArgs ReciboEmailAnexo()
        {
            PrepareImpressaoArgs printArgs = this.PrepareRecibo();
            if (printArgs != null)
            {
                return this.Master.GetAnexo("Recibo", printArgs);
            }
            return null;
        }

        /// <summary>
        /// Copies the report and its parameter list into the PrepareImpressaoArgs shape that the
        /// master's GetAnexo takes.
        /// </summary>
        private PrepareImpressaoArgs PrepareRecibo()
        {
            ContasReceberReportParamentros reportParamentros = this.GetContasReceberReciboParamentros();

            return new PrepareImpressaoArgs
            {
                Relatorio = reportParamentros.Relatorio,
                SpecificParameterList = reportParamentros.ParameterList
            };
        }

        #endregion
        #region Boletos
        private void BoletosImpressao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ContasReceberReportParamentros reportParamentros = this.GetContasReceberBoletosParamentros();
                // When the boleto utilities return no parameters, the boletos are printed on their
                // own page instead of through the master's report.
                if (reportParamentros != null)
                {
                    this.Master.Imprimir("Boletos", reportParamentros.Relatorio, reportParamentros.ParameterList, true);
                }
                else
                {
                    // Chama pagina para imprimir boleto.
                    ContasReceberBoletoReportUtils.OpenContasReceberBoletos(this.Page, this.PrimaryKeyList, this.TabId);
                    // After the boleto page is opened, the parent control hosting this page is
                    // destroyed; the empty string is passed as given.
                    ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
                }
            }
            catch (Exception exc)
            {
                ControlUtils.ShowNotificationError(exc);
            }
        }
        private void BoletosEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // As with the receipt, the mail window is keyed by the first installment only,
                // even when several are selected.
                this.Master.OpenMailWindow("Boletos", this.PrimaryKeyList.First(), ((PButton)sender).Tag.ToString());
            }
            catch (Exception exc)
            {
                ControlUtils.ShowNotificationError(exc);
            }
        }

        private EmailAnexoArgs BoletosEmailAnexo()
        {
            PrepareImpressaoArgs printArgs = this.PrepareBoletos();
            if (printArgs != null)
            {
                return this.Master.GetAnexo("Boletos", printArgs);
            }
            return null;
        }

        private PrepareImpressaoArgs PrepareBoletos()
        {
            ContasReceberReportParamentros reportParamentros = this.GetContasReceberBoletosParamentros();
            // Null parameters give a null result, so BoletosEmailAnexo hands the master no
            // attachment.
            if (reportParamentros == null)
            {
                return null;
            }

            return new PrepareImpressaoArgs
            {
                Relatorio = reportParamentros.Relatorio,
                SpecificParameterList = reportParamentros.ParameterList
            };
        }
        #endregion
        #region Duplicatas

        /// <summary>
        /// Imprimi o relat?rio.
        /// </summary>
        private void DuplicatasImpressao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ContasReceberReportParamentros reportParamentros = this.GetContasReceberDuplicatasParamentros();
                this.Master.Imprimir("Duplicatas", reportParamentros.Relatorio, reportParamentros.ParameterList, true);
            }
            catch (Exception exc)
            {
                ControlUtils.ShowNotificationError(exc);
            }
        }
        private void DuplicatasEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.Master.OpenMailWindow("Duplicatas", this.PrimaryKeyList.First(), ((PButton)sender).Tag.ToString());
            }
            catch (Exception exc)
            {
                ControlUtils.ShowNotificationError(exc);
            }
        }

        private EmailAnexoArgs DuplicatasEmailAnexo()
        {
            // Passes true for the e-mail case; the arguments it returns come from the same
            // duplicata parameters used for printing.
            PrepareImpressaoArgs printArgs = this.PrepareDuplicatas(true);
            if (printArgs != null)
            {
                return this.Master.GetAnexo("Duplicatas", printArgs);
            }
            return null;
        }

        /// <summary>
        /// Prepara o relatório.
        /// </summary>
        /// <returns></returns>
        private PrepareImpressaoArgs PrepareDuplicatas(bool isEmail)
        {
            // Same null rule as PrepareBoletos: no parameters give no attachment.
            ContasReceberReportParamentros reportParamentros = this.GetContasReceberDuplicatasParamentros();
            if (reportParamentros == null)
            {
                return null;
            }

            return new PrepareImpressaoArgs
            {
                Relatorio = reportParamentros.Relatorio,
                SpecificParameterList = reportParamentros.ParameterList
            };
        }
        #endregion

        #region Metodos Auxiliares

        /// <summary>
        /// Recupera a lista dos parametros.
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, ParameterItem> GetParameterRecebimentoList()
        {
            // Registered on the master's GetParameterDictionary in Page_Load, so the master's
            // general parameters are always the receipt parameters of the first key, whichever
            // buttons are shown.
            ContasReceberReportParamentros reportParamentros = this.GetContasReceberReciboParamentros();
            return reportParamentros.ParameterList;
        }
        #endregion
    }
}
