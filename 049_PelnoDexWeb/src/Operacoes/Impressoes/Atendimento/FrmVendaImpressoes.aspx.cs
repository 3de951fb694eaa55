/*
 * Builds the print and email page for one sale, identified by an encrypted key in the query
 * string. OnInit loads the sale and places an attendance-operation control on the master page's
 * panel. Page_Load decrypts the query parameters and registers callbacks on the master. When the
 * master invokes Master_BeforeLoadImpressoes, it checks billing rows, deliveries, invoice state
 * and company preferences to decide which document buttons to add. Each button pairs a print
 * handler, an email handler and an attachment factory, and most of these re-query the sale by
 * VendaPrimaryKey instead of keeping loaded entities. The state shared between calls is the
 * decrypted key, origin and flag set in Page_Load.
 */
using BoletoNet;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Boleto;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Business.Reports;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento.Entrega;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Atendimento.Entrega;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Web.Gui.Controls.Operacao.Atendimento;
using PelnoDex.Web.Gui.Controls.Operacao.Email;
using PelnoDex.Web.Gui.Master.Pages.Sistema;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;

namespace PelnoDex.Web.Operacoes.Impressoes.Atendimento
{
    /// <summary>
    /// Page whose master is WMImpressoes; see the Master property at the end. Handlers show errors
    /// as notifications and let nothing propagate.
    /// </summary>
    public class FrmVendaImpressoes : WPGenerica
    {
        /// <summary>
        /// Created in OnInit and kept so the NFe and NFCe handlers can ask it to open an existing
        /// invoice or to finalize a new one for the sale.
        /// </summary>
        protected UcAtendimentoOperacao UcAtendimentoOperacao { get; private set; }
        /// <summary>
        /// Decrypted from the query string in Page_Load. Every later query keys the sale by this
        /// value, so it must be set before any master callback runs.
        /// </summary>
        private string VendaPrimaryKey { get; set; }
        /// <summary>
        /// Stays null when the query parameter is absent. Only the exact value
        /// "UcAtendimentoOperacao" makes Master_BeforeLoadImpressoes consider the vale buttons.
        /// </summary>
        private string Origem { get; set; }
        /// <summary>
        /// Defaults to false when the parameter is absent. When true, the NFe and NFCe buttons are
        /// added only for a sale already in the matching emitted state.
        /// </summary>
        private Boolean ExibirApenasImpressoes { get; set; }

        /// <summary>
        /// Adds the dynamic control during Init, the ASP.NET stage where dynamically created
        /// controls must join the tree to keep view state and receive postback events.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            UcAtendimentoOperacao = new UcAtendimentoOperacao();
            // A fixed ID keeps the control's client and server identity the same across postbacks,
            // so its events map back to it.
            UcAtendimentoOperacao.ID = "ucAtendimentoOperacao";
            Master.pnlGenerico.Controls.Add(UcAtendimentoOperacao);

            // GetVenda decrypts the query string itself, because VendaPrimaryKey is only assigned
            // later, in Page_Load.
            VendaVO venda = this.GetVenda();
            // The control receives the sale together with its attendance and originating pre-sale,
            // all loaded by GetVenda in a single query.
            UcAtendimentoOperacao.Venda = venda;
            UcAtendimentoOperacao.Atendimento = venda.Atendimento;
            UcAtendimentoOperacao.PreVenda = venda.PreVendaOrigem;
            UcAtendimentoOperacao.FinalizarOperacao += FinalizarOperacao;
        }

        private void FinalizarOperacao()
        {
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The key is decrypted on every request, postbacks included, because the page keeps no
            // other copy of it.
            this.VendaPrimaryKey = EncryptUtils.Decrypt(Request.QueryString["VendaPrimaryKey"]);

            // Optional parameters are decrypted only when present. A missing parameter leaves
            // Origem null and ExibirApenasImpressoes false.
            if (!string.IsNullOrEmpty(Request.QueryString["Origem"]))
            {
                Origem = EncryptUtils.Decrypt(Request.QueryString["Origem"]);
            }

            if (!string.IsNullOrEmpty(Request.QueryString["ExibirApenasImpressoes"]))
            {
                // The decrypted text is turned into a boolean by ConvertibleUtils.ToBoolean.
                ExibirApenasImpressoes = ConvertibleUtils.ToBoolean(EncryptUtils.Decrypt(Request.QueryString["ExibirApenasImpressoes"]));
            }

            // Gives the master the sale key and menu, then registers delegates rather than values.
            // The master calls back into this page, so each callback reads fresh data for
            // VendaPrimaryKey at the moment it is invoked.
            Master.PrimaryKey = this.VendaPrimaryKey;
            Master.MenuId = this.MenuId;
            Master.GetParameterDictionary = this.Master_OnGetParameterList;
            Master.BeforeLoadImpressoes = this.Master_BeforeLoadImpressoes;
            Master.OnGetPessoa = this.Master_OnGetPessoa;
        }

