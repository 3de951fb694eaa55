/*
 * Callback receiving the new IntegratorStatus directly, without an event-args wrapper.
 */
using Veltatec.NFe.Monitor.Enums;

namespace Veltatec.NFe.Monitor.Delegates
{
    public delegate void ChangeStatusEventHandler(IntegratorStatus status);
}
