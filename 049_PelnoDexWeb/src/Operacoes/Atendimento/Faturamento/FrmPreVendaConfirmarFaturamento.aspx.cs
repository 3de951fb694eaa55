/*
 * Confirms the faturamento of a pré-venda inside a popup window. OnInit reads the atendimento from
 * the encrypted Operacao query key and points the faturamento control at it and at the PreVenda
 * key. It then builds the operation, e-mail and liberação controls and passes SaveAtendimento to
 * the discount control as its save callback. On first load the page shows the atendimento totals
 * and flags the atendimento's faturamento rows as confirmed. Finishing the operation or the e-mail
 * reloads the opener's grids named in the query string and closes the window.
 */
using Veltatec.Base.Utils;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Web.Gui.Controls.Operacao.Atendimento;
using PelnoDex.Web.Gui.Controls.Operacao.Email;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.Atendimento.Faturamento.Master.Pages;
using PelnoDex.Web.Relatorios.Operacoes.Atendimento;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using System;
using System.Net.Mail;
using Ext.Net;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Web.Gui.Master.Pages;
using Veltatec.Data.Framework.Util;

namespace PelnoDex.Web.Operacoes.Atendimento.Faturamento
{
    public partial class FrmPreVendaConfirmarFaturamento : WPGenerica
    {
        public const string CONFIRMAR_DESCONTO_LIBERACAO_SERVICO = "desconto-servico";
        public const string CONFIRMAR_DESCONTO_LIBERACAO_PRODUTO = "desconto-produto";

        /// <summary>
        /// Created in code during OnInit rather than declared in markup.
        /// </summary>
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }
        protected UcAtendimentoOperacao UcAtendimentoOperacao { get; private set; }
        protected UcEmailOperacao UcEmailOperacao { get; private set; }
        /// <summary>
        /// Holds the atendimento filled in OnInit and shared by the faturamento, operation and
        /// discount controls.
        /// </summary>
        private AtendimentoVO atendimento;

        /// <summary>
        /// Dynamic controls are built in OnInit with fixed IDs so they exist again on every
        /// postback before view state and direct events are processed.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            
            atendimento = new AtendimentoVO();
            atendimento = EntityUtils.FillEntity(atendimento, this.QueryStringParsed["Operacao"], AtendimentoBusiness.AtendimentoOrdemServicoEstadoExpressionList);

            ucAtendimentoFaturamento.Atendimento = atendimento;
            // The PreVenda key arrives encrypted in the query string and is decrypted before use,
            // here and for the operation control.
            ucAtendimentoFaturamento.PreVendaPrimaryKey = EncryptUtils.Decrypt(Request.QueryString["PreVenda"]);
            ucAtendimentoFaturamento.IsConfirmar = true;
            // Lets the faturamento control ask the page to reload and redisplay totals after it
            // changes data.
            ucAtendimentoFaturamento.AtualizarLabelsAtendimento = this.LoadAtendimento;
            ucAtendimentoFaturamento.FocusComponent = btnConfirmar;

            UcAtendimentoOperacao = new UcAtendimentoOperacao();
            UcAtendimentoOperacao.ID = "ucAtendimentoOperacao";
            this.pnlGenerico.Controls.Add(UcAtendimentoOperacao);
            UcAtendimentoOperacao.Atendimento = atendimento;
            UcAtendimentoOperacao.PreVendaPrimaryKey = EncryptUtils.Decrypt(Request.QueryString["PreVenda"]);
            UcAtendimentoOperacao.FinalizarOperacao += this.FinalizarOperacao;
            // The operation control configures the Confirmar button and sets the print window to
            // open.
            UcAtendimentoOperacao.ConfigureButtonPedidoVenda(btnConfirmar);
            UcAtendimentoOperacao.SetAbrirJanelaImpressao();

            UcEmailOperacao = new UcEmailOperacao(false);
            UcEmailOperacao.ID = "ucEmailOperacaoPreVenda";
            UcEmailOperacao.AdicionarAnexo = this.UcEmailOperacao_AdicionarAnexo;
            UcEmailOperacao.EmailFinalizado = this.UcEmailOperacao_EmailFinalizado;
            this.pnlGenerico.Controls.Add(UcEmailOperacao);

            OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            OperacaoLiberacaoControl.PreencherDadosLiberacao += this.PreencherDadosLiberacao;
            this.pnlGenerico.Controls.Add(OperacaoLiberacaoControl);

