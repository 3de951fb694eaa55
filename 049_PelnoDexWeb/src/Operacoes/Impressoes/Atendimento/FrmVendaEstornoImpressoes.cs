/*
 * Builds the print and e-mail actions for one sale reversal, whose key and optional origin arrive
 * encrypted in the query string. Page_Load decrypts them and hands the hosting WMImpressoes master
 * its callbacks for report parameters, button setup and client lookup. Master_BeforeLoadImpressoes
 * always adds the reversal report button. It adds a DANFE button when the reversal has a generated
 * own invoice of model "55", and a voucher button when the origin is "Faturamento" and a credit
 * voucher is found. Each callback re-reads the reversal from the stored key instead of caching an
 * entity between requests.
 */
using System;
using System.Collections.Generic;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Reports;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Web.Gui.Controls.Operacao.Email;
using PelnoDex.Web.Gui.Master.Pages.Sistema;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Gui.Web.Pages;
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using Ext.Net;

namespace PelnoDex.Web.Operacoes.Impressoes.Atendimento
{
    public partial class FrmVendaEstornoImpressoes : WPGenerica
    {
        /// <summary>
        /// Decrypted reversal key; every lookup on the page goes through it.
        /// </summary>
        private string VendaEstornoPrimaryKey { get; set; }
        /// <summary>
        /// Stays null when the "Origem" query parameter is missing or empty, which keeps the
        /// voucher button hidden.
        /// </summary>
        private string Origem { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base load runs first, before this page reads the query string or sets up the
            // master.
            base.Page_Load(sender, e);

            VendaEstornoPrimaryKey = EncryptUtils.Decrypt(Request.QueryString["VendaEstornoPrimaryKey"]);
            if (!string.IsNullOrEmpty(Request.QueryString["Origem"]))
            {
                Origem = EncryptUtils.Decrypt(Request.QueryString["Origem"]);
            }

            // The master receives the key and callbacks rather than values, so it can ask for
            // parameters, buttons and the client on its own schedule.
            Master.PrimaryKey = VendaEstornoPrimaryKey;
            Master.MenuId = this.MenuId;
            Master.GetParameterDictionary = Master_OnGetParameterList;

            Master.BeforeLoadImpressoes = Master_BeforeLoadImpressoes;

            Master.OnGetPessoa = Master_OnGetClientePessoa;
        }

        /// <summary>
        /// Hides the inherited Master with a typed view; the cast throws InvalidCastException if
        /// the page runs under any master other than WMImpressoes.
        /// </summary>
        new public WMImpressoes Master
        {
            get
            {
                return (WMImpressoes)base.Master;
            }
        }

