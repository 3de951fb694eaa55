/*
 * Stores ASP.NET session state as SessionVO rows, keyed by session id plus the application's
 * virtual path, with the items serialized to Base64 text. A request reads a row through GetItem or
 * GetItemExclusive, which hand out a new lock id. It later writes back with
 * SetAndReleaseItemExclusive or unlocks with ReleaseItemExclusive, and those updates only match
 * the row when the same lock id is passed back. Expiry slides: writes, releases and resets move
 * Expires forward by the configured Timeout, and a read deletes rows that have already expired.
 * Initialize must run first, because every query filters on ApplicationName and every expiry uses
 * Timeout.
 */
using System;
using System.Web.SessionState;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Diagnostics;
using System.IO;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;

using PelnoDex.Domain.Entities.Sistema;

using System.Linq;

using PelnoDex.Web.Util;

using Veltatec.Base.Utils;



namespace PelnoDex.Web.Sistema
{
  public class CustomSessionStoreProvider : SessionStateStoreProviderBase
  {
    #region Private Variables...
    private readonly string eventSource = "CustomSessionStoreProvider";
    private readonly string eventLog = "ZenteBex";
    /// <summary>
    /// Session lifetime taken from WebConfigUtils.SessionTimeOut. Every Expires calculation uses it
    /// instead of any timeout argument the runtime passes in.
    /// </summary>
    private TimeSpan Timeout;
    /// <summary>
    /// Set from the application's virtual path, so applications sharing the table only see their
    /// own rows.
    /// </summary>
    private string pApplicationName;
    #endregion

    #region Public Properties...
    public string ApplicationName => pApplicationName;
    /// <summary>
    /// The default of true does not survive Initialize, which clears it unless the config asks for
    /// logging.
    /// </summary>
    public bool WriteExceptionsToEventLog { get; set; } = true;
    #endregion

    #region Public Methods...
    public override void Initialize(string name, NameValueCollection config)
    {
      if (config == null)
        throw new ArgumentNullException("config");

      if (name == null || name.Length == 0)
        name = "CustomSessionStateStore";

      // Remove runs before Add because NameValueCollection.Add appends to an existing key instead
      // of replacing its value.
      if (string.IsNullOrEmpty(config["description"]))
      {
        config.Remove("description");
        config.Add("description",
        "Custom Session State Store provider");
      }

      base.Initialize(name, config);

      pApplicationName = HttpRuntime.AppDomainAppVirtualPath;
      Int32 iTimeout = WebConfigUtils.SessionTimeOut;

      // Minutes become a TimeSpan; for example SessionTimeOut 20 gives 00:20:00.
      Timeout = new TimeSpan(0, iTimeout, 0);

      WriteExceptionsToEventLog = false;

      // Any casing of "true" turns logging on, because of ToUpper; any other value leaves it off.
      if (config["writeExceptionsToEventLog"] != null)
      {
        if (config["writeExceptionsToEventLog"].ToUpper() == "TRUE")
          WriteExceptionsToEventLog = true;
      }
    }

    public override void Dispose(){}

    public override bool SetItemExpireCallback(
    SessionStateItemExpireCallback expireCallback)
    {
      // Returning false tells the runtime this store raises no expiry callbacks.
      return false;
    }

