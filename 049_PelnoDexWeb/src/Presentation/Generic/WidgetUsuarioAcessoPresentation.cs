using PelnoDex.Web.Presentation.Generic;

namespace PelnoDex.Web.Presentation.Generic
{
    public class WidgetUsuarioAcessoPresentation
    {
        /// <summary>
        /// Id do widget que o usuario deverá ter o acesso
        /// </summary>
        public double WidgetPageId
        {
            // Id of the widget page the user must have access to.
            get;
            set;
        }
    }
}
