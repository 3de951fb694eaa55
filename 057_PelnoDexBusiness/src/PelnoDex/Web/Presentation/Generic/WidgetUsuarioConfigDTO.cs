namespace PelnoDex.Web.Presentation.Generic
{
    /// <summary>
    /// One widget the user may see, keyed by its access row, and whether it is shown.
    /// </summary>
    public class WidgetUsuarioConfigDTO
    {
        public string PrimaryKey { get; set; }

        public string Descricao { get; set; }

        public bool Exibir { get; set; }
    }
}
