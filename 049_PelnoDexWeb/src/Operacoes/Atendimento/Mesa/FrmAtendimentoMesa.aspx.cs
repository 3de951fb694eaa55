/*
 * Runs a touch-screen table ordering screen. The operator picks a table (mesa), a seller signs in
 * through a popup, and products are then browsed by group and added with their additionals,
 * removers and modifiers. The pending order can then be sent, cancelled or printed for checking.
 * State between Ext.Net direct events lives in hidden fields (comanda key, seller key, product
 * key, and memo fields for a pending product or table) and in a session entry holding the key of
 * the last seller who signed in. Most actions open a transaction, call GourmetBusiness, commit,
 * and then call VirtualEnter to refresh the table header, total and item grid. Cancelling an item
 * from a sent order goes through the supervisor release control.
 */
using Ext.Net;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Atendimento.Mesa;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Supervisao;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Produto;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util.Operacoes.Atendimento.Mesa;
using System;
using System.Collections.Generic;
using System.Dynamic;
using Contracts = PelnoDex.Domain.Contracts;

namespace PelnoDex.Web.Operacoes.Atendimento.Mesa
{
    public partial class FrmAtendimentoMesa : WPGenerica
    {
        /// <summary>
        /// Supervisor release control. It is created and added to the page in OnInit, and its
        /// events are wired in Page_Load and again in btnCancelarProdutoFechado_Click.
        /// </summary>
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }
        /// <summary>
        /// Set by SupervisorPodeLiberar when the release control accepts a supervisor.
        /// CancelarProdutoMesa reads it to choose the user who cancels an item. It is a plain
        /// property on the page object, so it keeps its value only within the current request.
        /// </summary>
        private SupervisorOperacionalVO SupervisorOperacional { get; set; }

        /// <summary>
        /// Session key whose value is the seller's primary key as a string. AutenticarConferencia
        /// and AutenticarVendedor write it after the password check, and GetVendedorAutenticadoKey
        /// compares the posted hidden key against it.
        /// </summary>
        private const string SessionVendedorAutenticado = "FrmAtendimentoMesa.VendedorAutenticado";

        /// <summary>
        /// Returns the seller key posted in hiddenWinVendedorPrimaryKey only when it equals the key
        /// stored in session by a successful sign-in. For example, hidden "12" with session "12"
        /// returns "12", while hidden "12" with session "7", or with no session entry, throws.
        /// Callers inside a transaction let that exception reach their catch blocks, which roll
        /// back.
        /// </summary>
        private string GetVendedorAutenticadoKey()
        {
            // StatelessValue is the value the client posted with this request, so it can differ
            // from what the server last set.
            string key = this.hiddenWinVendedorPrimaryKey.StatelessValue.ToString();
            object autenticado = this.Session[SessionVendedorAutenticado];
            // The session entry is null until a seller has signed in during this session. An empty
            // hidden key never matches a stored key.
            if (autenticado == null || autenticado.ToString() != key)
                throw new Exception("Vendedor não autenticado.");
            return key;
        }

        #region Evento Criar e Carregar controles

