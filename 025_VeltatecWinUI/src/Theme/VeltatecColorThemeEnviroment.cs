using Veltatec.Win.UI.Enums;

namespace Veltatec.Win.UI.Theme
{
    /// <summary>
    /// The theme of the running program, set once at start.
    /// </summary>
    public static class VeltatecColorThemeEnviroment
    {
        public static VeltatecColorTheme Tema { get; private set; } = new VeltatecColorTheme(ColorThemeEnum.Default);

        public static void SetTema(ColorThemeEnum colorTheme)
            => Tema = new VeltatecColorTheme(colorTheme);
    }
}
