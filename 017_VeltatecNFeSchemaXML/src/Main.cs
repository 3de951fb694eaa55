/*
 * Empty class whose type locates this assembly's embedded schema resources.
 */
namespace Veltatec.NFe.SchemaXML {
    class Main {
        public Main() {
        }
    }
}
