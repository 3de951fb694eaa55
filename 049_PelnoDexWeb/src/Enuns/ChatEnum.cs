namespace PelnoDex.Web.Enuns
{
    /// <summary>
    /// Mixes target kinds (Usuario, Grupo) with positions (Top, Bottom). Values are implicit, so
    /// reordering changes them.
    /// </summary>
    public enum ChatEnum
    {
        Usuario,
        Grupo,     
        Top,
        Bottom,
        /// <summary>The "seen" tooltip of a message (id 1, as the desktop chat names it).</summary>
        MessageVisualized = 1
    }
}
