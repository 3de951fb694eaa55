/*
 * Edit form for a comanda printer record. Page_Load hooks two events of the typed operation
 * master. When the form loads, each input is bound to a property of ImpressoraComandaVO. When the
 * master fills the form by hand, the stored printer is selected in the combo. The printer combo
 * lists the printers installed on the machine that runs this page, so the choices come from the
 * server, not from the browser.
 */
namespace PelnoDex.Web.Cadastros.Atendimento
{
    using System;
    using System.Drawing.Printing;
    using Arguments;
    using Domain.Entities.Cadastro.Atendimento;
    using Ext.Net;
    using Gui.Web.Pages;
    using UI.Entity.Controls;
    using UI.Entity.Extensions;
    using UI.Entity.Utils;

    public partial class FrmCad_ImpressoraComandaOperacao : WPCadastroOperacao
    {
        #region Events

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnManualFillForm += Master_OnManualFillForm;
        }

        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            // The cast throws if the master hands over an entity that is not an
            // ImpressoraComandaVO.
            var impressora = (ImpressoraComandaVO)args.EntityInstance;

            // Caminho holds a printer name, which matches the value given to each combo item
            // below; the select event is fired as well as the value being set.
            ExtHelper.CallSetValueAndFireSelect(cmbImpressora, impressora.Caminho);
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            var impressora = new ImpressoraComandaVO();

            // The local instance exists only so the lambdas can name its properties; this method
            // keeps no reference to it.
            this.txtCodigo.SetDataColumn(() => impressora.Id);

            // Empresa
            this.txtEmpresa.SetDataColumn(() => impressora.Empresa);
            this.txtEmpresa.DefaultTextControl = this.txtEmpresaDescricao;
            this.txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            this.txtEmpresa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtEmpresa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Descrição
            this.txtDescricao.SetDataColumn(() => impressora.Descricao);

            // Impressora
            foreach (String printer in PrinterSettings.InstalledPrinters)
            {
                // Text and value are both the printer name, so the printer name is what gets
                // stored in Caminho.
                this.cmbImpressora.Items.Add(new ListItem(printer, printer));
            }
            this.cmbImpressora.SetDataColumn(() => impressora.Caminho);

            // Impressão automática
            this.chkIsAutomatica.SetDataColumn(() => impressora.IsAutomatica);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Hides the base Master with the typed operation master, whose events are used above; the
        /// cast throws if the page sits under any other master type.
        /// </summary>
        public new Gui.Master.Pages.WMCadastroOperacao Master
        {
            get { return (Gui.Master.Pages.WMCadastroOperacao)base.Master; }
        }

        #endregion
    }
}
