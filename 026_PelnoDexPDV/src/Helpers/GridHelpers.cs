/*
 * Event-handler delegate that takes a sender and RunEventArgs and returns a Task the caller can
 * await.
 */
namespace PelnoDex.PDV.Helpers
{
    internal delegate System.Threading.Tasks.Task RunEventHandler(object sender, RunEventArgs e);
}