    public override void SetAndReleaseItemExclusive(HttpContext context,
       string id, SessionStateStoreData item, object lockId, bool newItem)
    {
      try
      {
        // Serialized once before either branch; the cast requires the runtime's collection type.
        String serializedItems = Serialize((SessionStateItemCollection)item.Items);

        if (newItem)
        {
          SessionVO session = new SessionVO();

          // Before inserting, clears out a row with this id that has already expired; a live row
          // with the same id is left in place.
          EntityUtils.DeleteSingleOperation(
                session,
                DetachedCriteria.New(
                   () => session.SessionId == id,
                   () => session.ApplicationName == ApplicationName,
                   () => session.Expires < DateTime.Now));



          session = new SessionVO();

          session.SessionId = id;
          session.ApplicationName = ApplicationName;
          session.Created = DateTime.Now;
          // For example, Timeout 20 minutes at 10:00 gives Expires 10:20.
          session.Expires = DateTime.Now.AddMinutes(Timeout.TotalMinutes);
          session.LockDate = DateTime.Now;
          session.LockId = 0;
          session.Timeout = Timeout.TotalMinutes;
          session.Locked = false;
          session.SessionItems = serializedItems;
          session.Flags = 0;
           
          EntityUtils.InsertSingleOperation(session);
        }
        else
        {
          SessionVO session = new SessionVO();

          session.MakeLoaded();
          session.Expires = DateTime.Now.AddMinutes(Timeout.TotalMinutes);
          session.SessionItems = serializedItems;
          session.Locked = false;
           
          // Writes only these three columns, and only when LockId matches the id handed out at
          // read time, so a caller with an outdated lock id changes nothing.
          EntityUtils.SaveSingleOperation(
                session,
                ExpressionList.New(
                     () => session.Expires,
                     () => session.SessionItems,
                     () => session.Locked),
                DetachedCriteria.New(
                     () => session.SessionId == id,
                     () => session.ApplicationName == ApplicationName,
                     () => session.LockId == ConvertibleUtils.ToDouble(lockId)));

        }
      }
      catch (Exception e)
      {
        // When logging is on, the exception is recorded and not rethrown; otherwise it propagates.
        if (WriteExceptionsToEventLog)
          WriteToEventLog(e, "SetAndReleaseItemExclusive");
        else
          throw;
      }
    }

    public override SessionStateStoreData GetItem(HttpContext context,
      string id, out bool locked,
      out TimeSpan lockAge, out object lockId,
      out SessionStateActions actionFlags)
    {
      return GetSessionStoreItem(false, context, id, out locked,
                out lockAge, out lockId, out actionFlags);
    }

    public override SessionStateStoreData GetItemExclusive(HttpContext context,
      string id, out bool locked,
      out TimeSpan lockAge, out object lockId,
      out SessionStateActions actionFlags)
    {
      return GetSessionStoreItem(true, context, id, out locked,
           out lockAge, out lockId, out actionFlags);
    }