        /// <summary>
        /// Decides which document buttons the master shows for this sale. Pedido de Venda is added
        /// first and unconditionally, and the others follow from data. Example: an attendance with
        /// two boleto billing rows and no default cedente for the company gets no Boletos button.
        /// If it has one duplicata row, a delivery flag and an incomplete delivery, it gets
        /// Duplicatas, the retirement term and Entrega. Returns false after adding the buttons.
        /// </summary>
        private Boolean Master_BeforeLoadImpressoes()
        {
            VendaVO venda = new VendaVO();
            // Loads only the listed columns: company, invoice identity and model, attendance keys
            // with the retirement flag, and the sale state. The checks below use these.
            venda = EntityUtils.GetEntityByCriteria(venda, ExpressionList.New(
                () => venda.Empresa.Id,
                () => venda.NotaFiscalPropria.Numero,
                () => venda.NotaFiscalPropria.Serie,
                () => venda.NotaFiscalPropria.Modelo.Id,
                () => venda.NotaFiscalPropria.Empresa.Id,
                () => venda.Atendimento.Id,
                () => venda.Atendimento.Empresa.Id,
                () => venda.Atendimento.IsRetirarItem,
                () => venda.Estado), DetachedCriteria.NewFromKeys(venda, this.VendaPrimaryKey));

            // Each AddButton call passes an id, an icon id, a print handler, an email handler (or
            // null), false, a caption and an attachment factory (or null).
            this.Master.AddButton("PedidoVenda", "E_PedidoVenda", this.PedidoVendaImpressao_Click, this.PedidoVendaEmail_Click, false, "Pedido de Venda", this.PedidoVendaEmailAnexo);

            // One instance serves as the criteria anchor for every billing count below. Only the
            // criteria differ between the counts.
            AtendimentoFaturamentoVO atendimentoFaturamentoVO = new AtendimentoFaturamentoVO();
            // Counts the billing rows of type Boleto for this attendance, matched by both
            // attendance id and company id.
            int boletosGerados = EntityUtils.GetCountValue(atendimentoFaturamentoVO, DetachedCriteria.New(() => atendimentoFaturamentoVO.Atendimento.Id == venda.Atendimento.Id,
                                                                                                           () => atendimentoFaturamentoVO.Atendimento.Empresa.Id == venda.Atendimento.Empresa.Id,
                                                                                                           () => atendimentoFaturamentoVO.Tipo == FaturamentoTipoEnum.Boleto));
            if (boletosGerados > 0)
            {
                // A boleto button also needs a default cedente for the sale's company.
                // GetRelatorioBoleto falls back to this same default and throws when no cedente is
                // found.
                FinanceiroCedenteVO cedentePadrao = PreferenciaEmpresaFinanceiroBusiness.GetCedentePadrao(venda.Empresa);
                if (cedentePadrao != null)
                {
                    this.Master.AddButton("Boletos", "E_Boletos", this.BoletoImpressao_Click, this.BoletoEmail_Click, false, "Imprimir Boleto", this.BoletoEmailAnexo);
                }
            }

            // Duplicata rows are counted with the same attendance filter. Any count above zero
            // adds the Duplicatas button, which needs no further configuration.
            Int32 duplicatasGeradas = EntityUtils.GetCountValue(atendimentoFaturamentoVO, DetachedCriteria.New(() => atendimentoFaturamentoVO.Atendimento.Id == venda.Atendimento.Id,
                                                                                                         () => atendimentoFaturamentoVO.Atendimento.Empresa.Id == venda.Atendimento.Empresa.Id,
                                                                                                         () => atendimentoFaturamentoVO.Tipo == FaturamentoTipoEnum.Duplicata));
            if (duplicatasGeradas > 0)
            {
                this.Master.AddButton("Duplicatas", "E_Duplicatas", this.DuplicatasImpressao_Click, this.DuplicatasEmail_Click, false, "Duplicatas", this.DuplicatasEmailAnexo);
            }

            // Vale buttons are considered only when the page was opened from the attendance
            // operation control, as signalled by Origem.
            if (!string.IsNullOrEmpty(Origem) && Origem == "UcAtendimentoOperacao")
            {
                // Counts vale rows that are not change (IsTroco false). The query at 138 counts
                // the change vales separately, so each kind gets its own button and its own
                // report.
                Int32 ValesGerados = EntityUtils.GetCountValue(atendimentoFaturamentoVO, DetachedCriteria.New(() => atendimentoFaturamentoVO.Atendimento.Id == venda.Atendimento.Id,
                                                                                                         () => atendimentoFaturamentoVO.Atendimento.Empresa.Id == venda.Atendimento.Empresa.Id,
                                                                                                         () => atendimentoFaturamentoVO.Tipo == FaturamentoTipoEnum.Vale,
                                                                                                         () => atendimentoFaturamentoVO.IsTroco == false));
                if (ValesGerados > 0)
                {
                    // Vale buttons get no email handler and no attachment factory. They can only
                    // be printed.
                    this.Master.AddButton("Vale", "E_Vale", this.ValeImpressao_Click, null, false, "Vale", null);
                }

                Int32 ValeTrocoGerados = EntityUtils.GetCountValue(atendimentoFaturamentoVO, DetachedCriteria.New(() => atendimentoFaturamentoVO.Atendimento.Id == venda.Atendimento.Id,
                                                                                               () => atendimentoFaturamentoVO.Atendimento.Empresa.Id == venda.Atendimento.Empresa.Id,
                                                                                               () => atendimentoFaturamentoVO.Tipo == FaturamentoTipoEnum.Vale,
                                                                                               () => atendimentoFaturamentoVO.IsTroco == true));
                if (ValeTrocoGerados > 0)
                {
                    this.Master.AddButton("ValeTroco", "E_ValeTroco", this.valeTrocoImpressao_Click, null, false, "Vale Troco", null);
                }
            }

            // The retirement-term button depends only on the attendance's IsRetirarItem flag being
            // true.
            if (venda.Atendimento.IsRetirarItem == true)
            {
                this.Master.AddButton("TermoCompromissoRetirada", "E_TermoCompromissoRetirada", this.TermoCompromissoImpressao_Click, this.TermoCompromissoEmail_Click, false, "Termo de Compromisso de Retirada", this.TermoCompromissoEmailAnexo);
            }

            // Icon ids start with the "I_" prefix and switch to the "E_" prefix when the sale
            // already has an invoice of that model. Example: model "55" gives "E_NFe" while NFCe
            // stays "I_NFCe", and no invoice leaves both as "I_".
            String idIconesNfe = "I_NFe";
            String idIconesNfce = "I_NFCe";

            if (venda.NotaFiscalPropria != null)
            {
                if (venda.NotaFiscalPropria.Modelo.Id == "55")
                {
                    idIconesNfe = "E_NFe";
                }
                else if (venda.NotaFiscalPropria.Modelo.Id == "65")
                {
                    idIconesNfce = "E_NFCe";
                }
            }

            // When only impressions are shown, a sale in state EmitidaNFe gets the NFe button and
            // one in state EmitidaNFCe gets the NFCe button. Estado holds a single value, so at
            // most one of the two is added.
            if (ExibirApenasImpressoes)
            {

                if (venda.Estado == VendaEstadoEnum.EmitidaNFe)
                {
                    this.Master.AddButton("NFe", idIconesNfe, this.NFe_Click, this.NFeEmail_Click, false, "NFe", this.DanfeEmailAnexo);
                }
                if (venda.Estado == VendaEstadoEnum.EmitidaNFCe)
                {
                    this.Master.AddButton("NFCe", idIconesNfce, this.NFCe_Click, this.NFCeEmail_Click, false, "NFCe", this.DanfceEmailAnexo);
                }

            }
            else
            {
                // Otherwise both buttons are always offered. Their handlers then either print an
                // authorized invoice, open an existing one or start a new one through the control.
                this.Master.AddButton("NFe", idIconesNfe, this.NFe_Click, this.NFeEmail_Click, false, "NFe", this.DanfeEmailAnexo);
                this.Master.AddButton("NFCe", idIconesNfce, this.NFCe_Click, this.NFCeEmail_Click, false, "NFCe", this.DanfceEmailAnexo);
            }

            // The NFSe button depends on a preference of the attendance's company, not on any data
            // of the sale.
            if (PreferenciaEmpresaEFDBusiness.IsImprimirNFSe(venda.Atendimento.Empresa))
            {
                this.Master.AddButton("NFSe", "E_NFSe", this.Nfse_Click, this.NFSeEmail_Click, false, "NFSe", this.NFSeEmailAnexo);
            }

            // Fetches at most one incomplete delivery for the attendance, the one with the highest
            // Id. Master_OnGetParameterEntregaList repeats this query, so the button and the
            // printed delivery refer to the same record.
            EntregaVO entregaVO = new EntregaVO();
            EntregaVO entrega = EntityUtils.GetAll(entregaVO, ExpressionList.New(() => entregaVO.Id),
                                                                DetachedCriteria.New(() => entregaVO.Atendimento.Id == venda.Atendimento.Id,
                                                                                     () => entregaVO.Atendimento.Empresa.Id == venda.Atendimento.Empresa.Id,
                                                                                     () => entregaVO.Estado == EntregaEstadoEnum.Incompleto),
                                                                OrderByDesc.New(() => entregaVO.Id), 1).FirstOrDefault();
            
            if (entrega != null)
            {
                this.Master.AddButton("Entrega", "E_Entrega", this.EntregaImpressao_Click, this.EntregaEmail_Click, false, "Entrega", this.EntregaEmailAnexo);
            }
            
            return false;
        }

