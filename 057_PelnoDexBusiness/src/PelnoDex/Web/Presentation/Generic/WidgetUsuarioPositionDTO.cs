namespace PelnoDex.Web.Presentation.Generic
{
    /// <summary>
    /// Where the user placed a widget on the home page: its column and its place in the column.
    /// </summary>
    public class WidgetUsuarioPositionDTO
    {
        public string WidgetName { get; set; }

        public int PositionX { get; set; }

        public int PositionY { get; set; }
    }
}
