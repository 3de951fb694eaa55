/*
 * Three filter display states: Show is 0, Hidden is 1 and Extra is 2.
 */
namespace Veltatec.Data.Framework.Filtering
{
	public enum FilterConfigEnum
	{
		Show,
		Hidden,
		Extra
	}
}
