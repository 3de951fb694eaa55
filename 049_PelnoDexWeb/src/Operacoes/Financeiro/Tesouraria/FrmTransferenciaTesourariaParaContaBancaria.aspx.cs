/*
 * Moves an amount of cash from an active treasury to an active bank account for the logged-in
 * company. Page_Load wires both lookup fields, the back button and the panel title on each
 * request. On the first load it also prefills the date and shows the date box only when the user's
 * preference allows choosing it. btnConfirmar_Click reads and checks the form, then, inside one
 * entity-manager transaction, saves an operation and two linked movements under the company's
 * transfer cost centre: a negative one on the treasury and a positive one on the account. Any
 * exception is shown as an application error message.
 */
#region Imports

using System;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Contracts;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using Veltatec.Data.Framework.Util;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Web.Util;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Business.Operacoes.Generic;
using Ext.Net;

#endregion

namespace PelnoDex.Web.Operacoes.Financeiro.Tesouraria
{
    public class FrmTransferenciaTesourariaParaContaBancaria : WPGenerica
    {
        #region Controls

        protected PPanel PPanel1;
        protected PButton btnConfirmar;
        protected PButton btnVoltar;
        protected PPanel formPanel;
        protected CompositeField CompositeField2;
        /// <summary>
        /// Lookup for the source treasury; its description box is filled through
        /// DefaultTextControl, and Page_Load pre-filters it on the Ativo column.
        /// </summary>
        protected PEntitySearchField txtTesouraria;
        protected PTextBox txtTesourariaDescricao;
        protected CompositeField CompositeField1;
        protected PEntitySearchField txtContaBancaria;
        protected PTextBox txtContaBancariaDescricao;
        /// <summary>
        /// Hidden unless the user preference allows choosing the transfer date; when it yields no
        /// date, the click handler uses the current time.
        /// </summary>
        protected PDateBox txtData;
        protected PTextBox txtValor;
        protected PTextArea txtObservacao;

        #endregion

        #region Page Events

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // Runs on every load, not only the first, so the amount box limit always follows
                // the Credito column size.
                SetControlsMaxLength();

                FinanceiroTesourariaVO tesouraria = new FinanceiroTesourariaVO();
                txtTesouraria.SetDataColumn(() => tesouraria);
                txtTesouraria.DefaultTextControl = txtTesourariaDescricao;
                txtTesouraria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroTesouraria.aspx";
                txtTesouraria.AddPreFilter(() => tesouraria.Ativo, true, false);
                txtTesouraria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtTesouraria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                FinanceiroContaBancariaVO contaBancaria = new FinanceiroContaBancariaVO();
                txtContaBancaria.SetDataColumn(() => contaBancaria);
                txtContaBancaria.DefaultTextControl = txtContaBancariaDescricao;
                txtContaBancaria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancaria.aspx";
                txtContaBancaria.AddPreFilter(() => contaBancaria.Ativo, true, false);
                txtContaBancaria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtContaBancaria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // The back button runs the client script returned for destroying the parent
                // control, closing the hosting window.
                this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                this.formPanel.Title = "Transferência de Tesouraria para Conta Bancária";

