/*
 * Shows how a receivable payment operation was settled, as a tree of the amounts and movements
 * involved. Page_Load decrypts the operation key from the query string and sets the back button's
 * script, which depends on whether a parent button was passed. On the first load it fetches the
 * payment with its user, asks the business layer for detail lines grouped by label, and builds the
 * tree: root, then a user node, then the groups. Each detail line becomes a clickable leaf that
 * opens a detail tab. The user node's heading, written last, shows a total summed while the leaves
 * were built.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI;
using PelnoDex.Web.UI.Enum;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Rendering;
using Ext.Net;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Cheque;
using Drawing = System.Drawing;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber
{
    /// <summary>
    /// Page class behind the payment details screen; its state lives in the three query-derived
    /// properties and the tree panel filled on first load.
    /// </summary>
    public class FrmDetalhesRecebimento : WPGenerica
    {
        protected Viewport viewPort1;
        protected PPanel panelDetalhes;
        protected PButton btnVoltar;
        protected PPanel pnlTipos;
        /// <summary>
        /// Receives the whole tree built in Page_Load; the other panels and the viewport are not
        /// touched by this code.
        /// </summary>
        protected PTreePanel treePanelRecebimentos;

        /// <summary>
        /// Decrypted value of the "Operacao" query parameter, used as the key when loading the
        /// payment entity.
        /// </summary>
        public string OperacaoPrimaryKey { get; set; }
        /// <summary>
        /// Set only when the query string carries "ParentButton"; it then names the parent button
        /// the back button clicks.
        /// </summary>
        public string ParentButton { get; set; }
        /// <summary>
        /// Raw "TabId" query value, which may be null; Page_Load encodes it separately for scripts
        /// and for URLs.
        /// </summary>
        public string TabId { get; set; }

        /// <summary>
        /// Calls the base handler first, then wraps all work in a try so a failure shows an error
        /// message instead of ending the request.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                NameValueCollection qs = Page.Request.QueryString;
                OperacaoPrimaryKey = EncryptUtils.Decrypt(qs["Operacao"]);
                TabId = qs["TabId"];
                // Whether the "ParentButton" key is present decides the back button's behaviour;
                // its value is only decrypted when present.
                if(!ReferenceEquals(qs["ParentButton"], null))
                {
                    this.ParentButton = EncryptUtils.Decrypt(qs["ParentButton"]);

                    // Scripts are appended with +=, so the click handler runs the hide-parent
                    // script first and then the parent-button click script.
                    this.btnVoltar.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetHideParentControl();
                    this.btnVoltar.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetParentButtonClick(ParentButton);
                }
                else
                {
                    // With no parent button given, going back destroys the parent control instead
                    // of hiding it.
                    this.btnVoltar.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetDestroyParentControl();
                }
                // The tree is built only on the initial GET; postbacks reuse whatever the panel
                // already holds.
                if (!IsPostBack)
                {
                    var recebimento = new DocumentoRecebimentoVO();
                    // The expression list asks for the entity plus its operation user's Id and
                    // Name, the fields the user heading reads at the end of the method.
                    recebimento = EntityUtils.GetEntityByCriteria<DocumentoRecebimentoVO>(recebimento, ExpressionList.New(() => recebimento, () => recebimento.Operacao.Usuario.Id, () => recebimento.Operacao.Usuario.Nome), DetachedCriteria.NewFromKeys<DocumentoRecebimentoVO>(recebimento, OperacaoPrimaryKey));

                    // Running total for the heading; only lines with a non-default
                    // TipoDocumentoPago add to it. For example, lines of +100 and -30 that both
                    // have a document type and one of +50 without one give 70.
                    var valor = 0m;

                    // TabId is encoded one way for a JavaScript string literal and another way for
                    // a URL query value; a null TabId stays null in both.
                    var tabIdScript = TabId == null ? null : HttpUtility.JavaScriptStringEncode(TabId);
                    var tabIdUrl = TabId == null ? null : Uri.EscapeDataString(TabId);

                    // Tree layout: root, then the user node, then the "Parcelas Recebidas" group
                    // and the "Movimentações" node, which holds every other group.
                    var root = new TreeNode { NodeID = "root", Text = "Recebimentos", Expanded = true };
                    this.treePanelRecebimentos.Root.Add(root);
                    TreeNode usuario = new TreeNode { NodeID = "Usuario" };
                    usuario.Expanded = true;
                    root.Nodes.Add(usuario);

                    // Created now but attached to the user node only after the loop, so it comes
                    // after any "Parcelas Recebidas" group.
                    var movimentacoes = new TreeNode
                    {
                        Text = new CustomTextRenderer
                        {
                            FontSize = 14,
                            FontWeight = FontWeight.Bold,
                            TextRenderer = new UnescapedTextRenderer()
                        }.Print("Movimentações"),
                        NodeID = "Movimentacoes"
                    };
                    movimentacoes.Expanded = true;

                    // Each key is a group label and each value holds that group's detail lines;
                    // the label becomes both the node's text and its NodeID.
                    var dicionario = ContasReceberRecebimentoBusiness.GetRecebimentoDetalhes(recebimento);
                    foreach (var kvp in dicionario)
                    {
                        TreeNode t = new TreeNode
                        {
                            Text = new CustomTextRenderer
                            {
                                FontSize = 14,
                                FontWeight = FontWeight.Bold,
                                TextRenderer = new UnescapedTextRenderer()
                            }.Print(kvp.Key), 
                            NodeID = kvp.Key
                        };

                        t.Expanded = true;
                        // Only an exact, case-sensitive match of this label sits directly under
                        // the user node; every other group goes under "Movimentações".
                        if (kvp.Key.Equals("Parcelas Recebidas"))
                        {
                            usuario.Nodes.Add(t);
                        }
                        else
                        {
                            movimentacoes.Nodes.Add(t);
                        }

                        foreach (var detalheRecebimento in kvp.Value)
                        {
                            // Placeholders are filled out of order: description, date as
                            // dd/MM/yyyy, value, then {4} as a " - " separator and {3} as the
                            // situation. An empty situation gives an empty separator, so no
                            // trailing dash appears. Description and situation are HTML-encoded,
                            // while the value is rendered markup, red when negative and green when
                            // zero or above.
                            var n = new TreeNode
                            {
                                Text = string.Format("{0} - {1:dd/MM/yyyy} - {2}{4}{3}",
                                                     HttpUtility.HtmlEncode(detalheRecebimento.Descricao),
                                                     detalheRecebimento.DataEmissao,
                                                     detalheRecebimento.Valor < 0
                                                         ? new CustomTextRenderer
                                                         {
                                                             FontSize = 11,
                                                             FontWeight = FontWeight.Bold,
                                                             Color = Drawing.Color.Red,
                                                             TextRenderer = new DoubleRenderer()
                                                         }.Print(detalheRecebimento.Valor)
                                                         : new CustomTextRenderer
                                                         {
                                                             FontSize = 11,
                                                             FontWeight = FontWeight.Bold,
                                                             Color = Drawing.Color.Green,
                                                             TextRenderer = new DoubleRenderer()
                                                         }.Print(detalheRecebimento.Valor),
                                                     HttpUtility.HtmlEncode(detalheRecebimento.Situacao),
                                                     StringUtils.IsEmpty(detalheRecebimento.Situacao) ? "" : " - ")
                                ,
                                NodeID = detalheRecebimento.PrimaryKey
                            };

                            // The leaf is added before its click handler is chosen; lines that
                            // match no case below keep no click script.
                            t.Nodes.Add(n);

                            // Handlers are assigned with =, not +=, so when the Tipo switch below
                            // also matches, its handler replaces the one set here.
                            if (detalheRecebimento.TipoDocumentoPago != default(DocumentoTipoEnum))
                            {
                                switch (detalheRecebimento.TipoDocumentoPago)
                                {
                                    case DocumentoTipoEnum.Duplicata:
                                        n.Listeners.Click.Handler = PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowTabCadOperacaoScript(tabIdScript, null, "Detalhar Duplicata", this.Page,
                                            string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                            "~/Operacoes/Financeiro/ContasReceber/Duplicata/FrmDetalharDuplicatas.aspx", tabIdUrl, null, detalheRecebimento.PrimaryKey,
                                            OperacaoTipoEnum.Detalhar.ToString()), true);
                                        break;
                                    case DocumentoTipoEnum.Boleto:
                                        n.Listeners.Click.Handler = PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowTabCadOperacaoScript(tabIdScript, null, "Detalhar Boleto", this.Page,
                                            string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                            "~/Operacoes/Financeiro/ContasReceber/Boleto/FrmDetalharBoletos.aspx", tabIdUrl, null, detalheRecebimento.PrimaryKey,
                                            OperacaoTipoEnum.Detalhar.ToString()), true);
                                        break;
                                    case DocumentoTipoEnum.Cheque:
                                        n.Listeners.Click.Handler = PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowTabCadOperacaoScript(tabIdScript, null, "Detalhar Cheque", this.Page,
                                            string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                            "~/Operacoes/Financeiro/ContasReceber/Cheque/FrmDetalharCheques.aspx", tabIdUrl, null, detalheRecebimento.PrimaryKey,
                                            OperacaoTipoEnum.Detalhar.ToString()), true);
                                        break;
                                    case DocumentoTipoEnum.Cartao:
                                        n.Listeners.Click.Handler = PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowTabCadOperacaoScript(tabIdScript, null, "Detalhar Cartão", this.Page,
                                            string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                            "~/Operacoes/Financeiro/ContasReceber/Cartao/FrmDetalharCartoes.aspx", tabIdUrl, null, detalheRecebimento.PrimaryKey,
                                            OperacaoTipoEnum.Detalhar.ToString()), true);
                                        break;
                                }
                                // Sits outside the switch but inside the if, so every non-default
                                // document type counts toward the total, including types with no
                                // case above.
                                valor += detalheRecebimento.Valor;
                            }

                            // Only assigned in the cases that look up Repository.Paginas; it is
                            // read for its Url right after, within the same case.
                            PageVO page;
                            // Chooses the detail page from the movement type. Registradora,
                            // Tesouraria, ContaBancaria and Credito resolve their URL through the
                            // page repository, while the document types use fixed paths.
                            switch (detalheRecebimento.Tipo)
                            {
                                case TipoMovimentacaoFinanceiraEnum.Registradora:
                                    page = Repository.Paginas["~/Operacoes/Financeiro/Registradora/FrmDetalharMovimentacao.aspx"];
                                    n.Listeners.Click.Handler = PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowTabCadOperacaoScript(tabIdScript, null, "Detalhar", this.Page,
                                        string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                        page.Url, tabIdUrl, null, detalheRecebimento.PrimaryKey,
                                        OperacaoTipoEnum.Detalhar.ToString()), true);
                                    break;
                                case TipoMovimentacaoFinanceiraEnum.Tesouraria:
                                    page = Repository.Paginas["~/Operacoes/Financeiro/Tesouraria/FrmDetalharMovimentacao.aspx"];
                                    n.Listeners.Click.Handler = PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowTabCadOperacaoScript(tabIdScript, null, "Detalhar", this.Page,
                                        string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                        page.Url, tabIdUrl, null, detalheRecebimento.PrimaryKey,
                                        OperacaoTipoEnum.Detalhar.ToString()), true);
                                    break;
                                case TipoMovimentacaoFinanceiraEnum.ContaBancaria:
                                    page = Repository.Paginas["~/Operacoes/Financeiro/ContaBancaria/FrmDetalharMovimentacao.aspx"];
                                    n.Listeners.Click.Handler = PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowTabCadOperacaoScript(tabIdScript, null, "Detalhar", this.Page,
                                        string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                        page.Url, tabIdUrl, null, detalheRecebimento.PrimaryKey,
                                        OperacaoTipoEnum.Detalhar.ToString()), true);
                                    break;
                                case TipoMovimentacaoFinanceiraEnum.Duplicata:
                                    n.Listeners.Click.Handler = PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowTabCadOperacaoScript(tabIdScript, null, "Detalhar Duplicata", this.Page,
                                        string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                        "~/Operacoes/Financeiro/ContasReceber/Duplicata/FrmDetalharDuplicatas.aspx", tabIdUrl, null, detalheRecebimento.PrimaryKey,
                                        OperacaoTipoEnum.Detalhar.ToString()), true);
                                    break;
                                case TipoMovimentacaoFinanceiraEnum.Boleto:
                                    n.Listeners.Click.Handler = PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowTabCadOperacaoScript(tabIdScript, null, "Detalhar Boleto", this.Page,
                                        string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                        "~/Operacoes/Financeiro/ContasReceber/Boleto/FrmDetalharBoletos.aspx", tabIdUrl, null, detalheRecebimento.PrimaryKey,
                                        OperacaoTipoEnum.Detalhar.ToString()), true);
                                    break;
                                case TipoMovimentacaoFinanceiraEnum.Cheque:
                                    n.Listeners.Click.Handler = PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowTabCadOperacaoScript(tabIdScript, null, "Detalhar Cheque", this.Page,
                                        string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                        "~/Operacoes/Financeiro/ContasReceber/Cheque/FrmDetalharCheques.aspx", tabIdUrl, null, detalheRecebimento.PrimaryKey,
                                        OperacaoTipoEnum.Detalhar.ToString()), true);
                                    break;
                                case TipoMovimentacaoFinanceiraEnum.Cartao:
                                    n.Listeners.Click.Handler = PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowTabCadOperacaoScript(tabIdScript, null, "Detalhar Cartão", this.Page,
                                        string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                        "~/Operacoes/Financeiro/ContasReceber/Cartao/FrmDetalharCartoes.aspx", tabIdUrl, null, detalheRecebimento.PrimaryKey,
                                        OperacaoTipoEnum.Detalhar.ToString()), true);
                                    break;
                                // Same pattern as the other repository cases, but with its own tab
                                // title.
                                case TipoMovimentacaoFinanceiraEnum.Credito:
                                    page = Repository.Paginas["~/Operacoes/Financeiro/Credito/FrmDetalharMovimentacao.aspx"];
                                    n.Listeners.Click.Handler = PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowTabCadOperacaoScript(tabIdScript, null, "Detalhar Crédito", this.Page,
                                        string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                        page.Url, tabIdUrl, null, detalheRecebimento.PrimaryKey,
                                        OperacaoTipoEnum.Detalhar.ToString()), true);
                                    break;
                            }
                        }
                    }
                    // Attached after all groups are processed, so it follows any "Parcelas
                    // Recebidas" group under the user node, whatever order the dictionary returns.
                    usuario.Nodes.Add(movimentacoes);

                    // Written last because the total is known only after the loop. It shows the
                    // user's Id, HTML-encoded name, payment date and time, and the summed value.
                    usuario.Text = new CustomTextRenderer
                    {
                        FontSize = 14,
                        FontWeight = FontWeight.Bold,
                        TextRenderer = new UnescapedTextRenderer()
                    }.Print(
                        string.Format("Usuário: {0} - {1} - Data: {2} {3} - Valor Total: {4}",
                            recebimento.Operacao.Usuario.Id,
                            HttpUtility.HtmlEncode(recebimento.Operacao.Usuario.Nome),
                            recebimento.DataRecebimento.FormatDate(),
                            recebimento.HoraRecebimento.FormatTime(),
                            valor));
                }
            }
            catch (Exception ex)
            {
                // Any failure in decryption, loading or building lands here; only the message is
                // shown, and nodes added before the failure stay in the tree.
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Hides the inherited Master with a cast to WMGenericBase; if the page's master is of
        /// another type, the cast throws when this is read.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
    }
}
