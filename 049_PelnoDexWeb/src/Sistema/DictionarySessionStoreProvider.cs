/*
 * Keeps ASP.NET session state for the runtime in one static dictionary shared by the whole
 * process. Each session's items are serialized into Base64 text and stored on a SessionVO record
 * along with its expiry, lock flag, lock id and action flags. Reads come in through GetItem or
 * GetItemExclusive, which both run GetSessionStoreItem. Writes come back through
 * SetAndReleaseItemExclusive, and ReleaseItemExclusive, RemoveItem and ResetItemTimeout adjust the
 * same records. Every dictionary access made here holds a lock on the dictionary itself, and
 * expired records are purged on insert or when they are read.
 */
using Veltatec.Base.Utils;
using PelnoDex.Web.Util;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.SessionState;

namespace PelnoDex.Web.Sistema
{
    public class DictionarySessionStoreProvider : SessionStateStoreProviderBase
    {
        private readonly string eventSource = "DictionarySessionStoreProvider";
        private readonly string eventLog = "ZenteBex";
        /// <summary>
        /// Static, so every provider instance shares it. It is keyed by SessionId alone, and
        /// ApplicationName is only compared inside the lookups. The dictionary object also serves
        /// as the monitor for every lock statement here.
        /// </summary>
        public static Dictionary<string, Domain.Entities.Sistema.SessionVO> SessionDictionary { get; } = new Dictionary<string, Domain.Entities.Sistema.SessionVO>();
        /// <summary>
        /// Set once in Initialize from WebConfigUtils.SessionTimeOut, in minutes. It drives every
        /// expiry below, in place of the timeout arguments the runtime passes in. With 20, each
        /// write, release or reset moves Expires to now plus 20 minutes.
        /// </summary>
        private TimeSpan Timeout;
        private string pApplicationName;
        public string ApplicationName => this.pApplicationName;

