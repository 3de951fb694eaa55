/*
 * Edit form for ClienteRotaSequenciaOrdemVO. When the master raises OnFrmLoad, it binds txtCodigo
 * to Id and txtDescricao to Descricao.
 */
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using System;

namespace PelnoDex.Web.Cadastros.Cliente.Tabelas
{
    public class FrmCad_ClienteRotaSequenciaOrdemOperacao : WPCadastroOperacao
    {
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Subscribed on every load, because the handler does not persist between requests.
            this.Master.OnFrmLoad += new PelnoDex.Web.Delegates.FrmLoadEventHandler(this.Master_OnFrmLoad);
          
        }

         private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            ClienteRotaSequenciaOrdemVO entityInstance = new ClienteRotaSequenciaOrdemVO();

            // The new instance only supplies the property path for each binding; its values are
            // not used.
            this.txtCodigo.SetDataColumn(() => entityInstance.Id);
            this.txtDescricao.SetDataColumn(() => entityInstance.Descricao);

        }

        public WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }
    }
}
