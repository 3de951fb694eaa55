namespace Veltatec.Win.UI.Enums
{
    /// <summary>
    /// Colour themes of the screens; the name is what the settings store.
    /// </summary>
    public enum ColorThemeEnum
    {
        Default,
        Black,
        Light,
        Red,
        VeltatecMain,
        AzulOpaco
    }
}
