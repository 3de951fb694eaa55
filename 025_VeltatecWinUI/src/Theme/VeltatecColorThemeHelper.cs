using System.Windows.Forms;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Enums;
using Veltatec.Win.UI.Gui.UserControls.Bars;
using Veltatec.Win.UI.Gui.UserControls.Containers;
using Veltatec.Win.UI.Utils;

namespace Veltatec.Win.UI.Theme
{
    /// <summary>
    /// Applies a theme to a control tree: title and bottom bars take the theme, tab headers and
    /// flat buttons its colours.
    /// </summary>
    public static class VeltatecColorThemeHelper
    {
        public static void AplicarTema(Control control)
            => AplicarTema(control, VeltatecColorThemeEnviroment.Tema.ColorTheme);

        public static void AplicarTema(Control control, ColorThemeEnum colorTheme)
        {
            var tema = new VeltatecColorTheme(colorTheme);

            foreach (Control child in control.Controls)
            {
                switch (child)
                {
                    case UcHeaderBar headerBar:
                        headerBar.ColorTheme = colorTheme;
                        continue;
                    case ComponentBottomBar bottomBar:
                        bottomBar.ColorTheme = colorTheme;
                        continue;
                    case UcTabControl tabControl:
                        tabControl.HeaderColor = tema.TabHeaderColor;
                        tabControl.HeaderForeColor = tema.TabBackColor;
                        break;
                    case PButton button:
                        AplicarTemaBotao(button, tema);
                        continue;
                }

                AplicarTema(child, colorTheme);
            }
        }

        /// <summary>
        /// Flat buttons that take the theme get its hover colour and an icon in its colour.
        /// </summary>
        public static void AplicarTemaBotao(PButton button)
            => AplicarTemaBotao(button, VeltatecColorThemeEnviroment.Tema);

        private static void AplicarTemaBotao(PButton button, VeltatecColorTheme tema)
        {
            if (!button.ApplyTheme || button.FlatStyle != FlatStyle.Flat)
                return;

            button.FlatAppearance.MouseOverBackColor = tema.ButtonMouseOverBackColor;
            button.FlatAppearance.CheckedBackColor = tema.ButtonMouseOverBackColor;

            if (button.Image != null)
                button.Image = button.Image.ApplyColorSubstitution(tema.ContentBorderColor);
        }

        /// <summary>
        /// Buttons of a side menu: the theme's button colours and text in its main colour.
        /// </summary>
        public static void AplicarTemaMenuLateral(Control container)
        {
            var tema = VeltatecColorThemeEnviroment.Tema;

            foreach (Control child in container.Controls)
            {
                if (child is PButton button)
                {
                    AplicarTemaBotao(button, tema);
                    button.ForeColor = tema.MainColor;
                }
                else
                {
                    AplicarTemaMenuLateral(child);
                }
            }
        }
    }
}
