/*
 * Builds a read-only tree of the financial movements tied to one operation, whose encrypted key
 * arrives in the query string. On the first request it adds a root node, then a sale node when a
 * sale is linked to the operation. It then adds one group node per movement group returned by the
 * receivables business layer, skipping a group when its first item is of the register type. Each
 * movement leaf gets a click script that opens a type-specific detail page in a tab, passing the
 * caller's tab id and the movement's key. Any exception raised inside the load logic is shown as
 * an application error instead of propagating.
 */
using System;
using System.Linq;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Enum;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber
{
    public partial class FrmDetalhesMovimentacao : WPGenerica
    {
        /// <summary>
        /// Casts the base master page on every access, so a page hosted under a master of another
        /// type throws InvalidCastException here.
        /// </summary>
        public WMGenericBase Master => (WMGenericBase)base.Master;

        /// <summary>
        /// Holds the decrypted operation key; it is reassigned on every request, postbacks
        /// included, because the decryption runs before the IsPostBack check.
        /// </summary>
        public string OperacaoPrimaryKey { get; set; }
        /// <summary>
        /// Raw tab id from the query string; it is never used unencoded in the scripts or URLs
        /// built below.
        /// </summary>
        public string TabId { get; set; }
        public string ParentButton { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            // Runs outside the try block, so failures in the base load are not caught by the
            // handler at the end of this method.
            base.Page_Load(sender, e);

            try
            {
                //Carregando os dados da tela
                var queryString = Page.Request.QueryString;
             
                // A missing or undecryptable value fails here and is reported through the catch
                // block, so no tree is built at all.
                OperacaoPrimaryKey = EncryptUtils.Decrypt(queryString["Operacao"]);
                TabId = queryString["TabId"];
                // Two encodings of the same tab id: this one is for embedding inside JavaScript
                // string literals in the generated click scripts.
                var tabIdScript = System.Web.HttpUtility.JavaScriptStringEncode(TabId);
                // This one is for query string values; for example a tab id "a b" becomes "a+b" in
                // the detail page URLs.
                var tabIdUrl = System.Web.HttpUtility.UrlEncode(TabId);

                // Appends the script that destroys the parent container to the back button's click
                // handler; it sits outside the IsPostBack check, so it runs on every request.
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                // The tree is built only on the initial request; nothing in this method rebuilds
                // it on postback.
                if (!Page.IsPostBack)
                {
                    // A blank entity whose key fields are filled from the decrypted key; it is not
                    // loaded, only its Id and Empresa.Id are read as filter values.
                    var operacao = new OperacaoVO();
                    ManagedEntityUtils.SetPrimaryKey(operacao, OperacaoPrimaryKey);
                    
                    // Fixed root node; the sale node and every movement group are added beneath
                    // it.
                    var root = new TreeNode
                    {
                        NodeID = "root",
                        Text = "Movimentações",
                        Expanded = true
                    };

                    // The root must be attached before children are added to it, so all later
                    // nodes reach the tree through this instance.
                    treePanelMovimentacoes.Root.Add(root);

                    var venda = new VendaVO();
                    // Loads only the listed columns (sale id, seller id, attendance id, company
                    // id, net total) for the sale whose operation id and company id match the
                    // decrypted key; the result is null when no sale exists, which the check below
                    // relies on.
                    venda = venda.GetEntityByCriteria(ExpressionList.New(() => venda.Id,
                                                                         () => venda.Atendimento.Vendedor.Id,
                                                                         () => venda.Atendimento.Id,
                                                                         () => venda.Atendimento.Empresa.Id,
                                                                         () => venda.Atendimento.ValorTotalLiquido),
                                                                        DetachedCriteria
                                                                            .New(() => venda.Operacao.Id == operacao.Id,
                                                                                 () => venda.Operacao.Empresa.Id == operacao.Empresa.Id));

                    //Venda
                    if (venda != null)
                    {
                        // Resolves the registered attendance page by virtual path; its Url is the
                        // base of the sale node's click target.
                        var pageVenda = Repository.Paginas["~/Operacoes/Atendimento/FrmAtendimentoBalcao.aspx"];
                        var atendimentoNode = new TreeNode
                            {
                                Text = new CustomTextRenderer
                                {
                                    FontSize = 14,
                                    FontWeight = FontWeight.Bold
                                }.Print("Venda - " + venda.Id.FormatInteger()),
                                NodeID = "Venda",
                                Expanded = true
                            };

                        // The tab key is "venda" plus the formatted sale id, so opening the same
                        // sale twice targets the same tab key. Interpolating null for GridId and
                        // "" for LblStatusId yields empty parameter values, and the enum
                        // interpolates as its member name, so the URL ends in
                        // "OperacaoTipo=Detalhar".
                        atendimentoNode.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(tabIdScript,
                                                                                                        "venda" + venda.Id.FormatInteger(),
                                                                                                        "Venda - " +
                                                                                                        venda.Id.FormatInteger(),
                                                                                                        Page,
                                                                                                        pageVenda.Url +
                                                                                                        $"?TabId={tabIdUrl}" +
                                                                                                        $"&GridId={null}" +
                                                                                                        $"&VendedorKeys={venda.Atendimento.Vendedor.PrimaryKey}" +
                                                                                                        $"&AtendimentoKeys={venda.Atendimento.PrimaryKey}" +
                                                                                                        $"&LblStatusId={""}" +
                                                                                                        $"&OperacaoTipo={OperacaoTipoEnum.Detalhar}");

                        root.Nodes.Add(atendimentoNode);
                    }

                    // Returns groups as key/value pairs: the key is the group caption and node id,
                    // the value is the group's movement items.
                    var dados = ContasReceberRecebimentoBusiness.GetMovimentacaoDetalhes(operacao);

                    // Groups are rendered in the order the business call returns them.
                    foreach (var pair in dados)
                    {
                        //Não exibir grupos de movimentações da registradora
                        if (pair.Value.First().Tipo == TipoMovimentacaoFinanceiraEnum.Registradora)
                            continue;

                        // Group caption is printed bold through UnescapedTextRenderer, and the
                        // group key doubles as the node id.
                        var pagarntItem = new TreeNode
                        {
                            Text = new CustomTextRenderer
                            {
                                FontSize = 14,
                                FontWeight = FontWeight.Bold,
                                TextRenderer = new UnescapedTextRenderer()
                            }.Print(pair.Key),
                            NodeID = pair.Key,
                            Expanded = true
                        };

                        // Attached before its leaves are created, so each leaf below is added to a
                        // node already in the tree.
                        root.Nodes.Add(pagarntItem);

                        foreach (var item in pair.Value)
                        {
                            // Leaf text is description, emission date as dd/MM/yyyy, value, and
                            // situation; the value is red when below zero and green otherwise, so
                            // -50 shows red and 0 shows green. The " - " before the situation is
                            // added only when the situation is not empty.
                            var newnode = new TreeNode
                                {
                                    Text =
                                        $"{item.Descricao} - {item.DataEmissao:dd/MM/yyyy} - {(item.Valor < 0 ? new CustomTextRenderer { FontSize = 11, FontWeight = FontWeight.Bold, Color = System.Drawing.Color.Red, TextRenderer = new DoubleRenderer() }.Print(item.Valor) : new CustomTextRenderer { FontSize = 11, FontWeight = FontWeight.Bold, Color = System.Drawing.Color.Green, TextRenderer = new DoubleRenderer() }.Print(item.Valor))}{(item.Situacao.IsEmpty() ? "" : " - ")}{item.Situacao}",
                                    NodeID = item.PrimaryKey
                                };

                            // The leaf's node id is the movement's primary key, the same key later
                            // sent as EntityPrimaryKey to the detail page.
                            pagarntItem.Nodes.Add(newnode);

                            // Each listed type gets its own detail page; an item whose type is not
                            // listed here is still shown but has no click handler. Every branch
                            // passes a null tab key and the query parameter Operacao set to the
                            // enum name, not the encrypted operation key.
                            switch (item.Tipo)
                            {
                                // Reachable only for register items inside a group whose first
                                // item is of another type, since groups led by a register item
                                // were skipped above.
                                case TipoMovimentacaoFinanceiraEnum.Registradora:
                                    {

                                        // Register, treasury, bank account and credit details are
                                        // resolved through Repository.Paginas and use the
                                        // registered page's Url.
                                        var pageConsulta = Repository.Paginas[
                                                "~/Operacoes/Financeiro/Registradora/FrmDetalharMovimentacao.aspx"];

                                        newnode.Listeners.Click.Handler =
                                            ControlUtils.ShowTabCadOperacaoScript(tabIdScript,
                                                                     null,
                                                                     "Detalhar",
                                                                     Page,
                                                                     pageConsulta.Url +
                                                                     "?TabId=" + tabIdUrl +
                                                                     "&GridId=" + null +
                                                                     "&EntityPrimaryKey=" + item.PrimaryKey +
                                                                     "&Operacao=" + OperacaoTipoEnum.Detalhar);
                                    }
                                    // Each case block declares its own local, so the repeated
                                    // pageConsulta and url names do not clash between cases.
                                    break;
                                // Same URL shape as the register case, pointing at the treasury
                                // detail page.
                                case TipoMovimentacaoFinanceiraEnum.Tesouraria:
                                    {

                                        var pageConsulta = Repository.Paginas[
                                                "~/Operacoes/Financeiro/Tesouraria/FrmDetalharMovimentacao.aspx"];

                                        newnode.Listeners.Click.Handler =
                                            ControlUtils.ShowTabCadOperacaoScript(tabIdScript,
                                                                     null,
                                                                     "Detalhar",
                                                                     Page,
                                                                     pageConsulta.Url +
                                                                     "?TabId=" + tabIdUrl +
                                                                     "&GridId=" + null +
                                                                     "&EntityPrimaryKey=" + item.PrimaryKey +
                                                                     "&Operacao=" + OperacaoTipoEnum.Detalhar);
                                    }
                                    break;
                                // Same URL shape, pointing at the bank account detail page.
                                case TipoMovimentacaoFinanceiraEnum.ContaBancaria:
                                    {

                                        var pageConsulta = Repository.Paginas[
                                                "~/Operacoes/Financeiro/ContaBancaria/FrmDetalharMovimentacao.aspx"];

                                        newnode.Listeners.Click.Handler =
                                            ControlUtils.ShowTabCadOperacaoScript(tabIdScript,
                                                                     null,
                                                                     "Detalhar",
                                                                     Page,
                                                                     pageConsulta.Url +
                                                                     "?TabId=" + tabIdUrl +
                                                                     "&GridId=" + null +
                                                                     "&EntityPrimaryKey=" + item.PrimaryKey +
                                                                     "&Operacao=" + OperacaoTipoEnum.Detalhar);
                                    }
                                    break;
                                // Duplicata, Boleto, Cheque and Cartao use a literal virtual path
                                // directly instead of a Repository.Paginas lookup, and each sets
                                // its own tab title.
                                case TipoMovimentacaoFinanceiraEnum.Duplicata:
                                    {
                                        var url = "~/Operacoes/Financeiro/ContasReceber/Duplicata/FrmDetalharDuplicatas.aspx";

                                        newnode.Listeners.Click.Handler =
                                            ControlUtils.ShowTabCadOperacaoScript(tabIdScript,
                                                                                  null,
                                                                                  "Detalhar Duplicata",
                                                                                  Page,
                                                                                  url +
                                                                                  "?TabId=" + tabIdUrl +
                                                                                  "&GridId=" + null +
                                                                                  "&EntityPrimaryKey=" +
                                                                                  item.PrimaryKey +
                                                                                  "&Operacao=" +
                                                                                  OperacaoTipoEnum.Detalhar);
                                    }
                                    break;
                                // Same literal-path pattern as the Duplicata case, for the boleto
                                // detail page.
                                case TipoMovimentacaoFinanceiraEnum.Boleto:
                                    {
                                        var url = "~/Operacoes/Financeiro/ContasReceber/Boleto/FrmDetalharBoletos.aspx";

                                        newnode.Listeners.Click.Handler =
                                            ControlUtils.ShowTabCadOperacaoScript(tabIdScript,
                                                                                  null,
                                                                                  "Detalhar Boleto",
                                                                                  Page,
                                                                                  url +
                                                                                  "?TabId=" + tabIdUrl +
                                                                                  "&GridId=" + null +
                                                                                  "&EntityPrimaryKey=" +
                                                                                  item.PrimaryKey +
                                                                                  "&Operacao=" +
                                                                                  OperacaoTipoEnum.Detalhar);
                                    }
                                    break;
                                // Same literal-path pattern, for the cheque detail page.
                                case TipoMovimentacaoFinanceiraEnum.Cheque:
                                    {
                                        var url = "~/Operacoes/Financeiro/ContasReceber/Cheque/FrmDetalharCheques.aspx";

                                        newnode.Listeners.Click.Handler =
                                            ControlUtils.ShowTabCadOperacaoScript(tabIdScript,
                                                                                  null,
                                                                                  "Detalhar Cheque",
                                                                                  Page,
                                                                                  url +
                                                                                  "?TabId=" + tabIdUrl +
                                                                                  "&GridId=" + null +
                                                                                  "&EntityPrimaryKey=" +
                                                                                  item.PrimaryKey +
                                                                                  "&Operacao=" +
                                                                                  OperacaoTipoEnum.Detalhar);
                                    }
                                    break;
                                // Same literal-path pattern, for the card detail page.
                                case TipoMovimentacaoFinanceiraEnum.Cartao:
                                    {
                                        var url = "~/Operacoes/Financeiro/ContasReceber/Cartao/FrmDetalharCartoes.aspx";

                                        newnode.Listeners.Click.Handler =
                                            ControlUtils.ShowTabCadOperacaoScript(tabIdScript,
                                                                                  null,
                                                                                  "Detalhar Cartão",
                                                                                  Page,
                                                                                  url +
                                                                                  "?TabId=" + tabIdUrl +
                                                                                  "&GridId=" + null +
                                                                                  "&EntityPrimaryKey=" +
                                                                                  item.PrimaryKey +
                                                                                  "&Operacao=" +
                                                                                  OperacaoTipoEnum.Detalhar);
                                    }
                                    break;
                                // Resolved through Repository.Paginas like the first three cases,
                                // with its own tab title.
                                case TipoMovimentacaoFinanceiraEnum.Credito:
                                    {
                                        var pageConsulta = Repository.Paginas[
                                                "~/Operacoes/Financeiro/Credito/FrmDetalharMovimentacao.aspx"];

                                        newnode.Listeners.Click.Handler =
                                            ControlUtils.ShowTabCadOperacaoScript(tabIdScript,
                                                                     null,
                                                                     "Detalhar Crédito",
                                                                     Page,
                                                                     pageConsulta.Url +
                                                                     "?TabId=" + tabIdUrl +
                                                                     "&GridId=" + null +
                                                                     "&EntityPrimaryKey=" + item.PrimaryKey +
                                                                     "&Operacao=" + OperacaoTipoEnum.Detalhar);
                                    }
                                    break;
                            }

                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the user; whatever nodes were added before
                // the failure stay in the tree.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
    }
}
