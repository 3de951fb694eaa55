/*
 * Transfers an amount from an active bank account into an active cash drawer as one operation with
 * two mirrored movements. Page_Load sets the value field's length, wires both lookups filtered to
 * active records, and on the first load defaults the date. It shows the date field when the user's
 * preference allows it. btnConfirmar_Click validates the two selections, the company's transfer
 * cost center and the amount. Inside one transaction it then saves a new operation, inserts a
 * negative bank movement and a positive drawer movement, links each to the other side, and saves
 * both.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;

namespace PelnoDex.Web.Operacoes.Financeiro.ContaBancaria
{
    public partial class FrmTransferenciaContaBancariaParaTesouraria : WPGenerica
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // The value field's maximum length follows the Credito column of the bank movement
                // entity.
                SetControlsMaxLength();
            
                var contaBancaria = new FinanceiroContaBancariaVO();

                txtContaBancaria.SetDataColumn(() => contaBancaria);
                txtContaBancaria.DefaultTextControl = txtContaBancariaDescricao;
                txtContaBancaria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancaria.aspx";
                // The lookup only lists accounts whose Ativo is true; the drawer lookup below is
                // filtered the same way.
                txtContaBancaria.AddPreFilter(() => contaBancaria.Ativo, true);

                txtContaBancaria.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                txtContaBancaria.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);


                var tesouraria = new FinanceiroTesourariaVO();

                txtTesouraria.SetDataColumn(() => tesouraria);
                txtTesouraria.DefaultTextControl = txtTesourariaDescricao;
                txtTesouraria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroTesouraria.aspx";
                txtTesouraria.AddPreFilter(() => tesouraria.Ativo, true);

                txtTesouraria.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                txtTesouraria.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);



                // Voltar destroys the parent control rather than hiding it.
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                formPanel.Title = "Transferência de Conta Bancária para Tesouraria";

                if (!IsPostBack)
                {
                    txtData.SetTextValue(DateTime.Now);

                    UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

                    // The preference is read for the logged-in company and user; when it is true,
                    // the date field is made visible.
                    bool isEscolherDataTransferencia = PreferenciaUsuarioFinanceiroBusiness.IsEscolherDataTransferencia(PageUtils.GetEmpresaLogada(Page), usuario);
                    if (isEscolherDataTransferencia)
                    {
                        txtData.Visible = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }

        }

        protected void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
             
                // An empty date falls back to the current time.
                DateTime data = txtData.GetDateTime() ?? DateTime.Now;
                decimal valor = txtValor.GetDecimalValue();
             

                // The cost center comes from the company's preferences, not from the form, and is
                // checked for null below.
                FinanceiroCentroCustoVO centroCusto = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoTransferenciaContaBancariaTesouraria(empresa);

                FinanceiroContaBancariaVO contaBancaria = txtContaBancaria.GetEntity<FinanceiroContaBancariaVO>();
                FinanceiroTesourariaVO tesouraria = txtTesouraria.GetEntity<FinanceiroTesourariaVO>();

                // The checks run in order (bank account, drawer, cost center, amount), and only
                // the first failure is reported.
                if (contaBancaria == null)
                {
                    throw new Exception("Conta bancária inválida.");
                }

                if (tesouraria == null)
                {
                    throw new Exception("Tesouraria inválida.");
                }

                if (centroCusto == null)
                {
                    throw new Exception("Centro de custo de transferência não cadastrado.");
                }

                // Zero and negative amounts are rejected; a negative amount would reverse the
                // direction, because the bank side always gets the opposite sign of the drawer
                // side.
                if (valor <= 0)
                {
                    throw new Exception("O valor deve ser maior que zero.");
                }

            
                using (IEntityManager emOperacao = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        emOperacao.BeginTransaction();

                        // The description holds the agency and account number, the drawer's Id and
                        // the formatted amount. The operation keeps it without the observation.
                        String descricao = FormaterUtils.FormatString("Transferência Conta Bancária[{0} / {1}] para Tesouraria[{2}] - Valor: {3}", contaBancaria.Agencia, contaBancaria.NumeroConta, tesouraria.Id, FormaterUtils.FormatDecimal(valor));
                       
                        // The operation is saved before the movements so that both can reference
                        // it.
                        OperacaoVO operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                        operacao.Descricao = descricao;

                        emOperacao.Save(operacao);

                        // The observation is appended only to the movement descriptions, after a
                        // space, even when it is empty.
                        descricao = descricao + " " + txtObservacao.Text;

                        // Both sides use the same date and cost center. For an amount of 250, the
                        // bank movement gets -250 and the drawer movement gets +250.
                        var contaBancariaMovimentacao = ContaBancariaBusiness.InserirMovimentacaoEspecie(emOperacao, empresa, usuario, operacao, null, contaBancaria, (valor * -1), centroCusto, descricao, null, dataParam: data);
                        var tesourariaMovimentacao = TesourariaBusiness.InserirMovimentacaoEspecie(emOperacao, empresa, usuario, operacao, null, tesouraria, valor, centroCusto, descricao, null, dataParam: data);


                        // Each movement records the opposite side of the transfer, and both are
                        // then saved with those links.
                        contaBancariaMovimentacao.Tesouraria = tesouraria;
                        tesourariaMovimentacao.ContaBancaria = contaBancaria;

                        emOperacao.Save(contaBancariaMovimentacao);
                        emOperacao.Save(tesourariaMovimentacao);

                        ControlUtils.ShowMessageBox("Transferência realizada com sucesso.");
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl());

                        emOperacao.CommitTransaction();
                    }
                    catch
                    {
                        // Any failure undoes the operation and both movements, then rethrows to
                        // the outer application error.
                        emOperacao.RollbackTransaction();

                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        public void SetControlsMaxLength()
        {
            var movimentacao = new ContaBancariaMovimentacaoEspecieVO();

            // StringMaxSize of the Credito column becomes the number of characters allowed in the
            // value field.
            txtValor.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Credito).StringMaxSize;
        }


        public WMGenericBase Master => (WMGenericBase)Page.Master;
    }
}
