/*
 * Shows and edits the cheque data of a receivable installment on a page hosted by a master page.
 * On load, the page sizes its text boxes from the entity's column metadata and hooks FillForm,
 * FillEntity and PrepareFormEditar to the master's events. It also sets up the bank lookup field.
 * Those handlers read the cheque and its bank into the controls, unlock the editable fields, and
 * copy the control values back into the entity before saving the chosen columns.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Base;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Ext.Net;
using Veltatec.Data.Framework.Util;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using Veltatec.Base.Utils;


namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Cheque
{
    public partial class FrmDetalharCheques : WPGenerica
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Limits are applied on every request, so typed input never exceeds the mapped column
            // sizes.
            SetControlsMaxLength();

            // The page object is rebuilt for each ASP.NET request, so the handlers must be
            // attached again on every load or the master's events would reach nothing.
            Master.FillForm += new Action<String>(FillForm);
            Master.FillEntity += new Action<Veltatec.Data.Framework.Manager.IEntityManager, String>(FillEntity);
            Master.PrepareFormEditar += PrepareFormEditar;



            #region Conta Bancária

            // The empty instance only serves as the target of the column expression; no bank data
            // is loaded here.
            FinanceiroBancoVO banco = new FinanceiroBancoVO();

            txtBanco.SetDataColumn(() => banco, null);
            txtBanco.DefaultTextControl = txtBancoDescricao;
            txtBanco.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroBanco.aspx";

            // A click on the trigger and a special key both go to the shared lookup handlers,
            // which use the consultation page set above.
            txtBanco.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtBanco.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            #endregion
        }

        /// <summary>
        /// Unlocks bank, branch, account, cheque number and phone. The emitter and document boxes
        /// are left in the state the markup gives them.
        /// </summary>
        private void PrepareFormEditar(DocumentoParcelaReceberVO parcela)
        {

            txtBanco.Disabled = false;
            txtAgencia.Disabled = false;
            txtNumeroConta.Disabled = false;
            txtNumeroCheque.Disabled = false;
            txtFone.Disabled = false;
        }


        protected void FillForm(String primaryKey)
        {
            try
            {
                // Only the Detalhar operation gets the detail title; every other operation type
                // shows the edit title.
                Master.PanelTitulo.Title = Master.OperacaoTipoEnum == OperacaoTipoEnum.Detalhar ? "Detalhar Cheque" : "Editar Cheque";

                ChequeParcelaReceberVO chequeParcela = new ChequeParcelaReceberVO();

                // Fetches just the listed columns for the given key, including the bank id and
                // description. The fresh instance only anchors the expressions and is then
                // replaced by the query result.
                chequeParcela =
                    chequeParcela.GetEntityByCriteria<ChequeParcelaReceberVO>(
                        ExpressionList.New(
                            () => chequeParcela.NumeroCheque,
                            () => chequeParcela.Emitente,
                            () => chequeParcela.CpfCnpjEmitente,
                            () => chequeParcela.Fone,
                            () => chequeParcela.Agencia,
                            () => chequeParcela.NumeroConta,
                            () => chequeParcela.Banco.Id,
                            () => chequeParcela.Banco.Descricao
                    ), DetachedCriteria.NewFromKeys(chequeParcela, primaryKey));

                // The bank is optional. When it is null, both bank boxes keep their current text.
                if (chequeParcela.Banco != null)
                {
                    txtBanco.Text = chequeParcela.Banco.Id.FormatString();
                    txtBancoDescricao.Text = chequeParcela.Banco.Descricao;
                }
                txtNumeroCheque.Text = chequeParcela.NumeroCheque;
                txtEmitente.Text = chequeParcela.Emitente;
                txtEmitentePessoa.Text = chequeParcela.CpfCnpjEmitente;
                txtFone.Text = chequeParcela.Fone;
                txtAgencia.Text = chequeParcela.Agencia;
                txtNumeroConta.Text = chequeParcela.NumeroConta;

            }
            catch
            {
                throw;
            }
        }

        private void FillEntity(Veltatec.Data.Framework.Manager.IEntityManager em, String primaryKey)
        {
            ChequeParcelaReceberVO chequeParcela = new ChequeParcelaReceberVO();

            // Reloads the cheque through the caller's entity manager, reading only the installment
            // link, so the save below uses the same manager as the rest of the operation.
            chequeParcela =
                chequeParcela.GetEntityByCriteria<ChequeParcelaReceberVO>(em, ExpressionList.New
                          (
                            () => chequeParcela.DocumentoParcelaReceber.Id),
                    DetachedCriteria.NewFromKeys(chequeParcela, primaryKey));

            chequeParcela.NumeroCheque = txtNumeroCheque.Text;
            chequeParcela.Emitente = txtEmitente.Text;
            chequeParcela.CpfCnpjEmitente = txtEmitentePessoa.Text;
            chequeParcela.Fone = txtFone.Text;
            chequeParcela.Agencia = txtAgencia.Text;
            chequeParcela.NumeroConta = txtNumeroConta.Text;
            // The bank comes from the lookup field rather than from a text box.
            chequeParcela.Banco = txtBanco.GetEntity<FinanceiroBancoVO>();

            // The save gets the bank and the six text properties as the columns to write.
            em.Save(chequeParcela, () => chequeParcela.Banco,
                           () => chequeParcela.NumeroCheque,
                           () => chequeParcela.Emitente,
                           () => chequeParcela.CpfCnpjEmitente,
                           () => chequeParcela.Fone,
                           () => chequeParcela.Agencia,
                           () => chequeParcela.NumeroConta);
        }

        /// <summary>
        /// Each MaxLength comes from the StringMaxSize of the matching column attribute, so
        /// changing a mapping changes the limit without touching this page.
        /// </summary>
        public void SetControlsMaxLength()
        {
            ChequeParcelaReceberVO chequeParcela = new ChequeParcelaReceberVO();

            txtAgencia.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.Agencia).StringMaxSize;
            txtEmitente.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.Emitente).StringMaxSize;
            txtEmitentePessoa.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.CpfCnpjEmitente).StringMaxSize;
            txtFone.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.Fone).StringMaxSize;
            txtNumeroCheque.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.NumeroCheque).StringMaxSize;
            txtNumeroConta.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => chequeParcela.NumeroConta).StringMaxSize;
        }

        /// <summary>
        /// Hides the base Master with a typed cast. If the page is placed under a different master
        /// type, the cast throws InvalidCastException.
        /// </summary>
        public new WMContaReceberDetalhar Master
        {
            get
            {
                return (WMContaReceberDetalhar)base.Master;
            }
        }
    }
}
