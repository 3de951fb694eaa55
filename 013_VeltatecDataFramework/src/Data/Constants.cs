/*
 * Shared constants. ENTITY_KEY_SEPARATOR is a single pipe character.
 */
namespace Veltatec.Data.Framework.Data
{
	public static class Constants
	{
		public const string ENTITY_KEY_SEPARATOR = "|";
	}
}
