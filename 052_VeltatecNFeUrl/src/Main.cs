namespace Veltatec.NFe.Url
{
    /// <summary>
    /// Marks the assembly of the NF-e service addresses
    /// (typeof(Main).Assembly), where the report page looks enums up.
    /// </summary>
    public class Main
    {
    }
}
