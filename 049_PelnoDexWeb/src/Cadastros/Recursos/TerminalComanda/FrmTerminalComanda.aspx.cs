/*
 * Lets the user pick a company and switch the terminal comanda feature on or off, then stores that
 * choice in a TerminalComandaVO record. Page_Load wires up the company lookup and the confirm
 * button on every request. On the first request only, it fills the form from the first
 * TerminalComandaVO returned. btnConfirmar_Click starts or stops TerminalComandaGertecAssistent
 * according to the checkbox. It then updates or creates that record and saves it, and shows any
 * exception as an application error.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Recursos.TerminalComandaGertec;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Linq;

namespace PelnoDex.Web.Cadastros.Recursos.TerminalComanda
{
    public partial class FrmTerminalComanda : WPGenerica
    {
        #region Public

        /// <summary>
        /// Typed view of the master; the cast throws if the master is not a WMGenericBase.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }

        #endregion

        

        #region Life Cycle

        protected override void Page_Load(Object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The instance exists only so the lambda can name the Empresa column.
            var entityInstance = new TerminalComandaVO();

            txtEmpresa.SetDataColumn(() => entityInstance.Empresa);
            txtEmpresa.DefaultTextControl = txtEmpresaDescricao;
            txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";

            txtEmpresa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtEmpresa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Attached outside the IsPostBack check, because each request builds a new page and
            // the handler must be present when the direct event comes back.
            btnConfirmar.DirectClick += btnConfirmar_Click;

            if (!this.IsPostBack)
            {
                // This client-side setup of the back button runs only on the first render.
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                btnVoltar.IsBlockScreen = false;

                TerminalComandaVO terminalComanda = new TerminalComandaVO();

                // Loads only the Id, the company Id, the company name through
                // PessoaJuridica.Pessoa and IsAtivo, then takes the first result. If no record
                // exists yet, the form keeps its defaults.
                terminalComanda = (EntityUtils.GetAll(terminalComanda, ExpressionList.New(()=>terminalComanda.Id, ()=>terminalComanda.Empresa.Id, ()=>terminalComanda.Empresa.PessoaJuridica.Pessoa.NomeRazao, ()=>terminalComanda.IsAtivo), 1)).FirstOrDefault();
                if (terminalComanda != null)
                {
                    txtEmpresa.SearchEntity(terminalComanda.Empresa);
                    this.chkAtivarTerminalComanda.Checked = terminalComanda.IsAtivo;
                }
            }
        }

        private void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {

                // The assistant is started or stopped before the record is saved. If the save then
                // fails, the running state has already changed while the stored IsAtivo keeps its
                // old value.
                if (chkAtivarTerminalComanda.Checked)
                {
                    TerminalComandaGertecAssistent.Executar();
                }
                else
                {
                    TerminalComandaGertecAssistent.Parar();
                }

                TerminalComandaVO terminalComanda = new TerminalComandaVO();

                // Reuses the first stored record so the save updates it. A new VO is created only
                // when none is found.
                terminalComanda = (EntityUtils.GetAll(terminalComanda, ExpressionList.New(() => terminalComanda.Id, () => terminalComanda.Empresa.Id, () => terminalComanda.Empresa.PessoaJuridica.Pessoa.NomeRazao, () => terminalComanda.IsAtivo), 1)).FirstOrDefault();
                if (terminalComanda == null)
                {
                    terminalComanda = new TerminalComandaVO();
                }

                terminalComanda.IsAtivo = chkAtivarTerminalComanda.Checked;

                EmpresaVO empresa = new EmpresaVO();
                // Only the company Id is requested, and the result replaces the record's Empresa
                // with whatever the lookup field holds.
                terminalComanda.Empresa = txtEmpresa.GetEntity<EmpresaVO>(ExpressionList.New(() => empresa.Id));
                
                EntityUtils.SaveSingleOperation(terminalComanda);
            }
            catch (Exception f)
            {
                // Any exception, from the assistant or from the save, is reduced to its message
                // and shown to the user instead of being rethrown.
                ControlUtils.ShowApplicationError(f.Message);
            }
        }
        #endregion
    }
}
