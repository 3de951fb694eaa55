namespace Veltatec.NFe.Url
{
    /// <summary>
    /// Marks the NF-e service addresses' assembly, found through typeof(Main).Assembly (the report page looks enum types up in it).
    /// </summary>
    public class Main
    {
    }
}
