/*
 * Builds a tree of the records linked to one fiscal note, identified by an encrypted key in the
 * query string. Page_Load loads the note and, on the first request only, hangs four sections under
 * one root node in this order: GerarTreeFaturamento's billing groups, a "Financeiro" node, a
 * "Vendas" node and GerarTreeDevolucao's groups. Business classes return dictionaries keyed by a
 * group label, and each key becomes a bold group node with its items below it.
 * GerarTreeMovimentacao is the shared leaf builder, reused under the note, each sale, each
 * reversal's generated note and each return note. The int nivel only sets font size through
 * GetSize, so deeper rows render smaller. Clickable rows open detail pages through
 * ControlUtils.ShowTabCadOperacaoScript, passing the TabId read from the query string.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento.ECF;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Enum;
using PelnoDex.Web.UI.Rendering;
using Ext.Net;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Core;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Propria
{
    /// <summary>
    /// Page behind the dependency tree; it relies on WPGenerica's Page_Load, which its own override
    /// calls before doing anything else.
    /// </summary>
    public class FrmNotaFiscalDetalharDependecia : WPGenerica
    {
        protected Viewport viewPort1;
        protected PPanel panelDetalhes;
        /// <summary>
        /// Back button; Page_Load appends a script from ControlUtils.GetDestroyParentControl to its
        /// client click handler.
        /// </summary>
        protected PButton btnVoltar;
        protected PPanel pnlTipos;
        /// <summary>
        /// Tree that every builder fills. Page_Load adds a single "root" node to its Root, and all
        /// sections hang below that node.
        /// </summary>
        protected PTreePanel treePanelDependencias;

        /// <summary>
        /// Read from the query string on every request. It is passed as the first argument of each
        /// ShowTabCadOperacaoScript call and is repeated as the TabId parameter in several of the
        /// URLs built here.
        /// </summary>
        public string TabId { get; set; }
        /// <summary>
        /// Font size for depth 0. GetSize subtracts the depth from it, so changing this value
        /// shifts the size of every row by the same amount.
        /// </summary>
        public int SizeRoot = 18;
        /// <summary>
        /// Maps a depth to a font size with no lower bound: depth 0 gives 18, depth 6 gives 12, and
        /// a depth of 18 or more would give zero or less. The deepest row built here is a movement
        /// item under a reversal's generated note under a sale: the sale is at 1, reversal group 2,
        /// reversal row 3, generated note 4, movement group 5, movement item 6. Sizes along that
        /// path therefore run from 17 down to 12.
        /// </summary>
        public int GetSize(int nivel)
        {
            return SizeRoot - nivel;
        }

        /// <summary>
        /// Reads the note key and TabId on every request. The tree is built only when the request
        /// is not a postback, because all node creation sits inside the IsPostBack check.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                NameValueCollection parameters = Page.Request.QueryString;
                // The decrypted string is the note's primary key. SetPrimaryKey below turns it
                // into the model, number, series and company values that the lookup filters on.
                string primaryKey = EncryptUtils.Decrypt(parameters["NotaPropria"]);
                TabId = parameters["TabId"];
                // This sits before the IsPostBack check, so the handler script is appended on
                // postbacks as well as on the first load.
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
                if (!IsPostBack)
                {
                    NotaFiscalPropriaVW notaFiscalPropriaVw = new NotaFiscalPropriaVW();
                    // notaFiscalPropriaVw only carries the key fields set here. It serves as the
                    // source of the four filter values and is not itself the loaded note.
                    ManagedEntityUtils.SetPrimaryKey(notaFiscalPropriaVw, primaryKey);
                    // Single root of the tree, expanded so the sections show without a click. The
                    // group nodes below it build their NodeIDs from its NodeID, "root".
                    TreeNode rootNode = new TreeNode()
                    {
                        NodeID = "root",
                        Text = "Dependências",
                        Expanded = true,
                    };

                    treePanelDependencias.Root.Add(rootNode);
                    NotaFiscalPropriaVW notaFiscalPropria = new NotaFiscalPropriaVW();
                    // Loads the note whose model id, number, series and company id equal the
                    // values taken from the key. The projection lists the fields that the builders
                    // read later: the operation and its company id, model id, number, series and
                    // company id.
                    notaFiscalPropria = EntityUtils.GetEntityByCriteria(notaFiscalPropria, ExpressionList.New(() => notaFiscalPropria.Venda,
                                                                () => notaFiscalPropria.Operacao.Id, () => notaFiscalPropria.Operacao.Empresa.Id, () => notaFiscalPropria.Modelo.Id,
                                                                () => notaFiscalPropria.Numero, () => notaFiscalPropria.Serie, () => notaFiscalPropria.Empresa.Id, () => notaFiscalPropria.Chave),
                                      DetachedCriteria.New(() => notaFiscalPropria.Modelo.Id == notaFiscalPropriaVw.Modelo.Id,
                                                                () => notaFiscalPropria.Numero == notaFiscalPropriaVw.Numero,
                                                                () => notaFiscalPropria.Serie == notaFiscalPropriaVw.Serie,
                                                                () => notaFiscalPropria.Empresa.Id == notaFiscalPropriaVw.Empresa.Id));
                    // The call order sets the order of the sections under the root. Each builder
                    // adds nothing when its source has no entries: a zero count for billing and
                    // financial data, an empty list of sales, or an empty dictionary of returns.
                    GerarTreeFaturamento(notaFiscalPropria, rootNode);
                    GerarTreeFinanceiro(notaFiscalPropria, rootNode);
                    GerarTreeVenda(notaFiscalPropria, rootNode);
                    GerarTreeDevolucao(notaFiscalPropria, rootNode);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Asks ContasReceberRecebimentoBusiness for the billing details of the note's operation.
        /// When the dictionary has entries, their groups go straight under the given node, with no
        /// wrapper node like the one GerarTreeFinanceiro adds.
        /// </summary>
        private void GerarTreeFaturamento(NotaFiscalPropriaVW notaFiscalPropria, TreeNode treeNode, int nivel = 0)
        {
            var detalhesDictionaryFinanceiro =
                ContasReceberRecebimentoBusiness.GetFaturamentoDetalhes(notaFiscalPropria.Operacao);
            if (detalhesDictionaryFinanceiro.Count > 0)
            {
                // nivel++ passes the value before the increment, so with the default 0 the groups
                // render at GetSize(0) = 18 and their items at 17.
                GerarTreeFaturamento(detalhesDictionaryFinanceiro, treeNode, nivel++);
            }
        }

        /// <summary>
        /// Fetches the movement details of the note's operation. Only when at least one group
        /// exists does it add a bold "Financeiro" node and fill it through GerarTreeMovimentacao.
        /// </summary>
        private void GerarTreeFinanceiro(NotaFiscalPropriaVW notaFiscalPropria, TreeNode treeNode, int nivel = 0)
        {
            var detalhesDictionaryFinanceiro =
                ContasReceberRecebimentoBusiness.GetMovimentacaoDetalhes(notaFiscalPropria.Operacao);

            if (detalhesDictionaryFinanceiro.Count > 0)
            {
                TreeNode financeiroNode = new TreeNode()
                {
                    Text = new CustomTextRenderer { FontSize = GetSize(nivel), FontWeight = FontWeight.Bold }.Print("Financeiro"),
                    NodeID = "FinanceiroRoot",
                    Expanded = true,
                };
                treeNode.Nodes.Add(financeiroNode);

                // nivel++ passes the value before the increment, so the movement groups under
                // "Financeiro" use the same depth as the "Financeiro" node itself (size 18 at
                // depth 0), and their items use 17.
                GerarTreeMovimentacao(detalhesDictionaryFinanceiro, financeiroNode, nivel++);
            }
        }

        /// <summary>
        /// Lists every sale whose linked note matches this note's model id, number, series and
        /// company id. When there is at least one, it adds a "Vendas" node with one row per sale,
        /// and each row carries that sale's movements and reversals.
        /// </summary>
        private void GerarTreeVenda(NotaFiscalPropriaVO notaFiscalPropria, TreeNode treeNode, int nivel = 0)
        {
            VendaVO venda = new VendaVO();
            // The projection names each field the loop reads: id, state, operation ids, client id
            // and name, net value, seller id and attendance id and company.
            List<VendaVO> vendas = EntityUtils.GetAll(venda, ExpressionList.New(() => venda.Id,
                                                    () => venda.Estado, () => venda.Operacao.Id, () => venda.Operacao.Empresa.Id, () => venda.Atendimento.Cliente.Id,
                                                    () => venda.Atendimento.Cliente.Pessoa.NomeRazao, () => venda.Atendimento.ValorTotalLiquido, () => venda.Atendimento.Vendedor.Id,
                                                    () => venda.Atendimento.Id, () => venda.Atendimento.Empresa.Id),
                                                        DetachedCriteria.New(() => venda.NotaFiscalPropria.Modelo.Id == notaFiscalPropria.Modelo.Id,
                                                                             () => venda.NotaFiscalPropria.Numero == notaFiscalPropria.Numero,
                                                                             () => venda.NotaFiscalPropria.Serie == notaFiscalPropria.Serie,
                                                                             () => venda.NotaFiscalPropria.Empresa.Id == notaFiscalPropria.Empresa.Id)).ToList();
            if (vendas.Count > 0)
            {
                TreeNode vendaRootNode = new TreeNode()
                {
                    Text = new CustomTextRenderer { FontSize = GetSize(nivel), FontWeight = FontWeight.Bold }.Print("Vendas"),
                    NodeID = "VendaRoot",
                    Expanded = true,
                };
                treeNode.Nodes.Add(vendaRootNode);

                foreach (VendaVO venda1 in vendas)
                {
                    VendaEcfVO vendaEcf = new VendaEcfVO();
                    // Counts the sale's ECF rows for the note's company. Only a count of exactly 1
                    // adds the " - Venda ECF" suffix; a count of 0 or of 2 or more gives the plain
                    // "Venda - id" label.
                    var count = EntityUtils.GetCountValue(vendaEcf, DetachedCriteria.New(() => vendaEcf.Venda.Id == venda1.Id,
                                                                                            () => vendaEcf.Empresa.Id == notaFiscalPropria.Empresa.Id));
                    // The attendance page entry is looked up for every sale; its Url is the base
                    // of the click URL built below.
                    PageVO pagina = Repository.Paginas["~/Operacoes/Atendimento/FrmAtendimentoBalcao.aspx"];

                    string text = new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Bold }.Print(count.Equals(1) ? "Venda - " + FormaterUtils.FormatInteger(venda1.Id) + " - Venda ECF" : "Venda - " + FormaterUtils.FormatInteger(venda1.Id));
                    // Appends, in order, " - Cliente: " with the client id, the client name with a
                    // trailing comma, the situation markup from VendaBusiness.GetSituacao, and the
                    // net value. The value is red when below zero and green otherwise, so zero
                    // shows green.
                    text += string.Format("{0}{1}{2}{3}",
                    new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Bold, TextRenderer = new UnescapedTextRenderer() }.Print(" - Cliente: " + venda1.Atendimento.Cliente.Id.ToString() + " - "),
                    new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Bold }.Print(venda1.Atendimento.Cliente.Pessoa.NomeRazao + ", "),
                    VendaBusiness.GetSituacao(venda1.Estado, GetSize(nivel + 1)),
                    venda1.Atendimento.ValorTotalLiquido < 0 ? new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Bold, Color = Color.Red, TextRenderer = new DoubleRenderer() }.Print(venda1.Atendimento.ValorTotalLiquido) : new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Bold, Color = Color.Green, TextRenderer = new DoubleRenderer() }.Print(venda1.Atendimento.ValorTotalLiquido));

                    // The click handler opens the attendance page in detail mode. The tab key is
                    // "venda" plus the formatted sale id. GridId receives null, which
                    // string.Format writes as empty text, LblStatusId is empty, and OperacaoTipo
                    // is written as the enum member's name.
                    TreeNode vendaNode = new TreeNode()
                    {
                        Text = text,
                        NodeID = "Venda",
                        Expanded = true,
                        Listeners =
                    {
                        Click =
                        {
                            Handler = ControlUtils.ShowTabCadOperacaoScript(TabId,"venda" + FormaterUtils.FormatInteger(venda1.Id), "Venda - " + FormaterUtils.FormatInteger(venda1.Id), Page, string.Format("{0}?TabId={1}&GridId={2}&VendedorKeys={3}&AtendimentoKeys={4}&LblStatusId={5}&OperacaoTipo={6}", pagina.Url, TabId, null,  venda1.Atendimento.Vendedor.PrimaryKey, venda1.Atendimento.PrimaryKey, "", OperacaoTipoEnum.Detalhar), true)
                        }
                    }
                    };
                    vendaRootNode.Nodes.Add(vendaNode);

                    // Movements are fetched from the sale's own operation, whose projected fields
                    // are the operation id and the operation's company id.
                    var detalhesDictionaryFinanceiro =
                        ContasReceberRecebimentoBusiness.GetMovimentacaoDetalhes(venda1.Operacao);
                    // Movements and reversals both start two levels below nivel: one level below
                    // the sale row at nivel + 1, at size 16 when nivel is 0.
                    GerarTreeMovimentacao(detalhesDictionaryFinanceiro, vendaNode, nivel + 2);
                    GerarTreeEstorno(venda1, vendaNode, nivel + 2);
                }
            }
        }

        /// <summary>
        /// Adds the reversal details of one sale as motivo groups. A row with a generated note gets
        /// that note as a child, and the note's movements hang below the note. A null dictionary
        /// adds nothing.
        /// </summary>
        private void GerarTreeEstorno(VendaVO venda, TreeNode treeNode, int nivel)
        {
            var detalhesDictionary = VendaEstornoBusiness.GetEstornoDevolucaoDetalhes(venda);
            if (detalhesDictionary != null)
            {
                foreach (KeyValuePair<string, List<DetalheEstornoDevolucao>> pair in detalhesDictionary)
                {
                    // Unlike the billing and movement groups, a motivo group's NodeID is the bare
                    // dictionary key, with no parent suffix.
                    TreeNode childNodeMotivo = new TreeNode()
                    {
                        Text = new CustomTextRenderer { FontSize = GetSize(nivel), FontWeight = FontWeight.Bold }.Print(pair.Key),
                        NodeID = pair.Key,
                        Expanded = true,
                    };
                    treeNode.Nodes.Add(childNodeMotivo);

                    foreach (DetalheEstornoDevolucao detalheEstornoDevolucao in pair.Value)
                    {
                        // Row text is the description, the reversal date and time, the reversal
                        // situation, then the value. The value is always green here, whatever its
                        // sign.
                        TreeNode childNode1 = new TreeNode()
                        {
                            Text = string.Format("{0} - {1} - {2}{3}",
                                                    new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Bold }.Print(detalheEstornoDevolucao.Descricao),
                                                    new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Bold, TextRenderer = new DateTimeRenderer() }.Print(detalheEstornoDevolucao.DataEstorno),
                                                    detalheEstornoDevolucao.GetSituacaoEstorno(GetSize(nivel + 1)),
                                                    new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Bold, Color = Color.Green, TextRenderer = new DoubleRenderer() }.Print(detalheEstornoDevolucao.Valor)),
                            NodeID = detalheEstornoDevolucao.PrimaryKey
                        };

                        // Only reversals with a generated note get a child row. That row shows the
                        // note's description, issue date, note situation and value, with the value
                        // red below zero and green otherwise.
                        if (detalheEstornoDevolucao.DetalheNotaFiscalPropriaGerada != null)
                        {
                            TreeNode childNode2 = new TreeNode()
                            {
                                Text = string.Format("{0} - {1} - {2}{3}",
                                    new CustomTextRenderer
                                    {
                                        FontSize = GetSize(nivel + 2),
                                        FontWeight = FontWeight.Normal,
                                        Color = Color.Black,
                                    }.Print(detalheEstornoDevolucao.DetalheNotaFiscalPropriaGerada.Descricao),
                                    new CustomTextRenderer
                                    {
                                        FontSize = GetSize(nivel + 2),
                                        FontWeight = FontWeight.Normal,
                                        Color = Color.Black,
                                        TextRenderer = new UnescapedTextRenderer()
                                    }.Print(detalheEstornoDevolucao.DetalheNotaFiscalPropriaGerada.DataEmissao),
                                    detalheEstornoDevolucao.DetalheNotaFiscalPropriaGerada.GetSituacaoNota(GetSize(nivel + 2)),
                                    detalheEstornoDevolucao.DetalheNotaFiscalPropriaGerada.Valor < 0 ? new CustomTextRenderer { FontSize = GetSize(nivel + 2), FontWeight = FontWeight.Bold, Color = Color.Red, TextRenderer = new DoubleRenderer() }.Print(detalheEstornoDevolucao.DetalheNotaFiscalPropriaGerada.Valor) : new CustomTextRenderer { FontSize = GetSize(nivel + 2), FontWeight = FontWeight.Bold, Color = Color.Green, TextRenderer = new DoubleRenderer() }.Print(detalheEstornoDevolucao.DetalheNotaFiscalPropriaGerada.Valor)),
                            NodeID = detalheEstornoDevolucao.DetalheNotaFiscalPropriaGerada.PrimaryKey,
                            Expanded = true,
                        };
                            // The reversal row is expanded only when it has this child; otherwise
                            // its Expanded flag is left unset.
                            childNode1.Expanded = true;
                            childNode1.Nodes.Add(childNode2);

                            PageVO pagina = Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao.aspx"];
                            // Clicking the generated note opens the note operation page in detail
                            // mode. The tab key is "nfe_" plus the note key stripped by
                            // RemoveSpecialsAndSpace, and both the key and the mode are passed
                            // encrypted.
                            childNode2.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, "nfe_" + StringUtils.RemoveSpecialsAndSpace(detalheEstornoDevolucao.DetalheNotaFiscalPropriaGerada.PrimaryKey), "Nota Fiscal Própria", Page, string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}", pagina.Url,
                                                        EncryptUtils.Encrypt(detalheEstornoDevolucao.DetalheNotaFiscalPropriaGerada.PrimaryKey),
                                                        EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Detalhar))), true);

                            OperacaoVO operacaoVo;
                            if (detalheEstornoDevolucao.DetalheNotaFiscalPropriaGerada != null)
                                operacaoVo = detalheEstornoDevolucao.DetalheNotaFiscalPropriaGerada.Operacao;
                            else
                                operacaoVo = detalheEstornoDevolucao.Operacao;

                            // Movements of the generated note's operation go under the note row at
                            // nivel + 3. They are one level deeper than the note row, which
                            // renders at nivel + 2.
                            var detalhesDictionaryFinanceiro = ContasReceberRecebimentoBusiness.GetMovimentacaoDetalhes(operacaoVo);
                            GerarTreeMovimentacao(detalhesDictionaryFinanceiro, childNode2, nivel + 3);
                        }

                        // The reversal row joins its motivo group after its own child is built.
                        // Its click opens the reversal operation page with an encrypted key and
                        // mode, in a tab keyed by "vendaEstorno_" plus the cleaned key.
                        childNodeMotivo.Nodes.Add(childNode1);
                        PageVO pagina1 = Repository.Paginas["~/Operacoes/Estorno/FrmVendaEstornoOperacao.aspx"];
                        childNode1.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, "vendaEstorno_" + StringUtils.RemoveSpecialsAndSpace(detalheEstornoDevolucao.PrimaryKey), "Venda Estorno", Page, string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}", pagina1.Url,
                                                        EncryptUtils.Encrypt(detalheEstornoDevolucao.PrimaryKey),
                                                        EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Detalhar))), true);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the note's return details straight under the given node, with one group node per
        /// dictionary key. Each listed note shows its own movements below it.
        /// </summary>
        private void GerarTreeDevolucao(NotaFiscalPropriaVO notaFiscalPropria, TreeNode treeNode, int nivel = 0)
        {
            var detalhesDictionaryFinanceiro =
                NotaFiscalPropriaBusiness.GetNotaFiscalPropriaDevolucaoDetalhes(notaFiscalPropria);

            foreach (KeyValuePair<string, List<DetalheNotaFiscalPropria>> pair in detalhesDictionaryFinanceiro)
            {
                TreeNode childNodeMotivo = new TreeNode()
                {
                    Text = new CustomTextRenderer { FontSize = GetSize(nivel), FontWeight = FontWeight.Bold }.Print(pair.Key),
                    NodeID = pair.Key,
                    Expanded = true,
                };
                treeNode.Nodes.Add(childNodeMotivo);

                foreach (DetalheNotaFiscalPropria detalheNotaFiscalPropria in pair.Value)
                {
                    // Row text is the description and issue date in normal black type, then the
                    // note situation and the value. The value is red below zero and green
                    // otherwise.
                    TreeNode childNode1 = new TreeNode()
                    {
                        Text = string.Format("{0} - {1} - {2}{3}",
                            new CustomTextRenderer
                            {
                                FontSize = GetSize(nivel + 1),
                                FontWeight = FontWeight.Normal,
                                Color = Color.Black,
                            }.Print(detalheNotaFiscalPropria.Descricao),
                            new CustomTextRenderer
                            {
                                FontSize = GetSize(nivel + 1),
                                FontWeight = FontWeight.Normal,
                                Color = Color.Black,
                                TextRenderer = new UnescapedTextRenderer()
                            }.Print(detalheNotaFiscalPropria.DataEmissao),
                            detalheNotaFiscalPropria.GetSituacaoNota(GetSize(nivel + 1)),
                            detalheNotaFiscalPropria.Valor < 0 ? new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Bold, Color = Color.Red, TextRenderer = new DoubleRenderer() }.Print(detalheNotaFiscalPropria.Valor) : new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Bold, Color = Color.Green, TextRenderer = new DoubleRenderer() }.Print(detalheNotaFiscalPropria.Valor)),
                        NodeID = detalheNotaFiscalPropria.PrimaryKey,
                        Expanded = true,
                    };
                    childNodeMotivo.Nodes.Add(childNode1);

                    PageVO pagina = Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao.aspx"];
                    // Opens the note operation page in detail mode with an encrypted key and mode.
                    // Unlike the generated-note link in GerarTreeEstorno, the tab key passed here
                    // is null.
                    childNode1.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Nota Fiscal Própria", Page, string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}", pagina.Url,
                                                        EncryptUtils.Encrypt(detalheNotaFiscalPropria.PrimaryKey),
                                                        EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Detalhar))), true);

                    // Movements come from each return note's own operation, not from the note this
                    // page shows. They are placed at nivel + 2 under the return row.
                    var detalhesDictionaryFinanceiro2 =
                    ContasReceberRecebimentoBusiness.GetMovimentacaoDetalhes(detalheNotaFiscalPropria.Operacao);
                    GerarTreeMovimentacao(detalhesDictionaryFinanceiro2, childNode1, nivel + 2);
                }
            }
        }

        /// <summary>
        /// Turns billing details into group nodes and item rows. Item rows get neither a click
        /// handler nor an Expanded flag.
        /// </summary>
        private void GerarTreeFaturamento(Dictionary<string, List<DetalheFaturamento>> detalhesDictionaryFinanceiro, TreeNode treeNode, int nivel)
        {
            foreach (KeyValuePair<string, List<DetalheFaturamento>> pair in detalhesDictionaryFinanceiro)
            {
                // The group NodeID is the key, an underscore and the parent's NodeID; for example,
                // key "X" under the root becomes "X_root".
                TreeNode childNode = new TreeNode()
                {
                    Text = new CustomTextRenderer { FontSize = GetSize(nivel), FontWeight = FontWeight.Bold }.Print(pair.Key),
                    NodeID = pair.Key + '_' + treeNode.NodeID,
                    Expanded = true,
                };
                treeNode.Nodes.Add(childNode);

                foreach (DetalheFaturamento detalheFaturamento in pair.Value)
                {
                    // Text layout is "description - date - value - Confirmado: Sim/Não - Gerado:
                    // Sim/Não". The value is red below zero and green otherwise, and each flag
                    // shows a green "Sim" when true and a red "Não" when false.
                    TreeNode childNode1 = new TreeNode()
                    {
                        Text = string.Format("{0}{1} - {2}{3}{4}",
                            new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Normal }.Print(detalheFaturamento.Descricao + " - "),
                            new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Normal, Color = Color.Black, TextRenderer = new DateRenderer() }.Print(detalheFaturamento.DataEmissao),
                            detalheFaturamento.Valor < 0 ? new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Normal, Color = Color.Red, TextRenderer = new DoubleRenderer() }.Print(detalheFaturamento.Valor) : new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Normal, Color = Color.Green, TextRenderer = new DoubleRenderer() }.Print(detalheFaturamento.Valor),
                            string.Format("{0}{1}",new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Normal, TextRenderer = new UnescapedTextRenderer() }.Print(" - Confirmado: "), detalheFaturamento.IsConfirmado ? new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Bold, Color = Color.Green, TextRenderer = new UnescapedTextRenderer() }.Print("Sim") : new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Bold, Color = Color.Red, TextRenderer = new UnescapedTextRenderer() }.Print("Não")),
                            string.Format("{0}{1}",new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Normal, TextRenderer = new UnescapedTextRenderer() }.Print(" - Gerado: "), detalheFaturamento.IsGerado ? new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Bold, Color = Color.Green, TextRenderer = new UnescapedTextRenderer() }.Print("Sim") : new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Bold, Color = Color.Red, TextRenderer = new UnescapedTextRenderer() }.Print("Não"))),
                        NodeID = detalheFaturamento.PrimaryKey
                    };
                    childNode.Nodes.Add(childNode1);
                }
            }
        }

        /// <summary>
        /// Shared leaf builder for financial movements. It adds one bold group node per dictionary
        /// key and one row per movement, and it wires the row's click according to the movement's
        /// Tipo.
        /// </summary>
        private void GerarTreeMovimentacao(Dictionary<string, List<DetalheMovimentacao>> detalhesDictionaryFinanceiro, TreeNode treeNode, int nivel)
        {
            foreach (KeyValuePair<string, List<DetalheMovimentacao>> pair in detalhesDictionaryFinanceiro)
            {
                // The NodeID scheme matches the billing groups: key, underscore and parent NodeID.
                // For example, a group under "FinanceiroRoot" ends in "_FinanceiroRoot".
                TreeNode childNode = new TreeNode()
                {
                    Text = new CustomTextRenderer { FontSize = GetSize(nivel), FontWeight = FontWeight.Bold }.Print(pair.Key),
                    NodeID = pair.Key + '_' + treeNode.NodeID,
                    Expanded = true,
                };
                treeNode.Nodes.Add(childNode);

                foreach (DetalheMovimentacao detalheMovimentacao in pair.Value)
                {
                    // The placeholders are filled as {2}{4}{3}: the value comes first, then the
                    // separator, then the situation. The separator is " - " only when Situacao is
                    // non-empty, so an empty situation leaves "description - date - value" with no
                    // trailing dash. Situacao is inserted as plain text, without a renderer.
                    TreeNode childNode1 = new TreeNode()
                    {
                        Text = string.Format("{0} - {1} - {2}{4}{3}",
                            new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Normal, Color = Color.Black }.Print(detalheMovimentacao.Descricao),
                            new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Normal, Color = Color.Black, TextRenderer = new DateRenderer() }.Print(detalheMovimentacao.DataEmissao),
                            detalheMovimentacao.Valor < 0 ? new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Bold, Color = Color.Red, TextRenderer = new DoubleRenderer() }.Print(detalheMovimentacao.Valor) : new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Bold, Color = Color.Green, TextRenderer = new DoubleRenderer() }.Print(detalheMovimentacao.Valor), detalheMovimentacao.Situacao,
                            new CustomTextRenderer { FontSize = GetSize(nivel + 1), FontWeight = FontWeight.Normal, Color = Color.Black }.Print(StringUtils.IsEmpty(detalheMovimentacao.Situacao)? "" :" - ")),
                        NodeID = detalheMovimentacao.PrimaryKey,
                    };
                    childNode.Nodes.Add(childNode1);

                    // Each of the eight listed Tipo values opens its own detail page with
                    // EntityPrimaryKey set to the movement key and Operacao set to the Detalhar
                    // member name. Any other Tipo leaves the row without a click handler.
                    switch (detalheMovimentacao.Tipo)
                    {
                        case TipoMovimentacaoFinanceiraEnum.Registradora:
                            // pagina is declared in this case, but its scope covers the whole
                            // switch block, and the Tesouraria, ContaBancaria and Credito cases
                            // assign it before use. Removing or moving this declaration would stop
                            // those cases from compiling.
                            PageVO pagina = Repository.Paginas["~/Operacoes/Financeiro/Registradora/FrmDetalharMovimentacao.aspx"];
                            childNode1.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar", Page, string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}", pagina.Url, TabId, null, detalheMovimentacao.PrimaryKey, OperacaoTipoEnum.Detalhar), true);
                            break;
                        case TipoMovimentacaoFinanceiraEnum.Tesouraria:
                            pagina = Repository.Paginas["~/Operacoes/Financeiro/Tesouraria/FrmDetalharMovimentacao.aspx"];
                            childNode1.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar", Page, string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}", pagina.Url, TabId, null, detalheMovimentacao.PrimaryKey, OperacaoTipoEnum.Detalhar), true);
                            break;
                        case TipoMovimentacaoFinanceiraEnum.ContaBancaria:
                            pagina = Repository.Paginas["~/Operacoes/Financeiro/ContaBancaria/FrmDetalharMovimentacao.aspx"];
                            childNode1.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar", Page, string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}", pagina.Url, TabId, null, detalheMovimentacao.PrimaryKey, OperacaoTipoEnum.Detalhar), true);
                            break;
                        // Duplicata, Boleto, Cheque and Cartao pass a literal "~/" path instead of
                        // a Url taken from Repository.Paginas.
                        case TipoMovimentacaoFinanceiraEnum.Duplicata:
                            childNode1.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar Duplicata", Page, string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}", "~/Operacoes/Financeiro/ContasReceber/Duplicata/FrmDetalharDuplicatas.aspx", TabId, null, detalheMovimentacao.PrimaryKey, OperacaoTipoEnum.Detalhar), true);
                            break;
                        case TipoMovimentacaoFinanceiraEnum.Boleto:
                            childNode1.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar Boleto", Page, string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}", "~/Operacoes/Financeiro/ContasReceber/Boleto/FrmDetalharBoletos.aspx", TabId, null, detalheMovimentacao.PrimaryKey, OperacaoTipoEnum.Detalhar), true);
                            break;
                        case TipoMovimentacaoFinanceiraEnum.Cheque:
                            childNode1.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar Cheque", Page, string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}", "~/Operacoes/Financeiro/ContasReceber/Cheque/FrmDetalharCheques.aspx", TabId, null, detalheMovimentacao.PrimaryKey, OperacaoTipoEnum.Detalhar), true);
                            break;
                        case TipoMovimentacaoFinanceiraEnum.Cartao:
                            childNode1.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar Cartão", Page, string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}", "~/Operacoes/Financeiro/ContasReceber/Cartao/FrmDetalharCartoes.aspx", TabId, null, detalheMovimentacao.PrimaryKey, OperacaoTipoEnum.Detalhar), true);
                            break;
                        case TipoMovimentacaoFinanceiraEnum.Credito:
                            pagina = Repository.Paginas["~/Operacoes/Financeiro/Credito/FrmDetalharMovimentacao.aspx"];
                            childNode1.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar Crédito", Page, string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}", pagina.Url, TabId, null, detalheMovimentacao.PrimaryKey, OperacaoTipoEnum.Detalhar), true);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Hides the inherited Master and casts it to WMGenericBase. The cast throws
        /// InvalidCastException when the page's master is of another type.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
    }
}
