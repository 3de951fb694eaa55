/*
 * Four match modes, START, EXACT, END and ANY, valued 0 to 3.
 */
namespace Veltatec.Data.Framework.Criteria
{
    public enum MatchModeEnum
    {
        START,
         EXACT,
         END,
         ANY,
    }
}
