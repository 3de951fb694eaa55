namespace Veltatec.Terminal.Gertec.Classes
{
    /// <summary>
    /// A Gertec micro terminal of the comanda service: the terminal's number, which each step
    /// prints for (the connection, display and keys are the site's MicroTerminalVeltatec).
    /// </summary>
    public class MicroTerminal
    {
        public int Id { get; set; }
    }
}
