/*
 * Plain data holder with three PropertyInfo references named Father, Self and Child, a member
 * access path string and a Hidden flag that the constructor sets to false. It contains no logic of
 * its own.
 */
using System.Reflection;

using Veltatec.Data.Framework.Util;
using Veltatec.Data.Framework.Manager;

namespace Veltatec.Data.Framework.SqlCommand {
    public class PropertyNode {

        public PropertyNode() {
            Hidden = false;
        }

        public PropertyInfo Father {
            get;
            set;
        }

        public PropertyInfo Self {
            get;
            set;
        }

        public PropertyInfo Child {
            get;
            set;
        }

        public bool Hidden {
            get;
            set;
        }

        public string MemberAccessPath {
            get;
            set;
        }
    }
}
