/*
 * Edit page for EfdClassificacaoItensEnergiaTelecomunicacaoVO records. After the base load,
 * Page_Load subscribes Master_OnFrmLoad, which binds the code and description fields to entity
 * properties.
 */
using System;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Web.Arguments;

namespace PelnoDex.Web.Cadastros.EFD.Tabelas
{
    public partial class FrmCad_EFD_ClassificacaoItensEnergiaTelecomunicacaoOperacao : WPCadastroOperacao
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.OnFrmLoad += new Delegates.FrmLoadEventHandler(Master_OnFrmLoad);
        }

        /// <summary>
        /// The instance is never read; it only lets the lambdas name the two bound properties.
        /// </summary>
        void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            var entityInstance = new EfdClassificacaoItensEnergiaTelecomunicacaoVO();

            this.txtCodigo.SetDataColumn(() => entityInstance.Id);
            this.txtDescricao.SetDataColumn(() => entityInstance.Descricao);
        }

        public new WMCadastroOperacao Master => (WMCadastroOperacao)base.Master;
    }
}
