/*
 * Runs the print and e-mail page for a receivable payment document, using an encrypted key from
 * the query string and a shared impressões master page. Page_Load decrypts the key and an optional
 * flag, then gives the master callbacks for report parameters, button setup before loading, and
 * the client's person. Before loading, the master always gets a Recibo button, and gets a Vale
 * button only when a credit voucher is linked to the document's operation. Every action reloads
 * the document from the stored key, because the fields hold only the key and the flag.
 */
using System;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Business.Reports;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;
using PelnoDex.Web.Gui.Controls.Operacao.Email;
using PelnoDex.Web.Gui.Master.Pages.Sistema;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Relatorios.Operacoes.Financeiro.ContasReceber;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Utils;
using System.Collections.Generic;
using Veltatec.Base.Utils;
using Ext.Net;
using Veltatec.Data.Framework.Criteria;
using System.Linq.Expressions;
using static PelnoDex.Web.Relatorios.Operacoes.Financeiro.ContasReceber.ContasReceberReportUtils;
using static PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils;

namespace PelnoDex.Web.Operacoes.Impressoes.ContasReceber
{
    public class FrmRecebimentoImpressoes : WPGenerica
    {
        #region [ Atributos ]
        /// <summary>
        /// Decrypted key of the payment document. Every lookup builds its criteria from it with
        /// DetachedCriteria.NewFromKeys, so Page_Load must set it before the master calls back.
        /// </summary>
        private string documentoRecebimentoPrimaryKey;
        /// <summary>
        /// Stays false unless the query string carries IsBaixaPessoasDiferentes. It is passed to
        /// ContasReceberReportUtils, which builds the receipt parameters from it.
        /// </summary>
        private bool isBaixaPessoasDiferentes;
        #endregion

        #region [ Métodos do ciclo de vida da página ]
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Runs on every request, including direct events, because the page instance and its
            // fields are rebuilt each time.
            documentoRecebimentoPrimaryKey = EncryptUtils.Decrypt(Request.QueryString["DocumentoRecebimentoPrimaryKey"]);
            if (Request.QueryString["IsBaixaPessoasDiferentes"] != null)
            {
                isBaixaPessoasDiferentes = Request.QueryString["IsBaixaPessoasDiferentes"].Decrypt().ToBoolean();
            }

            Master.PrimaryKey = documentoRecebimentoPrimaryKey;
            Master.MenuId = MenuId;
            // The parameter callback is subscribed with +=, while the two callbacks below are
            // assigned with =, which replaces any handler already set.
            Master.GetParameterDictionary += GetParameterList;
            Master.BeforeLoadImpressoes = Master_BeforeLoadImpressoes;
            Master.OnGetPessoa = Master_OnGetPessoa;
        }
        #endregion

        #region [ Métodos da tela ]
        /// <summary>
        /// Loads the document only to look for a linked voucher. Without a voucher, only the Recibo
        /// button is shown. The method returns false in every case.
        /// </summary>
        private bool Master_BeforeLoadImpressoes()
        {
            var documentoRecebimento = GetDocumentoRecebimento();

            // Passes the print handler, the e-mail handler and the attachment builder. The e-mail
            // handler reads the clicked button's Tag.
            Master.AddButton("Recibo", "E_Recibo", ReciboImpressao_Click, ReciboEmail_Click, false, "Imprimir Recibo", ReciboEmailAnexo);

            var valeCredito = GetValeCredito(documentoRecebimento);
            if (valeCredito != null)
            {
                Master.AddButton("Vale", "E_Vale", ValeImpressao_Click, ValeEmail_Click, false, "Imprimir Vale", ValeEmailAnexo);
            }

            return false;
        }

        #region [ Recibo ]

        private void ReciboImpressao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Rebuilds the report and its parameters from a fresh query of the document on
                // each click.
                var parameters = GetContasReceberRecebimentoPosBaixaParamentros();

