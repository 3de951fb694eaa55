/*
 * Builds a read-only tree that shows the details of one payment document, and wires the page's
 * back button. Page_Load reads an encrypted operation key and a tab id from the query string,
 * loads the document with its operation user, and asks ContasPagarPagamentoBusiness for the
 * details grouped by a text key. Each group becomes a tree branch and each item becomes a leaf
 * whose click opens a detail tab chosen by the item's document type or movement type. The header
 * node is written last, because it shows the total that is summed while the leaves are built. The
 * tree is built only on the first request, while the back-button wiring runs on every request.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Web.UI;
using Ext.Net;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Pagamento;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using FontWeight = PelnoDex.Web.UI.Enum.FontWeight;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar
{
    public partial class FrmDetalhesPagamento : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Decrypted value of the "Operacao" query parameter, used as the primary key that selects
        /// the DocumentoPagamentoVO to show.
        /// </summary>
        public string OperacaoPrimaryKey { get; set; }
        /// <summary>
        /// Decrypted "ParentButton" query parameter; it stays null when the parameter is absent,
        /// and then the back button destroys the parent control instead of hiding it.
        /// </summary>
        public string ParentButton { get; set; }
        /// <summary>
        /// Raw "TabId" query parameter, not decrypted, which is passed unchanged to every detail
        /// tab opened from a leaf so that the tab opens in the same tab container.
        /// </summary>
        public string TabId { get; set; }

        /// <summary>
        /// Runs the base page load first, then builds the page; every exception below is caught and
        /// shown as an application error, so a tree that was only partly built may still render.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                System.Collections.Specialized.NameValueCollection httpParams = Page.Request.QueryString;
                // The key reaches the page encrypted and must be decrypted before it can select
                // the document through DetachedCriteria.NewFromKeys.
                OperacaoPrimaryKey = EncryptUtils.Decrypt(httpParams["Operacao"]);
                TabId = httpParams["TabId"];

                // With a parent button, the back button first hides the parent control and then
                // raises a click on that button; without one, it only destroys the parent control.
                if (httpParams["ParentButton"] != null)
                {
                    ParentButton = EncryptUtils.Decrypt(httpParams["ParentButton"]);
                    // The handler is appended with += rather than assigned, so any script already
                    // on the button's click listener runs first.
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl("");
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(ParentButton);
                }
                else
                {
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
                }

                // The tree is filled only on the first request of the page; postbacks skip this
                // whole block.
                if (!IsPostBack)
                {
                    var pagamento = new DocumentoPagamentoVO();

                    // The expression list names the entity together with its operation user's Id
                    // and Nome, which the header text reads at the end; the criteria selects the
                    // document by the decrypted key.
                    pagamento = EntityUtils.GetEntityByCriteria(pagamento, ExpressionList.New(
                        () => pagamento,
                        () => pagamento.Operacao.Usuario.Id,
                        () => pagamento.Operacao.Usuario.Nome
                        ),
                        DetachedCriteria.NewFromKeys(pagamento, OperacaoPrimaryKey));

                    // Running sum of the item values, written into the header node once all items
                    // have been processed.
                    decimal total = 0;

                    //raiz
                    var root = new TreeNode
                    {
                        NodeID = "root",
                        Text = "Pagamentos",
                        Expanded = true
                    };

                    // Tree layout: root, then the user node, whose children are the "Parcelas
                    // Pagas" group and then the "Movimentações" node holding every other group.
                    treePanelPagamentos.Root.Add(root);

                    //nó usuario e data
                    var nodeUsuario = new TreeNode
                    {
                        NodeID = "Usuario",
                        Expanded = true
                    };

                    root.Nodes.Add(nodeUsuario);

                    // "Movimentações" is filled during the loop but attached to the user node only
                    // after the loop, so it always follows a "Parcelas Pagas" group among the user
                    // node's children.
                    var rootDetalhe = new TreeNode
                    {
                        Text = new CustomTextRenderer
                        {
                            FontSize = 14,
                            FontWeight = FontWeight.Bold,
                            TextRenderer = new UnescapedTextRenderer()
                        }.Print("Movimentações"),
                        NodeID = "Movimentacoes",
                        Expanded = true
                    };

                    // Each entry pairs a group title (Key) with its items (Value); the title is
                    // used both as the branch text and as its NodeID.
                    var detalhes = ContasPagarPagamentoBusiness.GetPagamentoDetalhes(pagamento);

                    foreach (var tipoPagamento in detalhes)
                    {
                        var tipo = new TreeNode
                        {
                            Text = new CustomTextRenderer
                            {
                                FontSize = 14,
                                FontWeight = FontWeight.Bold,
                                TextRenderer = new UnescapedTextRenderer()
                            }.Print(tipoPagamento.Key),
                            NodeID = tipoPagamento.Key,
                            Expanded = true
                        };

                        // Only the group whose title is exactly "Parcelas Pagas" (case-sensitive)
                        // sits directly under the user node; all other groups go under
                        // "Movimentações".
                        if (tipoPagamento.Key.Equals("Parcelas Pagas"))
                        {
                            nodeUsuario.Nodes.Add(tipo);
                        }
                        else
                        {
                            rootDetalhe.Nodes.Add(tipo);
                        }

                        foreach (var detalhe in tipoPagamento.Value)
                        {
                            // The text reads Descricao, date as dd/MM/yyyy, the coloured value,
                            // then Situacao. Index {4} is the separator placed before {3}, so an
                            // empty Situacao leaves no trailing " - ". Example: Descricao "Parcela
                            // 1", value -50 and empty Situacao give "Parcela 1 - <date> - <red
                            // -50>".
                            var node = new TreeNode
                            {
                                Text = string.Format("{0} - {1:dd/MM/yyyy} - {2}{4}{3}", detalhe.Descricao,
                                                                    detalhe.DataEmissao,
                                                                    detalhe.Valor < 0
                                                                    ? new CustomTextRenderer
                                                                    {
                                                                        FontSize = 11,
                                                                        FontWeight = FontWeight.Bold,
                                                                        Color = Color.Red,
                                                                        TextRenderer = new DoubleRenderer()
                                                                    }.Print(detalhe.Valor)
                                                                    : new CustomTextRenderer
                                                                    {
                                                                        FontSize = 11,
                                                                        FontWeight = FontWeight.Bold,
                                                                        Color = Color.Green,
                                                                        TextRenderer = new DoubleRenderer()
                                                                    }.Print(detalhe.Valor),
                                                                    detalhe.Situacao,
                                                                    StringUtils.IsEmpty(detalhe.Situacao) ? "" : " - "),
                                NodeID = detalhe.PrimaryKey
                            };

                            // The leaf is attached before its click handler is chosen; both
                            // switches below only set the handler on the node.
                            tipo.Nodes.Add(node);

                            // The first choice of click target follows the type of the paid
                            // document; when no case matches, the leaf gets no handler from this
                            // switch.
                            switch (detalhe.TipoDocumentoPago)
                            {
                                case DocumentoTipoEnum.Duplicata:
                                    node.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar Duplicata", Page,
                                        string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                        "~/Operacoes/Financeiro/ContasPagar/Duplicata/FrmDetalharDuplicatas.aspx", TabId, null, detalhe.PrimaryKey, OperacaoTipoEnum.Detalhar));
                                    break;
                                case DocumentoTipoEnum.Boleto:
                                    node.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar Boleto", Page,
                                        string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                        "~/Operacoes/Financeiro/ContasPagar/Boleto/FrmDetalharBoletos.aspx", TabId, null, detalhe.PrimaryKey, OperacaoTipoEnum.Detalhar));
                                    break;
                                case DocumentoTipoEnum.Cheque:
                                    node.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar Cheque", Page,
                                        string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                        "~/Operacoes/Financeiro/ContasPagar/Cheque/FrmDetalharCheques.aspx", TabId, null, detalhe.PrimaryKey, OperacaoTipoEnum.Detalhar));
                                    break;
                                case DocumentoTipoEnum.Cartao:
                                    node.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar Cartão", Page,
                                        string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                        "~/Operacoes/Financeiro/ContasPagar/Cartao/FrmDetalharCartoes.aspx", TabId, null, detalhe.PrimaryKey, OperacaoTipoEnum.Detalhar));
                                    break;
                            }

                            // Only items whose TipoDocumentoPago differs from the enum's default
                            // value count toward the total. Example: items worth -50 and 120 with
                            // a document type, plus one worth 30 without, give a total of 70.
                            if (detalhe.TipoDocumentoPago != default(DocumentoTipoEnum))
                            {
                                total += detalhe.Valor;
                            }

                            // This switch runs after the document-type switch and assigns the
                            // handler with =, so when both match, the movement-type target
                            // replaces the document-type target.
                            switch (detalhe.Tipo)
                            {
                                case TipoMovimentacaoFinanceiraEnum.Registradora:
                                    // Registradora, Tesouraria, ContaBancaria and Credito get
                                    // their page URL from Repository.Paginas, while the duplicata,
                                    // boleto, cheque and cartão cases use fixed paths.
                                    var detalharCaixa = Repository.Paginas["~/Operacoes/Financeiro/Registradora/FrmDetalharMovimentacao.aspx"];
                                    // The query string carries the shared TabId, an empty GridId,
                                    // the item's key and the Detalhar operation, the same layout
                                    // used by every case in both switches.
                                    node.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar", Page,
                                        string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                                        detalharCaixa.Url, TabId, null, detalhe.PrimaryKey, OperacaoTipoEnum.Detalhar));
                                    break;

                                case TipoMovimentacaoFinanceiraEnum.Tesouraria:
                                    var detalharCofre = Repository.Paginas["~/Operacoes/Financeiro/Tesouraria/FrmDetalharMovimentacao.aspx"];
                                    node.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar", Page,
                                        string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                                        detalharCofre.Url, TabId, null, detalhe.PrimaryKey, OperacaoTipoEnum.Detalhar));

                                    break;

                                case TipoMovimentacaoFinanceiraEnum.ContaBancaria:
                                    var detalharContaBancaria = Repository.Paginas["~/Operacoes/Financeiro/ContaBancaria/FrmDetalharMovimentacao.aspx"];
                                    node.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar", Page,
                                        string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                                        detalharContaBancaria.Url, TabId, null, detalhe.PrimaryKey, OperacaoTipoEnum.Detalhar));
                                    break;

                                case TipoMovimentacaoFinanceiraEnum.Duplicata:
                                    node.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar Duplicata", Page,
                                        string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                        "~/Operacoes/Financeiro/ContasPagar/Duplicata/FrmDetalharDuplicatas.aspx", TabId, null, detalhe.PrimaryKey, OperacaoTipoEnum.Detalhar));
                                    break;

                                case TipoMovimentacaoFinanceiraEnum.Boleto:
                                    node.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar Boleto", Page,
                                        string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                        "~/Operacoes/Financeiro/ContasPagar/Boleto/FrmDetalharBoletos.aspx", TabId, null, detalhe.PrimaryKey, OperacaoTipoEnum.Detalhar));
                                    break;

                                case TipoMovimentacaoFinanceiraEnum.Cheque:
                                    node.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar Cheque", Page,
                                        string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                        "~/Operacoes/Financeiro/ContasPagar/Cheque/FrmDetalharCheques.aspx", TabId, null, detalhe.PrimaryKey, OperacaoTipoEnum.Detalhar));
                                    break;
                                case TipoMovimentacaoFinanceiraEnum.Cartao:
                                    node.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar Cartão", Page,
                                        string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                        "~/Operacoes/Financeiro/ContasPagar/Cartao/FrmDetalharCartoes.aspx", TabId, null, detalhe.PrimaryKey, OperacaoTipoEnum.Detalhar));
                                    break;

                                case TipoMovimentacaoFinanceiraEnum.Credito:
                                    var detalharCreditoFornecedor = Repository.Paginas["~/Operacoes/Financeiro/CreditoFornecedor/FrmDetalharMovimentacao.aspx"];
                                    node.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar Crédito", Page,
                                        string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                                      detalharCreditoFornecedor.Url, TabId, null, detalhe.PrimaryKey, OperacaoTipoEnum.Detalhar));
                                    break;

                            }
                        }
                    }

                    // Attaching "Movimentações" here, after all groups are built, fixes its
                    // position after any "Parcelas Pagas" branch.
                    nodeUsuario.Nodes.Add(rootDetalhe);

                    // The header is written last because it needs the finished total; it shows the
                    // user's Id and Nome, the payment date and time formatted by FormaterUtils,
                    // and the total as plain decimal formatting.
                    nodeUsuario.Text = new CustomTextRenderer{
                                                                FontSize = 14,
                                                                FontWeight = FontWeight.Bold,
                                                                TextRenderer = new UnescapedTextRenderer()
                                                            }.Print(string.Format("Usuário: {0} - {1} - Data: {2} {3} - Valor Total: {4}",
                                                                     pagamento.Operacao.Usuario.Id, pagamento.Operacao.Usuario.Nome,
                                                                     FormaterUtils.FormatDate(pagamento.DataPagamento),
                                                                     FormaterUtils.FormatTime(pagamento.HoraPagamento), total));
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is shown to the user; the stack trace and inner
                // exceptions are not passed on.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Casts the base Master to WMGenericBase; a page placed under any other master type throws
        /// InvalidCastException on access.
        /// </summary>
        public WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
    }
}
