/*
 * Moves a cash amount between two treasuries inside one database transaction, optionally on a date
 * the user chooses. Page_Load sets up both lookups, limited to active treasuries. On the first
 * load only, it fills the date field with the current time and shows it when the user preference
 * allows choosing the date. btnConfirmar_Click validates both treasuries, the origin's company,
 * the cost center and the amount. It then saves an operation and two dated movements, a debit on
 * the origin and a credit on the destination, each recording the opposite treasury, committed
 * together or rolled back.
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
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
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
    public class FrmTransferenciaTesourariaParaTesouraria : WPGenerica
    {

        #region Variaveis

        protected PPanel PPanel1;
        protected PButton btnConfirmar;
        protected PButton btnVoltar;
        protected PPanel formPanel;
        protected Ext.Net.CompositeField CompositeField2;
        protected PEntitySearchField txtTesourariaOrigem;
        protected PTextBox txtTesourariaOrigemDescricao;
        protected Ext.Net.CompositeField CompositeField3;
        protected PEntitySearchField txtTesourariaDestino;
        protected PTextBox txtTesourariaDestinoDescricao;
        /// <summary>
        /// The confirm handler uses the current time when this field yields no date.
        /// </summary>
        protected PDateBox txtData;
        protected PTextBox txtValor;
        protected PTextArea txtObservacao;

        #endregion

        #region EventHandler

        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base Page_Load runs before the try, so errors it raises are not caught here.
            base.Page_Load(sender, e);

            try
            {

                // Runs on every load, postbacks included.
                this.SetControlsMaxLength();

                // This empty instance only serves as the lambda target that binds the field to the
                // treasury entity; the destination field below does the same.
                FinanceiroTesourariaVO tesourariaOrigem = new FinanceiroTesourariaVO();
                this.txtTesourariaOrigem.SetDataColumn(() => tesourariaOrigem);
                this.txtTesourariaOrigem.DefaultTextControl = this.txtTesourariaOrigemDescricao;
                this.txtTesourariaOrigem.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroTesouraria.aspx";
                // Both lookups offer only treasuries whose Ativo flag is true, so origin and
                // destination draw from the same list.
                this.txtTesourariaOrigem.AddPreFilter(() => tesourariaOrigem.Ativo, true);
                this.txtTesourariaOrigem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtTesourariaOrigem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                FinanceiroTesourariaVO tesourariaDestino = new FinanceiroTesourariaVO();
                this.txtTesourariaDestino.SetDataColumn(() => tesourariaDestino);
                this.txtTesourariaDestino.DefaultTextControl = this.txtTesourariaDestinoDescricao;
                this.txtTesourariaDestino.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroTesouraria.aspx";
                this.txtTesourariaDestino.AddPreFilter(() => tesourariaDestino.Ativo, true);
                this.txtTesourariaDestino.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtTesourariaDestino.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // Appends the client-side close script to the back button's click handler.
                this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                this.formPanel.Title = "Transferência de Tesouraria para Tesouraria";

                // Setting the date only on the first request keeps a date the user changed from
                // being reset by later postbacks.
                if (!this.IsPostBack)
                {
                    this.txtData.SetTextValue(DateTime.Now);

                    UsuarioVO usuarioVO = PageUtils.GetUsuarioLogado(this.Page);
                    // The preference is looked up for this company and user.
                    bool escolherDataPatransferencia = PreferenciaUsuarioFinanceiroBusiness.IsEscolherDataTransferencia(PageUtils.GetEmpresaLogada(Page), usuarioVO);

                    if (escolherDataPatransferencia)
                    {
                        // This is the only place the date field's visibility is changed.
                        txtData.Visible = true;
                    }
                }

            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }


        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {

                EmpresaVO empresaVO = PageUtils.GetEmpresaLogada(this.Page);
                UsuarioVO usuarioVO = PageUtils.GetUsuarioLogado(this.Page);

                // An empty date field gives null, and the transfer is then dated with the current
                // time.
                DateTime data = this.txtData.GetDateTime() ?? DateTime.Now;
                decimal valor = this.txtValor.GetDecimalValue();
                // This uses a separate cost center preference from the one for
                // treasury-to-register transfers.
                FinanceiroCentroCustoVO centroCusto = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoTransferenciaTesourariaTesouraria(empresaVO);
                FinanceiroTesourariaVO tesourariaOrigemVO = new FinanceiroTesourariaVO();
                // Id and Empresa.Id are named because the company check and the description read
                // them; the destination is loaded without such a list.
                tesourariaOrigemVO = this.txtTesourariaOrigem.GetEntity<FinanceiroTesourariaVO>(ExpressionList.New(() => tesourariaOrigemVO.Id, () => tesourariaOrigemVO.Empresa.Id));
                FinanceiroTesourariaVO tesourariaDestinolVO = this.txtTesourariaDestino.GetEntity<FinanceiroTesourariaVO>();

                // Checks run in this order: origin, destination, company, cost center, amount.
                // Only the first one that fails is reported.
                if (tesourariaOrigemVO == null)
                {
                    throw new Exception("Tesouraria origem inválida.");
                }

                if (tesourariaDestinolVO == null)
                {
                    throw new Exception("Tesouraria destino inválida.");
                }

                // Only the origin's company is compared with the logged-in company. This relies on
                // Empresa being filled by the load above.
                if (empresaVO.Id != tesourariaOrigemVO.Empresa.Id)
                {
                    throw new Exception("Não é possível realizar uma transferência de uma tesouraria de outra empresa.");
                }

                if (centroCusto == null)
                {
                    throw new Exception("Centro de custo de transferência não cadastrado.");
                }

                // Zero and negative values are rejected; a negative value would swap which
                // treasury is debited and which is credited.
                if (valor <= 0M)
                {
                    throw new Exception("O valor deve ser maior que zero.");
                }

                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {

                        // The operation and both movements belong to this one transaction.
                        em.BeginTransaction();

                        // For origin 2, destination 5 and 200, this reads "Transferência
                        // Tesouraria[2] para Tesouraria[5] - Valor: " followed by 200 as formatted
                        // by FormatDecimal.
                        string descricao = FormaterUtils.FormatString("Transferência Tesouraria[{0}] para Tesouraria[{1}] - Valor: {2}", tesourariaOrigemVO.Id, tesourariaDestinolVO.Id, FormaterUtils.FormatDecimal(valor));
                        
                        // The operation is saved before the movements are created with it.
                        OperacaoVO operacaoVO = OperacaoBusiness.GerarOperacao(empresaVO, usuarioVO, true);

                        operacaoVO.Descricao = descricao;

                        em.Save(operacaoVO);

                        // Only the movements carry the observation, because the operation's
                        // description was set before it was appended.
                        descricao += " " + txtObservacao.Text;

                        // With 200, the origin gets -200 and the destination +200, so the two
                        // movements sum to zero. Both receive the same date and the same trailing
                        // null and true arguments.
                        TesourariaMovimentacaoEspecieVO tesourariaMovEspecieDebitoVO = TesourariaBusiness.InserirMovimentacaoEspecie(em, empresaVO, usuarioVO, operacaoVO, null, tesourariaOrigemVO, valor * (-1), centroCusto, descricao, null, true, data);
                        TesourariaMovimentacaoEspecieVO tesourariaMovEspecieCreditoVO = TesourariaBusiness.InserirMovimentacaoEspecie(em, empresaVO, usuarioVO, operacaoVO, null, tesourariaDestinolVO, valor, centroCusto, descricao, null, true, data);

                        // Each movement's TesourariaOrigem points at the opposite treasury: the
                        // debit names the destination and the credit names the origin.
                        tesourariaMovEspecieDebitoVO.TesourariaOrigem = tesourariaDestinolVO;
                        tesourariaMovEspecieCreditoVO.TesourariaOrigem = tesourariaOrigemVO;

                        // These saves store the cross-links inside the same transaction.
                        em.Save(tesourariaMovEspecieDebitoVO);
                        em.Save(tesourariaMovEspecieCreditoVO);

                        ControlUtils.ShowMessageBox("Transferência realizada com sucesso.");
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl());

                        em.CommitTransaction();
                    }
                    catch
                    {
                        // Roll back every save made since BeginTransaction, then rethrow so the
                        // outer catch shows the message.
                        em.RollbackTransaction();
                        throw;
                    }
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
        /// The length limit comes from the Credito column's StringMaxSize on the treasury movement
        /// entity.
        /// </summary>
        public void SetControlsMaxLength()
        {
            TesourariaMovimentacaoEspecieVO movimentacao = new TesourariaMovimentacaoEspecieVO();
            this.txtValor.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Credito).StringMaxSize;
        }

        #endregion

        #region Properties

        /// <summary>
        /// A direct cast that throws InvalidCastException if the master page is not a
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
