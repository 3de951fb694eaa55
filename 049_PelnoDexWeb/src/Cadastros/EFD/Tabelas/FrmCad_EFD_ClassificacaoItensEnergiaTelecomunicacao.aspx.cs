/*
 * Listing page that only forwards Page_Load to WPCadastro and exposes the master page cast to
 * WMCadastro.
 */
using System;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;

namespace PelnoDex.Web.Cadastros.EFD.Tabelas
{
    public partial class FrmCad_EFD_ClassificacaoItensEnergiaTelecomunicacao : WPCadastro
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }

        public new WMCadastro Master => (WMCadastro)base.Master;
    }
}
