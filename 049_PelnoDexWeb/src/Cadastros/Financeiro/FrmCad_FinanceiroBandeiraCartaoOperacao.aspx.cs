/*
 * Edit form for one card brand. Page_Load attaches two master events. On form load, each input is
 * bound to a property of FinanceiroBandeiraCartaoVO. Before a manual save, the alteration date is
 * stamped on the entity the master passes in.
 */
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using System;

namespace PelnoDex.Web.Cadastros.Financeiro
{
    public partial class FrmCad_FinanceiroBandeiraCartaoOperacao : WPGenerica
    {
        /// <summary>
        /// These page controls are bound to entity properties in Master_OnFrmLoad.
        /// </summary>
        protected PPanel pnlPrincipal;
        protected PTextBox txtCodigo;
        protected PTextBox txtDescricao;
        protected PTextBox txtChaveTEF;
        protected PDateBox txtDataAlteracao;
        protected PCheckBox chkInativo;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            this.Master.OnFrmLoad += new PelnoDex.Web.Delegates.FrmLoadEventHandler(this.Master_OnFrmLoad);

            this.Master.OnManualSaveEntity += new PelnoDex.Web.Delegates.ManualOperationEventHandler(this.Master_OnManualSaveEntity);
        }

        /// <summary>
        /// The cast throws InvalidCastException if the master passes any other entity type.
        /// DataAlteracao gets the server's local time.
        /// </summary>
        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            ((FinanceiroBandeiraCartaoVO)args.EntityInstance).DataAlteracao = DateTime.Now;

            // This handler has no failing path, so it always reports the operation as OK.
            args.IsOperationOk = true;
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            FinanceiroBandeiraCartaoVO bandeiraCartao = new FinanceiroBandeiraCartaoVO();

            this.txtCodigo.SetDataColumn(() => bandeiraCartao.Id);
            this.txtDescricao.SetDataColumn(() => bandeiraCartao.Descricao);
            this.txtChaveTEF.SetDataColumn(() => bandeiraCartao.ChaveTEF);
            this.txtDataAlteracao.SetDataColumn(() => bandeiraCartao.DataAlteracao);
            this.chkInativo.SetDataColumn(() => bandeiraCartao.Inativo);
        }

        public new WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }
    }
}
