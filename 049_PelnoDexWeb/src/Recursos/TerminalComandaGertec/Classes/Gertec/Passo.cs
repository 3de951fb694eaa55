namespace Veltatec.Terminal.Gertec.Classes.Contract
{
    /// <summary>
    /// A step of a micro terminal's flow: it takes the typed word (DoPasso), tells the step that
    /// follows or the one before, and prints its prompt on the terminal's display.
    /// </summary>
    public abstract class Passo
    {
        /// <summary>
        /// Whether the step waits for the terminal's input (false while it is being processed).
        /// </summary>
        public bool IsReady { get; set; }

        /// <summary>
        /// How long a message stays on the display, in milliseconds.
        /// </summary>
        public int SleepTime { get; set; }

        /// <summary>
        /// Whether the step was reached going back from the next one.
        /// </summary>
        public bool IsPrevPasso { get; set; }

        public abstract bool DoPasso(string palavra);

        public abstract Passo NextPasso(string palavra);

        public abstract Passo PrevPasso(string palavra);

        public abstract void PrintTerminal(int terminalId);

        public virtual void Sleep()
        {
            System.Threading.Thread.Sleep(SleepTime);
        }
    }
}
