/*
 * Manages printable receipts shown in the shared query grid. The page adds emit, print and copy
 * actions to that control, hooks up the grid's columns, filters and operation lookup through its
 * delegates, and binds the entry window's fields to receipt properties. Emitting runs from the
 * menu click to a cleared window, then the Confirm button and a yes/no prompt reach
 * ConfirmarRecibo. That method validates, saves the receipt and its operation in one transaction,
 * reloads the grid, hides the window and opens the report. Copying prefills the same window from
 * the selected row, and printing picks one of two reports by receipt type.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Web.UI;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Reports;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ReciboImpressao;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Extensions;
using Ext.Net;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using Renderer = PelnoDex.Web.UI.Rendering.Renderer;

#endregion

namespace PelnoDex.Web.Operacoes.Impressoes.ReciboImpressao
{
    public partial class FrmReciboImpressao : WPGenerica
    {
        #region Metodos Page

        /// <summary>
        /// Menu items are built on every request during Init, so their direct events exist again
        /// when a postback is dispatched to them.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            var btnEmitirRecibo = new MenuItem
            {
                ID = "menuEmitirRecibo",
                Text = "Emitir Recibo",
                IconCls = "css-class-btnIncluir",
            };

            btnEmitirRecibo.DirectEvents.Click.Event += menuEmitirRecibo_Click;

            consulta.AddMenuItemAcoes(btnEmitirRecibo);

            var btnImprimirRecibo = new MenuItem
            {
                ID = "menuImprimirRecibo",
                Text = "Imprimir Recibo",
                IconCls = "css-class-icon-print",
            };

            // Printing first asks for confirmation on the client, and the answer is posted to the
            // ImprimirRecibo(bool) direct method, which reads the grid selection itself rather
            // than receiving a key.
            btnImprimirRecibo.Listeners.Click.Handler += MessageUtils.ConfirmYesNullActionOnNoConfigure(
             "Atenção!",
             "Deseja Realmente Imprimir o Recibo?",
             new Action<bool>(ImprimirRecibo));

            consulta.AddMenuItemAcoes(btnImprimirRecibo);

            var btnCopiarRecibo = new MenuItem
            {
                ID = "menuCopiarRecibo",
                Text = "Copiar Recibo",
                IconCls = "css-class-icon-Duplicar",
            };

            btnCopiarRecibo.DirectEvents.Click.Event += menuCopiarRecibo_Click;

            consulta.AddMenuItemAcoes(btnCopiarRecibo);

            consulta.SetMenuUpload();
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // These hooks are attached on every request, postbacks included, because event
                // subscriptions on the page object do not survive between requests; the query
                // control calls them to build the grid, its filters and to fetch the selected
                // row's operation.
                consulta.Master = (MasterPage)Master.Master;
                consulta.PrepareGrid += this.ConsultaFrmLoad;
                consulta.PrepareGridFilters += this.consulta_PrepareGridFilters;
                consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;
                consulta.GetOperacaoVO += this.GetOperacaoVO;

                // Configura os DataBinders
                var entityRecibo = new ReciboImpressaoVO();

                // The VO instance only serves as an expression target mapping each control to a
                // receipt property; its own values are never read here.
                txtValor.SetDataColumn(() => entityRecibo.ValorRecibo);
                txtDataRecibo.SetDataColumn(() => entityRecibo.DataRecibo);
                txtPessoaRecebiPago.SetDataColumn(() => entityRecibo.PessoaRecebidoPago);
                txtReferente.SetDataColumn(() => entityRecibo.Referente);
                txtDocumento.SetDataColumn(() => entityRecibo.Documento);
                txtCidade.SetDataColumn(() => entityRecibo.Cidade);
                cmbTipoRecibo.SetDataColumn(() => entityRecibo.TipoOperacao);

                btnConfirmar.DirectEvents.Click.Event += this.btnConfirmar_Click;

                if (!IsPostBack)
                {
                    // The type combo is filled from the enum and set to its first entry only on
                    // the first load, so postbacks do not reset the user's choice.
                    cmbTipoRecibo.FillFromEnum<ReciboImpressaoEnum>();

                    cmbTipoRecibo.SelectedIndex = 0;

                    //evento para cancelar tela de emissão de recibo
                    btnCancelar.Listeners.Click.Handler += ExtHelper.Hide(windowEmitirRecibo);
                }
            }
            catch (Exception E)
            {
                ControlUtils.ShowApplicationError(E.Message);
            }
        }

        private void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            // The answer to this prompt arrives in ConfirmarRecibo as its bool argument; answering
            // no leaves the window open with its values intact.
            MessageUtils.ConfirmYesNo("Atenção", "Deseja Realmente Emitir o Recibo?", this.ConfirmarRecibo);
        }

        private void menuCopiarRecibo_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Copying stops with a message unless the grid reports one active selection, so
                // GetReciboImpressaoParaCopia always receives a single key.
                if (!consulta.GridPanel.HasOneActiveSelection())
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");

                    return;
                }

                var idSelected = consulta.GridPanel.RowSelecionModel.SelectedRecordID;

                var recibo = this.GetReciboImpressaoParaCopia(idSelected);

                // The window is the same one used for emitting, and confirming it goes through
                // InserirRecibo, which always builds a new VO, so a copy becomes a new receipt and
                // the source row is left unchanged.
                this.AbrirJanelaCopiarRecibo(recibo);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuEmitirRecibo_Click(object sender, DirectEventArgs e)
        {
            // Clearing the window comes before setting today's date, otherwise the cleanup would
            // wipe that default.
            try
            {
                //abre window de emissão de recibo
                LimparEAbrirWindowEmitirRecibo();

                //seta data atual
                txtDataRecibo.SetValue(DateTime.Now);
            }
            catch (Exception E)
            {
                ControlUtils.ShowApplicationError(E.Message);
            }
        }

        #endregion

        #region Metodos Emitir Recibo

        /// <summary>
        /// Exposed as a direct method so the client-side confirmation can call it. Validation runs
        /// before the insert, so a failed check throws before any save; the grid is reloaded before
        /// printing so the new row is listed, and every exception, validation messages included,
        /// ends up as a notification.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Impressoes.ReciboImpressao")]
        public void ConfirmarRecibo(bool result)
        {
            try
            {
                if (!result)
                {
                    return;
                }

                this.ValidaCampos();

                // The returned VO carries the key assigned during save, which the report overload
                // below uses as a parameter and in the tab title.
                var reciboInserido = this.InserirRecibo();

                consulta.ReloadGrid();

                windowEmitirRecibo.Hide();

                this.ImprimirRecibo(reciboInserido);
            }
            catch (Exception Ex)
            {
                ControlUtils.ShowNotificationError(Ex);
            }
        }

        /// <summary>
        /// Saves the operation first and then the receipt, so the receipt references an operation
        /// already persisted. After the receipt's key exists it is appended to the operation
        /// description, and only that column is saved again; e.g. a receipt saved with key 57 gives
        /// "Emissão de Recibo - 57". Any failure rolls back all saves and rethrows to
        /// ConfirmarRecibo.
        /// </summary>
        private ReciboImpressaoVO InserirRecibo()
        {
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    manager.BeginTransaction();

                    ReciboImpressaoVO reciboImpressao = new ReciboImpressaoVO();

                    reciboImpressao.Empresa = PageUtils.GetEmpresaLogada(Page);

                    reciboImpressao.ValorRecibo = txtValor.GetDecimalValue();

                    // A new operation is generated for the logged-in company and user for every
                    // receipt emitted, copies included.
                    reciboImpressao.Operacao = OperacaoBusiness.GerarOperacao(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(Page), true);

                    //descrição da operação
                    reciboImpressao.Operacao.Descricao = "Emissão de Recibo - ";

                    reciboImpressao.DataRecibo = txtDataRecibo.GetDateTime();

                    reciboImpressao.PessoaRecebidoPago = txtPessoaRecebiPago.Text;

                    reciboImpressao.Referente = txtReferente.Text;

                    reciboImpressao.Documento = txtDocumento.Text;

                    reciboImpressao.Cidade = txtCidade.Text;

                    // ValidaCampos has already rejected an empty combo text before this conversion
                    // of the selected item's value to the enum.
                    reciboImpressao.TipoOperacao = cmbTipoRecibo.SelectedItem.Value.ToEnum<ReciboImpressaoEnum>();

                    manager.Save(reciboImpressao.Operacao);
                    // The description update below depends on this save having assigned the
                    // receipt's primary key.
                    manager.Save(reciboImpressao);

                    //pega Id da entidade ReciboImpressaoVO e Concatena na descrição da operação
                    reciboImpressao.Operacao.Descricao += reciboImpressao.PrimaryKey;

                    //atualiza o Recibo
                    manager.Save(reciboImpressao.Operacao, () => reciboImpressao.Operacao.Descricao);

                    // Commit happens only after the description update, so the receipt and its
                    // full description are stored together or not at all.
                    manager.CommitTransaction();

                    return reciboImpressao;
                }
                catch
                {
                    manager.RollbackTransaction();

                    throw;
                }
            }

        }

        /// <summary>
        /// Loads the whole receipt by the selected row's key string, for prefilling the copy
        /// window.
        /// </summary>
        private ReciboImpressaoVO GetReciboImpressaoParaCopia(string primaryKey)
        {
            ReciboImpressaoVO reciboImpressao = new ReciboImpressaoVO();

            reciboImpressao = EntityUtils.GetEntityByCriteria(reciboImpressao, ExpressionList.New(() => reciboImpressao), DetachedCriteria.NewFromKeys(reciboImpressao, primaryKey));

            return reciboImpressao;
        }

        private void LimparEAbrirWindowEmitirRecibo()
        {
            // Clearing every field in the window keeps values from a previous emission or copy
            // from leaking into the next one.
            ControlUtils.LimpaTodosOsCamposNoContainer(windowEmitirRecibo);

            windowEmitirRecibo.Show();
        }

        private void AbrirJanelaCopiarRecibo(ReciboImpressaoVO reciboImpressao)
        {
            LimparEAbrirWindowEmitirRecibo();

            // The date is copied from the source receipt too, unlike a fresh emission that
            // defaults to now; the user can still edit every field before confirming.
            txtValor.SetTextValue(reciboImpressao.ValorRecibo, false);
            txtDataRecibo.SetTextValue(reciboImpressao.DataRecibo);
            txtPessoaRecebiPago.SetTextValue(reciboImpressao.PessoaRecebidoPago, false);
            txtReferente.SetTextValue(reciboImpressao.Referente);
            txtDocumento.SetTextValue(reciboImpressao.Documento, false);
            txtCidade.SetTextValue(reciboImpressao.Cidade, false);
            cmbTipoRecibo.SetValueAndFireSelect(reciboImpressao.TipoOperacao);
        }
        #endregion

        #region Métodos Impressão

        /// <summary>
        /// Uses the grid's first selection model and requires exactly one selected row, otherwise a
        /// message is shown and nothing prints. The selected key is set on a fresh VO, which
        /// FillEntity loads before the report overload chooses a report from TipoOperacao.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Impressoes.ReciboImpressao")]
        public void ImprimirRecibo(bool result)
        {
            try
            {
                //obtenho o grid selecionado 
                RowSelectionModel sm = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                //verifica se o registro esta selecionado
                if (sm.SelectedRows.Count != 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");

                    return;
                }

                // Obtém a primaryKey do registro selecionado
                ReciboImpressaoVO entityCollection = new ReciboImpressaoVO();

                entityCollection.SetPrimaryKey(sm.SelectedRecordID);
                // Preenche os dados da entidade.
                this.ImprimirRecibo(EntityUtils.FillEntity(entityCollection, ExpressionList.New(() => entityCollection.TipoOperacao)));
            }
            catch (Exception e)
            {
                ControlUtils.ShowNotificationError(e);
            }
        }

        #endregion

        #region Validações
        /// <summary>
        /// Fields are checked in a fixed order; the first failing one gets focus and its message is
        /// thrown, so the user sees one error at a time. The value must be strictly positive, so 0
        /// fails and 0.01 passes; Documento is the only bound field not checked.
        /// </summary>
        private void ValidaCampos()
        {
            //tem que haver valor
            if (txtValor.GetDecimalValue() <= decimal.Zero)
            {
                txtValor.Focus();

                throw new Exception("Valor Inválido");
            }

            if (txtDataRecibo.Text.IsEmpty())
            {
                txtDataRecibo.Focus();

                throw new Exception("Insira a Data do Recibo.");
            }

            if (txtPessoaRecebiPago.Text.IsEmpty())
            {
                txtPessoaRecebiPago.Focus();

                throw new Exception("Pessoa Inválida");
            }

            if (txtReferente.Text.IsEmpty())
            {
                txtReferente.Focus();

                throw new Exception("Referente Inválido");
            }

            if (txtCidade.Text.IsEmpty())
            {
                txtCidade.Focus();

                throw new Exception("Cidade Inválida");
            }

            if (cmbTipoRecibo.Text.IsEmpty())
            {
                cmbTipoRecibo.Focus();

                throw new Exception("Tipo de Recibo Inválido");
            }
        }
        #endregion

        #region Métodos Configurados
        // Configura a operação. O método é o delegate do formulário consulta.
        private OperacaoVO GetOperacaoVO()
        {
            // Returns the operation of the single selected receipt; with zero or several rows
            // selected, or any load error, it shows the message and returns null to the query
            // control.
            try
            {
                RowSelectionModel sm = this.consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                //verifica se alguma linha esta selecionada
                if (sm.SelectedRows.Count < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }
                //verifica se soemnte uma linha esta selecionada
                if (sm.SelectedRows.Count > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                // Obtém a primaryKey do registro selecionado
                ReciboImpressaoVO entityCollection = new ReciboImpressaoVO();
                // Only the Operacao property is requested, since that is all this delegate
                // returns.
                var entity = EntityUtils.GetEntityByCriteria(entityCollection, ExpressionList.New(() => entityCollection.Operacao), DetachedCriteria.NewFromKeys(entityCollection, sm.SelectedRecordID));

                return entity.Operacao;

            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
                return null;
            }
        }

        // Configura os pré-filtros do formulário.
        private void consulta_PrepareGridFilters()
        {
            ReciboImpressaoVO entityInstance = new ReciboImpressaoVO();

            // Filters are initialised for the receipt entity before each AddFilter call, and the
            // Empresa filter is set up with extra options that the other filters leave at their
            // defaults.
            consulta.GridPanel.InitFilters(entityInstance, false, false, false);

            consulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", true, null, "Empresa", false, null, true);

            consulta.GridPanel.AddFilter(() => entityInstance.Operacao.Usuario, "Usuário");

            consulta.GridPanel.AddFilter(() => entityInstance.DataRecibo, "Data Emissão");

            consulta.GridPanel.AddFilter(() => entityInstance.ValorRecibo, "Valor Recibo");

            consulta.GridPanel.AddFilter(() => entityInstance.PessoaRecebidoPago, "Pessoa Recebido");

            consulta.GridPanel.AddFilter(() => entityInstance.Documento, "Documento");

            consulta.GridPanel.AddFilter(() => entityInstance.TipoOperacao, "Tipo");

            EmpresaUtils.ControleGridUsuarioPorEmpresa(consulta.GridPanel);

        }

        // Configura a pesquisa e colunas do grid. Esse método é o delegate do formulário consulta.
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            // Grid rows are ordered by receipt date, and with pagination off the store loads every
            // matching row at once.
            ReciboImpressaoVO entityInstance = new ReciboImpressaoVO();

            args.GridPanel.SearchConfig.Title = "Recibo Impressão";

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;

            args.GridPanel.StorePrimary.AutoLoad = true;

            args.GridPanel.HasPagination = false;

            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.DataRecibo);

            // The first column has no header and shows a camera icon only when PrimeiroAnexo is
            // not null, otherwise it renders empty.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrimeiroAnexo,

                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() },
                    new EmptyRenderer(), delegate(object x) { return x != null; })
                },
                null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.TipoOperacao, new ColumnMetaData { Header = "Tipo", Fixed = true, Width = 90, Renderer = new EnumRenderer(), Alignment = Alignment.Center }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Empresa.Id, new ColumnMetaData { Sortable = true, Header = "Empresa", Width = 10, Renderer = new IntegerRenderer() }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Operacao.Usuario.Nome, new ColumnMetaData { Sortable = true, Header = "Usuário", Width = 30 }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataRecibo, new ColumnMetaData { Width = 20, Header = "Emissão", Renderer = new DateRenderer() }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Documento, new ColumnMetaData { Width = 20, Header = "Documento", Renderer = new TextRenderer() }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PessoaRecebidoPago, new ColumnMetaData { Width = 20, Header = "Pessoa Recebido/Pago", Renderer = new TextRenderer() }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Referente, new ColumnMetaData { Width = 20, Header = "Referente", Renderer = new TextRenderer() }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Cidade, new ColumnMetaData { Width = 20, Header = "Cidade", Renderer = new TextRenderer() }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorRecibo, new ColumnMetaData { Width = 20, Header = "Valor Recibo", Renderer = new DoubleRenderer(), Alignment = Alignment.Left }, null);

            // The page title mirrors the grid title, so changing one string above changes both.
            Master.Title = args.GridPanel.SearchConfig.Title;

        }
        #endregion

        #region Métodos Auxiliares
        /// <summary>
        /// Maps Receber to a green circle icon and any other receipt type to a red one.
        /// </summary>
        public static Renderer VendaTipoOperacao(ReciboImpressaoEnum reciboImpressaoEnum)
        {
            if (reciboImpressaoEnum == ReciboImpressaoEnum.Receber)
            {
                return new ImageRenderer { ImageClass = "css-class-icon-GreenCircle", Renderer = new EmptyRenderer() };
            }
            return new ImageRenderer { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() };
        }
        #endregion

        #region Métodos Relatorios
        /// <summary>
        /// A null receipt returns silently. Company and receipt ids are passed to the report as
        /// integer-formatted strings under fixed parameter names.
        /// </summary>
        public void ImprimirRecibo(ReciboImpressaoVO reciboImpressao)
        {
            if (reciboImpressao == null)
            {
                return;
            }

            var parameters = new Dictionary<string, ParameterItem>();
            parameters.Add("cEmpresa", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(reciboImpressao.Empresa.Id) });
            parameters.Add("cReciboImpressao", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(reciboImpressao.Id) });

            // Receber selects the receipt-of-payment-received report; any other type falls through
            // to the payment report.
            var relatorio = reciboImpressao.TipoOperacao == ReciboImpressaoEnum.Receber ? GetRelatorioReciboRecebimento() : GetRelatorioReciboPagamento();

            // The report opens in a tab of the query control's tab panel titled with the receipt
            // id, e.g. "Recibo - 57".
            ReportUtils.PrintReportTab(Page, consulta.TabPanel.ClientID, "Recibo - " + reciboImpressao.Id.ToString(), relatorio, parameters, true);
        }

        public static RelatorioVO GetRelatorioReciboRecebimento()
        {
            // The report is read from the repository's dictionary by a fixed numeric key.
            var relatorio = Repository.RelatoriosById[191d];

            return relatorio;
        }
        public static RelatorioVO GetRelatorioReciboPagamento()
        {
            // Same lookup as the receiving report, with its own fixed key.
            var relatorio = Repository.RelatoriosById[192d];

            return relatorio;
        }
        #endregion

        /// <summary>
        /// Hides the base Master with a typed cast; Page_Load goes one level further up through
        /// Master.Master to hand the outer master page to the query control.
        /// </summary>
        public WMGenericDefault Master
        {
            get { return ((WMGenericDefault)base.Master); }
        }
    }
}
