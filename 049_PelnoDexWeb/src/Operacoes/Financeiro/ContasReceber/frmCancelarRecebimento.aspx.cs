/*
 * Web page that lists the installments of one receipt operation and, once the user confirms,
 * cancels that receipt. Page_Load decrypts the operation key from the query string on every
 * request and sets up the Back button. On the first load only, it reads the receipt and its
 * installments inside a transaction and turns them into row dictionaries for the grid. The grid's
 * columns come from gridRetornoArquivo_PrepareGrid, which ConfigureControls attaches.
 * btnConfirmar_Click reloads the receipt by the same key and cancels it in its own transaction,
 * committing only on success. Errors are shown to the user rather than thrown to the page.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using Ext.Net;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data;
using PelnoDex.Domain.Contracts;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Domain.Contracts;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Business.Operacoes;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber
{
    public partial class FrmCancelarRecebimento : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        #region [Propriedades]

        /// <summary>
        /// Set from the encrypted "Operacao" query parameter on every request, including postbacks,
        /// because btnConfirmar_Click needs it to reload the receipt and nothing keeps it between
        /// requests.
        /// </summary>
        public string OperacaoPrimaryKey
        {
            get;
            set;
        }

        public string ClientePrimaryKey
        {
            get;
            set;
        }

        public decimal? ValorMaximo
        {
            get;
            set;
        }

        public decimal? ValorPrePreenchido
        {
            get;
            set;
        }

        /// <summary>
        /// Filled only when the query string carries "ParentButton"; its decrypted value is passed
        /// to the Back button's click script.
        /// </summary>
        public string ParentButton
        {
            get;
            set;
        }

        #endregion

        #region [Eventos]

        /// <summary>
        /// Runs on every request: grid setup and key decoding happen each time, but data loading
        /// happens only on the first load. Any exception is caught and shown as an application
        /// error.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // Runs before any data is added, so the PrepareGrid handler that defines the
                // columns is already attached when the grid is prepared.
                ConfigureControls();

                lblAtention.Html = " ATENÇÃO! Todas as parcelas abaixo terão seu recebimento cancelado caso a operação seja confirmada.";

                var collection = Request.QueryString;

                OperacaoPrimaryKey = EncryptUtils.Decrypt(collection["Operacao"]);

                // With a parent button, Back hides the parent control and clicks that button in
                // it; without one, Back destroys the parent control.
                if (collection["ParentButton"] != null)
                {
                    ParentButton = EncryptUtils.Decrypt(collection["ParentButton"]);

                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl("") + ControlUtils.GetParentButtonClick(ParentButton);
                }
                else
                {
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
                }

                // Only the first load fills the grid; on a postback no installments are read here.
                if (!IsPostBack)
                {
                    DocumentoRecebimentoVO recebimento = new DocumentoRecebimentoVO();

                    // Looks up the receipt by the decrypted operation key, loading only its
                    // Operacao.
                    recebimento = EntityUtils.GetEntityByCriteria<DocumentoRecebimentoVO>(
                        recebimento,
                        ExpressionList.New(
                                 () => recebimento.Operacao
                            ),
                        //Use DetachedCriteria
                        DetachedCriteria.NewFromKeys(recebimento, OperacaoPrimaryKey)
                    );

                    // This instance only serves as the target of the lambdas that name the fields
                    // to load.
                    DocumentoRecebimentoParcelaVO recebimentoParcelaVO = new DocumentoRecebimentoParcelaVO();

                    IList<DocumentoRecebimentoParcelaVO> recebimentoParcelas;

                    // The read runs in a transaction; on failure it rolls back and rethrows, and
                    // the outer catch shows the message.
                    using (IEntityManager intManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                    {
                        try
                        {
                            intManager.BeginTransaction();

                            // Asks for exactly the five installment fields the grid shows: id,
                            // document number, receipt date, total capital and liquidated value.
                            recebimentoParcelas = ContasReceberRecebimentoBusiness.GetRecebimentoParcelas(intManager, recebimento,
                                ExpressionList.New(
                                         () => recebimentoParcelaVO.DocumentoParcelaReceber.Id,
                                         () => recebimentoParcelaVO.DocumentoParcelaReceber.NumeroDocumento,
                                         () => recebimentoParcelaVO.DataRecebimento,
                                         () => recebimentoParcelaVO.DocumentoParcelaReceber.ValorCapitalTotal,
                                         () => recebimentoParcelaVO.DocumentoParcelaReceber.ValorLiquidado
                                    )
                            );

                            intManager.CommitTransaction();
                        }
                        catch
                        {
                            intManager.RollbackTransaction();
                            throw;
                        }
                    }


                    // Rows are keyed by a 1-based counter as text, so the first installment is "1"
                    // and the second "2"; an empty result leaves the grid empty.
                    gridRetornoArquivoData = new Dictionary<string, Dictionary<string, object>>();

                    int i = 1;

                    foreach (var recPar in recebimentoParcelas)
                    {
                        Dictionary<string, object> values = new Dictionary<string, object>();

                        // These keys must match the DataIndex values of the columns defined in
                        // gridRetornoArquivo_PrepareGrid, or the cells stay blank.
                        values.Add("Codigo", recPar.DocumentoParcelaReceber.Id);
                        values.Add("NumeroDocumento", recPar.DocumentoParcelaReceber.NumeroDocumento);
                        // The date is formatted to text here, before it reaches the grid column
                        // that also has a DateRenderer.
                        values.Add("DataRecebimento", FormaterUtils.FormatDate(recPar.DataRecebimento));
                        values.Add("Capital", recPar.DocumentoParcelaReceber.ValorCapitalTotal);
                        values.Add("Recibo", recPar.DocumentoParcelaReceber.ValorLiquidado);

                        gridRetornoArquivoData.Add(i.ToString(), values);

                        i++;
                    }

                    // Pushes every row at once; with autoload and pagination turned off, this
                    // fixed set is all the grid shows.
                    PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel.AddRangeGrid(gridRetornoArquivo, gridRetornoArquivoData);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Attaches the PrepareGrid handler on every request. The first load also prepares the data
        /// controls before the filters, and a postback only prepares the filters.
        /// </summary>
        private void ConfigureControls()
        {
            gridRetornoArquivo.PrepareGrid += gridRetornoArquivo_PrepareGrid;

            // Como a tela será post back utilizar o OnPrepareGridFilters só que, em POST BACK.
            if (!IsPostBack)
            {
                gridRetornoArquivo.PrepareDataControls();

                gridRetornoArquivo.OnPrepareGridFilters();
            }
            else
            {
                gridRetornoArquivo.OnPrepareGridFilters();
            }
        }

        #endregion

        /// <summary>
        /// Acts only when the "Confirmar" extra parameter converts to true. Text that is not a
        /// boolean makes Convert.ToBoolean throw, and the message box below shows that error.
        /// </summary>
        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                bool confirm = Convert.ToBoolean(e.ExtraParams["Confirmar"]);

                // Se o usuário clicou em Sim então excluir, se não não faz nada.
                if (confirm)
                {
                    // The logged-in company and user are passed to the cancellation along with the
                    // receipt.
                    EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(this.Page);
                    UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);

                    DocumentoRecebimentoVO recebimento = new DocumentoRecebimentoVO();

                    // Reloads the receipt instead of reusing the one from Page_Load, since that
                    // object is not kept between requests. It fetches the operation's id, company,
                    // date and hour, plus the receipt date and the renegotiation flag.
                    recebimento = EntityUtils.GetEntityByCriteria<DocumentoRecebimentoVO>(
                        recebimento,
                        ExpressionList.New(
                                 () => recebimento.Operacao.Id,
                                 () => recebimento.Operacao.Empresa.Id,
                                 () => recebimento.Operacao.Data,
                                 () => recebimento.Operacao.Hora,
                                 () => recebimento.DataRecebimento,
                                 () => recebimento.IsRenegociacao
                            ),
                        //Use DetachedCriteria
                        DetachedCriteria.NewFromKeys(recebimento, OperacaoPrimaryKey)
                    );

                    // The cancellation runs in its own transaction. It commits only if
                    // CancelarRecebimento returns. Otherwise it rolls back and rethrows, so the
                    // success message and the closing of the parent are skipped.
                    using (IEntityManager intManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                    {
                        try
                        {
                            intManager.BeginTransaction();

                            ContasReceberRecebimentoBusiness.CancelarRecebimento(intManager, empresaLogada, usuarioLogado, recebimento);

                            intManager.CommitTransaction();
                        }
                        catch
                        {
                            intManager.RollbackTransaction();
                            throw;
                        }
                    }

                    // Reached only after the commit; the parent control is then destroyed so the
                    // user returns to the calling screen.
                    ControlUtils.ShowMessageBox("Parcela(s) cancelada(s) com sucesso.");

                    ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Turns off autoload and pagination because Page_Load supplies the rows itself. Defines
        /// five columns that cannot be sorted, and their DataIndex values must match the row keys
        /// built in Page_Load.
        /// </summary>
        private void gridRetornoArquivo_PrepareGrid(ConsultaEventArgs args)
        {
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, "", new ColumnMetaData
                                            {
                                                DataIndex = "Codigo",
                                                Header = "Código",
                                                Width = 100,
                                                Sortable = false
                                            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, "", new ColumnMetaData
                                            {
                                                DataIndex = "NumeroDocumento",
                                                Header = "Nr. Doc.",
                                                Width = 100,
                                                Sortable = false
                                            });

            // The value shown here is already a formatted date string from Page_Load.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, "", new ColumnMetaData
                                            {
                                                Renderer = new DateRenderer(),
                                                DataIndex = "DataRecebimento",
                                                Header = "Data Recebimento",
                                                Width = 100,
                                                Sortable = false
                                            });

            // Capital and Recibo hold the decimal values copied from the installment, shown with
            // DoubleRenderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, "", new ColumnMetaData
                                            {
                                                Renderer = new DoubleRenderer(),
                                                DataIndex = "Capital",
                                                Header = "Capital",
                                                Width = 150,
                                                Sortable = false
                                            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, "", new ColumnMetaData
                                            {
                                                Renderer = new DoubleRenderer(),
                                                DataIndex = "Recibo",
                                                Header = "Recibo",
                                                Width = 100,
                                                Sortable = false
                                            });


        }

        /// <summary>
        /// Hides the base Master with a typed version. The cast throws InvalidCastException if the
        /// page's master is not a WMGenericBase.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master; }
        }

        /// <summary>
        /// Filled only on the first load. A new page object serves each request, so on a postback
        /// this field stays null.
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> gridRetornoArquivoData;
    }
}
