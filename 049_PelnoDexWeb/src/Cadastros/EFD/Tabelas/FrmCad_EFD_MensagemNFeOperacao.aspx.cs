/*
 * Edit page for MensagemNFeVO records. After the base load, Page_Load subscribes Master_OnFrmLoad,
 * which binds the code, description and observation fields, the last one a multi-line PTextArea.
 */
using System;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Web.Arguments;

namespace PelnoDex.Web.Cadastros.EFD.Tabelas
{
    public partial class FrmCad_EFD_MensagemNFeOperacao : WPCadastroOperacao
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.OnFrmLoad += new Delegates.FrmLoadEventHandler(Master_OnFrmLoad);
        }

        /// <summary>
        /// The new instance only provides the property lambdas passed to SetDataColumn.
        /// </summary>
        void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            var entityInstance = new MensagemNFeVO();

            this.txtCodigo.SetDataColumn(() => entityInstance.Id);
            this.txtDescricao.SetDataColumn(() => entityInstance.Descricao);
            this.txtObservacao.SetDataColumn(() => entityInstance.Observacao);
        }

        public new WMCadastroOperacao Master => (WMCadastroOperacao)base.Master;
    }
}
