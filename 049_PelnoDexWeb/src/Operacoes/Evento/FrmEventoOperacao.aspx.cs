/*
 * Runs the page that creates and edits an event, its ticket lots and its tickets. Page_Load copies
 * the encrypted event key from the query string into HiddenEvento, then sets up the three lookup
 * fields and the two grids on every request. On the first request it either loads the event or
 * hides the lot and ticket actions until btnIncluirEvento_Click has created one inside a
 * transaction. Each later handler rebuilds the event from HiddenEvento, so that hidden value is
 * the state shared across requests. Lots are added or edited through windowLote and tickets are
 * issued in batches through windowIngresso; selected tickets are cancelled, or printed once,
 * through yes/no boxes that call the DirectMethod handlers.
 */
using Veltatec.Base.Utils;
using Veltatec.Business.Operacoes.Evento;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Evento;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Web.Operacoes.Evento
{
	public partial class FrmEventoOperacao : WPGenerica
	{
		/// <summary>
		/// Handles for the page's controls. windowLote, windowIngresso and windowImpressao each
		/// hold the inputs that their own confirm handler reads.
		/// </summary>
		protected Ext.Net.Viewport Viewport1;
		protected PelnoDex.Web.UI.Entity.Controls.PWindow windowLote;
		protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel12;
		protected Ext.Net.Toolbar WindowToolbar;
		protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarLote;
		protected PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarLote;
		protected Ext.Net.ColumnLayout ColumnLayout3;
		protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel13;
		/// <summary>
		/// Encrypted key of the lot open in windowLote. btnEditarLote_Click fills it, and
		/// btnConfirmarLote_Click treats a non-empty value as an edit of that lot and an empty one
		/// as a new lot. ExcluirLote clears it.
		/// </summary>
		protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLotePrimaryKey;
		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtLoteDescricao;
		protected Ext.Net.CompositeField CompositeField4;
		protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtIngressoTipo;
		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtIngressoTipoDescricao;
		protected PelnoDex.Web.UI.Entity.Controls.PDateBox txtLoteDataLimite;
		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtLoteQuantidade;
		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtLoteValor;
		protected PelnoDex.Web.UI.Entity.Controls.PWindow windowIngresso;
		protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel5;
		protected Ext.Net.Toolbar Toolbar3;
		protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarIngresso;
		protected PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarAcaoIngresso;
		protected Ext.Net.ColumnLayout ColumnLayout2;
		protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel8;
		protected Ext.Net.CompositeField CompositeField2;
		protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtIngressoLote;
		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtIngressoLoteDescricao;
		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtIngressoQuantidade;
		protected PelnoDex.Web.UI.Entity.Controls.PWindow windowImpressao;
		protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel9;
		protected Ext.Net.Toolbar Toolbar2;
		protected PelnoDex.Web.UI.Entity.Controls.PButton btnIngressoImprimir;
		protected PelnoDex.Web.UI.Entity.Controls.PButton btnIngressoImprimirCancelar;
		protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkPrevia;
		protected Ext.Net.ColumnLayout ColumnLayout4;
		protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel10;
		protected Ext.Net.CompositeField CompositeField3;
		protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtImpressora;
		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtImpressoraDescricao;
		protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
		protected Ext.Net.Toolbar Toolbar1;
		protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
		protected PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
		protected Ext.Net.ColumnLayout ColumnLayout1;
		protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;
		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
		protected Ext.Net.CompositeField CompositeField15;
		protected PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataInicio;
		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtHoraInicio;
		protected Ext.Net.CompositeField CompositeField1;
		protected PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataFim;
		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtHoraFim;
		/// <summary>
		/// Encrypted key of the current event and the only event state kept between requests; every
		/// handler that touches lots, tickets or the event header rebuilds an EventoVO from it.
		/// </summary>
		protected PelnoDex.Web.UI.Entity.Controls.PHidden HiddenEvento;
		protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenEmpresa;
		protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;
		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtLocalizacao;
		protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel6;
		protected PelnoDex.Web.UI.Entity.Controls.PButton btnIncluirEvento;
		protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
		protected Ext.Net.TabPanel tabPanel;
		protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlLotes;
		protected PelnoDex.Web.UI.Entity.Controls.PHidden gridLotesHiddenPreFilters;
		protected Ext.Net.BorderLayout BorderLayout1;
		protected PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridLotes;
		protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel16;
		protected Ext.Net.Toolbar toolBarLotes;
		protected PelnoDex.Web.UI.Entity.Controls.PButton btnAcoesLotes;
		protected Ext.Net.Menu menuAcoes;
		protected PelnoDex.Web.UI.Entity.Controls.PMenuItem btnIncluirLote;
		protected PelnoDex.Web.UI.Entity.Controls.PMenuItem btnEditarLote;
		protected PelnoDex.Web.UI.Entity.Controls.PMenuItem btnExcluirLote;
		protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlIngressos;
		protected PelnoDex.Web.UI.Entity.Controls.PHidden gridIngressosHiddenPreFilters;
		protected Ext.Net.BorderLayout BorderLayout2;
		protected PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridIngressos;
		protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel7;
		protected Ext.Net.Toolbar toolBarIngressos;
		protected PelnoDex.Web.UI.Entity.Controls.PButton btnAcoesIngressos;
		protected Ext.Net.Menu menu1;
		protected PelnoDex.Web.UI.Entity.Controls.PMenuItem btnIncluirIngresso;
		protected PelnoDex.Web.UI.Entity.Controls.PMenuItem btnImprimirIngresso;
		protected PelnoDex.Web.UI.Entity.Controls.PMenuItem btnCancelarIngresso;

        /// <summary>
        /// Within a request this holds one of three things: the key-only instance built in
        /// Page_Load, the entity read by LoadEvento, or the new event saved by
        /// btnIncluirEvento_Click.
        /// </summary>
        protected PelnoDex.Domain.Entities.Operacao.Evento.EventoVO Evento { get; set; }
		/// <summary>
		/// Mapped from the integer OperacaoTipo query value; Detalhar makes the first load
		/// read-only.
		/// </summary>
		protected OperacaoTipoEnum OperacaoTipo { get; set; }
		protected string TabId { get; set; }

		/// <summary>
		/// Runs on every request, including direct events, so the lookup setup and the handler
		/// wiring below must be repeated each time for those events to be dispatched; only the
		/// block under !IsPostBack is first-load work.
		/// </summary>
		protected override void Page_Load(object sender, System.EventArgs e)
		{
			base.Page_Load(sender, e);

			TabId = Request.QueryString["TabId"];
			// The query key only overwrites HiddenEvento when it is present, so on requests
			// without it the value already held by the hidden field stands.
			if (Request.QueryString["PrimaryKey"] != null)
				HiddenEvento.StatelessValue = Request.QueryString["PrimaryKey"];

            // An empty key leaves Evento null, which also skips the lot lookup's event filter
            // further down.
            if (!FormaterUtils.FormatString(HiddenEvento.StatelessValue).IsEmpty())
            {
                // Only the key is set and no fields are read; that is enough for the lot lookup
                // filter below, which needs just Evento.Id.
                Evento = new PelnoDex.Domain.Entities.Operacao.Evento.EventoVO();
                Evento.SetPrimaryKey(FormaterUtils.FormatString(HiddenEvento.StatelessValue).Decrypt());
            }
            OperacaoTipo = ConvertibleUtils.ToInteger(Request.QueryString["OperacaoTipo"]).GetEnumByValue<OperacaoTipoEnum>();

            // Printer lookup for the print window. It shows Id and Descricao, writes the
            // description into txtImpressoraDescricao, and opens the printer registry page from
            // its trigger or from a special key.
            PelnoDex.Domain.Entities.Cadastro.Atendimento.ImpressoraComandaVO impressora = new PelnoDex.Domain.Entities.Cadastro.Atendimento.ImpressoraComandaVO();
            txtImpressora.SetDataColumn(() => impressora);
            txtImpressora.ExpressionList = ExpressionList.New
            (
                () => impressora.Id,
                () => impressora.Descricao
            );
            txtImpressora.DefaultTextControl = txtImpressoraDescricao;
            txtImpressora.ConsultaUrl = "~/Cadastros/Atendimento/FrmCad_ImpressoraComanda.aspx";
            txtImpressora.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtImpressora.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Ticket type lookup used in the lot window, wired the same way as the printer lookup.
            PelnoDex.Domain.Entities.Cadastro.Evento.EventoIngressoTipoVO ingressoTipo = new PelnoDex.Domain.Entities.Cadastro.Evento.EventoIngressoTipoVO();
            txtIngressoTipo.SetDataColumn(() => ingressoTipo);
            txtIngressoTipo.ExpressionList = ExpressionList.New
            (
                () => ingressoTipo.Id,
                () => ingressoTipo.Descricao
            );
            txtIngressoTipo.DefaultTextControl = txtIngressoTipoDescricao;
            txtIngressoTipo.ConsultaUrl = "~/Cadastros/Evento/FrmCad_EventoIngressoTipo.aspx";
            txtIngressoTipo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtIngressoTipo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // After the last input of each window, focus jumps straight to that window's confirm
            // button; the same is done for the ticket quantity and the printer field below.
            txtLoteValor.NextComponentFocus = btnConfirmarLote;
            
            // Lot lookup for the ticket window. When an event is known, the pre-filter on
            // Evento.Id limits the choice to that event's lots.
            PelnoDex.Domain.Entities.Operacao.Evento.EventoLoteVW eventoLote = new PelnoDex.Domain.Entities.Operacao.Evento.EventoLoteVW();
            txtIngressoLote.SetDataColumn(() => eventoLote);
            txtIngressoLote.ExpressionList = ExpressionList.New
            (
                () => eventoLote.Id,
                () => eventoLote.Descricao
            );
            txtIngressoLote.DefaultTextControl = txtIngressoLoteDescricao;
            txtIngressoLote.ConsultaUrl = "~/Consultas/Evento/FrmConsulta_EventoLote.aspx";
            txtIngressoLote.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtIngressoLote.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            if (Evento != null)
                txtIngressoLote.AddPreFilter(() => eventoLote.Evento.Id, Evento.Id, false);
            txtIngressoQuantidade.NextComponentFocus = btnConfirmarIngresso;

            txtImpressora.NextComponentFocus = btnIngressoImprimir;

            btnIncluirEvento.DirectClick += btnIncluirEvento_Click;

            // ConfigureGrids wires the buttons. Each grid then gets a column-setup hook
            // (PrepareGrid), an event-filter hook (PrepareGridFilters) and its own hidden field
            // for pre-filters.
            this.ConfigureGrids();
            this.gridLotes.PrepareGrid += this.GridLotesFrmLoad;
            this.gridLotes.HiddenPreFilters = this.gridLotesHiddenPreFilters;
            this.gridLotes.PrepareGridFilters += this.GridLotesPrepareGridFilters;
            this.gridIngressos.PrepareGrid += this.GridIngressosFrmLoad;
            this.gridIngressos.HiddenPreFilters = this.gridIngressosHiddenPreFilters;
            this.gridIngressos.PrepareGridFilters += this.GridIngressosPrepareGridFilters;

			// First load only. With an event key, the event is loaded, locked if it is only being
			// viewed, and cannot be created again. Without a key, everything is locked until
			// btnIncluirEvento_Click creates the event and unlocks it.
			if (!this.IsPostBack)
            {
                txtDataInicio.Focus();
				if (this.HiddenEvento.StatelessValue != null)
                {
                    this.LoadEvento();
                    if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
                        this.BloquearControles(true);
                    this.btnIncluirEvento.Disabled = true;
                }
                else
                    this.BloquearControles(true);
			}
		}

        #region Personalizados
        /// <summary>
        /// Called once the event exists: creating it again is blocked and saving header changes is
        /// allowed.
        /// </summary>
        private void DisablePrimaryControls()
        {
            btnIncluirEvento.Disabled = true;
            btnConfirmar.Disabled = false;
        }

        /// <summary>
        /// true hides the lot and ticket action buttons, btnConfirmar and both grid toolbars; false
        /// shows them again. DoLayout follows each toolbar change so the panel recomputes its
        /// layout around it.
        /// </summary>
        private void BloquearControles(bool value)
        {
            if (value)
            {
                this.btnAcoesLotes.Hide();
                this.btnAcoesIngressos.Hide();
                this.btnConfirmar.Hide();

                this.toolBarLotes.Hide();
                this.pnlLotes.DoLayout();
                this.toolBarIngressos.Hide();
                this.pnlIngressos.DoLayout();
            }
            else
            {
                this.btnAcoesLotes.Show();
                this.btnAcoesIngressos.Show();
                this.btnConfirmar.Show();

                this.toolBarLotes.Show();
                this.pnlLotes.DoLayout();
                this.toolBarIngressos.Show();
                this.pnlIngressos.DoLayout();
            }
        }

        #region Grids
        /// <summary>
        /// Buttons whose work needs the server use DirectEvents or DirectClick. Close and cancel
        /// buttons use client Listeners that only hide a window or close the tab, with no server
        /// round trip. Delete, cancel and print first show a yes/no box and pass the answer to
        /// ExcluirLote, CancelarIngresso or ImprimirIngresso, each of which returns at once on no.
        /// </summary>
        private void ConfigureGrids()
        {
            this.btnVoltar.Listeners.Click.Handler = ControlUtils.GetDestroyParentControl(string.Empty);
            this.btnIncluirLote.DirectEvents.Click.Event += btnIncluirLote_Click;
            this.btnEditarLote.DirectEvents.Click.Event += btnEditarLote_Click;
            this.btnExcluirLote.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Confirmação", "Deseja realmente excluir este lote?", ExcluirLote, null, Ext.Net.MessageBox.Icon.WARNING);
            this.btnConfirmarLote.DirectClick += btnConfirmarLote_Click;
            this.btnCancelarLote.Listeners.Click.Handler += ExtHelper.Hide(this.windowLote);

            this.btnIncluirIngresso.DirectEvents.Click.Event += this.btnIncluirIngresso_Click;
            this.btnImprimirIngresso.DirectEvents.Click.Event += this.btnImprimirIngresso_Click;
            this.btnCancelarIngresso.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Confirmação", "Deseja realmente cancelar este ingresso?", this.CancelarIngresso, null, Ext.Net.MessageBox.Icon.WARNING);
            // The confirmation text warns that a printed ticket cannot be printed again;
            // ImprimirIngresso enforces this through IsImpresso.
            this.btnIngressoImprimir.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Confirmação", "Ao imprimir um ingresso não será possível reimprimi-lo posteriormente.\nDeseja realmente imprimir este ingresso?", this.ImprimirIngresso, null, Ext.Net.MessageBox.Icon.WARNING);
            this.btnIngressoImprimirCancelar.Listeners.Click.Handler += ExtHelper.Hide(this.windowImpressao);
            this.btnConfirmarIngresso.DirectClick += btnConfirmarIngresso_Click;
            this.btnCancelarAcaoIngresso.Listeners.Click.Handler += ExtHelper.Hide(this.windowIngresso);
        }
        #endregion

        #region GridIngressos
        /// <summary>
        /// Clears the ticket window and defaults the quantity to 1 before showing it, so every
        /// batch starts from a blank lot choice.
        /// </summary>
        private void btnIncluirIngresso_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            ControlUtils.LimpaTodosOsCamposNoContainer(windowIngresso);
            txtIngressoQuantidade.SetTextValue(1);
            windowIngresso.Show();
        }

        /// <summary>
        /// Clears the print window, including the printer choice and the preview box, before
        /// showing it; printing itself happens only in ImprimirIngresso after confirmation.
        /// </summary>
        private void btnImprimirIngresso_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            ControlUtils.LimpaTodosOsCamposNoContainer(windowImpressao);
            windowImpressao.Show();
        }

        /// <summary>
        /// Answer of the print confirmation: the selected ticket (one, neither cancelled nor
        /// printed before) is printed with report 200 on the chosen comanda printer, or shown as a
        /// preview; a printed ticket is marked so, with the user and time, and is not printed
        /// again.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Evento", ShowMask = true)]
        public void ImprimirIngresso(bool result)
        {
            try
            {
                if (!result)
                    return;

                Ext.Net.RowSelectionModel rowSelectionModel = this.gridIngressos.RowSelecionModel;
                // The ticket grid allows multi-selection, yet printing works on exactly one row;
                // no selection or several rows ends with a message and nothing is printed.
                if (rowSelectionModel.SelectedRows.Count != 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar apenas uma linha do grid!");
                    return;
                }

                EventoIngressoVO eventoIngresso = new EventoIngressoVO();
                // Only Id and the two status flags are read, which is all that the checks and the
                // report parameters need.
                eventoIngresso = eventoIngresso.FillEntity(rowSelectionModel.SelectedRecordID, ExpressionList.New(() => eventoIngresso.Id, () => eventoIngresso.IsCancelado, () => eventoIngresso.IsImpresso));
                if (eventoIngresso.IsCancelado)
                    throw new Exception("Não é possível imprimir um ingresso cancelado.");
                if (eventoIngresso.IsImpresso)
                    throw new Exception("Este ingresso já foi impresso.");

                // Both report parameters are strings holding formatted integers: the logged
                // company's Id and the ticket's Id.
                var parameters = new Dictionary<string, PelnoDex.Business.Reports.ParameterItem>();
                parameters.Add("cEmpresa", new PelnoDex.Business.Reports.ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(PageUtils.GetEmpresaLogada(this.Page).Id) });
                parameters.Add("cEventoIngresso", new PelnoDex.Business.Reports.ParameterItem { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(eventoIngresso.Id) });
                var relatorio = PelnoDex.Core.Repository.RelatoriosById[200];

                if (chkPrevia.Checked)
                {
                    // A preview is not a print: the ticket stays printable.
                    PelnoDex.Web.Util.ReportUtils.PrintReportTab(this.Page, null, "Ingresso " + FormaterUtils.FormatInteger(eventoIngresso.Id), relatorio, parameters);
                    return;
                }

                PelnoDex.Domain.Entities.Cadastro.Atendimento.ImpressoraComandaVO impressora = new PelnoDex.Domain.Entities.Cadastro.Atendimento.ImpressoraComandaVO();
                // Caminho is read because it becomes the target printer. With no printer chosen,
                // the method stops before anything is printed or saved.
                impressora = txtImpressora.GetEntity<PelnoDex.Domain.Entities.Cadastro.Atendimento.ImpressoraComandaVO>(ExpressionList.New(() => impressora.Id, () => impressora.Caminho));
                if (impressora == null)
                    throw new Exception("Informe a impressora.");

                // The FastReport report is loaded with the parameters, prepared and sent to the
                // chosen printer with no print dialog; the using block disposes it even when
                // printing throws.
                using (FastReport.Report report = PelnoDex.Business.Utils.ReportBusinessUtils.LoadReport(relatorio, parameters, false))
                {
                    report.PrintSettings.Printer = impressora.Caminho;
                    report.PrintSettings.ShowDialog = false;
                    report.Prepare();
                    report.Print();
                }

                // The ticket is marked printed only after Print returns. If printing throws, the
                // catch shows the message and the ticket stays printable.
                eventoIngresso.IsImpresso = true;
                eventoIngresso.UsuarioImpressao = PageUtils.GetUsuarioLogado(this.Page);
                eventoIngresso.DataHoraImpressao = DateTime.Now;
                // Only the three print fields are listed for the save, matching an entity that was
                // filled with just its Id and flags.
                EntityUtils.SaveSingleOperation(eventoIngresso, () => eventoIngresso.IsImpresso, () => eventoIngresso.UsuarioImpressao, () => eventoIngresso.DataHoraImpressao);
                gridIngressos.ReloadRowSync(eventoIngresso, () => eventoIngresso.IsImpresso);
                windowImpressao.Hide();
                ControlUtils.ShowMessageBox("Ingresso impresso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Answer of the cancel confirmation. The one selected ticket, unless already cancelled, is
        /// marked cancelled with the logged user and the current time. IsImpresso is not read, so
        /// printed tickets can be cancelled as well.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Evento", ShowMask = true)]
        public void CancelarIngresso(bool result)
        {
            try
            {
                if (!result)
                    return;

                Ext.Net.RowSelectionModel rowSelectionModel = this.gridIngressos.RowSelecionModel;
                if (rowSelectionModel.SelectedRows.Count != 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar apenas uma linha do grid!");
                    return;
                }
                PelnoDex.Domain.Entities.Operacao.Evento.EventoIngressoVO eventoIngresso = new PelnoDex.Domain.Entities.Operacao.Evento.EventoIngressoVO();
                // Only Id and IsCancelado are read; cancelling the same ticket a second time ends
                // in the exception below and its message.
                eventoIngresso = eventoIngresso.FillEntity(rowSelectionModel.SelectedRecordID, ExpressionList.New(() => eventoIngresso.Id, () => eventoIngresso.IsCancelado));
                if (eventoIngresso.IsCancelado)
                    throw new Exception("Este ingresso já está cancelado.");
                PelnoDex.Domain.Entities.Cadastro.Seguranca.UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);
                eventoIngresso.IsCancelado = true;
                eventoIngresso.UsuarioCancelado = usuarioLogado;
                eventoIngresso.DataHoraCancelado = DateTime.Now; 
                // Just the three cancellation fields are listed for the save; the grid row is then
                // refreshed so its cancelled cross appears.
                EntityUtils.SaveSingleOperation(eventoIngresso, () => eventoIngresso.IsCancelado, () => eventoIngresso.UsuarioCancelado, () => eventoIngresso.DataHoraCancelado);
                gridIngressos.ReloadRowSync(eventoIngresso, () => eventoIngresso.IsCancelado);
                ControlUtils.ShowMessageBox("Ingresso cancelado.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Issues a batch of tickets for the chosen lot. It checks, in order, the lot, the
        /// quantity, the lot's limit date, the lot's capacity and the event's start date. It then
        /// saves one ticket plus one validation record with a barcode for each unit of the
        /// quantity, all in a single transaction. Any failure rolls back the whole batch, and the
        /// outer catch shows the message.
        /// </summary>
        private void btnConfirmarIngresso_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                PelnoDex.Domain.Entities.Cadastro.Seguranca.UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);

                EventoLoteVW eventoLote = new PelnoDex.Domain.Entities.Operacao.Evento.EventoLoteVW();
                // QuantidadeLancada is read together with the lot because the capacity check below
                // needs the count of tickets already issued.
                eventoLote = txtIngressoLote.GetEntity<EventoLoteVW>(ExpressionList.New(() => eventoLote.Id, () => eventoLote.DataLimite, () => eventoLote.QuantidadeMaxima, () => eventoLote.QuantidadeLancada));
                if (eventoLote == null)
                {
                    txtIngressoLote.Focus();
                    throw new Exception("É necessário selecionar um lote.");
                }
                
                int qtdIngresso = txtIngressoQuantidade.GetIntegerValue();
                // A zero quantity is rejected here; with zero the loop below would save nothing.
                if (qtdIngresso == 0)
                {
                    txtIngressoQuantidade.Focus();
                    throw new Exception("A quantidade deve ser mais que zero.");
                }

                // The lot stays usable through its limit day. With a limit of 15/03 at midnight,
                // on 15/03 Now.Date equals it and passes; on 16/03 the request is rejected.
                if (DateTime.Now.Date > eventoLote.DataLimite)
                {
                    txtIngressoLote.Focus();
                    throw new Exception(string.Format("Data limite [{0:dd/MM/yyyy}] do lote atingida.", eventoLote.DataLimite));
                }

                // Example: with QuantidadeMaxima 100 and QuantidadeLancada 98, asking for 5 gives
                // 103 > 100, so qtd is 2 and the message offers 2 more. With 100 already issued,
                // qtd is 0 and the message says none are left.
                if (eventoLote.QuantidadeLancada + qtdIngresso > eventoLote.QuantidadeMaxima)
                {
                    txtIngressoQuantidade.Focus();
                    int? qtd = eventoLote.QuantidadeMaxima - eventoLote.QuantidadeLancada;
                    if (qtd > 0)
                        throw new Exception(string.Format("Existem apenas mais {0} ingressos disponíveis para este lote.", qtd));
                    else
                        throw new Exception(string.Format("Não existem mais ingressos disponíveis para este lote."));
                }

                // The event is read again from HiddenEvento with only Id and DataInicio. Tickets
                // can be issued up to and including the start day: for an event starting 10/03,
                // issuing on 10/03 passes and on 11/03 is rejected.
                PelnoDex.Domain.Entities.Operacao.Evento.EventoVO evento = new PelnoDex.Domain.Entities.Operacao.Evento.EventoVO();
                evento.SetPrimaryKey(FormaterUtils.FormatString(HiddenEvento.StatelessValue).Decrypt());
                evento = evento.FillEntity(ExpressionList.New(() => evento.Id, () => evento.DataInicio));
                if (DateTime.Now.Date > evento.DataInicio.Date)
                    throw new Exception("Não é possível lançar um ingresso com data maior que a data de início do evento.");
                using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();

                        // Each ticket gets its own validation record. The barcode is built after
                        // the ticket is saved, from its Id as a double and its DataHora, and the
                        // record reuses that DataHora as its generation time. IsPdv is false for
                        // tickets issued from this page.
                        for (int i = 0; i < qtdIngresso; i++)
                        {
                            PelnoDex.Domain.Entities.Operacao.Evento.EventoIngressoVO eventoIngresso = new PelnoDex.Domain.Entities.Operacao.Evento.EventoIngressoVO();
                            eventoIngresso.Evento = evento;
                            eventoIngresso.Lote = eventoLote;
                            eventoIngresso.Usuario = usuarioLogado;
                            eventoIngresso.DataHora = DateTime.Now;
                            manager.Save(eventoIngresso);

                            PelnoDex.Domain.Entities.Operacao.Evento.EventoIngressoValidacaoVO eventoIngressoVal = new PelnoDex.Domain.Entities.Operacao.Evento.EventoIngressoValidacaoVO();
                            eventoIngressoVal.EventoIngresso = eventoIngresso;
                            eventoIngressoVal.DataHoraGeracao = eventoIngresso.DataHora;
                            eventoIngressoVal.IsPdv = false;
                            eventoIngressoVal.CodigoBarras = EventoBusiness.GerarCodigoBarrasIngresso(eventoIngresso.Id.ToDouble(), eventoIngresso.DataHora);
                            manager.Save(eventoIngressoVal);
                        }

                        manager.CommitTransaction();

                        // The grid reload and the window hide run only after the commit; a failed
                        // batch leaves the window open with the values entered.
                        this.gridIngressos.Reload();
                        windowIngresso.Hide();
                    }
                    catch
                    {
                        manager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        #endregion

        #region GridLotes
        /// <summary>
        /// Answer of the delete confirmation. The single selected lot is deleted inside a
        /// transaction from an entity carrying only its Id. Errors here go through
        /// ShowApplicationError rather than ShowMessageBox.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Evento", ShowMask = true)]
        public void ExcluirLote(bool result)
        {
            try
            {
                if (!result)
                    return;

                Ext.Net.RowSelectionModel rowSelectionModel = this.gridLotes.RowSelecionModel;
                if (rowSelectionModel.SelectedRows.Count != 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar apenas uma linha do grid!");
                    return;
                }
                using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();
                        PelnoDex.Domain.Entities.Operacao.Evento.EventoLoteVO eventoLote = new PelnoDex.Domain.Entities.Operacao.Evento.EventoLoteVO();
                        eventoLote = gridLotes.GetSelectedEntity<PelnoDex.Domain.Entities.Operacao.Evento.EventoLoteVO>(ExpressionList.New(() => eventoLote.Id));
                        manager.Delete(eventoLote);
                        manager.CommitTransaction();
                    }
                    catch
                    {
                        manager.RollbackTransaction();
                        throw;
                    }
                }
                // Clears the edit key so that a later confirm in the lot window cannot target the
                // deleted lot, then refreshes the grid.
                this.hiddenLotePrimaryKey.SetValueCall(string.Empty);
                this.gridLotes.Reload();
                ControlUtils.ShowMessageBox("Lote excluido com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the lot window on the one selected lot. The lot's fields are read, including its
        /// ticket type's Id and description for the lookup, and copied into the window. Its
        /// encrypted key goes to hiddenLotePrimaryKey so that btnConfirmarLote_Click saves onto
        /// this lot.
        /// </summary>
        public void btnEditarLote_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            Ext.Net.RowSelectionModel rowSelectionModel = this.gridLotes.RowSelecionModel;
            if (rowSelectionModel.SelectedRows.Count != 1)
                ControlUtils.ShowMessageBox("É necessário selecionar apenas uma linha do grid!");
            else
            {
                var eventoLote = new PelnoDex.Domain.Entities.Operacao.Evento.EventoLoteVO();

                eventoLote = eventoLote.FillEntity(rowSelectionModel.SelectedRecordID, ExpressionList.New(() => eventoLote.Id, () => eventoLote.Descricao, () => eventoLote.DataLimite, () => eventoLote.QuantidadeMaxima, () => eventoLote.Valor, () => eventoLote.IngressoTipo.Id, () => eventoLote.IngressoTipo.Descricao));
                hiddenLotePrimaryKey.StatelessValue = eventoLote.PrimaryKey.Encrypt();

                txtLoteDescricao.SetTextValue(eventoLote.Descricao);
                txtIngressoTipo.SetTextValue(eventoLote.IngressoTipo);
                txtLoteDataLimite.SetTextValue(eventoLote.DataLimite);
                txtLoteQuantidade.SetTextValue(eventoLote.QuantidadeMaxima);
                txtLoteValor.SetTextValue(eventoLote.Valor);

                // Showing the window and setting focus are sent as one client script, so focus
                // lands on the ticket type lookup once the window is visible.
                ControlUtils.Call
                (
                    ExtHelper.Show(windowLote) +
                    ExtHelper.SetFocus(txtIngressoTipo)
                );
            }
        }

        /// <summary>
        /// Requires a ticket type and a non-zero quantity; it returns true or throws, and the
        /// exception reaches the catch in btnConfirmarLote_Click, which shows it. Description,
        /// limit date and value are not checked here.
        /// </summary>
        private bool ValidarLote()
        {
            try
            {
                PelnoDex.Domain.Entities.Cadastro.Evento.EventoIngressoTipoVO eventoIngressoTipo = txtIngressoTipo.GetEntity<PelnoDex.Domain.Entities.Cadastro.Evento.EventoIngressoTipoVO>();
                if (eventoIngressoTipo == null)
                {
                    txtIngressoTipo.Focus();
                    throw new Exception("Selecione um tipo de ingresso.");
                }

                var quantidade = txtLoteQuantidade.GetDecimalValue();
                if (quantidade == 0)
                {
                    txtLoteQuantidade.Focus();
                    throw new Exception("A quantidade deve ser maior que zero.");
                }

                return true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Saves the lot from windowLote inside a transaction. Validation runs first; then the
        /// event is read through the same manager for the date check, and the lot is built from the
        /// window fields. It is saved as new or as an edit depending on hiddenLotePrimaryKey.
        /// </summary>
        private void btnConfirmarLote_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                this.ValidarLote();
                using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();
                        PelnoDex.Domain.Entities.Operacao.Evento.EventoVO evento = new PelnoDex.Domain.Entities.Operacao.Evento.EventoVO();
                        evento.SetPrimaryKey(FormaterUtils.FormatString(HiddenEvento.StatelessValue).Decrypt());
                        evento = evento.FillEntity(manager, ExpressionList.New(() => evento.Id, () => evento.DataInicio));
                        // A lot may have no limit date. When one is set it cannot be later than
                        // the event's start day: for an event on 10/03, a limit of 11/03 is
                        // rejected and 10/03 is accepted.
                        DateTime? dataLimite = txtLoteDataLimite.GetDateTime();
                        if (dataLimite.HasValue && dataLimite.ToDateTime().Date > evento.DataInicio.Date)
                            throw new Exception("Não é possível lançar um lote com data maior que a data de início do evento.");
                        var eventoLote = new PelnoDex.Domain.Entities.Operacao.Evento.EventoLoteVO();
                        eventoLote.Evento = evento;
                        PelnoDex.Domain.Entities.Cadastro.Evento.EventoIngressoTipoVO ingressoTipo = new PelnoDex.Domain.Entities.Cadastro.Evento.EventoIngressoTipoVO();                    
                        eventoLote.Descricao = txtLoteDescricao.Text;
                        // Only the ticket type's Id is read, through the same manager, which is
                        // enough to link the lot to it.
                        eventoLote.IngressoTipo = txtIngressoTipo.GetEntity<PelnoDex.Domain.Entities.Cadastro.Evento.EventoIngressoTipoVO>(manager, () => ingressoTipo.Id);
                        eventoLote.DataLimite = dataLimite;
                        eventoLote.QuantidadeMaxima = txtLoteQuantidade.GetIntegerValue();
                        eventoLote.Valor = txtLoteValor.GetDecimalValue();

                        // Edit case: the key kept by btnEditarLote_Click is set and the entity is
                        // marked loaded before Save. With an empty key, the lot is saved as a new
                        // one linked to the event.
                        if (!FormaterUtils.FormatString(hiddenLotePrimaryKey.StatelessValue).Decrypt().IsEmpty())
                        {
                            eventoLote.SetPrimaryKey(FormaterUtils.FormatString(hiddenLotePrimaryKey.StatelessValue).Decrypt());
                            eventoLote.MakeLoaded();
                        }

                        manager.Save(eventoLote);
                        manager.CommitTransaction();
                        this.gridLotes.Reload();
                        this.windowLote.Hide();
                    }
                    catch
                    {
                        manager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Opens the lot window for a new lot after clearing its fields.
        /// </summary>
        private void btnIncluirLote_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            ControlUtils.LimpaTodosOsCamposNoContainer(windowLote);
            this.windowLote.Show();
        }
        #endregion

        /// <summary>
        /// Writes the header fields onto the event already created by btnIncluirEvento_Click, then
        /// closes the tab; without an event key it stops with a message. The entity is not read
        /// first: it carries the key from HiddenEvento and the six fields listed in the save.
        /// </summary>
        public void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
			try
			{
                if (FormaterUtils.FormatString(HiddenEvento.StatelessValue).IsEmpty())
					throw new Exception("Entrada de estoque não iniciada.");
                ValidarEvento();

                PelnoDex.Domain.Entities.Operacao.Evento.EventoVO evento = new PelnoDex.Domain.Entities.Operacao.Evento.EventoVO();
                evento.SetPrimaryKey(FormaterUtils.FormatString(HiddenEvento.StatelessValue).Decrypt());
                evento.Descricao = (string)txtDescricao.Text;
                evento.Localizacao = (string)txtLocalizacao.Text;
                // Start date and time are converted to non-nullable values, which ValidarEvento
                // has just ensured exist; end date and time are taken as entered and may be empty.
                evento.DataInicio = ConvertibleUtils.ToDateTime(txtDataInicio.GetDateTime());
                evento.HoraInicio = ConvertibleUtils.ToTime(txtHoraInicio.GetTimeSpan());
                evento.DataFim = txtDataFim.GetDateTime();
                evento.HoraFim = txtHoraFim.GetTimeSpan();
                EntityUtils.SaveSingleOperation(evento, () => evento.Descricao, () => evento.Localizacao, () => evento.DataInicio, () => evento.HoraInicio, () => evento.DataFim, () => evento.HoraFim);

                ControlUtils.ShowMessageBox("Evento confirmado com sucesso.");
				// Uses the same close script as btnVoltar.
				ControlUtils.Call(ControlUtils.GetDestroyParentControl(string.Empty));
			}
			catch (Exception ex)
			{
				ControlUtils.ShowMessageBox(ex.Message);
			}
        }

        /// <summary>
        /// Creates the event. In one transaction, a new operation is generated for the logged
        /// company and user and saved, then the event is linked to it, filled from the header
        /// fields and saved. Its encrypted key goes into HiddenEvento, which every later lot,
        /// ticket and confirm handler depends on, and the lot and ticket actions are unlocked.
        /// </summary>
        private void btnIncluirEvento_Click(object sender, Ext.Net.DirectEventArgs e)
		{
			try
			{
                // ValidarEvento either returns true or throws, so this branch runs whenever
                // validation passes, and failures reach the catch below.
                if (ValidarEvento())
                {
                    PelnoDex.Domain.Entities.Cadastro.Tabelas.EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(this.Page);
                    PelnoDex.Domain.Entities.Cadastro.Seguranca.UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);

                    using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    {
                        try
                        {
                            manager.BeginTransaction();
                            this.Evento = new PelnoDex.Domain.Entities.Operacao.Evento.EventoVO();

                            PelnoDex.Domain.Entities.Operacao.Generic.OperacaoVO operacao = OperacaoBusiness.GerarOperacao(empresaLogada, usuarioLogado, true);
                            operacao.Descricao = string.Format("Evento");
                            manager.Save(operacao);

                            this.Evento.Operacao = operacao;
                            this.Evento.Descricao = (string)txtDescricao.Text;
                            this.Evento.Localizacao = (string)txtLocalizacao.Text;
                            this.Evento.DataInicio = ConvertibleUtils.ToDateTime(txtDataInicio.GetDateTime());
                            this.Evento.HoraInicio = ConvertibleUtils.ToTime(txtHoraInicio.GetTimeSpan());
                            this.Evento.DataFim = txtDataFim.GetDateTime();
                            this.Evento.HoraFim = txtHoraFim.GetTimeSpan();
                            manager.Save(this.Evento);

                            // Set after the save, once the event's key exists; later requests read
                            // the event from this value.
                            HiddenEvento.StatelessValue = this.Evento.PrimaryKey.Encrypt();
                            // The company Id comes from the operation generated above for the
                            // logged company.
                            hiddenEmpresa.StatelessValue = this.Evento.Operacao.Empresa.Id;

                            txtCodigo.SetTextValue(this.Evento.Id);

                            this.DisablePrimaryControls();
                            this.BloquearControles(false);
                            manager.CommitTransaction();
                        }
                        catch
                        {
                            manager.RollbackTransaction();
                            throw;
                        }
                    }
                }
			}
			catch (Exception ex)
			{
				ControlUtils.ShowMessageBox(ex.Message);
			}
		}

        /// <summary>
        /// Reads the event named by HiddenEvento and copies its fields into the header controls.
        /// With no expression list the whole entity is read by key; with a list, only those fields
        /// are read through a criteria built from the same key. Page_Load calls it without a list.
        /// </summary>
        private void LoadEvento(IEnumerable<Expression<Func<object>>> expressions = null)
        {
            if (expressions == null)
                this.Evento = EntityUtils.GetEntityByKeys(this.Evento, ((string)HiddenEvento.StatelessValue).Decrypt());
            else
                this.Evento = EntityUtils.GetEntityByCriteria(this.Evento, expressions, DetachedCriteria.NewFromKeys(this.Evento, ((string)HiddenEvento.StatelessValue).Decrypt()));

            txtCodigo.SetTextValue(this.Evento.Id);
            txtDescricao.SetTextValue(this.Evento.Descricao);
            txtLocalizacao.SetTextValue(this.Evento.Localizacao);
            txtDataInicio.SetTextValue(this.Evento.DataInicio);
            txtHoraInicio.SetTextValue(this.Evento.HoraInicio);
            txtDataFim.SetTextValue(this.Evento.DataFim);
            txtHoraFim.SetTextValue(this.Evento.HoraFim);        
        }

        /// <summary>
        /// Validações do formulario
        /// </summary>
        /// <returns>True if valid; otherwise an exception is thrown</returns>
        public bool ValidarEvento()
        {
            // Only the start date and the start time are required; end date, end time, description
            // and location may stay empty.
            if (!txtDataInicio.GetDateTime().HasValue)
            {
                txtDataInicio.Focus();
                throw new Exception("É necessário selecionar uma data de início.");
            }

            if (!txtHoraInicio.GetTimeSpan().HasValue)
            {
                txtHoraInicio.Focus();
                throw new Exception("É necessário selecionar uma hora de início.");
            }

            return true;
        }

        #region Eventos do Grid de Lotes
        /// <summary>
        /// Limits the lot grid to lots of the current event. eventoTemp only turns the decrypted
        /// key into an Id; with no event key, no filter is added.
        /// </summary>
        private void GridLotesPrepareGridFilters()
        {
            PelnoDex.Domain.Entities.Operacao.Evento.EventoLoteVO eventoLote = new PelnoDex.Domain.Entities.Operacao.Evento.EventoLoteVO();
            if (!FormaterUtils.FormatString(HiddenEvento.StatelessValue).IsEmpty())
            {
                PelnoDex.Domain.Entities.Operacao.Evento.EventoVO eventoTemp = new PelnoDex.Domain.Entities.Operacao.Evento.EventoVO();
                eventoTemp.SetPrimaryKey(FormaterUtils.FormatString(HiddenEvento.StatelessValue).Decrypt());
                gridLotes.AddPreFilter(() => eventoLote.Evento.Id, eventoTemp.Id, true);
            }
        }

        /// <summary>
        /// Column setup for the lot grid. All of the event's lots load at once, with no paging and
        /// no footer, ordered by Id ascending. The columns are code, description, ticket type,
        /// maximum quantity, value and limit date.
        /// </summary>
        private void GridLotesFrmLoad(ConsultaEventArgs args)
        {
            PelnoDex.Domain.Entities.Operacao.Evento.EventoLoteVO eventoLote = new PelnoDex.Domain.Entities.Operacao.Evento.EventoLoteVO();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = eventoLote;
            args.GridPanel.EntityType = eventoLote.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.FooterToolBar.Visible = false;
            args.GridPanel.HasPagination = false;

            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => eventoLote.Id);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => eventoLote.Id, new ColumnMetaData() { Sortable = true, Fixed = true, Header = "Código", Width = 100, Renderer = new IntegerRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => eventoLote.Descricao, new ColumnMetaData() { Sortable = true, Header = "Descrição", Width = 40, Renderer = new TextRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => eventoLote.IngressoTipo.Descricao, new ColumnMetaData() { Sortable = true, Header = "Tipo", Width = 40, Renderer = new TextRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => eventoLote.QuantidadeMaxima, new ColumnMetaData() { Sortable = true, Fixed = true, Header = "Qtd.", Width = 100, Renderer = new IntegerRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => eventoLote.Valor, new ColumnMetaData() { Sortable = true, Fixed = true, Header = "Valor", Width = 150, Renderer = new DoubleRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => eventoLote.DataLimite, new ColumnMetaData() { Sortable = true, Fixed = true, Header = "Data Limite", Width = 100, Renderer = new DateRenderer() }, null);
        }
        #endregion

        #region Eventos do Grid de Ingressos
        /// <summary>
        /// Limits the ticket grid to tickets of the current event, in the same way as the lot
        /// filter above.
        /// </summary>
        private void GridIngressosPrepareGridFilters()
        {
            PelnoDex.Domain.Entities.Operacao.Evento.EventoIngressoVO eventoIngresso = new PelnoDex.Domain.Entities.Operacao.Evento.EventoIngressoVO();
            if (!FormaterUtils.FormatString(HiddenEvento.StatelessValue).IsEmpty())
            {
                PelnoDex.Domain.Entities.Operacao.Evento.EventoVO eventoTemp = new PelnoDex.Domain.Entities.Operacao.Evento.EventoVO();
                eventoTemp.SetPrimaryKey(FormaterUtils.FormatString(HiddenEvento.StatelessValue).Decrypt());
                gridIngressos.AddPreFilter(() => eventoIngresso.Evento.Id, eventoTemp.Id, true);
            }
        }

        /// <summary>
        /// Ticket grid setup. Rows are shown newest first by descending Id, with no paging, and
        /// multi-selection is turned on even though print and cancel act on exactly one selected
        /// row. Cancelled tickets show a red cross rendered from the IsCancelado value cast to
        /// bool.
        /// </summary>
        private void GridIngressosFrmLoad(ConsultaEventArgs args)
        {
            PelnoDex.Domain.Entities.Operacao.Evento.EventoIngressoVO eventoIngresso = new PelnoDex.Domain.Entities.Operacao.Evento.EventoIngressoVO();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = eventoIngresso;
            args.GridPanel.EntityType = eventoIngresso.GetType();
            
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Visible = false;

            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => eventoIngresso.Id);
            args.GridPanel.SetMultiSelection();

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => eventoIngresso.Id, new ColumnMetaData() { Sortable = true, Fixed = true, Header = "Código", Width = 100, Renderer = new IntegerRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => eventoIngresso.Lote.Descricao, new ColumnMetaData() { Sortable = true, Header = "Descrição", Width = 40, Renderer = new TextRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => eventoIngresso.DataHora, new ColumnMetaData() { Sortable = true, Fixed = true, Header = "Data/Hora", Width = 150, Renderer = new DateTimeRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => eventoIngresso.DataHoraImpressao, new ColumnMetaData() { Sortable = true, Fixed = true, Header = "Data/Hora Impr.", Width = 150, Renderer = new DateTimeRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => eventoIngresso.IsCancelado, new ColumnMetaData { Sortable = false, Header = "Cancelado?", Fixed = true, Width = 100, Renderer = PelnoDex.Web.UI.Utils.RendererUtils.RedCross(x => (bool)x) }, null);
        }
        #endregion
        #endregion

        #region Propriedades

        /// <summary>
        /// Hides Page.Master behind a typed property; the cast throws InvalidCastException if the
        /// page's master is not a WMGenericBase.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }

        #endregion
    }
}
