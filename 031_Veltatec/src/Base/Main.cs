/*
 * Declares an empty Main type whose constructor does nothing.
 */
using Veltatec.Base.Utils;

namespace Veltatec.Base {
    public class Main {
        public Main()
        {
           
        }
    }
}