        /// <summary>
        /// Loads only the invoice model, the operation ids and the company ids needed to choose
        /// which buttons appear. It returns false in every case.
        /// </summary>
        private bool Master_BeforeLoadImpressoes()
        {
            VendaEstornoVO vendaEstorno = new VendaEstornoVO();
            vendaEstorno = (VendaEstornoVO)vendaEstorno.GetEntityByCriteria(ExpressionList.New(() => vendaEstorno.NotaFiscalPropriaGerada.Modelo.Id,
                () => vendaEstorno.NotaFiscalPropriaGerada.Operacao.Id,
                () => vendaEstorno.NotaFiscalPropriaGerada.Operacao.Empresa.Id,
                () => vendaEstorno.Operacao.Id,
                () => vendaEstorno.Operacao.Empresa.Id),
                DetachedCriteria.NewFromKeys<VendaEstornoVO>(vendaEstorno, VendaEstornoPrimaryKey));

            // The reversal report button is added unconditionally; each AddButton call pairs a
            // print handler, an e-mail handler and an attachment builder.
            Master.AddButton("EstornoVenda", "E_EstornoVenda",
                new ComponentDirectEvent.DirectEventHandler(this.EstornoVendaImpressao_Click),
                new ComponentDirectEvent.DirectEventHandler(this.EstornoVendaEmail_Click), false, "Estorno de Venda", this.EstornoVendaEmailAnexo);

            if (vendaEstorno.NotaFiscalPropriaGerada != null)
            {
                // A generated invoice of any model other than "55" gets no DANFE button.
                if (vendaEstorno.NotaFiscalPropriaGerada.Modelo.Id == "55")
                {
                    Master.AddButton("DANFENFe", "E_DANFENFe",
                        new ComponentDirectEvent.DirectEventHandler(this.danfeImpressao_Click),
                        new ComponentDirectEvent.DirectEventHandler(this.danfeEmail_Click), false, "DANFE NFe", this.DanfeEmailAnexo);
                }
            }

            if (!string.IsNullOrEmpty(Origem) && Origem == "Faturamento")
            {                
                ValeCreditoVO valeCreditoVO = new ValeCreditoVO();
                // The voucher is matched by its origin operation and company, first against the
                // reversal's own operation.
                var vale = (ValeCreditoVO)valeCreditoVO.GetEntityByCriteria(ExpressionList.New(() => valeCreditoVO.Id),
                DetachedCriteria.New(() => valeCreditoVO.OperacaoOrigem.Id == vendaEstorno.Operacao.Id,
                                     () => valeCreditoVO.OperacaoOrigem.Empresa.Id == vendaEstorno.Operacao.Empresa.Id));

                // Falls back to the generated invoice's operation only when the first lookup found
                // nothing and an invoice exists. GetParameterValeList repeats this same two-step
                // search, so the two must be kept in step.
                if (vale == null && vendaEstorno.NotaFiscalPropriaGerada != null)
                {
                    vale = (ValeCreditoVO)valeCreditoVO.GetEntityByCriteria(ExpressionList.New(() => valeCreditoVO.Id),
                         DetachedCriteria.New(() => valeCreditoVO.OperacaoOrigem.Id == vendaEstorno.NotaFiscalPropriaGerada.Operacao.Id,
                                              () => valeCreditoVO.OperacaoOrigem.Empresa.Id == vendaEstorno.NotaFiscalPropriaGerada.Operacao.Empresa.Id));
                }


                if (vale != null)
                {
                    Master.AddButton("Vale", "E_Vale",
                        new ComponentDirectEvent.DirectEventHandler(this.valeImpressao_Click),
                        new ComponentDirectEvent.DirectEventHandler(this.valeEmail_Click), false, "Imprimir Vale", this.ValeEmailAnexo);
                }
            }
            return false;
        }

