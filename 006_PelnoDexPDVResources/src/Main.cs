/*
 * Declares the public class Main, which has no members.
 */
namespace PelnoDex.PDV.Resources
{
    public class Main
    {
    }
}
