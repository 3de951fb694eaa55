/*
 * Sets up the screen for a conditional operation on every request and loads the record on the
 * first request. It wires the release control and the overview grid, and binds lookup and display
 * fields to entity properties through expressions. It attaches server-side direct events and
 * yes/no confirmations to the buttons. Company and user preferences decide which product lookups
 * search by reference and which editing buttons appear. Only on the first request does it decrypt
 * the primary key and operation type from the query string, load the record and compute the
 * totals.
 */
using System;
using System.Web.UI;
using Ext.Net;
using Veltatec.Base.Utils;
using Veltatec.Domain.Contracts.Contracts;
using EN = PelnoDex.Domain.Entities;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Entity.Controls.Grids;


namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmCondicionalOperacao : WPGenerica
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base Page_Load runs before any wiring, so whatever it sets up is already in
            // place when the handlers below are attached.
            base.Page_Load(sender, e);

            // Handlers added in code are not kept across requests in ASP.NET, so this subscription
            // and every other event line outside the IsPostBack check must run on each postback.
            OperacaoLiberacaoControl.LiberacaoAceita += LiberacaoAceita;
            OperacaoLiberacaoControl.HiddenLiberacaoKey = hiddenLiberacaoKeys;
            OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = hiddenLiberacaoPreFilters;

            // The key is copied still encrypted; it is decrypted only when the record is loaded on
            // the first request.
            if (this.Request.QueryString["PrimaryKey"] != null)
            {
                hiddenCondicionalPrimaryKey.StatelessValue = this.Request.QueryString["PrimaryKey"];
            }

            // entityInstance is never filled here; it appears only inside the lambdas given to
            // SetDataColumn, which name the property each field maps to.
            var empresaLogada = PageUtils.GetEmpresaLogada(this.Page);
            var entityInstance = new EN.Operacao.Atendimento.CondicionalVO();
            var usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);

            // The grid raises PrepareGrid and PrepareGridFilters while building its query, and
            // hidden pre-filters travel in gridVisaoGeralHiddenPreFilters.
            gridVisaoGeral.PrepareGrid += new ConsultaEventHandler(gridVisaoGeral_FrmLoad);
            gridVisaoGeral.HiddenPreFilters = gridVisaoGeralHiddenPreFilters;
            gridVisaoGeral.PrepareGridFilters += gridVisaoGeral_PrepareGridFilters;

            this.TabId = this.Request.QueryString["TabId"];

            // *** Condicional *** //

            txtCliente.SetDataColumn(() => entityInstance.Atendimento.Cliente);
            // Each lookup field here follows the same pattern: a companion control shows the
            // description, ConsultaUrl names the search page, and the trigger click and special
            // key both go to the shared consulta handlers.
            txtCliente.DefaultTextControl = txtClienteDescricao;
            txtCliente.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            txtCliente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtCliente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtVendedor.SetDataColumn(() => entityInstance.Atendimento.Vendedor);
            txtVendedor.DefaultTextControl = txtVendedorDescricao;
            txtVendedor.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            txtVendedor.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtVendedor.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtCodCondicional.SetDataColumn(() => entityInstance.Id);
            txtCodAtendimento.SetDataColumn(() => entityInstance.Atendimento.Id);
            txtEstado.SetDataColumn(() => entityInstance.Estado);
            txtDataCondicional.SetDataColumn(() => entityInstance.DataCondicional);
            txtDataRetorno.SetDataColumn(() => entityInstance.RetornoCondicional);
            txtBairro.SetDataColumn(() => entityInstance.Bairro);
            
            // Bairro uses the neighbourhood search page, unlike Cliente and Vendedor, which share
            // the person search page.
            txtBairro.DefaultTextControl = txtBairroDescricao;
            txtBairro.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Bairro.aspx";
            txtBairro.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtBairro.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtMunicipio.SetDataColumn(() => entityInstance.Municipio);
            txtMunicipio.DefaultTextControl = txtMunicipioNome;
            txtMunicipio.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Municipio.aspx";
            txtMunicipio.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtMunicipio.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // One produtoEmbalagem instance serves as the expression target for all three product
            // lookups. Each lookup can match an entry by Id, Ean or Descricao. The two pre-filters
            // keep results to packagings whose product is active and which are not themselves
            // inactive.
            var produtoEmbalagem = new ProdutoEmbalagemVO();
            txtProdutoEmbalagem.SetDataColumn(() => produtoEmbalagem);
            txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
            txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
            txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Descricao);
            txtProdutoEmbalagem.DefaultTextControl = txtProdutoEmbalagemDescricao;
            txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            txtProdutoEmbalagem.AddPreFilter(() => produtoEmbalagem.Produto.Ativo, true);
            txtProdutoEmbalagem.AddPreFilter(() => produtoEmbalagem.IsInativo, false);

            // The preference is read once and reused for each product lookup. When it is true,
            // every lookup gets the extra criteria that also matches product reference.
            bool isUtilizaReferenciaBusca = PreferenciaEmpresaEstoqueBusiness.IsUtilizaReferenciaBusca(empresaLogada);

            if (isUtilizaReferenciaBusca)
            {
                txtProdutoEmbalagem.AlterCriteriaGeneric += ProdutoBusiness.Produto_CriteriaAddReferencia;
            }

            // *** Atendimento Unitario *** //

            txtProdutoEmbalagemUnitario.SetDataColumn(() => produtoEmbalagem);
            // The unit lookup adds SearchComplete and BtnAfterSearch on top of the common setup,
            // so a finished search can go straight on to btnProdutoEmbalagemUnitario.
            txtProdutoEmbalagemUnitario.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
            txtProdutoEmbalagemUnitario.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
            txtProdutoEmbalagemUnitario.AddUniqueKeyExpression(() => produtoEmbalagem.Descricao);
            txtProdutoEmbalagemUnitario.DefaultTextControl = txtProdutoEmbalagemUnitarioDescricao;
            txtProdutoEmbalagemUnitario.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            txtProdutoEmbalagemUnitario.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoEmbalagemUnitario.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            txtProdutoEmbalagemUnitario.AddPreFilter(() => produtoEmbalagem.Produto.Ativo, true);
            txtProdutoEmbalagemUnitario.AddPreFilter(() => produtoEmbalagem.IsInativo, false);
            txtProdutoEmbalagemUnitario.SearchComplete += new Action<IEntity>(txtProdutoEmbalagem_SearchComplete);
            txtProdutoEmbalagemUnitario.BtnAfterSearch = btnProdutoEmbalagemUnitario;
            btnProdutoEmbalagemUnitario.DirectClick += new ComponentDirectEvent.DirectEventHandler(btnProdutoEmbalagemUnitario_Click);

            if (isUtilizaReferenciaBusca)
            {
                txtProdutoEmbalagemUnitario.AlterCriteriaGeneric += ProdutoBusiness.Produto_CriteriaAddReferencia;
            }

            // The CEP field shows the value only, with its trigger hidden.
            txtCep.SetDataColumn(() => entityInstance.Cep);
            txtCep.HideTrigger = true;
            
            // The header fields are disabled on every request, so the record's customer, seller,
            // dates and address can be viewed but not changed here.
            txtCliente.Disabled = true;
            txtVendedor.Disabled = true;
            txtCodCondicional.Disabled = true;
            txtCodAtendimento.Disabled = true;
            txtEstado.Disabled = true;
            txtDataCondicional.Disabled = true;
            txtDataRetorno.Disabled = true;
            txtCep.Disabled = true;
            txtEndereco.Disabled = true;
            txtNumero.Disabled = true;
            txtComplemento.Disabled = true;
            txtBairro.Disabled = true;
            txtMunicipio.Disabled = true;
            txtFone.Disabled = true;

            // Each of these actions is wrapped in a yes/no prompt, and the server handler is
            // attached through the returned client handler, which is appended with +=.
            btnConfirmar.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Confirmação", "Deseja realmente confirmar a Operação?", btnConfirmar_Click);
            btnCancelar.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Confirmação", "Deseja realmente Cancelar a Operação?", btnCancelar_Click);
            btnCancelarProduto.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Confirmação", "Deseja realmente Cancelar os itens da Condicional?", btnCancelarItem_Click);
            btnCancelarTodosProdutos.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Confirmação", "Deseja realmente Cancelar os itens da Condicional?", btnCancelarTodosItens_Click);
            btnDevolverTodos.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Confirmação", "Deseja realmente devolver os itens restantes da Condicional?", btnDevolverTodos_Click);

            // These cancel buttons only hide their windows on the client. They use = so any
            // earlier client handler on them is replaced.
            btnCancelarConfirmacao.Listeners.Click.Handler = ExtHelper.Hide(windowConfirmacao);
            btnCancelarConfirmacaoUnitaria.Listeners.Click.Handler = ExtHelper.Hide(windowConfirmacaoUnitaria);

            btnConfirmarProduto.DirectEvents.Click.Event += btnConfirmarProduto_Click;

            // The edit button appears only when the company allows unit returns for conditionals,
            // although the grid double-click at the end always calls the same handler.
            if (PreferenciaEmpresaAtendimentoBusiness.GetDevolucaoUnitariaCondicional(empresaLogada))
            {
                btnEditarProduto.Hidden = false;
                btnEditarProduto.DirectEvents.Click.Event += btnEditarProduto_Click;
            }

            // *** Atendimento *** //

            if (PreferenciaUsuarioAtendimentoBusiness.IsEditarCondicionais(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
            {
                // The service-item editing tools are wired only when the user preference allows
                // editing conditionals; otherwise the include, edit and delete buttons stay in
                // their default hidden state. This lookup also sets a consulta template that the
                // other product lookups do not.
                txtProdutoEmbalagemAtendimentoItem.SetDataColumn(() => produtoEmbalagem);
                txtProdutoEmbalagemAtendimentoItem.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
                txtProdutoEmbalagemAtendimentoItem.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
                txtProdutoEmbalagemAtendimentoItem.AddUniqueKeyExpression(() => produtoEmbalagem.Descricao);
                txtProdutoEmbalagemAtendimentoItem.Template = RepositoryUtils.Template.ProdutoEmbalagemConsultaMarca;
                txtProdutoEmbalagemAtendimentoItem.DefaultTextControl = txtProdutoEmbalagemAtendimentoItemDescricao;
                txtProdutoEmbalagemAtendimentoItem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
                txtProdutoEmbalagemAtendimentoItem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtProdutoEmbalagemAtendimentoItem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                txtProdutoEmbalagemAtendimentoItem.AddPreFilter(() => produtoEmbalagem.Produto.Ativo, true);
                txtProdutoEmbalagemAtendimentoItem.AddPreFilter(() => produtoEmbalagem.IsInativo, false);

                if (isUtilizaReferenciaBusca)
                {
                    txtProdutoEmbalagemAtendimentoItem.AlterCriteriaGeneric += ProdutoBusiness.Produto_CriteriaAddReferencia;
                }
                btnIncluirAtendimentoItem.Hidden = false;
                btnIncluirAtendimentoItem.DirectEvents.Click.Event += btnIncluirAtendimentoItem_Click;

                btnEditarAtendimentoItem.Hidden = false;
                btnEditarAtendimentoItem.DirectEvents.Click.Event += btnEditarAtendimentoItem_Click;

                btnExcluirAtendimentoItem.Hidden = false;
                btnExcluirAtendimentoItem.DirectEvents.Click.Event += btnExcluirAtendimentoItem_Click;

                // The prompt tells the user that confirming an item edit cancels any discounts and
                // surcharges already applied.
                btnConfirmarAtendimentoItem.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Ao editar o item de atendimento, toda operação como desconto e acrescimos serão anuladas. Deseja Continuar?", btnConfirmarAtendimentoItem_Click);

                txtQuantidadeProdutoEmbalagemAtendimentoItem.SetNextFocusComponent(btnConfirmarAtendimentoItem);

                // These client listeners are set only on the first request, while the direct
                // events above are attached on every request.
                if (!IsPostBack)
                {
                    btnCancelarAtendimentoItem.Listeners.Click.Handler = ExtHelper.Hide(windowAtendimentoItem);
                    // KeyUp calls a client-side function by name, so that function must exist in
                    // the page script.
                    txtQuantidadeProdutoEmbalagemAtendimentoItem.Listeners.KeyUp.Handler += "txtQuantidadeProdutoEmbalagemAtendimentoItemBlur();";
                }
            }

            btnConfirmarConfirmacaoUnitaria.DirectEvents.Click.Event += btnConfirmarConfirmacaoUnitaria_Click;
            btnConfirmarConfirmacao.DirectEvents.Click.Event += btnConfirmarConfirmacao_Click;
            // A double-click on the overview grid goes to the same handler as the edit product
            // button.
            gridVisaoGeral.DirectEvents.DblClick.Event += btnEditarProduto_Click;

            txtQuantidadeConfirmacao.SetNextFocusComponent(btnConfirmarConfirmacao);
            // The unit lookup names itself as the next focus target, so focus stays on it for the
            // next entry.
            txtProdutoEmbalagemUnitario.SetNextFocusComponent(txtProdutoEmbalagemUnitario);

            // The first-request block loads state once; postbacks depend on the hidden fields
            // instead.
            if (!IsPostBack)
            {
                tabPanel.ActiveIndex = 0;

                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");

                // A record is loaded only when a key arrived, and LiberaInformacoes runs after
                // LoadCondicional, once the record is loaded.
                if (!StringUtils.IsEmpty(this.hiddenCondicionalPrimaryKey.StatelessValue.FormatString()))
                {
                    this.LoadCondicional(EncryptUtils.Decrypt(this.hiddenCondicionalPrimaryKey.StatelessValue.FormatString()));
                    this.LiberaInformacoes();
                }

                if (this.Request.QueryString["OperacaoTipo"] != null)
                {
                    // OperacaoTipo arrives encrypted as an enum name. After decrypting, it is
                    // resolved with GetEnumByName, and only Detalhar changes the screen further
                    // here.
                    this.OperacaoTipo = EnumUtils.GetEnumByName<OperacaoTipoEnum>(
                        EncryptUtils.Decrypt(
                            this.Request.QueryString["OperacaoTipo"]));

                    if (this.OperacaoTipo == OperacaoTipoEnum.Detalhar)
                    {
                        this.OperacaoDetalhar();
                    }
                }

                // Totals are computed on the first request whether or not a record was loaded.
                this.CalcularTotais();
            }
        }
    }
}
