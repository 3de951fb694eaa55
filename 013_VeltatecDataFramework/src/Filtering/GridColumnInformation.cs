/*
 * Holds a grid column's DataIndex and Width as two plain settable properties.
 */
namespace Veltatec.Data.Framework.Filtering
{
    using Veltatec.Data.Framework.Extensions;

    public class GridColumnInformation
    {
        public string DataIndex { get; set; }

        public int Width { get; set; }

        public GridColumnInformation()
        {
        }
    }
}