        /// <summary>
        /// Loads the sale with its invoice (including Estado), attendance and originating pre-sale.
        /// It reads the key from the query string, which lets it run in OnInit before Page_Load.
        /// </summary>
        private VendaVO GetVenda()
        {
            VendaVO venda = new VendaVO();
            return EntityUtils.GetEntityByCriteria(venda, ExpressionList.New(
                () => venda.NotaFiscalPropria.Numero,
                () => venda.NotaFiscalPropria.Serie,
                () => venda.NotaFiscalPropria.Modelo.Id,
                () => venda.NotaFiscalPropria.Empresa.Id,
                () => venda.NotaFiscalPropria.Estado,
                () => venda.Atendimento.Id,
                () => venda.Atendimento.Empresa.Id,
                () => venda.Atendimento.IsRetirarItem,
                () => venda.PreVendaOrigem.Id,
                () => venda.PreVendaOrigem.Empresa.Id),
                DetachedCriteria.NewFromKeys(venda, EncryptUtils.Decrypt(Request.QueryString["VendaPrimaryKey"])));
        }

        #region Boleto

        /// <summary>
        /// Prints through a configured report when the chosen cedente has a sale report. Otherwise
        /// it opens the BoletoNet print window. A missing cedente raises inside GetRelatorioBoleto
        /// and is shown as a notification.
        /// </summary>
        private void BoletoImpressao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                RelatorioVO relatorio = this.GetRelatorioBoleto();
                if (relatorio != null)
                {
                    this.Master.Imprimir("Boleto", relatorio, null, true);
                }
                else
                {
                    this.ImprimirBoletoNet();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// The clicked button's Tag is forwarded to the master's mail window along with the
        /// document title and sale key. The email handlers below follow the same pattern.
        /// </summary>
        private void BoletoEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                Master.OpenMailWindow("Boleto", this.VendaPrimaryKey, ((PButton)sender).Tag.ToString());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// First tries the cedente's configured report through the master. If there is no report,
        /// or the master returns no attachment, it builds the PDFs locally with LoadBoletoNet.
        /// </summary>
        private EmailAnexoArgs BoletoEmailAnexo()
        {
            PrepareImpressaoArgs prepare = this.PrepareBoleto();

            if (prepare != null)
            {
                EmailAnexoArgs anexo = this.Master.GetAnexo("Boletos", prepare);
                if (anexo != null)
                {
                    return anexo;
                }
            }

            EmailAnexoArgs anexoResult = new EmailAnexoArgs();
            anexoResult.Titulo = "Boletos";
            anexoResult.StreamList = this.LoadBoletoNet();
            anexoResult.ContentType = "application/pdf";

            return anexoResult;
        }

        /// <summary>
        /// Returns null when the cedente has no sale report, which sends BoletoEmailAnexo to its
        /// BoletoNet fallback. Otherwise it reloads the report by Id to get its Path.
        /// </summary>
        private PrepareImpressaoArgs PrepareBoleto()
        {
            RelatorioVO relatorio = this.GetRelatorioBoleto();
            if (relatorio != null)
            {
                RelatorioVO relatorioVO = new RelatorioVO();
                relatorioVO = EntityUtils.GetEntityByCriteria(relatorioVO, ExpressionList.New(() => relatorioVO.Path), DetachedCriteria.New(() => relatorioVO.Id == relatorio.Id));

                PrepareImpressaoArgs prepareBoleto = new PrepareImpressaoArgs() { Relatorio = relatorioVO };
                return prepareBoleto;
            }
            return null;
        }

        /// <summary>
        /// Builds one PDF stream per boleto parcel of the sale. The expressions load the full graph
        /// that GerarBoletoBancario reads: the parcel, its contract's company person, the cedente
        /// with its bank account, and the client person. Each parcel becomes a BoletoBancario, then
        /// HTML, then PDF bytes wrapped in a MemoryStream. The streams are returned open, so the
        /// caller owns them.
        /// </summary>
        public List<System.IO.Stream> LoadBoletoNet()
        {
            BoletoParcelaReceberVO boletoVO = new BoletoParcelaReceberVO();

            var boletoExpressions = ExpressionList.New(
                () => boletoVO,
                () => boletoVO.DocumentoParcelaReceber,
                () => boletoVO.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.PessoaJuridica.Pessoa,
                () => boletoVO.Cedente,
                () => boletoVO.Cedente.ContaBancaria,
                () => boletoVO.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa);

            List<MemoryStream> streamList = new List<MemoryStream>();
            List<BoletoParcelaReceberVO> boletoParcelaList = GetBoletoParcelas(boletoExpressions);
            foreach (BoletoParcelaReceberVO boletoParcelaReceberVO in boletoParcelaList)
            {
                BoletoBancario boleto = ContaReceberBoletoBusiness.GerarBoletoBancario(boletoParcelaReceberVO);
                var boletoBytes = ContaReceberBoletoBusiness.BoletoHtmlToPdfConverter(boleto.MontaHtml());
                var stream = new System.IO.MemoryStream(boletoBytes);
                streamList.Add(stream);
            }

            List<System.IO.Stream> result = new List<System.IO.Stream>(streamList.Count > 0 ? streamList : null);
            return result;
        }

        /// <summary>
        /// Finds the boleto parcels whose receivable document was generated by the sale's Operacao,
        /// matched by id and company. Without expressions it loads only the parcel document id and
        /// client id, which is enough for ImprimirBoletoNet, since it needs just the primary keys.
        /// </summary>
        private List<BoletoParcelaReceberVO> GetBoletoParcelas(ICollection<System.Linq.Expressions.Expression<Func<object>>> expressionList = null)
        {
            VendaVO venda = new VendaVO();
            venda = EntityUtils.GetEntityByCriteria(venda, ExpressionList.New(() => venda.Operacao.Id, () => venda.Operacao.Empresa.Id), DetachedCriteria.NewFromKeys(venda, this.VendaPrimaryKey));

            BoletoParcelaReceberVO boletoParcelaReceberVO = new BoletoParcelaReceberVO();

            if (expressionList == null)
            {
                expressionList = ExpressionList.New(
                    () => boletoParcelaReceberVO.DocumentoParcelaReceber.Id,
                    () => boletoParcelaReceberVO.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id);
            }

            return EntityUtils.GetAll(boletoParcelaReceberVO, expressionList,
                                                                DetachedCriteria.New(() => boletoParcelaReceberVO.DocumentoParcelaReceber.OperacaoGeradora.Id == venda.Operacao.Id,
                                                                                     () => boletoParcelaReceberVO.DocumentoParcelaReceber.OperacaoGeradora.Empresa.Id == venda.Operacao.Empresa.Id)).ToList();
        }

        /// <summary>
        /// Chooses the cedente in two steps. It first takes the first non-null cedente among the
        /// attendance's boleto billing rows, then falls back to the company default. Example: rows
        /// [no cedente, cedente C] pick C, and C's RelatorioVenda is returned, possibly null. No
        /// cedente at either step throws "Cedente Padrão não Configurado."
        /// </summary>
        private RelatorioVO GetRelatorioBoleto()
        {
            VendaVO venda = new VendaVO();
            venda = EntityUtils.GetEntityByCriteria(venda, ExpressionList.New(
                () => venda.Empresa.Id,
                () => venda.Atendimento.Id), DetachedCriteria.NewFromKeys(venda, this.VendaPrimaryKey));

            FinanceiroCedenteVO cedente = null;
            if (venda?.Atendimento != null)
            {
                AtendimentoFaturamentoVO atendimentoFaturamentoVO = new AtendimentoFaturamentoVO();
                // Only Cedente.RelatorioVenda.Id is selected, so a cedente found here carries its
                // report id and nothing more.
                IList<AtendimentoFaturamentoVO> faturamentoLista = EntityUtils.GetAll(atendimentoFaturamentoVO, ExpressionList.New(() => atendimentoFaturamentoVO.Cedente.RelatorioVenda.Id),
                    DetachedCriteria.New(() => atendimentoFaturamentoVO.Atendimento.Id == venda.Atendimento.Id,
                                         () => atendimentoFaturamentoVO.Atendimento.Empresa.Id == venda.Empresa.Id,
                                         () => atendimentoFaturamentoVO.Tipo == FaturamentoTipoEnum.Boleto));

                cedente = faturamentoLista.Where(faturamento => faturamento.Cedente != null)
                                                 .Select(faturamento => faturamento.Cedente).FirstOrDefault();
            }

            // A default cedente from preferences may lack the report relation. The next block
            // fills it before it is returned.
            if (cedente == null)
            {
                cedente = PreferenciaEmpresaFinanceiroBusiness.GetCedentePadrao(venda.Empresa);
            }

            if (cedente != null)
            {
                // When the relation is absent, FillEntity is called on the chosen cedente to load
                // RelatorioVenda.Id, so the default cedente's report is found as well.
                if (cedente.RelatorioVenda == null)
                {
                    FinanceiroCedenteVO cedenteVO = new FinanceiroCedenteVO();
                    EntityUtils.FillEntity(cedente, ExpressionList.New(() => cedenteVO.RelatorioVenda.Id));
                }
                return cedente.RelatorioVenda;
            }
            throw new Exception("Cedente Padrão não Configurado.");
        }

        /// <summary>
        /// Joins the parcels' primary keys with ";", drops the final separator and passes the
        /// encrypted list to the boleto print page. Example: keys A and B give "A;B;" and then
        /// "A;B".
        /// </summary>
        private void ImprimirBoletoNet()
        {
            List<BoletoParcelaReceberVO> boletoParcelaList = GetBoletoParcelas();

            StringBuilder boletosBuilder = new StringBuilder();
            foreach (BoletoParcelaReceberVO boletoParcelaReceberVO in boletoParcelaList)
            {
                boletosBuilder.Append(boletoParcelaReceberVO.PrimaryKey).Append(";");
            }
            boletosBuilder.Remove(boletosBuilder.Length - 1, 1);

            string queryString = String.Format("?Boletos={0}", EncryptUtils.Encrypt(boletosBuilder.ToString()));

            string url = ControlUtils.ResolveUrl(this.Page, "~/Operacoes/Financeiro/ContasReceber/Boleto/FrmLoadPrintBoleto.aspx", queryString);
            // The window id ends with the master's TabId with "parent." removed, so each tab opens
            // its own print window.
            ControlUtils.ShowWindow(this.Page, "window_report_impressao_boleto" + Master.TabId.Replace("parent.", ""), "Impressão", url, 600, 800, true, true);


        }
        #endregion

        #region Duplicatas

        /// <summary>
        /// Prints the duplicatas report from VendaBusiness and passes no specific parameter list to
        /// the master.
        /// </summary>
        private void DuplicatasImpressao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                RelatorioVO relatorio = VendaBusiness.GetRelatorioDuplicatas();
                this.Master.Imprimir("Duplicatas", relatorio, null, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void DuplicatasEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                Master.OpenMailWindow("Duplicatas", this.VendaPrimaryKey, ((PButton)sender).Tag.ToString());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private EmailAnexoArgs DuplicatasEmailAnexo()
        {
            return this.Master.GetAnexo("Duplicatas", VendaBusiness.GetRelatorioDuplicatas(), null);
        }

        #endregion

        #region Vale

        /// <summary>
        /// Prints the vale, hides the panel that holds the clicked button, then logs the print. If
        /// Imprimir throws, the panel stays visible and nothing is logged. The final false marks a
        /// regular vale, and the change handler below passes true.
        /// </summary>
        private void ValeImpressao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.Master.Imprimir("Vale", VendaBusiness.GetRelatorioVale(), null, true);
                ((PPanel)((PButton)sender).Parent).Hide();
                PelnoDex.Business.Operacoes.Financeiro.Credito.CreditoBusiness.GravarValeVendaLog(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(Page), VendaPrimaryKey, false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void valeTrocoImpressao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The change vale uses its own report but keeps the caption "Vale". Only the
                // report and the log flag tell the two apart.
                this.Master.Imprimir("Vale", VendaBusiness.GetRelatorioValeTroco(), null, true);
                ((PPanel)((PButton)sender).Parent).Hide();
                PelnoDex.Business.Operacoes.Financeiro.Credito.CreditoBusiness.GravarValeVendaLog(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(Page), VendaPrimaryKey, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void ValeEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                Master.OpenMailWindow("Vale", this.VendaPrimaryKey, ((PButton)sender).Tag.ToString());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Builds the attachment from the same vale report that ValeImpressao_Click prints.
        /// </summary>
        private EmailAnexoArgs ValeEmailAnexo()
        {
            return this.Master.GetAnexo("Vale", VendaBusiness.GetRelatorioVale(), null);
        }

        #endregion

        #region PedidoVenda

        /// <summary>
        /// Prints the sale's order report from VendaBusiness. This document's button is added for
        /// every sale.
        /// </summary>
        private void PedidoVendaImpressao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.Master.Imprimir("Pedido de Venda", VendaBusiness.GetRelatorioPedidoVenda(), null, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void PedidoVendaEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                Master.OpenMailWindow("Pedido de Venda", this.VendaPrimaryKey, ((PButton)sender).Tag.ToString());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private EmailAnexoArgs PedidoVendaEmailAnexo()
        {
            return this.Master.GetAnexo("Pedido de Venda", VendaBusiness.GetRelatorioPedidoVenda(), null);
        }

        #endregion

        #region Nfse

        /// <summary>
        /// Prints the service invoice report from NotaFiscalPropriaBusiness, with no specific
        /// parameters.
        /// </summary>
        private void Nfse_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.Master.Imprimir("Nota Fiscal de Serviço Eletrônica", NotaFiscalPropriaBusiness.GetRelatorioNFSe(), null, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void NFSeEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                Master.OpenMailWindow("Nota Fiscal de Serviço Eletrônica", this.VendaPrimaryKey, ((PButton)sender).Tag.ToString());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private EmailAnexoArgs NFSeEmailAnexo()
        {
            return this.Master.GetAnexo("Nota Fiscal de Serviço Eletrônica", NotaFiscalPropriaBusiness.GetRelatorioNFSe(), null);
        }


        #endregion

        #region termo de compromisso

        /// <summary>
        /// Prints the retirement commitment term. Its button appears only when the attendance is
        /// flagged to retire items.
        /// </summary>
        private void TermoCompromissoImpressao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.Master.Imprimir("Termo de Compromisso de Retirada", VendaBusiness.GetRelatorioTermoCompromissoRetirada(), null, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void TermoCompromissoEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                Master.OpenMailWindow("Termo de Compromisso de Retirada", this.VendaPrimaryKey, ((PButton)sender).Tag.ToString());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private EmailAnexoArgs TermoCompromissoEmailAnexo()
        {
            return this.Master.GetAnexo("Termo de Compromisso de Retirada", VendaBusiness.GetRelatorioTermoCompromissoRetirada(), null);
        }

        #endregion

        #region DANFE

        #region DANFE NFE

        /// <summary>
        /// Handles the NFe button by the sale's current invoice. With no invoice, the control
        /// finalizes a new one. An authorized model "55" invoice prints its DANFE, and an
        /// unauthorized one is opened in the control. An invoice of another model raises the
        /// message about model 65 already existing. Example: an NFCe (model "65") already issued
        /// blocks the NFe button this way.
        /// </summary>
        private void NFe_Click(object sender, DirectEventArgs e)
        {
            try
            {
                VendaVO venda = this.GetVenda();
                if (venda.NotaFiscalPropria != null)
                {
                    if (venda.NotaFiscalPropria.Modelo.Id == "55")
                    {
                        if (venda.NotaFiscalPropria.Estado == NotaFiscalPropriaEstado.Autorizada)
                        {
                            this.DanfeImpressao_Click(sender, e);
                        }
                        else
                        {
                            UcAtendimentoOperacao.AbrirNotaFiscal(venda);
                        }
                    }
                    else
                    {
                        throw new Exception("Já existe uma Nota Fiscal de Modelo 65 gerada para essa venda.");
                    }
                }
                else
                {
                    UcAtendimentoOperacao.FinalizarNotaFiscal(true);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Applies the same checks as NFe_Click but never creates or opens an invoice. It can only
        /// email an authorized model "55" invoice, and every other case raises a message.
        /// </summary>
        private void NFeEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                VendaVO venda = this.GetVenda();
                if (venda.NotaFiscalPropria != null)
                {
                    if (venda.NotaFiscalPropria.Modelo.Id == "55")
                    {
                        if (venda.NotaFiscalPropria.Estado == NotaFiscalPropriaEstado.Autorizada)
                        {
                            this.DanfeEmail_Click(sender, e);
                        }
                        else
                        {
                            throw new Exception("Nota Fiscal não Autorizada.");
                        }
                    }
                    else
                    {
                        throw new Exception("Já existe uma Nota Fiscal de Modelo 65 gerada para essa venda.");
                    }
                }
                else
                {
                    throw new Exception("Nota Fiscal não gerada.");
                }

            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// PrepareDanfe checks the authorization again from the database. A null result becomes an
        /// exception, which the catch shows as a notification.
        /// </summary>
        private void DanfeImpressao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                PrepareImpressaoArgs prepare = this.PrepareDanfe();
                if (prepare != null)
                {
                    this.Master.Imprimir("DANFE NFe", prepare);
                }
                else
                {
                    throw new Exception("A nota fiscal não está autorizada.");
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void DanfeEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                Master.OpenMailWindow("DANFE NFe", this.VendaPrimaryKey, ((PButton)sender).Tag.ToString());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Unlike EntregaEmailAnexo, this throws rather than returning null when the invoice isn't
        /// authorized.
        /// </summary>
        private EmailAnexoArgs DanfeEmailAnexo()
        {
            PrepareImpressaoArgs prepare = this.PrepareDanfe();
            if (prepare != null)
            {
                return this.Master.GetAnexo("DANFE NFe", prepare);
            }
            else
            {
                throw new Exception("A nota fiscal não está autorizada.");
            }
        }

        /// <summary>
        /// Returns null unless the sale's invoice is authorized. Otherwise it wraps the DANFE
        /// report with no specific parameters.
        /// </summary>
        private PrepareImpressaoArgs PrepareDanfe()
        {
            if (!this.VerificaVendaNotaFiscalPropriaEstado())
                return null;

            PrepareImpressaoArgs prepare = new PrepareImpressaoArgs();
            prepare.Relatorio = NotaFiscalPropriaBusiness.GetRelatorioDANFE();
            return prepare;
        }
        #endregion

        #region DANFE NFCE

        /// <summary>
        /// Mirrors NFe_Click for model "65". It finalizes a consumer invoice when none exists,
        /// prints when authorized and opens it otherwise. A model "55" invoice raises a message.
        /// </summary>
        private void NFCe_Click(object sender, DirectEventArgs e)
        {
            try
            {
                VendaVO venda = this.GetVenda();

                if (venda.NotaFiscalPropria != null)
                {
                    if (venda.NotaFiscalPropria.Modelo.Id == "65")
                    {
                        if (venda.NotaFiscalPropria.Estado == NotaFiscalPropriaEstado.Autorizada)
                        {
                            this.DanfceImpressao_Click(sender, e);
                        }
                        else
                        {
                            UcAtendimentoOperacao.AbrirNotaFiscal(venda);
                        }
                    }
                    else
                    {
                        throw new Exception("Já existe uma Nota Fiscal de Modelo 55 gerada para essa venda.");
                    }
                }
                else
                {
                    UcAtendimentoOperacao.FinalizarNotaFiscalConsumidor(true);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Mirrors NFeEmail_Click for model "65". Email is allowed only for an authorized consumer
        /// invoice.
        /// </summary>
        private void NFCeEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                VendaVO venda = this.GetVenda();
                if (venda.NotaFiscalPropria != null)
                {
                    if (venda.NotaFiscalPropria.Modelo.Id == "65")
                    {
                        if (venda.NotaFiscalPropria.Estado == NotaFiscalPropriaEstado.Autorizada)
                        {
                            this.DanfceEmail_Click(sender, e);
                        }
                        else
                        {
                            throw new Exception("Nota Fiscal não Autorizada.");
                        }
                    }
                    else
                    {
                        throw new Exception("Já existe uma Nota Fiscal de Modelo 55 gerada para essa venda.");
                    }
                }
                else
                {
                    throw new Exception("Nota Fiscal não gerada.");
                }

            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Unlike DanfeImpressao_Click, this shows the not-authorized message directly instead of
        /// throwing it.
        /// </summary>
        private void DanfceImpressao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                PrepareImpressaoArgs prepare = this.PrepareDanfce();
                if (prepare != null)
                {
                    this.Master.Imprimir("DANFE NFCe", prepare);
                }
                else
                {
                    ControlUtils.ShowNotificationError("A nota fiscal não está autorizada.");
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void DanfceEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                Master.OpenMailWindow("DANFE NFe", this.VendaPrimaryKey, ((PButton)sender).Tag.ToString());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Throws when the invoice isn't authorized, so no unauthorized DANFE is attached.
        /// </summary>
        private EmailAnexoArgs DanfceEmailAnexo()
        {
            PrepareImpressaoArgs prepare = this.PrepareDanfce();
            if (prepare != null)
            {
                return this.Master.GetAnexo("DANFE NFCe", prepare);
            }
            else
            {
                throw new Exception("A nota fiscal não está autorizada.");
            }
        }

        /// <summary>
        /// Returns null unless the sale's invoice is authorized, then wraps the NFCe DANFE report.
        /// </summary>
        private PrepareImpressaoArgs PrepareDanfce()
        {
            if (!this.VerificaVendaNotaFiscalPropriaEstado())
                return null;

            PrepareImpressaoArgs prepare = new PrepareImpressaoArgs();
            prepare.Relatorio = NotaFiscalPropriaBusiness.GetRelatorioDanfeNFCe();
            return prepare;
        }
        #endregion

        #endregion

        #region Entrega

        /// <summary>
        /// Passes the delivery-specific parameter list, so the report receives cEntrega in addition
        /// to cEmpresa.
        /// </summary>
        private void EntregaImpressao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.Master.Imprimir("Entrega", VendaBusiness.GetRelatorioEntrega(), this.Master_OnGetParameterEntregaList(), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void EntregaEmail_Click(object sender, DirectEventArgs e)
        {
            try
            {
                Master.OpenMailWindow("Entrega", this.VendaPrimaryKey, ((PButton)sender).Tag.ToString());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Builds the attachment from the same report and delivery parameters that
        /// EntregaImpressao_Click prints.
        /// </summary>
        private EmailAnexoArgs EntregaEmailAnexo()
        {
            PrepareImpressaoArgs prepare = this.PrepareEntrega();
            if (prepare != null)
            {
                return this.Master.GetAnexo("Entrega", prepare);
            }
            return null;
        }

        /// <summary>
        /// Builds a new object on each call, pairing the delivery report with a freshly computed
        /// parameter list.
        /// </summary>
        private PrepareImpressaoArgs PrepareEntrega()
        {
            PrepareImpressaoArgs prepareEntrega = new PrepareImpressaoArgs() { Relatorio = VendaBusiness.GetRelatorioEntrega(), SpecificParameterList = this.Master_OnGetParameterEntregaList() };
            return prepareEntrega;
        }

        #endregion

        /// <summary>
        /// Loads only the invoice state and compares it with Autorizada. It is used by both the
        /// DANFE and the DANFCE preparation.
        /// </summary>
        private bool VerificaVendaNotaFiscalPropriaEstado()
        {
            VendaVO venda = new VendaVO();
            venda = EntityUtils.GetEntityByCriteria(venda, ExpressionList.New(() => venda.NotaFiscalPropria.Estado), DetachedCriteria.NewFromKeys(venda, this.VendaPrimaryKey));
            return venda.NotaFiscalPropria.Estado == NotaFiscalPropriaEstado.Autorizada;
        }

        /// <summary>
        /// Default report parameters the master asks for: cEmpresa and cVenda. Both are declared
        /// with type name "System.String" and hold the ids formatted by
        /// FormaterUtils.FormatInteger.
        /// </summary>
        private Dictionary<String, ParameterItem> Master_OnGetParameterList()
        {
            VendaVO venda = new VendaVO();
            venda = EntityUtils.GetEntityByCriteria(venda, ExpressionList.New(() => venda.Id, () => venda.Empresa.Id), DetachedCriteria.NewFromKeys(venda, this.VendaPrimaryKey));

            Dictionary<String, ParameterItem> parameterList = new Dictionary<String, ParameterItem>();
            parameterList.Add("cEmpresa", new ParameterItem() { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(venda.Empresa.Id) });
            parameterList.Add("cVenda", new ParameterItem() { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(venda.Id) });

            return parameterList;
        }

        /// <summary>
        /// Builds the Entrega report parameters. It repeats the latest-incomplete-delivery query
        /// used to show the button, so the printed Entrega matches the record that made the button
        /// appear.
        /// </summary>
        private Dictionary<String, ParameterItem> Master_OnGetParameterEntregaList()
        {
            VendaVO venda = new VendaVO();
            venda = EntityUtils.GetEntityByCriteria(venda, ExpressionList.New(() => venda.Empresa.Id, () => venda.Atendimento.Id, () => venda.Atendimento.Empresa.Id), DetachedCriteria.NewFromKeys(venda, this.VendaPrimaryKey));

            EntregaVO entregaVO = new EntregaVO();
            EntregaVO entrega = EntityUtils.GetAll(entregaVO, ExpressionList.New(() => entregaVO.Id),
                                                                DetachedCriteria.New(() => entregaVO.Atendimento.Id == venda.Atendimento.Id,
                                                                                     () => entregaVO.Atendimento.Empresa.Id == venda.Atendimento.Empresa.Id,
                                                                                     () => entregaVO.Estado == EntregaEstadoEnum.Incompleto),
                                                                OrderByDesc.New(() => entregaVO.Id), 1).FirstOrDefault();


            Dictionary<String, ParameterItem> parameterList = new Dictionary<String, ParameterItem>();
            parameterList.Add("cEmpresa", new ParameterItem() { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(venda.Empresa.Id) });
            parameterList.Add("cEntrega", new ParameterItem() { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(entrega.Id) });

            return parameterList;
        }

        /// <summary>
        /// Supplies the master with the attendance client's Pessoa, loaded with only its Id.
        /// </summary>
        private PessoaVO Master_OnGetPessoa()
        {
            VendaVO venda = new VendaVO();
            venda = EntityUtils.GetEntityByCriteria(venda, ExpressionList.New(() => venda.Atendimento.Cliente.Pessoa.Id), DetachedCriteria.NewFromKeys(venda, this.VendaPrimaryKey));

            return venda.Atendimento.Cliente.Pessoa;
        }

        /// <summary>
        /// Hides Page.Master with a typed accessor. The cast throws InvalidCastException if the
        /// page runs under a master that isn't a WMImpressoes.
        /// </summary>
        public new WMImpressoes Master
        {
            get
            {
                return (WMImpressoes)base.Master;
            }
        }
    }
}