        private void EstornoVendaImpressao_Click(object sender, DirectEventArgs e)
        {
            try
            {                
                // Errors from report lookup or printing are caught and shown as a notification
                // instead of reaching the page.
                Master.Imprimir("Estorno de Venda", VendaEstornoBusiness.GetRelatorioEstornoVenda());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void EstornoVendaEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The clicked button's Tag holds a component whose string form is passed to the
                // mail window along with the reversal key.
                Master.OpenMailWindow("Estorno de Venda", VendaEstornoPrimaryKey, ((Component)((PButton)sender).Tag).ToString());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Builds the e-mail attachment from the same report used for printing.
        /// </summary>
        private EmailAnexoArgs EstornoVendaEmailAnexo()
        {
            return Master.GetAnexo("Estorno de Venda", VendaEstornoBusiness.GetRelatorioEstornoVenda());
        }

        private void danfeImpressao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // PrepareDanfe returns null when the invoice is not authorized. That becomes an
                // exception here, so the user sees the message as a notification.
                PrepareImpressaoArgs pia = PrepareDanfe();
                if (pia != null)
                    Master.Imprimir("DANFE NFe", pia);
                else
                    throw new Exception("A nota fiscal não está autorizada.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void danfeEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                Master.OpenMailWindow("DANFE NFe", VendaEstornoPrimaryKey, ((Component)((PButton)sender).Tag).ToString());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private EmailAnexoArgs DanfeEmailAnexo()
        {
            // Unlike the print path, this exception is not caught here and propagates to whatever
            // asked the master for the attachment.
            PrepareImpressaoArgs pia = PrepareDanfe();

            if (pia != null)
                return Master.GetAnexo("DANFE NFe", pia);
            else
                throw new Exception("A nota fiscal não está autorizada.");
        }

        private PrepareImpressaoArgs PrepareDanfe()
        {
            // The authorization state is re-read on every request, so an invoice authorized after
            // the page loaded can still be printed.
            if (!VerificaVendaNotaFiscalPropriaEstado())
                return null;

            var ret = new PrepareImpressaoArgs();
            ret.Relatorio = NotaFiscalPropriaBusiness.GetRelatorioDANFE();
            ret.SpecificParameterList = GetDanfeParameterList();

            return ret;
        }

        /// <summary>
        /// Returns true only when the generated invoice's state equals
        /// NotaFiscalPropriaEstado.Autorizada.
        /// </summary>
        private bool VerificaVendaNotaFiscalPropriaEstado()
        {
            VendaEstornoVO vendaEstorno = new VendaEstornoVO();
            vendaEstorno = (VendaEstornoVO)vendaEstorno.GetEntityByCriteria(ExpressionList.New(() => vendaEstorno.NotaFiscalPropriaGerada.Estado),
                               DetachedCriteria.NewFromKeys<VendaEstornoVO>(vendaEstorno, VendaEstornoPrimaryKey));


            return vendaEstorno.NotaFiscalPropriaGerada.Estado == NotaFiscalPropriaEstado.Autorizada;
        }

        /// <summary>
        /// Supplies cEmpresa and cOperacao from the reversal's operation. Both are typed as strings
        /// and formatted with FormatInteger.
        /// </summary>
        private Dictionary<string, ParameterItem> Master_OnGetParameterList()
        {
            VendaEstornoVO vendaEstorno = new VendaEstornoVO();
            vendaEstorno = (VendaEstornoVO)vendaEstorno.GetEntityByCriteria(ExpressionList.New(() => vendaEstorno.Operacao.Id, () => vendaEstorno.Operacao.Empresa.Id),
                               DetachedCriteria.NewFromKeys<VendaEstornoVO>(vendaEstorno, VendaEstornoPrimaryKey));

            Dictionary<string, ParameterItem> parametros = new Dictionary<string, ParameterItem>();
            parametros.Add("cEmpresa", new ParameterItem() { Type = typeof(System.String).ToString(), Value = FormaterUtils.FormatInteger(vendaEstorno.Operacao.Empresa.Id) });
            parametros.Add("cOperacao", new ParameterItem() { Type = typeof(System.String).ToString(), Value = FormaterUtils.FormatInteger(vendaEstorno.Operacao.Id) });
            return parametros;
        }

        /// <summary>
        /// The DANFE parameters come from the generated invoice itself, not from the reversal's
        /// operation. Its company, model id, series and number identify the note.
        /// </summary>
        private Dictionary<string, ParameterItem> GetDanfeParameterList()
        {
            VendaEstornoVO vendaEstorno = new VendaEstornoVO();
            vendaEstorno = (VendaEstornoVO)vendaEstorno.GetEntityByCriteria(ExpressionList.New(() => vendaEstorno.NotaFiscalPropriaGerada.Numero
                                                                                           , () => vendaEstorno.NotaFiscalPropriaGerada.Serie
                                                                                           , () => vendaEstorno.NotaFiscalPropriaGerada.Modelo.Id
                                                                                           , () => vendaEstorno.NotaFiscalPropriaGerada.Empresa.Id),
                              DetachedCriteria.NewFromKeys<VendaEstornoVO>(vendaEstorno, VendaEstornoPrimaryKey));

            Dictionary<string, ParameterItem> parametros = new Dictionary<string, ParameterItem>();
            parametros.Add("cEmpresa", new ParameterItem() { Type = typeof(System.String).ToString(), Value = FormaterUtils.FormatInteger(vendaEstorno.NotaFiscalPropriaGerada.Empresa.Id) });
            parametros.Add("cNotaFiscalModelo", new ParameterItem() { Type = typeof(System.String).ToString(), Value = FormaterUtils.FormatInteger(vendaEstorno.NotaFiscalPropriaGerada.Modelo.Id) });
            // Serie is passed as stored; the other three values go through FormatInteger.
            parametros.Add("Serie", new ParameterItem() { Type = typeof(System.String).ToString(), Value = vendaEstorno.NotaFiscalPropriaGerada.Serie });
            parametros.Add("Numero", new ParameterItem() { Type = typeof(System.String).ToString(), Value = FormaterUtils.FormatInteger(vendaEstorno.NotaFiscalPropriaGerada.Numero) });
            return parametros;
        }

        /// <summary>
        /// Resolves the client person through sale, service and client, requesting only the person
        /// id.
        /// </summary>
        private PessoaVO Master_OnGetClientePessoa()
        {
            VendaEstornoVO vendaEstorno = new VendaEstornoVO();
            vendaEstorno = (VendaEstornoVO)vendaEstorno.GetEntityByCriteria(ExpressionList.New(() => vendaEstorno.Venda.Atendimento.Cliente.Pessoa.Id), DetachedCriteria.NewFromKeys<VendaEstornoVO>(vendaEstorno, VendaEstornoPrimaryKey));
            return vendaEstorno.Venda.Atendimento.Cliente.Pessoa;
        }

        private void valeImpressao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The voucher prints with its own parameter list, not the page-level one from
                // Master_OnGetParameterList.
                Master.Imprimir("Vale", CreditoBusiness.GetRelatorioValeComprovante(), GetParameterValeList());
                ((PPanel)((PButton)sender).Parent).Hide();

                // After a successful print, the button's parent panel is hidden and the print is
                // logged with the logged-in company and user. If Imprimir throws, neither step
                // runs.
                CreditoBusiness.GravarValeVendaEstornoLog(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(Page), VendaEstornoPrimaryKey);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void valeEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Same mail-window call as the other e-mail handlers, keyed by the reversal rather
                // than by the voucher.
                Master.OpenMailWindow("Vale", VendaEstornoPrimaryKey, ((Component)((PButton)sender).Tag).ToString());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private EmailAnexoArgs ValeEmailAnexo()
        {
            PrepareImpressaoArgs pia = PrepareVale();

            if (pia != null)
                return Master.GetAnexo("Vale", pia);
            else
                return null;
        }

        /// <summary>
        /// Pairs the voucher receipt report with the parameters from GetParameterValeList.
        /// </summary>
        private PrepareImpressaoArgs PrepareVale()
        {
            var ret = new PrepareImpressaoArgs();
            ret.Relatorio = CreditoBusiness.GetRelatorioValeComprovante();
            ret.SpecificParameterList = GetParameterValeList();

            return ret;
        }

        private Dictionary<string, ParameterItem> GetParameterValeList()
        {
            VendaEstornoVO vendaEstorno = new VendaEstornoVO();
            // Requests both the reversal's operation and the invoice's operation so that the
            // fallback search below has its keys.
            vendaEstorno = (VendaEstornoVO)vendaEstorno.GetEntityByCriteria(ExpressionList.New(() => vendaEstorno.Operacao.Id, () => vendaEstorno.Operacao.Empresa.Id, () => vendaEstorno.NotaFiscalPropriaGerada.Operacao.Id, () => vendaEstorno.NotaFiscalPropriaGerada.Operacao.Empresa.Id),
                               DetachedCriteria.NewFromKeys<VendaEstornoVO>(vendaEstorno, VendaEstornoPrimaryKey));

            ValeCreditoVO valeCreditoVO = new ValeCreditoVO();
            // This lookup also requests the voucher's company and control id, because the report
            // parameters are built from those.
            ValeCreditoVO vale = (ValeCreditoVO)valeCreditoVO.GetEntityByCriteria(ExpressionList.New(() => valeCreditoVO.Id, () => valeCreditoVO.Empresa.Id, () => valeCreditoVO.IdControle),
                DetachedCriteria.New(() => valeCreditoVO.OperacaoOrigem.Id == vendaEstorno.Operacao.Id,
                                     () => valeCreditoVO.OperacaoOrigem.Empresa.Id == vendaEstorno.Operacao.Empresa.Id));

            if (vale == null && vendaEstorno.NotaFiscalPropriaGerada != null)
            {
                vale = (ValeCreditoVO)valeCreditoVO.GetEntityByCriteria(ExpressionList.New(() => valeCreditoVO.Id, () => valeCreditoVO.Empresa.Id, () => valeCreditoVO.IdControle),
                     DetachedCriteria.New(() => valeCreditoVO.OperacaoOrigem.Id == vendaEstorno.NotaFiscalPropriaGerada.Operacao.Id,
                                          () => valeCreditoVO.OperacaoOrigem.Empresa.Id == vendaEstorno.NotaFiscalPropriaGerada.Operacao.Empresa.Id));
            }


            Dictionary<string, ParameterItem> parametros = new Dictionary<string, ParameterItem>();
            // The parameters are keyed on the voucher's own company and control id, not on the
            // reversal's operation.
            parametros.Add("cEmpresa", new ParameterItem() { Type = typeof(System.String).ToString(), Value = FormaterUtils.FormatInteger(vale.Empresa.Id) });
            parametros.Add("IdControle", new ParameterItem() { Type = typeof(System.String).ToString(), Value = FormaterUtils.FormatInteger(vale.IdControle) });

            return parametros;
        }
    }
}