                Master.Imprimir("Recibo", parameters.Relatorio, parameters.ParameterList, true);
            }
            catch (Exception ex)
            {
                // Errors are shown to the user as a notification instead of escaping the direct
                // event.
                ex.ShowNotificationError();
            }
        }

        private void ReciboEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Casts the sender to PButton and sends its Tag text, together with the document
                // key, to the master's mail window.
                Master.OpenMailWindow("Recibo", documentoRecebimentoPrimaryKey, ((PButton)sender).Tag.ToString());
            }
            catch (Exception ex)
            {
                ex.ShowNotificationError();
            }
        }

        private Gui.Controls.Operacao.Email.EmailAnexoArgs ReciboEmailAnexo()
        {
            var prepareResult = PrepareRecibo();

            // Master.GetAnexo builds the attachment from the prepared report and its specific
            // parameters.
            return prepareResult != null ? Master.GetAnexo("Recibo", prepareResult) : null;
        }

        private PrepareImpressaoArgs PrepareRecibo()
        {
            var parameters = GetContasReceberRecebimentoPosBaixaParamentros();

            return new PrepareImpressaoArgs
            {
                Relatorio = parameters.Relatorio,
                SpecificParameterList = parameters.ParameterList
            };
        }

        #endregion

        #region [ Vale ]
        private void ValeImpressao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The vale log is written only after Imprimir returns. If printing throws, the
                // catch below runs and nothing is logged.
                Master.Imprimir("Vale", CreditoBusiness.GetRelatorioValeComprovante(), GetParameterValeList(), true);
                CreditoBusiness.GravarValeRecebimentoLog(((System.Web.UI.Control)this).Page.GetEmpresaLogada(), ((System.Web.UI.Control)this).Page.GetUsuarioLogado(), documentoRecebimentoPrimaryKey);
            }
            catch (Exception ex)
            {
                ex.ShowNotificationError();
            }
        }

        private void ValeEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                Master.OpenMailWindow("Vale", documentoRecebimentoPrimaryKey, ((PButton)sender).Tag.ToString());
            }
            catch (Exception ex)
            {
                ex.ShowNotificationError();
            }
        }

        private Gui.Controls.Operacao.Email.EmailAnexoArgs ValeEmailAnexo()
        {
            var prepareResult = PrepareVale();

            return prepareResult != null ? Master.GetAnexo("Vale", prepareResult) : null;
        }

        /// <summary>
        /// Uses the same report and parameters as ValeImpressao_Click, but building the attachment
        /// writes no vale log.
        /// </summary>
        private PrepareImpressaoArgs PrepareVale()
        {
            return new PrepareImpressaoArgs
            {
                Relatorio = CreditoBusiness.GetRelatorioValeComprovante(),
                SpecificParameterList = GetParameterValeList()
            };
        }
        #endregion

        #region [ Imprimir ]

        private IDictionary<string, ParameterItem> GetParameterList()
        {
            var parameterList = GetContasReceberRecebimentoPosBaixaParamentros(); ;

            return parameterList.ParameterList;
        }

        private IDictionary<string, ParameterItem> GetParameterValeList()
        {
            // Relies on a voucher existing. Its only callers are tied to the Vale button, which is
            // added only when GetValeCredito finds one.
            DocumentoRecebimentoVO documentoRecebimento = GetDocumentoRecebimento();
            ValeCreditoVO valeCredito = GetValeCredito(documentoRecebimento);

            // The dictionary keys are column names taken from the member expressions. The values
            // are the ids formatted as integer strings, typed as string.
            var empresaId = GetColumnName(() => valeCredito.Empresa.Id);
            var idControle = GetColumnName(() => valeCredito.IdControle);

            return new Dictionary<string, ParameterItem>
                        {
                            { empresaId,  new ParameterItem { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(valeCredito.Empresa.Id)}},
                            { idControle ,  new ParameterItem { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(valeCredito.IdControle)}}
                        };
        }

        /// <summary>
        /// Fetches only the operation id and company id of the document, then hands it with the
        /// flag to ContasReceberReportUtils, which picks the report and its parameter list.
        /// </summary>
        private ContasReceberReportParamentros GetContasReceberRecebimentoPosBaixaParamentros()
        {
            var documentoRecebimento = new DocumentoRecebimentoVO();

            // ExpressionList lists the columns to load, and NewFromKeys filters on the document's
            // primary key.
            documentoRecebimento = documentoRecebimento.GetEntityByCriteria(
                ExpressionList.New(() => documentoRecebimento.Operacao.Id, () => documentoRecebimento.Operacao.Empresa.Id),
                DetachedCriteria.NewFromKeys(documentoRecebimento, documentoRecebimentoPrimaryKey));

            return ContasReceberReportUtils.GetContasReceberRecebimentoPosBaixaParamentros(documentoRecebimento, isBaixaPessoasDiferentes);
        }

        private PessoaVO Master_OnGetPessoa()
        {
            var documentoRecebimento = new DocumentoRecebimentoVO();
            // Loads only the client's person id. The null-conditional below yields null when the
            // document has no client.
            documentoRecebimento = documentoRecebimento.GetEntityByCriteria(ExpressionList.New(() => documentoRecebimento.Cliente.Pessoa.Id), DetachedCriteria.NewFromKeys(documentoRecebimento, documentoRecebimentoPrimaryKey));
            return documentoRecebimento.Cliente?.Pessoa;
        }

        #endregion

        private DocumentoRecebimentoVO GetDocumentoRecebimento()
        {
            var documentoRecebimento = new DocumentoRecebimentoVO();

            documentoRecebimento = documentoRecebimento.GetEntityByCriteria(
                ExpressionList.New(() => documentoRecebimento.Operacao.Id, () => documentoRecebimento.Operacao.Empresa.Id),
                DetachedCriteria.NewFromKeys(documentoRecebimento, documentoRecebimentoPrimaryKey));

            return documentoRecebimento;
        }

        /// <summary>
        /// Searches in two steps: first for a voucher created by the document's operation, then for
        /// a credit movement made in that operation.
        /// </summary>
        private ValeCreditoVO GetValeCredito(DocumentoRecebimentoVO documentoRecebimento)
        {

            var valeCredito = new ValeCreditoVO();
            // Matches a voucher whose origin operation has the same id and company id as the
            // document's operation. It loads the id, company and control number needed by the vale
            // parameters.
            valeCredito = valeCredito.GetEntityByCriteria(
                ExpressionList.New(() => valeCredito.Id, () => valeCredito.Empresa.Id, () => valeCredito.IdControle),
                DetachedCriteria.New(
                () => valeCredito.OperacaoOrigem.Id == documentoRecebimento.Operacao.Id,
                () => valeCredito.OperacaoOrigem.Empresa.Id == documentoRecebimento.Operacao.Empresa.Id));

            // This fallback runs only when no voucher came from this operation. It takes the
            // voucher of a credit movement made in the operation, or returns null when neither
            // query finds a match.
            if (valeCredito == null)
            {
                CreditoMovimentacaoVO creditoMovimentacao = new CreditoMovimentacaoVO();
                creditoMovimentacao = creditoMovimentacao.GetEntityByCriteria(
                    ExpressionList.New(
                    () => creditoMovimentacao.ValeCredito.Id,
                    () => creditoMovimentacao.ValeCredito.Empresa.Id,
                    () => creditoMovimentacao.ValeCredito.IdControle),
                    DetachedCriteria.New(
                    () => creditoMovimentacao.Operacao.Id == documentoRecebimento.Operacao.Id,
                    () => creditoMovimentacao.Operacao.Empresa.Id == documentoRecebimento.Operacao.Empresa.Id));
                valeCredito = creditoMovimentacao?.ValeCredito;
            }
            return valeCredito;

        }

        /// <summary>
        /// Shortcut to ManagedEntityUtils. The expression is used only to derive a column name.
        /// </summary>
        internal static string GetColumnName(Expression<Func<object>> expression)
        {
            return ManagedEntityUtils.GetColumnName(expression);
        }
        #endregion

        #region [ Atalhos de página ]
        /// <summary>
        /// Casts the page's master to WMImpressoes. The cast throws if the page is hosted in any
        /// other master type.
        /// </summary>
        public WMImpressoes Master => (WMImpressoes)((System.Web.UI.Page)this).Master;
        #endregion
    }
}
