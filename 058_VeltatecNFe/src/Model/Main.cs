namespace Veltatec.NFe.Model
{
    /// <summary>
    /// Marks the NF-e model's assembly, found through typeof(Main).Assembly (the report page looks enum types up in it).
    /// </summary>
    public class Main
    {
    }
}
