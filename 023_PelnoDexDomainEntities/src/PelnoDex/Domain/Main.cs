namespace PelnoDex.Domain
{
    /// <summary>
    /// Marks the ERP domain assembly, found through typeof(Main).Assembly (the report page looks enum types up in it).
    /// </summary>
    public class Main
    {
    }
}