                if (!IsPostBack)
                {
                    // The default date is set only on the first load, so a date the user picks
                    // survives postbacks.
                    txtData.SetTextValue(DateTime.Now);

                    UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                    bool isEscolherDataTransferencia = PreferenciaUsuarioFinanceiroBusiness.IsEscolherDataTransferencia(PageUtils.GetEmpresaLogada(Page), usuario);
                    if (isEscolherDataTransferencia)
                        this.txtData.Visible = true;
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        #region Action Events

        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                DateTime data = txtData.GetDateTime() ?? DateTime.Now;

                decimal valor = txtValor.GetDecimalValue();

                // The cost centre comes from the company preferences, not from the form; a null
                // here stops the transfer below.
                FinanceiroCentroCustoVO centroCusto = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoTransferenciaTesourariaContaBancaria(empresa);

                FinanceiroTesourariaVO tesouraria = new FinanceiroTesourariaVO();
                // Requests the treasury's Id and company Id; the company Id feeds the check that
                // the treasury belongs to the logged-in company.
                tesouraria = txtTesouraria.GetEntity<FinanceiroTesourariaVO>(ExpressionList.New(() => tesouraria.Id, () => tesouraria.Empresa.Id));
                FinanceiroContaBancariaVO contaBancaria = txtContaBancaria.GetEntity<FinanceiroContaBancariaVO>();

                // The checks run in this order and the first failing one throws; the outer catch
                // turns its message into an error box, and nothing is saved.
                if (tesouraria == null)
                {
                    throw new Exception("Tesouraria inválida.");
                }

                if (contaBancaria == null)
                {
                    throw new Exception("Conta bancária inválida.");
                }

                if (empresa.Id != tesouraria.Empresa.Id)
                {
                    throw new Exception("Não é possível realizar uma transferência de uma tesouraria de outra empresa.");
                }

                if (centroCusto == null)
                {
                    throw new Exception("Centro de custo de transferência não cadastrado.");
                }

                // Zero and negative amounts are rejected here; the sign is applied below, so 100
                // is taken from the treasury as -100 and added to the account as 100.
                if (valor <= (decimal)0)
                {
                    throw new Exception("O valor deve ser maior que zero.");
                }

                using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        // The operation and both movements share this transaction, so they are
                        // committed or rolled back together.
                        entityManager.BeginTransaction();

                        string descricao = FormaterUtils.FormatString("Transferência Tesouraria[{0}] para Conta Bancária[{1} / {2}] - Valor: {3}",
                            tesouraria.Id,
                            contaBancaria.Agencia,
                            contaBancaria.NumeroConta,
                            FormaterUtils.FormatDecimal(valor));

                        // The operation is saved before the movements are inserted, and both
                        // movements receive it as their operation.
                        var operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                        operacao.Descricao = descricao;
                        entityManager.Save(operacao);

                        // The operation keeps the plain description, while both movements also get
                        // the observation text appended.
                        descricao = descricao + " " + txtObservacao.Text;

                        // The treasury side gets the negated amount and the account side the
                        // positive one, with the same cost centre, description and date.
                        TesourariaMovimentacaoEspecieVO movimentacaoTesouraria = TesourariaBusiness.InserirMovimentacaoEspecie(entityManager, empresa, usuario, operacao, null, tesouraria, -valor, centroCusto, descricao, null, true, data);
                        var movimentacaoConta = ContaBancariaBusiness.InserirMovimentacaoEspecie(entityManager, empresa, usuario, operacao, null, contaBancaria, valor, centroCusto, descricao, null, true, data);

                        // Each movement is pointed at the other side of the transfer and saved
                        // again within the same transaction.
                        movimentacaoTesouraria.ContaBancaria = contaBancaria;
                        movimentacaoConta.Tesouraria = tesouraria;

                        entityManager.Save(movimentacaoTesouraria);
                        entityManager.Save(movimentacaoConta);

                        ControlUtils.ShowMessageBox("Transferência realizada com sucesso.");

                        ControlUtils.Call(ControlUtils.GetDestroyParentControl());

                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        // Any failure inside rolls back and rethrows, so the outer catch shows the
                        // message.
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }
                
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        #region Private Methods

        public void SetControlsMaxLength()
        {
            TesourariaMovimentacaoEspecieVO movimentacao = new TesourariaMovimentacaoEspecieVO();
            this.txtValor.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Credito).StringMaxSize;
        }

        #endregion

        #region Proxies

        /// <summary>
        /// Hides the base Master with a typed view; the as cast yields null when the master page is
        /// of another type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return base.Master as PelnoDex.Web.Gui.Master.Pages.WMGenericBase;
            }
        }

        #endregion
    }
}
