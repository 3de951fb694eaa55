/*
 * Plain mutable holder for an index, a name and a description.
 */
namespace Veltatec.Util.Lib.Windows.IIS.DataSource {
    public class ApplicationDataSource {
        public int Index { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