        /// <summary>
        /// Creates the release control on every request, during init, so it is in the control tree
        /// before postback data and direct events are processed.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            this.OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            this.OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            // Lets the page fill the observation text of each release the control creates.
            this.OperacaoLiberacaoControl.PreencherDadosLiberacao += this.PreencherDadosLiberacao;
            this.pnlGenerico.Controls.Add(this.OperacaoLiberacaoControl);
        }

        /// <summary>
        /// Event handlers and client listeners do not persist between requests, so they are
        /// attached again on every load, including direct-event requests.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                this.OperacaoLiberacaoControl.SupervisorPodeLiberar += this.SupervisorPodeLiberar;
                this.OperacaoLiberacaoControl.LiberacaoAceita += this.CancelarProdutoMesa;

                // Gives the release control this page's hidden fields, so its selected release
                // keys and grid pre-filters survive round trips.
                this.OperacaoLiberacaoControl.HiddenLiberacaoKey = this.hiddenLiberacaoKeys;
                this.OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = this.hiddenLiberacaoPreFilters;

                // Adds an "adicional" parameter whose raw JavaScript expression getAdicionais()
                // runs in the browser at click time. btnOk_Click reads the result and passes it to
                // GetAdicionaisByJson.
                this.btnOK.DirectEvents.Click.ExtraParams.Add(new Parameter("adicional", "getAdicionais()", ParameterMode.Raw));

                this.btnOK.DirectEvents.Click.Event += this.btnOk_Click;
                // Blocks the screen and disables the button before the request is sent, and
                // reverses both when it completes, so a second click cannot post while the first
                // is running. The buttons below follow the same pattern.
                this.btnOK.DirectEvents.Click.Before += ExtHelper.BlockScreen() + ExtHelper.Disable(this.btnOK);
                this.btnOK.DirectEvents.Click.Complete += ExtHelper.UnblockScreen() + ExtHelper.Enable(this.btnOK);

                this.btnVoltar.DirectEvents.Click.Event += this.btnVoltar_Click;
                this.btnVoltar.DirectEvents.Click.Before += ExtHelper.BlockScreen() + ExtHelper.Disable(this.btnVoltar);
                this.btnVoltar.DirectEvents.Click.Complete += ExtHelper.UnblockScreen() + ExtHelper.Enable(this.btnVoltar);

                this.btnMapa.DirectEvents.Click.Event += this.btnMapa_Click;
                this.btnMapa.DirectEvents.Click.Before += ExtHelper.BlockScreen() + ExtHelper.Disable(this.btnMapa);
                this.btnMapa.DirectEvents.Click.Complete += ExtHelper.UnblockScreen() + ExtHelper.Enable(this.btnMapa);

                this.btnProdutos.DirectEvents.Click.Event += this.btnProdutos_Click;
                this.btnProdutos.DirectEvents.Click.Before += ExtHelper.BlockScreen() + ExtHelper.Disable(this.btnProdutos);
                this.btnProdutos.DirectEvents.Click.Complete += ExtHelper.UnblockScreen() + ExtHelper.Enable(this.btnProdutos);

                // Cancelling a closed item first asks the user to confirm in the browser. The
                // answer is passed as a bool to the direct method btnCancelarProdutoFechado_Click.
                this.btnCancelarProdutoFechado.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure(
                    "Confirmar",
                    "Deseja realmente cancelar o item?",
                    this.btnCancelarProdutoFechado_Click
                );

                this.btnCancelarProdutoAberto.DirectEvents.Click.Event += this.btnCancelarProdutoAberto_Click;
                this.btnCancelarProdutoAberto.DirectEvents.Click.Before += ExtHelper.BlockScreen() + ExtHelper.Disable(this.btnCancelarProdutoAberto);
                this.btnCancelarProdutoAberto.DirectEvents.Click.Complete += ExtHelper.UnblockScreen() + ExtHelper.Enable(this.btnCancelarProdutoAberto);

                this.btnAbrirPedido.DirectEvents.Click.Event += this.btnAbrirPedido_Click;
                this.btnAbrirPedido.DirectEvents.Click.Before += ExtHelper.BlockScreen() + ExtHelper.Disable(this.btnAbrirPedido);
                this.btnAbrirPedido.DirectEvents.Click.Complete += ExtHelper.UnblockScreen() + ExtHelper.Enable(this.btnAbrirPedido);

                this.btnFecharPedido.DirectEvents.Click.Event += this.btnEnviarAtendimentoMesa_Click;
                this.btnFecharPedido.DirectEvents.Click.Before += ExtHelper.BlockScreen() + ExtHelper.Disable(this.btnFecharPedido);
                this.btnFecharPedido.DirectEvents.Click.Complete += ExtHelper.UnblockScreen() + ExtHelper.Enable(this.btnFecharPedido);

                this.btnCancelarPedido.DirectEvents.Click.Event += this.btnCancelarAtendimentoMesa_Click;
                this.btnCancelarPedido.DirectEvents.Click.Before += ExtHelper.BlockScreen() + ExtHelper.Disable(this.btnCancelarPedido);
                this.btnCancelarPedido.DirectEvents.Click.Complete += ExtHelper.UnblockScreen() + ExtHelper.Enable(this.btnCancelarPedido);

                this.btnWindowOk.DirectEvents.Click.Event += this.btnWindowOk_Click;
                this.btnWindowOk.DirectEvents.Click.Before += ExtHelper.BlockScreen() + ExtHelper.Disable(this.btnWindowOk);
                this.btnWindowOk.DirectEvents.Click.Complete += ExtHelper.UnblockScreen() + ExtHelper.Enable(this.btnWindowOk);

                // Wired without the block/disable wrappers, so the screen stays usable while the
                // check print request runs.
                this.btnConferencia.DirectEvents.Click.Event += this.btnConferencia_Click;

                // Hides the login window on the client only, with no server trip. The window's
                // hide listener also hides its on-screen keyboard.
                this.btnWindowVoltar.Listeners.Click.Handler = ExtHelper.Hide(this.windowUsuario);
                this.windowUsuario.Listeners.Hide.Handler = "$(document.getElementById('VirtualKeyUsuario')).hide();";

                this.gridProdutos.PrepareGrid += this.gridProdutos_FrmLoad;
                this.gridProdutos.HiddenPreFilters = this.HiddenPreFilters;
                this.gridProdutos.PrepareGridFilters += this.gridProdutos_PrepareGridFilters;

                // When the login window is activated, or the supervisor window is shown,
                // reajustarTeclado receives the window id, the field to type into and the id of
                // the keyboard element.
                windowUsuario.Listeners.Activate.Handler = String.Format("reajustarTeclado('{0}', '{1}', '{2}');", this.windowUsuario.ClientID, this.txtLoginVendedor.ClientID, "VirtualKeyUsuario");
                OperacaoLiberacaoControl.Window.Listeners.Show.Handler = String.Format("reajustarTeclado('{0}', '{1}', '{2}');", this.OperacaoLiberacaoControl.Window.ClientID, this.OperacaoLiberacaoControl.txtSenhaSupervisor.ClientID, "VirtualKeySupervisor");

                this.txtSenhaUsuario.NextComponentFocus = this.btnWindowOk;
                // The key press handler receives the OK button's client id, so the password field
                // can move on to that button.
                this.txtSenhaUsuario.Listeners.KeyPress.Handler += "txtSenhaUsuario_KeyPress(e, " + this.btnWindowOk.ClientID + ")";

                this.txtQuantidade.Listeners.Blur.Handler += "txtQuantidade_Blur()";
                this.txtQuantidade.Listeners.KeyPress.Handler += "txtQuantidade_KeyPress(e)";
                this.txtQuantidade.Listeners.KeyDown.Handler += "txtQuantidade_KeyDown(e)";

                // The keyboard HTML is appended with +=, so it is added only on the first request.
                // Later requests would otherwise append the keyboards again.
                if (!IsPostBack)
                {
                    this.windowUsuario.Html += GourmetUtils.tecladoUsuario;
                    this.pnlMain.Html += GourmetUtils.teclado;
                    this.OperacaoLiberacaoControl.Window.Html += GourmetUtils.tecladoSupervisor;
                    this.pnlMain.Html += GourmetUtils.tecladoQuantidade;

                    // The jsPageLoad template is filled with client ids in argument order. The
                    // quantity field's id is passed both at position 1 and at position 5.
                    ControlUtils.Call(String.Format(
                        GourmetUtils.jsPageLoad,
                        this.txtIdMesa.ClientID,
                        this.txtQuantidade.ClientID,
                        this.txtLoginVendedor.ClientID,
                        this.txtSenhaUsuario.ClientID,
                        this.OperacaoLiberacaoControl.txtSenhaSupervisor.ClientID,
                        this.txtQuantidade.ClientID
                    ));

                    // Group tiles are built only on a full page load, not on Ext.Net ajax
                    // requests.
                    if (!X.IsAjaxRequest)
                    {
                        IList<ProdutoGrupoVO> grupos = GourmetBusiness.GetGrupoList();
                        // The favorites tile is always first. Its key is "favorito", which
                        // Generic_Grupo_Click recognises after removing the SquareGrupo prefix.
                        string divGrupos = String.Format(GourmetUtils.divGrupoBase, "FAVORITO", GourmetUtils.SquareGrupo, "favorito", GourmetUtils.ImagemFavorito);
                        foreach (ProdutoGrupoVO grupo in grupos)
                        {
                            // Each group tile uses grupo.Id as its key, so a click reports
                            // SquareGrupo followed by the id.
                            divGrupos += String.Format(
                                GourmetUtils.divGrupoBase,
                                grupo.Descricao,
                                GourmetUtils.SquareGrupo,
                                grupo.Id,
                                ImagemUtils.GetImagemItem(Request.Url, grupo.Id, Business.Enums.ImageConfigEnum.GrupoPDV, false)
                            );
                        }
                        this.pnlGrupos.Html = divGrupos;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while wiring or building tiles is shown to the user instead of
                // failing the request.
                ControlUtils.ShowApplicationError(ex);
            }
        }

        #endregion

        #region Dinamico Construtor

        /// <summary>
        /// Builds the option lists for a product packaging's additional category as a dictionary
        /// with three keys: Adicional, Removedor and Modificador. All three keys are always
        /// present, even when the packaging has no category, so callers can index any of them. Each
        /// entry is an ExpandoObject that is serialised to JSON for the client. Modifier entries
        /// carry a nested List of child options loaded from the modifier's own category. The tipo
        /// argument is not read.
        /// </summary>
        public Dictionary<ProdutoAdicionalTipoEnum, List<object>> GetJson(ProdutoEmbalagemVO produtoEmbalagem, string tipo)
        {
            Dictionary<ProdutoAdicionalTipoEnum, List<object>> ResultJson = new Dictionary<ProdutoAdicionalTipoEnum, List<object>>();
            List<object> List = new List<object>();
            List<object> ListRemovedor = new List<object>();
            List<object> ListModificador = new List<object>();

            // With no category, all three lists stay empty.
            if (produtoEmbalagem.ProdutoAdicionalCategoria != null)
            {
                IList<ProdutoAdicionalCategoriaItemVO> produtoAdicionais = GourmetBusiness.GetProdutoAdicionalCategoriaEmbalagemList(produtoEmbalagem.ProdutoAdicionalCategoria.Id.ToDouble());
                foreach (ProdutoAdicionalCategoriaItemVO item in produtoAdicionais)
                {
                    // The flags are tested in order Adicional, then Removedor, then Modificador.
                    // An item with several flags lands only in the first matching list, and an
                    // item with none is dropped.
                    if (item.ProdutoAdicional.IsAdicional)
                    {
                        dynamic Value = new ExpandoObject();
                        Value.AdicionalId = item.Id;
                        Value.AdicionalDescricao = item.ProdutoAdicional.Descricao;
                        Value.AdicionalValor = item.ProdutoAdicional.PrecoAdicional;
                        // Type is "int" when the additional accepts multiple units and "bool"
                        // otherwise. Removers below use the same rule with their own flag.
                        Value.Type = item.ProdutoAdicional.IsAceitaMultiplosAdicionais ? "int" : "bool";

                        List.Add(Value);
                    }
                    else if (item.ProdutoAdicional.IsRemovedor)
                    {
                        dynamic Value = new ExpandoObject();
                        Value.RemovedorId = item.Id;
                        Value.RemovedorDescricao = item.ProdutoAdicional.Descricao;
                        Value.RemovedorDesconto = item.ProdutoAdicional.DescontoRemovedor;
                        Value.Type = item.ProdutoAdicional.IsAceitaMultiplosRemovedores ? "int" : "bool";

                        ListRemovedor.Add(Value);
                    }
                    else if (item.ProdutoAdicional.IsModificador)
                    {
                        List<object> childs = new List<object>();
                        dynamic Value = new ExpandoObject();
                        Value.ModificadorId = item.Id;
                        Value.ModificadorDescricao = item.ProdutoAdicional.Descricao;
                        Value.ModificadorCusto = item.ProdutoAdicional.PrecoModificador;

                        // A second query runs for each modifier, using the category linked to the
                        // modifier itself. A packaging with three modifiers therefore costs four
                        // category lookups.
                        IList<ProdutoAdicionalCategoriaItemVO> modificadoresItem = GourmetBusiness.GetProdutoAdicionalCategoriaEmbalagemList(item.ProdutoAdicional.ProdutoAdicionalCategoriaModificador.Id.ToDouble());
                        foreach (ProdutoAdicionalCategoriaItemVO modificador in modificadoresItem)
                        {
                            dynamic child = new ExpandoObject();
                            // Child options use the lowercase keys value and text, unlike the
                            // parent entries.
                            child.value = modificador.Id;
                            child.text = modificador.ProdutoAdicional.Descricao;
                            child.PrecoModificador = modificador.ProdutoAdicional.PrecoModificador;

                            childs.Add(child);
                        }

                        Value.List = childs;

                        ListModificador.Add(Value);
                    }
                }
            }

            // The lists are added even when empty, which keeps the dictionary at exactly three
            // entries.
            ResultJson.Add(
                ProdutoAdicionalTipoEnum.Adicional,
                List
            );

            ResultJson.Add(
                ProdutoAdicionalTipoEnum.Removedor,
                ListRemovedor
            );

            ResultJson.Add(
                ProdutoAdicionalTipoEnum.Modificador,
                ListModificador
            );

            return ResultJson;
        }

        #endregion

        /// <summary>
        /// Sends a check (conference) print for the current table. It requires a table id and a
        /// signed-in seller. Without a seller, it stores the table in hiddenMesaMemo and opens the
        /// login window. btnWindowOk_Click or VirtualUsuarioEnter then sees the memo, routes to
        /// AutenticarConferencia, and that method calls this one again. The success and failure
        /// paths end with the same reset: table field enabled, seller key cleared, memo cleared,
        /// button card 0, table text cleared, and VirtualEnter with the empty table.
        /// </summary>
        private void btnConferencia_Click(object sender, DirectEventArgs e)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(Contracts.PelnoDexEntity)))
            {
                try
                {
                    // The transaction starts before the input checks, so the early returns below
                    // leave it without a commit.
                    em.BeginTransaction();

                    if (StringUtils.IsEmpty(this.txtIdMesa.Text))
                    {
                        ControlUtils.ShowNotification("Informe uma mesa.", Icon.Information, 3500);
                        ControlUtils.Call(GetAtivarMesaScript());

                        return;
                    }

                    // The memo marks that the login window was opened for a check print rather
                    // than for an order. It is cleared at the end of both paths.
                    this.hiddenMesaMemo.SetValueCall(this.txtIdMesa.Text);

                    // With no seller key yet, the login window opens, and the print resumes after
                    // sign-in through AutenticarConferencia.
                    if (StringUtils.IsEmpty(this.hiddenWinVendedorPrimaryKey.StatelessValue.ToString()))
                    {
                        this.btnAbrirPedido_Click(null, null);

                        return;
                    }

                    EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

                    // The comanda key was set by VirtualEnter when the table was entered.
                    ComandaVO comanda = EntityUtils.NewLoadedByPrimaryKey<ComandaVO>(this.hiddenComandaPrimaryKey.StatelessValue.FormatString());
                    VendedorVO vendedor = EntityUtils.NewLoadedByPrimaryKey<VendedorVO>(this.hiddenWinVendedorPrimaryKey.StatelessValue.ToString());

                    // A non-null ErrorReturn becomes an exception so the catch block rolls back
                    // and shows the message.
                    ErrorReturn error = GourmetBusiness.InserirImpressaoConferencia(em, empresa, comanda, vendedor);
                    if (error != null)
                        throw new Exception(error.Message);

                    // The screen is reset before the commit. If the commit fails, the catch block
                    // runs the same reset again.
                    this.AtivarIdMesa();
                    this.FinalizaPedido();

                    this.hiddenMesaMemo.SetValueCall("");
                    this.pnlCardBotao.ActiveIndex = 0;
                    this.txtIdMesa.Text = "";

                    // The table text is now empty, so VirtualEnter takes its clearing path and
                    // blanks the header, total and grid.
                    this.VirtualEnter();
                    this.gridProdutos.Reload();

                    em.CommitTransaction();

                    ControlUtils.ShowNotification("Pedido de conferência enviada para impressora", Icon.Information, 3500);

                    // A second grid reload runs in the browser 500 ms after the response arrives.
                    ControlUtils.Call("setTimeout(function(){ " + this.gridProdutos.ClientID + ".reload() }, 500)");
                }
                catch (Exception ex)
                {
                    // On failure the transaction is rolled back, but the screen is still returned
                    // to table entry, so the user starts over.
                    em.RollbackTransaction();
                    ControlUtils.ShowNotificationError(ex);

                    this.AtivarIdMesa();
                    this.FinalizaPedido();

                    this.hiddenMesaMemo.SetValueCall("");
                    this.pnlCardBotao.ActiveIndex = 0;
                    this.txtIdMesa.Text = "";

                    this.VirtualEnter();

                    ControlUtils.Call(this.gridProdutos.ClientID + ".reload()");
                }
                finally
                {
                }
            }
        }

        #region OperacaoLiberacaoControl

        // Configurar Componente OperacaoLiberacao
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            // The text is stored with every release created for cancelling an item from this
            // screen.
            operacaoLiberacao.Observacao = "Cancelamento de Produto de Mesa";
        }

        #endregion

        #region Eventos Direct

        /// <summary>
        /// Called from the browser with a group tile key. It removes the SquareGrupo prefix to get
        /// either "favorito" or a numeric group id, loads the matching packagings, and renders them
        /// as product tiles keyed by SquareProduto and the packaging id. jsProduto is then run so
        /// the new tiles respond to clicks. The finally block always unblocks the screen, including
        /// after an error.
        /// </summary>
        [DirectMethod]
        public void Generic_Grupo_Click(string grupo)
        {
            try
            {
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(Contracts.PelnoDexEntity)))
                {
                    IList<ProdutoEmbalagemVO> produtos;
                    int id;
                    // For a key of SquareGrupo followed by "15", grupoExtract is "15" and the
                    // group id is 15.
                    string grupoExtract = grupo.Substring(GourmetUtils.SquareGrupo.Length);
                    if (grupoExtract != "favorito")
                    {
                        id = grupoExtract.ToInteger();
                        produtos = GourmetBusiness.GetProdutoEmbalagemList(em, id);
                    }
                    else
                    {
                        produtos = GourmetBusiness.GetProdutoEmbalagemMesaFavoritoList(em);
                    }
                    string divProdutos = string.Empty;
                    foreach (ProdutoEmbalagemVO p in produtos)
                    {
                        // A null description is shown as "Sem Descrição". The image is looked up
                        // by the product id, not the packaging id.
                        divProdutos += String.Format(
                            GourmetUtils.divProdutoBase,
                            p.Descricao ?? "Sem Descrição",
                            GourmetUtils.SquareProduto,
                            p.Id,
                            ImagemUtils.GetImagemItem(em, Request.Url, p.Produto.Id, Business.Enums.ImageConfigEnum.ProdutoMesa, false)
                        );
                    }
                    this.pnlProdutos.Html = divProdutos;

                    ControlUtils.Call(String.Format(GourmetUtils.jsProduto));
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
            finally
            {
                ControlUtils.Call(ExtHelper.UnblockScreen());
            }
        }

        /// <summary>
        /// Opens the confirmation card for a product tile. The tile key is saved in
        /// hiddenProdutoMemo first. If the table or seller is missing, VirtualEnter or
        /// AutenticarVendedor can then replay this click once the missing piece is supplied. With
        /// both present, it checks the table, stores the packaging id, fills the price panels, and
        /// sends the additional, remover and modifier lists plus extra flags to the client script.
        /// It then switches pnlCard to its second card.
        /// </summary>
        [DirectMethod]
        public void Generic_Produto_Click(string produto)
        {
            try
            {
                // The memo is set before the checks so that the early returns below keep the
                // pending product.
                this.hiddenProdutoMemo.SetValueCall(produto);

                if (StringUtils.IsEmpty(this.txtIdMesa.Text))
                {
                    ControlUtils.ShowNotification("Informe uma mesa.", Icon.Information, 3500);
                    ControlUtils.Call(GetAtivarMesaScript());

                    return;
                }

                // With no seller signed in, the login window opens. AutenticarVendedor replays
                // this method from the memo after a successful sign-in.
                if (StringUtils.IsEmpty(this.hiddenWinVendedorPrimaryKey.StatelessValue.ToString()))
                {
                    ControlUtils.ShowNotificationError("Pedido não está aberto.");
                    this.btnAbrirPedido_Click(null, null);

                    return;
                }

                // The memo is cleared once the table and seller are present. An invalid table
                // therefore does not cause a replay later.
                this.hiddenProdutoMemo.SetValueCall("");

                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(Contracts.PelnoDexEntity)))
                {
                    EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

                    ComandaVO comanda = GourmetBusiness.GetComanda(em, this.txtIdMesa.Text.ToDouble());
                    if (comanda == null)
                    {
                        MessageUtils.ShowMessageBox("Mesa invalida!", "Atenção", MessageBox.Icon.WARNING, GetAtivarMesaScript());

                        return;
                    }

                    // Removes the SquareProduto prefix added by Generic_Grupo_Click, leaving the
                    // packaging id.
                    int id = produto.Substring(GourmetUtils.SquareProduto.Length).ToInteger();
                    // AtualizaValor reads this hidden field to find the packaging whose price it
                    // shows.
                    this.hiddenProdutoPrimaryKey.SetValueCall(id);
                    this.AtualizaValor();

                    ProdutoEmbalagemVO produtoEmbalagem = GourmetBusiness.GetProdutoEmbalagem(em, id);
                    this.pnlImagemConfirmacao.Html = String.Format(GourmetUtils.divImagemConfirmacao, ImagemUtils.GetImagemItem(Request.Url, produtoEmbalagem.Produto.Id, Business.Enums.ImageConfigEnum.ProdutoAtendimento, false));

                    // Clears the previous product's option selections on the client before the new
                    // lists are configured.
                    ControlUtils.Call("clearAdicionais();");

                    // GetJson always returns all three keys, so the lookups below cannot miss.
                    Dictionary<ProdutoAdicionalTipoEnum, List<object>> ResponsePostBackJson = this.GetJson(produtoEmbalagem, "adicional");

                    string listAdicional = JSON.Serialize(ResponsePostBackJson[ProdutoAdicionalTipoEnum.Adicional]);
                    ControlUtils.Call("config_adicionais(" + listAdicional + ");");

                    string listRemovedor = JSON.Serialize(ResponsePostBackJson[ProdutoAdicionalTipoEnum.Removedor]);
                    ControlUtils.Call("config_removedores(" + listRemovedor + ");");

                    string listModificador = JSON.Serialize(ResponsePostBackJson[ProdutoAdicionalTipoEnum.Modificador]);
                    ControlUtils.Call("config_modificadores(" + listModificador + ");");

                    // Only the fractional-stock flag of the packaging is sent as extra
                    // information.
                    var extra = new
                    {
                        IsEstoqueFracionado = produtoEmbalagem.IsEstoqueFracionado,
                    };

                    var serialized = JSON.Serialize(extra);

                    ControlUtils.Call(String.Format("config_extraInfos({0});", serialized));

                    // Card 1 of pnlCard is the product confirmation view. Card 0 is the product
                    // list and card 2 is the table map.
                    this.pnlCard.ActiveIndex = 1;
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
            finally
            {
                ControlUtils.Call(ExtHelper.UnblockScreen());
            }
        }

        /// <summary>
        /// Refreshes the screen for the table id in txtIdMesa. It has three outcomes. An empty id
        /// clears the comanda key, the header, the total and the product info, shows card 0 and
        /// reloads the grid. An unknown table does the same after a warning and also clears the
        /// typed id. A valid table stores the comanda key, shows the description and total, reloads
        /// the grid, and replays a pending product click from hiddenProdutoMemo. Every path
        /// unblocks the screen.
        /// </summary>
        [DirectMethod]
        public void VirtualEnter()
        {
            if (StringUtils.IsEmpty(this.txtIdMesa.Text))
            {
                this.hiddenComandaPrimaryKey.SetValueCall(string.Empty);
                this.pnlMesaDescricao.Html = String.Format(GourmetUtils.divMesaDescricao, string.Empty);
                this.pnlMesaTotal.Html = String.Format(GourmetUtils.divMesaTotal, string.Empty);
                this.pnlProdutoInfo.Html = string.Empty;
                this.pnlCard.ActiveIndex = 0;

                this.gridProdutos.Reload();

                ControlUtils.Call(ExtHelper.UnblockScreen());

                return;
            }

            EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

            // Unlike Generic_Produto_Click, this lookup uses the overload without an entity
            // manager.
            ComandaVO comanda = GourmetBusiness.GetComanda(this.txtIdMesa.Text.ToDouble());
            if (comanda == null)
            {
                MessageUtils.ShowMessageBox("Mesa Inválida!", "Atenção", MessageBox.Icon.WARNING, GetAtivarMesaScript());

                this.hiddenComandaPrimaryKey.SetValueCall(string.Empty);
                this.txtIdMesa.Text = string.Empty;
                this.pnlMesaDescricao.Html = String.Format(GourmetUtils.divMesaDescricao, string.Empty);
                this.pnlMesaTotal.Html = String.Format(GourmetUtils.divMesaTotal, string.Empty);
                this.pnlProdutoInfo.Html = string.Empty;
                this.pnlCard.ActiveIndex = 0;

                this.gridProdutos.Reload();

                ControlUtils.Call(ExtHelper.UnblockScreen());

                return;
            }

            // gridProdutos_PrepareGridFilters reads this key to find the attendance, so it is set
            // before the grid reload below.
            this.hiddenComandaPrimaryKey.SetValueCall(comanda.Id);

            // The table total is formatted as currency with 2 decimals.
            string mesaValorTotal = FormaterUtils.FormatCurrency(GourmetBusiness.GetMesaValorTotal(comanda), 2);
            this.pnlMesaDescricao.Html = String.Format(GourmetUtils.divMesaDescricao, comanda.Descricao);
            this.pnlMesaTotal.Html = String.Format(GourmetUtils.divMesaTotal, mesaValorTotal);

            this.pnlCard.ActiveIndex = 0;

            this.gridProdutos.Reload();
            ControlUtils.Call(ExtHelper.UnblockScreen());

            // Replays a product click that was stopped earlier because no table was entered.
            // Generic_Produto_Click stops again if the seller is still missing.
            if (
                !this.hiddenProdutoMemo.StatelessValue.ToString().IsEmpty()
            )
            {
                this.Generic_Produto_Click(this.hiddenProdutoMemo.StatelessValue.ToString());
            }
        }

        /// <summary>
        /// Fills the product info panels for the packaging stored in hiddenProdutoPrimaryKey. The
        /// unit sale price comes from the price formation for the logged-in company. The quantity,
        /// additional total and product total start as 0 and 0,00 in elements with fixed ids, which
        /// the client script can update as options change.
        /// </summary>
        [DirectMethod]
        public void AtualizaValor()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(Contracts.PelnoDexEntity)))
            {
                int id = this.hiddenProdutoPrimaryKey.StatelessValue.FormatString().ToInteger();

                ProdutoEmbalagemVO produtoEmbalagem = GourmetBusiness.GetProdutoEmbalagem(em, id);

                FormacaoPrecoVO formacaoPreco = GourmetBusiness.GetFormacaoPreco(em, PageUtils.GetEmpresaLogada(this.Page), produtoEmbalagem);

                // Only the sale price of the price formation is shown.
                string valor = FormaterUtils.FormatDecimal(formacaoPreco.PrecoVenda);

                this.pnlInfoDescricao.Html = String.Format("<div class='div-produto-info'>{0}</div>", produtoEmbalagem.Descricao);

                this.pnlInfoValor.Html = String.Format(
                    "<div id='div-valor-produto' class='css-info-unitario-valor'>{0}</div>" +
                    "<div style='display: none;' id='div-quantidade-produto'>0</div>",
                    valor
                );

                this.pnlInfoAdicional.Html = "<div id='div-adicional-valor-total' class='css-info-adicional-valor'>0,00</div>";

                this.pnlInfoTotal.Html = "<div id='div-total-produto' class='css-info-total-valor'>0,00</div>";
            }
        }

        /// <summary>
        /// Returns client script that shows the on-screen table keypad ('VirtualKey') and sets its
        /// isVisible flag. It is passed to message boxes as their fourth argument, and
        /// btnConferencia_Click and Generic_Produto_Click call it directly.
        /// </summary>
        private string GetAtivarMesaScript()
        {
            return @"
                $(document.getElementById('VirtualKey')).show();
                document.getElementById('VirtualKey').isVisible = true;
            ";
        }

        /// <summary>
        /// Routes the login window's OK. A table in hiddenMesaMemo means the window was opened for
        /// a check print. Otherwise the sign-in is for taking an order.
        /// </summary>
        private void btnWindowOk_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (!this.hiddenMesaMemo.StatelessValue.ToString().IsEmpty())
                {
                    this.AutenticarConferencia();
                }
                else
                {
                    this.AutenticarVendedor();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Signs in a seller for a check print. On success it stores the seller key in session and
        /// in the hidden field, hides the window, shows button card 1 and locks the table field. It
        /// then calls btnConferencia_Click, which now passes its seller check. Unlike
        /// AutenticarVendedor, it does not check whether another seller holds an open order on the
        /// table.
        /// </summary>
        private void AutenticarConferencia()
        {
            if (StringUtils.IsEmpty(this.txtLoginVendedor.Text))
            {
                MessageUtils.ShowMessageBox("Informe o vendedor.", "Antenção", MessageBox.Icon.NONE, this.txtLoginVendedor.SetFocus());
            }
            else
            {
                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

                // The login field holds the seller's number.
                VendedorVO vendedor = GourmetBusiness.GetVendedor(empresa, this.txtLoginVendedor.Text.ToDouble());
                if (!VendedorBusiness.IsVendedorAutenticado(vendedor, this.txtSenhaUsuario.Text))
                {
                    // Both fields are cleared on a failed password, so the user has to type them
                    // again.
                    this.txtLoginVendedor.Text = "";
                    this.txtSenhaUsuario.Text = "";

                    MessageUtils.ShowMessageBox("Vendedor inválido!", "Antenção", MessageBox.Icon.WARNING, this.txtLoginVendedor.SetFocus());

                    return;
                }

                // The session value and the hidden field are written together, because
                // GetVendedorAutenticadoKey accepts the hidden key only when both match.
                this.Session[SessionVendedorAutenticado] = vendedor.PrimaryKey.ToString();
                this.hiddenWinVendedorPrimaryKey.SetValueCall(vendedor.PrimaryKey);

                this.windowUsuario.Hide();
                this.pnlCardBotao.ActiveIndex = 1;
                this.DesativarIdMesa();

                // btnConferencia_Click does not read its sender or event arguments, so nulls are
                // passed.
                this.btnConferencia_Click(null, null);
            }
        }

        /// <summary>
        /// Signs in a seller to take orders on the current table. After the password check, it
        /// refuses the sign-in when the table's attendance already has an unsent, uncancelled item
        /// from a different seller, and names that seller. On success it stores the seller key like
        /// AutenticarConferencia, locks the table field, and replays a pending product click from
        /// hiddenProdutoMemo.
        /// </summary>
        private void AutenticarVendedor()
        {
            if (StringUtils.IsEmpty(this.txtLoginVendedor.Text))
            {
                MessageUtils.ShowMessageBox("Informe o vendedor.", "Antenção", MessageBox.Icon.NONE, this.txtLoginVendedor.SetFocus());
            }
            else
            {
                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

                VendedorVO vendedor = GourmetBusiness.GetVendedor(empresa, this.txtLoginVendedor.Text.ToDouble());
                if (!VendedorBusiness.IsVendedorAutenticado(vendedor, this.txtSenhaUsuario.Text))
                {
                    this.txtLoginVendedor.Text = "";
                    this.txtSenhaUsuario.Text = "";

                    MessageUtils.ShowMessageBox("Vendedor inválido!", "Antenção", MessageBox.Icon.WARNING, this.txtLoginVendedor.SetFocus());

                    return;
                }

                ComandaVO comanda = GourmetBusiness.GetComanda(this.txtIdMesa.Text.ToDouble());
                AtendimentoVO atendimento = GourmetBusiness.GetAtendimento(
                    empresa,
                    null,
                    null,
                    comanda,
                    false
                );

                if (atendimento != null)
                {
                    AtendimentoItemVO atendimentoItemVO = new AtendimentoItemVO();

                    // Loads one matching item, fetching only the seller id and name of its order
                    // for the message below.
                    AtendimentoItemVO item = EntityUtils.GetEntityByCriteria(
                        atendimentoItemVO,
                        ExpressionList.New(
                            () => atendimentoItemVO.AtendimentoMesaPedido.Vendedor.Id,
                            () => atendimentoItemVO.AtendimentoMesaPedido.Vendedor.PessoaFisica.Pessoa.NomeRazao
                        ),
                        DetachedCriteria.New(
                            () => atendimentoItemVO.Atendimento.Id == atendimento.Id,
                            () => atendimentoItemVO.AtendimentoMesaPedido.IsCancelado == false,
                            () => atendimentoItemVO.AtendimentoMesaPedido.IsEnviado == false
                        )
                    );

                    // For example, if the open item belongs to seller 5 and seller 8 signs in, the
                    // sign-in is refused. Seller 5 signing in, or a table with no open item,
                    // continues.
                    if (
                        item != null &&
                        item.AtendimentoMesaPedido.Vendedor.Id != vendedor.Id
                    )
                    {
                        MessageUtils.ShowMessageBox(String.Format("Pedido aberto para o vendedor [{0}] {1}", item.AtendimentoMesaPedido.Vendedor.Id, item.AtendimentoMesaPedido.Vendedor.PessoaFisica.Pessoa.NomeRazao), "Atenção", MessageBox.Icon.NONE, this.txtLoginVendedor.SetFocus());

                        return;
                    }
                }

                this.Session[SessionVendedorAutenticado] = vendedor.PrimaryKey.ToString();
                this.hiddenWinVendedorPrimaryKey.SetValueCall(vendedor.PrimaryKey);

                this.windowUsuario.Hide();
                this.pnlCardBotao.ActiveIndex = 1;
                this.DesativarIdMesa();

                // Resumes the product the user tapped before the login window opened.
                if (!this.hiddenProdutoMemo.StatelessValue.ToString().IsEmpty())
                {
                    this.Generic_Produto_Click(this.hiddenProdutoMemo.StatelessValue.ToString());
                }
            }
        }

        /// <summary>
        /// Disables the table panel and hides its clear buttons, so the table cannot change while
        /// an order or the map is active. AtivarIdMesa reverses this.
        /// </summary>
        private void DesativarIdMesa()
        {
            this.pnlIdMesaCartao.Disabled = true;
            ControlUtils.Call("$('.limpar-pnlIdMesa').hide();");
        }

        /// <summary>
        /// Opens the seller login window after checking that a table is entered and exists.
        /// btnConferencia_Click and Generic_Produto_Click also call it with null arguments, which
        /// it does not read.
        /// </summary>
        private void btnAbrirPedido_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (StringUtils.IsEmpty(this.txtIdMesa.Text))
                {
                    MessageUtils.ShowMessageBox("Informe uma mesa.", "Atenção", MessageBox.Icon.WARNING, GetAtivarMesaScript());
                    this.txtIdMesa.Focus();

                    return;
                }

                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

                if (GourmetBusiness.GetComanda(this.txtIdMesa.Text.ToDouble()) == null)
                {
                    MessageUtils.ShowMessageBox("Mesa inválida!", "Atenção", MessageBox.Icon.WARNING, GetAtivarMesaScript());

                    return;
                }

                // Clears login and password left in the window from an earlier sign-in.
                ControlUtils.LimpaTodosOsCamposNoContainer(this.windowUsuario);

                this.windowUsuario.Show();
                this.txtLoginVendedor.SetFocus();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Adds the confirmed product to the table's open order. It first checks for a seller key,
        /// a non-zero quantity and a table. Inside one transaction it then resolves the comanda,
        /// the chosen options from the client JSON, the seller from the session-checked key, the
        /// packaging, the attendance and the order. The attendance and order are fetched through
        /// GourmetBusiness with the flags shown, and then the item is included. An exception
        /// returned in Item3 is rethrown so the transaction rolls back. On success the screen
        /// returns to the product list with quantity 0.
        /// </summary>
        private void btnOk_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (StringUtils.IsEmpty(this.hiddenWinVendedorPrimaryKey.StatelessValue.ToString()))
                {
                    MessageUtils.ShowMessageBox("Informe o vendedor.", "Atenção", MessageBox.Icon.NONE);
                    return;
                }

                decimal quantidade = this.txtQuantidade.Text.ToDecimalPTBR();

                // Only exactly zero is rejected here.
                if (quantidade == 0)
                {
                    MessageUtils.ShowMessageBox("Informe a quantidade.", "Atenção", MessageBox.Icon.NONE);
                    return;
                }

                if (StringUtils.IsEmpty(this.txtIdMesa.Text))
                {
                    MessageUtils.ShowMessageBox("Informe a mesa.", "Atenção", MessageBox.Icon.NONE);
                    return;
                }

                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(Contracts.PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
                        UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                        ComandaVO comanda = GourmetBusiness.GetComanda(this.txtIdMesa.Text.ToDouble());
                        if (comanda == null)
                        {
                            // The rollback happens before returning, because this early exit does
                            // not pass through the catch block.
                            em.RollbackTransaction();
                            MessageUtils.ShowMessageBox("Mesa inválida!", "Atenção", MessageBox.Icon.WARNING);

                            return;
                        }

                        List<AtendimentoItemAdicionalVO> listAdicional = null;
                        // The parameter is null when the client sent no "adicional" value. The
                        // item is then included with a null option list.
                        if (e.ExtraParams["adicional"] != null)
                        {
                            listAdicional = GourmetBusiness.GetAdicionaisByJson(em, e.ExtraParams["adicional"]);
                        }

                        // Only the primary key is set on this seller object.
                        // GetVendedorAutenticadoKey throws when the posted key does not match the
                        // session, which rolls back through the catch below.
                        VendedorVO vendedor = new VendedorVO();
                        vendedor.SetPrimaryKey(this.GetVendedorAutenticadoKey());

                        int produtoId = this.hiddenProdutoPrimaryKey.StatelessValue.FormatString().ToInteger();
                        ProdutoEmbalagemVO produtoEmbalagem = GourmetBusiness.GetProdutoEmbalagem(em, produtoId);

                        AtendimentoVO atendimento = GourmetBusiness.GetAtendimento(
                            em,
                            empresa,
                            usuario,
                            vendedor,
                            comanda,
                            true
                        );

                        var atendimentoMesa = GourmetBusiness.GetAtendimentoMesaPedido(
                            em,
                            empresa,
                            usuario,
                            vendedor,
                            atendimento,
                            null,
                            false,
                            true
                        );

                        // IncluirAtedimentoItem returns a tuple whose third item carries any
                        // failure as an exception.
                        var erroEx = GourmetBusiness.IncluirAtedimentoItem(em, empresa, vendedor.Id.ToDouble(), comanda.Id.ToDouble(), produtoEmbalagem.Id.ToDouble(), quantidade, false, atendimentoMesaPedido: atendimentoMesa, atendimentoItemAdicionalList: listAdicional);
                        if (erroEx.Item3 != null)
                        {
                            throw erroEx.Item3;
                        }

                        em.CommitTransaction();

                        // VirtualEnter runs after the commit, so the table total and the grid
                        // include the new item.
                        VirtualEnter();

                        this.txtQuantidade.Text = "0";
                        this.pnlCard.ActiveIndex = 0;
                    }
                    catch (Exception err)
                    {
                        em.RollbackTransaction();
                        ControlUtils.ShowApplicationError(err);
                    }
                    finally
                    {
                        // The screen is unblocked here as well as in the button's Complete
                        // handler, so it unblocks even when an error message is shown.
                        ControlUtils.Call(ExtHelper.UnblockScreen());
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures in the checks that run before the inner transaction block.
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Sends the table's pending order. The table field is unlocked first. The comanda comes
        /// from the hidden key and the seller from the session-checked key, and the user is
        /// resolved from the company and seller ids. When EnviarAtendimentoMesa returns an error,
        /// FinalizaPedido clears the seller key before the exception, so the user must sign in
        /// again even after a failed send. On success it commits, finalises, refreshes through
        /// VirtualEnter and returns to button card 0.
        /// </summary>
        private void btnEnviarAtendimentoMesa_Click(object sender, DirectEventArgs e)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(Contracts.PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    this.AtivarIdMesa();

                    ComandaVO comanda = EntityUtils.NewLoadedByPrimaryKey<ComandaVO>(this.hiddenComandaPrimaryKey.StatelessValue.FormatString());

                    EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
                    VendedorVO vendedor = EntityUtils.NewLoadedByPrimaryKey<VendedorVO>(this.GetVendedorAutenticadoKey());
                    double empresaId = empresa.Id.Value;
                    double vendedorId = vendedor.Id.Value;
                    UsuarioVO usuario = GourmetBusiness.GetUsuarioLogado(em, empresaId, vendedorId);

                    // A non-null ErrorReturn means the send was refused and is turned into an
                    // exception.
                    ErrorReturn error = GourmetBusiness.EnviarAtendimentoMesa(em, empresa, comanda, vendedor, usuario);
                    if (error != null)
                    {
                        this.FinalizaPedido();
                        throw new Exception(error.Message);
                    }

                    em.CommitTransaction();

                    this.FinalizaPedido();

                    this.VirtualEnter();
                    ControlUtils.ShowNotification("Pedido enviado com sucesso.", Icon.Information, 3500);
                    this.pnlCardBotao.ActiveIndex = 0;
                }
                catch (Exception ex)
                {
                    em.RollbackTransaction();
                    ControlUtils.ShowNotificationError(ex);
                }
            }
        }

        /// <summary>
        /// Cancels the table's pending order. It has the same shape as
        /// btnEnviarAtendimentoMesa_Click: the table field is unlocked, the seller key is cleared
        /// on error or success, and the transaction is committed only when CancelarAtendimentoMesa
        /// returns no error.
        /// </summary>
        private void btnCancelarAtendimentoMesa_Click(object sender, DirectEventArgs e)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(Contracts.PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    this.AtivarIdMesa();

                    ComandaVO comanda = EntityUtils.NewLoadedByPrimaryKey<ComandaVO>(this.hiddenComandaPrimaryKey.StatelessValue.FormatString());

                    EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
                    VendedorVO vendedor = EntityUtils.NewLoadedByPrimaryKey<VendedorVO>(this.GetVendedorAutenticadoKey());
                    double empresaId = empresa.Id.Value;
                    double vendedorId = vendedor.Id.Value;
                    UsuarioVO usuario = GourmetBusiness.GetUsuarioLogado(em, empresaId, vendedorId);

                    ErrorReturn error = GourmetBusiness.CancelarAtendimentoMesa(em, empresa, comanda, vendedor, usuario);
                    if (error != null)
                    {
                        this.FinalizaPedido();
                        throw new Exception(error.Message);
                    }

                    em.CommitTransaction();

                    this.FinalizaPedido();

                    this.VirtualEnter();
                    ControlUtils.ShowNotification("Pedido cancelado com sucesso.", Icon.Information, 3500);
                    this.pnlCardBotao.ActiveIndex = 0;
                }
                catch (Exception ex)
                {
                    em.RollbackTransaction();
                    ControlUtils.ShowNotificationError(ex);
                }
            }
        }

        /// <summary>
        /// Confirmation callback for cancelling a closed item. A "no" answer (false) does nothing.
        /// A "yes" answer subscribes the release control's handlers, including VerificarLiberacoes,
        /// which goes to VerificarCancelarProdutoMesa. It then clears the control's current
        /// releases and raises the verification, so a supervisor release is requested for the
        /// selected row.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento.Mesa", ShowMask = true)]
        public void btnCancelarProdutoFechado_Click(bool value)
        {
            if (value == false)
            {
                return;
            }

            try
            {
                this.OperacaoLiberacaoControl.SupervisorPodeLiberar += this.SupervisorPodeLiberar;
                this.OperacaoLiberacaoControl.LiberacaoAceita += this.CancelarProdutoMesa;
                this.OperacaoLiberacaoControl.VerificarLiberacoes += this.VerificarCancelarProdutoMesa;

                this.OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                this.OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Cancels an item whose order has not been sent, without a supervisor. Only the id,
        /// attendance id, state and sent flag of the selected row are loaded. With no row selected,
        /// it shows a message. An item from a sent order stops here and must go through the
        /// supervisor confirmation of btnCancelarProdutoFechado_Click.
        /// </summary>
        private void btnCancelarProdutoAberto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                AtendimentoItemVO entityInstance = new AtendimentoItemVO();
                AtendimentoItemVO atendimentoItem = this.gridProdutos.GetSelectedEntity<AtendimentoItemVO>(
                    ExpressionList.New(
                        () => entityInstance.Id,
                        () => entityInstance.Atendimento.Id,
                        () => entityInstance.Estado,
                        () => entityInstance.AtendimentoMesaPedido.IsEnviado
                    )
                );

                if (atendimentoItem == null)
                {
                    throw new Exception("Selecione o produto que deseja cancelar");
                }

                if (atendimentoItem.AtendimentoMesaPedido.IsEnviado)
                {
                    throw new Exception();
                }

                // Passes the row already loaded, so CancelarProdutoMesa does not read the grid
                // selection again.
                this.CancelarProdutoMesa(atendimentoItem);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Callback from the release control. It keeps the accepted supervisor for
        /// CancelarProdutoMesa and always answers true.
        /// </summary>
        public bool SupervisorPodeLiberar(
            SupervisorOperacionalVO supervisor,
            SupervisorOperacaoLiberacaoVO operacaoLiberacao
        )
        {
            try
            {
                this.SupervisorOperacional = supervisor;

                return true;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);

                return false;
            }
        }

        /// <summary>
        /// Parameterless form for the LiberacaoAceita event. Passing null makes CancelarProdutoMesa
        /// use the selected grid row.
        /// </summary>
        private void CancelarProdutoMesa()
        {
            this.CancelarProdutoMesa(null);
        }

        /// <summary>
        /// Cancels one item in its own transaction. It chooses who cancels: the supervisor's user
        /// when one was accepted in this request, replaced by the seller's user when a seller key
        /// is posted. For example, with an accepted supervisor and an order open for a seller, the
        /// seller's user is passed. With no seller key, the seller argument stays null. The item is
        /// the argument or, when null, the selected grid row. On success it commits and refreshes
        /// through VirtualEnter.
        /// </summary>
        private void CancelarProdutoMesa(AtendimentoItemVO atendimentoItem)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(Contracts.PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
                    VendedorVO vendedor = null;
                    UsuarioVO usuario = null;

                    if (this.SupervisorOperacional != null)
                        usuario = this.SupervisorOperacional.Usuario;

                    // When a seller key is posted, it must match the session key, or
                    // GetVendedorAutenticadoKey throws.
                    if (!StringUtils.IsEmpty(this.hiddenWinVendedorPrimaryKey.StatelessValue.ToString()))
                    {
                        vendedor = EntityUtils.NewLoadedByPrimaryKey<VendedorVO>(this.GetVendedorAutenticadoKey());
                        double empresaId = empresa.Id.Value;
                        double vendedorId = vendedor.Id.Value;
                        usuario = GourmetBusiness.GetUsuarioLogado(em, empresaId, vendedorId);
                    }

                    // The release path reaches here with null, so the row is read from the grid
                    // selection at acceptance time.
                    if (atendimentoItem == null)
                    {
                        AtendimentoItemVO entityInstance = new AtendimentoItemVO();
                        atendimentoItem = this.gridProdutos.GetSelectedEntity<AtendimentoItemVO>(
                            ExpressionList.New(
                                () => entityInstance.Id,
                                () => entityInstance.Atendimento.Id
                            )
                        );

                        if (atendimentoItem == null)
                        {
                            throw new Exception("Selecione o produto que deseja cancelar");
                        }
                    }

                    // A non-null ErrorReturn from the business call is turned into an exception
                    // and shown as a notification.
                    ErrorReturn error = GourmetBusiness.CancelarAtendimentoItem(em, empresa, vendedor, usuario, atendimentoItem.Atendimento.Id.ToDouble(), atendimentoItem.Id.ToDouble());
                    if (error != null)
                    {
                        throw new Exception(error.Message);
                    }

                    em.CommitTransaction();

                    this.VirtualEnter();

                    ControlUtils.ShowNotification("Item cancelado com sucesso.", Icon.Information, 3500);
                }
                catch (Exception ex)
                {
                    ControlUtils.ShowNotificationError(ex);
                }
            }
        }

        /// <summary>
        /// Verification step of the release control. It requires a selected row and throws a
        /// message when none is selected. It then loads the fields that
        /// SupervisorOperacaoLiberacaoBusiness.CancelarProdutoMesa receives: packaging, product
        /// description, order, comanda, quantity and net total. The release that call returns is
        /// added to the control so a supervisor can approve it.
        /// </summary>
        private void VerificarCancelarProdutoMesa()
        {
            // SelectedIndex is below 0 when no row is selected.
            RowSelectionModel sm = this.gridProdutos.SelectionModel[0] as RowSelectionModel;
            if (sm.SelectedIndex < 0)
                throw new Exception("É necessário selecionar uma linha do grid!");

            AtendimentoItemVO entityInstance = new AtendimentoItemVO();
            AtendimentoItemVO item = this.gridProdutos.GetSelectedEntity<AtendimentoItemVO>(
                ExpressionList.New(
                    () => entityInstance.ProdutoEmbalagem.Id,
                    () => entityInstance.ProdutoEmbalagem.Produto.Descricao,
                    () => entityInstance.AtendimentoMesaPedido.Id,
                    () => entityInstance.Atendimento.Comanda.Id,
                    () => entityInstance.Quantidade,
                    () => entityInstance.ValorTotalLiquido
                )
            );

            this.OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.CancelarProdutoMesa(item));
        }

        /// <summary>
        /// Re-enables the table panel and shows its clear buttons, undoing DesativarIdMesa.
        /// </summary>
        private void AtivarIdMesa()
        {
            this.pnlIdMesaCartao.Disabled = false;
            ControlUtils.Call("$('.limpar-pnlIdMesa').show();");
        }

        /// <summary>
        /// Returns to the product list, resets the quantity to "0" and unlocks the table field.
        /// btnVoltar_Click does the same.
        /// </summary>
        private void btnProdutos_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.pnlCard.ActiveIndex = 0;
                this.txtQuantidade.Text = "0";
                this.AtivarIdMesa();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        private void btnVoltar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.pnlCard.ActiveIndex = 0;
                this.txtQuantidade.Text = "0";
                this.AtivarIdMesa();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Shows the table map. Every comanda view is loaded with the fields of its current
        /// attendance. A table with an attendance is drawn as occupied, with its formatted total
        /// and a running timer. Otherwise it is drawn as free with an empty total. Tiles are keyed
        /// by SquareMesa and the table id, the key that Mapa_Mesa_Click removes. The table field is
        /// locked and card 2 is shown.
        /// </summary>
        private void btnMapa_Click(object sender, DirectEventArgs e)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(Contracts.PelnoDexEntity)))
            {
                try
                {
                    // Clears timers started by an earlier map render before new ones are added for
                    // each occupied table.
                    ControlUtils.Call(String.Format(GourmetUtils.jsClearTimers));

                    ComandaVW entityInstance = new ComandaVW();
                    IList<ComandaVW> comandas = em.GetAllList(
                        entityInstance,
                        ExpressionList.New(
                            () => entityInstance.Atendimento.Id,
                            () => entityInstance.Atendimento.Empresa.Id,
                            () => entityInstance.Atendimento.Cliente.Id,
                            () => entityInstance.Atendimento.Operacao.Id,
                            () => entityInstance.Atendimento.DataHora,
                            () => entityInstance.Atendimento.Hora,
                            () => entityInstance.Atendimento.ValorTotalLiquido
                        )
                    );

                    string divMesas = string.Empty;
                    foreach (ComandaVW c in comandas)
                    {
                        string mesaValorTotal = string.Empty;
                        string classeDivMesa = GourmetUtils.ClassLivre;
                        // Only occupied tables get a value, the occupied class and a timer.
                        if (c != null && c.Atendimento != null)
                        {
                            decimal valorTotalMesa = GourmetBusiness.GetMesaValorTotal(em, c.Atendimento);
                            string tempoMesa = GourmetBusiness.GetMesaTempoTotalStr(c.Atendimento);

                            mesaValorTotal = FormaterUtils.FormatCurrency(valorTotalMesa, 2);
                            classeDivMesa = GourmetUtils.ClassOcupado;

                            // The timer targets the element "div_mapa_tempo_" followed by
                            // SquareMesa and the table id, starting from the elapsed time text of
                            // the attendance.
                            ControlUtils.Call(String.Format(GourmetUtils.jsTimer, tempoMesa, "div_mapa_tempo_" + GourmetUtils.SquareMesa + c.Id));
                        }

                        // The third template argument is always an empty string.
                        divMesas += String.Format(GourmetUtils.divMesa, c.Id, mesaValorTotal, "", classeDivMesa, GourmetUtils.SquareMesa, c.Id);
                    }

                    this.pnlMapa.Html = divMesas;

                    ControlUtils.Call(String.Format(GourmetUtils.jsMesa));

                    this.DesativarIdMesa();
                    this.pnlCard.ActiveIndex = 2;
                }
                catch (Exception ex)
                {
                    ControlUtils.ShowApplicationError(ex);
                }
            }
        }

        /// <summary>
        /// Recomputes the attendance's gross and net totals through AtendimentoBusiness. The net
        /// total is computed after the gross total has been set on the entity, and only these two
        /// fields are saved through the given entity manager.
        /// </summary>
        private void CalcularTotaisAtendimento(IEntityManager em, AtendimentoVO atendimento)
        {
            //calculando valor total bruto
            atendimento.ValorTotalBruto = AtendimentoBusiness.GetValorTotalBruto(em, atendimento);
            //calculando valor total líquido
            atendimento.ValorTotalLiquido = AtendimentoBusiness.GetValorTotalLiquido(em, atendimento);

            em.Save(
                atendimento,
                () => atendimento.ValorTotalBruto,
                () => atendimento.ValorTotalLiquido
            );
        }

        /// <summary>
        /// Ends the seller's session on the order by clearing the hidden seller key. Later actions
        /// that need a seller then open the login window again, and the grid is reloaded.
        /// </summary>
        private void FinalizaPedido()
        {
            this.hiddenWinVendedorPrimaryKey.SetValueCall("");
            this.gridProdutos.Reload();
        }

        /// <summary>
        /// Called from the browser to drop the current table and seller. The table id is emptied
        /// first, so VirtualEnter takes its clearing path.
        /// </summary>
        [DirectMethod]
        public void FinalizaAtendimento()
        {
            try
            {
                this.txtIdMesa.Text = "";
                this.hiddenWinVendedorPrimaryKey.SetValueCall("");

                this.VirtualEnter();

                ControlUtils.Call(ExtHelper.UnblockScreen());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Called when a map tile is clicked. It removes the SquareMesa prefix to get the table id,
        /// loads that table through VirtualEnter, unlocks the table field and shows the product
        /// list. The screen is always unblocked at the end.
        /// </summary>
        [DirectMethod]
        public void Mapa_Mesa_Click(string mesa)
        {
            try
            {
                // For a tile key of SquareMesa followed by "7", the table id is "7".
                string idMesa = mesa.Substring(GourmetUtils.SquareMesa.Length);
                this.txtIdMesa.Text = idMesa;

                this.VirtualEnter();

                this.AtivarIdMesa();

                this.pnlCard.ActiveIndex = 0;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
            finally
            {
                ControlUtils.Call(ExtHelper.UnblockScreen());
            }
        }

        /// <summary>
        /// Enter key of the login window's on-screen keyboard. An empty login focuses the login
        /// field, and an empty password focuses the password field. With both filled, it uses the
        /// same routing as btnWindowOk_Click.
        /// </summary>
        [DirectMethod]
        public void VirtualUsuarioEnter()
        {
            try
            {
                if (this.txtLoginVendedor.Text == "")
                {
                    this.txtLoginVendedor.Focus();

                    ControlUtils.Call(ExtHelper.UnblockScreen());

                    return;
                }

                if (this.txtSenhaUsuario.Text == "")
                {
                    this.txtSenhaUsuario.Focus();

                    ControlUtils.Call(ExtHelper.UnblockScreen());

                    return;
                }

                if (!this.hiddenMesaMemo.StatelessValue.ToString().IsEmpty())
                {
                    this.AutenticarConferencia();
                }
                else
                {
                    this.AutenticarVendedor();
                }

                ControlUtils.Call(ExtHelper.UnblockScreen());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Enter key of the supervisor keyboard. An empty password puts focus back on the field.
        /// Otherwise it only hides the keyboard and does not submit the release.
        /// </summary>
        [DirectMethod]
        public void VirtualSupervisorEnter()
        {
            try
            {
                if (this.OperacaoLiberacaoControl.txtSenhaSupervisor.Text == "")
                {
                    this.OperacaoLiberacaoControl.txtSenhaSupervisor.Focus();

                    ControlUtils.Call(ExtHelper.UnblockScreen());

                    return;
                }

                ControlUtils.Call("$(document.getElementById('VirtualKeySupervisor')).hide(); document.getElementById('VirtualKeySupervisor').isVisible = false;");

                ControlUtils.Call(ExtHelper.UnblockScreen());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        #region Tabela

        /// <summary>
        /// Rebuilds the grid's pre-filters before each load. Cancelled items are always excluded.
        /// The rows are limited to the attendance of the current comanda. When there is no comanda
        /// key, or the comanda has no attendance, the attendance id filter is set to -1 so no
        /// table's items are listed.
        /// </summary>
        private void gridProdutos_PrepareGridFilters()
        {
            AtendimentoItemVO entityInstance = new AtendimentoItemVO();

            // gridProdutos stores its pre-filters in HiddenPreFilters, which Page_Load assigned to
            // it. Clearing first keeps a previous table's filter from stacking with the new one.
            this.HiddenPreFilters.Clear();

            gridProdutos.AddPreFilter(() => entityInstance.Estado != AtendimentoItemEstadoEnum.Cancelado);

            if (!StringUtils.IsEmpty(this.hiddenComandaPrimaryKey.StatelessValue.FormatString()))
            {
                ComandaVO comanda = new ComandaVO();
                // The comanda is not loaded from the database. Only its key and the logged-in
                // company are set for the attendance lookup.
                comanda.SetPrimaryKey(this.hiddenComandaPrimaryKey.StatelessValue.FormatString());
                comanda.Empresa = PageUtils.GetEmpresaLogada(this.Page);
                AtendimentoVO atendimento = GourmetBusiness.GetAtendimento(
                    PageUtils.GetEmpresaLogada(this.Page),
                    null,
                    null,
                    comanda,
                    false
                );

                if (atendimento != null)
                    gridProdutos.AddPreFilter(() => entityInstance.Atendimento.Id, atendimento.Id, true);
                else
                    gridProdutos.AddPreFilter(() => entityInstance.Atendimento.Id, -1, true);
            }
            else
            {
                gridProdutos.AddPreFilter(() => entityInstance.Atendimento.Id, -1, true);
            }
        }

        /// <summary>
        /// Sets up the item grid as a single-column card list. Automatic loading, pagination, the
        /// footer, hover tracking and tooltips are turned off, and rows are ordered by item id
        /// descending, so the newest item is on top. The one column renders the whole item as HTML.
        /// The ExtraExpressions list loads every field the renderer reads.
        /// </summary>
        private void gridProdutos_FrmLoad(ConsultaEventArgs args)
        {
            AtendimentoItemVO entityInstance = new AtendimentoItemVO();

            // The store loads only when Reload is called, which happens after a table has been
            // resolved.
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Visible = false;
            args.GridPanel.TrackMouseOver = false;
            args.GridPanel.HideToolTip = true;
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(
                () => entityInstance.Id
            );

            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance,
                new ColumnMetaData()
                {
                    Sortable = false,
                    Header = "Detalhes",
                    Fixed = false,
                    Width = 1,
                    Renderer = new DelegateTextRenderer()
                    {
                        Delegate = (object x) =>
                        {
                            AtendimentoItemVO item = (AtendimentoItemVO)x;

                            // Choosing the send icon: an item with no order shows as sent. For an
                            // item with an order, cancelled sets the cancel icon and sent then
                            // overrides it, so an order that is both shows as sent. An order that
                            // is neither keeps the hourglass icon.
                            string classeEstado = "";
                            string classeEnvio = "css-class-icon-ampulheta";
                            if (item.AtendimentoMesaPedido == null)
                            {
                                classeEnvio = "css-class-icon-envio-enviado";
                            }
                            else
                            {
                                if (item.AtendimentoMesaPedido.IsCancelado)
                                    classeEnvio = "css-class-icon-envio-cancelado";

                                if (item.AtendimentoMesaPedido.IsEnviado)
                                    classeEnvio = "css-class-icon-envio-enviado";
                            }

                            // A cancelled item state adds the red cross, apart from the send icon.
                            if (item.Estado == AtendimentoItemEstadoEnum.Cancelado)
                                classeEstado = "css-class-icon-RedCross";

                            string adicional = "";
                            // Items with additionals get a button that calls AdicionalExpand with
                            // the item id, and an empty div_adicional_{id} container for the
                            // expanded content.
                            if (item.HasAdicional)
                            {
                                adicional = String.Format(
                                    "\r\n" +
                                    "                                    <div id='div_button'>\r\n" +
                                    "                                        <button id='btnAdicional_{0}' type='button' onclick='AdicionalExpand({0})' class='css-class-icon-Reticencias' style='width: 30px; height: 30px; background-position: center !important; border: none;'></button>\r\n" +
                                    "                                    </div>                         \r\n" +
                                    "                                    <div id='div_adicional_{0}'> </div>\r\n" +
                                    "                                ",
                                    item.Id
                                );
                            }

                            // Placeholders: {8} is the packaging id shown in brackets, {0} the
                            // description, {1} the quantity with up to four decimals, {2} and {4}
                            // the unit and total net values with two decimals, {3} the group, {5}
                            // and {6} the icon classes, {7} the order id or 0, and {9} the
                            // additional block. A quantity of 2 prints as "2" and 1.25 as "1.25",
                            // using the current culture's decimal separator.
                            return String.Format(
                                "\r\n" +
                                "                            <div class='order'>                                 \r\n" +
                                "                                <div>\r\n" +
                                "                                    <div class='order_produto'>[{8}] {0}</div>\r\n" +
                                "                                    <div class='order_quantidade'>{1} x {2}</div>\r\n" +
                                "                                </div>\r\n" +
                                "                                <div>\r\n" +
                                "                                    <div class='order_grupo'>{3}</div>\r\n" +
                                "                                    <div class='order_valor'>{4}</div>\r\n" +
                                "                                </div>\r\n" +
                                "                                    <br />\r\n" +
                                "                                <div>\r\n" +
                                "                                    <div style='float: left !important;' class='{5}'></div>\r\n" +
                                "                                    <div style='float: right !important;' class='{6}'></div>\r\n" +
                                "                                    <div style='float: right !important; margin: 3px;' class='order_pedido'>{7}</div>\r\n" +
                                "                                </div>     \r\n" +
                                "                                {9}\r\n" +
                                "                            </div>\r\n" +
                                "                            ",
                                item.Descricao,
                                item.Quantidade.ToString("###0.####"),
                                item.ValorUnitarioLiquido.ToString("###0.00"),
                                item.ProdutoEmbalagem.Produto.Grupo.Descricao,
                                item.ValorTotalLiquido.ToString("###0.00"),
                                classeEstado,
                                classeEnvio,
                                item.AtendimentoMesaPedido != null ? item.AtendimentoMesaPedido.Id : 0d,
                                item.ProdutoEmbalagem.Id,
                                adicional
                            );
                        }
                    }
                },
                null
            );

            // The column expression is the whole entity, so each field the renderer reads must be
            // requested here, or it would not be loaded.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Descricao);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Quantidade);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ValorUnitarioLiquido);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEmbalagem.Produto.Grupo.Descricao);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ValorTotalLiquido);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Estado);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.AtendimentoMesaPedido.IsCancelado);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.AtendimentoMesaPedido.IsEnviado);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.AtendimentoMesaPedido.Id);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEmbalagem.Id);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.HasAdicional);

            // The entity instance and type tell the grid which entity its search queries.
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
        }

        #endregion

        /// <summary>
        /// Relacionado ao Master que está no Mdi
        /// </summary>
        public Gui.Master.Pages.WMGenericBase Master
        {
            // Casts the page's master page. The cast throws InvalidCastException when the master
            // is not a WMGenericBase.
            get
            {
                return (Gui.Master.Pages.WMGenericBase)this.Page.Master;
            }
        }

        #endregion
    }
}