            // The discount/acréscimo control gets SaveAtendimento as its persist callback plus the
            // panel and hidden field it drives; the two nulls leave those arguments unset.
            ucAtendimentoDescontoAcrescimoOutrasDespesas.Initialize(new UcAtendimentoDescontoAcrescimoOutrasDespesasArgs(
                atendimento, ucAtendimentoFaturamento, 
                OperacaoLiberacaoControl,
                this.SaveAtendimento, 
                null, null, panelDesconto, hiddenTipoFinalizacao));
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Unlike OnInit setup, these links to page hidden fields are made in Page_Load on
            // every request.
            OperacaoLiberacaoControl.WindowHide += this.OperacaoLiberacaoControl_WindowHide;
            OperacaoLiberacaoControl.HiddenLiberacaoKey = hiddenLiberacaoKeys;
            OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = hiddenLiberacaoPreFilters;

            if (!IsPostBack)
            {                
                this.LoadAtendimento();

                // Whenever the faturamento panel is activated, focus moves to the Dinheiro button
                // on the client.
                pnlFaturamento.Listeners.Activate.Handler = string.Format("{0}.focus();", ucAtendimentoFaturamento.btnDinheiro.ClientID);

                // Bulk update: IsConfirmado is set to true on every AtendimentoFaturamento row
                // whose atendimento id and empresa id match this atendimento; only that column is
                // saved.
                AtendimentoFaturamentoVO atendimentoFaturamentoVO = new AtendimentoFaturamentoVO();
                atendimentoFaturamentoVO.MakeLoaded();
                atendimentoFaturamentoVO.IsConfirmado = true;
                EntityUtils.SaveSingleOperation(atendimentoFaturamentoVO, ExpressionList.New(() => atendimentoFaturamentoVO.IsConfirmado),
                    DetachedCriteria.New(() => atendimentoFaturamentoVO.Atendimento.Id == atendimento.Id, () => atendimentoFaturamentoVO.Atendimento.Empresa.Id == atendimento.Empresa.Id));

                // Cancel closes the enclosing window on the client without a server round trip.
                btnCancelar.Listeners.Click.Handler = ControlUtils.GetDestroyParentControl();
            }
        }
        
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            // Each liberação requested from this screen is tagged with the observation "PreVenda".
            operacaoLiberacao.Observacao = "PreVenda";
        }

        private void OperacaoLiberacaoControl_WindowHide(object sender, DirectEventArgs e)
        {
            // Closing the liberação window clears the pending finalization type.
            hiddenTipoFinalizacao.StatelessValue = null;
        }

        private void UcEmailOperacao_AdicionarAnexo(MailMessage obj)
        {
            VendaVO venda = new VendaVO();
            // The venda to attach is identified by the primary key stored in a hidden field on the
            // client.
            venda.SetPrimaryKey(((object)this.hiddenVendaPrimarykey.StatelessValue).ToString());
            VendaReportUtils.AddAttachment(Server.MapPath("~"), obj, venda, PageUtils.GetUsuarioLogado(this.Page), PageUtils.GetEmpresaLogada(this.Page));
        }

        private void UcEmailOperacao_EmailFinalizado()
        {
            VendaVO venda = new VendaVO();
            venda.SetPrimaryKey(((object)this.hiddenVendaPrimarykey.StatelessValue).ToString());

            // Same close sequence as FinalizarOperacao: refresh the opener's grids, then close
            // this window.
            this.ReloadGridsPreVenda();
            ControlUtils.Call(ControlUtils.GetDestroyParentControl());     
        }

        /// <summary>
        /// Pushes the product and service totals for net value, discount, acréscimo and outras
        /// despesas, formatted as decimals, into eight hidden fields. It then refreshes the footer
        /// and the discount control from the same atendimento.
        /// </summary>
        private void AtualizarTotaisAtendimentoInterface(AtendimentoVO atendimento)
        {
            hiddenProdutoTotalValor.SetValueCall(FormaterUtils.FormatDecimal(atendimento.ValorTotalLiquidoProduto));
            hiddenServicoTotalValor.SetValueCall(FormaterUtils.FormatDecimal(atendimento.ValorTotalLiquidoServico));

            hiddenProdutoDescontoTotalValor.SetValueCall(FormaterUtils.FormatDecimal(atendimento.DescontoProdutoValor));
            hiddenServicoDescontoTotalValor.SetValueCall(FormaterUtils.FormatDecimal(atendimento.DescontoServicoValor));

            hiddenProdutoAcrescimoTotalValor.SetValueCall(FormaterUtils.FormatDecimal(atendimento.AcrescimoProdutoValor));
            hiddenServicoAcrescimoTotalValor.SetValueCall(FormaterUtils.FormatDecimal(atendimento.AcrescimoServicoValor));

            hiddenProdutoOutrasDespesasTotalValor.SetValueCall(FormaterUtils.FormatDecimal(atendimento.OutrasDespesasProdutoValor));
            hiddenServicoOutrasDespesasTotalValor.SetValueCall(FormaterUtils.FormatDecimal(atendimento.OutrasDespesasServicoValor));

            ucAtendimentoInformacoesFooter.AtualizarDadosAtendimentoFooter(atendimento);
            ucAtendimentoDescontoAcrescimoOutrasDespesas.AtualizarDadosInterface(atendimento);
        }
        

        private void FinalizarOperacao()
        {
            this.ReloadGridsPreVenda();
            ControlUtils.Call(ControlUtils.GetDestroyParentControl());
        }

        /// <summary>
        /// Each grid parameter is optional and carries an encrypted client ID; a grid is reloaded
        /// only when its parameter is present, so either, both or neither may refresh.
        /// </summary>
        private void ReloadGridsPreVenda()
        {
            if (!StringUtils.IsEmpty(Request.QueryString["GridPreVenda"]))
            {
                String GridPreVendaId = EncryptUtils.Decrypt(Request.QueryString["GridPreVenda"]);
                CadastroUtils.ReloadGridPanelById(GridPreVendaId);
            }
            if (!StringUtils.IsEmpty(Request.QueryString["GridItens"]))
            {
                String GridItensId = EncryptUtils.Decrypt(Request.QueryString["GridItens"]);
                CadastroUtils.ReloadGridPanelById(GridItensId);
            }
        }

        /// <summary>
        /// Fetches a fresh copy from the database each time instead of reusing the field filled in
        /// OnInit, so the totals reflect saves made since the page loaded.
        /// </summary>
        private void LoadAtendimento()
        {
            AtendimentoVO atendimento = new AtendimentoVO();
            atendimento = EntityUtils.GetEntityByCriteria(atendimento, AtendimentoBusiness.AtendimentoExpressionList, DetachedCriteria.NewFromKeys(atendimento, this.QueryStringParsed["Operacao"]));
            this.AtualizarTotaisAtendimentoInterface(atendimento);
        }
        /// <summary>
        /// Re-reads the atendimento and refuses to change it unless its state is Aberto. In that
        /// case it shows a message, queues the window close and throws so the calling control
        /// aborts. Otherwise it recomputes the totals, stamps the current date and time, updates
        /// the screen and saves only the listed total, percentage and timestamp columns.
        /// </summary>
        private void SaveAtendimento()
        {
            AtendimentoVO atendimento = new AtendimentoVO();
            atendimento = EntityUtils.GetEntityByCriteria<AtendimentoVO>(atendimento, AtendimentoBusiness.AtendimentoExpressionList,
                DetachedCriteria.NewFromKeys<AtendimentoVO>(atendimento, this.QueryStringParsed["Operacao"]));

            if (atendimento.Estado != Domain.Enums.Atendimento.AtendimentoEstadoEnum.Aberto)
            {
                ControlUtils.ShowMessageBox("Não é possível alterar um atendimento que não está aberto.");
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
                throw new Exception("O atendimento foi fechado.");
            }

            AtendimentoBusiness.AtualizarTotaisAtendimento(atendimento);
            
            atendimento.DataHora = DateTime.Now;
            atendimento.Hora = DateTime.Now.TimeOfDay;

            this.AtualizarTotaisAtendimentoInterface(atendimento);

            EntityUtils.SaveSingleOperation(atendimento, () => atendimento.Hora, () => atendimento.DataHora, () => atendimento.ValorTotalBruto,                
                () => atendimento.ValorTotalBrutoProduto, () => atendimento.ValorTotalBrutoServico,
                () => atendimento.ValorTotalLiquido, () => atendimento.ValorTotalLiquidoProduto, () => atendimento.ValorTotalLiquidoServico,
                () => atendimento.DescontoServicoValor, () => atendimento.DescontoServicoValorFinal, () => atendimento.DescontoProdutoValor, () => atendimento.DescontoProdutoValorFinal, () => atendimento.DescontoValor,
                () => atendimento.AcrescimoServicoValor, () => atendimento.AcrescimoServicoValorFinal, () => atendimento.AcrescimoProdutoValor, () => atendimento.AcrescimoProdutoValorFinal, () => atendimento.AcrescimoValor,
                () => atendimento.OutrasDespesasServicoValor, () => atendimento.OutrasDespesasServicoValorFinal, () => atendimento.OutrasDespesasProdutoValor, () => atendimento.OutrasDespesasProdutoValorFinal, () => atendimento.OutrasDespesasValor,
                () => atendimento.DescontoServicoPercentual, () => atendimento.DescontoProdutoPercentual, () => atendimento.AcrescimoServicoPercentual, () => atendimento.AcrescimoProdutoPercentual,
                () => atendimento.OutrasDespesasServicoPercentual, () => atendimento.OutrasDespesasProdutoPercentual
                );
        }



        /// <summary>
        /// Hides the base Master with a typed view.
        /// </summary>
        public new WMGenericBase Master { get { return (WMGenericBase)base.Master; } }
    }
}
