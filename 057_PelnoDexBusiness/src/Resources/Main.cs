namespace PelnoDex.Resources
{
    /// <summary>
    /// Marks the assembly that carries the ERP's embedded SQL resources
    /// (PelnoDex.Resources.Resources.Sql.*), found through typeof(Main).Assembly.
    /// </summary>
    public class Main
    {
    }
}
