/*
 * Edit form for a point of sale. On load it binds the code, description and IP address text boxes
 * to PontoVendaVO properties. It also sets up an entity search field that picks the linked comanda
 * printer. That field is bound to the ImpressoraComanda reference, reads the printer's Id and
 * Descricao, and shows the description in a separate text box. It opens the printer consultation
 * page through the shared trigger-click and special-key handlers.
 */
namespace PelnoDex.Web.Cadastros.Atendimento
{
    using System;
    using Domain.Entities.Cadastro.Atendimento;
    using Veltatec.Data.Framework.Criteria;
    using Gui.Web.Pages;
    using UI.Entity.Extensions;

    public partial class FrmCad_PontoVendaOperacao : WPCadastroOperacao
    {
        #region Events

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.OnFrmLoad += Master_OnFrmLoad;
        }

        private void Master_OnFrmLoad(PelnoDex.Web.Arguments.FrmLoadEventArgs args)
        {
            var pontoVenda = new PontoVendaVO();

            // Código
            this.txtCodigo.SetDataColumn(() => pontoVenda.Id);

            // Descrição
            this.txtDescricao.SetDataColumn(() => pontoVenda.Descricao);

            // IP
            this.txtEnderecoIP.SetDataColumn(() => pontoVenda.EnderecoIP);

            // Impressora
            var impressora = new ImpressoraComandaVO();
            this.txtImpressora.SetDataColumn(() => pontoVenda.ImpressoraComanda);
            // These expressions name a separate ImpressoraComandaVO because the columns belong to
            // the printer entity, not to PontoVendaVO.
            this.txtImpressora.ExpressionList = ExpressionList.New(() => impressora.Id, () => impressora.Descricao);
            this.txtImpressora.DefaultTextControl = this.txtImpressoraDescricao;
            this.txtImpressora.ConsultaUrl = "~/Cadastros/Atendimento/FrmCad_ImpressoraComanda.aspx";
            this.txtImpressora.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtImpressora.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
        }

        #endregion

        #region Properties

        public new PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao)base.Master; }
        }

        #endregion
    }
}
