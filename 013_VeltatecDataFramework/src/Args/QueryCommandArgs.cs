/*
 * Holds the inputs for building one query command: the command, its attributes tree, an access
 * path, a Parent of the same type, and two flags.
 */
using Veltatec.Data.Framework.SqlCommand;

namespace Veltatec.Data.Framework.Args
{
	public class QueryCommandArgs
	{
		public QueryCommandArgs Parent { get; set; }
		public bool HasSharedKeys { get; set; }
		public string AccessPath { get; set; }
		public QueryCommand Command { get; set; }
		public AttributesTreeDictionary AttributesTree { get; set; }
		public bool IsAddSelectFieldCollection { get; set; } = true;
	}
}
