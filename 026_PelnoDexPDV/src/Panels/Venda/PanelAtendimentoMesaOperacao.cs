/*
 * Shows and edits the service (atendimento) of one comanda: a touch-screen product search on the
 * left, and on the right a header with detail, location and consumer, the grid of ordered items
 * and a totals box. The owning PanelAtendimentoMesa calls one of the Carregar/ReCarregar entry
 * points, which store comanda, location, client and atendimento in shared fields through
 * CarregarPanelAtendimentoOperacao, refresh the header, and then let PopularGrid fetch the orders,
 * compute the totals and build grid rows. A product click goes through Inserir and
 * IncluirAtendimentoItem, and a row's cancel button goes through
 * GridPanelAtendimentoItem_CancelarClick. Both run in the background with the search box made
 * read-only, then reload the panel from the returned atendimento. Button visibility and consumer
 * identification are delegated back to the parent panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using PelnoDex.PDV.Config;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Gui.Panels.GridPanel;
using PelnoDex.PDV.Gui.UserControls.GridRow;
using PelnoDex.PDV.Forms.Venda;
using Veltatec.Base.Utils;
using Veltatec.Base;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Theme;
using Veltatec.Win.UI.Helpers;
using PelnoDex.PDV.Business;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Business.Cadastros.Atendimento;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Shared.Helpers;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Gui.UserControls;
using PelnoDex.PDV.Model;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Business.Operacoes.Atendimento;

namespace PelnoDex.PDV.Panels.Venda
{
    public partial class PanelAtendimentoMesaOperacao : PanelGenerico
    {
        #region Fields
        /// <summary>
        /// Client shown in the header; drives the consumer label and the asynchronous image load.
        /// </summary>
        private ClienteVO _cliente;
        /// <summary>
        /// Current comanda; every order inserted and every atendimento lookup is keyed on it.
        /// </summary>
        private ComandaVO _comanda;
        /// <summary>
        /// Chosen location; sent with new orders even before an atendimento exists.
        /// </summary>
        private LocalizacaoComandaVO _localizacao;
        /// <summary>
        /// Loaded atendimento, or null when only a comanda is open; ContemAtendimento and the
        /// header text depend on it.
        /// </summary>
        private AtendimentoTempVW _atendimento;
        /// <summary>
        /// Owning panel that receives button and consumer calls; only the constructor that takes a
        /// parent sets it.
        /// </summary>
        private readonly PanelAtendimentoMesa _parent;
        #endregion

        /// <summary>
        /// Operator from the global environment, used to tell whether an unsent order belongs to
        /// the local seller.
        /// </summary>
        [Browsable(false)]
        private OperadorVO Operador => AppConfig.Ambiente.Operador;

        /// <summary>
        /// Reads go through GetComanda, so the helper's null check on _comanda runs before the
        /// value is returned.
        /// </summary>
        [Browsable(false)]
        internal ComandaVO Comanda => GetComanda();

        [Browsable(false)]
        internal LocalizacaoComandaVO Localizacao => _localizacao;

        /// <summary>
        /// True only while an atendimento is loaded; passed to the parent to enable buttons.
        /// </summary>
        private bool ContemAtendimento => _atendimento != null;

        /// <summary>
        /// Requires both a loaded comanda and at least one row in the item grid.
        /// </summary>
        [Browsable(false)]
        internal bool ContemItens => _comanda != null && GridPanelAtendimentoItem.Count > 0;

        [Browsable(false)]
        internal UcGridPanelAtendimentoItem GridPanelAtendimentoItem => this.gridPanelAtendimentoItem;

        /// <summary>
        /// Product grid owned by the search panel; cleared together with the item grid by
        /// LimparAmbiente.
        /// </summary>
        [Browsable(false)]
        private UcGridPanelAtendimentoProduto GridPanelProdutos => pnlConsultaProdutoTochScreen.GridPanelProdutos;

        /// <summary>
        /// Search box of the product panel; it gets focus, is cleared, and is made read-only while
        /// background work runs.
        /// </summary>
        [Browsable(false)]
        internal Veltatec.Util.Lib.Windows.Controls.PTriggerBox TxtProdutoPesquisa => pnlConsultaProdutoTochScreen.TxtProdutoPesquisa;

        #region Constructors
        /// <summary>
        /// InitializeComponent must run first because InitComponent restyles the controls it
        /// creates.
        /// </summary>
        public PanelAtendimentoMesaOperacao()
        {
            InitializeComponent();
            InitComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so styling and wiring are already done when the
        /// parent is stored.
        /// </summary>
        public PanelAtendimentoMesaOperacao(PanelAtendimentoMesa parent) : this()
        {
            _parent = parent;
        }
        #endregion

        #region Implementations
        /// <summary>
        /// Applies fixed colors and fonts instead of the theme (isAplicarTema is false), blanks the
        /// header labels, wires the product click into Inserir, and ends with zeroed totals.
        /// </summary>
        private void InitComponent()
        {
            this.isAplicarTema = false;

            var backColor = Color.WhiteSmoke;
            var foreColor = Color.FromArgb(100, 100, 100);

            pnlDetalhe.BackColor = backColor;

            // Keeps the font family but sets the size to 14.25 points for the detail line.
            lblDetalhe.Font = new Font(lblDetalhe.Font.Name, 14.25f, FontStyle.Regular);
            lblDetalhe.Text = string.Empty;

            lblLocalizacao.Font = new Font(lblLocalizacao.Font, FontStyle.Bold);
            lblLocalizacao.ForeColor = foreColor;
            lblLocalizacao.Text = string.Empty;

            lblConsumidor.Font = new Font(lblConsumidor.Font, FontStyle.Bold);
            lblConsumidor.ForeColor = foreColor;
            lblConsumidor.Text = string.Empty;

            lblTotalItensInfo.ForeColor = foreColor;
            lblTotalItens.ForeColor = foreColor;
            lblTotalItens.Font = new Font(lblTotalItens.Font, FontStyle.Bold);

            lblTotalFaturamentosInfo.ForeColor = foreColor;
            lblTotalFaturamentos.ForeColor = foreColor;
            lblTotalFaturamentos.Font = new Font(lblTotalFaturamentos.Font, FontStyle.Bold);

            lblValorServicosInfo.ForeColor = foreColor;
            lblValorServicos.ForeColor = foreColor;
            lblValorServicos.Font = new Font(lblValorServicos.Font, FontStyle.Bold);

            lblTotalAtendimentoInfo.ForeColor = foreColor;
            lblTotalAtendimento.ForeColor = foreColor;
            lblTotalAtendimento.Font = new Font(lblTotalAtendimento.Font, FontStyle.Bold);

            pnlTotal.BackColor = backColor;
            pnlTotal.HeaderLabel.Font = new Font(pnlTotal.HeaderLabel.Font, FontStyle.Bold);
            pnlTotal.HeaderLabel.Visible = false;

            lblTotalLiquido.BackColor = backColor;
            lblTotalLiquido.ForeColor = Tema.FontFeaturedColor;
            // The helper sizes the net total font; the color comes from the theme's featured
            // color.
            FontSizeHelper.SetTotalFontSize(lblTotalLiquido, FontStyle.Bold);

            pnlAtendimentoMesaItem.BackColor = Color.Transparent;

            imgConsumidor.BackColor = Color.White;

            pnlConsultaProdutoTochScreen.Font = new Font(this.Font.Name, pnlConsultaProdutoTochScreen.Font.Size);
            pnlConsultaProdutoTochScreen.Padding = new Padding(0, 0, 0, 0);
            // Every product tile click in the search panel goes to this callback, which starts the
            // insert flow.
            pnlConsultaProdutoTochScreen.GridItemProdutoClick = PnlConsultaProdutoTochScreen_OnGridItemProdutoClick;
            pnlConsultaProdutoTochScreen.IsGourmet = true;
            // IsGourmet is set before LoadDefault, and the theme is applied after it.
            pnlConsultaProdutoTochScreen.LoadDefault();
            pnlConsultaProdutoTochScreen.AplicarTema(Tema.ColorTheme);

            // With every value at zero, each subtotal label pair is hidden, because MostrarTotais
            // shows a pair only when its value is above zero.
            MostrarTotaisZerados();
        }

        /// <summary>
        /// After the base load, applies the color theme to the container of the search box; nothing
        /// is done when the box has no parent.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            var control = TxtProdutoPesquisa.Parent;
            if (control == null)
            {
                return;
            }

            VeltatecColorThemeHelper.AplicarTema(control);
        }

        /// <summary>
        /// Passing null hides the picture box, because its visibility follows whether an image is
        /// present.
        /// </summary>
        private void LimparImagemDoConsumidor()
        {
            MostrarImagemDoConsumidor(null);
        }

        internal void MostrarImagemDoConsumidor(Image imagem)
        {
            MostrarImagemDoConsumidor(imagem, PictureBoxSizeMode.Zoom);
        }

        /// <summary>
        /// CenterImage borrows the detail panel's background so the picture blends into it; any
        /// other mode uses white. DoEvents repaints at once instead of waiting for the message
        /// loop.
        /// </summary>
        private void MostrarImagemDoConsumidor(Image imagem, PictureBoxSizeMode sizeMode)
        {
            var backColor = sizeMode == PictureBoxSizeMode.CenterImage ? pnlDetalhe.BackColor : Color.White;
            imgConsumidor.Visible = imagem != null;
            imgConsumidor.Image = imagem;
            imgConsumidor.SizeMode = sizeMode;
            imgConsumidor.BackColor = backColor;
            Application.DoEvents();
        }

        /// <summary>
        /// Resets all four shared fields, the header labels, the search text and both grids,
        /// leaving the panel ready for another comanda.
        /// </summary>
        internal void LimparAmbiente()
        {
            _comanda = null;
            _localizacao = null;
            _cliente = null;
            _atendimento = null;
            lblDetalhe.Text = string.Empty;
            lblLocalizacao.Text = string.Empty;
            lblConsumidor.Text = string.Empty;
            TxtProdutoPesquisa.Text = string.Empty;
            GridPanelProdutos.ClearItems();
            GridPanelAtendimentoItem.ClearItems();
        }

        /// <summary>
        /// Shared core of every load path. The fields are stored first because MostrarDetalhe,
        /// MostrarLocalizacao and MostrarConsumidor read them. The grid is emptied because
        /// PopularGrid only adds rows whose ItemId is not already present.
        /// </summary>
        private void CarregarPanelAtendimentoOperacao(ComandaVO comanda, LocalizacaoComandaVO localizacao, ClienteVO cliente, AtendimentoTempVW atendimento)
        {
            _comanda = comanda;
            _localizacao = localizacao;
            _cliente = cliente;
            _atendimento = atendimento;

            GridPanelAtendimentoItem.ClearItems();

            MostrarDetalhe();
            MostrarLocalizacao();
            MostrarConsumidor();

            MostrarBotoesOperacao();

            Application.DoEvents();
        }

        /// <summary>
        /// Path for a comanda without an atendimento: a location prompt may appear, totals are
        /// zeroed, order actions are hidden, and the parent may then identify the consumer.
        /// </summary>
        internal void CarregarPanelAtendimentoOperacaoComComanda(ComandaVO comanda, ClienteVO cliente)
        {
            AtendimentoMesaHelper.ChecarSeComandaEstaNula(comanda);
            var localizacao = SelecionarLocalizacaoSeNecessario();
            CarregarPanelAtendimentoOperacao(comanda, localizacao, cliente, null);

            EsconderDesabilitarAcoesPedido();
            MostrarTotaisZerados();
            HabilitarBotoesOperacao();

            IdentificarConsumidorPorComanda();
        }

        /// <summary>
        /// When no client is passed, the atendimento's own client is used. The atendimento is
        /// checked, its location is resolved (possibly prompting and persisting a new one), the
        /// grid is filled, and the consumer image is reloaded by force.
        /// </summary>
        internal void CarregarPanelAtendimentoOperacaoComAtendimento(AtendimentoTempVW atendimento, ClienteVO cliente)
        {
            cliente = cliente ?? ((AtendimentoTempVO)atendimento).Cliente;

            AtendimentoMesaHelper.ChecarSeAtendimentoEstaNulo(atendimento);
            // The check receives the atendimento together with its own Id value.
            AtendimentoMesaHelper.ChecarSeAtendimentoEstaValido(atendimento, ((AtendimentoTempVO)atendimento).Id.Value);

            var localizacao = SelecionarLocalizacaoSeNecessario((AtendimentoTempVO)atendimento);

            CarregarPanelAtendimentoOperacao(((AtendimentoTempVO)atendimento).Comanda, localizacao, cliente, atendimento);
            PopularGrid(atendimento);
            HabilitarBotoesOperacao();

            IdentificarConsumidorPorAtendimento();
            CarregarMostrarImagemDoConsumidor(true);
        }

        /// <summary>
        /// Null is ignored. Comanda, location and client are all taken from the atendimento itself,
        /// so this is the reload used after any server-side change.
        /// </summary>
        internal void ReCarregarPanelAtendimentoOperacao(AtendimentoTempVW atendimento)
        {
            if (atendimento == null)
                return;

            CarregarPanelAtendimentoOperacao(
                ((AtendimentoTempVO)atendimento).Comanda,
                ((AtendimentoTempVO)atendimento).LocalizacaoComanda,
                ((AtendimentoTempVO)atendimento).Cliente,
                atendimento);

            PopularGrid(atendimento);
            HabilitarBotoesOperacao();

            // Not forced, so an image already on screen is kept and only a missing one is fetched.
            CarregarMostrarImagemDoConsumidor();
        }

        /// <summary>
        /// Rebuilds the header from the current fields with no atendimento; since the core clears
        /// the grid and nothing repopulates it, the grid ends up empty.
        /// </summary>
        internal void ReCarregarPanelAtendimentoOperacao()
        {
            CarregarPanelAtendimentoOperacao(_comanda, _localizacao, _cliente, null);
        }

        /// <summary>
        /// The location is captured before calling the parent so it can be reapplied afterwards.
        /// After a comanda-only load _atendimento is null, so the follow-up does nothing unless the
        /// parent call loaded an atendimento.
        /// </summary>
        private void IdentificarConsumidorPorComanda()
        {
            var localizacaoTrocaPosterior = _localizacao;
            if (_comanda != null && _cliente != null)
            {
                _parent.IdentificarConsumidor(_comanda, _cliente);
            }
            AtualizarLocalizacaoSeNecessario(localizacaoTrocaPosterior);
        }

        private void IdentificarConsumidorPorAtendimento()
        {
            var localizacaoTrocaPosterior = _localizacao;
            // The parent is called only when the client's Id differs from the atendimento's stored
            // client. A stored client of null compares unequal to any Id, so it also triggers the
            // call.
            if (_atendimento != null && _cliente != null && ((AtendimentoTempVO)_atendimento).Cliente?.Id != _cliente.Id)
            {
                _parent.IdentificarConsumidor(_atendimento, _cliente);
            }
            AtualizarLocalizacaoSeNecessario(localizacaoTrocaPosterior);
        }

        /// <summary>
        /// Pushes the location to the server only when an atendimento exists, a location was given,
        /// and it differs (by !=) from the atendimento's current location.
        /// </summary>
        private void AtualizarLocalizacaoSeNecessario(LocalizacaoComandaVO localizacao)
        {
            if (_atendimento != null && localizacao != null && ((AtendimentoTempVO)_atendimento).LocalizacaoComanda != localizacao)
            {
                InformarLocalizacao(localizacao);
            }
        }

        /// <summary>
        /// Location is chosen only on the parent's comanda tab and when the business layer reports
        /// that location comandas exist.
        /// </summary>
        private bool PodeSelecionarLocalizacao()
        {
            return _parent.IsAbaComanda && ComandaBusiness.ContemLocalizacaoComanda();
        }

        /// <summary>
        /// Prompt with no preselected value; the user's choice or null is returned as is.
        /// </summary>
        private LocalizacaoComandaVO SelecionarLocalizacaoSeNecessario()
        {
            if (!PodeSelecionarLocalizacao())
                return null;

            return AtendimentoMesaHelper.GetLocalizacaoInputBox(null);
        }

        /// <summary>
        /// Order of checks: no atendimento gives null; an existing location is returned without
        /// prompting; a disallowed prompt gives null. Otherwise the user is prompted, and a new
        /// choice is persisted and confirmed.
        /// </summary>
        private LocalizacaoComandaVO SelecionarLocalizacaoSeNecessario(AtendimentoTempVO atendimento)
        {
            if (atendimento == null)
                return null;
            if (atendimento.LocalizacaoComanda != null)
                return atendimento.LocalizacaoComanda;
            if (!PodeSelecionarLocalizacao())
                return null;

            LocalizacaoComandaVO localizacao = AtendimentoMesaHelper.GetLocalizacaoInputBox(null);
            if (localizacao == null || atendimento.LocalizacaoComanda?.Id == localizacao.Id)
            {
                return null;
            }

            var temp = AtualizarLocalizacao(atendimento, localizacao);
            // The returned atendimento must carry the chosen location's Id; a null result or a
            // different Id is treated as a failure and raises an exception.
            if (temp?.LocalizacaoComanda?.Id != localizacao.Id)
            {
                throw new InvalidOperationException("Falha ao informar localização de comanda.");
            }

            return localizacao;
        }

        /// <summary>
        /// Focuses first, then does nothing when the location Id is unchanged. Without an
        /// atendimento the choice is only kept in the field for later orders; with one, it is saved
        /// on the server and the panel reloads from the returned atendimento.
        /// </summary>
        internal void InformarLocalizacao(LocalizacaoComandaVO localizacao)
        {
            Focus();

            if (_localizacao == null || _localizacao.Id != localizacao.Id)
            {
                var atendimento = GetAtendimento();

                if (atendimento == null)
                {
                    _localizacao = localizacao;
                }
                else
                {
                    var temp = AtualizarLocalizacao(atendimento, localizacao);
                    ReCarregarPanelAtendimentoOperacao(temp);
                }
            }
        }

        /// <summary>
        /// Runs the helper call through RunTask, which shows the given message while the work runs.
        /// </summary>
        private AtendimentoTempVW AtualizarLocalizacao(AtendimentoTempVO atendimento, LocalizacaoComandaVO localizacao)
        {
            return RunTask("Informando localização de comanda", () => AtendimentoMesaHelper.InformarLocalizacaoComandaNoSistemaGestor(atendimento, localizacao));
        }

        private void CarregarMostrarImagemDoConsumidor()
        {
            CarregarMostrarImagemDoConsumidor(false);
        }

        /// <summary>
        /// Forcing clears the current image first so the null-image check below passes and a fresh
        /// image is fetched. The fetch runs through TaskUtils, and its result is handed to
        /// MostrarImagemDoConsumidor.
        /// </summary>
        private void CarregarMostrarImagemDoConsumidor(bool isForcarCarregamento)
        {
            if (isForcarCarregamento)
            {
                LimparImagemDoConsumidor();
            }

            if (_cliente != null && imgConsumidor.Image == null)
            {
                TaskUtils.RunContinueWith(
                    () => ClienteHelper.GetClienteImagem(_cliente),
                    (result) => MostrarImagemDoConsumidor(result.Result)
                );
            }
        }

        private void MostrarBotoesOperacao()
        {
            _parent.MostrarBotoesOperacao();
        }

        /// <summary>
        /// The parent enables buttons from two flags: whether an atendimento is loaded and whether
        /// the grid has items.
        /// </summary>
        private void HabilitarBotoesOperacao()
        {
            _parent.HabilitarBotoesOperacao(ContemAtendimento, ContemItens);
        }

        /// <summary>
        /// True when the order's seller Id equals the operator's seller Id and the order has no
        /// send time. If both Ids are null they compare equal, so this also returns true.
        /// </summary>
        private bool ContemPedidoNaoEnviadoDoVendedorLocaPorItem(AtendimentoMesaPedidoTempVW item)
        {
            return Operador?.Vendedor?.Id == item.Vendedor?.Id && item.DataHoraEnvio == null;
        }

        /// <summary>
        /// Acts as a sticky OR: once the flag is true, later items are not evaluated.
        /// </summary>
        private void AnalisarPedidoNaoEnviadoDoVendedorLocal(AtendimentoMesaPedidoTempVW item, ref bool contemPedidoNaoEnviadoDoVendedorLocal)
        {
            if (!contemPedidoNaoEnviadoDoVendedorLocal)
            {
                contemPedidoNaoEnviadoDoVendedorLocal = ContemPedidoNaoEnviadoDoVendedorLocaPorItem(item);
            }
        }

        private void MostrarHabilitarAcoesPedido()
        {
            _parent.MostrarHabilitarAcoesPedido();
        }

        private void EsconderDesabilitarAcoesPedido()
        {
            _parent.EsconderDesabilitarAcoesPedido();
        }

        /// <summary>
        /// Background operations only make the search box read-only; the DesbloquearTela calls in
        /// the continuations undo it.
        /// </summary>
        private void BloquearTela()
        {
            TxtProdutoPesquisa.ReadOnly = true;
        }

        private void DesbloquearTela()
        {
            TxtProdutoPesquisa.ReadOnly = false;
        }

        /// <summary>
        /// Fetches the atendimento's orders, shows the totals, adds rows only for items not yet in
        /// the grid, and then shows or hides the order actions. With isEscondeGrid the grid is
        /// hidden during the rebuild, and the finally block shows it again even when an exception
        /// is thrown.
        /// </summary>
        private void PopularGrid(AtendimentoTempVW atendimento, bool isEscondeGrid = true)
        {
            bool contemPedidoNaoEnviadoDoVendedorLocal = false;
            try
            {
                if (isEscondeGrid)
                {
                    GridPanelAtendimentoItem.Visible = false;
                }

                var itens = AtendimentoGourmetBusiness.GetAtendimentoPedidos(atendimento);
                // The subtotal is the sum of PrecoTotalLiquido over the fetched orders. Payments
                // and item quantity come from the atendimento itself, and the business layer
                // combines subtotal, services and payments into the net total.
                var atendimentoValorTotal = itens.Sum(x => x.PrecoTotalLiquido);
                var servicosValorTotal = GetServicosValorTotal(atendimentoValorTotal, IsEntrega((AtendimentoTempVO)atendimento));
                var faturamentosValorTotal = atendimento.ValorTotalFaturamentos;
                var quantidadeTotalItens = atendimento.QuantidadeTotalItens;
                var valorTotalLiquido = AtendimentoGourmetBusiness.GetValorTotalLiquido(atendimentoValorTotal, servicosValorTotal, faturamentosValorTotal);

                // Totals are shown before rows are built, so they stay on screen even if a later
                // item raises an exception.
                MostrarTotais(atendimentoValorTotal, faturamentosValorTotal, valorTotalLiquido, servicosValorTotal, quantidadeTotalItens);

                for (int i = 0; i < itens.Count; i++)
                {
                    var item = itens[i];

                    // Rows are matched by ItemId, which lets an incremental refresh add only new
                    // orders. Existing rows are left as they are, and only count toward the
                    // pending-order flag.
                    var gridItens = GridPanelAtendimentoItem.Items.Where((c) => c.ItemId == item.Item).ToArray();
                    if(gridItens.Length > 0)
                    {
                        AnalisarPedidoNaoEnviadoDoVendedorLocal(item, ref contemPedidoNaoEnviadoDoVendedorLocal);
                    }
                    else
                    {
                        UcGridItemAtendimentoItem gridItem;
                        // An order without a product empties the grid and raises an exception. Its
                        // description is wrapped as " (X)" in the message, or left out when empty.
                        if (item.Produto == null)
                        {
                            var complemento = item.Descricao;
                            if (!string.IsNullOrEmpty(complemento))
                            {
                                complemento = " (" + complemento + ")";
                            }

                            GridPanelAtendimentoItem.ClearItems();
                            throw new InvalidOperationException(string.Format(
                                "Atendimento '{0}' contém produto{1} inválido no item {2}.{3}Favor efetuar recebimento de dados.",
                                atendimento.Id,
                                complemento,
                                item.Item,
                                NewLine(2)));
                        }
                        else
                        {
                            // ItemId uses .Value, so an order reaching this point must have an
                            // item number. Every new row gets a cancel button wired to the cancel
                            // handler.
                            gridItem = new UcGridItemAtendimentoItem
                            {
                                ItemId = item.Item.Value,
                                ProdutoId = item.Produto.Id,
                                ProdutoDescricao = item.Descricao,
                                VendedorNome = item.VendedorDescricao,
                                Quantidade = item.Quantidade,
                                PrecoUnitario = item.PrecoUnitarioBruto,
                                PrecoTotal = item.PrecoTotalLiquido,
                                DataHora = item.DataHora.ToDateTime(),
                                DataHoraEnvio = item.DataHoraEnvio,
                                IsMostrarCancelar = true
                            };
                            gridItem.CancelarClick += GridPanelAtendimentoItem_CancelarClick;
                        }

                        // Compared with true because HasAdicional may be null; both null and false
                        // skip the extras lookup.
                        if(item.HasAdicional == true)
                        {
                            // The extras lookup takes the atendimento Id converted to double and
                            // the item number.
                            var adicionais = AtendimentoGourmetBusiness.GetAtendimentoItensAdicionais((double)atendimento.Id.Value, item.Item.Value);
                            foreach (AtendimentoItemAdicionalMesaTempVO adicional in adicionais)
                            {
                                // Type 0 is listed as added, 1 as removed, and 2 as modified,
                                // shown as "Old -> New". Any other type id adds no line.
                                if (adicional.ProdutoAdicionalTipoId == 0) //Adicionado
                                {
                                    gridItem.AddAdicionalItem("Adicionado", adicional.ProdutoAdicionalDescricao, adicional.Quantidade, adicional.ValorTotal);
                                }
                                else if (adicional.ProdutoAdicionalTipoId == 1) //Removido
                                {
                                    gridItem.AddAdicionalItem("Removido", adicional.ProdutoAdicionalDescricao, adicional.Quantidade, adicional.ValorTotal);
                                }
                                else if (adicional.ProdutoAdicionalTipoId == 2) //Modificado
                                {
                                    string descricao = string.Format("{0} -> {1}", adicional.ProdutoAdicionalDescricao, adicional.ProdutoAdicionalModificadorDescricao);
                                    gridItem.AddAdicionalItem("Modificado", descricao, adicional.Quantidade, adicional.ValorTotal);
                                }
                            }
                        }

                        AnalisarPedidoNaoEnviadoDoVendedorLocal(item, ref contemPedidoNaoEnviadoDoVendedorLocal);
                        GridPanelAtendimentoItem.AddItem(gridItem);
                    }
                }

                // Order actions are shown only when at least one order is unsent and belongs to
                // the local seller.
                if (contemPedidoNaoEnviadoDoVendedorLocal)
                {
                    MostrarHabilitarAcoesPedido();
                }
                else
                {
                    EsconderDesabilitarAcoesPedido();
                }
            }
            finally
            {
                if (isEscondeGrid)
                {
                    GridPanelAtendimentoItem.Visible = true;
                }

            }
        }

        /// <summary>
        /// Blocks the search box and runs the cancellation in the background. The helper call
        /// itself is marshalled back to the UI thread through InvokeIfRequired, and the row control
        /// is passed to the helper.
        /// </summary>
        private void GridPanelAtendimentoItem_CancelarClick(object sender, EventArgs e)
        {
            try
            {
                var gridItemAtendimentoItem = (UcGridItemAtendimentoItem) sender;

                BloquearTela();
                this.RunTaskContinueWith("Cancelando Item", () =>
                {
                    return this.InvokeIfRequired((control) =>
                    {
                        return AtendimentoMesaHelper.CancelarAtendimentoItem(control, GetAtendimento(), gridItemAtendimentoItem);
                    });
                }, (tcs) =>
                {
                    // Unblocking and focusing run first, so the search box is released on every
                    // outcome: cancel, fault, null result or success.
                    try
                    {
                        DesbloquearTela();
                        Focus();

                        if (tcs.IsCanceled)
                            return;

                        if (tcs.IsFaulted)
                        {
                            AnalisarExcecao(tcs.Exception);
                            return;
                        }

                        var atendimento = tcs.Result;
                        // A null result counts as nothing done: no reload and no toast.
                        if (atendimento == null)
                        {
                            return;
                        }

                        // Success reloads the whole panel from the returned atendimento,
                        // rebuilding the grid without the cancelled item's old state.
                        ReCarregarPanelAtendimentoOperacao(atendimento);
                        ShowToastSucess("Item cancelado com sucesso.");
                    }
                    catch (Exception ex)
                    {
                        AnalisarExcecao(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                // Catches failures that happen before the background task starts, such as the cast
                // of sender.
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Each label pair is visible only when its value is above zero, so zero values hide their
        /// rows, while the net total label is always shown. Update forces the totals box to repaint
        /// on its own thread.
        /// </summary>
        private void MostrarTotais(decimal valorTotal, decimal faturamentoValorTotal, decimal valorTotalLiquido, decimal servicosValorTotal, decimal quantidadeTotalItens)
        {
            MostrarControle(lblTotalAtendimentoInfo, valorTotal > 0);
            MostrarControle(lblTotalAtendimento, valorTotal > 0);
            MostrarControle(lblTotalFaturamentosInfo, faturamentoValorTotal > 0);
            MostrarControle(lblTotalFaturamentos, faturamentoValorTotal > 0);
            MostrarControle(lblValorServicos, servicosValorTotal > 0);
            MostrarControle(lblValorServicosInfo, servicosValorTotal > 0);
            MostrarControle(lblTotalItensInfo, quantidadeTotalItens > 0);
            MostrarControle(lblTotalItens, quantidadeTotalItens > 0);

            AtribuirTexto(lblTotalLiquido, valorTotalLiquido.FormatDecimal());
            AtribuirTexto(lblTotalAtendimento, valorTotal.FormatDecimal());
            AtribuirTexto(lblTotalFaturamentos, faturamentoValorTotal.FormatDecimal());
            AtribuirTexto(lblValorServicos, servicosValorTotal.FormatDecimal());
            AtribuirTexto(lblTotalItens, quantidadeTotalItens.FormatDoubleOrLong(3));
            pnlTotalContent.InvokeIfRequired((c) => c.Update());
        }

        private void MostrarTotaisZerados()
        {
            MostrarTotais(0, 0, 0, 0, 0);
        }
        #endregion

        /// <summary>
        /// Builds the order arguments from the clicked product together with the current comanda
        /// and location.
        /// </summary>
        private void Inserir(double produtoId, Image imagem, ProdutoVW produto, decimal? quantidade)
        {
            var efetuaPedidoMesaBusinessArgsList = AtendimentoMesaHelper.GerarEfetuaPedidoGourmetArgs(produtoId, imagem, produto, quantidade, _comanda, _localizacao);
            IncluirAtendimentoItem(efetuaPedidoMesaBusinessArgsList);
        }

        /// <summary>
        /// Repaints and focuses, blocks the search box, and sends the order in the background. The
        /// continuation then either reloads the panel or adds only the new rows.
        /// </summary>
        private void IncluirAtendimentoItem(IList<EfetuaPedidoMesaBusinessArgs> efetuaPedidoMesaBusinessArgsList)
        {
            this.Update();
            Focus();

            BloquearTela();
            this.RunTaskContinueWith("Incluindo Item", () =>
            {
                // The waiter's comanda is printed only when both restaurant settings are on; the
                // settings are read when the task runs.
                var isImprimirComandaGarcom = AppConfig.Restaurante.IsImprimirComandaAtendimento && AppConfig.Restaurante.IsImpressaoComandaPeloGestor;
                var isEnviarPedidoAutomaticamente = AppConfig.Restaurante.IsEnviarPedidoAutomaticamenteAtendimento;
                return AtendimentoMesaHelper.EfetuarAtendimentoPedidoNoSistemaGestor(
                    efetuaPedidoMesaBusinessArgsList,
                    isImprimirComandaGarcom, isEnviarPedidoAutomaticamente
                );
            }, (tcs) =>
            {
                try
                {
                    DesbloquearTela();
                    Focus();


                    if (tcs.IsCanceled)
                    {
                        return;
                    }

                    if (tcs.IsFaulted)
                    {
                        AnalisarExcecao(tcs.Exception);
                        return;
                    }

                    var atendimento = tcs.Result;
                    if (atendimento == null)
                    {
                        return;
                    }


                    // An empty grid means this was the first order, so a full reload loads the
                    // atendimento into the fields. Otherwise only the new rows are added, without
                    // hiding the grid.
                    if (GridPanelAtendimentoItem.Count == 0)
                    {
                        ReCarregarPanelAtendimentoOperacao(atendimento);
                    }
                    else
                    {
                        PopularGrid(atendimento, false);
                    }

                }
                catch (Exception ex)
                {
                    AnalisarExcecao(ex);
                }
            });
        }

        /// <summary>
        /// Comanda is read on the calling thread, so its null check runs before the background
        /// refresh starts.
        /// </summary>
        internal AtendimentoTempVW GetAtendimentoAtualizado()
        {
            var comanda = Comanda;
            return RunTask("Atualizando atendimento", () => AtendimentoMesaHelper.ReceiveAndGetAtendimentoPorComanda(comanda));
        }

        /// <summary>
        /// Clears the grid and refreshes from the server. With no atendimento the panel falls back
        /// to a comanda-only view with zeroed totals; otherwise it does a full reload.
        /// </summary>
        internal void AtualizarReCarregarPanelAtendimentoOperacao()
        {
            this.Update();
            Focus();

            GridPanelAtendimentoItem.ClearItems();

            var atendimento = GetAtendimentoAtualizado();
            if (atendimento == null)
            {
                ReCarregarPanelAtendimentoOperacao();
                EsconderDesabilitarAcoesPedido();
                MostrarTotaisZerados();
                HabilitarBotoesOperacao();
            }
            else
            {
                ReCarregarPanelAtendimentoOperacao(atendimento);
            }
        }

        /// <summary>
        /// Exceptions raised by the insert call before its background task starts go to
        /// AnalisarExcecao instead of escaping the click.
        /// </summary>
        private void PnlConsultaProdutoTochScreen_OnGridItemProdutoClick(double produtoId, Image imagem, ProdutoVW produto, decimal? quantidade)
        {
            try
            {
                Inserir(produtoId, imagem, produto, quantidade);
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        #region Methods: Pais

        /// <summary>
        /// Draws a 2-pixel silver frame around the right-hand column.
        /// </summary>
        private void PnlAtendimentoMesaItem_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawRectangle(e.Graphics, Color.Silver, 2);
        }

        /// <summary>
        /// Draws a bottom line under the header panel.
        /// </summary>
        private void LblDetalheCupom_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawBottonLine(e.Graphics);
        }
        /// <summary>
        /// Draws a 2-pixel silver line under the item grid to separate it from the totals.
        /// </summary>
        private void PnlGridAtendimentoMesaItem_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawBottonLine(e.Graphics, Color.Silver, 2);
        }
        #endregion

        /// <summary>
        /// Goes through the Comanda property, so the null check applies before the lookup.
        /// </summary>
        internal AtendimentoTempVW GetAtendimento()
        {
            return GetAtendimento(Comanda);
        }

        private AtendimentoTempVW GetAtendimento(ComandaVO comanda)
        {
            return AtendimentoMesaHelper.GetAtendimentoPorComanda(comanda);
        }

        internal AtendimentoTempVW GetAtendimentoValido()
        {
            return AtendimentoMesaHelper.GetAtendimentoValido(Comanda);
        }

        /// <summary>
        /// Runs the helper's null check on _comanda, then returns the field.
        /// </summary>
        private ComandaVO GetComanda()
        {
            AtendimentoMesaHelper.ChecarSeComandaEstaNula(_comanda);
            return _comanda;
        }

        internal void CarregarGrupoOuEfetuarProdutoPesquisa()
        {
            pnlConsultaProdutoTochScreen.CarregarGrupoOuEfetuarProdutoPesquisa();
        }

        /// <summary>
        /// Builds the header line. For example, atendimento 15 on comanda 7 gives "Atendimento 15 -
        /// 7 (&amp;T)", a comanda-only load gives "7 (&amp;T)", and no comanda gives an empty line
        /// with the default cursor.
        /// </summary>
        private void MostrarDetalhe()
        {
            var sb = new StringBuilder();
            if (_comanda != null)
            {
                if (_atendimento != null)
                {
                    sb.AppendFormat("{0} {1} - {2}", GetAtendimentoInfo(_comanda), _atendimento.Id, _comanda.Id);
                }
                else
                {
                    sb.AppendFormat("{0}", _comanda.Id);
                }
            }

            Cursor cursor;
            // The length test comes first, so IsEntrega is not called when no comanda is loaded.
            // Delivery comandas get no suffix and no hand cursor, which matches the click handler
            // ignoring them.
            if (sb.Length > 0 && !IsEntrega(_comanda))
            {
                // In a WinForms label, the ampersand marks T as the mnemonic character.
                sb.Append(" (&T)");
                cursor = Cursors.Hand;
            }
            else
            {
                cursor = Cursors.Default;
            }

            AtribuirTexto(lblDetalhe, sb.ToString());
            lblDetalhe.Cursor = cursor;
        }

        private void MostrarLocalizacao()
        {
            lblLocalizacao.Text = _localizacao?.DefaultText ?? string.Empty;
        }

        /// <summary>
        /// A missing client, or the default consumer client, shows the placeholder text and also
        /// clears the image.
        /// </summary>
        private void MostrarConsumidor()
        {
            if (_cliente == null || _cliente.IsClienteConsumidor())
            {
                lblConsumidor.Text = "(Consumidor não identificado)";
                LimparImagemDoConsumidor();
            }
            else lblConsumidor.Text = _cliente.DefaultText;
        }

        /// <summary>
        /// Opens the comanda prompt with the current comanda passed in.
        /// </summary>
        internal ComandaVO SelecionarComanda()
        {
            return AtendimentoMesaHelper.GetComandaInputBox("Seleção de Comanda", _comanda);
        }

        /// <summary>
        /// Going through the Comanda property runs the null check first. Delivery comandas cannot
        /// be switched from here, and all failures go to AnalisarExcecao.
        /// </summary>
        private void LblDetalhe_Click(object sender, EventArgs e)
        {
            try
            {
                if (IsEntrega(this.Comanda))
                {
                    return;
                }

                _parent.SelecionarComanda();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private static void MostrarControle(Control control, bool b)
        {
            control.MostrarEsconderControle(b);
        }

        private static void AtribuirTexto(Control control, string texto)
        {
            control.AtribuirTexto(texto);
        }

        private static bool IsEntrega(AtendimentoTempVO atendimento)
        {
            return AtendimentoGourmetBusiness.IsEntrega(atendimento);
        }

        private static bool IsEntrega(ComandaVO comanda)
        {
            return AtendimentoGourmetBusiness.IsEntrega(comanda);
        }

        /// <summary>
        /// For a delivery comanda the header begins with "Delivery"; otherwise it begins with
        /// "Atendimento".
        /// </summary>
        private static string GetAtendimentoInfo(ComandaVO comanda)
        {
            return IsEntrega(comanda) ? "Delivery" : "Atendimento";
        }

        private static decimal GetServicosValorTotal(decimal atendimentoValorTotal, bool isEntrega)
        {
            return AtendimentoMesaHelper.GetServicosValorTotal(atendimentoValorTotal, isEntrega);
        }

        /// <summary>
        /// The refreshed comanda is assigned to _comanda inside the task and also returned.
        /// </summary>
        internal ComandaVO GetComandaAtualizada()
        {
            return RunTask("Atualizando comanda", () => _comanda = AtendimentoMesaHelper.ReceiveAndGetComanda(_comanda));
        }

        /// <summary>
        /// Single funnel for background work that passes this control and the message to
        /// BackgroundWorkerHelper.
        /// </summary>
        private T RunTask<T>(string msg, Func<T> function)
        {
            return BackgroundWorkerHelper.RunTask(this, msg, function, 0.01);
        }

        /// <summary>
        /// Hides the base Focus with new: a call through this type also moves focus into the search
        /// box, while a call through a Control reference runs only the base version.
        /// </summary>
        public new void Focus()
        {
            base.Focus();
            TxtProdutoPesquisa.Focus();
        }
    }
}
