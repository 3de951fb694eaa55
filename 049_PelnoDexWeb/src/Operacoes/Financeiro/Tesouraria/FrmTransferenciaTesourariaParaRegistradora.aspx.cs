/*
 * Moves a cash amount from a treasury into an open cash register inside one database transaction.
 * Page_Load sets up the two lookup fields, limited to active records, and caps the length of the
 * amount field. btnConfirmar_Click reads the logged-in company and user, validates the selections,
 * the configured cost center and the amount, and continues only when the register has a current
 * opening. It saves an operation, then a negative cash movement on the treasury and a positive one
 * on the register opening, each pointing at the other side, and commits them together or rolls
 * everything back.
 */
using System;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using Ext.Net;

namespace PelnoDex.Web.Operacoes.Financeiro.Tesouraria
{
    public class FrmTransferenciaTesourariaParaRegistradora : WPGenerica
    {

        #region Variaveis

        protected PPanel PPanel1;
        protected PButton btnConfirmar;
        protected PButton btnVoltar;
        protected PPanel formPanel;
        protected Ext.Net.CompositeField CompositeField2;
        protected PEntitySearchField txtTesouraria;
        protected PTextBox txtTesourariaDescricao;
        protected Ext.Net.CompositeField CompositeField1;
        protected PEntitySearchField txtRegistradora;
        protected PTextBox txtRegistradoraDescricao;
        protected PTextBox txtValor;
        protected PTextArea txtObservacao;

        #endregion

        #region EventHandler

        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base Page_Load runs first and outside the try, so errors it raises are not shown
            // by the catch below.
            base.Page_Load(sender, e);

            try
            {

                // Runs on every load, postbacks included, like the field setup that follows.
                this.SetControlsMaxLength();

                // This empty instance is only the target of the lambdas that tell the search field
                // which entity it binds to.
                FinanceiroTesourariaVO tesouraria = new FinanceiroTesourariaVO();
                this.txtTesouraria.SetDataColumn(() => tesouraria);
                this.txtTesouraria.DefaultTextControl = this.txtTesourariaDescricao;
                this.txtTesouraria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroTesouraria.aspx";
                // The lookup lists only treasuries whose Ativo flag is true.
                this.txtTesouraria.AddPreFilter(() => tesouraria.Ativo, true);
                // The trigger button and special keys both open the lookup through the shared
                // handlers.
                this.txtTesouraria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtTesouraria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                FinanceiroRegistradoraVO registradora = new FinanceiroRegistradoraVO();
                this.txtRegistradora.SetDataColumn(() => registradora);
                this.txtRegistradora.DefaultTextControl = this.txtRegistradoraDescricao;
                this.txtRegistradora.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroRegistradora.aspx";
                // As with the treasury, only registers whose Ativo flag is true are offered.
                this.txtRegistradora.AddPreFilter(() => registradora.Ativo, true);
                this.txtRegistradora.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtRegistradora.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // Appends the client-side script returned by GetDestroyParentControl, so the back
                // button closes the enclosing window.
                this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                this.formPanel.Title = "Transferência de Tesouraria para Registradora";

            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }


