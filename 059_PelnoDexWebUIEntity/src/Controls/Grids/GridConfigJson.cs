/*
 * Holds per-key grid settings meant to be kept in string-keyed dictionaries. Page entries carry a
 * visibility flag and a title. User entries carry two separate visibility flags, ConfigVisible and
 * ConfigVisibleConsulta, plus percentage and absolute widths. The static Show and Hidden fields
 * are each one shared instance, so changing a property on one of them changes it for every place
 * it was used.
 */
using System.Collections.Generic;

namespace PelnoDex.Web.UI.Entity.Controls.Grids
{
    #region Builder

    public class GridConfigPageJsonCollection : Dictionary<string, GridConfigPage> { }

    public class GridConfigPage
    {
        public GridConfigVisibleEnum ConfigVisible { get; set; }

        public string Title { get; set; }

        public GridConfigPage() { }

        public GridConfigPage(GridConfigVisibleEnum configVisible)
        {
            ConfigVisible = configVisible;
        }

        public GridConfigPage(GridConfigVisibleEnum configVisible, string title) : this(configVisible)
        {
            Title = title;
        }

        public static GridConfigPage Show = new GridConfigPage(GridConfigVisibleEnum.Show);

        public static GridConfigPage Hidden = new GridConfigPage(GridConfigVisibleEnum.Hidden);
    }

    public class GridConfigUsuarioJsonCollection : Dictionary<string, GridConfigUsuario> { }

    public class GridConfigUsuario
    {
        /// <summary>
        /// Indica se o campo está visivel ou não ao Usuário
        /// </summary>
        public GridConfigVisibleEnum ConfigVisible { get; set; }

        public GridConfigVisibleEnum ConfigVisibleConsulta { get; set; }

        public int WidthPercent;

        public int Width;

        public GridConfigUsuario() { }

        /// <summary>
        /// Only one of the two visibility flags is set, chosen by isConsulta. The other keeps the
        /// enum's default value.
        /// </summary>
        public GridConfigUsuario(GridConfigVisibleEnum configVisible, bool isConsulta = false)
        {
            if (isConsulta)
            {
                ConfigVisibleConsulta = configVisible;
            }
            else
            {
                ConfigVisible = configVisible;
            }
        }

        /// <summary>
        /// Both visibility flags keep the enum's default value. Only the widths are set.
        /// </summary>
        public GridConfigUsuario(int widthPercent, int width)
        {
            WidthPercent = widthPercent;
            Width = width;
        }

        /// <summary>
        /// Chains with isConsulta false, so only ConfigVisible is set before the widths.
        /// </summary>
        public GridConfigUsuario(GridConfigVisibleEnum configVisible, int widthPercent, int width) : this(configVisible, false)
        {
            WidthPercent = widthPercent;
            Width = width;
        }

        public static GridConfigUsuario Show = new GridConfigUsuario(GridConfigVisibleEnum.Show);

        public static GridConfigUsuario Hidden = new GridConfigUsuario(GridConfigVisibleEnum.Hidden);
    }

    #endregion
}
