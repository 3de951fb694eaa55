using System.Drawing;

namespace PelnoDex.Update.Database.Properties
{
    /// <summary>
    /// The updater's resources.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The window icon. Its file is not in the tree; the system's application icon stands in.
        /// </summary>
        internal static Icon veltatec_icon_1 => SystemIcons.Application;
    }
}
