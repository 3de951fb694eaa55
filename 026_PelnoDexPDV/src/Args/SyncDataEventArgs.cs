using System;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Args;

/// <summary>
/// Reports progress on one entity during synchronization; the parameterless constructor leaves
/// Entity null, and both derived values then return null.
/// </summary>
public class SyncDataEventArgs : EventArgs {
    /// <summary>
    /// Pega ou Seta a entity
    /// </summary>
    public PdvEntity? Entity {
        get;
        set;
    }

    /// <summary>
    /// Obtém a entity id.
    /// </summary>
    public string? EntityId => Entity?.FirstKey!.OnlyNumericChars();

    /// <summary>
    /// Obtém a entity description
    /// </summary>
    public string? EntityDescription => Entity?.TableAttribute?.Description?.FormatString();


    public SyncDataEventArgs() {
    }

    public SyncDataEventArgs(PdvEntity entity) {
        Entity = entity;
    }
}

/// <summary>
/// Wraps a failure raised during synchronization so that listeners receive the exception itself.
/// </summary>
public class SyncDataErrorEventArgs : EventArgs {
    /// <summary>
    /// Pega ou Seta o object error
    /// </summary>
    public Exception Error {
        get;
        set;
    }

    public SyncDataErrorEventArgs(Exception error) {
        Error = error;
    }
}

/// <summary>
/// Raised once an entity finishes synchronizing, with TotalCount holding how many records were
/// handled.
/// </summary>
public class SyncDataCompletedEventArgs : SyncDataEventArgs {
    /// <summary>
    /// Pega ou Seta o count total
    /// </summary>
    public long TotalCount {
        get;
        set;
    }

    public SyncDataCompletedEventArgs(PdvEntity entity, long totalCount) : base(entity) {
        TotalCount = totalCount;
    }
}

/// <summary>
/// Has the same shape as the completed args but is a separate type, so save handlers for received
/// data and completion handlers cannot be mixed up.
/// </summary>
public class ReceiveDataSaveEventArgs : SyncDataEventArgs {
    /// <summary>
    /// Pega ou Seta o count total
    /// </summary>
    public long TotalCount {
        get; 
        set;
    }

    public ReceiveDataSaveEventArgs(PdvEntity entity, long totalCount) : base(entity) {
        TotalCount = totalCount;
    }
}
