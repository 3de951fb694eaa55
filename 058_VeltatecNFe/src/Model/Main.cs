namespace Veltatec.NFe.Model
{
    /// <summary>
    /// Marks the assembly of the NF-e model
    /// (typeof(Main).Assembly), where the report page looks enums up.
    /// </summary>
    public class Main
    {
    }
}
