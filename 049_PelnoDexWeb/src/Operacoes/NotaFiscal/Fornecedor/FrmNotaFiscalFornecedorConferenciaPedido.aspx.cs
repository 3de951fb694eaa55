/*
 * Lets a user match the items of one supplier invoice against purchase orders and record how much
 * of each item was checked against which order. Page_Load wires the controls, and on first load it
 * fills a read-only invoice header from the encrypted key in the query string. That key then lives
 * in hidden fields, because page properties such as NotaFiscalFornecedor are rebuilt on each
 * request. Picking an invoice item opens a quantity window, and confirming it runs
 * VerificarLiberacoesProduto through the release control, which validates order, supplier,
 * packaging, quantities and price. Only when that control raises LiberacaoAceita does
 * ConfirmarProduto save the conference record in a transaction and reload both grids.
 */
using System;
using Ext.Net;


using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Enums.Compra;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Cadastro;

using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;

using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Domain.Contracts;
using PelnoDex.Liberacao.Model;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using Veltatec.Data;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor {
    public partial class FrmNotaFiscalFornecedorConferenciaPedido : WPGenerica {
        #region Propriedades

        public OperacaoTipoEnum OperacaoTipo {
            get;
            set;
        }

        protected TributacaoArgs TributacaoArgs {
            get;
            set;
        }

        /// <summary>
        /// Holds the invoice only for the current request. LoadNotaFiscal and both grid filter
        /// handlers reassign it, and ConfirmarProduto reads its Empresa.Id.
        /// </summary>
        protected NotaFiscalFornecedorVO NotaFiscalFornecedor {
            get;
            set;
        }

        /// <summary>
        /// Created in OnInit rather than declared in markup. It collects required releases during
        /// VerificarLiberacoesProduto and calls ConfirmarProduto through its LiberacaoAceita event.
        /// </summary>
        protected UcOperacaoLiberacao OperacaoLiberacaoControl {
            get;
            set;
        }

        #endregion

        #region Eventos

        #region FormLoad

        protected override void OnInit(EventArgs e) {
            base.OnInit(e);

            // Dynamically added controls must be recreated on every request. Adding it during Init
            // lets it load state and take part in postback event handling like the markup
            // controls.
            OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            pnlPrincipal.Controls.Add(OperacaoLiberacaoControl);
        }

        /// <summary>
        /// Runs on every request. It wires control events and data bindings, which are not kept
        /// between requests, and only on the first load does it fill the invoice and load the
        /// grids.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e) {
            base.Page_Load(sender, e);

            // This subscription is repeated on each load because handlers do not survive between
            // requests. Saving a conferred item happens only through this event.
            OperacaoLiberacaoControl.LiberacaoAceita += new Action(ConfirmarProduto);
            
            // The release control keeps its keys and grid prefilters in this page's hidden fields,
            // so they round-trip with the page.
            OperacaoLiberacaoControl.HiddenLiberacaoKey = this.hiddenLiberacaoKeys;
            OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = this.hiddenLiberacaoPreFilters;

            // The query-string key is stored as it arrives and is decrypted only where it is used,
            // as in the first-load branch below.
            if (Request.QueryString["PrimaryKey"] != null) {
                this.hiddenNotaPrimaryKey.StatelessValue = Request.QueryString["PrimaryKey"];
            }

            // Instance used only as the source of property expressions that bind the header fields
            // to invoice columns.
            NotaFiscalFornecedorVO entityInstance = new NotaFiscalFornecedorVO();

            this.txtPessoa.SetDataColumn(() => entityInstance.Pessoa);
            this.txtPessoa.DefaultTextControl = this.txtPessoaDescricao;
            this.txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            this.txtPessoa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtPessoa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtModelo.SetDataColumn(() => entityInstance.Modelo);
            this.txtModelo.DefaultTextControl = this.txtModeloDescricao;
            this.txtModelo.ConsultaUrl = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalModelo.aspx";
            this.txtModelo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtModelo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtSerie.SetDataColumn(() => entityInstance.Serie);
            this.txtNumero.SetDataColumn(() => entityInstance.Numero);

            // Both buttons close the enclosing window on the client. IsBlockScreen false keeps the
            // screen from being blocked during the click.
            this.btnConfirmar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
            this.btnConfirmar.IsBlockScreen = false;

            this.btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
            this.btnCancelar.IsBlockScreen = false;

            // The Conferir button and a double-click on an invoice item both lead to ConferirItem.
            this.btnConferirItem.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.btnConferirItem_Click);

            this.btnConfirmarProduto.DirectClick += new ComponentDirectEvent.DirectEventHandler(this.btnConfirmarProduto_Click);
            this.btnCancelarProduto.DirectClick += new ComponentDirectEvent.DirectEventHandler(this.btnCancelarProduto_Click);

            // After the quantity field, focus goes to the product confirm button.
            this.txtProdutoQuantidade.SetNextFocusComponent(btnConfirmarProduto);

            // PrepareGrid builds the columns and PrepareGridFilters adds the prefilters tied to
            // the current invoice. Both grids are set up this way.
            this.gridNotaItens.PrepareGrid += new ConsultaEventHandler(this.gridNotaItens_FrmLoad);
            this.gridNotaItens.HiddenPreFilters = this.gridNotaItensHiddenPreFilters;
            this.gridNotaItens.PrepareGridFilters += new Action(this.gridNotaItens_PrepareGridFilters);
            this.gridNotaItens.DirectEvents.DblClick.Event += new ComponentDirectEvent.DirectEventHandler(this.gridNotaItens_DblClick);

            this.gridItensConferidos.PrepareGrid += new ConsultaEventHandler(this.gridItensConferidos_FrmLoad);
            this.gridItensConferidos.HiddenPreFilters = this.gridItensConferidosHiddenPreFilters;
            this.gridItensConferidos.PrepareGridFilters += new Action(this.gridItensConferidos_PrepareGridFilters);

            // Loading the invoice and the first grid reload happen only on the initial request.
            // Later direct events reload the grids explicitly.
            if (!IsPostBack) {
                this.btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");

                // Without a key there is no invoice to check, so the product panel stays disabled.
                if (!this.hiddenNotaPrimaryKey.StatelessValue.FormatString().IsEmpty()) {
                    this.LoadNotaFiscal(this.hiddenNotaPrimaryKey.StatelessValue.FormatString().Decrypt());
                } else {
                    this.EnablePanels(false);
                }

                // Both grids have AutoLoad off, so they show data only after an explicit Reload.
                this.gridNotaItens.Reload();
                this.gridItensConferidos.Reload();
            }

        }

        /// <summary>
        /// Disables or enables the confirm button together with the Modelo, Serie and Numero
        /// fields. Pessoa is not touched here.
        /// </summary>
        public void BlockEdit(bool value) {
            this.btnConfirmar.Disabled = value;
            this.txtModelo.Disabled = value;
            this.txtSerie.Disabled = value;
            this.txtNumero.Disabled = value;
        }
        
        #endregion
        
        #region CRUD

        /// <summary>
        /// Reads only the listed invoice columns using the decrypted key. It then copies the key
        /// parts into hidden fields, so later requests can rebuild filters and checks without the
        /// query string.
        /// </summary>
        private void LoadNotaFiscal(string primaryKey) {
            NotaFiscalFornecedorVO notaFiscalFornecedor = new NotaFiscalFornecedorVO();
            this.NotaFiscalFornecedor = notaFiscalFornecedor.FillEntity(primaryKey, ExpressionList.New(
                                                                                                            () => notaFiscalFornecedor.Numero,
                                                                                                            () => notaFiscalFornecedor.Serie,
                                                                                                            () => notaFiscalFornecedor.Modelo.Id,
                                                                                                            () => notaFiscalFornecedor.Modelo.Descricao,
                                                                                                            () => notaFiscalFornecedor.Pessoa.Id,
                                                                                                            () => notaFiscalFornecedor.Pessoa.NomeRazao,
                                                                                                            () => notaFiscalFornecedor.Empresa.Id));

            // The key is re-encrypted before storage, matching the Decrypt calls that read it
            // back.
            this.hiddenNotaPrimaryKey.StatelessValue = NotaFiscalFornecedor.PrimaryKey.Encrypt();
            this.hiddenEmpresa.StatelessValue = NotaFiscalFornecedor.Empresa.Id;
            this.hiddenPessoa.StatelessValue = NotaFiscalFornecedor.Pessoa.Id;
            this.hiddenModelo.StatelessValue = NotaFiscalFornecedor.Modelo.Id;
            this.hiddenSerie.StatelessValue = NotaFiscalFornecedor.Serie;
            this.hiddenNumero.StatelessValue = NotaFiscalFornecedor.Numero;

            // SearchEntity fills each lookup field and its description control from the loaded
            // Pessoa and Modelo.
            this.txtPessoa.SearchEntity<PessoaVO>(NotaFiscalFornecedor.Pessoa);
            this.txtModelo.SearchEntity<NotaFiscalModeloVO>(NotaFiscalFornecedor.Modelo);
            this.txtSerie.SetTextValue(NotaFiscalFornecedor.Serie);
            this.txtNumero.SetTextValue(NotaFiscalFornecedor.Numero);

            // An invoice being checked keeps its header read-only.
            this.DisablePrimaryControls();
        }

        /// <summary>
        /// Locks the four header fields while enabling btnConfirmar. For the button, this is the
        /// reverse of BlockEdit(true).
        /// </summary>
        private void DisablePrimaryControls() {
            this.txtPessoa.Disabled = true;
            this.txtModelo.Disabled = true;
            this.txtSerie.Disabled = true;
            this.txtNumero.Disabled = true;
            this.btnConfirmar.Disabled = false;
        }

        /// <summary>
        /// true enables the product panel and false disables it.
        /// </summary>
        public void EnablePanels(bool value) {
            this.pnlProdutos.Disabled = !value;
        }

        #endregion

        #region Botões

        /// <summary>
        /// Clearing the window's fields means the next item starts only from what ConferirItem
        /// writes, not from the previous item's values.
        /// </summary>
        private void btnCancelarProduto_Click(object sender, DirectEventArgs e) {
            this.windowProduto.Hide();
            ControlUtils.LimpaTodosOsCamposNoContainer(this.windowProduto);
        }

        #region btnConferirItem

        private void btnConferirItem_Click(object sender, DirectEventArgs e) {
            this.ConferirItem();
        }

        #endregion

        #endregion

        #region Grids

        private void gridNotaItens_DblClick(object sender, DirectEventArgs e) {
            this.ConferirItem();
        }

        /// <summary>
        /// Reads the Id and quantities of the selected invoice item and prepares the quantity
        /// window for it. Any failure, including having no selection, is shown as a message box
        /// instead of propagating.
        /// </summary>
        private void ConferirItem() {
            try {
                NotaFiscalFornecedorConferenciaPedidoItemVW notaFiscalItemConferencia = new NotaFiscalFornecedorConferenciaPedidoItemVW();
                notaFiscalItemConferencia = this.gridNotaItens.GetSelectedEntity<NotaFiscalFornecedorConferenciaPedidoItemVW>(ExpressionList.New(
                                                                                                                                                    () => notaFiscalItemConferencia.Id,
                                                                                                                                                    () => notaFiscalItemConferencia.Quantidade,
                                                                                                                                                    () => notaFiscalItemConferencia.QuantidadeConferida));

                if (notaFiscalItemConferencia == null) {
                    throw new Exception("É necessário selecionar um item.");
                }

                // Fields are cleared first, so an order number typed for a previous item does not
                // carry over. The quantity is then prefilled with what is already conferred for
                // this item.
                ControlUtils.LimpaTodosOsCamposNoContainer(this.windowProduto);
                this.txtProdutoQuantidade.SetTextValue(notaFiscalItemConferencia.QuantidadeConferida);
                // The item key is kept in a hidden field because the confirm and release steps run
                // in later requests. Here it is stored unencrypted and read back through Value.
                this.hiddenNotaFiscalItem.StatelessValue = notaFiscalItemConferencia.PrimaryKey;

                this.windowProduto.Show();
            } catch (Exception ex) {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        #region Confirmar produto

        /// <summary>
        /// Validation is not run directly. It is handed to the release control, which clears
        /// earlier releases and then calls VerificarLiberacoesProduto through
        /// OnVerificarLiberacoes.
        /// </summary>
        private void btnConfirmarProduto_Click(object sender, DirectEventArgs e) {
            try {
                OperacaoLiberacaoControl.VerificarLiberacoes += new Action(this.VerificarLiberacoesProduto);
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            } catch (Exception ex) {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Each failed check selects the offending field where there is one and throws, and the
        /// exception message becomes the user's error text. When all checks pass, a release may
        /// still be added if the invoice price exceeds the order price.
        /// </summary>
        private void VerificarLiberacoesProduto() {
            if (this.txtPedido.Text.IsEmpty()) {
                this.txtPedido.SelectText();
                throw new Exception("É necessário inserir um pedido.");
            }

            // Reloads the invoice because the property is empty at the start of this request, and
            // the checks below need its Empresa and Pessoa.
            this.LoadNotaFiscal(this.hiddenNotaPrimaryKey.StatelessValue.FormatString().Decrypt());

            int pedidoId = this.txtPedido.GetIntegerValue();

            PedidoCompraVO pedidoCompra = new PedidoCompraVO();
            // The order is looked up by number within the invoice's company only, so an order
            // number from another company yields null.
            pedidoCompra = pedidoCompra.GetEntityByCriteria(ExpressionList.New(
                                                                                  () => pedidoCompra.Id,
                                                                                  () => pedidoCompra.Fornecedor.Pessoa.Id),
                                                                              DetachedCriteria.New(
                                                                                  () => pedidoCompra.Id == pedidoId,
                                                                                  () => pedidoCompra.Empresa.Id == this.NotaFiscalFornecedor.Empresa.Id));

            if (pedidoCompra == null) {
                this.txtPedido.SelectText();
                throw new Exception("Pedido inválido.");
            }

            // The order's supplier must be the same person who issued the invoice.
            if (pedidoCompra.Fornecedor.Pessoa.Id != this.NotaFiscalFornecedor.Pessoa.Id) {
                this.txtPedido.SelectText();
                throw new Exception("O pedido inserido não pertence ao mesmo emitente desta nota fiscal.");
            }

            NotaFiscalFornecedorConferenciaPedidoItemVW notaFiscalItemConferencia = new NotaFiscalFornecedorConferenciaPedidoItemVW();
            // Reads the invoice item again using the key stored by ConferirItem. This time it also
            // fetches the packaging, product and net unit price needed for the comparisons.
            notaFiscalItemConferencia = notaFiscalItemConferencia.GetEntityByCriteria(ExpressionList.New(
                                                                                                            () => notaFiscalItemConferencia.Id,
                                                                                                            () => notaFiscalItemConferencia.ProdutoEmbalagem.Id,
                                                                                                            () => notaFiscalItemConferencia.ProdutoEmbalagem.Produto.Descricao,
                                                                                                            () => notaFiscalItemConferencia.Quantidade,
                                                                                                            () => notaFiscalItemConferencia.QuantidadeConferida,
                                                                                                            () => notaFiscalItemConferencia.ValorUnitarioLiquido),
                                                                                     DetachedCriteria.NewFromKeys(notaFiscalItemConferencia, this.hiddenNotaFiscalItem.Value.FormatString()));

            PedidoCompraItemConferenciaVW pedidoItemConferencia = new PedidoCompraItemConferenciaVW();
            // Finds the order line with the same packaging as the invoice item, within the same
            // order and company.
            pedidoItemConferencia = pedidoItemConferencia.GetEntityByCriteria(ExpressionList.New(
                                                                                                   () => pedidoItemConferencia.ProdutoEmbalagem.Id,
                                                                                                   () => pedidoItemConferencia.Quantidade,
                                                                                                   () => pedidoItemConferencia.QuantidadeConferida,
                                                                                                   () => pedidoItemConferencia.ValorUnitarioLiquido),
                                                                             DetachedCriteria.New(
                                                                                   () => pedidoItemConferencia.PedidoCompra.Id == pedidoCompra.Id,
                                                                                   () => pedidoItemConferencia.PedidoCompra.Empresa.Id == pedidoCompra.Empresa.Id,
                                                                                   () => pedidoItemConferencia.ProdutoEmbalagem.Id == notaFiscalItemConferencia.ProdutoEmbalagem.Id));

            // No matching order line means the order does not contain this product packaging, so
            // the quantity and price checks cannot run.
            if (pedidoItemConferencia == null) {
                throw new Exception("Este pedido não possui o item selecionado na nota.");
            }

            // The quantity is read only after the order checks pass, so order errors are reported
            // first.
            decimal quantidadeProduto = this.txtProdutoQuantidade.GetDecimalValue(null);

            // The conferred amount for one invoice item cannot exceed that item's own quantity.
            // For example, 12 against an item of 10 fails.
            if (quantidadeProduto > notaFiscalItemConferencia.Quantidade) {
                this.txtProdutoQuantidade.SelectText();
                throw new Exception("Quantidade maior que a quantidade do item da nota fiscal.");
            }

            // The order line's total conferred amount must stay within its ordered quantity, and
            // the item's current conferred amount is subtracted before the new one is added.
            // Example: ordered 100, order conferred 60, item conferred 20. A new value of 30 gives
            // 60 - 20 + 30 = 70 and passes; a new value of 70 gives 110 and fails.
            if (pedidoItemConferencia.QuantidadeConferida - notaFiscalItemConferencia.QuantidadeConferida + quantidadeProduto> pedidoItemConferencia.Quantidade) {
                this.txtProdutoQuantidade.SelectText();
                throw new Exception("Quantidade maior que a quantidade registrada no pedido inserido para esta embalagem.");
            }

            // A higher invoice unit price is not rejected. Instead, a price release built from the
            // order, invoice, packaging and both prices is added to the release control. Equal or
            // lower prices add nothing.
            if (notaFiscalItemConferencia.ValorUnitarioLiquido > pedidoItemConferencia.ValorUnitarioLiquido) {
                this.OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.PrecoNotaMaiorPedido(pedidoCompra, notaFiscalItemConferencia.NotaFiscalFornecedor, notaFiscalItemConferencia.ProdutoEmbalagem, pedidoItemConferencia.ValorUnitarioLiquido, notaFiscalItemConferencia.ValorUnitarioLiquido));
            }
        }

        /// <summary>
        /// Runs when the release control accepts. It reads the order and invoice item again from
        /// the form and the hidden field, then inserts or updates one conference record inside a
        /// transaction. Errors are shown as a message box.
        /// </summary>
        private void ConfirmarProduto() {
            try {
                int pedidoId = this.txtPedido.GetIntegerValue();

                PedidoCompraVO pedidoCompra = new PedidoCompraVO();
                // Same lookup as in VerificarLiberacoesProduto, repeated here because this handler
                // rebuilds its data. It reads NotaFiscalFornecedor.Empresa.Id, so that property
                // must be set before this runs.
                pedidoCompra = pedidoCompra.GetEntityByCriteria(ExpressionList.New(
                                                                                      () => pedidoCompra.Id,
                                                                                      () => pedidoCompra.Fornecedor.Pessoa.Id),
                                                                                  DetachedCriteria.New(
                                                                                      () => pedidoCompra.Id == pedidoId,
                                                                                      () => pedidoCompra.Empresa.Id == this.NotaFiscalFornecedor.Empresa.Id));

                NotaFiscalFornecedorConferenciaPedidoItemVW notaFiscalItemConferencia = new NotaFiscalFornecedorConferenciaPedidoItemVW();
                notaFiscalItemConferencia = notaFiscalItemConferencia.GetEntityByCriteria(ExpressionList.New(
                                                                                                                () => notaFiscalItemConferencia.Id,
                                                                                                                () => notaFiscalItemConferencia.ProdutoEmbalagem.Id,
                                                                                                                () => notaFiscalItemConferencia.Quantidade,
                                                                                                                () => notaFiscalItemConferencia.QuantidadeConferida,
                                                                                                                () => notaFiscalItemConferencia.ValorUnitarioLiquido),
                                                                                            DetachedCriteria.NewFromKeys(notaFiscalItemConferencia, this.hiddenNotaFiscalItem.Value.FormatString()));

                decimal quantidadeProduto = this.txtProdutoQuantidade.GetDecimalValue(null);

                // One entity manager scopes both the lookup and the save, so both belong to the
                // same transaction.
                using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null)) {
                    try {
                        manager.BeginTransaction();

                        NotaFiscalFornecedorConferenciaPedidoItemVO itemConferencia = new NotaFiscalFornecedorConferenciaPedidoItemVO();
                        // Looks for an existing record for this order and this invoice item,
                        // matching the invoice by company, issuer, model, series and number. When
                        // none exists a new record is created, so confirming the same pair again
                        // updates its record instead of adding another.
                        itemConferencia = EntityUtils.GetEntityByCriteria(manager, itemConferencia, ExpressionList.New(
                                                                                                                () => itemConferencia.Id),
                                                                                                          DetachedCriteria.New(
                                                                                                                () => itemConferencia.PedidoCompra.Id == pedidoCompra.Id,
                                                                                                                () => itemConferencia.PedidoCompra.Empresa.Id == pedidoCompra.Empresa.Id,
                                                                                                                () => itemConferencia.NotaFiscalFornecedorItem.Id == notaFiscalItemConferencia.Id,
                                                                                                                () => itemConferencia.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id == notaFiscalItemConferencia.NotaFiscalFornecedor.Empresa.Id,
                                                                                                                () => itemConferencia.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id == notaFiscalItemConferencia.NotaFiscalFornecedor.Pessoa.Id,
                                                                                                                () => itemConferencia.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id == notaFiscalItemConferencia.NotaFiscalFornecedor.Modelo.Id,
                                                                                                                () => itemConferencia.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Serie == notaFiscalItemConferencia.NotaFiscalFornecedor.Serie,
                                                                                                                () => itemConferencia.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Numero == notaFiscalItemConferencia.NotaFiscalFornecedor.Numero))
                                            ?? new NotaFiscalFornecedorConferenciaPedidoItemVO();

                        UsuarioVO usuarioLogado = this.Page.GetUsuarioLogado();

                        // The view object is cast to the item entity to link the record to its
                        // invoice item.
                        itemConferencia.NotaFiscalFornecedorItem = (NotaFiscalFornecedorItemVO)notaFiscalItemConferencia;
                        itemConferencia.PedidoCompra = pedidoCompra;
                        // The quantity is overwritten with the typed value, not added to the
                        // previous one.
                        itemConferencia.Quantidade = quantidadeProduto;
                        // The logged-in user and the local server time record who confirmed the
                        // item and when.
                        itemConferencia.Usuario = usuarioLogado;
                        itemConferencia.DataHora = DateTime.Now;

                        manager.Save(itemConferencia);
                        manager.CommitTransaction();

                        // After the commit, the stored item key is cleared and both grids reload
                        // so the new conferred totals appear.
                        this.hiddenNotaFiscalItem.StatelessValue = null;
                        this.gridNotaItens.Reload();
                        this.gridItensConferidos.Reload();
                        this.windowProduto.Hide();
                    } catch {
                        manager.RollbackTransaction();
                        this.hiddenNotaFiscalItem.StatelessValue = null;
                        throw;
                    }
                }
            } catch (Exception ex) {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        #endregion

        #region Grid Notas Itens

        /// <summary>
        /// Restricts the invoice item grid to the current invoice by its five key parts, which are
        /// taken from the decrypted hidden key. Without a key no filter is added.
        /// </summary>
        private void gridNotaItens_PrepareGridFilters() {
            NotaFiscalFornecedorConferenciaPedidoItemVW entityInstance = new NotaFiscalFornecedorConferenciaPedidoItemVW();

            if (!this.hiddenNotaPrimaryKey.StatelessValue.FormatString().IsEmpty()) {
                this.NotaFiscalFornecedor = new NotaFiscalFornecedorVO();
                this.NotaFiscalFornecedor.SetPrimaryKey(this.hiddenNotaPrimaryKey.StatelessValue.FormatString().Decrypt());

                this.gridNotaItens.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Empresa.Id, this.NotaFiscalFornecedor.Empresa.Id, true);
                this.gridNotaItens.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Pessoa.Id, this.NotaFiscalFornecedor.Pessoa.Id, true);
                this.gridNotaItens.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Modelo.Id, this.NotaFiscalFornecedor.Modelo.Id, true);
                this.gridNotaItens.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Serie, this.NotaFiscalFornecedor.Serie, true);
                this.gridNotaItens.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Numero, this.NotaFiscalFornecedor.Numero, true);
            }
        }

        /// <summary>
        /// Sets up the invoice item columns: no footer, up to 10000 rows per page, ordered by item
        /// Id, and loaded only on an explicit Reload.
        /// </summary>
        private void gridNotaItens_FrmLoad(ConsultaEventArgs args) {
            NotaFiscalFornecedorConferenciaPedidoItemVW entityInstance = new NotaFiscalFornecedorConferenciaPedidoItemVW();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            // With AutoLoad off, the store stays empty until Page_Load or ConfirmarProduto calls
            // Reload.
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.SetPageLimit(10000);
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(
                                                    () => entityInstance.Id);

            // ForceFit off keeps the fixed column widths instead of stretching them to the panel.
            args.GridPanel.View.View.ForceFit = false;
            args.GridPanel.FooterToolBar.Visible = false;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData() { Sortable = true, Header = "Item", Fixed = true, Width = 52, Renderer = new IntegerRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Ean, new ColumnMetaData() { Sortable = true, Header = "Ean", Fixed = true, Width = 115, Renderer = new TextRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id, new ColumnMetaData() { Sortable = true, Header = "Embalagem", Fixed = true, Width = 95, Renderer = new IntegerRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Produto.Descricao, new ColumnMetaData() { Sortable = true, Header = "Descrição", Fixed = true, Width = 350, Renderer = new TextRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new ColumnMetaData() { Sortable = true, Header = "Qtde", Fixed = true, Width = 75, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Left }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.QuantidadeConferida, new ColumnMetaData() { Sortable = true, Header = "Qtd. Conf.", Fixed = true, Width = 85, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Left }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioLiquido, new ColumnMetaData() { Sortable = true, Header = "Preço", Fixed = true, Width = 95, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Left }, null);
        }

        #endregion

        #region Grid Itens Conferidos

        /// <summary>
        /// Filters only by order state Conferido and by the invoice issuer as supplier, not by this
        /// invoice. As a result, it lists conferred order lines of that supplier in general.
        /// </summary>
        private void gridItensConferidos_PrepareGridFilters() {
            PedidoCompraItemConferenciaVW entityInstance = new PedidoCompraItemConferenciaVW();

            if (!this.hiddenNotaPrimaryKey.StatelessValue.FormatString().IsEmpty()) {
                this.NotaFiscalFornecedor = new NotaFiscalFornecedorVO();
                this.NotaFiscalFornecedor.SetPrimaryKey(this.hiddenNotaPrimaryKey.StatelessValue.FormatString().Decrypt());

                this.gridItensConferidos.AddPreFilter(() => entityInstance.PedidoCompra.Estado == PedidoCompraEstadoEnum.Conferido);
                this.gridItensConferidos.AddPreFilter(() => entityInstance.PedidoCompra.Fornecedor.Pessoa.Id, this.NotaFiscalFornecedor.Pessoa.Id, true);
            }
        }

        /// <summary>
        /// Sets up the conferred-lines grid with no footer and no paging.
        /// </summary>
        private void gridItensConferidos_FrmLoad(ConsultaEventArgs args) {
            PedidoCompraItemConferenciaVW entityInstance = new PedidoCompraItemConferenciaVW();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            args.GridPanel.StorePrimary.AutoLoad = false;
            // Without pagination, all matching rows are loaded at once.
            args.GridPanel.HasPagination = false;
            
            args.GridPanel.FooterToolBar.Visible = false;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PedidoCompra.Id, new ColumnMetaData() { Sortable = true, Header = "Pedido", Fixed = true, Width = 70, Renderer = new IntegerRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id, new ColumnMetaData() { Sortable = true, Header = "Embalagem", Fixed = true, Width = 95, Renderer = new IntegerRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Ean, new ColumnMetaData() { Sortable = true, Header = "Ean", Fixed = true, Width = 115, Renderer = new IntegerRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Produto.Descricao, new ColumnMetaData() { Sortable = true, Header = "Descrição", Width = 100, Renderer = new IntegerRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.ProdutoUnidade.Sigla, new ColumnMetaData() { Sortable = true, Header = "UN", Fixed = true, Width = 45, Renderer = new IntegerRenderer() }, null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new ColumnMetaData() { Sortable = true, Header = "Qtd.", Fixed = true, Width = 75, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Right }, null);
            // This column binds to the whole row so its renderer can compare two fields.
            // ConditionalRenderer chooses between the red text renderer and DecimalFlexRenderer
            // using the predicate below.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance,
                                                   new ColumnMetaData()
                                                   {
                                                       Sortable = true, Header = "Qtd. Conf.", Fixed = true, Width = 85,
                                                       Renderer = new ConditionalRenderer(
                                                                   new DelegateTextRenderer()
                                                                   {
                                                                       Delegate = (x) =>
                                                                       {
                                                                           // The row arrives as object and is cast back to read
                                                                           // its conferred quantity as formatted text.
                                                                           PedidoCompraItemConferenciaVW pedidoCompraItemConferencia = (PedidoCompraItemConferenciaVW)x;
                                                                           return pedidoCompraItemConferencia.QuantidadeConferida.FormatDecimal();
                                                                       }, Color = System.Drawing.Color.Red
                                                                   },
                                                                   new DecimalFlexRenderer(),
                                                                   x =>
                                                                   {
                                                                       PedidoCompraItemConferenciaVW pedidoCompraItemConferencia = (PedidoCompraItemConferenciaVW)x;

                                                                       // True when less was conferred than ordered. For
                                                                       // example, 10 ordered and 7 conferred gives true,
                                                                       // while 10 and 10 gives false.
                                                                       if (pedidoCompraItemConferencia.Quantidade > pedidoCompraItemConferencia.QuantidadeConferida)
                                                                       {
                                                                           return true;
                                                                       }
                                                                       return false;
                                                                   })
                                                   }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioLiquido, new ColumnMetaData() { Sortable = true, Header = "Preço", Fixed = true, Width = 95, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Right }, null);

            // QuantidadeConferida has no column of its own, so it is fetched as an extra
            // expression for the renderers above to read.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.QuantidadeConferida);
        }

        /// <summary>
        /// Picks an icon class by comparing PrecoVenda with PrecoVendaAnterior: the green circle
        /// when higher, the red circle when lower, and the blue circle when equal. Each returned
        /// ImageRenderer shows no text because of EmptyRenderer.
        /// </summary>
        private PelnoDex.Web.UI.Rendering.Renderer StatusPrecoRenderer(NotaFiscalFornecedorFormacaoPrecoItemVO entityInstance) {
            if(entityInstance.PrecoVenda > entityInstance.PrecoVendaAnterior) {
                return new ImageRenderer() { ImageClass = "css-class-icon-GreenCircle", Renderer = new EmptyRenderer() };
            } else if(entityInstance.PrecoVenda < entityInstance.PrecoVendaAnterior) {
                return new ImageRenderer() { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() };
            }
            return new ImageRenderer() { ImageClass = "css-class-icon-BlueCircle", Renderer = new EmptyRenderer() };
        }

        #endregion

        #endregion

        /// <summary>
        /// Gives typed access to the page's master page. The cast throws if the master is of
        /// another type.
        /// </summary>
        public WMGenericBase Master {
            get { return (WMGenericBase)this.Page.Master; }
        }

        #endregion


    }
}
