/*
 * Form for a CodigoConsumoAguaVO record. Page_Load runs the WPCadastroOperacao base load and then
 * subscribes Master_OnFrmLoad to the master's OnFrmLoad event. That handler binds the code box to
 * Id and the description box to Descricao, naming each property through a lambda.
 */
namespace PelnoDex.Web.Cadastros.NotaFiscal.Agua.Tabelas
{
    using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Agua;
    using PelnoDex.Web.Arguments;
    using PelnoDex.Web.Delegates;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls;
    using System;
    
    public partial class FrmCad_AguaCodigoConsumoOperacao : WPCadastroOperacao
    {
        protected PPanel pnlPrincipal;
        protected PTextBox txtCodigo;
        protected PTextBox txtDescricao;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // This is subscribed on every request, postbacks included, because each request builds
            // a new master instance. Without it SetDataColumn is never called for either box.
            this.Master.OnFrmLoad += Master_OnFrmLoad;
        }

        #region Events
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            var entityInstance = new CodigoConsumoAguaVO();
            txtCodigo.SetDataColumn(() => entityInstance.Id);
            txtDescricao.SetDataColumn(() => entityInstance.Descricao);
        }
        #endregion

        public new WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }
    }
}
