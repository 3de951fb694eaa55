/*
 * Builds a read-only dependency tree for one sale reversal (estorno). Under "Origem" it shows the
 * original sale with its financial movements and own invoices. Under "Resultado" it shows each
 * reversal or return with its movements and any generated invoice. Page_Load decrypts the reversal
 * key from the query string, loads the reversal with the related sale data, and then asks the
 * business classes for movement, invoice and reversal details, turning each entry into a tree node
 * with a styled label. Clicking a node runs client script that opens a detail page in a tab;
 * AdicionarClickEvent picks that page from the movement type. Every link uses TabId, so it is read
 * from the query string before the tree is built, and the tree is built only on the first,
 * non-postback request.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Enum;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Domain.Entities.Operacao.Atendimento.ECF;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Web.Operacoes.Estorno
{
    /// <summary>
    /// Page showing the dependency tree; the protected controls below are bound by name to the page
    /// markup, and the whole tree is assembled in code during Page_Load.
    /// </summary>
    public class FrmVendaEstornoDetalharDependecia : Gui.Web.Pages.WPGenerica
    {
        protected Viewport viewPort1;
        protected PPanel panelDetalhes;
        protected PButton btnVoltar;
        protected PPanel pnlTipos;
        protected PTreePanel treePanelDependencias;

        /// <summary>
        /// Tab identifier received in the query string. It is passed as the parent tab to every
        /// ShowTabCadOperacaoScript call and is repeated in the query string of the child pages
        /// that take a TabId, so it must be assigned before any node link is generated.
        /// </summary>
        public string TabId { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            // Base page loading runs first so the base class can do its own setup before this page
            // reads the request and fills the tree.
            base.Page_Load(sender, e);

            NameValueCollection parameters = Page.Request.QueryString;
            // The "VendaEstorno" parameter arrives encrypted. The decrypted text is the reversal's
            // composite primary key, which is later split onto a blank entity to obtain the filter
            // values.
            string operacaoPrimaryKeys = EncryptUtils.Decrypt(parameters["VendaEstorno"]);
            this.TabId = parameters["TabId"];

            // The handler is appended with += on every request, including postbacks, because it
            // sits before the IsPostBack check. It adds the client script returned by
            // GetDestroyParentControl to the Back button's click.
            this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");

            // The tree and every node click script are built only on the initial request;
            // postbacks do not rebuild them here.
            if (!IsPostBack)
            {

                // Blank entity used only as a key holder: SetPrimaryKey fills it from the
                // decrypted key string so that its Operacao.Id and Operacao.Empresa.Id can serve
                // as the query filter below.
                VendaEstornoVO vendaEstornoVO = new VendaEstornoVO();
                ManagedEntityUtils.SetPrimaryKey(vendaEstornoVO, operacaoPrimaryKeys);

                // Fixed skeleton: a root "Dependências" with two children, "Origem" (the sale and
                // what it produced) and "Resultado" (the reversals and what they produced). Origem
                // is not flagged expanded here, while root and Resultado are.
                TreeNode root = new TreeNode();
                root.NodeID = "root";
                root.Text = "Dependências";
                root.Expanded = true;

                this.treePanelDependencias.Root.Add(root);

                TreeNode nodeOrigem = new TreeNode();
                nodeOrigem.NodeID = "nodeOrigem";
                nodeOrigem.Text = new CustomTextRenderer() { FontSize = 16, FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold }.Print("Origem");
                root.Nodes.Add(nodeOrigem);

                TreeNode nodeResultado = new TreeNode();
                nodeResultado.NodeID = "nodeResultado";
                nodeResultado.Text = new CustomTextRenderer() { FontSize = 16, FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold }.Print("Resultado");
                nodeResultado.Expanded = true;
                root.Nodes.Add(nodeResultado);

                VendaEstornoVO vendaEstorno = new VendaEstornoVO();
                // Loads the reversal whose operation id and company id match the decrypted key.
                // The expression list names every nested property requested, and the code below
                // reads these same paths: the sale id, company, state, client name and net value,
                // the seller and service keys, and the invoice model, number and series.
                vendaEstorno = EntityUtils.GetEntityByCriteria<VendaEstornoVO>(vendaEstorno, ExpressionList.New(() => vendaEstorno.Operacao.Id,
                                                                                                                  () => vendaEstorno.Operacao.Empresa.Id,
                                                                                                                  () => vendaEstorno.NotaFiscalPropriaGerada.Operacao.Id,
                                                                                                                  () => vendaEstorno.NotaFiscalPropriaGerada.Operacao.Empresa.Id,
                                                                                                                  () => vendaEstorno.NotaFiscalPropriaGerada.Modelo.Id,
                                                                                                                  () => vendaEstorno.NotaFiscalPropriaGerada.Numero,
                                                                                                                  () => vendaEstorno.NotaFiscalPropriaGerada.Serie,
                                                                                                                  () => vendaEstorno.NotaFiscalPropriaGerada.Empresa.Id,
                                                                                                                  () => vendaEstorno.Venda.Id,
                                                                                                                  () => vendaEstorno.Venda.Empresa.Id,
                                                                                                                  () => vendaEstorno.Venda.Estado,

                                                                                                                  () => vendaEstorno.Venda.Operacao.Id,
                                                                                                                  () => vendaEstorno.Venda.Operacao.Empresa.Id,
                                                                                                                  () => vendaEstorno.Venda.Atendimento.Vendedor.Id,

                                                                                                                  () => vendaEstorno.Venda.Atendimento.Id,
                                                                                                                  () => vendaEstorno.Venda.Atendimento.Empresa.Id,
                                                                                                                  () => vendaEstorno.Venda.Atendimento.Cliente.Id,
                                                                                                                  () => vendaEstorno.Venda.Atendimento.Cliente.Pessoa.NomeRazao,
                                                                                                                  () => vendaEstorno.Venda.Atendimento.ValorTotalLiquido,

                                                                                                                  () => vendaEstorno.Venda.NotaFiscalPropria.Modelo.Id,
                                                                                                                  () => vendaEstorno.Venda.NotaFiscalPropria.Numero,
                                                                                                                  () => vendaEstorno.Venda.NotaFiscalPropria.Serie,
                                                                                                                  () => vendaEstorno.Venda.NotaFiscalPropria.Empresa.Id),
DetachedCriteria.New(() => vendaEstorno.Operacao.Id == vendaEstornoVO.Operacao.Id,
                     () => vendaEstorno.Operacao.Empresa.Id == vendaEstornoVO.Operacao.Empresa.Id));


                // Counts ECF sale records tied to this sale in the same company. Only a count of
                // exactly one adds the " - Venda ECF" suffix to the sale label; a count of 0 or 2
                // both leave the label as plain "Venda - " plus the id.
                VendaEcfVO vendaEcf = new VendaEcfVO();
                int countVendaECF = EntityUtils.GetCountValue(vendaEcf, DetachedCriteria.New(() => vendaEcf.Venda.Id == vendaEstorno.Venda.Id,
                                                                                             () => vendaEcf.Empresa.Id == vendaEstorno.Venda.Empresa.Id));


                // Page entry looked up by its application-relative path in the repository; its Url
                // becomes the base address of the sale node's link.
                var paginaBalcao = Repository.Paginas["~/Operacoes/Atendimento/FrmAtendimentoBalcao.aspx"];

                // The sale label is a concatenation of 14pt bold fragments. "{0}{1}{2}{3}" inserts
                // no separators, so the " - Cliente: ", " - " and ", " separators are written
                // inside the printed strings themselves.
                String textVenda = new CustomTextRenderer() { FontSize = 14, FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold }.Print(countVendaECF == 1 ? "Venda - " + vendaEstorno.Venda.Id.FormatInteger() + " - Venda ECF" : "Venda - " + vendaEstorno.Venda.Id.FormatInteger());
                // Fragments in order: the client id, the client name followed by a comma, the sale
                // state rendered by VendaBusiness.GetSituacao at size 14, and "Valor: " with the
                // net total through a DoubleRenderer.
                textVenda += String.Format("{0}{1}{2}{3}", new CustomTextRenderer() { FontSize = 14, FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold }.Print(" - Cliente: " + vendaEstorno.Venda.Atendimento.Cliente.Id.ToString() + " - "),
                                                           new CustomTextRenderer() { FontSize = 14, FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold }.Print(vendaEstorno.Venda.Atendimento.Cliente.Pessoa.NomeRazao + ", "),
                                                           VendaBusiness.GetSituacao(vendaEstorno.Venda.Estado, 14),

                                                           new CustomTextRenderer() { FontSize = 14, FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold, TextRenderer = new PelnoDex.Web.UI.Rendering.DoubleRenderer(null) }.Print("Valor: " + vendaEstorno.Venda.Atendimento.ValorTotalLiquido.ToString()));

                TreeNode nodeVenda = new TreeNode();
                nodeVenda.Text = textVenda;
                nodeVenda.NodeID = "Venda";
                nodeVenda.Expanded = true;
                // Opens the counter-service page in a tab whose id is "venda" plus the formatted
                // sale id. GridId and LblStatusId come out empty because null and "" format as
                // empty text, and OperacaoTipo is written as the enum's name. The seller and
                // service keys go in as plain primary key strings, without encryption.
                nodeVenda.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, "venda" + vendaEstorno.Venda.Id.FormatInteger(), "Venda - " + vendaEstorno.Venda.Id.FormatInteger(), Page, string.Format("{0}?TabId={1}&GridId={2}&VendedorKeys={3}&AtendimentoKeys={4}&LblStatusId={5}&OperacaoTipo={6}",
                                                                                paginaBalcao.Url, TabId, null, vendaEstorno.Venda.Atendimento.Vendedor.PrimaryKey, vendaEstorno.Venda.Atendimento.PrimaryKey, "", OperacaoTipoEnum.Detalhar), true);
                nodeOrigem.Nodes.Add(nodeVenda);

                // Movements of the sale's own operation, grouped by a type label. Each key becomes
                // a bold group node under the sale, and each detail in its list becomes a
                // clickable leaf inside that group.
                Dictionary<string, List<DetalheMovimentacao>> dictTipo = ContasReceberRecebimentoBusiness.GetMovimentacaoDetalhes(vendaEstorno.Venda.Operacao);

                foreach (KeyValuePair<string, List<DetalheMovimentacao>> keyValuePairTipo in dictTipo)
                {
                    TreeNode nodeTipo = new TreeNode();
                    nodeTipo.Text = new CustomTextRenderer() { FontSize = 14, FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold, TextRenderer = new PelnoDex.Web.UI.Rendering.UnescapedTextRenderer() }.Print(keyValuePairTipo.Key);
                    // The group's label text is reused as its NodeID.
                    nodeTipo.NodeID = keyValuePairTipo.Key;
                    nodeTipo.Expanded = true;
                    nodeVenda.Nodes.Add(nodeTipo);

                    foreach (DetalheMovimentacao detalheMovimentacao in keyValuePairTipo.Value)
                    {
                        TreeNode nodeMovimentacao = new TreeNode();
                        // Leaf text is description, date as dd/MM/yyyy, colored value, then {4}
                        // followed by {3}. Placeholder {4} adds " - " only when Situacao is not
                        // empty, so an empty situation leaves no trailing dash. A value of -50
                        // prints red; 50 and 0 both print green, because the test is strictly less
                        // than zero.
                        nodeMovimentacao.Text = String.Format("{0} - {1:dd/MM/yyyy} - {2}{4}{3}", detalheMovimentacao.Descricao, detalheMovimentacao.DataEmissao, (detalheMovimentacao.Valor < 0 ? new CustomTextRenderer() { FontSize = 11, FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold, Color = System.Drawing.Color.Red, TextRenderer = new PelnoDex.Web.UI.Rendering.DoubleRenderer(null) }.Print(detalheMovimentacao.Valor) : new CustomTextRenderer() { FontSize = 11, FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold, Color = System.Drawing.Color.Green, TextRenderer = new PelnoDex.Web.UI.Rendering.DoubleRenderer(null) }.Print(detalheMovimentacao.Valor)), detalheMovimentacao.Situacao, (StringUtils.IsEmpty(detalheMovimentacao.Situacao) ? "" : " - "));
                        nodeMovimentacao.NodeID = detalheMovimentacao.PrimaryKey;
                        nodeTipo.Nodes.Add(nodeMovimentacao);
                        // The leaf's click script depends on the movement type; leaves whose type
                        // has no case in AdicionarClickEvent stay without a link.
                        AdicionarClickEvent(detalheMovimentacao, nodeMovimentacao);
                    }
                }
                // Invoice groups are added only when the loaded sale has an own invoice
                // (NotaFiscalPropria); otherwise this branch is skipped entirely.
                if (vendaEstorno.Venda.NotaFiscalPropria != null)
                {
                    Dictionary<string, List<DetalheNotaFiscalPropria>> dictNotaFiscal = NotaFiscalPropriaBusiness.GetNotaFiscalPropriaDetalhes(vendaEstorno.Venda);

                    foreach (KeyValuePair<string, List<DetalheNotaFiscalPropria>> keyValuePairTipo in dictNotaFiscal)
                    {
                        TreeNode nodeTipo = new TreeNode();
                        nodeTipo.Text = new CustomTextRenderer() { FontSize = 14, FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold, TextRenderer = new PelnoDex.Web.UI.Rendering.UnescapedTextRenderer() }.Print(keyValuePairTipo.Key);
                        nodeTipo.NodeID = keyValuePairTipo.Key;
                        nodeTipo.Expanded = true;
                        nodeVenda.Nodes.Add(nodeTipo);

                        foreach (DetalheNotaFiscalPropria nfp in keyValuePairTipo.Value)
                        {
                            TreeNode nodeMovimentacao = new TreeNode();
                            // Invoice leaves put the situation markup from GetSituacaoNota(11)
                            // directly before the colored value, with no separator between them;
                            // the coloring rule (red below zero, otherwise green) matches the
                            // movement leaves.
                            nodeMovimentacao.Text = String.Format("{0} - {1:dd/MM/yyyy} - {2}{3}", nfp.Descricao, nfp.DataEmissao, nfp.GetSituacaoNota(11), (nfp.Valor < 0 ? new CustomTextRenderer() { FontSize = 11, FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold, Color = System.Drawing.Color.Red, TextRenderer = new PelnoDex.Web.UI.Rendering.DoubleRenderer(null) }.Print(nfp.Valor) : new CustomTextRenderer() { FontSize = 11, FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold, Color = System.Drawing.Color.Green, TextRenderer = new PelnoDex.Web.UI.Rendering.DoubleRenderer(null) }.Print(nfp.Valor)));
                            nodeMovimentacao.NodeID = nfp.PrimaryKey;
                            nodeTipo.Nodes.Add(nodeMovimentacao);

                            var paginaNFP = Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao.aspx"];
                            // Opens the own-invoice page with an encrypted primary key and an
                            // encrypted OperacaoTipo, passing null as the tab id. The reversal's
                            // generated invoice below uses an "nfe_" prefixed id instead.
                            nodeMovimentacao.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Nota Fiscal Própria", Page, string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}",
                                                                                    paginaNFP.Url, EncryptUtils.Encrypt(nfp.PrimaryKey), EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Detalhar)))
                                                                                    , true);
                        }
                    }
                }

                // Reversal and return details for the sale. The null check covers a missing
                // result. The dictionary keys are never rendered: every detail from every group
                // goes straight under "Resultado".
                Dictionary<string, List<DetalheEstornoDevolucao>> dictTipoEstorno = VendaEstornoBusiness.GetEstornoDevolucaoDetalhes(vendaEstorno.Venda);
                if (dictTipoEstorno != null)
                {
                    foreach (KeyValuePair<string, List<DetalheEstornoDevolucao>> keyValuePairTipo in dictTipoEstorno)
                    {
                        foreach (DetalheEstornoDevolucao detalheEstorno in keyValuePairTipo.Value)
                        {
                            TreeNode nodeEstorno = new TreeNode();
                            // Reversal label: description, reversal date, situation from
                            // GetSituacaoEstorno(14), then the value. The value is always printed
                            // green, with no sign check as on the leaves.
                            nodeEstorno.Text = String.Format("{0} - {1} - {2}{3}", new CustomTextRenderer() { FontSize = 14, FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold, TextRenderer = new PelnoDex.Web.UI.Rendering.DoubleRenderer(null) }.Print(detalheEstorno.Descricao),
                                                                                   new CustomTextRenderer() { FontSize = 14, FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold, TextRenderer = new PelnoDex.Web.UI.Rendering.DoubleRenderer(null) }.Print(detalheEstorno.DataEstorno),
                                                                                   detalheEstorno.GetSituacaoEstorno(14),
                                                                                   new CustomTextRenderer() { FontSize = 14, FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold, Color = System.Drawing.Color.Green, TextRenderer = new PelnoDex.Web.UI.Rendering.DoubleRenderer(null) }.Print(detalheEstorno.Valor));

                            nodeEstorno.NodeID = detalheEstorno.PrimaryKey;
                            nodeEstorno.Expanded = true;

                            // When the reversal generated an invoice, its movements are fetched
                            // through that invoice's operation; otherwise they are fetched through
                            // the reversal's own operation.
                            OperacaoVO operacaoMovimentacao;
                            if (detalheEstorno.DetalheNotaFiscalPropriaGerada != null)
                                operacaoMovimentacao = detalheEstorno.DetalheNotaFiscalPropriaGerada.Operacao;
                            else
                                operacaoMovimentacao = detalheEstorno.Operacao;

                            // Same grouping and leaf layout as the sale's movements above, but
                            // attached under the reversal node instead of the sale node.
                            Dictionary<string, List<DetalheMovimentacao>> dictTipoMovimentacao = ContasReceberRecebimentoBusiness.GetMovimentacaoDetalhes(operacaoMovimentacao);
                            foreach (KeyValuePair<string, List<DetalheMovimentacao>> keyValuePairMovimentacao in dictTipoMovimentacao)
                            {
                                TreeNode nodeTipo = new TreeNode();
                                nodeTipo.Text = new CustomTextRenderer() { FontSize = 14, FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold, TextRenderer = new PelnoDex.Web.UI.Rendering.UnescapedTextRenderer() }.Print(keyValuePairMovimentacao.Key);
                                nodeTipo.NodeID = keyValuePairMovimentacao.Key;
                                nodeTipo.Expanded = true;
                                nodeEstorno.Nodes.Add(nodeTipo);

                                foreach (DetalheMovimentacao detalheMovimentacao in keyValuePairMovimentacao.Value)
                                {
                                    TreeNode nodeMovimentacao = new TreeNode();
                                    // Identical format and coloring rule as the sale movement
                                    // leaves: " - " before the situation only when the situation
                                    // is present, and red only for values below zero.
                                    nodeMovimentacao.Text = String.Format("{0} - {1:dd/MM/yyyy} - {2}{4}{3}", detalheMovimentacao.Descricao, detalheMovimentacao.DataEmissao, (detalheMovimentacao.Valor < 0 ? new CustomTextRenderer() { FontSize = 11, FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold, Color = System.Drawing.Color.Red, TextRenderer = new PelnoDex.Web.UI.Rendering.DoubleRenderer(null) }.Print(detalheMovimentacao.Valor) : new CustomTextRenderer() { FontSize = 11, FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold, Color = System.Drawing.Color.Green, TextRenderer = new PelnoDex.Web.UI.Rendering.DoubleRenderer(null) }.Print(detalheMovimentacao.Valor)), detalheMovimentacao.Situacao, (StringUtils.IsEmpty(detalheMovimentacao.Situacao) ? "" : " - "));
                                    nodeMovimentacao.NodeID = detalheMovimentacao.PrimaryKey;
                                    nodeTipo.Nodes.Add(nodeMovimentacao);
                                    AdicionarClickEvent(detalheMovimentacao, nodeMovimentacao);
                                }
                            }


                            // A generated invoice is shown as a single leaf inside a "Nota Fiscal
                            // Própria" group. The group's NodeID carries the "nfp_" prefix, so it
                            // differs from the leaf, whose NodeID is the bare invoice key.
                            if (detalheEstorno.DetalheNotaFiscalPropriaGerada != null)
                            {
                                TreeNode nodeMovimentacao = new TreeNode();
                                // The emission date here is placed without a dd/MM/yyyy format,
                                // and the situation is again followed directly by the value with
                                // no separator.
                                nodeMovimentacao.Text = String.Format("{0} - {1} - {2}{3}", detalheEstorno.DetalheNotaFiscalPropriaGerada.Descricao, detalheEstorno.DetalheNotaFiscalPropriaGerada.DataEmissao, detalheEstorno.DetalheNotaFiscalPropriaGerada.GetSituacaoNota(11), (detalheEstorno.DetalheNotaFiscalPropriaGerada.Valor < 0 ? new CustomTextRenderer() { FontSize = 11, FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold, Color = System.Drawing.Color.Red, TextRenderer = new PelnoDex.Web.UI.Rendering.DoubleRenderer(null) }.Print(detalheEstorno.DetalheNotaFiscalPropriaGerada.Valor) : new CustomTextRenderer() { FontSize = 11, FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold, Color = System.Drawing.Color.Green, TextRenderer = new PelnoDex.Web.UI.Rendering.DoubleRenderer(null) }.Print(detalheEstorno.DetalheNotaFiscalPropriaGerada.Valor)));
                                nodeMovimentacao.NodeID = detalheEstorno.DetalheNotaFiscalPropriaGerada.PrimaryKey;

                                TreeNode nodeNFP = new TreeNode();
                                nodeNFP.Text = new CustomTextRenderer() { FontSize = 14, FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold, TextRenderer = new PelnoDex.Web.UI.Rendering.UnescapedTextRenderer() }.Print("Nota Fiscal Própria");
                                nodeNFP.NodeID = "nfp_" + detalheEstorno.DetalheNotaFiscalPropriaGerada.PrimaryKey;
                                nodeNFP.Expanded = true;
                                nodeNFP.Nodes.Add(nodeMovimentacao);
                                nodeEstorno.Expanded = true;
                                nodeEstorno.Nodes.Add(nodeNFP);

                                var paginaNFP = Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao.aspx"];
                                // The tab id is "nfe_" plus the invoice key with special
                                // characters and spaces removed by RemoveSpecialsAndSpace; the key
                                // and operation type in the URL are encrypted.
                                nodeMovimentacao.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, "nfe_" + StringUtils.RemoveSpecialsAndSpace(detalheEstorno.DetalheNotaFiscalPropriaGerada.PrimaryKey), "Nota Fiscal Própria", Page, string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}",
                                                                                    paginaNFP.Url, EncryptUtils.Encrypt(detalheEstorno.DetalheNotaFiscalPropriaGerada.PrimaryKey), EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Detalhar)))
                                                                                    , true);

                            }

                            // The reversal node is attached to "Resultado" only after its movement
                            // and invoice children have been added.
                            nodeResultado.Nodes.Add(nodeEstorno);


                            var paginaVendaEstorno = Repository.Paginas["~/Operacoes/Estorno/FrmVendaEstornoOperacao.aspx"];
                            // Clicking the reversal opens its operation page in a tab with id
                            // "vendaEstorno_" plus the cleaned key, sending the primary key and
                            // OperacaoTipo encrypted.
                            nodeEstorno.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, "vendaEstorno_" + StringUtils.RemoveSpecialsAndSpace(detalheEstorno.PrimaryKey), "Venda Estorno", Page, string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}",
                                                                                    paginaVendaEstorno.Url, EncryptUtils.Encrypt(detalheEstorno.PrimaryKey), EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Detalhar)))
                                                                                    , true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the node's click script to open the detail page that matches the movement type.
        /// Registradora, Tesouraria, ContaBancaria and Credito resolve their page through
        /// Repository.Paginas and use its Url. Duplicata, Boleto, Cheque and Cartao put the
        /// application-relative path directly into the URL. Every case builds the same query shape:
        /// TabId, an empty GridId, the raw EntityPrimaryKey and Operacao set to the enum name. A
        /// type with no case leaves the handler unset.
        /// </summary>
        private void AdicionarClickEvent(DetalheMovimentacao detalheMovimentacao, TreeNode treeNodeMovimentacao)
        {
            switch (detalheMovimentacao.Tipo)
            {
                case Business.Enums.TipoMovimentacaoFinanceiraEnum.Registradora:
                    // Unlike the sale and invoice links, which send OperacaoTipo, the movement
                    // pages receive the mode in a parameter named Operacao, and the key is sent
                    // unencrypted.
                    var paginaMovimentacaoRegistradora = Repository.Paginas["~/Operacoes/Financeiro/Registradora/FrmDetalharMovimentacao.aspx"];
                    treeNodeMovimentacao.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar", Page, string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                                                                paginaMovimentacaoRegistradora.Url, TabId, null, detalheMovimentacao.PrimaryKey, OperacaoTipoEnum.Detalhar)
                                                                                , true);
                    break;

                case Business.Enums.TipoMovimentacaoFinanceiraEnum.Tesouraria:
                    var paginaMovimentacaoTesouraria = Repository.Paginas["~/Operacoes/Financeiro/Tesouraria/FrmDetalharMovimentacao.aspx"];
                    treeNodeMovimentacao.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar", Page, string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                                                                paginaMovimentacaoTesouraria.Url, TabId, null, detalheMovimentacao.PrimaryKey, OperacaoTipoEnum.Detalhar)
                                                                                , true);
                    break;

                case Business.Enums.TipoMovimentacaoFinanceiraEnum.ContaBancaria:
                    var paginaMovimentacaoContaBancaria = Repository.Paginas["~/Operacoes/Financeiro/ContaBancaria/FrmDetalharMovimentacao.aspx"];
                    treeNodeMovimentacao.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar", Page, string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                                                                paginaMovimentacaoContaBancaria.Url, TabId, null, detalheMovimentacao.PrimaryKey, OperacaoTipoEnum.Detalhar)
                                                                                , true);

                    break;

                case Business.Enums.TipoMovimentacaoFinanceiraEnum.Duplicata:
                    // Used as a plain string, so the "~/" path goes into the script unchanged
                    // instead of through a repository Url.
                    var paginaDuplicata = "~/Operacoes/Financeiro/ContasReceber/Duplicata/FrmDetalharDuplicatas.aspx";
                    treeNodeMovimentacao.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar Duplicata", Page, string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                                                                paginaDuplicata, TabId, null, detalheMovimentacao.PrimaryKey, OperacaoTipoEnum.Detalhar)
                                                                                , true);
                    break;

                case Business.Enums.TipoMovimentacaoFinanceiraEnum.Boleto:
                    var paginaBoleto = "~/Operacoes/Financeiro/ContasReceber/Boleto/FrmDetalharBoletos.aspx";
                    treeNodeMovimentacao.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar Boleto", Page, string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                                                                paginaBoleto, TabId, null, detalheMovimentacao.PrimaryKey, OperacaoTipoEnum.Detalhar)
                                                                                , true);
                    break;

                case Business.Enums.TipoMovimentacaoFinanceiraEnum.Cheque:
                    var paginaCheque = "~/Operacoes/Financeiro/ContasReceber/Cheque/FrmDetalharCheques.aspx";
                    treeNodeMovimentacao.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar Cheque", Page, string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                                                                paginaCheque, TabId, null, detalheMovimentacao.PrimaryKey, OperacaoTipoEnum.Detalhar)
                                                                                , true);
                    break;

                case Business.Enums.TipoMovimentacaoFinanceiraEnum.Cartao:
                    var paginaCartao = "~/Operacoes/Financeiro/ContasReceber/Cartao/FrmDetalharCartoes.aspx";
                    treeNodeMovimentacao.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar Cartão", Page, string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                                                                paginaCartao, TabId, null, detalheMovimentacao.PrimaryKey, OperacaoTipoEnum.Detalhar)
                                                                                , true);
                    break;
                // Credito resolves its page through the repository again, like the first three
                // cases, and titles the tab "Detalhar Crédito".
                case Business.Enums.TipoMovimentacaoFinanceiraEnum.Credito:
                    var paginaMovimentacaoCredito = Repository.Paginas["~/Operacoes/Financeiro/Credito/FrmDetalharMovimentacao.aspx"];
                    treeNodeMovimentacao.Listeners.Click.Handler = ControlUtils.ShowTabCadOperacaoScript(TabId, null, "Detalhar Crédito", Page, string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                                                                                paginaMovimentacaoCredito.Url, TabId, null, detalheMovimentacao.PrimaryKey, OperacaoTipoEnum.Detalhar)
                                                                                , true);
                    break;
            }
        }

        /// <summary>
        /// Hides the base Master property with a cast to WMGenericBase. A master page of any other
        /// type makes the cast throw InvalidCastException when the property is read.
        /// </summary>
        public new Gui.Master.Pages.WMGenericBase Master { get { return (Gui.Master.Pages.WMGenericBase)base.Master; } }
    }
}
