using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace PelnoDex.Web.Cadastros.EFD.Tabelas
{
    using Veltatec.Data.Framework.Enum;
    using PelnoDex.Web.Arguments;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.UI.Entity.Controls.Grids;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using System;
    using Ext.Net;
    using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;

    public partial class FrmCad_EFD_CST_PIS : WPCadastro
    {
        /// <summary>
        /// Método executado quando a página é carregada.
        /// </summary>
        /// <param name="sender">Parâmetro recebido</param>
        /// <param name="e">Parâmetro recebido</param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            // Only the base behaviour runs; the form has no events or bindings of its own.
            base.Page_Load(sender, e);
        }
     
        #region Propriedades
        /// <summary>
        /// Obtém a página mestre que contém os controles internos do formulário.
        /// </summary>
        public new WMCadastro Master
        {
            // The cast assumes a WMCadastro master; any other master throws InvalidCastException.
            get { return (WMCadastro)base.Master; }
        }
        #endregion
    }
}