    /// <summary>
    /// Shared read path. It optionally marks the row locked, loads the row's columns, deletes the
    /// row if it has expired, and for a live unlocked row issues the next lock id before rebuilding
    /// the items.
    /// </summary>
    private SessionStateStoreData GetSessionStoreItem(bool lockRecord,
      HttpContext context,
      string id, out bool locked,
      out TimeSpan lockAge, out object lockId,
      out SessionStateActions actionFlags)
    {
      try
      {
        SessionStateStoreData ssStoreData = null;
         
        // Out parameters get "no session" defaults first, so every path returns them assigned.
        lockAge = TimeSpan.Zero;
        lockId = null;
        locked = false;
        actionFlags = SessionStateActions.None;

        string serializedItems="";
        bool foundRecord = false;
        bool deleteRecord = false;
        int timeout = 0;

        if (lockRecord)
        {
          SessionVO session = new SessionVO();

          session.MakeLoaded();

          // Exclusive read: stamps Locked and LockDate on an unexpired row. If the update changes
          // no rows, locked is reported as true.
          session.Locked = true;
          session.LockDate = DateTime.Now;

          int lockRecordUpdateResult =
                EntityUtils.SaveSingleOperation(
                 session,
                 ExpressionList.New(
                     () => session.Locked,
                     () => session.LockDate),
                 DetachedCriteria.New( () => session.SessionId == id,
                             () => session.ApplicationName == ApplicationName,
                             () => session.Expires > DateTime.Now ));

          if (lockRecordUpdateResult == 0)
            locked = true;
          else
            locked = false;
        }


        SessionVO sessionVO = new SessionVO();

        // Reads every row for this id and application. If there are several, the last one's values
        // win in the loop below.
        IList<SessionVO> sessions = EntityUtils.GetAll(sessionVO,
                              ExpressionList.New( ()=> sessionVO.Expires,
                                      ()=> sessionVO.SessionItems,
                                      ()=> sessionVO.LockId,
                                      ()=> sessionVO.LockDate,
                                      ()=> sessionVO.Flags,
                                      ()=> sessionVO.Timeout ),
                              DetachedCriteria.New(() => sessionVO.SessionId == id, () => sessionVO.ApplicationName == ApplicationName));

        foreach(SessionVO sv in sessions)
        {
          DateTime Expires = sv.Expires;

          // An expired row is marked for deletion and reported as unlocked; foundRecord stays
          // false, so no data is returned.
          if (Expires < DateTime.Now)
          {
            locked = false;
            deleteRecord = true;
          }
          else
            foundRecord = true;

          serializedItems = sv.SessionItems;
          lockId = sv.LockId;
          // For example, LockDate 10:00 read at 10:03 gives a lock age of 3 minutes.
          lockAge = DateTime.Now.Subtract(sv.LockDate);
          // The stored number is cast straight to SessionStateActions; the 1 written by
          // CreateUninitializedItem is read back this way.
          actionFlags = (SessionStateActions)sv.Flags;
          timeout = ConvertibleUtils.ToInteger(sv.Timeout);
        }

        if (deleteRecord)
        {
          SessionVO session = new SessionVO();
           
          EntityUtils.DeleteSingleOperation(
            session,
            DetachedCriteria.New(
               () => session.SessionId == id,
               () => session.ApplicationName == ApplicationName));

        }

        if (!foundRecord)
        {
          locked = false;
        }


        // Only a live row that is not reported locked gets a new lock id and returns data.
        if (foundRecord && !locked)
        {
          // For example, a stored LockId of 4 becomes 5. The caller must pass 5 back to set,
          // release or remove the item.
          lockId = ConvertibleUtils.ToInteger(lockId) + 1;



          SessionVO session = new SessionVO();

          session.MakeLoaded();

          session.LockId = ConvertibleUtils.ToDouble(lockId);
          // Clearing Flags means the initialize action is reported only on the first read after
          // creation.
          session.Flags = 0;
           
          int lockResult = EntityUtils.SaveSingleOperation(session,
                                ExpressionList.New(
                                   () => session.LockId,
                                   () => session.Flags),
                                DetachedCriteria.New(
                                   () => session.SessionId == id,
                                   () => session.ApplicationName == ApplicationName));


          // Rows created uninitialized hold empty items, so a fresh empty store with the
          // configured Timeout is returned instead of deserializing.
          if (actionFlags == SessionStateActions.InitializeItem)
          {
            ssStoreData = CreateNewStoreData(context, ConvertibleUtils.ToInteger(Timeout.TotalMinutes));
          }
          else
          {
            // Uses the timeout stored on the row, converted to whole minutes.
            ssStoreData = Deserialize(context, serializedItems, timeout);
          }
        }
         
        // Null when no live row was found or the row is reported locked; the out values tell the
        // runtime which case applies.
        return ssStoreData;
      }
      catch (Exception e)
      {
        if (WriteExceptionsToEventLog)
        {
          WriteToEventLog(e, "GetSessionStoreItem");
          throw;
        }
        else
        {
          throw;
        }
      }
    }

    /// <summary>
    /// Writes the collection through a BinaryWriter into memory and Base64-encodes it; null items
    /// produce an empty string.
    /// </summary>
    private string Serialize(SessionStateItemCollection items)
    {
      try
      {
        MemoryStream ms = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(ms);

        if (items != null)
          items.Serialize(writer);

        // Closing flushes the writer; MemoryStream.ToArray still works after the stream is closed.
        writer.Close();

        return Convert.ToBase64String(ms.ToArray());
      }
      catch
      {
        throw;
      }
    }

    /// <summary>
    /// Inverse of Serialize. An empty string decodes to zero bytes and yields an empty collection
    /// instead of a read error.
    /// </summary>
    private SessionStateStoreData Deserialize(HttpContext context,
                        string serializedItems, int timeout)
    {
      MemoryStream ms =
               new MemoryStream(Convert.FromBase64String(serializedItems));

      SessionStateItemCollection sessionItems =
                      new SessionStateItemCollection();

      if (ms.Length > 0)
      {
        BinaryReader reader = new BinaryReader(ms);
        sessionItems = SessionStateItemCollection.Deserialize(reader);
      }

      return new SessionStateStoreData(sessionItems,
                 SessionStateUtility.GetSessionStaticObjects(context), timeout);
    }

