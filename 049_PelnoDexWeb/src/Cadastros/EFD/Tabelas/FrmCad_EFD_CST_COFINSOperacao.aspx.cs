/*
 * Edit page for EfdCstCofinsVO records. Page_Load runs the base handler and then subscribes
 * Master_OnFrmLoad to the master's OnFrmLoad event. That handler binds the code, description and
 * four flag checkboxes to entity properties.
 */
using System;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Web.Arguments;

namespace PelnoDex.Web.Cadastros.EFD.Tabelas
{
    public partial class FrmCad_EFD_CST_COFINSOperacao : WPCadastroOperacao
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.OnFrmLoad += new Delegates.FrmLoadEventHandler(Master_OnFrmLoad);
        }

        /// <summary>
        /// The fresh instance only supplies the property lambdas; its values are never read here.
        /// </summary>
        void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            var entityInstance = new EfdCstCofinsVO();

            this.txtCodigo.SetDataColumn(() => entityInstance.Id);
            this.txtDescricao.SetDataColumn(() => entityInstance.Descricao);
            this.chkLucroPresumido.SetDataColumn(() => entityInstance.IsLucroPresumido);
            this.chkEntrada.SetDataColumn(() => entityInstance.IsEntrada);
            this.chkTributada.SetDataColumn(() => entityInstance.IsTributada);
            this.chkSimplesNacional.SetDataColumn(() => entityInstance.IsSimplesNacional);
        }

        public new WMCadastroOperacao Master => (WMCadastroOperacao)base.Master;
    }
}
