// Stand-in for the Gertec micro-terminal library: a terminal with its id, and the step (Passo) of a
// terminal's flow, which the ERP web's steps override.
using System.Threading;

namespace Veltatec.Terminal.Gertec.Classes
{
    public class MicroTerminal
    {
        public int Id { get; set; }
    }
}

namespace Veltatec.Terminal.Gertec.Classes.Contract
{
    public abstract class Passo
    {
        public bool IsReady { get; set; }
        public bool IsPrevPasso { get; set; }
        // Milliseconds a message stays on the display.
        public int SleepTime { get; set; }

        public virtual void Sleep()
        {
            Thread.Sleep(SleepTime);
        }

        public abstract bool DoPasso(string palavra);
        public abstract Passo NextPasso(string palavra);
        public abstract Passo PrevPasso(string palavra);
        public abstract void PrintTerminal(int terminalId);
    }
}