        /// <summary>
        /// Every rule below reports a problem by throwing, and the outer catch turns the exception
        /// message into the error shown to the user.
        /// </summary>
        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {

                EmpresaVO empresaVO = PageUtils.GetEmpresaLogada(this.Page);
                UsuarioVO usuarioVO = PageUtils.GetUsuarioLogado(this.Page);

                decimal valor = this.txtValor.GetDecimalValue();
                FinanceiroCentroCustoVO centroCusto = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoTransferenciaRegistradoraTesouraria(empresaVO);
                FinanceiroTesourariaVO tesouraria = new FinanceiroTesourariaVO();
                // The expression list names Id and Empresa.Id, the treasury values the company
                // check and the description below read; the register is loaded without such a
                // list.
                tesouraria = this.txtTesouraria.GetEntity<FinanceiroTesourariaVO>(ExpressionList.New(() => tesouraria.Id, () => tesouraria.Empresa.Id));
                FinanceiroRegistradoraVO registradora = this.txtRegistradora.GetEntity<FinanceiroRegistradoraVO>();

                // Checks run in this order: register, treasury, company, cost center, amount. Only
                // the first one that fails is reported.
                if (registradora == null)
                {
                    throw new Exception("Registradora inválida.");
                }

                if (tesouraria == null)
                {
                    throw new Exception("Tesouraria inválida.");
                }

                // Only the treasury's company is compared with the logged-in company. This relies
                // on Empresa being filled by the load above.
                if (empresaVO.Id != tesouraria.Empresa.Id)
                {
                    throw new Exception("Não é possível realizar uma transferência de uma tesouraria de outra empresa.");
                }

                if (centroCusto == null)
                {
                    throw new Exception("Centro de custo de transferência não cadastrado.");
                }

                // Zero and negative values are rejected; a negative value would reverse the
                // direction, debiting the register and crediting the treasury.
                if (valor <= 0M)
                {
                    throw new Exception("O valor deve ser maior que zero.");
                }

                // The register-side movement is attached to this opening; with no opening, the
                // transfer stops with the "not open" error.
                RegistradoraAberturaVO registradoraAberturaVO = RegistradoraBusiness.GetRegistradoraAbertura(registradora);
                if (registradoraAberturaVO != null)
                {
                    using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                    {
                        try
                        {

                            // The operation and both movements are saved between BeginTransaction
                            // and CommitTransaction, so they are stored together or not at all.
                            em.BeginTransaction();

                            // For treasury 3, register 7 and an amount of 150, this reads
                            // "Transferência Tesouraria[3] para Registradora[7] - Valor: "
                            // followed by 150 as formatted by FormatDecimal.
                            string descricao = FormaterUtils.FormatString("Transferência Tesouraria[{0}] para Registradora[{1}] - Valor: {2}", tesouraria.Id, registradora.Id, FormaterUtils.FormatDecimal(valor));
                            
                            // The operation groups both movements and is saved before they are
                            // created with it.
                            OperacaoVO operacaoVO = OperacaoBusiness.GerarOperacao(empresaVO, usuarioVO, true);

                            operacaoVO.Descricao = descricao;

                            em.Save(operacaoVO);

                            // The observation is appended after the operation's description was
                            // set, so only the two movements carry it.
                            descricao += " " + txtObservacao.Text;

                            // An amount of 150 becomes -150 on the treasury. The register opening
                            // gets +150, with 0M passed as the following argument.
                            TesourariaMovimentacaoEspecieVO tesourariaMovEspecieOrigemVO = TesourariaBusiness.InserirMovimentacaoEspecie(em, empresaVO, usuarioVO, operacaoVO, null, tesouraria, valor * (-1), centroCusto, descricao);
                            RegistradoraMovimentacaoEspecieVO registradoraMovEspecieDestinoVO = RegistradoraBusiness.InserirMovimentacaoEspecie(em, empresaVO, usuarioVO, operacaoVO, null, registradoraAberturaVO, valor, 0M, centroCusto, descricao);
                            
                            // The cross-links are set only after both inserts return. Both
                            // movements are then saved through the same manager, inside the
                            // transaction.
                            tesourariaMovEspecieOrigemVO.RegistradoraAbertura = registradoraAberturaVO;
                            registradoraMovEspecieDestinoVO.Tesouraria = tesouraria;

                            em.Save(tesourariaMovEspecieOrigemVO);
                            em.Save(registradoraMovEspecieDestinoVO);

                            ControlUtils.ShowMessageBox("Transferência realizada com sucesso.");
                            ControlUtils.Call(ControlUtils.GetDestroyParentControl());

                            em.CommitTransaction();
                        }
                        catch
                        {
                            // Undo the whole transaction, then rethrow so the outer catch still
                            // shows the message.
                            em.RollbackTransaction();
                            throw;
                        }
                    }
                }
                else
                {
                    throw new Exception("Esta registradora não está aberta.");
                }

            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        #endregion

        #region Metodos

        /// <summary>
        /// The amount field's length limit is the StringMaxSize of the Credito column on the
        /// register movement, the side that receives the value.
        /// </summary>
        public void SetControlsMaxLength()
        {
            RegistradoraMovimentacaoEspecieVO movimentacao = new RegistradoraMovimentacaoEspecieVO();
            this.txtValor.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Credito).StringMaxSize;
        }

        #endregion

        #region Properties

        /// <summary>
        /// A direct cast: it throws InvalidCastException if the page's master is not a
        /// WMGenericBase.
        /// </summary>
        public WMGenericBase Master
        {
            get
            {
                return (WMGenericBase)this.Page.Master;
            }
        }

        #endregion

    }
}
