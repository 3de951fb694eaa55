// Stand-in for Ext.NET 1.x TaskManager: client-side timers; a task's Update direct event is raised by a post
// back like any other direct event.
using System.Web.UI;

namespace Ext.Net
{
    public class Task : XControl
    {
        public string TaskID { get; set; }
        public int Interval { get; set; }
        public bool AutoRun { get; set; } = true;
    }

    public class TaskManager : Component
    {
        public ItemsCollection<Task> Tasks => tasks ?? (tasks = new ItemsCollection<Task>(this));
        private ItemsCollection<Task> tasks;

        public void StartAll()
        {
            X.AddScript(ClientID + ".startAll();");
        }

        public void StopAll()
        {
            X.AddScript(ClientID + ".stopAll();");
        }
    }
}
