/*
 * Holds a single public string constant, PAF_MD5, for use elsewhere in the program.
 */
namespace Veltatec.NFe.Util.Constants
{
    public static class Consts
    {
        public const string PAF_MD5 = "0354cdca1d69c1f4f2f0f2027cbd21d9";
    }
}