    /// <summary>
    /// Unlocks without saving items, and also slides Expires forward. It only matches when lockId
    /// equals the stored LockId.
    /// </summary>
    public override void ReleaseItemExclusive(HttpContext context,
                                             string id, object lockId)
    {
      try
      {
        SessionVO session = new SessionVO();

        session.MakeLoaded();

        session.Locked = false;
        session.Expires = DateTime.Now.AddMinutes(Timeout.TotalMinutes);
         
        int releaseResult =
          EntityUtils.SaveSingleOperation(session,
                                      ExpressionList.New(
                                            () => session.Locked,
                                            () => session.Expires),
                                      DetachedCriteria.New(
                                            () => session.SessionId == id,
                                            () => session.ApplicationName == ApplicationName,
                                            () => session.LockId == ConvertibleUtils.ToDouble(lockId)));

      }
      catch (Exception e)
      {
        if (WriteExceptionsToEventLog)
          WriteToEventLog(e, "ReleaseItemExclusive");
        else
          throw;
      }
    }

    /// <summary>
    /// Deletes the row only when the caller's lock id matches the stored one.
    /// </summary>
    public override void RemoveItem(HttpContext context,
       string id, object lockId, SessionStateStoreData item)
    {
      try
      {
        SessionVO session = new SessionVO();

        int removeItemResult = EntityUtils.DeleteSingleOperation(
            session,
            DetachedCriteria.New(
               () => session.SessionId == id,
               () => session.ApplicationName == ApplicationName,
               () => session.LockId == ConvertibleUtils.ToDouble(lockId)));
         
      }
      catch (Exception e)
      {
        if (WriteExceptionsToEventLog)
          WriteToEventLog(e, "RemoveItem");
        else
          throw;
      }
    }

    /// <summary>
    /// Inserts a placeholder row with empty items and Flags 1, so the next read reports
    /// InitializeItem. The configured Timeout is used, not the timeout argument.
    /// </summary>
    public override void CreateUninitializedItem(HttpContext context,
        string id, int timeout)
    {
      try
      {
        SessionVO session = new SessionVO();
         
        session.SessionId = id;
        session.ApplicationName = ApplicationName;
        session.Created = DateTime.Now;
        session.Expires = DateTime.Now.AddMinutes(Timeout.TotalMinutes);
        session.LockDate = DateTime.Now;
        session.LockId = 0;
        session.Timeout = Timeout.TotalMinutes;
        session.Locked = false;
        session.SessionItems = "";
        session.Flags = 1;

        EntityUtils.InsertSingleOperation(session);
      }
      catch (Exception e)
      {
        if (WriteExceptionsToEventLog)
          WriteToEventLog(e, "CreateUninitializedItem");
      }
    }

    /// <summary>
    /// Empty item collection plus the application's static session objects for this context.
    /// </summary>
    public override SessionStateStoreData CreateNewStoreData(HttpContext context,
     int timeout)
    {
      try
      {
        return new SessionStateStoreData(new SessionStateItemCollection(),
            SessionStateUtility.GetSessionStaticObjects(context), timeout);
      }
      catch
      {
        throw;
      }
    }

    /// <summary>
    /// Slides Expires forward by Timeout without checking or changing the lock.
    /// </summary>
    public override void ResetItemTimeout(HttpContext context, string id)
    {
      try
      {
        SessionVO session = new SessionVO();

        session.MakeLoaded();

        session.Expires = DateTime.Now.AddMinutes(Timeout.TotalMinutes);
         
        int resetResult = EntityUtils.SaveSingleOperation(
                              session,
                              ExpressionList.New(
                                    () => session.Expires),
                              DetachedCriteria.New(
                                    () => session.SessionId == id,
                                    () => session.ApplicationName == ApplicationName));


      }
      catch (Exception e)
      {
        if (WriteExceptionsToEventLog)
          WriteToEventLog(e, "ResetItemTimeout");
        else
          throw;
      }
    }

    /// <summary>
    /// Nothing is kept per request, so the request hooks are empty.
    /// </summary>
    public override void InitializeRequest(HttpContext context) { }

    public override void EndRequest(HttpContext context) { }


    #endregion

    #region Private Methods...
    /// <summary>
    /// Builds one entry holding the action name, the exception text and its stack trace.
    /// </summary>
    private void WriteToEventLog(Exception e, string action)
    {
      // Entries go to the "ZenteBex" log under this provider's source; the source must exist or
      // be creatable by the process.
      EventLog log = new EventLog();

      log.Source = eventSource;
      log.Log = eventLog;

      string message = "An exception occurred communicating with the data source.\n\n";
      message += "Action: " + action + "\n\n" + "Exception: " + e?.ToString();

      message += "\n\nStackTrace:\n" + e.StackTrace;

      log.WriteEntry(message);
    }
    #endregion
  }
}
