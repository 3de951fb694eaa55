/*
 * List page for monthly sales goals that adds nothing to the base registration page.
 */
using System;
using System.Web;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Domain.Enums;
using PelnoDex.Web.UI.Entity.Extensions;
using Ext.Net;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Cadastros.Atendimento
{
    public partial class FrmCad_MetaMensal : PelnoDex.Web.Gui.Web.Pages.WPCadastro
    {
        /// <summary>
        /// Re-declares Master with a cast to WMCadastro.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMCadastro Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMCadastro)base.Master; }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            // Loading is left entirely to the base page.
            base.Page_Load(sender, e);
        }
    }
}
