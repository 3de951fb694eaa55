/*
 * Runs the server side of an Ext.Net calendar page for the logged-in user and company. Client
 * script calls the DirectMethod handlers, and the server answers by pushing script back through
 * ControlUtils.Call: addEvents, removeEvent, setCalendar and setDatePicker. ViewChange and
 * LoadEventos send the visible date range's stored appointments, then any Google Calendar events.
 * The hidden field hiddenCompromisso is the shared state of the edit window: EventoClick fills it
 * with the encrypted key of the open appointment, and RangeSelect and DiaClick clear it. SaveEvent
 * reads it to choose between update and insert, and ExcluirCompromisso reads it to know what to
 * deactivate.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Ext.Net;
using Newtonsoft.Json;
using PelnoDex.Business.Operacoes.Agenda;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Agenda;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using Veltatec.Data.Framework.Util;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Web.Util.Google;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using Event = Ext.Net.Event;

namespace PelnoDex.Web.Operacoes.Agenda
{
    public partial class FrmAgenda : WPGenerica
    {

        /// <summary>
        /// jsonData is placed into the script unquoted, so it must already be a valid JavaScript
        /// literal, such as the output of JSON.Serialize or AgendaBusiness.ToEventJson.
        /// </summary>
        public void CallAddEvents(string jsonData)
        {
            ControlUtils.Call(string.Format("addEvents({0}, {1});", calendar.ClientID, jsonData));
        }


        /// <summary>
        /// The id goes into the script using the default formatting of a nullable double, and the
        /// client removes the event with that id from the calendar panel.
        /// </summary>
        public void CallRemoveEvents(double? eventoId)
        {
            ControlUtils.Call(string.Format("removeEvent({0}, {1});", calendar.ClientID, eventoId));
        }

        /// <summary>
        /// Hands the DatePicker component to the client-side setDatePicker helper by its client id.
        /// </summary>
        public void CallSetDatePicker()
        {
            ControlUtils.Call(string.Format("setDatePicker({0});", this.DatePicker.ClientID));
        }

        /// <summary>
        /// Hands the calendar panel to the client-side setCalendar helper by its client id.
        /// </summary>
        public void CallSetCalendar()
        {
            ControlUtils.Call(string.Format("setCalendar({0});", this.calendar.ClientID));
        }

           
        /// <summary>
        /// Button handlers are attached on every request, before the IsPostBack check, so their
        /// events are dispatched on postbacks as well as on the first load.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            this.btnConfirmarCompromisso.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(btnConfirmarCompromisso_Click);
            // The delete button first shows a client-side yes/no confirmation, and the answer
            // reaches ExcluirCompromisso as its bool argument.
            this.btnExcluirCompromisso.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Controls.Utils.MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente excluir o compromisso", ExcluirCompromisso);
            this.btnFecharCompromisso.Listeners.Click.Handler += ExtHelper.Hide(this.windowCompromisso);
            
            // The first load binds the client helpers, then may open the calendar at a date taken
            // from the query string. EventoPrimary takes precedence over SelectedDate.
            if (!this.IsPostBack)
            {
                this.CallSetCalendar();
                this.CallSetDatePicker();

                // EventoPrimary holds an encrypted appointment key. Only the record's Id and
                // DataInicio are read here, to set the calendar's date. EventoClick then loads the
                // record again, filtered by company and user, and opens the edit window only if
                // that query matches.
                if (!StringUtils.IsEmpty(this.Request.QueryString["EventoPrimary"]))
                {
                    String EventoId = EncryptUtils.Decrypt(this.Request.QueryString["EventoPrimary"]);
                    AgendaCompromissoVO agendaCompromissoVO = new AgendaCompromissoVO();
                    AgendaCompromissoVO compromisso = agendaCompromissoVO.GetEntityByCriteria<AgendaCompromissoVO>(
                        ExpressionList.New<AgendaCompromissoVO>(
                         () => agendaCompromissoVO.Id,
                         () => agendaCompromissoVO.DataInicio
                        ),
                        DetachedCriteria.NewFromKeys<AgendaCompromissoVO>(agendaCompromissoVO, EventoId)
                    );

                    DateTime dataAtiva = ConvertibleUtils.ToDateTime(compromisso.DataInicio);
                    // ParameterMode.Raw makes the serialized date go into the client config as
                    // script rather than as a quoted string, and the serialization uses
                    // CtorDateTimeJsonConverter.
                    this.calendar.CustomConfig.Add(new ConfigItem("SelectedDate", JSON.Serialize(dataAtiva, new List<JsonConverter> { new CtorDateTimeJsonConverter() }), ParameterMode.Raw));            
                    this.EventoClick(compromisso.Id.ToString());
                }
                else if(!StringUtils.IsEmpty(this.Request.QueryString["SelectedDate"]))
                {                    
                    // ActiveIndex 0 selects the calendar panel's first view before the date from
                    // the decrypted SelectedDate parameter is applied.
                    this.calendar.ActiveIndex = 0;
                    DateTime dataAtiva = ConvertibleUtils.ToDateTime(EncryptUtils.Decrypt(this.Request.QueryString["SelectedDate"]));
                    this.calendar.CustomConfig.Add(new ConfigItem("SelectedDate", JSON.Serialize(dataAtiva, new List<JsonConverter> { new CtorDateTimeJsonConverter() }), ParameterMode.Raw));                                                                                                                                           
                }
            }           
        }

        /// <summary>
        /// Adds events from the user's primary Google calendar between the two dates. It returns
        /// quietly when the user has no ContaGoogle. When authorization fails, it runs the
        /// integrator's authorization script instead of listing events. Exceptions are shown as an
        /// application error and not rethrown, so events already sent by LoadEventos stay on the
        /// calendar.
        /// </summary>
        public void GoogleConfig(DateTime dataInicial, DateTime dataFinal)
        {

            try {
                
               UsuarioVO usuario = this.Page.GetUsuarioLogado();
               // Only the ContaGoogle column is loaded onto the session user before the check
               // below.
               usuario = usuario.FillEntity<UsuarioVO>(
                        ExpressionList.New<UsuarioVO>(
                            () => usuario.ContaGoogle
                        )
                    );
                if (StringUtils.IsEmpty(usuario.ContaGoogle))
                {
                    return;
                }

                GoogleCalendarIntegrator google = new GoogleCalendarIntegrator(usuario);       
                bool authorized = google.AuthorizeService(usuario, ControlUtils.GetServerURL(), this.Request);
                if (authorized)
                {
                    //Cria opção de listagem
                    EventsResource.ListRequest request = google.CalendarService.Events.List("primary");

                    request.TimeMin = dataInicial;
                    request.TimeMax = dataFinal;
                    request.ShowDeleted = false;
                    // SingleEvents expands recurring events into separate instances, which the
                    // Google Calendar API requires when ordering by start time.
                    request.SingleEvents = true;
                    request.OrderBy = EventsResource.ListRequest.OrderByEnum.StartTime;

                    // Cria os eventos para retorno
                    Events events = request.Execute();
                    Console.WriteLine("Upcoming events:");
                    if (events.Items != null && events.Items.Count > 0)
                    {                          
                        EventCollection collection = new EventCollection();
                        // These ids are a counter starting at 100000 for each call, not Google's
                        // ids, so the events cannot be matched back to Google. The Location value
                        // "google" is what EventoAlterarData checks to ignore drags of these
                        // entries.
                        int primaryKey = 100000;

                        foreach (var eventItem in events.Items)
                        {
                            collection.Add(new Event
                            {
                                EventId = primaryKey++,
                                CalendarId = 1,
                                Title = eventItem.Summary + " - Google Calendar",
                                StartDate = eventItem.Start.DateTime != null ? eventItem.Start.DateTime.GetValueOrDefault() : ConvertibleUtils.ToDateTime(eventItem.Start.Date),
                                EndDate = eventItem.End.DateTime != null ? eventItem.End.DateTime.GetValueOrDefault() : ConvertibleUtils.ToDateTime(eventItem.End.Date),
                                IsAllDay = false,
                                Location = "google"
                                
                            });   
                        }

                        this.CallAddEvents(JSON.Serialize(collection, JSON.AltConverters));   
                    }
                }
                else
                {
                    ControlUtils.Call(google.AuthorizeScript);          
                }

            }
            catch (Exception ex) {
                 ControlUtils.ShowApplicationError(ex.Message);            
             }
        }

        /// <summary>
        /// Validates the form, joins each date box with its time box, and rejects an end before the
        /// start. It then saves through SaveEvent, which inserts or updates depending on
        /// hiddenCompromisso, and sends the saved record back to the calendar. Any exception
        /// becomes a notification, and the window keeps the typed values.
        /// </summary>
        private void btnConfirmarCompromisso_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.ValidarComponentes();
                // The casts to TimeSpan rely on ValidarComponentes having already checked that
                // both time boxes hold a value.
                DateTime? dataInicio = DateTimeUtils.CreateDateTime(txtDataInicio.GetDateTime(), (TimeSpan)this.txtHoraInicio.Value);
                DateTime? dataFim = DateTimeUtils.CreateDateTime(txtDataFim.GetDateTime(), (TimeSpan)this.txtHoraFim.Value); ;

                // Only a strictly earlier end is rejected. For example, a start of 10:00 with an
                // end of 09:30 on the same day throws, while equal start and end pass. If either
                // value is null, the lifted comparison is false and nothing is thrown.
                if (dataFim < dataInicio)
                {
                    txtDataInicio.Focus();
                    throw new Exception("Horário do final do compromisso menor do que horário de inicio.");
                }

                Event evento = new Event
                {
                    Title = txtTitulo.Text,
                    StartDate = dataInicio,
                    EndDate = dataFim,
                    IsAllDay = chkDiaTodo.Checked,
                    Notes = txtObservacao.Text
                };
                AgendaCompromissoVO agenda = SaveEvent(evento);

                CallAddEvents(AgendaBusiness.ToEventJson(agenda, false));
                windowCompromisso.LimpaTodosOsCamposNoContainer();
                ExtHelper.Hide(windowCompromisso);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Checks the required fields in form order and stops at the first empty one, focusing it
        /// and throwing its message for the caller's catch to show. Only presence is checked here;
        /// btnConfirmarCompromisso does the start and end comparison.
        /// </summary>
        private void ValidarComponentes()
        {
            if (txtTitulo.Text.IsEmpty())
            {
                txtTitulo.Focus();
                throw new Exception("É necessário preencher o título.");
            }

            if (txtDataInicio.Text.IsEmpty())
            {
                txtDataInicio.Focus();
                throw new Exception("É necessário preencher a data de início.");
            }

            if (txtHoraInicio.Text.IsEmpty())
            {
                txtHoraInicio.Focus();
                throw new Exception("É necessário preencher a hora de início.");
            }

            if (txtDataFim.Text.IsEmpty())
            {
                txtDataFim.Focus();
                throw new Exception("É necessário preencher a data final.");
            }

            if (txtHoraFim.Text.IsEmpty())
            {
                txtHoraFim.Focus();
                throw new Exception("É necessário preencher a hora final.");
            }
        }

        /// <summary>
        /// Called when the user drags across a time range. datasJson must be an object with both
        /// StartDate and EndDate keys. Clearing hiddenCompromisso and hiding the delete button
        /// makes the next confirm create a new appointment rather than edit one.
        /// </summary>
        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.Agenda")]
        public void RangeSelect(string datasJson)
        {
            this.windowCompromisso.LimpaTodosOsCamposNoContainer();
            this.hiddenCompromisso.SetValueCall("");
            this.btnExcluirCompromisso.Hidden = true;

            var dates = JSON.Deserialize<Dictionary<string, DateTime>>(datasJson);
            DateTime dataInicial = dates["StartDate"];
            DateTime dataFinal = dates["EndDate"];

            txtDataInicio.SetValue(dataInicial.Date);
            txtHoraInicio.SetValue(dataInicial.TimeOfDay);

            txtDataFim.SetValue(dataFinal.Date);
            txtHoraFim.SetValue(dataFinal.TimeOfDay);

            windowCompromisso.Show();
        }

        /// <summary>
        /// Same preparation as RangeSelect for a single clicked moment. Start and end get the same
        /// date and time, which the confirm accepts because only an end before the start is
        /// rejected.
        /// </summary>
        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.Agenda")]
        public void DiaClick(string dataJson)
        {
            this.windowCompromisso.LimpaTodosOsCamposNoContainer();
            this.hiddenCompromisso.SetValueCall("");
            this.btnExcluirCompromisso.Hidden = true;
            DateTime data = JSON.Deserialize<DateTime>(dataJson);

            txtDataInicio.SetValue(data.Date);
            txtHoraInicio.SetValue(data.TimeOfDay);

            txtDataFim.SetValue(data.Date);
            txtHoraFim.SetValue(data.TimeOfDay);
           
            windowCompromisso.Show();
        }

        /// <summary>
        /// Opens an appointment for editing. The query matches the id only within the logged-in
        /// company and user, so an id the user does not own finds nothing, and then no window
        /// opens. Errors are shown as notifications.
        /// </summary>
        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.Agenda")]
        public void EventoClick(string eventoId)
        {
            try
            {
                EmpresaVO empresa = this.Page.GetEmpresaLogada();
                UsuarioVO usuario = this.Page.GetUsuarioLogado();

                AgendaCompromissoVO agendaCompromissoVO = new AgendaCompromissoVO();
                AgendaCompromissoVO compromisso = agendaCompromissoVO.GetEntityByCriteria<AgendaCompromissoVO>(
                    ExpressionList.New<AgendaCompromissoVO>(
                        () => agendaCompromissoVO.Id,
                        () => agendaCompromissoVO.Empresa.Id,
                        () => agendaCompromissoVO.Titulo,
                        () => agendaCompromissoVO.DataInicio,
                        () => agendaCompromissoVO.DataFinal,
                        () => agendaCompromissoVO.Observacao,
                        () => agendaCompromissoVO.IsDiaTodo
                    ),
                    DetachedCriteria.New<AgendaCompromissoVO>(
                        () => agendaCompromissoVO.Empresa.Id == empresa.Id,
                        () => agendaCompromissoVO.Usuario.Id == usuario.Id,
                        () => agendaCompromissoVO.Id == eventoId.ToDouble()
                    )
                );

                if (compromisso != null)
                {
                    // The key is sent to the client encrypted. SaveEvent and ExcluirCompromisso
                    // decrypt it, and a non-empty value is what turns the next save into an update
                    // and makes the delete button usable.
                    this.hiddenCompromisso.SetValueCall(EncryptUtils.Encrypt(compromisso.PrimaryKey));
                    btnExcluirCompromisso.Hidden = false;
                    txtTitulo.SetValue(compromisso.Titulo);
                    txtDataInicio.SetValue(compromisso.DataInicio.ToDateTime().Date);
                    txtHoraInicio.SetValue(compromisso.DataInicio.ToDateTime().TimeOfDay);
                    txtDataFim.SetValue(compromisso.DataFinal.ToDateTime().Date);
                    txtHoraFim.SetValue(compromisso.DataFinal.ToDateTime().TimeOfDay);
                    txtObservacao.SetValue(compromisso.Observacao);
                    this.chkDiaTodo.SetValue(compromisso.IsDiaTodo);
                    windowCompromisso.Show();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Called when an event is moved or resized on the calendar. Google entries return at once
        /// because they have no stored record. For a stored appointment, the record is found by id
        /// within the company and user, and only DataInicio and DataFinal are written. The changed
        /// event is then re-sent with ToEventJson's flag set to true, where the confirm button
        /// passes false.
        /// </summary>
        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.Agenda")]
        public void EventoAlterarData(string eventoId, DateTime dtInicial, DateTime dtFinal, string location)
        {
            try
            {
                if (location == "google")
                {
                    return;
                }
                EmpresaVO empresa = this.Page.GetEmpresaLogada();
                UsuarioVO usuario = this.Page.GetUsuarioLogado();

                AgendaCompromissoVO agendaCompromissoVO = new AgendaCompromissoVO();
                AgendaCompromissoVO agendaCompromisso = agendaCompromissoVO.GetEntityByCriteria<AgendaCompromissoVO>(
                    ExpressionList.New<AgendaCompromissoVO>(
                        () => agendaCompromissoVO.Id,
                        () => agendaCompromissoVO.Empresa.Id
                    ),
                    DetachedCriteria.New<AgendaCompromissoVO>(
                        () => agendaCompromissoVO.Empresa.Id == empresa.Id,
                        () => agendaCompromissoVO.Usuario.Id == usuario.Id,
                        () => agendaCompromissoVO.Id == eventoId.ToDouble()
                    )
                );
                
                // Each value is rebuilt from its date part and time of day through
                // DateTimeUtils.CreateDateTime.
                agendaCompromisso.DataInicio = DateTimeUtils.CreateDateTime(dtInicial.Date, dtInicial.TimeOfDay);
                agendaCompromisso.DataFinal = DateTimeUtils.CreateDateTime(dtFinal.Date, dtFinal.TimeOfDay);

                agendaCompromisso.SaveSingleOperation(
                    () => agendaCompromissoVO.DataInicio,
                    () => agendaCompromissoVO.DataFinal
                );

                CallAddEvents(AgendaBusiness.ToEventJson(agendaCompromisso, true));
                ControlUtils.ShowNotification("Compromisso Alterado");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// result is the answer from the confirmation wired in Page_Load. It does nothing on No or
        /// when no appointment is open. Deleting only sets IsInativo and saves that one column, and
        /// GetEvents filters out inactive rows.
        /// </summary>
        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.Agenda")]
        public void ExcluirCompromisso(bool result)
        {
            if (!result || StringUtils.IsEmpty(this.hiddenCompromisso.StatelessValue.ToString()))
                return;

            using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    manager.BeginTransaction();

                    AgendaCompromissoVO agendaCompromisso = new AgendaCompromissoVO();
                    // The entity is built from the decrypted key alone, without a query, so only
                    // the column named in the Save call below is written.
                    agendaCompromisso.SetPrimaryKey(EncryptUtils.Decrypt(this.hiddenCompromisso.StatelessValue.ToString()));
                    agendaCompromisso.MakeLoaded();

                    double? id = agendaCompromisso.Id;
                    agendaCompromisso.IsInativo = true;
                    manager.Save(agendaCompromisso, () => agendaCompromisso.IsInativo);
                    manager.CommitTransaction();

                    // The client removes the event only after the commit. A failed save rolls back
                    // and leaves the calendar and the window as they were.
                    CallRemoveEvents(id);
                    windowCompromisso.Hide();
                    ControlUtils.ShowNotification("Compromisso Excluido");
                }
                catch (Exception ex)
                {
                    manager.RollbackTransaction();
                    ControlUtils.ShowNotificationError(ex);
                }
            }
        }
               
        /// <summary>
        /// Called when the visible period changes. Only the start and end of the range are used to
        /// reload events. Failures are reported with a prefix instead of being rethrown to the
        /// client.
        /// </summary>
        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.Agenda")]
        public void ViewChange(DateTime dataAtiva, DateTime dataInicial, DateTime dataFinal)
        {
            try
            {
                LoadEventos(dataInicial, dataFinal);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError("Erro ao carregar os compromissos: " + ex.Message);
            }
        }

        /// <summary>
        /// Stored appointments are sent first and Google events second. GoogleConfig catches its
        /// own errors, so a Google failure does not stop the local events from showing.
        /// </summary>
        public void LoadEventos(DateTime dataInicial, DateTime dataFinal)
        {
            EventCollection events = GetEvents(dataInicial, dataFinal);
            CallAddEvents(JSON.Serialize(events, JSON.AltConverters));

            //Carrega eventos do google  
            this.GoogleConfig(dataInicial,dataFinal);
        }

        /// <summary>
        /// Returns the active appointments of the logged-in company and user that lie wholly inside
        /// the range, because both DataInicio &gt;= start and DataFinal &lt;= end must hold. For
        /// example, an appointment that begins the day before the visible week starts is not
        /// returned. Ids are converted to int for Ext.Net, and AgendaId becomes the CalendarId.
        /// </summary>
        public EventCollection GetEvents(DateTime? start, DateTime? end)
        {
            using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try{

                EmpresaVO empresa = this.Page.GetEmpresaLogada();
                UsuarioVO usuario = this.Page.GetUsuarioLogado();

                    manager.BeginTransaction();
                    AgendaCompromissoVO agendaCompromissoVO = new AgendaCompromissoVO();
                  
                    AgendaCompromissoVO[] compromissos = manager.GetAllArray<AgendaCompromissoVO>(
                        agendaCompromissoVO,
                        ExpressionList.New<AgendaCompromissoVO>(
                            () => agendaCompromissoVO.Id,
                            () => agendaCompromissoVO.DataInicio,
                            () => agendaCompromissoVO.DataFinal,
                            () => agendaCompromissoVO.AgendaId,
                            () => agendaCompromissoVO.Empresa.Id,
                            () => agendaCompromissoVO.IsDiaTodo,
                            () => agendaCompromissoVO.Titulo,
                            () => agendaCompromissoVO.Usuario.Id,
                            () => agendaCompromissoVO.Observacao
                        ),
                        DetachedCriteria.New<AgendaCompromissoVO>(
                            () => agendaCompromissoVO.Empresa.Id == empresa.Id,
                            () => agendaCompromissoVO.Usuario.Id == usuario.Id,
                            () => agendaCompromissoVO.IsInativo == false,
                            () => agendaCompromissoVO.DataInicio >= start,
                            () => agendaCompromissoVO.DataFinal <= end
                        )
                    );

                    EventCollection collection = new EventCollection();

                    foreach (var compromisso in compromissos)
                    {
                        collection.Add(new Event
                        {
                            EventId = ConvertibleUtils.ToInteger(compromisso.Id),
                            CalendarId = ConvertibleUtils.ToInteger(compromisso.AgendaId),
                            Title = compromisso.Titulo,
                            StartDate = compromisso.DataInicio,
                            EndDate = compromisso.DataFinal,
                            IsAllDay = compromisso.IsDiaTodo
                        });
                    }

                    return collection;
                }
                catch (Exception)
                {
                    manager.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Inserts or updates one appointment from the form's Event inside a single transaction. If
        /// hiddenCompromisso is filled, the existing record is updated; otherwise a new Operacao is
        /// generated and saved first, and the new appointment refers to it. On success it commits,
        /// hides the window and shows the matching message. On failure it rolls back and rethrows
        /// to btnConfirmarCompromisso_Click.
        /// </summary>
        public AgendaCompromissoVO SaveEvent(Event evento)
        {
            using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    EmpresaVO empresa = this.Page.GetEmpresaLogada();
                    UsuarioVO usuario = this.Page.GetUsuarioLogado();

                    manager.BeginTransaction();

                    AgendaCompromissoVO agendaCompromisso = new AgendaCompromissoVO();
                    String msg = "";
                    if (!StringUtils.IsEmpty(this.hiddenCompromisso.StatelessValue.ToString()))
                    {
                        agendaCompromisso.SetPrimaryKey(EncryptUtils.Decrypt(this.hiddenCompromisso.StatelessValue.ToString()));
                        agendaCompromisso.MakeLoaded();
                        // For an update, the existing Operacao and its company are loaded onto the
                        // entity, so the full save below carries the appointment's current
                        // Operacao.
                        agendaCompromisso = agendaCompromisso.FillEntity(
                            ExpressionList.New<AgendaCompromissoVO>(
                                () => agendaCompromisso.Operacao.Id,
                                () => agendaCompromisso.Operacao.Empresa.Id
                            )
                        );

                        msg = "Compromisso Alterado";
                    }
                    else
                    {
                        agendaCompromisso.Operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                        agendaCompromisso.Operacao.Descricao = "Criacao de Evento para Agenda";
                        manager.Save(agendaCompromisso.Operacao);
                        msg = "Compromisso Adicionado";
                    }

                    agendaCompromisso.Empresa = empresa;
                    agendaCompromisso.Usuario = usuario;
                    // Every saved appointment gets AgendaId 1, which GetEvents maps to CalendarId.
                    // The Google events in GoogleConfig also use CalendarId 1.
                    agendaCompromisso.AgendaId = 1;
                    agendaCompromisso.Titulo = evento.Title;
                    agendaCompromisso.DataInicio = evento.StartDate;
                    agendaCompromisso.DataFinal = evento.EndDate;
                    agendaCompromisso.IsDiaTodo = evento.IsAllDay;
                    agendaCompromisso.Observacao = evento.Notes;
                    // IsInativo is reset to false on every save, so saving a record writes it back
                    // as active.
                    agendaCompromisso.IsInativo = false;

                    manager.Save(agendaCompromisso);
                    manager.CommitTransaction();

                    windowCompromisso.Hide();
                    ControlUtils.ShowNotification(msg);

                    return agendaCompromisso;
                }
                catch (Exception)
                {
                    manager.RollbackTransaction();
                    throw;
                }
            }
        }   

        /// <summary>
        /// Hides Page.Master with the typed master page. The cast throws InvalidCastException if
        /// the page runs under a master of another type.
        /// </summary>
        public new WMGenericRoot Master
        {
            get
            {
                return (WMGenericRoot)this.Page.Master;
            }
        }
    }
}
