/*
 * Edit form for EfdVersaoLayoutContribuicoesVO records. Page_Load subscribes Master_OnFrmLoad to
 * the master's OnFrmLoad event. When the master raises that event, the handler binds the code,
 * description and start and end date controls to the matching entity properties. No save
 * validation is attached, so saving is left entirely to the master.
 */
namespace PelnoDex.Web.Cadastros.EFD.Tabelas
{
    using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
    using PelnoDex.Web.Arguments;
    using PelnoDex.Web.Delegates;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls;
    using System;

    public partial class FrmCad_EFD_VersaoLayoutContribuicoesOperacao : WPCadastroOperacao
    {
        protected PPanel pnlPrincipal;

        protected PTextBox txtCodigo;

        protected PTextBox txtDescricao;

        protected PDateBox txtDataInicio;

        protected PDateBox txtDataFinal;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Subscribed after the base Page_Load, so the binding waits until the master raises
            // OnFrmLoad.
            this.Master.OnFrmLoad += Master_OnFrmLoad;
        }

        public new WMCadastroOperacao Master
        {
            get
            {
                return (WMCadastroOperacao)base.Master;
            }
        }

        /// <summary>
        /// Metodo chamado ao carregar a tela.
        /// </summary>
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // The fresh instance only supplies the property expressions that SetDataColumn uses to
            // know which column each control is bound to.
            EfdVersaoLayoutContribuicoesVO efdVersaoLayoutContribuicoesVO = new EfdVersaoLayoutContribuicoesVO();
            this.txtCodigo.SetDataColumn(() => efdVersaoLayoutContribuicoesVO.Id);
            this.txtDescricao.SetDataColumn(() => efdVersaoLayoutContribuicoesVO.Descricao);
            this.txtDataInicio.SetDataColumn(() => efdVersaoLayoutContribuicoesVO.DataInicio);
            this.txtDataFinal.SetDataColumn(() => efdVersaoLayoutContribuicoesVO.DataFinal);
        }
    }
}
