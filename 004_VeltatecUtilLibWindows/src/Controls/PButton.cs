using System.Windows.Forms;
using System.Drawing;
using Veltatec.Util.Lib.Windows.Properties;
using Veltatec.Common ;
using Veltatec.Common.Utils;

namespace Veltatec.Util.Lib.Windows.Controls
{
    /// <summary>
    /// Botao padrao utilizado no Controle de Despesas
    /// </summary>
    public class PButton : Button
    {
        #region Constructors
        /// <summary>
        /// Construtor de PButton que aplica o tema ao botao.
        /// </summary>
        public PButton()
            : base()
        {
            // Styling is applied in the constructor, so colors set later, for example by the
            // designer, override it.
            ConfigureButton(this);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Returning false hides the dotted focus rectangle, even when focus comes from the
        /// keyboard.
        /// </summary>
        protected override bool ShowFocusCues
        {
            get
            {
                return false;
            }

        }

        /// <summary>
        /// Indica se o tema deve ser aplicado ao botao.
        /// </summary>
        public bool ApplyTheme {get; set;} = true;

        #endregion

        #region Static Functions
        /// <summary>
        /// Aplica as cores a um botao.
        /// </summary>
        /// <param name="button">Botao a ser configurado.</param>
        public static void ConfigureButton(PButton button)
        {
            // A null button is ignored.
            if (button == null)
                return;

            
            button.ForeColor = Color.Black;
            button.BackColor = Color.White;
            button.ImageAlign = ContentAlignment.MiddleLeft;
            button.FlatStyle = FlatStyle.Flat;
            button.FlatAppearance.BorderSize = 1;
            button.FlatAppearance.BorderColor = Color.Silver;
            // A white pressed color keeps a click from darkening the button.
            button.FlatAppearance.MouseDownBackColor = Color.White;
            // Hover color from HSBColor, using Black's hue (GetHue reports 0) with 30 and 98 as
            // its other two arguments.
            button.FlatAppearance.MouseOverBackColor = (new HSBColor(Color.Black.GetHue(), 30, 98)).Color;
            button.FlatAppearance.CheckedBackColor = Color.Silver;
        }
        #endregion
    }
}
