/*
 * Declares only a Master property that casts the base master page to WMCadastro, so members of
 * that type can be reached without a cast at each use.
 */
using Veltatec.Data.Framework.Enum;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace PelnoDex.Web.Cadastros.EFD.Tabelas
{
    public partial class FrmCad_EFD_CST_IPI : WPCadastro
    {
        #region Propriedades
        /// <summary>
        /// Obtém a página mestre que contém os controles internos do formulário.
        /// </summary>
        public new WMCadastro Master
        {
            // Throws InvalidCastException under any other master type.
            get { return (WMCadastro)base.Master; }
        }
        #endregion
    }
}
