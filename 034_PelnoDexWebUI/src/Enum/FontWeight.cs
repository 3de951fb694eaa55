/*
 * Normal is set to 0, so it is the default value, and Bold follows as 1.
 */
namespace PelnoDex.Web.UI.Enum
{
    public enum FontWeight
    {
        Normal = 0,
        Bold
    }
}