        public override void Initialize(string name, NameValueCollection config)
        {
            try
            {
                // A null config throws, but the catch below only logs it. The provider then keeps
                // a zero Timeout and no application name.
                if ((object)config == null)
                    throw new ArgumentNullException(nameof(config));
                if ((object)name == null || name.Length == 0)
                    name = nameof(DictionarySessionStoreProvider);
                if (string.IsNullOrEmpty(config["description"]))
                {
                    // Remove comes before Add because NameValueCollection.Add appends to a key
                    // that already exists instead of replacing its value. The key may be present
                    // with an empty value.
                    config.Remove("description");
                    config.Add("description", "Custom Session State Store provider");
                }
                base.Initialize(name, config);

                // The application's virtual path, such as "/" or "/app". Every lookup filters
                // records by it.
                this.pApplicationName = HttpRuntime.AppDomainAppVirtualPath;
                int sessionTimeOut = WebConfigUtils.SessionTimeOut;
                this.Timeout = new TimeSpan(0, sessionTimeOut, 0);
            }
            catch (Exception e)
            {
                WriteToEventLog(e, "Initialize");
            }
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// Returning false tells the runtime that expiry callbacks are not raised. Expired records
        /// are dropped without notice.
        /// </summary>
        public override bool SetItemExpireCallback(SessionStateItemExpireCallback expireCallback) => false;

        /// <summary>
        /// Removes by each matched record's SessionId, not by the dictionary key. The lock is a
        /// reentrant Monitor, so callers that already hold it, such as InsertSession and
        /// GetSessionStoreItem, can call this without deadlocking.
        /// </summary>
        public void RemoveSession(Func<Domain.Entities.Sistema.SessionVO, bool> predicate)
        {
            try
            {
                lock (SessionDictionary)
                {
                    // ToList materializes the keys first, because removing entries while Values is
                    // being enumerated would throw.
                    List<string> keysToRemove = SessionDictionary.Values.Where(predicate).Select(pair => pair.SessionId).ToList();

                    foreach (var key in keysToRemove)
                    {
                        if (SessionDictionary.ContainsKey(key))
                        {
                            SessionDictionary.Remove(key);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WriteToEventLog(e, "RemoveSession");
            }
        }

        /// <summary>
        /// Purges every expired record, across all applications, and then stores the new one under
        /// its SessionId through AddOverride.
        /// </summary>
        public void InsertSession(Domain.Entities.Sistema.SessionVO session)
        {
            try
            {
                lock (SessionDictionary)
                {
                    RemoveSession(s => s.Expires < DateTime.Now);
                    SessionDictionary.AddOverride(session.SessionId, session);
                }
            }
            catch (Exception e)
            {
                WriteToEventLog(e, "InsertSession");
            }
        }

        public override void SetAndReleaseItemExclusive(HttpContext context, string id,
                        SessionStateStoreData item, object lockId, bool newItem)
        {
            try
            {
                // Serialization runs before taking the lock, so the shared lock is held only for
                // the dictionary work.
                string serializedItems = Serialize((SessionStateItemCollection)item.Items);

                lock (SessionDictionary)
                {
                    if (newItem)
                    {
                        // For a new item, this clears an expired record left under the same id
                        // before inserting the fresh one.
                        RemoveSession(s => s.SessionId == id && s.ApplicationName == this.ApplicationName && s.Expires < DateTime.Now);
                        Domain.Entities.Sistema.SessionVO newSession = new Domain.Entities.Sistema.SessionVO();
                        newSession.SessionId = id;
                        newSession.ApplicationName = this.ApplicationName;
                        newSession.Created = DateTime.Now;
                        // With Timeout of 20 minutes, the record expires 20 minutes after this
                        // write.
                        newSession.Expires = DateTime.Now.AddMinutes(Timeout.TotalMinutes);
                        newSession.LockDate = DateTime.Now;
                        newSession.LockId = 0;
                        newSession.Timeout = Timeout.TotalMinutes;
                        newSession.Locked = false;
                        newSession.SessionItems = serializedItems;
                        // The live SessionStateStoreData is kept beside its serialized text. Reads
                        // in this class rebuild from SessionItems only.
                        newSession.SessionObject = item;
                        newSession.Flags = 0;
                        InsertSession(newSession);
                    }
                    else
                    {
                        // An existing record is updated only if its LockId equals the caller's
                        // lock id. A holder whose id was superseded by a later exclusive read
                        // matches nothing and changes nothing.
                        List<Domain.Entities.Sistema.SessionVO> sessions = SessionDictionary.Values.Where(s => s.SessionId == id && s.ApplicationName == ApplicationName &&
                            s.LockId == lockId.ToDouble()).ToList();
                        foreach (Domain.Entities.Sistema.SessionVO session in sessions)
                        {
                            session.Expires = DateTime.Now.AddMinutes(Timeout.TotalMinutes);
                            session.SessionItems = serializedItems;
                            session.Locked = false;
                            session.SessionObject = item;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WriteToEventLog(e, "SetAndReleaseItemExclusive");
            }
        }

        public override SessionStateStoreData GetItem(HttpContext context, string id,
            out bool locked, out TimeSpan lockAge, out object lockId, out SessionStateActions actionFlags)
            => GetSessionStoreItem(false, context, id, out locked, out lockAge, out lockId, out actionFlags);

        public override SessionStateStoreData GetItemExclusive(HttpContext context, string id,
            out bool locked, out TimeSpan lockAge, out object lockId, out SessionStateActions actionFlags)
            => GetSessionStoreItem(true, context, id, out locked, out lockAge, out lockId, out actionFlags);

        /// <summary>
        /// Does the work for both read paths and returns null unless an unexpired record exists. On
        /// that null result the runtime treats the session as absent. Unlike most methods here,
        /// exceptions are logged and rethrown.
        /// </summary>
        private SessionStateStoreData GetSessionStoreItem(bool lockRecord, HttpContext context,
            string id, out bool locked, out TimeSpan lockAge, out object lockId, out SessionStateActions actionFlags)
        {
            try
            {
                SessionStateStoreData item = null;
                lockAge = TimeSpan.Zero;
                lockId = null;
                locked = false;
                actionFlags = SessionStateActions.None;
                string session = "";
                bool found = false;
                bool deleteData = false;
                int timeout = 0;

                lock (SessionDictionary)
                {
                    if (lockRecord)
                    {
                        // Only unexpired records are marked. LockDate is stamped now, so the
                        // lockAge computed below starts near zero for this caller.
                        List<Domain.Entities.Sistema.SessionVO> allSessions = SessionDictionary.Values.Where(s => s.SessionId == id &&
                            s.ApplicationName == ApplicationName && s.Expires > DateTime.Now).ToList();
                        foreach (Domain.Entities.Sistema.SessionVO target in allSessions)
                        {
                            target.Locked = true;
                            target.LockDate = DateTime.Now;
                        }

                        //Se não encontrou a sessão é porque o usuário ainda não fez o Login, então não pode gravar o LOCK e tem que ingorar as outras telas que esperarem LOCK
                        if (allSessions.Count == 0)
                            locked = true;
                        else
                            locked = false;
                    }
                    // Goes over matching records again, expired or not, to fill the out values. If
                    // several match, the last one's values win.
                    List<Domain.Entities.Sistema.SessionVO> sessions = SessionDictionary.Values.Where(s => s.SessionId == id &&
                            s.ApplicationName == ApplicationName).ToList();
                    foreach (Domain.Entities.Sistema.SessionVO currentSessions in sessions) 
                    {
                        DateTime expires = currentSessions.Expires;
                        // An expired record is not reported as found. It is marked for deletion,
                        // so the caller gets null.
                        if (expires < DateTime.Now)
                        {
                            locked = false;
                            deleteData = true;
                        }
                        else
                            found = true;

                        session = currentSessions.SessionItems;
                        lockId = currentSessions.LockId;
                        // Measures how long the record has been locked. After an exclusive read in
                        // this same call, this is close to zero.
                        lockAge = DateTime.Now.Subtract(currentSessions.LockDate);
                        // A stored 1, written by CreateUninitializedItem, becomes
                        // SessionStateActions.InitializeItem. A stored 0 becomes None.
                        actionFlags = (SessionStateActions)currentSessions.Flags;
                        timeout = currentSessions.Timeout.ToInteger();
                    }

                    if (deleteData)
                    {
                        // Expired records are removed here, inside the same lock, so a later read
                        // cannot find them.
                        RemoveSession(s => s.SessionId == id && s.ApplicationName == this.ApplicationName);
                    }
                    // This overrides the locked = true set above for a missing record during an
                    // exclusive read. The caller then sees "not found", not "locked".
                    if (!found)
                        locked = false;

                    if (found && !locked)
                    {
                        // Each successful exclusive read hands out a new lock id. A stored 3 becomes
                        // 4 and is written back, so Set/Release calls from a previous holder no longer
                        // match. A read-only read keeps the lock id.
                        if (lockRecord)
                            lockId = ConvertibleUtils.ToInteger(lockId) + 1;

                        // Writes the lock id back and clears Flags. An uninitialized item
                        // therefore reports InitializeItem on its first read only.
                        List<Domain.Entities.Sistema.SessionVO> sessionsUpdate = SessionDictionary.Values.Where(s => s.SessionId == id && s.ApplicationName == ApplicationName).ToList();
                        foreach (Domain.Entities.Sistema.SessionVO sessionUpdate in sessionsUpdate)
                        {
                            sessionUpdate.LockId = lockId.ToDouble();
                            sessionUpdate.Flags = 0;
                        }

                        // An uninitialized record has empty SessionItems, so it gets a fresh empty
                        // store that uses the provider's Timeout.
                        if (actionFlags == SessionStateActions.InitializeItem)
                            item = CreateNewStoreData(context, ConvertibleUtils.ToInteger(this.Timeout.TotalMinutes));
                        else
                            item = Deserialize(context, session, timeout);
                    }
                    // Null unless a live record was found above.
                    return item;
                }
            }
            catch (Exception e)
            {
                WriteToEventLog(e, "GetSessionStoreItem");
                throw;
            }
        }

        /// <summary>
        /// Null items write nothing, which yields the empty Base64 string. Deserialize turns that
        /// back into an empty collection.
        /// </summary>
        private string Serialize(SessionStateItemCollection items)
        {
            try
            {
                using (var stream = new MemoryStream())
                {
                    using (var writer = new BinaryWriter(stream))
                    {
                        if (items != null)
                            items.Serialize(writer);

                        return Convert.ToBase64String(stream.ToArray());
                    }
                }
            }
            catch (Exception e)
            {
                WriteToEventLog(e, "Serialize");
                throw;
            }
        }

        private SessionStateStoreData Deserialize(HttpContext context, string serializedItems, int timeout)
        {
            try
            {
                // An empty string decodes to a zero-length stream, so the empty collection created
                // just below is kept.
                MemoryStream stream = new MemoryStream(Convert.FromBase64String(serializedItems));
                SessionStateItemCollection sessionItems = new SessionStateItemCollection();
                if (stream.Length > 0L)
                {
                    BinaryReader reader = new BinaryReader((Stream)stream);
                    sessionItems = SessionStateItemCollection.Deserialize(reader);
                }

                return new SessionStateStoreData((ISessionStateItemCollection)sessionItems,
                    SessionStateUtility.GetSessionStaticObjects(context), timeout);
            }
            catch (Exception e)
            {
                WriteToEventLog(e, "Deserialize");
                throw;
            }
        }

        /// <summary>
        /// Clears the lock and extends expiry only when lockId matches. Stored items are left
        /// untouched.
        /// </summary>
        public override void ReleaseItemExclusive(HttpContext context, string id, object lockId)
        {
            try
            {
                lock (SessionDictionary)
                {
                    List<Domain.Entities.Sistema.SessionVO> sessions = SessionDictionary.Values.Where(s => s.SessionId == id && s.ApplicationName == ApplicationName 
                                                                     && s.LockId == lockId.ToDouble()).ToList();
                    foreach (Domain.Entities.Sistema.SessionVO session in sessions)
                    {
                        session.Locked = false;
                        session.Expires = DateTime.Now.AddMinutes(Timeout.TotalMinutes);
                    }
                }
            }
            catch (Exception e)
            {
                WriteToEventLog(e, "ReleaseItemExclusive");
            }
        }

        /// <summary>
        /// Deletes only when the lock id matches as well, so a caller whose lock id was replaced
        /// removes nothing.
        /// </summary>
        public override void RemoveItem(HttpContext context, string id, object lockId, SessionStateStoreData item)
        {
            try
            {
                RemoveSession(s => s.SessionId == id && s.ApplicationName == this.ApplicationName && s.LockId == lockId.ToDouble());
            }
            catch (Exception e)
            {
                WriteToEventLog(e, "RemoveItem");
            }
        }

        /// <summary>
        /// Ignores the timeout argument and uses the provider's Timeout. Flags = 1 makes the next
        /// read return a new empty store through InitializeItem.
        /// </summary>
        public override void CreateUninitializedItem(HttpContext context, string id, int timeout)
        {
            try
            {
                Domain.Entities.Sistema.SessionVO newSession = new Domain.Entities.Sistema.SessionVO();
                newSession.SessionId = id;
                newSession.ApplicationName = this.ApplicationName;
                newSession.Created = DateTime.Now;
                newSession.Expires = DateTime.Now.AddMinutes(Timeout.TotalMinutes);
                newSession.LockDate = DateTime.Now;
                newSession.LockId = 0;
                newSession.Timeout = Timeout.TotalMinutes;
                newSession.Locked = false;
                newSession.SessionItems = "";
                newSession.Flags = 1;
                InsertSession(newSession);
            }
            catch (Exception e)
            {
                WriteToEventLog(e, "CreateUninitializedItem");
            }
        }

        public override SessionStateStoreData CreateNewStoreData(HttpContext context, int timeout)
        {
            try
            {
                return new SessionStateStoreData((ISessionStateItemCollection)new SessionStateItemCollection(),
                    SessionStateUtility.GetSessionStaticObjects(context), timeout);
            }
            catch (Exception e)
            {
                WriteToEventLog(e, "CreateNewStoreData");
                throw;
            }
        }

        /// <summary>
        /// Extends expiry for every matching record, whether it is locked or not, without checking
        /// any lock id.
        /// </summary>
        public override void ResetItemTimeout(HttpContext context, string id)
        {
            try
            {
                lock (SessionDictionary)
                {
                    List<Domain.Entities.Sistema.SessionVO> sessions = SessionDictionary.Values.Where(s => s.SessionId == id && s.ApplicationName == ApplicationName).ToList();
                    foreach (Domain.Entities.Sistema.SessionVO session in sessions)
                    {
                        session.Expires = DateTime.Now.AddMinutes(Timeout.TotalMinutes);
                    }
                }
            }
            catch (Exception e)
            {
                WriteToEventLog(e, "ResetItemTimeout");
            }
        }

        /// <summary>
        /// No per-request state is kept, so there is nothing to set up here or clean up in
        /// EndRequest.
        /// </summary>
        public override void InitializeRequest(HttpContext context)
        {
        }

        public override void EndRequest(HttpContext context)
        {
        }

        /// <summary>
        /// Builds a new EventLog on each call, using the fixed source and log names in the fields.
        /// The entry holds the action name, the full exception text and its stack trace.
        /// </summary>
        private void WriteToEventLog(Exception e, string action)
        {
            EventLog eventLog = new EventLog();
            eventLog.Source = this.eventSource;
            eventLog.Log = this.eventLog;
            string str = "An exception occurred communicating with the data source.\n\n";
            string message = str + "Action: " + action + "\n\nException: " + (object)e + "\n\nStackTrace:\n" + e.StackTrace;
            eventLog.WriteEntry(message);
        }
    }
}
