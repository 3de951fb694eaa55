namespace PelnoDex.Domain
{
    /// <summary>
    /// Marks the assembly of the ERP entities and enums
    /// (typeof(Main).Assembly), where the report page looks enums up.
    /// </summary>
    public class Main
    {
    }
}
