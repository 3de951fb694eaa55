/*
 * Sets up the counter service screen on every request: it reads the service keys from the query
 * string, wires the approval control's callbacks, configures each lookup field, and on the first
 * request loads the price table, the service record, tabs and button visibility. Server-side event
 * subscriptions do not survive between requests, so every handler is attached again on each pass,
 * while client-side script and control state are set only when the request is not a postback. On a
 * postback it reloads the service record from the database, and closes the screen if another
 * screen has moved it out of the open state. Any exception stops the remaining setup and is shown
 * as an application error.
 */
using System;
using System.Data.OleDb;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using System.Dynamic;
using Ext.Net;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Core;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Sistema;
using PelnoDex.Domain;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.OrdemServico;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Supervisao;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.UI;
using PelnoDex.Web.UI.Enum;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.Util;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmAtendimentoBalcao : WPGenerica
    {
        /// <summary>
        /// Runs the whole screen setup. Both early returns, the missing price table and the service
        /// finalized elsewhere, close the parent window and skip every later step, including the
        /// button and key bindings at the end.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {

                // The base page runs first, so anything it prepares is ready before this page
                // reads its own controls and properties.
                base.Page_Load(sender, e);

                // The company of the current service record drives every company preference
                // checked below, such as the price table, reference search, wholesale price and
                // modules.
                EmpresaVO empresaPadrao = Atendimento.Empresa;

                //Grid Widget
                TabId = Request.QueryString["TabId"];
                // TabId and GridId come straight from the query string and are null when the
                // parameters are absent.
                GridId = Request.QueryString["GridId"];

                // The service keys must be stored here before the database lookup further down,
                // which builds its criteria from this hidden value.
                this.HiddenAtendimento.StatelessValue = Request.QueryString["AtendimentoKeys"];

                //Subscribe the windows close event
                this.OperacaoLiberacaoControl.WindowHide += new ComponentDirectEvent.DirectEventHandler(this.OperacaoLiberacaoControl_WindowHide);

                //defined event to liberacao

                if (EncryptUtils.Decrypt(FormaterUtils.FormatString(this.hiddenTipoFinalizacao.StatelessValue)) == CONFIRMAR_SERVICO_LIBERACAO)
                {
                    // The hidden finalization type is decrypted and compared with each known mode,
                    // and only the matching branch attaches its handlers. Service confirmation
                    // also registers a check for whether the supervisor may approve, before the
                    // accept callback.
                    this.OperacaoLiberacaoControl.SupervisorPodeLiberar += this.SupervisorPodeLiberar_ConfirmarServico;

                    // When the supervisor's approval is accepted, the pending service confirmation
                    // runs.
                    this.OperacaoLiberacaoControl.LiberacaoAceita += this.ConfirmarServico;
                }
                else if (EncryptUtils.Decrypt(FormaterUtils.FormatString(this.hiddenTipoFinalizacao.StatelessValue)) == CONFIRMAR_PRODUTO_LIBERACAO)
                {
                    // Product confirmation follows the same two-step pattern as services: a
                    // supervisor check, then the confirm action on acceptance.
                    this.OperacaoLiberacaoControl.SupervisorPodeLiberar += this.SupervisorPodeLiberar_ConfirmarProduto;

                    // Acceptance completes the pending product confirmation.
                    this.OperacaoLiberacaoControl.LiberacaoAceita += this.ConfirmarProduto;
                }
                else if (EncryptUtils.Decrypt(FormaterUtils.FormatString(this.hiddenTipoFinalizacao.StatelessValue)) == CONDICIONAL_LIBERACAO)
                {
                    // The conditional, pre-sale and break-even modes register only an accept
                    // callback and no supervisor check.
                    this.OperacaoLiberacaoControl.LiberacaoAceita += this.FinalizarCondicional;
                }
                else if (EncryptUtils.Decrypt(FormaterUtils.FormatString(this.hiddenTipoFinalizacao.StatelessValue)) == PREVENDA_LIBERACAO)
                {
                    // On acceptance the pre-sale is finalized.
                    this.OperacaoLiberacaoControl.LiberacaoAceita += this.FinalizarPreVenda;
                }
                else if (EncryptUtils.Decrypt(FormaterUtils.FormatString(this.hiddenTipoFinalizacao.StatelessValue)) == CALCULAR_PONTO_EQUILIBRIO)
                {
                    // On acceptance the break-even calculation for the service runs.
                    this.OperacaoLiberacaoControl.LiberacaoAceita += this.CalcularPontoEquilibrio;
                }
                else if (EncryptUtils.Decrypt(FormaterUtils.FormatString(this.hiddenTipoFinalizacao.StatelessValue)) == EXIBIR_PONTO_EQUILIBRIO_ITEM)
                {
                    // If the hidden value matches none of the modes, for example when it is empty
                    // on the first load, no accept handler is attached in this request.
                    this.OperacaoLiberacaoControl.LiberacaoAceita += this.ExibirPontoEquilibrioItem;
                }

                // The approval control works with this page's hidden fields, so the keys and
                // pre-filters it writes can be read back here.
                this.OperacaoLiberacaoControl.HiddenLiberacaoKey = this.hiddenLiberacaoKeys;
                // The approval grid takes its pre-filters from a hidden field owned by this page.
                this.OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = this.hiddenLiberacaoPreFilters;

                // Buttons are configured before the lookup fields and grids are set up.
                ConfigureButtons();

                #region AtendimentoVO

                // Each lookup field below follows one pattern. An empty entity instance defines
                // the bound column, a companion text box shows the description, a search page is
                // opened by the trigger click or a special key, and a callback runs once a record
                // is found.
                ClienteVW cliente = new ClienteVW();
                this.txtCliente.SetDataColumn(() => cliente);
                this.txtCliente.DefaultTextControl = this.txtClienteDescricao;
                this.txtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
                // Inactive clients are filtered out of the client search.
                this.txtCliente.AddPreFilter(() => cliente.Inativo, false);
                this.txtCliente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtCliente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // After a client is picked, TxtCliente_SearchComplete reacts on the server.
                this.txtCliente.AddSearchComplete(cliente, TxtCliente_SearchComplete);
                // The client search page opens maximized.
                this.txtCliente.IsConsultaMaximized = true;

                VendedorVO vendedor = new VendedorVO();
                this.txtVendedor.SetDataColumn(() => vendedor);
                this.txtVendedor.DefaultTextControl = this.txtVendedorDescricao;
                this.txtVendedor.ConsultaUrl = "~/Cadastros/Atendimento/FrmCad_Vendedor.aspx";
                this.txtVendedor.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtVendedor.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // After a seller is picked, txtVendedor_SearchComplete runs.
                this.txtVendedor.AddSearchComplete(vendedor, txtVendedor_SearchComplete);

                CanalVendaVO canalVenda = new CanalVendaVO();
                this.txtCanalVenda.SetDataColumn(() => canalVenda);
                this.txtCanalVenda.DefaultTextControl = this.txtCanalVendaDescricao;
                this.txtCanalVenda.ConsultaUrl = "~/Cadastros/CRM/FrmCad_CanalVenda.aspx";
                this.txtCanalVenda.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtCanalVenda.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // After a sales channel is picked, txtCanalVenda_SearchComplete runs.
                this.txtCanalVenda.AddSearchComplete(canalVenda, txtCanalVenda_SearchComplete);

                TabelaPrecoVO tabelaPreco = new TabelaPrecoVO();
                this.txtTabelaPreco.SetDataColumn(() => tabelaPreco);
                this.txtTabelaPreco.DefaultTextControl = this.txtTabelaPrecoDescricao;
                this.txtTabelaPreco.ConsultaUrl = "~/Cadastros/Produto/FrmCad_TabelaPreco.aspx";
                this.txtTabelaPreco.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtTabelaPreco.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // A change of price table triggers TxtTabelaPreco_SearchComplete. The product
                // search below also reads this field on the client side.
                this.txtTabelaPreco.AddSearchComplete(tabelaPreco, TxtTabelaPreco_SearchComplete);

                // These three fields are bound directly to properties of the current service
                // record rather than to lookup entities.
                this.txtObservacoes.SetDataColumn(() => Atendimento.Observacoes);

                this.chkRetirarItem.SetDataColumn(() => Atendimento.IsRetirarItem);

                this.chkEntregaDefault.SetDataColumn(() => Atendimento.IsEntrega);

                #endregion

                // This empty instance only serves to call the generic criteria lookup, and the
                // variable is then replaced by the lookup's result.
                AtendimentoVO atendimento = new AtendimentoVO();

                // The service record is read fresh from the database using the keys in the hidden
                // field, along with the related order state columns. The postback branch relies on
                // this fresh copy to notice changes made by other screens.
                atendimento = atendimento.GetEntityByCriteria<AtendimentoVO>(AtendimentoBusiness.AtendimentoOrdemServicoEstadoExpressionList, DetachedCriteria.NewFromKeys<AtendimentoVO>(atendimento, FormaterUtils.FormatString(this.HiddenAtendimento.StatelessValue)));

                #region Dados Basicos

                // Client-side script and initial values are sent only on the first request, since
                // Ext.Net keeps them on the client afterwards.
                if (!this.IsPostBack)
                {
                    #region Limpar Controles relacionados

                    // When the client field is cleared on the client, the authorized-persons and
                    // limit panels are emptied with it.
                    ControlUtils.Call(this.txtCliente.ClientID + ".afterClearEntity = function () { divPessoasAutorizadas.innerHTML = ''; divPessoaLimite.innerHTML = ''}");

                    #endregion

                    #region Busca preco do produto 

                    // Price table order: the client's own table wins. For example, a client with a
                    // table loads that table and the company default is never consulted. A record
                    // with no client, or a client without a table, falls back to the company
                    // default.
                    TabelaPrecoVO tabelaPrecoCliente = null;

                    if (atendimento?.Cliente != null)
                    {
                        tabelaPrecoCliente = GetTabelaPrecoCliente(atendimento.Cliente);

                        if (tabelaPrecoCliente != null)
                        {
                            CarregarTabelaPrecoCliente(tabelaPrecoCliente);
                        }
                    }

                    // If neither the client's table nor the company default can be loaded, the
                    // user is told a default table must be configured and the screen is closed.
                    if (tabelaPrecoCliente == null && !CarregarTabelaPrecoPadrao(empresaPadrao))
                    {
                        ControlUtils.ShowMessageBox("É necessário configurar uma tabela de preços padrão.");
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl());
                        return;
                    }                    

                    #endregion

                    // The client-side tooltip sizing is applied to the tooltips of both the
                    // service and service item grids.
                    ControlUtils.Call(string.Format("defineTipSize({0});", this.gridServicoItens.GridPanel.ToolTipControl.ClientID));
                    ControlUtils.Call(string.Format("defineTipSize({0});", this.gridAtendimentoItens.GridPanel.ToolTipControl.ClientID));
                }

                // The price table is taken back from the field, which on the first load holds the
                // table just loaded and on a postback holds the posted selection. It feeds the
                // product search pre-filter below.
                tabelaPreco = this.txtTabelaPreco.GetEntityOnlyWithKeys<TabelaPrecoVO>();

                // Both item grids are configured before the item lookup fields that refer to them.
                ConfigureServicoItens();
                ConfigureAtendimentoItens();

                #region Item

                ServicoVO servico = new ServicoVO();
                // The service search uses separate expression lists for the unique key and for the
                // columns returned, and it skips inactive services.
                this.txtServicoConsulta.SetDataColumn(() => servico);
                this.txtServicoConsulta.UniqueKeyExpressionList = ServicoDescricaoExpressionList;
                this.txtServicoConsulta.ExpressionList = ServicoConsultaExpressionList;
                this.txtServicoConsulta.DefaultTextControl = this.txtServicoConsultaDescricao;
                this.txtServicoConsulta.IsConsultaMaximized = true;
                this.txtServicoConsulta.AddPreFilter(() => servico.IsInativo, false);
                this.txtServicoConsulta.ConsultaUrl = "~/Cadastros/OrdemServico/FrmCad_Servico.aspx";
                // After a service is picked, the client-side function CarregarPrecoServico loads
                // its price without a server round trip.
                this.txtServicoConsulta.AddSearchCompleteListener("CarregarPrecoServico(entity);");
                // The service seller and item seller fields share the seller entity and search
                // page used by the header seller field.
                this.txtVendedorServico.SetDataColumn(() => vendedor);
                this.txtVendedorServico.DefaultTextControl = this.txtVendedorServicoDescricao;
                this.txtVendedorServico.ConsultaUrl = "~/Cadastros/Atendimento/FrmCad_Vendedor.aspx";
                this.txtVendedorServico.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtVendedorServico.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                this.txtVendedorItem.SetDataColumn(() => vendedor);
                this.txtVendedorItem.DefaultTextControl = this.txtVendedorItemDescricao;
                this.txtVendedorItem.ConsultaUrl = "~/Cadastros/Atendimento/FrmCad_Vendedor.aspx";
                this.txtVendedorItem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtVendedorItem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                /// Configuracao text control de servico item
                var servicoItem = new ServicoItemVO();
                this.txtServicoItem.SetDataColumn(() => servicoItem);
                this.txtServicoItem.DefaultTextControl = this.txtServicoItemDescricao;
                // Service item lookups are limited to items of this service record and of its
                // company.
                this.txtServicoItem.AddPreFilter(() => servicoItem.Atendimento.Id == atendimento.Id);
                this.txtServicoItem.AddPreFilter(() => servicoItem.Atendimento.Empresa.Id == atendimento.Empresa.Id);
                this.txtServicoItem.ConsultaUrl = "~/Consultas/Atendimento/FrmConsulta_ServicoItem.aspx";
                this.txtServicoItem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtServicoItem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                /// Fim configuracao text control de servico item

                #region ConfigProduto

                ProdutoConsultaVW produtoConsulta = new ProdutoConsultaVW();
                this.txtProdutoConsulta.SetDataColumn(() => produtoConsulta);
                this.txtProdutoConsulta.UniqueKeyExpressionList = AtendimentoBusiness.ProdutoEmbalagemDescricaoExpressionList;
                this.txtProdutoConsulta.ExpressionList = AtendimentoBusiness.ProdutoConsultaGradeExpressionList;
                // Typed text is matched against the packaging id, description and EAN.
                this.txtProdutoConsulta.SearchExpressionList = ExpressionList.NewList(() => produtoConsulta.ProdutoEmbalagem.Id, () => produtoConsulta.ProdutoEmbalagem.Descricao, () => produtoConsulta.ProdutoEmbalagem.Ean);
                this.txtProdutoConsulta.DefaultTextControl = this.txtProdutoConsultaDescricao;
                this.txtProdutoConsulta.IsConsultaMaximized = true;
                // Products are limited to the logged-in company, which can differ from the service
                // record's company used above.
                this.txtProdutoConsulta.AddPreFilter(() => produtoConsulta.Empresa.Id, PageUtils.GetEmpresaLogada(Page).Id);
                // The price table filter takes the server-side id. On the client it is replaced by
                // the price table field's DefaultId, or by -1 when that is empty, so a table
                // changed on the client is followed without a postback.
                this.txtProdutoConsulta.AddPreFilter(() => produtoConsulta.TabelaPreco.Id, tabelaPreco?.Id, string.Format("{0}.Entity.DefaultId || -1", this.txtTabelaPreco.ClientID));
                // Only active products in active packaging are offered.
                this.txtProdutoConsulta.AddPreFilter(() => produtoConsulta.Produto.Ativo, true);
                this.txtProdutoConsulta.AddPreFilter(() => produtoConsulta.ProdutoEmbalagem.IsInativo, false);
                this.txtProdutoConsulta.ConsultaUrl = "~/Consultas/Produto/FrmConsulta_ProdutoConsulta.aspx";
                // After a product is picked, the client-side CarregarPreco loads its price.
                this.txtProdutoConsulta.AddSearchCompleteListener("CarregarPreco(entity);");
                this.txtProdutoConsulta.Template = RepositoryUtils.Template.ProdutoConsultaMarca;

                // When the company searches by product reference, the product search criteria are
                // extended by the product business rule.
                var utilizaReferenciaBusca = PreferenciaEmpresaEstoqueBusiness.IsUtilizaReferenciaBusca(empresaPadrao);

                if (utilizaReferenciaBusca)
                {
                    txtProdutoConsulta.AlterCriteriaGeneric += ProdutoBusiness.ProdutoEmbalagemContainer_CriteriaAddReferencia;
                }

                //Atributos do Componente
                this.txtProdutoQuantidade.NextComponentFocus = this.txtProdutoDescontoPercentual;
                this.txtServicoQuantidade.NextComponentFocus = this.txtServicoDescontoPercentual;

                #endregion

                #region ConfigDadosPessoaCadastrar

                BairroVO bairro = new BairroVO();
                this.txtBairro.SetDataColumn(() => bairro);
                this.txtBairro.DefaultTextControl = this.txtBairroDescricao;
                this.txtBairro.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Bairro.aspx";
                this.txtBairro.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtBairro.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // The CEP trigger sends the field's current client value as the raw JavaScript
                // parameter Value to the server handler.
                this.txtCep.DirectEvents.TriggerClick.ExtraParams.Add(new Ext.Net.Parameter("Value", string.Format("{0}.getValue()", this.txtCep.ClientID), ParameterMode.Raw));
                this.txtCep.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(this.btnCEP_Click);

                MunicipioVO municipio = new MunicipioVO();
                this.txtMunicipio.SetDataColumn(() => municipio);
                this.txtMunicipio.DefaultTextControl = this.txtMunicipioNome;
                this.txtMunicipio.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Municipio.aspx";
                this.txtMunicipio.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtMunicipio.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // The CPF/CNPJ trigger sends its typed value the same way, and focus then moves on
                // to the seller field.
                this.txtCpfCnpj.DirectEvents.TriggerClick.ExtraParams.Add(new Ext.Net.Parameter("Value", string.Format("{0}.getValue()", this.txtCpfCnpj.ClientID), ParameterMode.Raw));
                this.txtCpfCnpj.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(this.TxtCpfCnpj_TriggerClick);
                this.txtCpfCnpj.NextComponentFocus = this.txtVendedor;

                // The identification document field uses the same raw value parameter with its own
                // handler.
                this.txtCpfCnpjIdentificacao.DirectEvents.TriggerClick.ExtraParams.Add(new Ext.Net.Parameter("Value", string.Format("{0}.getValue()", this.txtCpfCnpjIdentificacao.ClientID), ParameterMode.Raw));
                this.txtCpfCnpjIdentificacao.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(this.txtCpfCnpjIdentificacao_TriggerClick);

                #endregion ConfigDadosPessoaCadastrar

                #endregion

                // A new tax argument object is built on every request from the product price,
                // quantity and discount values currently posted.
                this.TributacaoArgs = new TributacaoArgs();
                this.TributacaoArgs.PrecoInicial = this.txtProdutoPreco.GetDecimalValue();
                this.TributacaoArgs.Quantidade = this.txtProdutoQuantidade.GetDecimalValue();
                this.TributacaoArgs.ImpostoDescontosValor = this.txtProdutoDescontoValor.GetDecimalValue();
                this.TributacaoArgs.ImpostoDescontosPercentual = this.txtProdutoDescontoPercentual.GetDecimalValue();

                // In view-only mode no row double-click handlers are attached, so none of the
                // three grids can be edited. Otherwise the screen is locked on the client before
                // each edit request and unlocked when it completes.
                if (this.OperacaoTipo != OperacaoTipoEnum.Detalhar)
                {
                    //INCLUIR/ALTERAR PRODUTO
                    this.gridProdutos.GridPanel.DirectEvents.RowDblClick.Before = @"blockScreen();";
                    this.gridProdutos.GridPanel.DirectEvents.RowDblClick.Event += new ComponentDirectEvent.DirectEventHandler(gridProdutos_RowDblClick);
                    this.gridProdutos.GridPanel.DirectEvents.RowDblClick.Complete = @"unblockScreen();";

                    //INCLUIR/ALTERAR SERVIÇO
                    this.gridServicoItens.GridPanel.DirectEvents.RowDblClick.Before = @"blockScreen();";
                    this.gridServicoItens.GridPanel.DirectEvents.RowDblClick.Event += new ComponentDirectEvent.DirectEventHandler(this.gridServicoItens_DirectClick);
                    this.gridServicoItens.GridPanel.DirectEvents.RowDblClick.Complete = @"unblockScreen();";

                    //ALTERAR ATENDIMENTO ITEM
                    this.gridAtendimentoItens.GridPanel.DirectEvents.RowDblClick.Before = @"blockScreen();";
                    this.gridAtendimentoItens.GridPanel.DirectEvents.RowDblClick.Event += EditarAtendimentoItem_DirectEvent;
                    this.gridAtendimentoItens.GridPanel.DirectEvents.RowDblClick.Complete = @"unblockScreen();";
                }
                
                // The product grid button handler is attached whatever the mode, and its
                // visibility is set later by the module check.
                this.btnProdutoGrade.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.btnProdutoGrade_Click);

                if (!this.IsPostBack)
                {
                    // On the first request the record is loaded into the screen before any of the
                    // checks below, which read the Atendimento property.
                    LoadAtendimento();

                    VerificarBotoesOrdemServico(Atendimento);

                    Configurar_btnExibirPontoEquilibrioItem();

                    // Once the record has generated any financial entries, the client can no
                    // longer be changed.
                    if (AtendimentoFaturamentoBusiness.CountLancamentosGerados(Atendimento) > 0)
                    {
                        BloquearCliente(true);
                    }

                    // The hidden flag tells the client script to apply wholesale prices based on
                    // minimum quantity.
                    if (PreferenciaEmpresaAtendimentoBusiness.IsUtilizarPrecoAtacadoQtdMinima(empresaPadrao))
                    {
                        this.hiddenUtilizaPrecoAtacado.SetValue(true);
                    }

                    var usuarioLogado = PageUtils.GetUsuarioLogado(Page);

                    // The product grid button appears only for companies with the clothing module.
                    if (ModuloBusiness.HasModulo(empresaPadrao, "Confeccoes"))                    
                        this.btnProdutoGrade.Hidden = false;                    
                    else
                        this.btnProdutoGrade.Hidden = true;

                    // With the auto parts module, the equivalence button is shown and opens the
                    // equivalence search. Clearing the product field on the client also disables
                    // the button.
                    if (ModuloBusiness.HasModulo(empresaPadrao, "AutoPecas"))
                    {
                        this.btnProdutoEquivalencia.Hidden = false;
                        this.btnProdutoEquivalencia.Listeners.Click.Handler += "openEquivalence('origemWindow');";
                        ControlUtils.Call(this.txtProdutoConsulta.ClientID + ".afterClearEntity = function () { "
                            + this.btnProdutoEquivalencia.ClientID + ".disable(); }");
                    }
                    else
                    {
                        this.btnProdutoEquivalencia.Hidden = true;
                    }

                    this.txtCliente.SetTextValue(Atendimento.Cliente);

                    // The finalization tab is hidden unless the record is still open.
                    if (this.Atendimento.Estado != AtendimentoEstadoEnum.Aberto)
                    {
                        this.tabAtendimento.HideTabStripItem(pnlFinalizacao);
                    }

                    var isAbrirAtendimentoNaAbaItens = PreferenciaUsuarioAtendimentoBusiness.IsAbrirAtendimentoNaAbaItens(PageUtils.GetEmpresaLogada(Page), usuarioLogado);
                    var isAbrirAtendimentoNaAbaInicio = PreferenciaUsuarioAtendimentoBusiness.IsAbrirAtendimentoNaAbaInicio(PageUtils.GetEmpresaLogada(Page), usuarioLogado);

                    // Tab choice: view-only mode opens Items. Otherwise the user's Start
                    // preference takes precedence over the Items preference, and only Items also
                    // opens a new sale item entry. With neither preference set, the current tab
                    // stays.
                    if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
                    {
                        if (this.tabAtendimento.ActiveTab != this.pnlItens)
                        {
                            this.tabAtendimento.ActiveTab = this.pnlItens;
                        }
                    }
                    else
                    {
                        if (isAbrirAtendimentoNaAbaInicio)
                        {
                            if (this.tabAtendimento.ActiveTab != this.pnlInicio)
                            {
                                this.tabAtendimento.ActiveTab = this.pnlInicio;
                            }
                        }
                        else if (isAbrirAtendimentoNaAbaItens)
                        {
                            if (this.tabAtendimento.ActiveTab != this.pnlItens)
                            {
                                this.tabAtendimento.ActiveTab = this.pnlItens;
                            }
                            IncluirVendaItem();
                        }
                    }

                    // When the seller may not change the negotiated price, both price fields are
                    // disabled and focus jumps from the discount value straight to the confirm
                    // button. The hidden flag passes the same rule to the client script.
                    if (!this.Atendimento.Vendedor.IsAlterarPrecoNegociado)
                    {
                        this.txtProdutoPreco.Disabled = true;
                        this.txtProdutoDescontoValor.NextComponentFocus = this.btnConfirmarProduto;

                        this.txtServicoPreco.Disabled = true;
                        this.txtServicoDescontoValor.NextComponentFocus = this.btnConfirmarServico;

                        this.hiddenBloquearPrecoNegociado.SetValueCall(true);
                    }
                    else
                    {
                        // When the price can be changed, focus moves from the price field to the
                        // confirm button.
                        this.txtProdutoPreco.NextComponentFocus = this.btnConfirmarProduto;
                        this.txtServicoPreco.NextComponentFocus = this.btnConfirmarServico;

                        this.hiddenBloquearPrecoNegociado.SetValueCall(false);
                    }

                    // On the first request focus goes to the client field, and each later return
                    // to the Start tab refocuses it. The Payment tab focuses the cash button.
                    this.txtCliente.Focus();
                    this.pnlInicio.Listeners.Activate.Handler = string.Format("{0}.focus();", this.txtCliente.ClientID);
                    this.pnlFaturamento.Listeners.Activate.Handler = string.Format("{0}.focus();", this.ucAtendimentoFaturamento.btnDinheiro.ClientID);

                    InitializeControlBlurEvents();     

                    this.txtServicoValorBaseComissao.NextComponentFocus = this.btnConfirmarServico;

                    // The maximum allowed discount field is shown only when the user's preference
                    // asks for it.
                    var isMostrarDescontoMaximoPermitidoProduto = PreferenciaUsuarioAtendimentoBusiness.IsMostrarDescontoMaximoPermitidoProduto(PageUtils.GetEmpresaLogada(Page), usuarioLogado);

                    if (isMostrarDescontoMaximoPermitidoProduto)
                    {
                        this.txtProdutoDescontoPercentualPermitido.Hidden = false;
                    }

                    // The services tab is hidden when the company lacks permission for service
                    // orders, judged by whether this record is a service order.
                    if (!OrdemServicoBusiness.HasPermission(PageUtils.GetEmpresaLogada(Page), Atendimento.Tipo == AtendimentoTipoEnum.OrdemServico))
                    {
                        this.tabAtendimento.HideTabStripItem(this.pnlServicos);
                    }

                    if (PreferenciaEmpresaAtendimentoBusiness.IsCalculaPontoEquilibrioAtendimento(PageUtils.GetEmpresaLogada(Page)))
                    {
                        this.btnCalcularPontoEquilibrio.Visible = true;
                    }

                    // View-only mode also locks the controls, on top of the grid double-clicks
                    // left unwired above.
                    if(OperacaoTipo == OperacaoTipoEnum.Detalhar)
                    {
                        BloquearControles(true);
                    }

                    // The equivalence search control is checked for null before its toolbars are
                    // hidden.
                    if(UcConsultaEquivalencia != null)
                    {
                        this.UcConsultaEquivalencia.TopBar.Hide();
                        this.UcConsultaEquivalencia.GridPanel.FooterToolBar.Hide();
                    }
                }
                else
                {
                    // Uses the freshly read record rather than the Atendimento property, so it
                    // notices a record finalized in another screen. Outside view-only mode the
                    // user is told and the screen is closed.
                    if (atendimento.Estado != AtendimentoEstadoEnum.Aberto
                        && OperacaoTipo != OperacaoTipoEnum.Detalhar)
                    {
                        ControlUtils.ShowMessageBox("O atendimento foi finalizado em outra tela.");
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl());
                        return;
                    }

                    // On postbacks the service order buttons are refreshed from the fresh record,
                    // but only when permission is granted.
                    if (OrdemServicoBusiness.HasPermission(PageUtils.GetEmpresaLogada(Page), Atendimento.Tipo == AtendimentoTipoEnum.OrdemServico))
                    {
                        VerificarBotoesOrdemServico(atendimento);
                    }
                }
                #endregion

                // These button handlers are attached on every request that reaches this point,
                // after all early returns.
                this.btnCalcularPontoEquilibrio.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.btnCalcularPontoEquilibrio_Click);
                this.btnExibirPontoEquilibrioItem.DirectClick += btnExibirPontoEquilibrioItem_Click;
                this.btnSalvarAtendimento.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.btnSalvarAtendimento_Click);

                // The Delete key in the service item grid calls the client-side cancel item
                // function.
                var kb = new KeyBinding();
                kb.Keys.Add(new Key { Code = KeyCode.DELETE });
                kb.Listeners.Event.Handler = "PelnoDex.Web.Operacoes.Atendimento.CancelarVendaItem();";
                gridAtendimentoItens.GridPanel.KeyMap.Add(kb);

                // Tab changes are passed to the client-side handler, and the handler is appended
                // rather than replacing existing code.
                this.tabAtendimento.Listeners.TabChange.Handler += "tabAtendimentoTabChange(arguments);";
            }
            catch (Exception ex)
            {
                // Only the exception message is shown, and whatever setup remained after the
                // failing step is not done.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
    }
}
