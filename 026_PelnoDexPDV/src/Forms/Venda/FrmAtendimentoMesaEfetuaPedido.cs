/*
 * Records orders for a table's comanda (order slip): the operator picks a seller, then a comanda,
 * then products, and each product becomes an item sent through AtendimentoMesaHelper.
 * EfetuarPedido is the entry point and must set the panel, the quick-weighing flag and the meal
 * checkbox before the dialog opens. Selecting a comanda loads or creates its atendimento (service
 * session), shows its open order in the right-hand grid with totals, and turns on the order
 * buttons. Three modes share the same insertion path, Inserir: normal, quick weighing
 * (IsPesarRapido) and meal (IsRefeicao). In the last two a configured meal product stays loaded
 * and items are added by Enter, F12 or the include button. The fields localizacao and isLoaded,
 * together with the entities held by the three search boxes, carry state between handlers.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Win.UI.Args;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui;
using Veltatec.Win.UI.Gui.Controls;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using Veltatec.Win.UI.Helpers;
using PelnoDex.PDV.Business.Operacoes.Atendimento;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Forms.Consultas.Produto;
using PelnoDex.PDV.Forms.Consultas.Venda;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Gui.Panels.GridPanel;
using PelnoDex.PDV.Gui.UserControls.GridRow;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using PelnoDex.PDV.Panels.Venda;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Venda
{
    public partial class FrmAtendimentoMesaEfetuaPedido : FrmGenerico
    {
        /// <summary>
        /// Messages for the InvalidOperationException thrown by the ValidarX methods when the
        /// matching search box holds no entity; AnalisarExcecao in each handler's catch reports
        /// them.
        /// </summary>
        private const string VENDEDOR_OBRIGATORIO = "É necessário informar um vendedor.";
        private const string COMANDA_OBRIGATORIA = "É necessário informar uma comanda.";
        private const string PRODUTO_OBRIGATORIO = "É necessário informar um produto.";
        /// <summary>
        /// Key under which the meal checkbox state is kept in the form preferences. SetIsRefeicao
        /// reads it before the form is shown, and FormClosing writes it back.
        /// </summary>
        private const string REFEICAO_SECTION = "Refeicao";

        /// <summary>
        /// Built in InitComponent rather than in InitializeComponent. It goes into column 3 of
        /// pnlBotoes, which is the 100% column, and is docked right so that it sits just left of
        /// the Voltar button.
        /// </summary>
        private CheckBox chkRefeicao;
        /// <summary>
        /// Created on first use by GetPnlConsultaProdutoTochScreen. It is placed on the form only
        /// when the touch screen setting is on; OnLoad then swaps it in for the product search row.
        /// </summary>
        private UcPanelConsultaProdutoTochScreen pnlConsultaProdutoTochScreen;
        /// <summary>
        /// Backing field for PnlAcoes, created on first access. InitComponent already touches its
        /// buttons, so the panel exists from construction on.
        /// </summary>
        private PanelAtendimentoMesaAcoes pnlAtendimentoMesaAcoes;
        /// <summary>
        /// Location of the current atendimento. LimparTela resets it. MostrarAtendimentoInfo sets
        /// it from a loaded atendimento. InformarLocalizao sets it directly when no atendimento
        /// exists yet. Inserir sends its Id as LocalizacaoComandaId, so a location picked before
        /// the first item still reaches the new atendimento.
        /// </summary>
        private LocalizacaoComandaVO localizacao;
        /// <summary>
        /// Becomes true only at the end of a successful Shown handler. SetIsRefeicao changes the
        /// checkbox before the form is shown, and this flag keeps ChkRefeicao_CheckStateChanged
        /// from loading the meal product that early.
        /// </summary>
        private bool isLoaded;

        #region Construtores

        /// <summary>
        /// InitializeComponent must run first because InitComponent restyles and wires the controls
        /// it creates.
        /// </summary>
        public FrmAtendimentoMesaEfetuaPedido()
        {
            InitializeComponent();

            InitComponent();
        }

        #region IContainer

        private System.ComponentModel.IContainer components = null;

        #endregion

        #endregion

        #region Métodos Públicos

        /// <summary>
        /// The order of these calls matters. IsPesarRapido must be set before SetIsRefeicao,
        /// SetInstrucoes and MostrarEsconderControlesPesarRapido, because all three read it.
        /// PnlAtendimentoGourmet must be set before a comanda is chosen, because GetAtendimentoInfo
        /// uses it to build the consumer. The using block disposes the form once the modal dialog
        /// returns.
        /// </summary>
        public static void EfetuarPedido(PanelAtendimentoMesa pnlAtendimentoGourmet, bool isPesarRapido)
        {
            using (var frm = new FrmAtendimentoMesaEfetuaPedido())
            {
                frm.PnlAtendimentoGourmet = pnlAtendimentoGourmet;
                frm.IsPesarRapido = isPesarRapido;
                frm.SetIsRefeicao();
                frm.SetInstrucoes();
                frm.MostrarEsconderControlesPesarRapido();
                PdvControlUtils.SetSizeFromFrmMain(frm);
                frm.ShowDialog(Global.FrmMain);
            }
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Set only by EfetuarPedido. It stays fixed for the life of the form, and every mode check
        /// reads it.
        /// </summary>
        private bool IsPesarRapido
        { get; set; }
        /// <summary>
        /// Quick weighing overrides the checkbox. A checked box with IsPesarRapido true still gives
        /// false, and SetIsRefeicao also hides the box in that mode.
        /// </summary>
        private bool IsRefeicao => chkRefeicao.Checked && !IsPesarRapido;
        /// <summary>
        /// Nullable configuration value. The Shown handler closes the form when it is null and
        /// either quick weighing or meal mode is active.
        /// </summary>
        private double? ProdutoRefeicaoId => AppConfig.Restaurante.ProdutoRefeicaoId;
        private bool IsMostrarConsultaTouchScreenF9 => AppConfig.Restaurante.IsMostrarConsultaTouchScreenF9;
        private bool IsNaoMostrarQuantidadeAoEfetuarPedido => AppConfig.Restaurante.IsNaoMostrarQuantidadeAoEfetuarPedido;
        private bool IsRequerSenhaVendedorEfetuarPedido => AppConfig.Restaurante.IsRequerSenhaVendedorEfetuarPedido;
        /// <summary>
        /// Passed to the item-inclusion and send calls as IsGerarImpressoes. When it is true,
        /// EnviarAtendimentoPedidoNoSistemaGestor skips the local receipt print.
        /// </summary>
        private bool IsImpressaoComandaPeloGestor => AppConfig.Restaurante.IsImpressaoComandaPeloGestor;

        #endregion

        #region Campos Browsable False

        /// <summary>
        /// Used only by GetAtendimentoInfo, to build the identified consumer when a comanda has a
        /// linked client but no atendimento.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        private PanelAtendimentoMesa PnlAtendimentoGourmet
        { get; set; }

        /// <summary>
        /// Each access goes through GetPanelAtendimentoMesaAcoes, so every button property below
        /// refers to one shared actions panel.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        private PanelAtendimentoMesaAcoes PnlAcoes => GetPanelAtendimentoMesaAcoes();

        [System.ComponentModel.Browsable(false)]
        private UcPanelConsultaProdutoTochScreen PnlConsultaProdutoTochScreen => GetPnlConsultaProdutoTochScreen();

        /// <summary>
        /// The button properties from BtnEncerrar through BtnAutoAtendimento are only hidden in
        /// InitComponent. The last four get click handlers there and are enabled or disabled by
        /// HabilitarDesabilitarBotoes.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        private Button BtnEncerrar => PnlAcoes.BtnEncerrar;

        [System.ComponentModel.Browsable(false)]
        private Button BtnCancelar => PnlAcoes.BtnCancelar;

        [System.ComponentModel.Browsable(false)]
        private Button BtnConsumidor => PnlAcoes.BtnConsumidor;

        [System.ComponentModel.Browsable(false)]
        private Button BtnEfetuarPedido => PnlAcoes.BtnEfetuarPedido;

        [System.ComponentModel.Browsable(false)]
        private Button BtnEfetuarPedidoPesoRapido => PnlAcoes.BtnEfetuarPedidoPesoRapido;

        [System.ComponentModel.Browsable(false)]
        private Button BtnEfetuarPagamento => PnlAcoes.BtnEfetuarPagamento;

        [System.ComponentModel.Browsable(false)]
        private Button BtnBloquearComanda => PnlAcoes.BtnBloquearComanda;

        [System.ComponentModel.Browsable(false)]
        private Button BtnAlterarComanda => PnlAcoes.BtnAlterarComanda;

        [System.ComponentModel.Browsable(false)]
        private Button BtnConsultar => PnlAcoes.BtnConsultar;

        [System.ComponentModel.Browsable(false)]
        private Button BtnEfetuarTransferencia => PnlAcoes.BtnEfetuarTransferencia;

        [System.ComponentModel.Browsable(false)]
        private Button BtnImprimirControleEntrega => PnlAcoes.BtnImprimirControleEntrega;

        [System.ComponentModel.Browsable(false)]
        private Button BtnAutoAtendimento => PnlAcoes.BtnAutoAtendimento;

        /// <summary>
        /// Its Enabled state also gates the F9 shortcut in the KeyDown handler.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        private Button BtnInformarLocalizacao => PnlAcoes.BtnInformarLocalizacao;

        /// <summary>
        /// Its Enabled state also gates the F7 shortcut in the KeyDown handler.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        private Button BtnImprimir => PnlAcoes.BtnImprimir;

        /// <summary>
        /// Its Enabled state also gates the Alt+D shortcut in the KeyDown handler.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        private Button BtnInformarCompradorDescricao => PnlAcoes.BtnInformarCompradorDescricao;

        [System.ComponentModel.Browsable(false)]
        private Button BtnInformarObservacao => PnlAcoes.BtnInformarObservacao;

        #endregion

        #region Propriedades Super Globais

        /// <summary>
        /// Read from configuration on every access. It serves as the product search prefilter, in
        /// the id/EAN search, in kit component lookups and as TabelaPrecoId on every item sent.
        /// </summary>
        private double TabelaPrecoId => AppConfig.Ambiente.TabelaPreco.Id;

        #endregion

        #region Métodos Privados

        #region InitComponents

        /// <summary>
        /// Runs once from the constructor. It styles the controls, wires the three search boxes and
        /// the buttons, creates the meal checkbox, and ends with every order button hidden and zero
        /// totals.
        /// </summary>
        private void InitComponent()
        {
            this.SetContentFontSize();

            this.BackColor = Tema.ContentBorderColor;
            pnlLayout.BackColor = Color.White;
            imgConsumidor.BackColor = Color.White;

            pnlLayoutTopo.SetLargeFontSize();
            pnlLayoutProduto.SetLargeFontSize();

            var pnlDetalheBackColor = Color.WhiteSmoke;
            var fontColor = Color.FromArgb(100, 100, 100);

            lblInstrucoes.SetLargeFontSize(FontStyle.Bold);
            lblInstrucoes.BackColor = MessageExtraExtraHelper.GetExtraBackColor(Forms.Seguranca.MessageExtraIcon.Info);
            lblInstrucoes.ForeColor = Tema.MainColor;

            pnlDetalhe.BackColor = pnlDetalheBackColor;
            lblDetalhe.Font = new Font(lblDetalhe.Font.Name, 14.25f);

            lblLocalizacao.Font = new Font(lblConsumidor.Font, FontStyle.Bold);
            lblLocalizacao.ForeColor = fontColor;
            lblConsumidor.Font = new Font(lblConsumidor.Font, FontStyle.Bold);
            lblConsumidor.ForeColor = fontColor;

            lblTotalItensInfo.ForeColor = fontColor;
            lblTotalItens.ForeColor = fontColor;
            lblTotalItens.Font = new Font(lblTotalItens.Font, FontStyle.Bold);

            lblTotalFaturamentosInfo.ForeColor = fontColor;
            lblTotalFaturamentos.ForeColor = fontColor;
            lblTotalFaturamentos.Font = new Font(lblTotalFaturamentos.Font, FontStyle.Bold);

            lblTotalAtendimentoInfo.ForeColor = fontColor;
            lblTotalAtendimento.ForeColor = fontColor;
            lblTotalAtendimento.Font = new Font(lblTotalAtendimento.Font, FontStyle.Bold);
            
            pnlTotalContent.BackColor = pnlDetalheBackColor;
            lblTotalPedido.BackColor = pnlDetalheBackColor;
            lblTotalPedido.ForeColor = Tema.FontFeaturedColor;
            lblTotalPedido.SetTotalFontSize(FontStyle.Bold);
            pnlAtendimentoItemFundo.AutoSize = true;
            pnlAtendimentoItemFundo.AutoSizeMode = AutoSizeMode.GrowAndShrink;

            pnlAtendimentoItem.BackColor = Color.Transparent;
            pnlGridAtendimentoItem.BackColor = Color.White;
            gridAtendimentoItem.BackColor = Color.White;

            // Seller box. FillEntity may ask for the seller's password, and CleanedEntity clears
            // the comanda. A comanda is therefore always chosen after, and under, the current
            // seller.
            txtVendedor.EntityType = typeof(VendedorVO);
            txtVendedor.DefaultTextControl = txtVendedorDescricao;
            txtVendedor.FormSearchType = typeof(Consultas.Vendedor.FrmVendedor);
            txtVendedor.FillEntity += TxtVendedor_FillEntity;
            txtVendedor.CleanedEntity += TxtVendedor_CleanedEntity;

            // This instance only serves as the target of the prefilter expression. The filter
            // restricts comanda searches to entries whose IsEntrega is false.
            var comandaVW = new ComandaVW();
            txtComanda.EntityType = comandaVW.GetType();
            txtComanda.DefaultTextControl = txtComandaDescricao;
            txtComanda.FormSearchType = typeof(FrmMesa);
            txtComanda.FillEntity += TxtComanda_FillEntity;
            txtComanda.CleanedEntity += TxtComanda_CleanedEntity;
            txtComanda.AddPreFilter(() => comandaVW.IsEntrega, false);

            // These columns are loaded with every product. Later code relies on them: PrecoTabela
            // becomes the sale price, IsKit drives kit expansion in Inserir, IsGourmet is checked
            // in CustomSearch, and ProdutoAdicionalCategoriaId matters in IncluirItem.
            // GetProdutoSelecionado and CustomSearch reuse this same list.
            var produtoVW = new ProdutoVW();
            txtProduto.Expressions = Veltatec.Data.Framework.Criteria.ExpressionList.New(
                () => produtoVW.Descricao,
                () => produtoVW.Ean,
                () => produtoVW.PrecoTabela,
                () => produtoVW.IsEstoqueFracionado,
                () => produtoVW.Unidade,
                () => produtoVW.IsKit,
                () => produtoVW.IsGourmet,
                () => produtoVW.ImagemChecksum,
                () => produtoVW.ProdutoAdicionalCategoriaId,
                () => produtoVW.DescontoMaximoPercentual,
                () => produtoVW.EstoqueAtual);
            txtProduto.EntityType = produtoVW.GetType();
            txtProduto.FormSearchType = typeof(FrmProduto);
            txtProduto.DefaultTextControl = txtProdutoDescricao;
            // TabelaPrecoId is evaluated once here as an argument. The filter keeps the price
            // table that was configured when the form was built.
            txtProduto.AddPreFilter(() => produtoVW.TabelaPrecoId, TabelaPrecoId);
            // CustomSearch resolves scale barcodes and id/EAN codes. FillEntity adds the item in
            // normal mode. KeyPress and FormSearchClose add the loaded product directly in quick
            // or meal mode.
            txtProduto.CustomSearch += TxtProduto_CustomSearch;
            txtProduto.FillEntity += TxtProduto_FillEntity;
            txtProduto.KeyPress += TxtProduto_KeyPress;
            txtProduto.FormSearchClose += TxtProduto_FormSearchClose;

            btnVoltar.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnVoltar);
            btnAcoes.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnMenu);
            // The first use of BtnInformarLocalizacao goes through PnlAcoes, which creates the
            // actions panel here.
            BtnInformarLocalizacao.Click += BtnInformarLocalizacao_Click;
            BtnImprimir.Click += BtnImprimirAtendimento_Click;
            BtnInformarCompradorDescricao.Click += BtnInformarCompradorDescricao_Click;
            BtnInformarObservacao.Click += BtnInformarObservacao_Click;

            // The send and cancel buttons get their click handlers in code here, because the
            // layout code wires no Click event for them.
            btnEnviarPedido.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnConfirmar);
            btnEnviarPedido.Click += BtnEnviarPedido_Click;
            btnCancelarPedido.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnCancelar);
            btnCancelarPedido.Click += BtnCancelarPedido_Click;
            // Gives the include button the same font as the send button, so that the row of
            // buttons matches.
            btnIncluirItem.Font = new Font(btnEnviarPedido.Font, btnEnviarPedido.Font.Style);
            btnIncluirItem.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnConfirmar);

            chkRefeicao = new CheckBox()
            {
                Text = "Refeição",
                AutoSize = true,
                Dock = DockStyle.Right
            };
            chkRefeicao.SetBoldFontSize(FontStyle.Regular);
            chkRefeicao.CheckStateChanged += ChkRefeicao_CheckStateChanged;
            // Column 3 is the stretching column of the button row, between the cancel and back
            // buttons.
            pnlBotoes.Controls.Add(chkRefeicao, 3, 0);

            // Hides the panel buttons this form never uses, plus its own three order buttons.
            // MostrarBotoesPedido, MostrarEsconderControlesPesarRapido and
            // ChkRefeicao_CheckStateChanged show them again when they apply.
            EsconderControle(BtnEncerrar);
            EsconderControle(BtnCancelar);
            EsconderControle(BtnConsumidor);
            EsconderControle(BtnEfetuarPedido);
            EsconderControle(BtnEfetuarPedidoPesoRapido);
            EsconderControle(BtnEfetuarPagamento);
            EsconderControle(BtnBloquearComanda);
            EsconderControle(BtnAlterarComanda);
            EsconderControle(BtnEfetuarTransferencia);
            EsconderControle(BtnConsultar);
            EsconderControle(BtnImprimirControleEntrega);
            EsconderControle(BtnAutoAtendimento);
            EsconderControle(btnEnviarPedido);
            EsconderControle(btnCancelarPedido);
            EsconderControle(btnIncluirItem);
            // With all values zero, MostrarTotais hides every subtotal label pair, and only the
            // formatted zero order total stays visible.
            MostrarTotaisZerados();
        }

        #endregion

        #region Load/Shown

        /// <summary>
        /// In touch screen mode the whole product row is cleared from pnlContent and replaced by
        /// the touch panel. From then on SetFocusPrincipal and GetProdutoSelecionado use that panel
        /// instead of txtProduto.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (IsMostrarConsultaTouchScreenF9)
            {
                pnlContent.Controls.Clear();
                pnlContent.Controls.Add(PnlConsultaProdutoTochScreen);
            }
        }

        /// <summary>
        /// Runs once, after the form first appears. Update paints the form before the slower work.
        /// The screen is reset and focus goes to the seller box, because a seller must be chosen
        /// before a comanda.
        /// </summary>
        private void FrmAtendimentoMesaEfetuaPedido_Shown(object sender, EventArgs e)
        {
            try
            {
                Update();

                LimparTela();
                txtVendedor.Focus();

                // Quick weighing and meal mode both depend on a configured meal product. Without
                // one the form warns and closes. Close goes through FormClosing, so the supervisor
                // prompt still appears when seller passwords are required, and if that prompt
                // fails the form stays open.
                if (IsPesarRapido || IsRefeicao)
                {
                    if (ProdutoRefeicaoId == null)
                    {
                        ShowWarning(MethodBase.GetCurrentMethod(), "É necessário informar o código do Produto Refeição nas configurações.");
                        Close();
                        return;
                    }

                    LoadProdutoRefeicao();
                }

                // Not reached when an exception occurs, so isLoaded stays false after a failed
                // start.
                isLoaded = true;
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Puts the configured meal product into txtProduto. It reloads only when the box is empty
        /// or holds another id. In touch screen mode nothing is loaded, since GetProdutoSelecionado
        /// takes the product from the touch panel's selected row. If loading raises FillEntity,
        /// TxtProduto_FillEntity returns early in these modes, so no item is added from here.
        /// </summary>
        private void LoadProdutoRefeicao()
        {
            if (IsMostrarConsultaTouchScreenF9)
            {
            }
            else if (!txtProduto.IsLoaded)
            {
                txtProduto.LoadEntity(ProdutoRefeicaoId);
            }
            else if (txtProduto.GetValue<int>() != ProdutoRefeicaoId)
            {
                txtProduto.LoadEntity(ProdutoRefeicaoId);
            }
        }

        #endregion

        #region Consumidor

        /// <summary>
        /// Resets the screen to its no-comanda state. MostrarAtendimentoInfo() then overwrites the
        /// emptied detail and consumer labels with the default "Pedido" and unidentified-consumer
        /// texts, and replaces the totals with zeros. The order buttons end up hidden and the
        /// action buttons disabled.
        /// </summary>
        private void LimparTela()
        {
            localizacao = null;

            lblDetalhe.Text = string.Empty;
            lblConsumidor.Text = string.Empty;
            lblLocalizacao.Text = string.Empty;
            lblTotalItens.Text = "0";
            lblTotalPedido.Text = FormaterUtils.FormatDecimal(0);
            gridAtendimentoItem.ClearItems();

            MostrarAtendimentoInfo();

            DesabilitarBotoes();
            EsconderControle(btnEnviarPedido);
            EsconderControle(btnCancelarPedido);
        }

        private void HabilitarBotoes() => HabilitarDesabilitarBotoes(true);

        private void DesabilitarBotoes() => HabilitarDesabilitarBotoes(false);

        /// <summary>
        /// In quick weighing the location, buyer and observation buttons never become enabled. The
        /// include button is enabled only in quick or meal mode. For example, with b true, the box
        /// checked and quick weighing off, all five controls are enabled.
        /// </summary>
        private void HabilitarDesabilitarBotoes(bool b)
        {
            BtnImprimir.Enabled = b;
            BtnInformarLocalizacao.Enabled = b && !IsPesarRapido;
            BtnInformarCompradorDescricao.Enabled = b && !IsPesarRapido;
            BtnInformarObservacao.Enabled = b && !IsPesarRapido;
            btnIncluirItem.Enabled = b && (IsPesarRapido || IsRefeicao);
        }

        /// <summary>
        /// visible means an open order exists for the seller, and enabled means that order still
        /// has items to send. Both send and cancel follow the same two flags.
        /// </summary>
        private void MostrarBotoesPedido(bool visible, bool enabled)
        {
            btnEnviarPedido.Enabled = enabled;
            btnCancelarPedido.Enabled = enabled;
            MostrarEsconderControle(btnEnviarPedido, visible);
            MostrarEsconderControle(btnCancelarPedido, visible);
        }

        /// <summary>
        /// Loads the atendimento for the chosen comanda and fills the right-hand panel. The lookup
        /// runs inside RunTask with a progress message. If the comanda has no atendimento but has a
        /// linked client, one is created by identifying that client as the consumer. The method
        /// returns null when the user chose to add a mandatory-group item. TxtComanda_FillEntity
        /// then skips its own focus change, because IncluirItemPadrao has already handled focus.
        /// </summary>
        private AtendimentoMesaInfoResult GetAtendimentoInfo(ComandaVO comanda)
        {
            Update();

            // The grid is emptied before the slow lookup, so rows from a previous comanda never
            // stay on screen while loading or after a failure.
            gridAtendimentoItem.ClearItems();

            var result = RunTask("Atualizando dados de atendimento", () =>
            {
                var atendimento = AtendimentoMesaHelper.ReceiveAndGetAtendimentoPorComanda(comanda);
                if (atendimento == null)
                {
                    // This instance only serves as the target of the column expressions. It is
                    // replaced by the query result, which may be null when the comanda has no
                    // linked client.
                    var cliente = new ClienteVW();
                    cliente = Business.Cadastros.Pessoa.ClienteBusiness.GetClienteByComandaId(comanda.Id.Value, Veltatec.Data.Framework.Criteria.ExpressionList.New(
                         () => cliente.CpfCnpj,
                         () => cliente.RgIe,
                         () => cliente.NomeRazao,
                         () => cliente.Endereco,
                         () => cliente.Bairro,
                         () => cliente.Numero,
                         () => cliente.Cep,
                         () => cliente.MunicipioId,
                         () => cliente.Email,
                         () => cliente.Fone));

                    if (cliente !=null)
                    {
                        var consumidor = PnlAtendimentoGourmet.MakeIdentificaConsumidor(cliente,null, comanda);

                        // The digits-only CPF/CNPJ is checked against the other atendimentos. If
                        // one already uses it, the exception carries the helper's message and
                        // aborts the whole load.
                        var cpf = StringUtils.OnlyNumber((consumidor).CpfCnpj);

                        var r = AtendimentoMesaHelper.ChecarSeExisteAtendimentoPorCpfCnp(cpf);
                        if (r.IsExiste)
                        {
                            throw new InvalidOperationException(r.Mensagem);
                        }

                        // Creates or identifies the atendimento for this consumer. When no client
                        // is linked, atendimento stays null and the screen shows the unidentified
                        // state.
                        atendimento = AtendimentoMesaHelper.IdentificarConsumidorAtendimento(consumidor);

                    }
                }
                
                // Everything the UI thread needs is computed inside the task and returned as one
                // object: the mandatory-group check and whether comanda locations exist at all.
                var gr = new AtendimentoMesaInfoResult
                {
                    Comanda = comanda,
                    Atendimento = atendimento,
                    GrupoObrigatorio = GrupoObrigatorio(atendimento),
                    ContemLocalizacaoComanda = Business.Cadastros.Atendimento.ComandaBusiness.ContemLocalizacaoComanda()
                };

                return gr;
            });

            var atendimentoResult = result.Atendimento;

            // Both block checks clear and refocus the comanda box before throwing. The caller's
            // catch then clears the comanda again and moves focus to the seller box, after this
            // focus call.
            if (AtendimentoMesaHelper.IsBloquearAtendimentoConsumidor(atendimentoResult))
            {
                txtComanda.ClearEntity();
                txtComanda.Focus();

                throw AtendimentoMesaHelper.NecessarioIdentificarClienteException(comanda);
            }

            // A block on either the chosen comanda or the comanda stored on the atendimento stops
            // the load.
            if (comanda.IsBloqueada || atendimentoResult?.Comanda?.IsBloqueada == true)
            {
                txtComanda.ClearEntity();
                txtComanda.Focus();

                throw AtendimentoMesaHelper.ComandaEstaBloqueadaException(comanda);
            }

            // The info panel comes first because it sets the send and cancel buttons and the
            // location field. The location prompt runs last, over a filled grid.
            MostrarAtendimentoInfo(atendimentoResult);
            PopularGrid(atendimentoResult);
            ChecarInformarLocalizao(atendimentoResult, result.ContemLocalizacaoComanda);

            if (IsIncluirItemDeGrupoObrigatorio(comanda, result.GrupoObrigatorio))
            {
                // Here the user has already added the mandatory-group item through
                // IncluirItemPadrao.
                return null;
            }

            return result;
        }

        private void MostrarAtendimentoInfo() => MostrarAtendimentoInfo(null);

        /// <summary>
        /// With null, it shows the unidentified state and hides the order buttons. Otherwise it
        /// shows the atendimento id and location and sets the order buttons from the seller's last
        /// open order. The consumer photo is refreshed only when the consumer text changes.
        /// </summary>
        private void MostrarAtendimentoInfo(AtendimentoTempVW atendimento)
        {
            // Update forces pending paints before the labels change, so that each step becomes
            // visible while the slower calls below run.
            pnlAtendimentoItemFundo.Update();

            lblDetalhe.Text = "Pedido";
            lblLocalizacao.Text = string.Empty;

            if (atendimento == null)
            {
                lblConsumidor.Text = "(Consumidor não identificado)";

                MostrarTotaisZerados();

                imgConsumidor.Image = null;

                EsconderControle(imgConsumidor);
                MostrarBotoesPedido(false, false);


                pnlDetalhe.Update();
            }
            else
            {
                // Taking the location from the atendimento replaces any location picked earlier on
                // this screen.
                localizacao = atendimento.LocalizacaoComanda;

                lblDetalhe.Text = $"Atendimento {atendimento.Id}";
                lblLocalizacao.Text = localizacao?.DefaultText ?? string.Empty;
                pnlDetalhe.Update();

                var vendedor = txtVendedor.GetEntity<VendedorVO>();
                var (pedidoAberto, hasPedidoParaEnviar) = AtendimentoGourmetBusiness.GetUltimoAtendimentoPedidoAberto(atendimento, vendedor);

                // Quick weighing sends every item at once. An open order with unsent items is
                // therefore refused here, and the comanda load fails with the helper's exception.
                if (pedidoAberto != null && hasPedidoParaEnviar && IsPesarRapido)
                {
                    throw AtendimentoMesaHelper.ComandaContemPedidoNaoEnviadoException(atendimento.Comanda, vendedor, pedidoAberto);
                }

                // Example: an open order with unsent items gives visible and enabled buttons. An
                // open order whose items were all sent gives visible but disabled buttons. No open
                // order hides them.
                MostrarBotoesPedido(pedidoAberto != null, pedidoAberto != null && hasPedidoParaEnviar);

                var consumidor = atendimento.Cliente;
                // No name or photo is shown for the default consumer. The early return leaves
                // lblConsumidor with whatever text it already had.
                if (consumidor == null || consumidor.Id == AppConfig.Ambiente.ClienteConsumidorId)
                {
                    return;
                }

                if (lblConsumidor.Text != consumidor.DefaultText)
                {
                    lblConsumidor.Text = consumidor.DefaultText;
                    // A loader image is shown and painted first, because GetClienteImagem runs on
                    // the UI thread and the label would otherwise look frozen. The photo box is
                    // then hidden when no image comes back.
                    imgConsumidor.Image = Properties.Resources.ImgLoader;

                    imgConsumidor.MostrarControle();

                    pnlDetalhe.Update();

                    imgConsumidor.Image = ClienteHelper.GetClienteImagem(atendimento.Cliente);

                    imgConsumidor.MostrarEsconderControle(imgConsumidor.Image != null);

                    pnlDetalhe.Update();
                }
            }
        }

        #endregion

        #region Check Paint

        /// <summary>
        /// Draws a 2-pixel border in the theme's content border color around the title label.
        /// </summary>
        private void LblInstrucoes_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawRectangle(e.Graphics, Tema.ContentBorderColor, 2);
        }

        /// <summary>
        /// Draws a 2-pixel silver border around the right-hand panel.
        /// </summary>
        private void PnlAtendimentoItemFundo_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawRectangle(e.Graphics, Color.Silver, 2);
        }

        #endregion

        #region txtVendedor

        /// <summary>
        /// Runs when a seller is picked. It asks for that seller's password only when the
        /// configuration requires it. A failed or cancelled check clears the seller and returns
        /// focus, so no comanda can be chosen under that seller.
        /// </summary>
        private void TxtVendedor_FillEntity(object sender, SearchBoxFillEntityEventArgs e)
        {
            try
            {
                if (!IsRequerSenhaVendedorEfetuarPedido)
                {
                    return;
                }

                var vendedor = e.GetEntity<VendedorVO>();

                var result = Forms.Seguranca.FrmAutenticaPessoa.AutenticarVendedor(this, vendedor.Id, "Efetuar Pedido");

                if (!result)
                {
                    txtVendedor.ClearEntity();
                    txtVendedor.Focus();
                }
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Clearing the seller always clears the comanda too. The right-hand panel shows only the
        /// current seller's open items, because PopularGrid filters by seller id.
        /// </summary>
        private void TxtVendedor_CleanedEntity(object sender, SearchBoxCleaneEntityEventArgs e)
        {
            try
            {
                txtComanda.ClearEntity();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        #endregion

        #region txtComanda

        /// <summary>
        /// Runs when a comanda is picked. A missing seller clears the comanda and throws
        /// VENDEDOR_OBRIGATORIO. The action buttons are enabled before the load, and any failure
        /// during GetAtendimentoInfo is reported and then clears the comanda, with focus going back
        /// to the seller box.
        /// </summary>
        private void TxtComanda_FillEntity(object sender, SearchBoxFillEntityEventArgs e)
        {
            try
            {
                ValidarVendedor(() =>
                {
                    txtComanda.ClearEntity();
                    txtVendedor.Focus();
                });

                HabilitarBotoes();

                var result = GetAtendimentoInfo(e.GetEntity<ComandaVO>());
                if (result != null)
                {
                    SetFocusPrincipal();
                }
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);

                txtComanda.ClearEntity();
                txtVendedor.Focus();
            }
        }

        /// <summary>
        /// Clearing the comanda resets the right-hand panel and leaves the action buttons disabled.
        /// </summary>
        private void TxtComanda_CleanedEntity(object sender, SearchBoxCleaneEntityEventArgs e)
        {
            try
            {
                LimparTela();
                DesabilitarBotoes();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        #endregion

        #region txtProduto

        /// <summary>
        /// Only Enter matters here. In quick or meal mode, with seller, comanda and product all
        /// loaded, Enter adds the loaded product directly, and Handled marks the key as consumed.
        /// </summary>
        private void TxtProduto_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if (e.KeyChar != '\r')
                {
                    return;
                }

                if (IsItemRapidoEmProdutoEanLolocalizado())
                {
                    e.Handled = true;
                    IncluirItemRapido();
                }
                else if (IsItemRefeicaoEmProdutoEanLolocalizado())
                {
                    e.Handled = true;
                    IncluirItemRefeicao();
                }
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Both checks need all three search boxes loaded. IsRefeicao is false whenever
        /// IsPesarRapido is true, so at most one of the two can match.
        /// </summary>
        private bool IsItemRapidoEmProdutoEanLolocalizado() => IsPesarRapido && txtComanda.IsLoaded && txtVendedor.IsLoaded && txtProduto.IsLoaded;

        private bool IsItemRefeicaoEmProdutoEanLolocalizado() => IsRefeicao && txtComanda.IsLoaded && txtVendedor.IsLoaded && txtProduto.IsLoaded;

        /// <summary>
        /// When the product search form returns a choice in quick or meal mode, the product is
        /// loaded here. The event is marked handled with e.Result emptied, and the item is added at
        /// once. In normal mode the result is left to the search box, and FillEntity later adds the
        /// item.
        /// </summary>
        private void TxtProduto_FormSearchClose(object sender, FormSearchCloseEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(e.Result))
                {
                    return;
                }

                if (!IsPesarRapido && !IsRefeicao)
                {
                    return;
                }

                e.Handled = true;
                txtProduto.LoadEntity(e.Result);
                e.Result = string.Empty;

                if (IsPesarRapido)
                {
                    IncluirItemRapido();
                }
                else if (IsRefeicao)
                {
                    IncluirItemRefeicao();
                }
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        #endregion

        #region Validacoes Gerais

        /// <summary>
        /// The ValidarVendedor overloads all end in the last one. The default action focuses the
        /// seller box. It runs before the throw, so focus has already moved when the caller reports
        /// the error.
        /// </summary>
        private void ValidarVendedor() => ValidarVendedor(() => txtVendedor.Focus());

        private void ValidarVendedor(Action onInvalidOperationException) => ValidarVendedor(txtVendedor.GetEntity<VendedorVO>(), onInvalidOperationException);

        private void ValidarVendedor(VendedorVO vendedor) => ValidarVendedor(vendedor, () => txtVendedor.Focus());

        private void ValidarVendedor(VendedorVO vendedor, Action onInvalidOperationException)
        {
            if (vendedor == null)
            {
                onInvalidOperationException?.Invoke();
                throw new InvalidOperationException(VENDEDOR_OBRIGATORIO);
            }
        }

        /// <summary>
        /// Same chain as for the seller. The final overload also refuses a comanda flagged
        /// IsBloqueada, using the flag on the entity already held by the search box.
        /// </summary>
        private void ValidarComanda() => ValidarComanda(() => txtComanda.Focus());

        private void ValidarComanda(Action onInvalidOperationException) => ValidarComanda(txtComanda.GetEntity<ComandaVO>(), onInvalidOperationException);

        private void ValidarComanda(ComandaVO comanda) => ValidarComanda(comanda, () => txtComanda.Focus());

        private void ValidarComanda(ComandaVO comanda, Action onInvalidOperationException)
        {
            if (comanda == null)
            {
                onInvalidOperationException?.Invoke();
                throw new InvalidOperationException(COMANDA_OBRIGATORIA);
            }

            if (comanda.IsBloqueada)
            {
                onInvalidOperationException?.Invoke();
                throw AtendimentoMesaHelper.ComandaEstaBloqueadaException(comanda);
            }
        }

        /// <summary>
        /// The action runs before the throw, so focus returns to the product entry before the error
        /// is shown.
        /// </summary>
        private void ValidarProduto(ProdutoVW produto, Action onInvalidOperationException)
        {
            if (produto == null)
            {
                onInvalidOperationException?.Invoke();
                throw new InvalidOperationException(PRODUTO_OBRIGATORIO);
            }
        }

        /// <summary>
        /// Collects everything an item insertion needs and validates seller and comanda. The
        /// operator is the one linked to the seller, or the environment operator when there is
        /// none. The point of sale is the configured default, or null when none is configured.
        /// </summary>
        private void ValidarOperadorVendedorComandaPontoVenda(out OperadorVO operador, out VendedorVO vendedor, out ComandaVO comanda, out PontoVendaVO pontoVenda)
        {
            vendedor = txtVendedor.GetEntity<VendedorVO>();
            ValidarVendedor(vendedor);

            comanda = txtComanda.GetEntity<ComandaVO>();
            ValidarComanda(comanda);

            operador = Business.Cadastros.Pessoa.VendedorBusiness.GetOperadorById(vendedor.Id) ?? AppConfig.Ambiente.Operador;

            if (AppConfig.Venda.PontoVendaPadraoId != null)
            {
                pontoVenda = Business.Cadastros.Atendimento.PontoVendaBusiness.GetPontoVendaById(AppConfig.Venda.PontoVendaPadraoId.Value);
            }
            else
            {
                pontoVenda = null;
            }
        }

        /// <summary>
        /// The weight goes in as a one-element array, so it is never split into units as
        /// GetQuantidade would split it. It carries no observation and an empty add-on list. Focus
        /// returns to the product entry whether or not the insertion succeeds.
        /// </summary>
        private void InserirProdutoPorPeso(ProdutoVW produto, decimal quantidadeBalanca)
        {
            ValidarOperadorVendedorComandaPontoVenda(out var operador, out var vendedor, out var comanda, out var pontoVenda);

            try
            {
                Inserir(operador, vendedor, comanda, pontoVenda, produto, new decimal[] { quantidadeBalanca }, null, new AtendimentoMesaItemAdicional[]{});
            }
            finally
            {
                SetFocusPrincipal();
            }
        }

        /// <summary>
        /// Splits a whole quantity into single units when the configuration asks for individual
        /// items. Each element becomes one pass of Inserir, and so one call to add items. Examples:
        /// 3 with the setting on gives [1, 1, 1]; 2.5 gives [2.5]; 1 gives [1]; 3 with the setting
        /// off gives [3].
        /// </summary>
        private decimal[] GetQuantidade(decimal quantidade)
        {
            decimal[] arr = new decimal[] { quantidade };

            if (quantidade > 1m && quantidade % 1 == 0 && AppConfig.AtendimentoGourmet.IsLancarItensIndividualmente)
            {
                arr = new decimal[Convert.ToInt32(quantidade)];
                for (int i = 0; i < quantidade; i++)
                {
                    arr[i] = 1;
                }
            }

            return arr;
        }

        /// <summary>
        /// Adds the loaded product in quick mode through IncluirItemRapido, and in meal mode
        /// through IncluirItemRefeicao.
        /// </summary>
        private void BtnIncluirItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (IsPesarRapido)
                {
                    IncluirItemRapido();
                }
                else if (IsRefeicao)
                {
                    IncluirItemRefeicao();
                }
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Returns false with dialogResult None when the product cannot be sold per kilo or the
        /// scale cannot be triggered, and the caller then falls back to normal inclusion. When the
        /// scale dialog yields a weight, the item is inserted and the result is true. The second
        /// argument tells the dialog whether quick or meal mode is active.
        /// </summary>
        private bool IncluirItemPorPeso(ProdutoVW produto, out DialogResult dialogResult)
        {
            dialogResult = DialogResult.None;

            if (!Business.Cadastros.Produto.ProdutoBusiness.PodeVenderPorKilo(produto))
            {
                return false;
            }

            if (!BalancaHelper.PodeAcionarBalanca(produto))
                return false;

            var result = FrmBalancaCheckout.ObterPeso(this, IsPesarRapido || IsRefeicao, produto, out var peso, out dialogResult);
            if (result)
            {
                InserirProdutoPorPeso(produto, peso);
            }

            return result;
        }

        /// <summary>
        /// Quick-weighing inclusion: it validates the seller, comanda and product, tries the scale
        /// first, and falls back to the normal quantity path. A cancelled scale dialog stops here
        /// without falling back. After a normal inclusion the meal product is reloaded and its text
        /// selected, ready for the next entry.
        /// </summary>
        private void IncluirItemRapido()
        {
            ValidarVendedor();
            ValidarComanda();

            var produto = GetProdutoSelecionado();
            ValidarProduto(produto, () => SetFocusPrincipal());

            if (IncluirItemPorPeso(produto, out var dr) || dr == DialogResult.Cancel)
            {
                return;
            }
            else if (!IncluirItem(produto))
            {
                return;
            }

            if (IsPesarRapido)
            {
                LoadProdutoRefeicao();
                txtProduto.SelectAll();
            }
        }

        /// <summary>
        /// Meal mode uses the standard path with whatever product is currently selected.
        /// </summary>
        private void IncluirItemRefeicao() => IncluirItemPadrao(GetProdutoSelecionado());

        /// <summary>
        /// Shared inclusion path for normal product selection, touch panel clicks, mandatory-group
        /// items and meal mode. It tries the scale first, then the quantity dialog. Only meal mode
        /// reloads the meal product afterwards.
        /// </summary>
        private void IncluirItemPadrao(ProdutoVW produto, Image imagem = null, decimal? quantidade = null)
        {
            ValidarVendedor();
            ValidarComanda();
            ValidarProduto(produto, () => SetFocusPrincipal());

            if (IncluirItemPorPeso(produto, out var dr) || dr == DialogResult.Cancel)
            {
                return;
            }
            else if (!IncluirItem(produto, imagem, quantidade))
            {
                return;
            }

            if (IsRefeicao)
            {
                LoadProdutoRefeicao();
                txtProduto.SelectAll();
            }
        }

        /// <summary>
        /// Works out the quantity along one of three paths. A positive quantity passed in, as from
        /// the touch panel, is used as is. A configured skip of the dialog gives 1 for products
        /// with no add-on category that cannot be sold per kilo. Otherwise
        /// FrmAtendimentoMesaIncluiItem asks for quantity, price, add-ons and an observation.
        /// Returns false when that dialog is cancelled or yields a quantity of zero or less.
        /// </summary>
        private bool IncluirItem(ProdutoVW produto, Image imagem = null, decimal? quantidade = null)
        {
            ValidarOperadorVendedorComandaPontoVenda(out var operador, out var vendedor, out var comanda, out var pontoVenda);

            // The product image is loaded only when the caller supplied none, as happens with a
            // touch panel click.
            imagem = imagem ?? ProdutoHelper.GetProdutoImagem(produto.Id, true);

            decimal itemQuantidade;
            decimal precoAdicionalTotal, descontoRemovedorTotal, precoModificadorTotal;
            string observacao;
            IList<AtendimentoMesaItemAdicional> atendimentoMesaItemAdicionalList;

            if (quantidade != null && quantidade > 0)
            {
                itemQuantidade = quantidade.Value;
                precoAdicionalTotal = 0;
                descontoRemovedorTotal = 0;
                precoModificadorTotal = 0;
                observacao = null;
                atendimentoMesaItemAdicionalList = null;
            }
            else if (IsNaoMostrarQuantidadeAoEfetuarPedido && !produto.ProdutoAdicionalCategoriaId.HasValue && !Business.Cadastros.Produto.ProdutoBusiness.PodeVenderPorKilo(produto))
            {
                itemQuantidade = 1;
                precoAdicionalTotal = 0;
                descontoRemovedorTotal = 0;
                precoModificadorTotal = 0;
                observacao = null;
                atendimentoMesaItemAdicionalList = null;
            }
            else
            {
                if (!FrmAtendimentoMesaIncluiItem.IncluirItem(this, comanda, vendedor, produto, imagem, out itemQuantidade, out var precoUnitario, out precoAdicionalTotal, out descontoRemovedorTotal, out precoModificadorTotal, out observacao, out atendimentoMesaItemAdicionalList) || itemQuantidade <= 0)
                {
                    SetFocusPrincipal();
                    return false;
                }

                // The unit price chosen in the dialog replaces PrecoTabela on the product object,
                // and Inserir sends PrecoTabela as the sale price.
                produto.PrecoTabela = precoUnitario;
            }

            try
            {
                Inserir(operador, vendedor, comanda, pontoVenda, produto, GetQuantidade(itemQuantidade), observacao, atendimentoMesaItemAdicionalList, precoAdicionalTotal, descontoRemovedorTotal, precoModificadorTotal);
            }
            finally
            {
                SetFocusPrincipal();
            }

            return true;
        }

        /// <summary>
        /// Only normal mode adds an item on selection. In quick and meal mode the product just
        /// stays loaded until Enter, F12, the include button or FormSearchClose adds it.
        /// </summary>
        private void TxtProduto_FillEntity(object sender, SearchBoxFillEntityEventArgs e)
        {
            try
            {
                if (IsPesarRapido || IsRefeicao)
                {
                    return;
                }

                IncluirItemPadrao(e.GetEntity<ProdutoVW>());
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Resolves the text typed into the product box. A scale barcode yields product, weight and
        /// price, and the item is inserted at once without setting e.Entity. Any other text is
        /// matched against product id or EAN within the current price table and the box's
        /// prefilters. The first match is returned only if it is a gourmet product.
        /// </summary>
        private void TxtProduto_CustomSearch(object sender, CustomSearchEventArgs e)
        {
            try
            {
                var sb = (SearchBox)sender;

                ProdutoVW produto = null;

                if (Business.Cadastros.Sistema.BalancaParametroBusiness.IsCodigoBalanca(sb.Text, true))
                {
                    // The price from the barcode replaces PrecoTabela, and the box is emptied so
                    // that the scanned code is not searched again.
                    var (produtoResult, quantidadeResult, precoPorPeso, _, isBalanca) = ProdutoHelper.GetProdutoLeituraBalanca(sb.Text, TabelaPrecoId);

                    if (produtoResult != null)
                    {
                        produto = produtoResult;
                        produto.PrecoTabela = precoPorPeso;
                        sb.Text = string.Empty;
                        InserirProdutoPorPeso(produto, quantidadeResult);

                        return;
                    }
                }
                else
                {

                    // This instance only serves as the target of the criteria expressions. It is
                    // replaced by the first query result, or by null when nothing matches.
                    produto = new ProdutoVW();

                    var criteriaGeral = Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
                       () => produto.TabelaPrecoId == TabelaPrecoId);

                    var codigo = sb.Text;
                    var disjunction = Veltatec.Data.Framework.Criteria.Restrictions.Disjunction();

                    // Either condition may match, so a code such as 7891000 finds a product whose
                    // id is 7891000 or whose EAN is "7891000".
                    disjunction.Add(() => produto.Id == Convert.ToDouble(codigo));
                    disjunction.Add(() => produto.Ean == codigo);

                    criteriaGeral.Conjunction.Add(disjunction);
                    criteriaGeral.Conjunction.Add(sb.GetFiltersConjunction());

                    produto = Veltatec.Data.Utils.EntityUtils.GetAll<ProdutoVW>(produto, sb.Expressions, criteriaGeral).FirstOrDefault();
                }
                // With no match, e.Entity stays unset.
                if (produto == null)
                {
                    return;
                }

                // The gourmet check applies only to the id/EAN path, since the scale path has
                // already returned.
                if (!produto.IsGourmet)
                {
                    sb.Text = string.Empty;
                    throw new InvalidOperationException($"Produto '{produto.Id}' ({produto.DefaultText}) não é de Gourmet.");
                }

                e.Entity = produto;
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        #endregion

        /// <summary>
        /// Draws a line along the bottom edge of the detail header.
        /// </summary>
        private void PnlDetalhe_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawBottonLine(e.Graphics);
        }

        /// <summary>
        /// Draws a 2-pixel silver line under the items grid.
        /// </summary>
        private void PnlGridAtendimentoMesaItem_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawBottonLine(e.Graphics, Color.Silver, 2);
        }

        /// <summary>
        /// When seller passwords are required, closing the form needs supervisor authentication,
        /// and a failed check cancels the close. The meal checkbox state is written on every
        /// attempt, including cancelled ones.
        /// </summary>
        private void FrmAtendimentoMesaEfetuaPedido_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (IsRequerSenhaVendedorEfetuarPedido)
                {
                    e.Cancel = !Forms.Seguranca.FrmAutenticaPessoa.AutenticarSupervisor(this, "Atendimento", "Fechar Tela de Pedido");
                }

                AppConfig.FormPreferences.WriteValue(this, REFEICAO_SECTION, chkRefeicao.Checked);
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Sends one product, split into the given quantities. On each pass it builds the lines to
        /// send, expanding a kit into its components. It then reads the comanda's current
        /// atendimento, builds the AtendimentoMesa header and indexed items, rejects any line
        /// without a positive price, and sends them through the quick or normal inclusion path. The
        /// wait cursor is restored even on failure.
        /// </summary>
        private void Inserir(OperadorVO operador, VendedorVO vendedor, ComandaVO comanda, PontoVendaVO pontoVenda, ProdutoVW produto, decimal[] quantidadeArr, string observacao, IList<AtendimentoMesaItemAdicional> atendimentoMesaItemAdicionalList, decimal? precoAdicionalTotal = null, decimal? descontoRemovedorTotal = null, decimal? precoModificadorTotal = null)
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                foreach (var quantidade in quantidadeArr)
                {
                    var listProduto = new List<ProdutoPedidoArgs>();

                    // Only a plain product carries the add-on totals and the add-on list from the
                    // quantity dialog; kit components are sent without them.
                    if (!produto.IsKit)
                    {
                        listProduto.Add(new ProdutoPedidoArgs
                        {
                            Produto = produto,
                            Quantidade = quantidade,
                            PrecoVenda = produto.PrecoTabela,
                            Observacao = observacao,

                            PrecoAdicionalTotal = precoAdicionalTotal,
                            DescontoRemovedorTotal = descontoRemovedorTotal,
                            PrecoModificadorTotal = precoModificadorTotal,
                            AtendimentoMesaItemAdicionalList = atendimentoMesaItemAdicionalList
                        });
                    }
                    else//Insere itens do KIT
                    {
                        // Kit components are read through a short-lived entity manager. A kit with
                        // no components is rejected before anything is sent.
                        using (var eMKit = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity), null))
                        {
                            var produtoKitItens = Business.Cadastros.Produto.ProdutoBusiness.GetAllProdutoKiCollection(eMKit, produto.Id);

                            if (produtoKitItens.Count == 0)
                            {
                                throw new InvalidOperationException($"Produto '{produto.Id}' ({produto.DefaultText}) é Kit, porém não contém seus respectivos itens.");
                            }

                            foreach (var produtoKitItem in produtoKitItens)
                            {
                                // Each component's quantity scales with the kit quantity. For
                                // example, a kit line of 2 with components of 1 and 0.5 sends 2
                                // and 1.
                                var produtoQuantidade = quantidade * produtoKitItem.Quantidade;

                                var prod = Business.Cadastros.Produto.ProdutoBusiness.GetProdutoByCodigo(eMKit, produtoKitItem.ProdutoId, TabelaPrecoId);
                                if (prod == null)
                                {
                                    throw new InvalidOperationException($"Produto Kit '{produtoKitItem.ProdutoId}' inválido.");
                                }

                                // The asterisk added to the description marks the line as a kit
                                // component, and ProdutoPrincipalId links it to the kit.
                                prod.Descricao += "*";

                                listProduto.Add(new ProdutoPedidoArgs
                                {
                                    Produto = prod,
                                    Quantidade = produtoQuantidade,
                                    PrecoVenda = produtoKitItem.PrecoVenda,
                                    Observacao = observacao,
                                    ProdutoPrincipalId = produto.Id
                                });
                            }
                        }
                    }


                    // The atendimento is read again on every pass. With split quantities, a later
                    // pass therefore sees an atendimento the earlier pass may have created.
                    AtendimentoTempVW atendimentoTemp = AtendimentoMesaHelper.GetAtendimentoPorComanda(comanda, null);


                    var atendimentoId = atendimentoTemp?.Id;
                    var pontoVendaId = pontoVenda?.Id;
                    // Uses the location field, so a location chosen before the comanda had an
                    // atendimento is sent along with the first item.
                    var localizacaoId = localizacao?.Id;

                    // Cria um objeto do tipo EfetuaPedidoMesaBusinessArgs
                    var efetuaPedidoMesaBusinessArgs = new EfetuaPedidoMesaBusinessArgs();

                    // Cria o objeto AtendimentoMesa com os parâmetros necessários
                    if (efetuaPedidoMesaBusinessArgs.AtendimentoMesa == null)
                    {
                        efetuaPedidoMesaBusinessArgs.AtendimentoMesa = new AtendimentoMesa
                        {
                            AtendimentoId = atendimentoId,
                            ComandaId = comanda.Id,
                            LocalizacaoComandaId = localizacaoId,
                            VendedorId = vendedor.Id,
                            OperadorId = operador.Id,
                            PontoVendaId = pontoVendaId
                        };
                    }

                    for (int i = 0; i < listProduto.Count; i++)
                    {
                        var item = listProduto[i];

                        if (item.PrecoVenda <= 0)
                        {
                            throw new InvalidOperationException($"Produto '{item.Produto.Id}' ({item.Produto.DefaultText}) não contém preço de venda.");
                        }

                        var atendimentoMesaItem = new AtendimentoMesaItem
                        {
                            ProdutoId = item.Produto.Id,
                            ProdutoEan = item.Produto.Ean,
                            ProdutoDescricao = item.Produto.Descricao,

                            TabelaPrecoId = TabelaPrecoId,
                            Quantidade = item.Quantidade,
                            PrecoUnitario = item.PrecoVenda,
                            ProdutoPrincipalId = item.ProdutoPrincipalId,
                            Observacao = item.Observacao,

                            AtendimentoMesaItemAdicionais = item.AtendimentoMesaItemAdicionalList
                        };

                        // The loop index is the key for each item. AtendimentoMesaItens.Values is
                        // later turned into the array that gets sent.
                        efetuaPedidoMesaBusinessArgs.Add(i, atendimentoMesaItem);
                    }

                    // Quick weighing sends the order as soon as the item is added. The normal path
                    // leaves it open and refreshes the screen.
                    if (IsPesarRapido)
                    {
                        IncluirAtendimentoItemPesarRapido(efetuaPedidoMesaBusinessArgs);
                    }
                    else
                    {
                        IncluirAtendimentotem(efetuaPedidoMesaBusinessArgs);
                    }
                }
            }

            finally

            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Adds the items inside RunTask and checks the mandatory group on the result. The grid is
        /// cleared in finally, so a failed inclusion leaves an empty grid rather than stale rows.
        /// On success the info panel and grid are rebuilt, and the user may be asked for a
        /// mandatory-group item.
        /// </summary>
        private void IncluirAtendimentotem(EfetuaPedidoMesaBusinessArgs efetuaPedidoMesaBusinessArgs)
        {
            Update();



            AtendimentoTempVW atendimento;
            Domain.Entities.Cadastro.Produto.ProdutoGrupoVO grupoObrigatorio;

            try
            {
                var r = RunTask("Incluindo item", () =>
                {
                    var efetuaPedidoMesaBusinessPropertyArgs = new AtendimentoMesaItemInclusao
                    {
                        IsGerarImpressoes = IsImpressaoComandaPeloGestor,
                        AtendimentoMesa = efetuaPedidoMesaBusinessArgs.AtendimentoMesa,
                        AtendimentoMesaItens = efetuaPedidoMesaBusinessArgs.AtendimentoMesaItens.Values.ToArray(),
                        TabelaPrecoId = TabelaPrecoId
                    };

                    var atendimentoResult = AtendimentoMesaHelper.EfetuarAtendimentoPedidoNoSistemaGestor(efetuaPedidoMesaBusinessPropertyArgs);

                    var gr = new IncluirAtendimentoItemResult
                    {
                        Atendimento = atendimentoResult,
                        GrupoObrigatorio = GrupoObrigatorio(atendimentoResult),
                    };

                    return gr;
                });

                atendimento = r.Atendimento;
                grupoObrigatorio = r.GrupoObrigatorio;
            }
            finally
            {
                gridAtendimentoItem.ClearItems();
            }

            if (atendimento == null)
            {
                return;
            }

            MostrarAtendimentoInfo(atendimento);
            PopularGrid(atendimento);


            IsIncluirItemDeGrupoObrigatorio(atendimento.Comanda, grupoObrigatorio);
        }

        /// <summary>
        /// Quick-weighing inclusion. Inside one background task it adds the items, takes the last
        /// valid open order and sends it right away, and it does not refresh the grid. Dialogs
        /// raised while sending are marshalled to the UI thread through InvokeIfRequired in
        /// EnviarAtendimentoPedidoNoSistemaGestor.
        /// </summary>
        private void IncluirAtendimentoItemPesarRapido(EfetuaPedidoMesaBusinessArgs efetuaPedidoMesaBusinessArgs)
        {
            ValidarVendedor();
            ValidarComanda();

            RunTask("Incluindo item", () =>
            {
                var efetuaPedidoMesaBusinessPropertyArgs = new AtendimentoMesaItemInclusao
                {
                    IsGerarImpressoes = IsImpressaoComandaPeloGestor,
                    AtendimentoMesa = efetuaPedidoMesaBusinessArgs.AtendimentoMesa,
                    AtendimentoMesaItens = efetuaPedidoMesaBusinessArgs.AtendimentoMesaItens.Values.ToArray(),
                    TabelaPrecoId = TabelaPrecoId
                };

                var atendimento = AtendimentoMesaHelper.EfetuarAtendimentoPedidoNoSistemaGestor(efetuaPedidoMesaBusinessPropertyArgs);
                if (atendimento == null)
                {
                    return;
                }

                var pedidoAberto = GetUltimoAtendimentoPedidoAbertoValido(atendimento);
                EnviarAtendimentoPedidoNoSistemaGestor(pedidoAberto);
            });
        }

        private void MostrarTotaisZerados() => MostrarTotais(0, 0, 0, 0);

        /// <summary>
        /// Formats the four totals. It hides each label pair whose value is not above zero, while
        /// the order total itself always stays visible. Example: a subtotal of 0 and payments of
        /// 12.50 hide the SubTotal row and show the payments row.
        /// </summary>
        private void MostrarTotais(decimal valorTotal, decimal valorTotalFaturamentos, decimal quantidadeTotalItens, decimal valorTotalPedido)
        {
            lblTotalAtendimento.Text = FormaterUtils.FormatDecimal(valorTotal);
            lblTotalFaturamentos.Text = FormaterUtils.FormatDecimal(valorTotalFaturamentos);
            lblTotalItens.Text = FormaterUtils.FormatDoubleOrLong(quantidadeTotalItens, 3);
            lblTotalPedido.Text = FormaterUtils.FormatCurrency(valorTotalPedido, 2);

            lblTotalAtendimentoInfo.MostrarEsconderControle(valorTotal > 0);
            lblTotalAtendimento.MostrarEsconderControle(valorTotal > 0);
            lblTotalFaturamentosInfo.MostrarEsconderControle(valorTotalFaturamentos > 0);
            lblTotalFaturamentos.MostrarEsconderControle(valorTotalFaturamentos > 0);
            lblTotalItensInfo.MostrarEsconderControle(quantidadeTotalItens > 0);
            lblTotalItens.MostrarEsconderControle(quantidadeTotalItens > 0);
        }

        /// <summary>
        /// Rebuilds the grid from the open-order items of the atendimento for the current seller,
        /// so a seller must be loaded. The order total sums PrecoTotalLiquido and the item count
        /// sums quantities, while the subtotal and payments come from the atendimento. An item
        /// without a product clears the grid and throws, asking for data to be received again.
        /// </summary>
        private void PopularGrid(AtendimentoTempVW atendimento)
        {
            if (atendimento == null)
            {
                return;
            }

            pnlDetalhe.Update();

            var vendedor = txtVendedor.GetEntity<VendedorVO>();
            var itensTemp = AtendimentoGourmetBusiness.GetAtendimentoPedidosAbertos(atendimento.Id.Value, vendedor.Id);

            var valorTotalPedido = itensTemp.Sum(x => x.PrecoTotalLiquido);
            var quantidadeTotalItens = itensTemp.Sum(x => x.Quantidade);

            MostrarTotais(atendimento.ValorTotal, atendimento.ValorTotalFaturamentos, quantidadeTotalItens, valorTotalPedido);

            for (int i = 0; i < itensTemp.Count; i++)
            {
                var item = itensTemp[i];

                // Rows already in the grid are skipped. Callers clear the grid first, so this only
                // drops repeated item ids within one result.
                var existeRow = gridAtendimentoItem.Items.Where(c => c.ItemId == item.Item).ToArray();
                if (existeRow.Length > 0)
                {
                    continue;
                }

                if (item.Produto == null)
                {
                    var desc = item.Descricao;
                    if (!string.IsNullOrEmpty(desc)) { desc = $" ({desc})"; }

                    gridAtendimentoItem.ClearItems();
                    throw new InvalidOperationException($"Atendimento '{atendimento.Id}' com produto{desc} inválido no item: {item.Item}.{NewLine(1)}Favor efetuar recebimento de dados.");
                }

                // Only items not yet sent (DataHoraEnvio null) show the cancel action on their
                // row.
                var row = new UcGridItemAtendimentoItem
                {
                    ItemId = item.Item.Value,
                    ProdutoId = item.Produto.Id,
                    ProdutoDescricao = item.Descricao,
                    VendedorNome = item.VendedorDescricao,
                    Quantidade = item.Quantidade,
                    PrecoUnitario = item.PrecoUnitarioBruto,
                    PrecoTotal = item.PrecoTotalLiquido,
                    DataHora = ConvertibleUtils.ToDateTime(item.DataHora),
                    DataHoraEnvio = item.DataHoraEnvio,

                    IsMostrarCancelar = item.DataHoraEnvio == null
                };

                row.CancelarClick += GridRowAtendimentoItem_CancelarClick;

                // Add-ons are fetched per item only when the item reports having any. Each added,
                // removed or modified add-on becomes a sub-line, and a modified one shows
                // "original -> replacement".
                if (item.HasAdicional)
                {
                    var adicionalList = AtendimentoGourmetBusiness.GetAtendimentoItensAdicionais(atendimento.Id.Value, item.Item.Value);

                    foreach (var itemAdicional in adicionalList)
                    {
                        if (itemAdicional.ProdutoAdicionalTipoId == (int)ProdutoAdicionalTipoEnum.Adicionado)
                        {
                            row.AddAdicionalItem("Adicionado", itemAdicional.ProdutoAdicionalDescricao, itemAdicional.Quantidade, itemAdicional.ValorTotal);
                        }
                        else if (itemAdicional.ProdutoAdicionalTipoId == (int)ProdutoAdicionalTipoEnum.Removido)
                        {
                            row.AddAdicionalItem("Removido", itemAdicional.ProdutoAdicionalDescricao, itemAdicional.Quantidade, itemAdicional.ValorTotal);
                        }
                        else if (itemAdicional.ProdutoAdicionalTipoId == (int)ProdutoAdicionalTipoEnum.Modificado)
                        {
                            var desc = $"{itemAdicional.ProdutoAdicionalDescricao} -> {itemAdicional.ProdutoAdicionalModificadorDescricao}";
                            row.AddAdicionalItem("Modificado", desc, itemAdicional.Quantidade, itemAdicional.ValorTotal);
                        }
                    }
                }

                gridAtendimentoItem.AddItem(row);
            }
        }

        /// <summary>
        /// Cancels one unsent item after confirmation. The atendimento is looked up again with only
        /// its Id, and the cancellation is recorded under the environment operator. Any failure is
        /// reported and focus returns to the product entry.
        /// </summary>
        private void GridRowAtendimentoItem_CancelarClick(object sender, EventArgs e)
        {
            try
            {
                var row = (UcGridItemAtendimentoItem)sender;

                var desc = $"Deseja cancelar o Item do Pedido?{NewLine(2)}Produto: '{row.ProdutoId}' ({row.ProdutoDescricao} - Valor: {FormaterUtils.FormatCurrency(row.PrecoTotal, 2)}).";
                var dr = PMessageBox.Show(this, desc, "Atenção", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dr != DialogResult.Yes)
                {
                    SetFocusPrincipal();
                    return;
                }

                var comanda = txtComanda.GetEntity<ComandaVO>();
                // This instance only serves as the target of the column expression and is replaced
                // by GetAtendimentoValido's result.
                var atendimento = new AtendimentoTempVW();
                atendimento = GetAtendimentoValido(comanda, Veltatec.Data.Framework.Criteria.ExpressionList.New(
                        () => atendimento.Id));

                var atendimentoMesaItemCancelado = new AtendimentoMesaItemCancelado
                {
                    MesaId = comanda.Id.Value,
                    AtendimentoId = atendimento.Id.Value,
                    ItemId = row.ItemId,
                    OperadorId = AppConfig.Ambiente.Operador.Id
                };

                CancelarAtendimentoItem(atendimentoMesaItemCancelado);
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
                SetFocusPrincipal();
            }
        }

        /// <summary>
        /// Selecting all means the next typed or scanned code replaces the previous text.
        /// </summary>
        private void SetFocus(TextBoxBase textBox)
        {
            textBox.Focus();
            textBox.SelectAll();
        }

        /// <summary>
        /// The main entry is the touch panel's search text in touch screen mode, and txtProduto
        /// otherwise.
        /// </summary>
        private void SetFocusPrincipal()
        {
            if (IsMostrarConsultaTouchScreenF9)
            {
                SetFocus(PnlConsultaProdutoTochScreen.TxtProdutoPesquisa);
            }
            else
            {
                SetFocus(txtProduto);
            }
        }

        private PanelAtendimentoMesaAcoes GetPanelAtendimentoMesaAcoes() => pnlAtendimentoMesaAcoes ?? (pnlAtendimentoMesaAcoes = new PanelAtendimentoMesaAcoes());

        /// <summary>
        /// Cancels the item in the background and rebuilds the screen from the returned
        /// atendimento. The grid is cleared even when cancellation fails.
        /// </summary>
        private void CancelarAtendimentoItem(AtendimentoMesaItemCancelado atendimentoMesaItemCancelado)
        {
            AtendimentoTempVW atendimento;

            try
            {
                atendimento = RunTask("Cancelando item", () => AtendimentoMesaHelper.CancelarAtendimentoItem(atendimentoMesaItemCancelado));
            }
            finally
            {
                gridAtendimentoItem.ClearItems();
            }

            MostrarAtendimentoInfo(atendimento);
            PopularGrid(atendimento);

            SetFocusPrincipal();
        }

        /// <summary>
        /// Loads the comanda's atendimento with only its location id, then asks for a location.
        /// </summary>
        private void InformarLocalizao()
        {
            var comanda = txtComanda.GetEntity<ComandaVO>();
            var atendimento = new AtendimentoTempVW();
            atendimento = GetAtendimentoValido(comanda, Veltatec.Data.Framework.Criteria.ExpressionList.New(
                    () => atendimento.LocalizacaoComanda.Id));

            InformarLocalizao(atendimento);
            SetFocusPrincipal();
        }

        /// <summary>
        /// Shows an input box prefilled with the current location. Cancelling, or choosing the same
        /// location, changes nothing. Without an atendimento the choice is only kept locally, and
        /// Inserir sends it with the first item. With one, the change is saved in the background
        /// and the screen refreshed.
        /// </summary>
        private void InformarLocalizao(AtendimentoTempVW atendimento)
        {
            var localizacaoResult = AtendimentoMesaHelper.GetLocalizacaoInputBox(this, localizacao);
            if (localizacaoResult == null)
            {
                return;
            }

            if (localizacao == null || localizacao.Id != localizacaoResult.Id)
            {
                if (atendimento == null)
                {
                    localizacao = localizacaoResult;
                    lblLocalizacao.Text = localizacaoResult.DefaultText;
                }
                else
                {
                    var atendimentoResult = RunTask("Alterando localização de comanda", () => AtendimentoMesaHelper.InformarLocalizacaoComandaNoSistemaGestor(atendimento.Id.Value, localizacaoResult.Id.Value));
                    MostrarAtendimentoInfo(atendimentoResult);
                }
            }
        }

        /// <summary>
        /// The prompt appears after a comanda loads only outside quick weighing, when the
        /// atendimento has no location, and when comanda locations exist at all.
        /// </summary>
        private void ChecarInformarLocalizao(AtendimentoTempVW atendimento, bool contemLocalizacaoComanda)
        {
            if (!IsPesarRapido && atendimento?.LocalizacaoComanda == null && contemLocalizacaoComanda)
            {
                InformarLocalizao(atendimento);
            }
        }

        /// <summary>
        /// Looks up the comanda's atendimento id and prints its full conference receipt in the
        /// background.
        /// </summary>
        private void ImprimirAtendimento()
        {
            var comanda = txtComanda.GetEntity<ComandaVO>();

            var atendimento = new AtendimentoTempVW();
            atendimento = GetAtendimentoValido(comanda, Veltatec.Data.Framework.Criteria.ExpressionList.New(
                   () => atendimento.Id));

            RunTask("Imprimindo atendimento", () => PrintEngineHelper.ImprimirCupomAtendimentoGourmet(this, atendimento.Id.Value, Enums.AtendimentoMesaConferenciaTipoEnum.Completo, 1, true));
            SetFocusPrincipal();
        }

        /// <summary>
        /// Opens the buyer or description dialog for the current atendimento. Only a confirmed
        /// dialog saves the value in the background, and the info panel refreshes when a result
        /// comes back.
        /// </summary>
        private void InformarCompradorDescricaoAtendimento()
        {
            var comanda = txtComanda.GetEntity<ComandaVO>();
            var atendimento = new AtendimentoTempVW();
            atendimento = GetAtendimentoValido(comanda, Veltatec.Data.Framework.Criteria.ExpressionList.New(
                   () => atendimento.Comprador));

            if (!FrmIdentificaComprador.IdentificarCompradorAtendimentoGourmet(this, atendimento, out var comprador))
            {
                return;
            }

            var atendimentoResult = RunTask("Informando comprador/descrição do atendimento", () => AtendimentoMesaHelper.InformarCompradorOuDescricaoAtendimento(atendimento.Id.Value, comprador));
            if (atendimentoResult != null)
            {
                MostrarAtendimentoInfo(atendimentoResult);
            }

            SetFocusPrincipal();
        }

        /// <summary>
        /// Same flow as the buyer dialog, but for the atendimento's observations.
        /// </summary>
        private void InformarObservacaoAtendimento()
        {
            var comanda = txtComanda.GetEntity<ComandaVO>();
            var atendimento = new AtendimentoTempVW();
            atendimento = GetAtendimentoValido(comanda, Veltatec.Data.Framework.Criteria.ExpressionList.New(
                    () => atendimento.Observacoes));

            if (!FrmAtendimentoMesaObservacao.InformaObservacao(this, atendimento, out var observacaoResult))
            {
                return;
            }

            var atendimentoResult = RunTask("Informando observação do atendimento", () => AtendimentoMesaHelper.InformarObservacaoAtendimento(atendimento.Id.Value, observacaoResult));
            if (atendimentoResult != null)
            {
                MostrarAtendimentoInfo(atendimentoResult);
            }

            SetFocusPrincipal();
        }

        /// <summary>
        /// The send button stays disabled only while the seller's last open order is looked up. The
        /// finally re-enables it before the actual send starts.
        /// </summary>
        private void EnviarPedido()
        {
            AtendimentoMesaPedidoTempVO atendimentoPedido;

            try
            {
                btnEnviarPedido.Enabled = false;

                var comanda = txtComanda.GetEntity<ComandaVO>();
                var vendedor = txtVendedor.GetEntity<VendedorVO>();

                atendimentoPedido = GetUltimoAtendimentoPedidoAbertoValido(comanda, vendedor);
            }
            finally
            {
                btnEnviarPedido.Enabled = true;
            }

            EnviarPedido(atendimentoPedido);
        }

        /// <summary>
        /// Sends the order in the background. While the returned atendimento still has an open
        /// order with items to send, it calls itself for that order. When none is left, the screen
        /// is prepared for a new order. A null result stops the chain and returns focus.
        /// </summary>
        private void EnviarPedido(AtendimentoMesaPedidoTempVO atendimentoPedido)
        {
            var atendimento = RunTask("Enviando pedido", () => EnviarAtendimentoPedidoNoSistemaGestor(atendimentoPedido));

            if (atendimento == null)
            {
                SetFocusPrincipal();
                return;
            }

            var pedidoAberto = GetUltimoAtendimentoPedidoAberto(atendimento);
            if (pedidoAberto != null)
            {
                EnviarPedido(pedidoAberto);
            }
            else
                PrepararTelaParaNovoPedido();
        }

        /// <summary>
        /// Sends one order, passing the print flags and a callback that asks for supervisor
        /// authentication on the UI thread. A local receipt prints only when the back end does not
        /// print, and either no question is configured or the user answers yes. A print failure
        /// becomes a warning, and the atendimento is still returned.
        /// </summary>
        private AtendimentoTempVW EnviarAtendimentoPedidoNoSistemaGestor(AtendimentoMesaPedidoTempVO atendimentoMesaPedido)
        {
            var isGerarImpressoes = IsImpressaoComandaPeloGestor;
            var b = AppConfig.Restaurante.IsImprimirSenhaComanda;

            var atendimento = AtendimentoMesaHelper.EnviarAtendimentoPedidoNoSistemaGestor(
                    atendimentoMesaPedido.AtendimentoId,
                    atendimentoMesaPedido.Id,
                    isGerarImpressoes,
                    b,
                    extra => this.InvokeIfRequired(form => Forms.Seguranca.FrmAutenticaPessoa.AutenticarSupervisor(form, "Atendimento", extra))
                    );

            if (atendimento != null
                && !isGerarImpressoes
                && (!AppConfig.Restaurante.IsSolicitarSeDesejaImprimirComanda
                    || this.InvokeIfRequired(form => PMessageBox.Show(form, "Deseja imprimir o comprovante?", "Informação", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)))
            {
                try
                {
                    PrintEngineHelper.ImprimirCupomComanda(atendimento.Id.Value, atendimentoMesaPedido.Id);
                }
                catch (Exception ex)
                {
                    ShowWarning(MethodBase.GetCurrentMethod(), $"Falha ao imprimir comprovante:{NewLine(1)}{ex.Message}");
                }
            }

            return atendimento;
        }

        /// <summary>
        /// Looks up the seller's last open order and asks for confirmation with the comanda info.
        /// Answering no returns without cancelling. The button is re-enabled in finally on every
        /// path.
        /// </summary>
        private void CancelarPedido()
        {
            AtendimentoMesaPedidoTempVO atendimentoPedido;

            try
            {
                btnCancelarPedido.Enabled = false;

                var vendedor = txtVendedor.GetEntity<VendedorVO>();
                var comanda = txtComanda.GetEntity<ComandaVO>();

                atendimentoPedido = GetUltimoAtendimentoPedidoAbertoValido(comanda, vendedor);

                var dr = PMessageBox.Show(this, $"Deseja cancelar o Pedido?{NewLine(2)}Comanda: {GetComandaInfo(comanda)}.", "Atenção", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dr != DialogResult.Yes)
                {
                    SetFocusPrincipal();
                    return;
                }
            }
            finally
            {
                btnCancelarPedido.Enabled = true;
            }

            CancelarPedido(atendimentoPedido);
        }

        /// <summary>
        /// Cancels in the background and repeats for each remaining open order with items to send.
        /// The screen is then reset for a new order. A null result stops the chain.
        /// </summary>
        private void CancelarPedido(AtendimentoMesaPedidoTempVO atendimentoPedido)
        {
            var atendimento = RunTask("Cancelando pedido", () => AtendimentoMesaHelper.CancelarAtendimentoPedidoNoSistemaGestor(atendimentoPedido.AtendimentoId, atendimentoPedido.Id));

            if (atendimento == null)
            {
                SetFocusPrincipal();
                return;
            }

            var pedidoAberto = GetUltimoAtendimentoPedidoAberto(atendimento);
            if (pedidoAberto != null)
            {
                CancelarPedido(pedidoAberto);
            }
            else
                PrepararTelaParaNovoPedido();
        }

        /// <summary>
        /// Each of these click handlers runs one action and reports any exception through
        /// AnalisarExcecao, so a failure never escapes the event.
        /// </summary>
        private void BtnInformarLocalizacao_Click(object sender, EventArgs e)
        {
            try
            {
                InformarLocalizao();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnImprimirAtendimento_Click(object sender, EventArgs e)
        {
            try
            {
                ImprimirAtendimento();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnInformarCompradorDescricao_Click(object sender, EventArgs e)
        {
            try
            {
                InformarCompradorDescricaoAtendimento();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnInformarObservacao_Click(object sender, EventArgs e)
        {
            try
            {
                InformarObservacaoAtendimento();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnEnviarPedido_Click(object sender, EventArgs e)
        {
            try
            {
                EnviarPedido();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnCancelarPedido_Click(object sender, EventArgs e)
        {
            try
            {
                CancelarPedido();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        #region BtnAcoes_Click

        /// <summary>
        /// Opens the shared actions panel next to the clicked button.
        /// </summary>
        private void BtnAcoes_Click(object sender, EventArgs e)
        {
            try
            {
                PnlAcoes.Show((Control)sender);
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        #endregion

        /// <summary>
        /// Closing goes through FormClosing, which may ask for supervisor authentication and cancel
        /// the close.
        /// </summary>
        private void BtnVoltar_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Keyboard shortcuts mirror the buttons and run only while the matching button is enabled.
        /// F9 sets the location, F7 prints, Alt+D sets the buyer, and F12 adds an item only when
        /// the include button is visible and enabled in quick or meal mode.
        /// </summary>
        private void FrmAtendimentoMesaEfetuaPedido_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.F9 && BtnInformarLocalizacao.Enabled)
                {
                    e.Handled = true;
                    InformarLocalizao();
                }
                else if (e.KeyCode == Keys.F7 && BtnImprimir.Enabled)
                {
                    e.Handled = true;
                    ImprimirAtendimento();
                }
                else if (e.KeyCode == Keys.D && e.Alt && BtnInformarCompradorDescricao.Enabled)
                {
                    e.Handled = true;
                    InformarCompradorDescricaoAtendimento();
                }

                else if (e.KeyCode == Keys.O && e.Alt && BtnInformarObservacao.Enabled)
                {
                    e.Handled = true;
                }

                else if (e.KeyCode == Keys.F12)
                {
                    if (btnIncluirItem.Visible && btnIncluirItem.Enabled)
                    {
                        if (IsPesarRapido)
                        {
                            e.Handled = true;
                            IncluirItemRapido();
                        }
                        else if (IsRefeicao)
                        {
                            e.Handled = true;
                            IncluirItemRefeicao();
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Builds the touch panel once, in gourmet mode, with this form's font family and theme.
        /// Its product-click callback is PnlConsultaProdutoTochScreen_OnGridRowProdutoClick.
        /// </summary>
        private UcPanelConsultaProdutoTochScreen GetPnlConsultaProdutoTochScreen()
        {
            if (pnlConsultaProdutoTochScreen == null)
            {
                pnlConsultaProdutoTochScreen = new UcPanelConsultaProdutoTochScreen();
                pnlConsultaProdutoTochScreen.Font = new Font(Font.Name, pnlConsultaProdutoTochScreen.Font.Size);
                pnlConsultaProdutoTochScreen.Dock = DockStyle.Fill;
                pnlConsultaProdutoTochScreen.Padding = new Padding(0, 5, 0, 0);
                pnlConsultaProdutoTochScreen.IsGourmet = true;
                pnlConsultaProdutoTochScreen.GridItemProdutoClick = PnlConsultaProdutoTochScreen_OnGridRowProdutoClick;
                pnlConsultaProdutoTochScreen.LoadDefault();
                pnlConsultaProdutoTochScreen.CarregarGrupoSeExpandidoVazio();
                pnlConsultaProdutoTochScreen.AplicarTema(Tema.ColorTheme);
            }

            return pnlConsultaProdutoTochScreen;
        }

        /// <summary>
        /// A touch panel click adds a product through the standard path. The product is looked up
        /// by id, with the same columns as the search box, only when neither a product nor a
        /// positive quantity came with the click. A positive quantity skips the quantity dialog in
        /// IncluirItem.
        /// </summary>
        private void PnlConsultaProdutoTochScreen_OnGridRowProdutoClick(double produtoId, Image imagem, ProdutoVW produto = null, decimal? quantidade = null)
        {
            try
            {
                if (produto == null && (quantidade == null || quantidade <= 0m))
                {
                    produto = new ProdutoVW();

                    produto = Business.Cadastros.Produto.ProdutoBusiness.GetProdutoByCodigo(produtoId, AppConfig.Ambiente.TabelaPreco.Id, Veltatec.Data.Framework.Criteria.ExpressionList.New(
                        () => produto.Ean,
                        () => produto.Descricao,
                        () => produto.PrecoTabela,
                        () => produto.Unidade,
                        () => produto.ProdutoAdicionalCategoriaId,
                        () => produto.IsEstoqueFracionado,
                        () => produto.IsKit,
                        () => produto.IsGourmet,
                        () => produto.ImagemChecksum,
                        () => produto.DescontoMaximoPercentual,
                        () => produto.EstoqueAtual));
                }

                IncluirItemPadrao(produto, imagem, quantidade);
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// The include button shows only when the box is checked and the touch panel is off. It is
        /// enabled here when a comanda is already loaded. After the form has loaded, turning meal
        /// mode on loads the meal product.
        /// </summary>
        private void ChkRefeicao_CheckStateChanged(object sender, EventArgs e)
        {
            try
            {
                btnIncluirItem.Visible = ((CheckBox)sender).Checked && !IsMostrarConsultaTouchScreenF9;
                if (btnIncluirItem.Visible && !btnIncluirItem.Enabled && txtComanda.IsLoaded)
                {
                    btnIncluirItem.Enabled = true;
                }

                if (isLoaded && IsRefeicao)
                {
                    LoadProdutoRefeicao();
                }
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Both overloads run the work through BackgroundWorkerHelper with a progress message. The
        /// generic one returns the function's result.
        /// </summary>
        private T RunTask<T>(string msg, Func<T> function)
        {
            return BackgroundWorkerHelper.RunTask(this, msg, function);
        }

        private void RunTask(string msg, Action action)
        {
            BackgroundWorkerHelper.RunTask(this, msg, action);
        }

        private void MostrarEsconderControle(Control control, bool b) => control.MostrarEsconderControle(b);

        private void EsconderControle(Control control) => MostrarEsconderControle(control, false);

        /// <summary>
        /// Quick weighing hides the location, buyer and observation buttons and the whole
        /// right-hand panel with items and totals. The include button shows in quick or meal mode
        /// unless the touch panel is used.
        /// </summary>
        private void MostrarEsconderControlesPesarRapido()
        {
            MostrarEsconderControle(btnIncluirItem, !IsMostrarConsultaTouchScreenF9 && (IsPesarRapido || IsRefeicao));

            MostrarEsconderControle(BtnInformarLocalizacao, !IsPesarRapido);
            MostrarEsconderControle(BtnInformarCompradorDescricao, !IsPesarRapido);
            MostrarEsconderControle(BtnInformarObservacao, !IsPesarRapido);
            MostrarEsconderControle(pnlAtendimentoItemFundo, !IsPesarRapido);
        }

        /// <summary>
        /// Outside quick weighing, when the comanda lacks an item from the mandatory group, the
        /// user is asked whether to add one now. It returns true only when the user agrees and
        /// picks a product from that group's search, which is then added.
        /// </summary>
        private bool IsIncluirItemDeGrupoObrigatorio(ComandaVO comanda, ProdutoGrupoVO grupoObrigatorio)
        {
            if (!IsPesarRapido && comanda != null && grupoObrigatorio != null)
            {
                var msg = $"A comanda '{comanda.Id}' ainda não contém produto vinculado ao grupo '{grupoObrigatorio.Id}' ({grupoObrigatorio.DefaultText}).{NewLine(2)}Deseja incluir agora?";
                var dr = PMessageBox.Show(this, msg, "Atenção", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dr == DialogResult.Yes && FrmProduto.ConsultarProdutoPorGrupo(this, grupoObrigatorio.Id, out var produto))
                {
                    IncluirItemPadrao(produto);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the configured mandatory group when the atendimento has no item from it. It
        /// returns null when such an item exists or when there is no atendimento.
        /// </summary>
        private ProdutoGrupoVO GrupoObrigatorio(AtendimentoTempVW atendimento)
        {
            if (atendimento != null
                && !AtendimentoGourmetBusiness.ComteItemComGrupoObrigatorioAtendimento(AppConfig.Restaurante.GrupoObrigatorioId, atendimento.Id.Value, out var grupoObrigatorio))
            {
                return grupoObrigatorio;
            }

            return null;
        }

        /// <summary>
        /// Clears the comanda in every mode. Meal mode keeps the seller and the meal product, so
        /// the next order needs only a new comanda, and focus goes to the comanda box. Otherwise
        /// seller and product are cleared too, and focus returns to the seller box.
        /// </summary>
        private void PrepararTelaParaNovoPedido()
        {
            txtComanda.ClearEntity();

            if (!IsRefeicao)
            {
                txtProduto.ClearEntity();
                txtVendedor.ClearEntity();

            }

            LimparTela();

            if (!IsRefeicao)
            {
                SetFocus(txtVendedor);
            }
            else
            {
                SetFocus(txtComanda);
            }
        }

        private string GetComandaInfo(ComandaVO comanda) => AtendimentoMesaHelper.GetComandaInfo(comanda);
        #region Busca de Atendimento

        /// <summary>
        /// Returns the last open order only when it still has items to send, which ends the send
        /// and cancel chains. Unlike MostrarAtendimentoInfo, this lookup passes no seller.
        /// </summary>
        private AtendimentoMesaPedidoTempVO GetUltimoAtendimentoPedidoAberto(AtendimentoTempVW atendimento)
        {
            var (ultimoAtendimentoPedidoAberto, hasPedidoParaEnviar) = AtendimentoGourmetBusiness.GetUltimoAtendimentoPedidoAberto(atendimento);
            if (ultimoAtendimentoPedidoAberto != null && hasPedidoParaEnviar)
            {
                return ultimoAtendimentoPedidoAberto;
            }

            return null;
        }

        private AtendimentoTempVW GetAtendimentoValido(ComandaVO comanda, IEnumerable<Expression<Func<Object>>> expressions = null) => AtendimentoMesaHelper.GetAtendimentoValido(comanda, expressions);

        private AtendimentoMesaPedidoTempVO GetUltimoAtendimentoPedidoAbertoValido(AtendimentoTempVW atendimento) => AtendimentoMesaHelper.GetUltimoAtendimentoPedidoAbertoValido(atendimento);

        private AtendimentoMesaPedidoTempVO GetUltimoAtendimentoPedidoAbertoValido(ComandaVO comanda, VendedorVO vendedor) => AtendimentoMesaHelper.GetUltimoAtendimentoPedidoAbertoValido(comanda, vendedor, true);
        #endregion
        /// <summary>
        /// Without the touch panel, the product is the search box entity. With it, the product is
        /// looked up from the selected grid row using the search box's column list, and the result
        /// is null when no row is selected, so ValidarProduto then throws.
        /// </summary>
        private ProdutoVW GetProdutoSelecionado()
        {
            if (!IsMostrarConsultaTouchScreenF9)
            {
                return txtProduto.GetEntity<ProdutoVW>();
            }

            var produtoId = PnlConsultaProdutoTochScreen.GridPanelProdutos.SelectedRow?.Id;
            if (produtoId != null)
            {
                return Business.Cadastros.Produto.ProdutoBusiness.GetProdutoByCodigo(produtoId.Value, TabelaPrecoId, txtProduto.Expressions);
            }

            return null;
        }

        /// <summary>
        /// Restores the last saved checkbox state, false by default, and hides the box in quick
        /// weighing. It runs before Shown, while isLoaded is still false.
        /// </summary>
        private void SetIsRefeicao()
        {
            chkRefeicao.Checked = AppConfig.FormPreferences.ReadValue<bool>(this, REFEICAO_SECTION, false);
            chkRefeicao.Visible = !IsPesarRapido;
        }

        /// <summary>
        /// Adds a suffix to the title text in quick weighing mode.
        /// </summary>
        private void SetInstrucoes()
        {
            if (IsPesarRapido)
            {
                lblInstrucoes.Text += " - Pesagem Rápida";
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // components is disposed only when it is non-null.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Carries everything computed inside GetAtendimentoInfo's background task back to the UI
        /// thread as one value.
        /// </summary>
        private sealed class AtendimentoMesaInfoResult
        {
            public bool ContemLocalizacaoComanda { get; set; }
            public ComandaVO Comanda { get; set; }
            public AtendimentoTempVW Atendimento { get; set; }
            public ProdutoGrupoVO GrupoObrigatorio { get; set; }
        }

        /// <summary>
        /// One line to send. A plain product has one line carrying the dialog's add-on data. A kit
        /// has one line per component, carrying the component's price and ProdutoPrincipalId.
        /// </summary>
        private sealed class ProdutoPedidoArgs
        {
            public ProdutoVW Produto { get; set; }
            public decimal Quantidade { get; set; }
            public decimal PrecoVenda { get; set; }
            public double? ProdutoPrincipalId { get; set; }
            public string Observacao { get; set; }
            public decimal? PrecoAdicionalTotal { get; set; }
            public decimal? DescontoRemovedorTotal { get; set; }
            public decimal? PrecoModificadorTotal { get; set; }
            public IList<AtendimentoMesaItemAdicional> AtendimentoMesaItemAdicionalList { get; set; }
        }

        /// <summary>
        /// Result of IncluirAtendimentotem's background task: the updated atendimento and any
        /// mandatory group still missing.
        /// </summary>
        private sealed class IncluirAtendimentoItemResult
        {
            public AtendimentoTempVW Atendimento { get; set; }
            public ProdutoGrupoVO GrupoObrigatorio { get; set; }
        }
    }
}
