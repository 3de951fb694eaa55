/*
 * Shows LMC records for the logged-in company, one product and a period inside a single month, and
 * lets the user drill down through them. Double-clicking an LMC day loads that day's tanks,
 * abastecimento records and invoice entry lines, and double-clicking a tank loads its nozzles.
 * Tanks and nozzles are edited in modal windows whose derived fields are recalculated on blur, and
 * each save or delete goes through its own entity manager. Four hidden fields carry the selection
 * between direct events, so the user must select a day before a tank and a tank before a nozzle.
 * Every handler is attached again on each request in Page_Load.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.PostoCombustivel;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.PostoCombustivel;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using System;
using PelnoDex.Domain.Entities.Cadastro.PostoCombustivel;

namespace PelnoDex.Web.Operacoes.PostoCombustivel
{
    public partial class FrmPostoCombustivelLmc : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Calls UcGridPanel.SetLockingGridView with the current HTTP context before
        /// base.OnPreInit, so that setting is already in place when the base page's pre-init logic
        /// runs.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            UcGridPanel.SetLockingGridView(Context);
            base.OnPreInit(e);
        }

        /// <summary>
        /// Hides the inherited Master property with a typed cast; if the page is ever given a
        /// master page that is not a WMGenericBase, any access to this property throws
        /// InvalidCastException.
        /// </summary>
        public WMGenericBase Master { get { return (WMGenericBase)base.Master; } }
        /// <summary>
        /// Runs on every request, including direct events. Control bindings and server-side
        /// handlers are registered each time because a new page instance is built per request; only
        /// the block guarded by IsPostBack runs once. Any exception is reported through
        /// ControlUtils.ShowApplicationError instead of breaking the page.
        /// </summary>
        protected override void Page_Load(Object sender, EventArgs e)
        {
            try
            {
                base.Page_Load(sender, e);

                // An encrypted LMC key may arrive in the query string; when present it is
                // decrypted and stored in hiddenLmcPrimaryKey, which btnConfirmarTanque_Click
                // later uses as the parent LMC of new tank rows.
                if (Request.QueryString["PrimaryKey"] != null)
                {
                    hiddenLmcPrimaryKey.StatelessValue = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
                }

                // When the decrypted OperacaoTipo equals the formatted Detalhar value, the page is
                // read-only: the product and date filters and all six tank and nozzle add, edit
                // and delete buttons are disabled. The detail (Detalhar) buttons stay enabled.
                if (EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]) == FormaterUtils.FormatString(OperacaoTipoEnum.Detalhar))
                {
                    txtProduto.Disabled = true;
                    txtDataInicial.Disabled = true;
                    btnIncluirBico.Disabled = true;
                    btnIncluirTanque.Disabled = true;
                    btnEditarBico.Disabled = true;
                    btnEditarTanque.Disabled = true;
                    btnExcluirBico.Disabled = true;
                    btnExcluirTanque.Disabled = true;
                }

                // Recalculation runs as a direct event. btnRecalcularLmc_Click validates the
                // filter first, then rebuilds the period and refreshes the grid.
                btnRecalcularLmc.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnRecalcularLmc_Click);

                // This instance is a template only. Its lambda tells SetDataColumn which property
                // txtDataInicial maps to, and no data is read from it.
                PostoCombustivelLmcVO entityInstance = new PostoCombustivelLmcVO();

                ProdutoVW produto = new ProdutoVW();
                txtProduto.SetDataColumn(() => produto);
                // Limits the product lookup to products whose Tanque is not null, so only products
                // linked to a tank can be chosen for the LMC filter.
                txtProduto.AddPreFilter(() => produto.Tanque != null);
                txtProduto.DefaultTextControl = txtProdutoDescricao;
                txtProduto.ConsultaUrl = "~/Cadastros/Produto/FrmCad_ProdutoVW.aspx";
                txtProduto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtProduto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // Binds the start date control to DataInclusao, the same property the grids filter
                // and order on.
                txtDataInicial.SetDataColumn(() => entityInstance.DataInclusao);

                // ########################
                // FORMULARIO TANQUE START
                // ########################
                PostoCombustivelLmcTanqueVO tanqueVO = new PostoCombustivelLmcTanqueVO();
                // tanqueVO is only a binding template for the tank window's fields. The values
                // typed there are read back with GetDecimalValue in btnConfirmarTanque_Click and
                // not through this instance.
                txtTanque.SetDataColumn(() => tanqueVO.Tanque);
                txtTanque.DefaultTextControl = txtTanqueDescricao;
                txtTanque.ConsultaUrl = "~/Cadastros/PostoCombustivel/FrmCad_PostoCombustivelTanque.aspx";
                txtTanque.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtTanque.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                txtTanqueEstoqueAbertura.SetDataColumn(() => tanqueVO.EstoqueAbertura);
                txtTanqueEntrada.SetDataColumn(() => tanqueVO.Entrada);
                txtTanqueSaida.SetDataColumn(() => tanqueVO.Saida);
                txtTanqueEstoqueEscritural.SetDataColumn(() => tanqueVO.EstoqueEscritural);
                txtTanqueMedicaoRegua.SetDataColumn(() => tanqueVO.MedicaoRegua);
                txtTanqueEstoqueFechamento.SetDataColumn(() => tanqueVO.EstoqueFechamento);
                txtTanquePerca.SetDataColumn(() => tanqueVO.Perca);
                txtTanqueGanho.SetDataColumn(() => tanqueVO.Ganho);
                // ########################
                // FORMULARIO TANQUE END
                // ########################
                gridLmc.BeforeSetPaginationConfig += gridLmc_BeforeSetPaginationConfig;
                // PrepareGrid builds the LMC grid's columns in gridLmc_FrmLoad, and
                // PrepareGridFilters rebuilds its filters from the product and date fields in
                // gridLmc_PrepareGridFilters.
                gridLmc.PrepareGrid += gridLmc_FrmLoad;
                gridLmc.HiddenPreFilters = gridLmcHiddenPreFilters;
                gridLmc.PrepareGridFilters += gridLmc_PrepareGridFilters;
                gridLmc.DirectEvents.CellDblClick.Event += gridLmc_CellDblClick;
                // Double-clicking an LMC row is the only shown path that fills hiddenLmcPrimaryKey
                // from the grid and enables the tank, abastecimento and entry panels.
                ControlUtils.AddBlockEvent(gridLmc.DirectEvents.CellDblClick);
                btnPesquisar.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnPesquisar_Click);

                gridAbastecimentos.PrepareGrid += gridAbastecimentos_FrmLoad;
                gridAbastecimentos.HiddenPreFilters = gridAbastecimentosHiddenPreFilters;
                gridAbastecimentos.PrepareGridFilters += gridAbastecimentos_PrepareGridFilters;

                gridEntradas.PrepareGrid += gridEntradas_FrmLoad;
                gridEntradas.HiddenPreFilters = gridEntradasHiddenPreFilters;
                gridEntradas.PrepareGridFilters += gridEntradas_PrepareGridFilters;

                // The tank grid is filtered by the selected LMC day. Double-clicking a tank row
                // stores that tank's key and loads its nozzles in gridTanque_CellDblClick.
                gridTanque.PrepareGrid += gridTanque_FrmLoad;
                gridTanque.HiddenPreFilters = gridTanqueHiddenPreFilters;
                gridTanque.PrepareGridFilters += gridTanque_PrepareGridFilters;
                gridTanque.DirectEvents.CellDblClick.Event += gridTanque_CellDblClick;
                ControlUtils.AddBlockEvent(gridTanque.DirectEvents.CellDblClick);

                // Add, edit and detail all open windowTanque in different modes. Confirm saves,
                // and Cancel and Voltar both hide the window and clear it.
                btnIncluirTanque.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnIncluirTanque_Click);
                btnEditarTanque.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnEditarTanque_Click);
                btnConfirmarTanque.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnConfirmarTanque_Click);
                btnCancelarTanque.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnCancelarTanque_Click);
                btnExcluirTanque.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(menuExcluirTanque_Click);
                // The extra parameter is sent in Raw mode, so the client evaluates
                // confirmaExclusao('<grid client id>') as JavaScript when the button is clicked
                // and posts its result. menuExcluirTanque_Click converts that result to Boolean
                // and stops when it is false.
                btnExcluirTanque.DirectEvents.Click.ExtraParams.Add(new Parameter("confirmaExclusao", String.Format("confirmaExclusao('{0}')", gridTanque.ClientID), ParameterMode.Raw));
                // Voltar is the only visible closing button in detail mode, and it reuses the
                // cancel handler, so leaving detail mode also clears the window's fields.
                btnVoltarTanque.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnCancelarTanque_Click);
                btnDetalharTanque.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(menuDetalharTanque_Click);

                // ####################
                // FORMULARIO BICO START
                // ####################
                PostoCombustivelLmcBicoVO postoCombustivelLmcBico = new PostoCombustivelLmcBicoVO();
                PostoCombustivelBombaBicoVO bicoVO = new PostoCombustivelBombaBicoVO();
                // Unlike the other nozzle fields, txtBico is bound to a whole
                // PostoCombustivelBombaBicoVO, because btnConfirmarBico_Click reads it back as an
                // entity with GetEntity.
                txtBico.SetDataColumn(() => bicoVO);
                txtBico.DefaultTextControl = txtBicoDescricao;
                txtBico.ConsultaUrl = "~/Cadastros/PostoCombustivel/FrmCad_PostoCombustivelBombaBico.aspx";
                txtBico.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtBico.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // These nozzle fields bind to properties of postoCombustivelLmcBico; the derived
                // Venda is recalculated on blur of the opening, closing and Aferição fields.
                txtBicoLeituraAbertura.SetDataColumn(() => postoCombustivelLmcBico.LeituraAbertura);
                txtBicoLeituraFechamento.SetDataColumn(() => postoCombustivelLmcBico.LeituraFechamento);
                txtBicoVenda.SetDataColumn(() => postoCombustivelLmcBico.Venda);
                txtBicoAfericao.SetDataColumn(() => postoCombustivelLmcBico.Afericao);
                txtBicoNumeroIntervencao.SetDataColumn(() => postoCombustivelLmcBico.NumeroIntervencao);
                txtBicoMotivo.SetDataColumn(() => postoCombustivelLmcBico.Motivo);
                txtBicoInterventor.SetDataColumn(() => postoCombustivelLmcBico.Interventor);
                txtBicoCpf.SetDataColumn(() => postoCombustivelLmcBico.Cpf);
                txtBicoCnpj.SetDataColumn(() => postoCombustivelLmcBico.Cnpj);
                // ####################
                // FORMULARIO BICO END
                // ####################

                gridBico.PrepareGrid += gridBico_FrmLoad;
                gridBico.HiddenPreFilters = gridBicoHiddenPreFilters;
                gridBico.PrepareGridFilters += gridBico_PrepareGridFilters;

                btnIncluirBico.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnIncluirBico_Click);
                btnEditarBico.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnEditarBico_Click);
                btnConfirmarBico.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnConfirmarBico_Click);
                btnCancelarBico.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnCancelarBico_Click);
                btnExcluirBico.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(menuExcluirBico_Click);
                // Same raw client-side confirmation as for tanks, but evaluated against the nozzle
                // grid's client id.
                btnExcluirBico.DirectEvents.Click.ExtraParams.Add(new Parameter("confirmaExclusao", String.Format("confirmaExclusao('{0}')", gridBico.ClientID), ParameterMode.Raw));
                btnVoltarBico.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnCancelarBico_Click);
                btnDetalharBico.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(menuDetalharBico_Click);

                // Blur handlers are attached on every request so the server-side recalculation
                // still works on postbacks.
                InitializeLmcControlBlurEvents();

                // First load only: nothing is selected yet, so the detail panels start disabled
                // until a row in the LMC grid is double-clicked.
                if (!IsPostBack)
                {
                    // Appends a client handler that destroys the parent container, which closes
                    // the page when Voltar is clicked.
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");

                    EnablePanels(false);

                    // Fills the day totals for the selected LMC row. LoadLmcInfos skips the work
                    // when gridLmc.GetSelectedId returns an empty key, and it swallows any error.
                    LoadLmcInfos();

                    ExtHelper.SetFocus(txtProduto);
                }
            }
            catch (Exception ex)
            {
                // Any failure while wiring or initialising the page is shown to the user instead
                // of propagating out of Page_Load.
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Reloads the LMC grid for the current filter and refreshes the period totals. The detail
        /// panels are disabled first, so tanks, nozzles and entries from an earlier selection
        /// cannot be used until a day is double-clicked again.
        /// </summary>
        private void ReloadLmc()
        {
            EnablePanels(false);

            // The grid's PrepareGridFilters handler rebuilds its filters from txtProduto and the
            // two date fields.
            gridLmc.ReloadSync();

            // Totals cover the whole period from dataInicial to dataFinal. If the filter fails
            // validation, LoadPeriodoInfos swallows the error and leaves the fields unchanged.
            LoadPeriodoInfos();
        }

        /// <summary>
        /// Search button: validation errors raised inside ReloadLmc are shown through
        /// ShowApplicationError.
        /// </summary>
        private void btnPesquisar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ReloadLmc();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        // ############
        // ### TANQUE
        // ############
        private void btnIncluirTanque_Click(object sender, DirectEventArgs e)
        {
            // Include mode: the window's fields are cleared, and hiddenTanquePrimaryKey is emptied
            // so that btnConfirmarTanque_Click creates a new tank row instead of updating the last
            // one edited.
            ControlUtils.LimpaTodosOsCamposNoContainer(windowTanque);
            hiddenTanquePrimaryKey.StatelessValue = "";
            txtTanque.Disabled = false;
            btnConfirmarTanque.Hidden = false;
            btnCancelarTanque.Hidden = false;
            btnVoltarTanque.Hidden = true;
            windowTanque.Show();
        }

        // #########
        // ### BICO
        // #########
        private void btnIncluirBico_Click(object sender, DirectEventArgs e)
        {
            // Include mode for nozzles: clearing hiddenBicoPrimaryKey makes btnConfirmarBico_Click
            // save a new record. The parent tank still comes from hiddenLmcTanquePrimaryKey.
            ControlUtils.LimpaTodosOsCamposNoContainer(windowBico);
            hiddenBicoPrimaryKey.StatelessValue = "";
            txtBico.Disabled = false;
            btnConfirmarBico.Hidden = false;
            btnCancelarBico.Hidden = false;
            btnVoltarBico.Hidden = true;
            windowBico.Show();
        }

        /// <summary>
        /// Opens windowTanque with the selected tank row for editing. With no row selected
        /// (SelectedIndex below zero) it shows a message and hides the window instead.
        /// </summary>
        private void btnEditarTanque_Click(object sender, DirectEventArgs e)
        {
            RowSelectionModel selectionTanque = gridTanque.RowSelecionModel;

            if (selectionTanque.SelectedIndex < 0)
            {
                ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                windowTanque.Hide();
                return;
            }

            PostoCombustivelLmcTanqueVO postoCombustivelLmcTanque = new PostoCombustivelLmcTanqueVO();
            // FillEntity loads only the listed properties for the selected record id, including
            // the nested Tanque Id and Descricao needed by the lookup field.
            postoCombustivelLmcTanque = EntityUtils.FillEntity(postoCombustivelLmcTanque, selectionTanque.SelectedRecordID, ExpressionList.New(
                () => postoCombustivelLmcTanque.Tanque.Id,
                () => postoCombustivelLmcTanque.Tanque.Descricao,
                () => postoCombustivelLmcTanque.EstoqueAbertura,
                () => postoCombustivelLmcTanque.EstoqueEscritural,
                () => postoCombustivelLmcTanque.EstoqueFechamento,
                () => postoCombustivelLmcTanque.Entrada,
                () => postoCombustivelLmcTanque.Saida,
                () => postoCombustivelLmcTanque.Perca,
                () => postoCombustivelLmcTanque.Ganho,
                () => postoCombustivelLmcTanque.MedicaoRegua));
            // Keeping the row's primary key in hiddenTanquePrimaryKey is what makes the later
            // confirm update this record instead of inserting a new one.
            hiddenTanquePrimaryKey.StatelessValue = postoCombustivelLmcTanque.PrimaryKey;
            // SearchEntity fills the tank lookup and its description field from the loaded Tanque.
            txtTanque.SearchEntity(postoCombustivelLmcTanque.Tanque);
            txtTanqueEstoqueAbertura.SetTextValue(postoCombustivelLmcTanque.EstoqueAbertura, false);
            txtTanqueEstoqueEscritural.SetTextValue(postoCombustivelLmcTanque.EstoqueEscritural, false);
            txtTanqueEstoqueFechamento.SetTextValue(postoCombustivelLmcTanque.EstoqueFechamento, false);
            txtTanqueEntrada.SetTextValue(postoCombustivelLmcTanque.Entrada, false);
            txtTanqueSaida.SetTextValue(postoCombustivelLmcTanque.Saida, false);
            txtTanquePerca.SetTextValue(postoCombustivelLmcTanque.Perca, false);
            txtTanqueGanho.SetTextValue(postoCombustivelLmcTanque.Ganho, false);
            txtTanqueMedicaoRegua.SetTextValue(postoCombustivelLmcTanque.MedicaoRegua, false);
            // In edit mode the tank lookup stays enabled and Confirm and Cancel are shown, while
            // Voltar is hidden.
            txtTanque.Disabled = false;
            btnConfirmarTanque.Hidden = false;
            btnCancelarTanque.Hidden = false;
            btnVoltarTanque.Hidden = true;
            windowTanque.Show();
            ExtHelper.SetFocus(txtTanque);
        }

        /// <summary>
        /// Nozzle counterpart of btnEditarTanque_Click. It also loads Bico.Bico, and the text
        /// fields Motivo, Interventor, Cpf and Cnpj may be null in the record.
        /// </summary>
        private void btnEditarBico_Click(object sender, DirectEventArgs e)
        {
            RowSelectionModel selectionBico = gridBico.RowSelecionModel;

            if (selectionBico.SelectedIndex < 0)
            {
                ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                windowBico.Hide();
                return;
            }

            PostoCombustivelLmcBicoVO postoCombustivelLmcBico = new PostoCombustivelLmcBicoVO();
            // Loads the nozzle row by its selected record id, limited to the listed properties.
            postoCombustivelLmcBico = EntityUtils.FillEntity(postoCombustivelLmcBico, selectionBico.SelectedRecordID, ExpressionList.New(
                () => postoCombustivelLmcBico.Bico.Id,
                () => postoCombustivelLmcBico.Bico.Bico,
                () => postoCombustivelLmcBico.Bico.Descricao,
                () => postoCombustivelLmcBico.LeituraAbertura,
                () => postoCombustivelLmcBico.LeituraFechamento,
                () => postoCombustivelLmcBico.Venda,
                () => postoCombustivelLmcBico.Afericao,
                () => postoCombustivelLmcBico.NumeroIntervencao,
                () => postoCombustivelLmcBico.Motivo,
                () => postoCombustivelLmcBico.Interventor,
                () => postoCombustivelLmcBico.Cpf,
                () => postoCombustivelLmcBico.Cnpj));
            hiddenBicoPrimaryKey.StatelessValue = postoCombustivelLmcBico.PrimaryKey;
            txtBico.SearchEntity(postoCombustivelLmcBico.Bico);

            txtBicoLeituraAbertura.SetTextValue(postoCombustivelLmcBico.LeituraAbertura, false);
            txtBicoLeituraFechamento.SetTextValue(postoCombustivelLmcBico.LeituraFechamento, false);
            txtBicoVenda.SetTextValue(postoCombustivelLmcBico.Venda, false);
            txtBicoAfericao.SetTextValue(postoCombustivelLmcBico.Afericao, false);
            txtBicoNumeroIntervencao.SetTextValue(postoCombustivelLmcBico.NumeroIntervencao, false);

            // The four optional text fields are copied only when the stored value is not null, so
            // a null leaves the field as it was.
            if (postoCombustivelLmcBico.Motivo != null)
            { txtBicoMotivo.SetTextValue(postoCombustivelLmcBico.Motivo, false); }

            if (postoCombustivelLmcBico.Interventor != null)
            { txtBicoInterventor.SetTextValue(postoCombustivelLmcBico.Interventor, false); }

            if (postoCombustivelLmcBico.Cpf != null)
            { txtBicoCpf.SetTextValue(postoCombustivelLmcBico.Cpf, false); }

            if (postoCombustivelLmcBico.Cnpj != null)
            { txtBicoCnpj.SetTextValue(postoCombustivelLmcBico.Cnpj, false); }

            txtBico.Disabled = false;
            btnConfirmarBico.Hidden = false;
            btnCancelarBico.Hidden = false;
            btnVoltarBico.Hidden = true;
            windowBico.Show();
            ExtHelper.SetFocus(txtBico);
        }

        /// <summary>
        /// Read-only view of the selected tank row. It loads the same fields as edit mode, but
        /// disables the lookup and shows only Voltar.
        /// </summary>
        private void menuDetalharTanque_Click(object sender, DirectEventArgs e)
        {
            RowSelectionModel selectionTanque = gridTanque.RowSelecionModel;

            if (selectionTanque.SelectedIndex < 0)
            {
                ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                windowTanque.Hide();
                return;
            }

            PostoCombustivelLmcTanqueVO postoCombustivelLmcTanque = new PostoCombustivelLmcTanqueVO();
            postoCombustivelLmcTanque = EntityUtils.FillEntity(postoCombustivelLmcTanque, selectionTanque.SelectedRecordID, ExpressionList.New(
                () => postoCombustivelLmcTanque.Tanque.Id,
                () => postoCombustivelLmcTanque.Tanque.Descricao,
                () => postoCombustivelLmcTanque.EstoqueAbertura,
                () => postoCombustivelLmcTanque.EstoqueEscritural,
                () => postoCombustivelLmcTanque.EstoqueFechamento,
                () => postoCombustivelLmcTanque.Entrada,
                () => postoCombustivelLmcTanque.Saida,
                () => postoCombustivelLmcTanque.Perca,
                () => postoCombustivelLmcTanque.Ganho,
                () => postoCombustivelLmcTanque.MedicaoRegua));
            // The key is still stored here, so a later Confirm from another mode would target this
            // row.
            hiddenTanquePrimaryKey.StatelessValue = postoCombustivelLmcTanque.PrimaryKey;
            txtTanque.SearchEntity(postoCombustivelLmcTanque.Tanque);
            txtTanqueEstoqueAbertura.SetTextValue(postoCombustivelLmcTanque.EstoqueAbertura, false);
            txtTanqueEstoqueEscritural.SetTextValue(postoCombustivelLmcTanque.EstoqueEscritural, false);
            txtTanqueEstoqueFechamento.SetTextValue(postoCombustivelLmcTanque.EstoqueFechamento, false);
            txtTanqueEntrada.SetTextValue(postoCombustivelLmcTanque.Entrada, false);
            txtTanqueSaida.SetTextValue(postoCombustivelLmcTanque.Saida, false);
            txtTanquePerca.SetTextValue(postoCombustivelLmcTanque.Perca, false);
            txtTanqueGanho.SetTextValue(postoCombustivelLmcTanque.Ganho, false);
            txtTanqueMedicaoRegua.SetTextValue(postoCombustivelLmcTanque.MedicaoRegua, false);
            // In detail mode Confirm and Cancel are hidden; Voltar, wired to
            // btnCancelarTanque_Click, closes the window and clears it.
            txtTanque.Disabled = true;
            btnConfirmarTanque.Hidden = true;
            btnCancelarTanque.Hidden = true;
            btnVoltarTanque.Hidden = false;
            windowTanque.Show();
            ExtHelper.SetFocus(txtTanque);
        }

        /// <summary>
        /// Read-only view of the selected nozzle row. Unlike edit mode it sets Motivo, Interventor,
        /// Cpf and Cnpj without null checks.
        /// </summary>
        private void menuDetalharBico_Click(object sender, DirectEventArgs e)
        {
            RowSelectionModel selectionBico = gridBico.RowSelecionModel;

            if (selectionBico.SelectedIndex < 0)
            {
                ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                windowBico.Hide();
                return;
            }

            PostoCombustivelLmcBicoVO postoCombustivelLmcBico = new PostoCombustivelLmcBicoVO();
            postoCombustivelLmcBico = EntityUtils.FillEntity(postoCombustivelLmcBico, selectionBico.SelectedRecordID, ExpressionList.New(
                () => postoCombustivelLmcBico.Bico.Id,
                () => postoCombustivelLmcBico.Bico.Descricao,
                () => postoCombustivelLmcBico.LeituraAbertura,
                () => postoCombustivelLmcBico.LeituraFechamento,
                () => postoCombustivelLmcBico.Venda,
                () => postoCombustivelLmcBico.Afericao,
                () => postoCombustivelLmcBico.NumeroIntervencao,
                () => postoCombustivelLmcBico.Motivo,
                () => postoCombustivelLmcBico.Interventor,
                () => postoCombustivelLmcBico.Cpf,
                () => postoCombustivelLmcBico.Cnpj));
            hiddenBicoPrimaryKey.StatelessValue = postoCombustivelLmcBico.PrimaryKey;
            txtBico.SearchEntity(postoCombustivelLmcBico.Bico);
            txtBicoLeituraAbertura.SetTextValue(postoCombustivelLmcBico.LeituraAbertura, false);
            txtBicoLeituraFechamento.SetTextValue(postoCombustivelLmcBico.LeituraFechamento, false);
            txtBicoVenda.SetTextValue(postoCombustivelLmcBico.Venda, false);
            txtBicoAfericao.SetTextValue(postoCombustivelLmcBico.Afericao, false);
            txtBicoNumeroIntervencao.SetTextValue(postoCombustivelLmcBico.NumeroIntervencao, false);
            txtBicoMotivo.SetTextValue(postoCombustivelLmcBico.Motivo, false);
            txtBicoInterventor.SetTextValue(postoCombustivelLmcBico.Interventor, false);
            txtBicoCpf.SetTextValue(postoCombustivelLmcBico.Cpf, false);
            txtBicoCnpj.SetTextValue(postoCombustivelLmcBico.Cnpj, false);
            txtBico.Disabled = true;
            btnConfirmarBico.Hidden = true;
            btnCancelarBico.Hidden = true;
            btnVoltarBico.Hidden = false;
            windowBico.Show();
            ExtHelper.SetFocus(txtBico);
        }

        /// <summary>
        /// Deletes the selected tank row after the client-side confirmation. Errors, including an
        /// empty selection, are shown through ShowApplicationError with only the exception message.
        /// </summary>
        protected void menuExcluirTanque_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The posted value is the result of the raw JavaScript confirm expression;
                // Convert.ToBoolean turns it into true or false, and false ends the handler with
                // nothing deleted.
                Boolean confirmaExclusao = Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]);
                if (!confirmaExclusao)
                {
                    return;
                }

                PostoCombustivelLmcTanqueVO postoCombustivelLmcTanque = new PostoCombustivelLmcTanqueVO();
                // GetSelectedEntity returns null when no row is selected. The message thrown next
                // is the one the user sees.
                postoCombustivelLmcTanque = gridTanque.GetSelectedEntity<PostoCombustivelLmcTanqueVO>(ExpressionList.New(
                                            () => postoCombustivelLmcTanque.Tanque.Id));

                if (postoCombustivelLmcTanque == null)
                { throw new Exception("Selecione um tanque."); }

                // The delete runs through EntityUtils.DeleteSingleOperation, outside the explicit
                // transactions used by the save handlers.
                EntityUtils.DeleteSingleOperation(postoCombustivelLmcTanque);

                // Clears the stored tank selection, so gridBico_PrepareGridFilters stops filtering
                // by tank and btnConfirmarBico_Click no longer has a parent tank key.
                hiddenLmcTanquePrimaryKey.SetValueCall("");

                // Clears the selection before reloading, so the removed row cannot stay selected
                // for a later edit, detail or delete.
                gridTanque.RowSelecionModel.ClearSelections();

                gridTanque.Reload();

                ControlUtils.ShowMessageBox("Alteração cancelada com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Deletes the selected nozzle row. It follows the same steps as the tank delete, but
        /// leaves hiddenLmcTanquePrimaryKey unchanged, so the nozzle grid stays filtered by the
        /// current tank.
        /// </summary>
        protected void menuExcluirBico_Click(object sender, DirectEventArgs e)
        {
            try
            {
                Boolean confirmaExclusao = Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]);
                if (!confirmaExclusao)
                {
                    return;
                }

                PostoCombustivelLmcBicoVO postoCombustivelLmcBico = new PostoCombustivelLmcBicoVO();
                // Only Bico.Id is loaded for the selected nozzle row; a null result means nothing
                // is selected.
                postoCombustivelLmcBico = gridBico.GetSelectedEntity<PostoCombustivelLmcBicoVO>(ExpressionList.New(
                                            () => postoCombustivelLmcBico.Bico.Id));

                if (postoCombustivelLmcBico == null)
                { throw new Exception("Selecione um bico."); }

                EntityUtils.DeleteSingleOperation(postoCombustivelLmcBico);

                gridBico.RowSelecionModel.ClearSelections();

                gridBico.Reload();

                ControlUtils.ShowMessageBox("Alteração cancelada com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Saves the tank window as a child of the current LMC. ValidarTanque throws on the first
        /// missing field, and that message reaches ShowNotificationError in the outer catch,
        /// leaving the window open with the user's input.
        /// </summary>
        private void btnConfirmarTanque_Click(object sender, DirectEventArgs e)
        {
            try
            {
                PostoCombustivelTanqueVO tanqueAtual;
                // On success the out parameter holds the tank chosen in the lookup, keyed by its
                // Id.
                ValidarTanque(out tanqueAtual);

                PostoCombustivelLmcVO lmc = new PostoCombustivelLmcVO();
                PostoCombustivelLmcVO lmcAtual = new PostoCombustivelLmcVO();

                // The parent LMC is keyed by hiddenLmcPrimaryKey, set either from the query string
                // in Page_Load or from the LMC grid double-click.
                lmcAtual.SetPrimaryKey(FormaterUtils.FormatString(hiddenLmcPrimaryKey.StatelessValue));

                using (IEntityManager em1 = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        // Each save opens its own entity manager and transaction, and the using
                        // block disposes the manager when the handler ends.
                        em1.BeginTransaction();

                        // Every numeric field is read as decimal from the window. ValidarTanque
                        // has already checked that none of their texts is empty.
                        PostoCombustivelLmcTanqueVO postoCombustivelLmcTanque = new PostoCombustivelLmcTanqueVO()
                        {
                            PostoCombustivelLmc = lmcAtual,
                            Tanque = tanqueAtual,
                            EstoqueAbertura = txtTanqueEstoqueAbertura.GetDecimalValue(),
                            EstoqueEscritural = txtTanqueEstoqueEscritural.GetDecimalValue(),
                            EstoqueFechamento = txtTanqueEstoqueFechamento.GetDecimalValue(),
                            Entrada = txtTanqueEntrada.GetDecimalValue(),
                            Saida = txtTanqueSaida.GetDecimalValue(),
                            Perca = txtTanquePerca.GetDecimalValue(),
                            Ganho = txtTanqueGanho.GetDecimalValue(),
                            MedicaoRegua = txtTanqueMedicaoRegua.GetDecimalValue()
                        };

                        // An empty hiddenTanquePrimaryKey (include mode) saves the entity without
                        // a key. Otherwise the entity takes the stored key and is marked loaded
                        // before Save.
                        if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenTanquePrimaryKey.StatelessValue)))
                        {
                            postoCombustivelLmcTanque.SetPrimaryKey(FormaterUtils.FormatString(hiddenTanquePrimaryKey.StatelessValue));
                            postoCombustivelLmcTanque.MakeLoaded();
                        }

                        // Commit happens before the grid reload and the totals refresh, so both
                        // read the saved data.
                        em1.Save(postoCombustivelLmcTanque);
                        em1.CommitTransaction();

                        gridTanque.Reload();

                        // Refreshes the day totals for the selected LMC row through the same
                        // entity manager, after the commit.
                        LoadLmcInfos(em1);

                        // The window is hidden only when everything before it succeeded.
                        windowTanque.Hide();
                    }
                    catch
                    {
                        // Any failure rolls back the transaction and is rethrown, so the outer
                        // catch shows it as a notification.
                        em1.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Saves the nozzle window as a child of the tank stored in hiddenLmcTanquePrimaryKey.
        /// Validation happens inline, and each empty required field throws its own message, which
        /// is shown by ShowNotificationError.
        /// </summary>
        private void btnConfirmarBico_Click(object sender, DirectEventArgs e)
        {
            try
            {
                PostoCombustivelBombaBicoVO bombaBico = new PostoCombustivelBombaBicoVO();

                // Reads the chosen nozzle from the lookup with only its Id; null means the lookup
                // is empty.
                bombaBico = txtBico.GetEntity<PostoCombustivelBombaBicoVO>(ExpressionList.New(
                                         () => bombaBico.Id));

                if (bombaBico == null)
                { throw new Exception("Campo Bico Vazio"); }

                // Only the four numeric fields are required. Motivo, Interventor, Cpf and Cnpj may
                // be left empty.
                if (StringUtils.IsEmpty(txtBicoLeituraAbertura.Text))
                { throw new Exception("Campo L. Abertura Vazio"); }

                if (StringUtils.IsEmpty(txtBicoLeituraFechamento.Text))
                { throw new Exception("Campo L. Fecha Vazio"); }

                if (StringUtils.IsEmpty(txtBicoVenda.Text))
                { throw new Exception("Campo Venda Vazio"); }

                if (StringUtils.IsEmpty(txtBicoAfericao.Text))
                { throw new Exception("Campo Aferição Vazio"); }

                // The parent is identified by key only. hiddenLmcTanquePrimaryKey is set by a
                // tank-grid double-click and cleared by a tank delete.
                PostoCombustivelLmcTanqueVO tanqueAtual = new PostoCombustivelLmcTanqueVO();
                tanqueAtual.SetPrimaryKey(FormaterUtils.FormatString(hiddenLmcTanquePrimaryKey.StatelessValue));

                using (IEntityManager em1 = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em1.BeginTransaction();

                        // Optional text fields are stored as null when their text is empty, so an
                        // empty Cpf is saved as null rather than "". NumeroIntervencao is read
                        // with GetDoubleValue, unlike the decimal fields.
                        PostoCombustivelLmcBicoVO postoCombustivelLmcBico = new PostoCombustivelLmcBicoVO()
                        {
                            PostoCombustivelLmcTanque = tanqueAtual,
                            Bico = bombaBico,
                            LeituraAbertura = txtBicoLeituraAbertura.GetDecimalValue(),
                            LeituraFechamento = txtBicoLeituraFechamento.GetDecimalValue(),
                            Venda = txtBicoVenda.GetDecimalValue(),
                            Afericao = txtBicoAfericao.GetDecimalValue(),
                            NumeroIntervencao = txtBicoNumeroIntervencao.GetDoubleValue(),
                            Motivo = txtBicoMotivo.Text != "" ? txtBicoMotivo.Text : null,
                            Interventor = txtBicoInterventor.Text != "" ? txtBicoInterventor.Text : null,
                            Cpf = txtBicoCpf.Text != "" ? txtBicoCpf.Text : null,
                            Cnpj = txtBicoCnpj.Text != "" ? txtBicoCnpj.Text : null
                        };

                        // Same insert-or-update rule as for tanks: with a stored key the entity
                        // takes it and is marked loaded; without one it is saved as a new record.
                        if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenBicoPrimaryKey.StatelessValue)))
                        {
                            postoCombustivelLmcBico.SetPrimaryKey(FormaterUtils.FormatString(hiddenBicoPrimaryKey.StatelessValue));
                            postoCombustivelLmcBico.MakeLoaded();
                        }

                        em1.Save(postoCombustivelLmcBico);
                        em1.CommitTransaction();

                        // The nozzle grid reloads with the filters built by
                        // gridBico_PrepareGridFilters.
                        gridBico.Reload();

                        LoadLmcInfos(em1);

                        windowBico.Hide();
                    }
                    catch
                    {
                        em1.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Hides the tank window and clears all its fields. The hidden tank key is reset only by
        /// btnIncluirTanque_Click, not here.
        /// </summary>
        private void btnCancelarTanque_Click(object sender, DirectEventArgs e)
        {
            windowTanque.Hide();

            ControlUtils.LimpaTodosOsCamposNoContainer(windowTanque);
        }

        /// <summary>
        /// Hides and clears the nozzle window. Voltar also uses this handler.
        /// </summary>
        private void btnCancelarBico_Click(object sender, DirectEventArgs e)
        {
            windowBico.Hide();

            ControlUtils.LimpaTodosOsCamposNoContainer(windowBico);
        }

        /// <summary>
        /// Rebuilds the LMC rows for the filtered company, product and period through
        /// PostoCombustivelBusiness.InserirLmcPeriodo inside one transaction. Validation errors are
        /// shown as a message box and the method ends without touching the data.
        /// </summary>
        private void btnRecalcularLmc_Click(object sender, DirectEventArgs e)
        {
            try
            {
                (EmpresaVO empresa, ProdutoVO produto, DateTime dataInicial, DateTime dataFinal) = ValidateLmcInfos();

                // The business call gets the same empresa, dates and produto returned by
                // ValidateLmcInfos, so the period is always inside a single month.
                using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();

                        PostoCombustivelBusiness.InserirLmcPeriodo(em, empresa, dataInicial, dataFinal, produto);

                        em.CommitTransaction();
                    }
                    catch (Exception ex)
                    {
                        // A failure rolls back and is shown as a message, but it is not rethrown,
                        // so ReloadLmc below still runs.
                        em.RollbackTransaction();
                        ControlUtils.ShowMessageBox(ex.Message);
                    }
                }

                // Disables the panels, reloads the grid and refreshes the period totals, whether
                // or not the recalculation committed.
                ReloadLmc();

            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Sets both panel groups at once; false disables the tank, abastecimento, entry and nozzle
        /// panels.
        /// </summary>
        public void EnablePanels(Boolean value)
        {
            EnablePanelsOnLmcSelect(value);
            EnablePanelsOnTanqueSelect(value);
        }

        /// <summary>
        /// Panels that need a selected LMC day. Passing true enables them, because Disabled takes
        /// the negated value.
        /// </summary>
        public void EnablePanelsOnLmcSelect(Boolean value)
        {
            pnlTanque.Disabled = !value;
            pnlAbastecimentos.Disabled = !value;
            pnlEntradas.Disabled = !value;
        }

        /// <summary>
        /// The nozzle panel needs a selected tank as well, so it is switched separately from the
        /// day panels.
        /// </summary>
        public void EnablePanelsOnTanqueSelect(Boolean value)
        {
            pnlBico.Disabled = !value;
        }

        /// <summary>
        /// Checks that a product is chosen and the start date is filled, and throws with a
        /// user-facing message otherwise. It returns true whenever it returns at all, and the
        /// product is passed back through the out parameter.
        /// </summary>
        public bool ValidarLmc(out ProdutoVO produto)
        {
            ProdutoVO produtoAtual = new ProdutoVO();

            produto = txtProduto.GetEntity<ProdutoVO>(ExpressionList.New(
                                     () => produtoAtual.Id));

            if (produto == null)
            { throw new Exception("Selecione um produto para o LMC."); }

            if (StringUtils.IsEmpty(txtDataInicial.Text))
            { throw new Exception("Campo Data Vazio."); }

            return true;
        }

        /// <summary>
        /// Checks the tank lookup and then the eight numeric fields in a fixed order, throwing on
        /// the first one that is empty. Only the text is checked for emptiness, and the value is
        /// not parsed here. It returns true whenever it does not throw.
        /// </summary>
        private bool ValidarTanque(out PostoCombustivelTanqueVO tanque)
        {
            PostoCombustivelTanqueVO tanqueAtual = new PostoCombustivelTanqueVO();
            tanque = txtTanque.GetEntity<PostoCombustivelTanqueVO>(ExpressionList.New(() => tanqueAtual.Id));

            if (tanque == null)
            { throw new Exception("Selecione um tanque para o LMC."); }

            if (StringUtils.IsEmpty(txtTanqueEstoqueAbertura.Text))
            { throw new Exception("Campo Est. Abertura Vazio."); }

            if (StringUtils.IsEmpty(txtTanqueEstoqueEscritural.Text))
            { throw new Exception("Campo Est. Escrit. Vazio."); }

            if (StringUtils.IsEmpty(txtTanqueEstoqueFechamento.Text))
            { throw new Exception("Campo Est. Fecha Vazio."); }

            if (StringUtils.IsEmpty(txtTanqueEntrada.Text))
            { throw new Exception("Campo Entradas Vazio."); }

            if (StringUtils.IsEmpty(txtTanqueSaida.Text))
            { throw new Exception("Campo Saídas Vazio."); }

            if (StringUtils.IsEmpty(txtTanquePerca.Text))
            { throw new Exception("Campo Perca Vazio."); }

            if (StringUtils.IsEmpty(txtTanqueGanho.Text))
            { throw new Exception("Campo Ganho Vazio."); }

            if (StringUtils.IsEmpty(txtTanqueMedicaoRegua.Text))
            { throw new Exception("Campo Medição Regua Vazio."); }

            return true;
        }

        // #########################
        // ### Outras ações de tela
        // #########################
        private void InitializeLmcControlBlurEvents()
        {   // TANQUES
            // Opening stock, entries and outputs change the derived stock fields, while closing
            // stock changes only the gain or loss.
            txtTanqueEstoqueAbertura.AddBlur(txtEstoqueAbertura_Blur);
            txtTanqueEntrada.AddBlur(txtEntrada_Blur);
            txtTanqueSaida.AddBlur(txtSaida_Blur);
            txtTanqueEstoqueFechamento.AddBlur(txtEstoqueFechamento_Blur);

            // BICOS
            txtBicoLeituraAbertura.AddBlur(txtLeituraAbertura_Blur);
            txtBicoLeituraFechamento.AddBlur(txtLeituraFechamento_Blur);
            txtBicoAfericao.AddBlur(txtAfericao_Blur);
        }

        /// <summary>
        /// Recalculates in a fixed order: book stock, then closing stock, then gain or loss,
        /// because CalculoGanhoPerca reads the closing stock that CalculoEstoqueFechamento has just
        /// written.
        /// </summary>
        private void txtEstoqueAbertura_Blur(object sender, DirectEventArgs e)
        {
            CalculoEstoqueEscritural();
            CalculoEstoqueFechamento();
            CalculoGanhoPerca();
        }

        private void txtEntrada_Blur(object sender, DirectEventArgs e)
        {
            CalculoEstoqueEscritural();
            CalculoEstoqueFechamento();
            CalculoGanhoPerca();
        }

        private void txtSaida_Blur(object sender, DirectEventArgs e)
        {
            CalculoEstoqueEscritural();
            CalculoEstoqueFechamento();
            CalculoGanhoPerca();
        }

        /// <summary>
        /// Only gain or loss is recalculated, so a closing stock typed by the user is kept.
        /// Example: opening 1000, entries 500, outputs 300, closing typed as 1180 gives a loss of
        /// 20.
        /// </summary>
        private void txtEstoqueFechamento_Blur(object sender, DirectEventArgs e)
        {
            CalculoGanhoPerca();
        }

        /// <summary>
        /// Book stock is opening plus entries minus outputs. Example: 1000 + 500 − 300 = 1200.
        /// </summary>
        private void CalculoEstoqueEscritural()
        {
            txtTanqueEstoqueEscritural.SetTextValue(txtTanqueEstoqueAbertura.GetDecimalValue() + txtTanqueEntrada.GetDecimalValue() - txtTanqueSaida.GetDecimalValue(), false);
        }

        /// <summary>
        /// Writes the same sum as the book stock into the closing stock field. Example: 1000 + 500
        /// − 300 = 1200.
        /// </summary>
        private void CalculoEstoqueFechamento()
        {
            txtTanqueEstoqueFechamento.SetTextValue(txtTanqueEstoqueAbertura.GetDecimalValue() + txtTanqueEntrada.GetDecimalValue() - txtTanqueSaida.GetDecimalValue(), false);
        }

        /// <summary>
        /// Computes closing − opening − entries + outputs. A positive result goes to Ganho and a
        /// negative one goes, as its absolute value, to Perca.
        /// </summary>
        private void CalculoGanhoPerca()
        {
            // Both fields are reset to zero first, so a result of exactly zero leaves both at 0
            // and an earlier gain or loss does not remain.
            txtTanquePerca.SetTextValue(0, false);
            txtTanqueGanho.SetTextValue(0, false);

            // After an opening, entry or output blur, closing has just been set to opening +
            // entries − outputs, so this difference is zero and both fields end at 0. Example with
            // closing 1180: 1180 − 1000 − 500 + 300 = −20, so Perca becomes 20.
            decimal calculo = txtTanqueEstoqueFechamento.GetDecimalValue() - txtTanqueEstoqueAbertura.GetDecimalValue() - txtTanqueEntrada.GetDecimalValue() + txtTanqueSaida.GetDecimalValue();

            if (calculo > 0)
            { txtTanqueGanho.SetTextValue(calculo, false); }

            if (calculo < 0)
            { txtTanquePerca.SetTextValue(Math.Abs(calculo), false); }
        }

        private void txtLeituraAbertura_Blur(object sender, DirectEventArgs e)
        {
            CalculoVenda();
        }

        private void txtLeituraFechamento_Blur(object sender, DirectEventArgs e)
        {
            CalculoVenda();
        }

        private void txtAfericao_Blur(object sender, DirectEventArgs e)
        {
            CalculoVenda();
        }

        /// <summary>
        /// Sale is closing reading minus opening reading minus Aferição. Example: 5200 − 5000 − 20
        /// = 180. Fields that are empty are read through GetDecimalValue like any other.
        /// </summary>
        private void CalculoVenda()
        {
            txtBicoVenda.SetTextValue(txtBicoLeituraFechamento.GetDecimalValue() - txtBicoLeituraAbertura.GetDecimalValue() - txtBicoAfericao.GetDecimalValue(), false);
        }

        /// <summary>
        /// Opens a short-lived entity manager only for the period totals and disposes it when they
        /// are loaded.
        /// </summary>
        private void LoadPeriodoInfos()
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                LoadPeriodoInfos(em);
            }
        }

        /// <summary>
        /// Fills the seven period totals for the filtered company, product and date range. Any
        /// exception, including a failed ValidateLmcInfos, is swallowed, and the fields keep their
        /// previous values.
        /// </summary>
        private void LoadPeriodoInfos(IEntityManager em)
        {
            try
            {
                (EmpresaVO empresa, ProdutoVO produto, DateTime dataInicial, DateTime dataFinal) = ValidateLmcInfos();

                // Every total gets the same company, product and range returned by
                // ValidateLmcInfos.
                txtPeriodoAbertura.SetTextValue(PostoCombustivelBusiness.GetTotalEstoqueAbertura(em, empresa, produto, dataInicial, dataFinal));
                txtPeriodoEscritural.SetTextValue(PostoCombustivelBusiness.GetTotalEstoqueEscritural(em, empresa, produto, dataInicial, dataFinal));
                txtPeriodoFechamento.SetTextValue(PostoCombustivelBusiness.GetTotalEstoqueFechamento(em, empresa, produto, dataInicial, dataFinal));
                txtPeriodoEntradas.SetTextValue(PostoCombustivelBusiness.GetTotalEntrada(em, empresa, produto, dataInicial, dataFinal));
                txtPeriodoSaidas.SetTextValue(PostoCombustivelBusiness.GetTotalSaida(em, empresa, produto, dataInicial, dataFinal));
                txtPeriodoPerca.SetTextValue(PostoCombustivelBusiness.GetTotalPerca(em, empresa, produto, dataInicial, dataFinal));
                txtPeriodoGanho.SetTextValue(PostoCombustivelBusiness.GetTotalGanho(em, empresa, produto, dataInicial, dataFinal));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens its own entity manager. The save handlers call the overload directly with their
        /// already-open manager instead.
        /// </summary>
        private void LoadLmcInfos()
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                LoadLmcInfos(em);
            }
        }

        /// <summary>
        /// Fills the seven day totals for the row selected in the LMC grid. With no selection
        /// nothing is written, and any exception is swallowed.
        /// </summary>
        private void LoadLmcInfos(IEntityManager em)
        {
            try
            {
                String primaryKey = gridLmc.GetSelectedId();

                if (!StringUtils.IsEmpty(primaryKey))
                {
                    PostoCombustivelLmcVO lmc = new PostoCombustivelLmcVO();
                    lmc.SetPrimaryKey(primaryKey);

                    // The LMC entity is keyed by the selected id, and its Empresa, Produto and
                    // DataInclusao are then read from that keyed entity.
                    EmpresaVO empresa = lmc.Empresa;
                    ProdutoVO produto = lmc.Produto;
                    DateTime dataInicial = lmc.DataInclusao;

                    // The same date is passed as both start and end, so each total covers that
                    // single LMC day.
                    txtLmcAbertura.SetTextValue(PostoCombustivelBusiness.GetTotalEstoqueAbertura(em, empresa, produto, dataInicial, dataInicial));
                    txtLmcEscritural.SetTextValue(PostoCombustivelBusiness.GetTotalEstoqueEscritural(em, empresa, produto, dataInicial, dataInicial));
                    txtLmcFechamento.SetTextValue(PostoCombustivelBusiness.GetTotalEstoqueFechamento(em, empresa, produto, dataInicial, dataInicial));
                    txtLmcEntradas.SetTextValue(PostoCombustivelBusiness.GetTotalEntrada(em, empresa, produto, dataInicial, dataInicial));
                    txtLmcSaidas.SetTextValue(PostoCombustivelBusiness.GetTotalSaida(em, empresa, produto, dataInicial, dataInicial));
                    txtLmcPerca.SetTextValue(PostoCombustivelBusiness.GetTotalPerca(em, empresa, produto, dataInicial, dataInicial));
                    txtLmcGanho.SetTextValue(PostoCombustivelBusiness.GetTotalGanho(em, empresa, produto, dataInicial, dataInicial));
                }
            }
            catch
            {
                // Dizemos ao sonar que intencionalmente o bloco catch está vazio
            }
        }

        /// <summary>
        /// Opens its own entity manager for the entry-tab copy of the day totals.
        /// </summary>
        private void LoadLmcEntradasInfos()
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                LoadLmcEntradasInfos(em);
            }
        }

        /// <summary>
        /// Computes the same seven single-day totals as LoadLmcInfos for the selected LMC row, but
        /// writes them to the txtLmcEntradas fields. It also skips an empty selection and swallows
        /// errors.
        /// </summary>
        private void LoadLmcEntradasInfos(IEntityManager em)
        {
            try
            {
                String primaryKey = gridLmc.GetSelectedId();

                if (!StringUtils.IsEmpty(primaryKey))
                {
                    PostoCombustivelLmcVO lmc = new PostoCombustivelLmcVO();
                    lmc.SetPrimaryKey(primaryKey);

                    EmpresaVO empresa = lmc.Empresa;
                    ProdutoVO produto = lmc.Produto;
                    DateTime dataInicial = lmc.DataInclusao;

                    txtLmcEntradasAbertura.SetTextValue(PostoCombustivelBusiness.GetTotalEstoqueAbertura(em, empresa, produto, dataInicial, dataInicial));
                    txtLmcEntradasEscritural.SetTextValue(PostoCombustivelBusiness.GetTotalEstoqueEscritural(em, empresa, produto, dataInicial, dataInicial));
                    txtLmcEntradasFechamento.SetTextValue(PostoCombustivelBusiness.GetTotalEstoqueFechamento(em, empresa, produto, dataInicial, dataInicial));
                    txtLmcEntradasEntradas.SetTextValue(PostoCombustivelBusiness.GetTotalEntrada(em, empresa, produto, dataInicial, dataInicial));
                    txtLmcEntradasSaidas.SetTextValue(PostoCombustivelBusiness.GetTotalSaida(em, empresa, produto, dataInicial, dataInicial));
                    txtLmcEntradasPerca.SetTextValue(PostoCombustivelBusiness.GetTotalPerca(em, empresa, produto, dataInicial, dataInicial));
                    txtLmcEntradasGanho.SetTextValue(PostoCombustivelBusiness.GetTotalGanho(em, empresa, produto, dataInicial, dataInicial));
                }
            }
            catch
            {
                // Dizemos ao sonar que intencionalmente o bloco catch está vazio
            }
        }

        /// <summary>
        /// Checks the search filter and returns it as a tuple. Each failure focuses the offending
        /// control and throws a user-facing message, so every caller stops at the first problem.
        /// </summary>
        private (EmpresaVO empresa, ProdutoVO produto, DateTime dataInicial, DateTime dataFinal) ValidateLmcInfos()
        {
            // The company always comes from the logged-in session and is never chosen on the form.
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);
            // Only the product's keys are read, which is enough for filtering and for the business
            // totals.
            ProdutoVO produto = txtProduto.GetEntityOnlyWithKeys<ProdutoVO>();

            if (produto == null)
            {
                txtProduto.Focus();
                throw new Exception("É necessário selecionar um produto.");
            }

            if (txtDataInicial.IsEmpty)
            {
                txtDataInicial.Focus();
                throw new Exception("A data inicial não pode estar vazia.");
            }

            if (txtDataFinal.IsEmpty)
            {
                txtDataFinal.Focus();
                throw new Exception("A data final não pode estar vazia.");
            }

            // Both dates are read only after the emptiness checks above, so a missing date is
            // reported before any conversion.
            DateTime dataInicial = txtDataInicial.GetDateTime().ToDateTime();
            DateTime dataFinal = txtDataFinal.GetDateTime().ToDateTime();

            // Month and year must both match. Day 5 and day 28 of one month pass, while day 28 of
            // one month and day 2 of the next fail, as do the same month in two different years.
            if (dataInicial.Month != dataFinal.Month || dataInicial.Year != dataFinal.Year)
            {
                txtDataInicial.Focus();
                throw new Exception("O período deve ser do mesmo mês.");
            }

            return (empresa, produto, dataInicial, dataFinal);
        }

        /// <summary>
        /// Selecting a tank row enables the nozzle panel, stores the tank's LMC key and shows that
        /// tank's nozzles for the same company, product and day. ValidateLmcInfos runs first, so an
        /// incomplete search filter stops the drill-down.
        /// </summary>
        private void gridTanque_CellDblClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                (EmpresaVO empresa, ProdutoVO produto, DateTime dataInicial, DateTime dataFinal) = ValidateLmcInfos();

                EnablePanelsOnTanqueSelect(true);

                String primaryKey = gridTanque.GetSelectedId();
                // This key is the parent used by btnConfirmarBico_Click and the tank filter used
                // by gridBico_PrepareGridFilters.
                hiddenLmcTanquePrimaryKey.Value = primaryKey;

                // Switches to the nozzle tab so the user sees the result of the double-click.
                tabPanel.SetActiveTab(pnlBico);

                PostoCombustivelLmcBicoVO postoCombustivelLmcBico = new PostoCombustivelLmcBicoVO();
                PostoCombustivelLmcTanqueVO tanque = new PostoCombustivelLmcTanqueVO();
                tanque.SetPrimaryKey(primaryKey);

                // Old filters are removed first; otherwise a filter for the previously selected
                // tank would also apply.
                gridBico.ClearPreFilters();

                // The filter values are read from the tank row keyed by primaryKey: its LMC's
                // company, its tank, its LMC's product and its LMC's day.
                gridBico.AddPreFilter(() => postoCombustivelLmcBico.PostoCombustivelLmcTanque.PostoCombustivelLmc.Empresa.Id, tanque.PostoCombustivelLmc.Empresa.Id, true);
                gridBico.AddPreFilter(() => postoCombustivelLmcBico.PostoCombustivelLmcTanque.Tanque.Id, tanque.Tanque.Id, true);
                gridBico.AddPreFilter(() => postoCombustivelLmcBico.PostoCombustivelLmcTanque.PostoCombustivelLmc.Produto.Id, tanque.PostoCombustivelLmc.Produto.Id, true);
                gridBico.AddPreFilter(() => postoCombustivelLmcBico.PostoCombustivelLmcTanque.PostoCombustivelLmc.DataInclusao, tanque.PostoCombustivelLmc.DataInclusao, true);

                gridBico.ReloadSync();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Selecting an LMC day enables the day panels, stores its key in hiddenLmcPrimaryKey and
        /// reloads the tank, abastecimento and entry grids with that day's filters. It also
        /// refreshes both copies of the day totals.
        /// </summary>
        private void gridLmc_CellDblClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                (EmpresaVO empresa, ProdutoVO produto, DateTime dataInicial, DateTime dataFinal) = ValidateLmcInfos();

                EnablePanelsOnLmcSelect(true);

                String primaryKey = gridLmc.GetSelectedId();
                // New tank rows saved from windowTanque use this key as their parent LMC.
                hiddenLmcPrimaryKey.Value = primaryKey;

                tabPanel.SetActiveTab(pnlTanque);

                AbastecimentoVO abastecimento = new AbastecimentoVO();
                PostoCombustivelDistribuicaoLancamentoVW postoCombustivelDistribuicaoLancamento = new PostoCombustivelDistribuicaoLancamentoVW();
                PostoCombustivelLmcTanqueVO postoCombustivelLmcTanque = new PostoCombustivelLmcTanqueVO();

                PostoCombustivelLmcVO lmc = new PostoCombustivelLmcVO();
                lmc.SetPrimaryKey(primaryKey);

                // Each grid's filters are cleared before the new ones are added, so filters from
                // an earlier day do not remain.
                gridTanque.ClearPreFilters();

                // Tanks are matched by the LMC's company, product and DataInclusao.
                gridTanque.AddPreFilter(() => postoCombustivelLmcTanque.PostoCombustivelLmc.Empresa.Id, lmc.Empresa.Id, true);
                gridTanque.AddPreFilter(() => postoCombustivelLmcTanque.PostoCombustivelLmc.Produto.Id, lmc.Produto.Id, true);
                gridTanque.AddPreFilter(() => postoCombustivelLmcTanque.PostoCombustivelLmc.DataInclusao, lmc.DataInclusao, true);

                gridTanque.ReloadSync();


                gridAbastecimentos.ClearPreFilters();

                // Abastecimento records are matched by company, by the product of their
                // atendimento item's packaging, and by DataHora compared with the LMC's
                // DataInclusao.
                gridAbastecimentos.AddPreFilter(() => abastecimento.Empresa.Id, lmc.Empresa.Id, true);
                gridAbastecimentos.AddPreFilter(() => abastecimento.AtendimentoItem.ProdutoEmbalagem.Produto.Id, lmc.Produto.Id, true);
                gridAbastecimentos.AddPreFilter(() => abastecimento.DataHora, lmc.DataInclusao, true);

                gridAbastecimentos.ReloadSync();

                // Refreshes the totals on the main LMC tab for the newly selected day.
                LoadLmcInfos();


                gridEntradas.ClearPreFilters();

                // Entry lines are matched through their supplier invoice: the invoice's company,
                // the packaging's product and the invoice's DataLancamento against the LMC day.
                gridEntradas.AddPreFilter(() => postoCombustivelDistribuicaoLancamento.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, lmc.Empresa.Id, true);
                gridEntradas.AddPreFilter(() => postoCombustivelDistribuicaoLancamento.NotaFiscalFornecedorItem.ProdutoEmbalagem.Produto.Id, lmc.Produto.Id, true);
                gridEntradas.AddPreFilter(() => postoCombustivelDistribuicaoLancamento.NotaFiscalFornecedorItem.NotaFiscalFornecedor.DataLancamento, lmc.DataInclusao, true);

                gridEntradas.ReloadSync();

                // Loads the entry tab's copy of the day totals.
                LoadLmcEntradasInfos();

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Runs ValidateLmcInfos before the LMC grid applies its pagination config, so an
        /// incomplete or cross-month filter raises its message. The config is returned unchanged.
        /// </summary>
        private PaginationConfig gridLmc_BeforeSetPaginationConfig(PaginationConfig arg)
        {
            try
            {
                ValidateLmcInfos();

                return arg;
            }
            catch
            {
                // The exception is rethrown with its original stack, so the grid's caller receives
                // the validation message.
                throw;
            }
        }

        #region Grid Methods
        /// <summary>
        /// Rebuilds the LMC grid filters from the search fields each time the grid prepares its
        /// filters.
        /// </summary>
        private void gridLmc_PrepareGridFilters()
        {
            PostoCombustivelLmcVW entityInstance = new PostoCombustivelLmcVW();

            gridLmc.ClearPreFilters();

            // The product field decides the branch; the dates are then read without checking them
            // again here.
            if (!WebControlUtils.IsControlEmpty(txtProduto))
            {
                EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);
                ProdutoVO produto = txtProduto.GetEntityOnlyWithKeys<ProdutoVO>();
                DateTime dataInicial = txtDataInicial.GetDateTime().ToDateTime();
                DateTime dataFinal = txtDataFinal.GetDateTime().ToDateTime();

                // With a product chosen, rows must match the logged-in company and that product,
                // with DataInclusao between the two dates inclusive at both ends.
                gridLmc.AddPreFilter(() => entityInstance.Empresa.Id, empresa.Id, true);
                gridLmc.AddPreFilter(() => entityInstance.Produto.Id, produto.Id, true);
                gridLmc.AddPreFilter(() => entityInstance.DataInclusao >= dataInicial);
                gridLmc.AddPreFilter(() => entityInstance.DataInclusao <= dataFinal);
            }
            else
            {
                // Without a product, the only filter is company id -1, so the grid is limited to
                // that id instead of returning every row.
                gridLmc.AddPreFilter(() => entityInstance.Empresa.Id, -1, true);
            }
        }

        /// <summary>
        /// Configures the LMC grid: no auto load, no pagination, hidden footer and ordering by
        /// DataInclusao, plus one column per stock figure.
        /// </summary>
        private void gridLmc_FrmLoad(ConsultaEventArgs args)
        {
            PostoCombustivelLmcVW entityInstance = new PostoCombustivelLmcVW();

            // With AutoLoad off, rows appear only after an explicit reload, such as a search or a
            // recalculation.
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(
                                                ()=> entityInstance.DataInclusao);
             args.GridPanel.FooterToolBar.Visible = false;

            // The date column uses DateRenderer. The stock columns are right-aligned and use
            // DecimalFlexRenderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataInclusao, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Data",
                Width = 100,
                Renderer = new DateRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.EstoqueAbertura, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Est. Abertura",
                Width = 150,
                Alignment = Alignment.Right,
                Renderer = new DecimalFlexRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Entrada, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Vol. Entrada",
                Width = 150,
                Alignment = Alignment.Right,
                Renderer = new DecimalFlexRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Saida, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Vol. Saída",
                Width = 150,
                Alignment = Alignment.Right,
                Renderer = new DecimalFlexRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.EstoqueEscritural, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Est. Escritural",
                Width = 150,
                Alignment = Alignment.Right,
                Renderer = new DecimalFlexRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.EstoqueFechamento, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Est. Fechamento",
                Width = 150,
                Alignment = Alignment.Right,
                Renderer = new DecimalFlexRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Perca, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Perca",
                Width = 150,
                Alignment = Alignment.Right,
                Renderer = new DecimalFlexRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Ganho, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Ganho",
                Width = 150,
                Alignment = Alignment.Right,
                Renderer = new DecimalFlexRenderer()
            });
        }

        /// <summary>
        /// Rebuilds the tank grid filters from the row selected in the LMC grid, matching by
        /// product, day and company.
        /// </summary>
        private void gridTanque_PrepareGridFilters()
        {
            PostoCombustivelLmcTanqueVO entityInstance = new PostoCombustivelLmcTanqueVO();

            String primaryKey = gridLmc.GetSelectedId();
            // With no LMC row selected, the filters are not cleared, so whatever filters the grid
            // already had stay in place.
            if (!StringUtils.IsEmpty(primaryKey))
            {
                PostoCombustivelLmcVO lmcAtual = new PostoCombustivelLmcVO();
                lmcAtual.SetPrimaryKey(primaryKey);

                gridTanque.ClearPreFilters();

                gridTanque.AddPreFilter(() => entityInstance.PostoCombustivelLmc.Produto.Id, lmcAtual.Produto.Id, true);
                gridTanque.AddPreFilter(() => entityInstance.PostoCombustivelLmc.DataInclusao, lmcAtual.DataInclusao, true);
                gridTanque.AddPreFilter(() => entityInstance.PostoCombustivelLmc.Empresa.Id, lmcAtual.Empresa.Id, true);
            }
        }

        /// <summary>
        /// Configures the tank grid: no auto load or pagination, ordering by tank Id, and code and
        /// description columns followed by the stock figures.
        /// </summary>
        private void gridTanque_FrmLoad(ConsultaEventArgs args)
        {
            PostoCombustivelLmcTanqueVO entityInstance = new PostoCombustivelLmcTanqueVO();

            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(
                                                () => entityInstance.Tanque.Id);
            args.GridPanel.FooterToolBar.Visible = false;

            // The code column shows the tank's Id, so the same tank can be recognised across days.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Tanque.Id, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Código",
                Width = 80,
                Alignment = Alignment.Right
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Tanque.Descricao, new ColumnMetaData() { Sortable = true, Header = "Tanque", Width = 200, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.EstoqueAbertura, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Est. Abertura",
                Width = 150,
                Alignment = Alignment.Right,
                Renderer = new DecimalFlexRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Entrada, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Vol. Entrada",
                Width = 150,
                Alignment = Alignment.Right,
                Renderer = new DecimalFlexRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Saida, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Vol. Saída",
                Width = 150,
                Alignment = Alignment.Right,
                Renderer = new DecimalFlexRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.EstoqueEscritural, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Est. Escritural",
                Width = 150,
                Alignment = Alignment.Right,
                Renderer = new DecimalFlexRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.EstoqueFechamento, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Est. Fechamento",
                Width = 150,
                Alignment = Alignment.Right,
                Renderer = new DecimalFlexRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Perca, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Perca",
                Width = 150,
                Alignment = Alignment.Right,
                Renderer = new DecimalFlexRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Ganho, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Ganho",
                Width = 150,
                Alignment = Alignment.Right,
                Renderer = new DecimalFlexRenderer()
            });
        }

        /// <summary>
        /// Narrows the nozzle grid to the selected day and, when one was double-clicked, to the
        /// selected tank.
        /// </summary>
        private void gridBico_PrepareGridFilters()
        {
            // This instance is a template for the filter lambdas, and no data is read from it.
            PostoCombustivelLmcBicoVO postoCombustivelLmcBico = new PostoCombustivelLmcBicoVO();

            // Nothing is cleared or added when no LMC row is selected, so earlier filters stay in
            // effect.
            String primaryKey = gridLmc.GetSelectedId();
            if (!StringUtils.IsEmpty(primaryKey))
            {
                PostoCombustivelLmcVO lmcAtual = new PostoCombustivelLmcVO();
                lmcAtual.SetPrimaryKey(primaryKey);

                gridBico.ClearPreFilters();

                gridBico.AddPreFilter(() => postoCombustivelLmcBico.PostoCombustivelLmcTanque.PostoCombustivelLmc.Empresa.Id, lmcAtual.Empresa.Id, true);
                gridBico.AddPreFilter(() => postoCombustivelLmcBico.PostoCombustivelLmcTanque.PostoCombustivelLmc.Produto.Id, lmcAtual.Produto.Id, true);
                gridBico.AddPreFilter(() => postoCombustivelLmcBico.PostoCombustivelLmcTanque.PostoCombustivelLmc.DataInclusao, lmcAtual.DataInclusao, true);

                // The tank filter is added only while a tank key is stored; after a tank delete
                // clears that key, the grid shows the day's nozzles for every tank.
                String tanquePrimaryKey = FormaterUtils.FormatString(hiddenLmcTanquePrimaryKey.StatelessValue);
                if (!StringUtils.IsEmpty(tanquePrimaryKey))
                {
                    PostoCombustivelLmcTanqueVO tanque = new PostoCombustivelLmcTanqueVO();
                    tanque.SetPrimaryKey(tanquePrimaryKey);
                    gridBico.AddPreFilter(() => postoCombustivelLmcBico.PostoCombustivelLmcTanque.Tanque.Id, tanque.Tanque.Id, true);
                }
            }
        }

        /// <summary>
        /// Configures the nozzle grid: no auto load or pagination, and ordering by the Bico
        /// association. It has identification columns, reading columns and the optional
        /// intervention fields.
        /// </summary>
        private void gridBico_FrmLoad(ConsultaEventArgs args)
        {
            PostoCombustivelLmcBicoVO entityInstance = new PostoCombustivelLmcBicoVO();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Visible = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Bico);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Bico.Id, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Código",
                Width = 80,
                Alignment = Alignment.Right
            });
            // Bico.Bico is shown under the Automação header next to the nozzle's Id and
            // description.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Bico.Bico, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Automação",
                Width = 80
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Bico.Descricao, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Descrição",
                Width = 120,
                Renderer = new TextRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.LeituraAbertura, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Leit. Abertura",
                Width = 120,
                Alignment = Alignment.Right,
                Renderer = new DecimalFlexRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.LeituraFechamento, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Leit. Fechamento",
                Width = 120,
                Alignment = Alignment.Right,
                Renderer = new DecimalFlexRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Afericao, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Aferição",
                Width = 100,
                Alignment = Alignment.Right,
                Renderer = new DecimalFlexRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Venda, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Venda",
                Width = 100,
                Alignment = Alignment.Right,
                Renderer = new DecimalFlexRenderer()
            });
            // The intervention columns come from the optional fields, which are saved as null when
            // left empty.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NumeroIntervencao, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Nr. Intervenção",
                Width = 120,
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Motivo, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Motivo",
                Width = 250,
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Interventor, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Nome Interventor",
                Width = 250,
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Cnpj, new ColumnMetaData()
            {
                Sortable = true,
                Header = "CNPJ Responsável",
                Width = 120,
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Cpf, new ColumnMetaData()
            {
                Sortable = true,
                Header = "CPF Responsável",
                Width = 120,
            });
        }

        /// <summary>
        /// Rebuilds the abastecimento grid filters from the selected LMC row. With no selection the
        /// existing filters stay as they were.
        /// </summary>
        private void gridAbastecimentos_PrepareGridFilters()
        {
            AbastecimentoVO abastecimento = new AbastecimentoVO();

            String primaryKey = gridLmc.GetSelectedId();
            if (!StringUtils.IsEmpty(primaryKey))
            {
                PostoCombustivelLmcVO lmcAtual = new PostoCombustivelLmcVO();
                lmcAtual.SetPrimaryKey(primaryKey);

                gridAbastecimentos.ClearPreFilters();

                // Company, product through the atendimento item's packaging, and DataHora against
                // the LMC's DataInclusao.
                gridAbastecimentos.AddPreFilter(() => abastecimento.Empresa.Id, lmcAtual.Empresa.Id, true);
                gridAbastecimentos.AddPreFilter(() => abastecimento.AtendimentoItem.ProdutoEmbalagem.Produto.Id, lmcAtual.Produto.Id, true);
                gridAbastecimentos.AddPreFilter(() => abastecimento.DataHora, lmcAtual.DataInclusao, true);
            }
        }

        /// <summary>
        /// Configures the abastecimento grid: ordered by nozzle Id and then DataHora, with no auto
        /// load, pagination or footer.
        /// </summary>
        private void gridAbastecimentos_FrmLoad(ConsultaEventArgs args)
        {
            AbastecimentoVO entityInstance = new AbastecimentoVO();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Visible = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(
                                                () => entityInstance.Bico.Id,
                                                () => entityInstance.DataHora);

            // The columns show the record, nozzle and packaging identifiers, the price and volume
            // figures, Encerrante, the enum state and the date and time.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData() { Width = 100, Header = "Codigo", Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Bico.Id, new ColumnMetaData() { Width = 80, Header = "Bico", Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.AtendimentoItem.ProdutoEmbalagem.Id, new ColumnMetaData() { Width = 100, Header = "Embalagem" });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.AtendimentoItem.ProdutoEmbalagem.Descricao, new ColumnMetaData() { Width = 250, Header = "Descrição" });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoUnitario, new ColumnMetaData() { Width = 100, Header = "Preço Unit.", Renderer = new DecimalFlexRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.VolumeTotal, new ColumnMetaData() { Width = 100, Header = "Volume", Renderer = new DecimalFlexRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Encerrante, new ColumnMetaData() { Width = 100, Header = "Encerrante", Renderer = new DecimalFlexRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoTotal, new ColumnMetaData() { Width = 100, Header = "Preço Total", Renderer = new DecimalFlexRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new ColumnMetaData() { Width = 100, Header = "Estado", Renderer = new EnumRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataHora, new ColumnMetaData() { Width = 150, Header = "Data", Renderer = new DateTimeRenderer() });
        }

        /// <summary>
        /// Rebuilds the entry grid filters from the selected LMC row. With no selection the
        /// existing filters stay as they were.
        /// </summary>
        private void gridEntradas_PrepareGridFilters()
        {
            PostoCombustivelDistribuicaoLancamentoVW postoCombustivelDistribuicaoLancamento = new PostoCombustivelDistribuicaoLancamentoVW();

            String primaryKey = gridLmc.GetSelectedId();
            if (!StringUtils.IsEmpty(primaryKey))
            {
                PostoCombustivelLmcVO lmcAtual = new PostoCombustivelLmcVO();
                lmcAtual.SetPrimaryKey(primaryKey);

                gridEntradas.ClearPreFilters();

                // Company and DataLancamento come from the supplier invoice, and the product from
                // the invoice item's packaging.
                gridEntradas.AddPreFilter(() => postoCombustivelDistribuicaoLancamento.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, lmcAtual.Empresa.Id, true);
                gridEntradas.AddPreFilter(() => postoCombustivelDistribuicaoLancamento.NotaFiscalFornecedorItem.ProdutoEmbalagem.Produto.Id, lmcAtual.Produto.Id, true);
                gridEntradas.AddPreFilter(() => postoCombustivelDistribuicaoLancamento.NotaFiscalFornecedorItem.NotaFiscalFornecedor.DataLancamento, lmcAtual.DataInclusao, true);
            }
        }

        /// <summary>
        /// Configures the entry grid, ordered by the invoice's DataLancamento, with no auto load,
        /// pagination or footer.
        /// </summary>
        private void gridEntradas_FrmLoad(ConsultaEventArgs args)
        {
            PostoCombustivelDistribuicaoLancamentoVW entityInstance = new PostoCombustivelDistribuicaoLancamentoVW();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Visible = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(
                                                () => entityInstance.NotaFiscalFornecedorItem.NotaFiscalFornecedor.DataLancamento);

            // Each row shows the receiving tank and quantity, then the unit, the supplier, the
            // invoice dates, model, series and number, the net unit price and the invoice key.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PostoCombustivelTanque.Id, new ColumnMetaData() { Width = 100, Header = "Tanque", Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new ColumnMetaData() { Width = 100, Header = "Volume", Renderer = new DecimalFlexRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedorItem.ProdutoEmbalagem.ProdutoUnidade.Sigla, new ColumnMetaData() { Width = 60, Header = "UN" });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, new ColumnMetaData() { Width = 80, Header = "Pessoa" });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.NomeRazao, new ColumnMetaData() { Width = 150, Header = "Nome/Razão" });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedorItem.NotaFiscalFornecedor.DataEmissao, new ColumnMetaData() { Width = 90, Header = "Emissão", Renderer = new DateRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedorItem.NotaFiscalFornecedor.DataLancamento, new ColumnMetaData() { Width = 90, Header = "Lançamento", Renderer = new DateRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, new ColumnMetaData() { Width = 70, Header = "Modelo" });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, new ColumnMetaData() { Width = 70, Header = "Série" });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, new ColumnMetaData() { Width = 80, Header = "Número" });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedorItem.ValorUnitarioLiquido, new ColumnMetaData() { Width = 100, Header = "Preço Liq.", Renderer = new DecimalFlexRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Chave, new ColumnMetaData() { Width = 300, Header = "Chave" });
        }
        #endregion
    }
}
