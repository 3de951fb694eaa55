/*
 * Lists the installments tied to one payment document and cancels that payment on confirmation.
 * Page_Load decrypts the payment key from the query string and wires the back button on every
 * request. On the first load only, it fetches the document's installments, turns each into a row
 * dictionary and pushes the rows into the grid. The grid's columns come from
 * gridRetornoArquivo_PrepareGrid, which ConfigureControls attaches before the grid prepares
 * itself. btnConfirmar_Click later reuses the key stored on the page to reload the payment and
 * cancel it in a single transaction.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Pagamento;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar {
    public partial class FrmCancelarPagamento : WPGenerica {
        #region Private Fields

        /// <summary>
        /// Grid rows keyed by 1-based position as text ("1", "2", ...), each mapping a column
        /// DataIndex to its value; built only on the first, non-postback load and then passed to
        /// UcGridPanel.AddRangeGrid.
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> gridRetornoArquivoData;

        #endregion

        #region Properties

        /// <summary>
        /// Filled from the decrypted "Operacao" query-string value on every request, including
        /// postbacks, so btnConfirmar_Click can reload the same payment.
        /// </summary>
        public string OperacaoPrimaryKey { get; set; }

        public string ClientePrimaryKey { get; set; }

        public decimal? ValorMaximo { get; set; }

        public decimal? ValorPrePreenchido { get; set; }

        /// <summary>
        /// Decrypted name of a button on the parent page; when present, Voltar hides the parent
        /// control and clicks that button instead of destroying the parent control.
        /// </summary>
        public string ParentButton { get; set; }

        #endregion

        #region Triggers

        /// <summary>
        /// ConfigureControls runs first so the PrepareGrid handler is attached before the grid
        /// builds its columns; any exception in the load, such as a failed decrypt or lookup, is
        /// shown as an application error instead of propagating.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e) {
            base.Page_Load(sender, e);
            try {
                this.ConfigureControls();

                this.lblAtention.Html = " ATENÇÃO! Todas as parcelas abaixo terão seu recebimento cancelado caso a operação seja confirmada.";

                NameValueCollection queryString = Page.Request.QueryString;
                OperacaoPrimaryKey = EncryptUtils.Decrypt(queryString["Operacao"]);
                if (queryString["ParentButton"] != null) {
                    ParentButton = EncryptUtils.Decrypt(queryString["ParentButton"]);
                    // The handlers are appended in order, so the client script first hides the
                    // parent control and then fires the parent button's click.
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl(string.Empty);
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(ParentButton);
                } else {
                    this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
                }

                // Rows are built only on the first request; postbacks, such as the confirm click,
                // don't query or rebuild the installments.
                if (!IsPostBack) {
                    DocumentoPagamentoVO pagamento = new DocumentoPagamentoVO();
                    pagamento = EntityUtils.GetEntityByKeys<DocumentoPagamentoVO>(
                        pagamento
                        , this.OperacaoPrimaryKey);

                    IList<DocumentoPagamentoParcelaVO> pagamentos = ContasPagarPagamentoBusiness.GetPagamentoParcelas(
                        pagamento);

                    this.gridRetornoArquivoData = new Dictionary<string, Dictionary<string, object>>();
                    // The counter starts at 1, so three installments produce the keys "1", "2" and
                    // "3".
                    int index = 1;
                    foreach (DocumentoPagamentoParcelaVO pagamentoParcela in pagamentos) {
                        Dictionary<string, object> recRecord = new Dictionary<string, object>();

                        recRecord.Add("Codigo", pagamentoParcela.DocumentoParcelaPagar.Id);
                        recRecord.Add("NumeroDocumento", pagamentoParcela.DocumentoParcelaPagar.NumeroDocumento);
                        // The payment date comes from the payment-installment link, while the
                        // code, number, capital and settled value come from the payable
                        // installment it points to.
                        recRecord.Add("DataPagamento", FormaterUtils.FormatDate(pagamentoParcela.DataPagamento));
                        recRecord.Add("Capital", pagamentoParcela.DocumentoParcelaPagar.ValorCapitalTotal);
                        recRecord.Add("Recibo", pagamentoParcela.DocumentoParcelaPagar.ValorLiquidado);

                        this.gridRetornoArquivoData.Add(index.ToString(), recRecord);
                        index++;
                    }

                    UcGridPanel.AddRangeGrid((PGridPanel)gridRetornoArquivo, this.gridRetornoArquivoData, 0);
                }
            } catch (Exception ex) {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        #region Others Methods

        /// <summary>
        /// Page objects are new on each request, so the PrepareGrid subscription must be repeated
        /// every time; data controls are prepared only on the first load, while filters are
        /// prepared on both first load and postback.
        /// </summary>
        private void ConfigureControls() {
            this.gridRetornoArquivo.PrepareGrid += this.gridRetornoArquivo_PrepareGrid;
            if (!IsPostBack) {
                this.gridRetornoArquivo.PrepareDataControls();
                this.gridRetornoArquivo.OnPrepareGridFilters();
            } else {
                this.gridRetornoArquivo.OnPrepareGridFilters();
            }
        }

        protected void btnConfirmar_Click(object sender, DirectEventArgs e) {
            try {
                // Only a "Confirmar" value of true goes on; false returns without changing
                // anything, and text that isn't a boolean throws and is shown by the outer catch.
                bool confirmar = Convert.ToBoolean(e.ExtraParams["Confirmar"]);
                if (!confirmar) {
                    return;
                }

                EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

                DocumentoPagamentoVO pagamento = new DocumentoPagamentoVO();
                // Reloads the payment by its key, loading only the operation id, its company id,
                // the payment date and the renegotiation flag.
                pagamento = EntityUtils.GetEntityByCriteria<DocumentoPagamentoVO>(
                        pagamento,
                        ExpressionList.New(
                            () => pagamento.Operacao.Id,
                            () => pagamento.Operacao.Empresa.Id,
                            () => pagamento.DataPagamento,
                            () => pagamento.IsRenegociacao),
                        DetachedCriteria.NewFromKeys<DocumentoPagamentoVO>(pagamento, this.OperacaoPrimaryKey));
                // The cancellation runs in one transaction; any exception rolls back and is
                // rethrown to the outer catch, so the success message and closing only happen
                // after a commit.
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
                    try {
                        em.BeginTransaction();

                        ContasPagarPagamentoBusiness.CancelarPagamento(
                            em,
                            empresa,
                            usuario,
                            pagamento);

                        em.CommitTransaction();
                    } catch {
                        em.RollbackTransaction();
                        throw;
                    }
                }
                ControlUtils.ShowMessageBox("Parcela(s) cancelada(s) com sucesso.");
                // After success, the parent control is destroyed, which closes this page.
                ControlUtils.Call(
                    ControlUtils.GetDestroyParentControl(""));
            } catch (Exception ex) {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Defines five non-sortable columns whose DataIndex names must match the dictionary keys
        /// built in Page_Load; auto-load and pagination are turned off because the server pushes
        /// every row in at once.
        /// </summary>
        private void gridRetornoArquivo_PrepareGrid(ConsultaEventArgs args) {
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;

            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                string.Empty,
                new ColumnMetaData {
                    DataIndex = "Codigo",
                    Header = "Código",
                    Width = 100,
                    Sortable = false
                },
                null
                );
            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                string.Empty,
                new ColumnMetaData {
                    DataIndex = "NumeroDocumento",
                    Header = "Nr. Doc.",
                    Width = 100,
                    Sortable = false
                },
                null
                );
            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                string.Empty,
                new ColumnMetaData {
                    Renderer = new DateRenderer(),
                    DataIndex = "DataPagamento",
                    Header = "Data Pagamento",
                    Width = 100,
                    Sortable = false
                },
                null
                );
            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                string.Empty,
                new ColumnMetaData {
                    Renderer = new DoubleRenderer(),
                    DataIndex = "Capital",
                    Header = "Capital",
                    Width = 150,
                    Sortable = false
                },
                null
                );
            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                string.Empty,
                new ColumnMetaData {
                    Renderer = new DoubleRenderer(),
                    DataIndex = "Recibo",
                    Header = "Recibo",
                    Width = 100,
                    Sortable = false
                },
                null
                );
        }

        #endregion

        #region Properties

        /// <summary>
        /// Exposes the master page as WMGenericBase; the cast throws if the page uses another
        /// master type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master; }
        }

        #endregion
    }
}
