/*
 * Builds, on the first request, a tree of everything linked to one sale: the sale header, its
 * financial movements, its own invoices, and its reversals with any invoice each produced.
 * Page_Load decrypts the sale key from the Venda query parameter and loads the sale with a fixed
 * set of property paths. It then nests group nodes and item nodes under one sale node, drawing the
 * groups from three business-layer calls. Most item nodes get a client click script that opens a
 * detail page in a tab, carrying the TabId query value over in encoded form. On postbacks the
 * method still runs base.Page_Load and adds the back button handler, but it builds no tree.
 */
using System;
using System.Web;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Util;
using Ext.Net;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento.ECF;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Enum;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmDetalharDependecia : WPGenerica
    {
        /// <summary>
        /// Read from the query string on every load; its encoded forms feed each click script and
        /// detail URL built below.
        /// </summary>
        public string TabId { get; set; }
        /// <summary>
        /// Hides the inherited Master with a cast to WMGenericBase, so using it throws
        /// InvalidCastException if the page runs under any other master type.
        /// </summary>
        public new WMGenericBase Master => (WMGenericBase) base.Master;

        protected override void Page_Load(object sender, EventArgs e)
        {
            // Runs the base page's load before this page reads the request, so the base setup is
            // done before any control here is touched.
            base.Page_Load(sender, e);
            try
            {
                var parms = Page.Request.QueryString;
                // The Venda parameter arrives encrypted; the decrypted text is the primary key
                // handed to SetPrimaryKey below.
                var vendaPrimaryKey = EncryptUtils.Decrypt(parms["Venda"]);

                TabId = parms["TabId"];
                // The null check matters because HttpUtility.JavaScriptStringEncode turns null
                // into an empty string; keeping null lets the script helper tell an absent TabId
                // from an empty one.
                var tabIdScript = TabId == null ? null : HttpUtility.JavaScriptStringEncode(TabId);
                // UrlEncode returns null for a null TabId, and a null interpolates as nothing, so
                // the URLs then carry an empty TabId= value.
                var tabIdUrl = HttpUtility.UrlEncode(TabId);

                // Appends to the back button's existing client handler, and does so on postbacks
                // too, not only on the first request.
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                // The whole tree is assembled only on the initial GET; nothing below runs on a
                // postback.
                if (!IsPostBack)
                {
                    // Serves only as a key holder: the criteria below compares against vendaVO.Id
                    // and vendaVO.Empresa.Id, which come from the decrypted key.
                    var vendaVO = new VendaVO();
                    vendaVO.SetPrimaryKey(vendaPrimaryKey);

                    var nodeRoot = new TreeNode
                    {
                        NodeID = @"root",
                        Text = @"Dependências",
                        Expanded = true
                    };
                    // All later nodes hang under this root through the single sale node.
                    treePanelDependencias.Root.Add(nodeRoot);

                    var venda = new VendaVO();
                    // The expression list names the property paths to fetch, and the criteria
                    // matches on both sale id and company id. Fields read further down, such as
                    // Cliente.Pessoa.NomeRazao, ValorTotalLiquido and NotaFiscalPropria, appear
                    // here, so a new display field needs its path added to this list.
                    venda = EntityUtils.GetEntityByCriteria(venda,
                        ExpressionList.New(
                            () => venda.Id,
                            () => venda.Empresa.Id,
                            () => venda.Estado,
                            () => venda.Atendimento.Vendedor.Id,
                            () => venda.Atendimento.Id,
                            () => venda.Atendimento.Empresa.Id,
                            () => venda.Atendimento.Cliente.Id,
                            () => venda.Atendimento.Cliente.Pessoa.NomeRazao,
                            () => venda.Atendimento.ValorTotalLiquido,
                            () => venda.Operacao.Id,
                            () => venda.Operacao.Empresa.Id,
                            () => venda.NotaFiscalPropria.Modelo.Id,
                            () => venda.NotaFiscalPropria.Numero,
                            () => venda.NotaFiscalPropria.Serie,
                            () => venda.NotaFiscalPropria.Empresa.Id),
                        DetachedCriteria.New(
                            () => venda.Id == vendaVO.Id,
                            () => venda.Empresa.Id == vendaVO.Empresa.Id));

                    var vendaEcf = new VendaEcfVO();
                    // Counts the ECF records tied to this sale and company, and drives only the
                    // title suffix below.
                    var vendaECFCount = EntityUtils.GetCountValue(vendaEcf,
                        DetachedCriteria.New(
                            () => vendaEcf.Venda.Id == venda.Id,
                            () => vendaEcf.Empresa.Id == venda.Empresa.Id));

                    // Looked up by virtual path; its Url becomes the base of the sale node's click
                    // URL.
                    var pageVendaAtendimento = Repository.Paginas["~/Operacoes/Atendimento/FrmAtendimentoBalcao.aspx"];

                    // Only a count of exactly 1 adds the ECF suffix. For sale 57 with one ECF
                    // record the title is "Venda - " plus the formatted 57 plus " - Venda ECF";
                    // with 0 or 2 records it stops after the id.
                    var valorCompraTitulo = new CustomTextRenderer
                    {
                        FontSize = 14,
                        FontWeight = FontWeight.Bold
                    }.Print((vendaECFCount == 1
                        ? "Venda - " + FormaterUtils.FormatInteger(venda.Id) + " - Venda ECF"
                        : "Venda - " + FormaterUtils.FormatInteger(venda.Id)));

                    // The four-slot format just concatenates the client id, the client name, the
                    // situation markup from VendaBusiness.GetSituacao at size 14, and the value
                    // through DoubleRenderer, all after the title.
                    valorCompraTitulo = valorCompraTitulo + string.Format("{0}{1}{2}{3}",
                                            new CustomTextRenderer
                                            {
                                                FontSize = 14,
                                                FontWeight = FontWeight.Bold
                                            }.Print(" - Cliente: " + venda.Atendimento.Cliente.Id + " - "),
                                            new CustomTextRenderer
                                            {
                                                FontSize = 14,
                                                FontWeight = FontWeight.Bold
                                            }.Print(venda.Atendimento.Cliente.Pessoa.NomeRazao + ", "),

                                            VendaBusiness.GetSituacao(venda.Estado, 14),

                                            new CustomTextRenderer
                                            {
                                                FontSize = 14,
                                                FontWeight = FontWeight.Bold,
                                                TextRenderer = new DoubleRenderer()
                                            }.Print("Valor: " + venda.Atendimento.ValorTotalLiquido));

                    // The fixed NodeID "Venda" identifies this node; every group below is added as
                    // its child.
                    var nodeOperacaoAtendimento = new TreeNode
                    {
                        Text = valorCompraTitulo,
                        NodeID = "Venda",
                        Expanded = true
                    };

                    // Opens a tab whose id is "venda" plus the formatted sale id. In the URL,
                    // GridId and LblStatusId interpolate to empty values, and OperacaoTipo carries
                    // the enum name in plain text, unlike the encrypted values used for invoices
                    // further down.
                    nodeOperacaoAtendimento.Listeners.Click.Handler =
                        ControlUtils.ShowTabCadOperacaoScript(tabIdScript, "venda" + FormaterUtils.FormatInteger(venda.Id), "Venda - " + FormaterUtils.FormatInteger(venda.Id), Page,
                            $"{pageVendaAtendimento.Url}?TabId={tabIdUrl}&GridId={null}&VendedorKeys={venda.Atendimento.Vendedor.PrimaryKey}&AtendimentoKeys={venda.Atendimento.PrimaryKey}&LblStatusId={""}&OperacaoTipo={OperacaoTipoEnum.Detalhar}");

                    nodeRoot.Nodes.Add(nodeOperacaoAtendimento);

                    // Returns key/value groups: each Key becomes a heading node and each Value is
                    // the list of movements shown under it.
                    var lstOperacoesRegistradora = ContasReceberRecebimentoBusiness.GetMovimentacaoDetalhes(venda.Operacao);

                    foreach (var item in lstOperacoesRegistradora)
                    {
                        // The key serves as both the heading and the NodeID. A key repeated across
                        // the movement, invoice and reversal groups would give two sibling nodes
                        // the same NodeID.
                        var nodeOperacaoRegistrador = new TreeNode
                        {
                            Text = new CustomTextRenderer
                            {
                                FontSize = 14,
                                FontWeight = FontWeight.Bold,
                                TextRenderer = new UnescapedTextRenderer()
                            }.Print(item.Key),
                            NodeID = item.Key,
                            Expanded = true
                        };

                        nodeOperacaoAtendimento.Nodes.Add(nodeOperacaoRegistrador);

                        foreach (var operacao in item.Value)
                        {
                            // Shows description, date as dd/MM/yyyy, and the value in red when
                            // negative, otherwise green, with zero counted as green. The trailing
                            // " - " and situation appear only when Situacao is non-empty, so -50
                            // with no situation ends at the red value.
                            var node = new TreeNode
                            {
                                Text = $"{operacao.Descricao} - {operacao.DataEmissao:dd/MM/yyyy} - {(operacao.Valor < 0 ? new CustomTextRenderer() {FontSize = 11, FontWeight = FontWeight.Bold, Color = System.Drawing.Color.Red, TextRenderer = new DoubleRenderer()}.Print(operacao.Valor) : new CustomTextRenderer() {FontSize = 11, FontWeight = FontWeight.Bold, Color = System.Drawing.Color.Green, TextRenderer = new DoubleRenderer()}.Print(operacao.Valor))}{(StringUtils.IsEmpty(operacao.Situacao) ? "":" - ")}{operacao.Situacao}"
                            };

                            node.NodeID = operacao.PrimaryKey;
                            // Same reference as node; handlers set on nodeOperacao apply to the
                            // node already in the tree.
                            var nodeOperacao = node;

                            nodeOperacaoRegistrador.Nodes.Add(nodeOperacao);

                            // Only the eight listed movement types get a click handler; any other
                            // Tipo still shows its node, but clicking it does nothing. Every case
                            // passes a null tab id to the script helper. These URLs name the mode
                            // Operacao, while the sale node uses OperacaoTipo, so each target page
                            // must be matched to the name it reads.
                            switch (operacao.Tipo)
                            {
                                case TipoMovimentacaoFinanceiraEnum.Registradora:
                                {
                                    // Registradora, Tesouraria, ContaBancaria and Credito resolve
                                    // their page through Repository.Paginas and use its Url.
                                    var pageMovimentacaoRegistradora =
                                        Repository.Paginas["~/Operacoes/Financeiro/Registradora/FrmDetalharMovimentacao.aspx"];
                                    nodeOperacao.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(tabIdScript, null, "Detalhar", Page,
                                        $"{pageMovimentacaoRegistradora.Url}?TabId={tabIdUrl}&GridId={null}&EntityPrimaryKey={operacao.PrimaryKey}&Operacao={OperacaoTipoEnum.Detalhar}");
                                    break;
                                }
                                case TipoMovimentacaoFinanceiraEnum.Tesouraria:
                                {
                                    var pageMovimentacaoTesouraria =
                                        Repository.Paginas["~/Operacoes/Financeiro/Tesouraria/FrmDetalharMovimentacao.aspx"];
                                    nodeOperacao.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(tabIdScript, null, "Detalhar", Page,
                                        $"{pageMovimentacaoTesouraria.Url}?TabId={tabIdUrl}&GridId={null}&EntityPrimaryKey={operacao.PrimaryKey}&Operacao={OperacaoTipoEnum.Detalhar}");
                                    break;
                                }
                                case TipoMovimentacaoFinanceiraEnum.ContaBancaria:
                                {
                                    var pageMovimentacaoContaBancaria =
                                        Repository.Paginas["~/Operacoes/Financeiro/ContaBancaria/FrmDetalharMovimentacao.aspx"];
                                    nodeOperacao.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(tabIdScript, null, "Detalhar", Page,
                                        $"{pageMovimentacaoContaBancaria.Url}?TabId={tabIdUrl}&GridId={null}&EntityPrimaryKey={operacao.PrimaryKey}&Operacao={OperacaoTipoEnum.Detalhar}");
                                    break;
                                }
                                // Duplicata, Boleto, Cheque and Cartao put the virtual path
                                // literal straight into the URL, with no Repository.Paginas
                                // lookup.
                                case TipoMovimentacaoFinanceiraEnum.Duplicata:
                                {
                                    nodeOperacao.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(tabIdScript, null, "Detalhar Duplicata", Page,
                                        $"{"~/Operacoes/Financeiro/ContasReceber/Duplicata/FrmDetalharDuplicatas.aspx"}?TabId={tabIdUrl}&GridId={null}&EntityPrimaryKey={operacao.PrimaryKey}&Operacao={OperacaoTipoEnum.Detalhar}");
                                    break;
                                }
                                case TipoMovimentacaoFinanceiraEnum.Boleto:
                                {
                                    nodeOperacao.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(tabIdScript, null, "Detalhar Boleto", Page,
                                        $"{"~/Operacoes/Financeiro/ContasReceber/Boleto/FrmDetalharBoletos.aspx"}?TabId={tabIdUrl}&GridId={null}&EntityPrimaryKey={operacao.PrimaryKey}&Operacao={OperacaoTipoEnum.Detalhar}");
                                    break;
                                }
                                case TipoMovimentacaoFinanceiraEnum.Cheque:
                                {
                                    nodeOperacao.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(tabIdScript, null, "Detalhar Cheque", Page,
                                        $"{"~/Operacoes/Financeiro/ContasReceber/Cheque/FrmDetalharCheques.aspx"}?TabId={tabIdUrl}&GridId={null}&EntityPrimaryKey={operacao.PrimaryKey}&Operacao={OperacaoTipoEnum.Detalhar}");
                                    break;
                                }
                                case TipoMovimentacaoFinanceiraEnum.Cartao:
                                {
                                    nodeOperacao.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(tabIdScript, null, "Detalhar Cartão", Page,
                                        $"{"~/Operacoes/Financeiro/ContasReceber/Cartao/FrmDetalharCartoes.aspx"}?TabId={tabIdUrl}&GridId={null}&EntityPrimaryKey={operacao.PrimaryKey}&Operacao={OperacaoTipoEnum.Detalhar}");
                                    break;
                                }
                                case TipoMovimentacaoFinanceiraEnum.Credito:
                                {
                                    var pageMovimentacaoCarteira =
                                        Repository.Paginas["~/Operacoes/Financeiro/Credito/FrmDetalharMovimentacao.aspx"];
                                    nodeOperacao.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(tabIdScript, null, "Detalhar Crédito", Page,
                                        $"{pageMovimentacaoCarteira.Url}?TabId={tabIdUrl}&GridId={null}&EntityPrimaryKey={operacao.PrimaryKey}&Operacao={OperacaoTipoEnum.Detalhar}");
                                    break;
                                }
                            }
                        }
                    }

                    // The invoice section runs only when the loaded sale has a NotaFiscalPropria
                    // reference.
                    if (venda.NotaFiscalPropria != null)
                    {
                        var lstNotasFiscais = NotaFiscalPropriaBusiness.GetNotaFiscalPropriaDetalhes(venda);

                        // The groups attach to the sale node beside the movement groups and take
                        // the same key-as-NodeID convention.
                        foreach (var item in lstNotasFiscais)
                        {
                            var nodeOperacaoNotaFiscal = new TreeNode
                            {
                                Text = new CustomTextRenderer
                                {
                                    FontSize = 14,
                                    FontWeight = FontWeight.Bold,
                                    TextRenderer = new UnescapedTextRenderer()
                                }.Print(item.Key),
                                NodeID = item.Key,
                                Expanded = true
                            };

                            nodeOperacaoAtendimento.Nodes.Add(nodeOperacaoNotaFiscal);

                            foreach (var operacao in item.Value)
                            {
                                // The situation markup from GetSituacaoNota(11) sits right before
                                // the coloured value with no separator between them; the colour
                                // rule is the same as for movements.
                                var node = new TreeNode
                                {
                                    Text = $"{operacao.Descricao} - {operacao.DataEmissao:dd/MM/yyyy} - {operacao.GetSituacaoNota(11)}{(operacao.Valor < 0 ? new CustomTextRenderer() {FontSize = 11, FontWeight = FontWeight.Bold, Color = System.Drawing.Color.Red, TextRenderer = new DoubleRenderer()}.Print(operacao.Valor) : new CustomTextRenderer() {FontSize = 11, FontWeight = FontWeight.Bold, Color = System.Drawing.Color.Green, TextRenderer = new DoubleRenderer()}.Print(operacao.Valor))}"
                                };

                                node.NodeID = operacao.PrimaryKey;
                                var nodeOperacao = node;

                                nodeOperacaoNotaFiscal.Nodes.Add(nodeOperacao);

                                // Looked up once per invoice inside the loop; the result is the
                                // same page each time.
                                var nfeOperacao = Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao.aspx"];

                                // Here both the primary key and the mode string are encrypted,
                                // matching how this page itself receives its Venda key. The mode
                                // is the enum value converted by EnumUtils.
                                nodeOperacao.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(tabIdScript, null, "Nota Fiscal Própria", Page,
                                    $"{nfeOperacao.Url}?PrimaryKey={EncryptUtils.Encrypt(operacao.PrimaryKey)}&OperacaoTipo={EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Detalhar))}");
                            }
                        }
                    }

                    // This is the only one of the three group lists checked for null before it is
                    // iterated.
                    var lstVendasEstorno = VendaEstornoBusiness.GetEstornoDevolucaoDetalhes(venda);

                    if (lstVendasEstorno != null)
                    {
                        foreach (var item in lstVendasEstorno)
                        {
                            var nodeOperacaoNotaFiscal = new TreeNode
                            {
                                Text = new CustomTextRenderer
                                {
                                    FontSize = 14,
                                    FontWeight = FontWeight.Bold,
                                    TextRenderer = new UnescapedTextRenderer()
                                }.Print(item.Key),
                                NodeID = item.Key,
                                Expanded = true
                            };

                            nodeOperacaoAtendimento.Nodes.Add(nodeOperacaoNotaFiscal);

                            foreach (var operacao in item.Value)
                            {
                                // DataEstorno has no format specifier, so it prints with the
                                // default DateTime format of the current culture, unlike the
                                // dd/MM/yyyy used above. The value is always green, whatever its
                                // sign.
                                var node = new TreeNode
                                {
                                    Text = $"{operacao.Descricao} - {operacao.DataEstorno} - {operacao.GetSituacaoEstorno(11)}{new CustomTextRenderer() {FontSize = 11, FontWeight = FontWeight.Bold, Color = System.Drawing.Color.Green, TextRenderer = new DoubleRenderer()}.Print(operacao.Valor)}"
                                };

                                node.NodeID = operacao.PrimaryKey;
                                // The alias is taken before node is reassigned below, so
                                // nodeOperacao keeps pointing at the reversal node while node then
                                // holds the generated invoice.
                                var nodeOperacao = node;

                                // A reversal that produced an invoice gets that invoice as its
                                // only child and is forced open so the child is visible.
                                if (operacao.DetalheNotaFiscalPropriaGerada != null)
                                {
                                    // Repeats the invoice text layout, but DataEmissao is
                                    // unformatted here, so it also uses the culture default.
                                    node = new TreeNode
                                    {
                                        Text = $"{operacao.DetalheNotaFiscalPropriaGerada.Descricao} - {operacao.DetalheNotaFiscalPropriaGerada.DataEmissao} - {operacao.DetalheNotaFiscalPropriaGerada.GetSituacaoNota(11)}{(operacao.DetalheNotaFiscalPropriaGerada.Valor < 0 ? new CustomTextRenderer() {FontSize = 11, FontWeight = FontWeight.Bold, Color = System.Drawing.Color.Red, TextRenderer = new DoubleRenderer()}.Print(operacao.DetalheNotaFiscalPropriaGerada.Valor) : new CustomTextRenderer() {FontSize = 11, FontWeight = FontWeight.Bold, Color = System.Drawing.Color.Green, TextRenderer = new DoubleRenderer()}.Print(operacao.DetalheNotaFiscalPropriaGerada.Valor))}"
                                    };

                                    node.NodeID = operacao.DetalheNotaFiscalPropriaGerada.PrimaryKey;

                                    var nfePropria = node;

                                    nodeOperacao.Expanded = true;
                                    nodeOperacao.Nodes.Add(nfePropria);

                                    var operacaoNfePropria = Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao.aspx"];

                                    // The tab id is "nfe_" plus the invoice key with special
                                    // characters and spaces removed, so the id depends only on the
                                    // key.
                                    nfePropria.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(tabIdScript, "nfe_" + StringUtils.RemoveSpecialsAndSpace(operacao.DetalheNotaFiscalPropriaGerada.PrimaryKey), "Nota Fiscal Própria", Page,
                                        $"{operacaoNfePropria.Url}?PrimaryKey={EncryptUtils.Encrypt(operacao.DetalheNotaFiscalPropriaGerada.PrimaryKey)}&OperacaoTipo={EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Detalhar))}");
                                }

                                // Attached to its group after its optional invoice child, so the
                                // subtree is complete when added.
                                nodeOperacaoNotaFiscal.Nodes.Add(nodeOperacao);

                                var vendaEstorno = Repository.Paginas["~/Operacoes/Estorno/FrmVendaEstornoOperacao.aspx"];

                                // Uses the same encrypted PrimaryKey/OperacaoTipo scheme as the
                                // invoice nodes, with a tab id of "vendaEstorno_" plus the cleaned
                                // reversal key.
                                nodeOperacao.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(tabIdScript, "vendaEstorno_" + StringUtils.RemoveSpecialsAndSpace(operacao.PrimaryKey), "Venda Estorno", Page,
                                    $"{vendaEstorno.Url}?PrimaryKey={EncryptUtils.Encrypt(operacao.PrimaryKey)}&OperacaoTipo={EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Detalhar))}");
                            }
                        }
                    }
                }
            }
            catch
            {
                // A bare throw rethrows the same exception with its original stack trace, so
                // failures reach the page pipeline unchanged.
                throw;
            }
        }
    }
}
