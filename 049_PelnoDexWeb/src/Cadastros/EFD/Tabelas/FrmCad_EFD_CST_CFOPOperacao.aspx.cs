/*
 * Edit page for CFOP records that combines plain field binding with two hand-written side records.
 * Page_Load runs the base handler, then subscribes three master events. OnFrmLoad binds the text
 * and checkbox controls to EfdCfopVO properties and sets up the accounting-account search field.
 * ManualFillForm reads the price-basis flags from an EfdCfopParametrosVO row sharing the CFOP's
 * Id, plus the EfdCfopContaContabilVO row for the logged-in company. ManualSaveEntity writes both
 * back through the entity manager the master passes in, so the three price radios and
 * txtContaContabil are the state shared by fill and save.
 */
using System;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Web.Arguments;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.UI.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities;
using PelnoDex.Web.Cadastros.Financeiro;

namespace PelnoDex.Web.Cadastros.EFD.Tabelas
{
    public partial class FrmCad_EFD_CST_CFOPOperacao : WPCadastroOperacao
    {
        /// <summary>
        /// Subscribing here, after the base load, attaches the handlers on every request; events
        /// the master raises before this point would not reach them.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.OnFrmLoad += new Delegates.FrmLoadEventHandler(Master_OnFrmLoad);
            Master.OnManualFillForm += new Delegates.ManualOperationEventHandler(Master_ManualFillForm);
            Master.OnManualSaveEntity += new Delegates.ManualOperationEventHandler(Master_ManualSaveEntity);
        }

        /// <summary>
        /// Maps the stored flags to exactly one radio. IsPrecoCompra wins over IsPrecoCusto, so a
        /// row with both true shows Compra; a row with both false, or no row at all, shows Venda.
        /// </summary>
        void Master_ManualFillForm(ManualOperationEventArgs args)
        {
            var cfop = (EfdCfopVO)args.EntityInstance;
            var cfopParametros = new EfdCfopParametrosVO();
            // Only the two flag columns are requested, and the row is found by using the CFOP's
            // own Id as its key.
            cfopParametros = EntityUtils.GetEntityByCriteria(cfopParametros, ExpressionList.New(() => cfopParametros.IsPrecoCompra, () => cfopParametros.IsPrecoCusto), DetachedCriteria.New(() => cfopParametros.Id == cfop.Id));

            if (cfopParametros != null)
            {
                if (cfopParametros.IsPrecoCompra)
                {
                    this.rdPrecoCompra.Checked = true;
                }
                else if(cfopParametros.IsPrecoCusto)
                {
                    this.rdPrecoCusto.Checked = true;
                }
                else
                {
                    this.rdPrecoVenda.Checked = true;
                }
            }
            else
            {
                this.rdPrecoVenda.Checked = true;
            }

            // The account link is keyed by CFOP and company, so the same CFOP can point to
            // different accounts for different companies.
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
            var cfopContaContabil = new EfdCfopContaContabilVO();
            cfopContaContabil = EntityUtils.GetEntityByCriteria(cfopContaContabil, ExpressionList.New(() => cfopContaContabil.ContaContabil.Id, () => cfopContaContabil.ContaContabil.CodigoConta, () => cfopContaContabil.ContaContabil.NomeConta), DetachedCriteria.New(() => cfopContaContabil.Cfop.Id == cfop.Id, () => cfopContaContabil.Empresa.Id == empresa.Id));

            this.txtContaContabil.SearchEntity(cfopContaContabil?.ContaContabil);
        }

        /// <summary>
        /// Persists the side records: it upserts the price-basis row and attaches it to the CFOP,
        /// then saves, replaces or deletes the company's account link depending on the search
        /// field. Every read and write here goes through args.EntityManager.
        /// </summary>
        void Master_ManualSaveEntity(ManualOperationEventArgs args)
        {
            var cfop = (EfdCfopVO)args.EntityInstance;

            /// Gera/Salva o Cfop Parametros
            var cfopParametros = new EfdCfopParametrosVO();
            // The ?? fallback yields an instance that is not loaded, which sends control to the
            // insert branch below.
            cfopParametros = EntityUtils.GetEntityByCriteria(args.EntityManager, cfopParametros, ExpressionList.New(() => cfopParametros.IsPrecoCompra, () => cfopParametros.IsPrecoCusto), DetachedCriteria.New(() => cfopParametros.Id == cfop.Id)) ?? new EfdCfopParametrosVO();

            // For an existing row, both flags are rewritten from the radios, with Venda stored as
            // both false; for example, Custo checked gives IsPrecoCusto=true and
            // IsPrecoCompra=false.
            if (cfopParametros.IsLoaded)
            {
                if (this.rdPrecoCompra.Checked)
                {
                    cfopParametros.IsPrecoCusto = false;
                    cfopParametros.IsPrecoCompra = true;
                }
                else if(this.rdPrecoCusto.Checked)
                {
                    cfopParametros.IsPrecoCusto = true;
                    cfopParametros.IsPrecoCompra = false;
                }
                else
                {
                    cfopParametros.IsPrecoCusto = false;
                    cfopParametros.IsPrecoCompra = false;
                }

            }
            else
            {
                // A new row takes the CFOP's Id as its key. The flag expressions give the same
                // mapping as the update branch; for example, Compra checked gives Compra=true and
                // Custo=false.
                cfopParametros.Id = cfop.Id;
                cfopParametros.IsPrecoCusto = !this.rdPrecoCompra.Checked && this.rdPrecoCusto.Checked;
                cfopParametros.IsPrecoCompra = this.rdPrecoCompra.Checked;
            }

            args.EntityManager.Save(cfopParametros);

            cfop.CfopParametros = cfopParametros;

            /// Carrega Contas Contábeis
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
            var cfopContaContabil = new EfdCfopContaContabilVO();
            // Only Cfop.Id is selected because every reference of the row is overwritten before
            // saving; a missing row falls back to an unloaded instance.
            cfopContaContabil = EntityUtils.GetEntityByCriteria(args.EntityManager, cfopContaContabil, ExpressionList.New(() => cfopContaContabil.Cfop.Id), DetachedCriteria.New(() => cfopContaContabil.Cfop.Id == cfop.Id, () => cfopContaContabil.Empresa.Id == empresa.Id)) ?? new EfdCfopContaContabilVO();
            var contaContabil = new ContaContabilVO();
            contaContabil = this.txtContaContabil.GetEntity<ContaContabilVO>(args.EntityManager, ExpressionList.NewArray(() => contaContabil.Id));
            // An emptied search field removes an existing link; if none was stored, nothing is
            // written.
            if (contaContabil == null)
            {
                if (cfopContaContabil.IsLoaded)
                {
                    args.EntityManager.Delete(cfopContaContabil);
                }
            }
            else
            {
                cfopContaContabil.Cfop = cfop;
                cfopContaContabil.Empresa = empresa;
                cfopContaContabil.ContaContabil = contaContabil;
                args.EntityManager.Save(cfopContaContabil);
            }

            args.IsOperationOk = true;
        }

        /// <summary>
        /// The new instances only supply the property lambdas passed to SetDataColumn. The price
        /// radios and the account link are not bound here; the manual fill and save handlers take
        /// care of them.
        /// </summary>
        void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            var entityInstance = new EfdCfopVO();
            var contaContabil = new ContaContabilVO();

            // The search field is bound to the account entity itself and shows its description in
            // txtContaContabilDescricao. It opens FrmCad_ContaContabil for lookup and routes
            // trigger clicks and special keys to the shared UserControlsExtension handlers.
            this.txtContaContabil.SetDataColumn(() => contaContabil);
            this.txtContaContabil.DefaultTextControl = this.txtContaContabilDescricao;
            this.txtContaContabil.ConsultaUrl = "~/Cadastros/EFD/FrmCad_ContaContabil.aspx";
            this.txtContaContabil.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtContaContabil.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            this.txtCodigo.SetDataColumn(() => entityInstance.Id);
            this.txtDescricao.SetDataColumn(() => entityInstance.Descricao);
            this.chkEntrada.SetDataColumn(() => entityInstance.IsEntrada);
            this.chkBonificacao.SetDataColumn(() => entityInstance.IsBonificacao);
            this.chkDevolucao.SetDataColumn(() => entityInstance.IsDevolucao);
            this.chkTransferencia.SetDataColumn(() => entityInstance.IsTransferencia);
            this.chkForaUF.SetDataColumn(() => entityInstance.IsForaUF);
            this.chkCombustivel.SetDataColumn(() => entityInstance.IsCombustivel);
            this.chkServicoEnergiaEletrica.SetDataColumn(() => entityInstance.IsServicoEnergiaEletrica);
            this.chkServicoComunicacao.SetDataColumn(() => entityInstance.IsServicoComunicacao);
            this.chkTransporte.SetDataColumn(() => entityInstance.IsTransporte);
            this.chkImobilizado.SetDataColumn(() => entityInstance.IsImobilizado);
            this.chkConsumo.SetDataColumn(() => entityInstance.IsConsumo);
            this.chkComodato.SetDataColumn(() => entityInstance.IsComodato);
            this.chkReferenciado.SetDataColumn(() => entityInstance.IsReferenciado);
            this.chkVendaEntregaFutura.SetDataColumn(() => entityInstance.IsVendaEntregaFutura);
            this.chkVendaRetirada.SetDataColumn(() => entityInstance.IsVendaRetirada);
            this.chkSemPagamento.SetDataColumn(() => entityInstance.IsSemPagamento);
            this.chkIsNaoContabilizaEstoqueNFFornecedor.SetDataColumn(() => entityInstance.IsNaoContabilizaEstoqueNFFornecedor);

        }

        public new WMCadastroOperacao Master => (WMCadastroOperacao)base.Master;
    }
}
