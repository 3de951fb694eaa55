/*
 * Builds the own-invoice operation form on every request: it wires lookup fields, grids, buttons
 * and client scripts, then builds TributacaoArgs from the product entry fields. Setup depends on a
 * default price table from the logged company's preferences, and without one the page shows a
 * message and closes before any later wiring runs. Only on the first request does it fill the
 * combos and set the environment badge. On that request it also loads an existing note when a key
 * arrived, or prepares a blank one, and then locks fields according to the note's state and the
 * requested operation type. State is carried between requests in hiddenNotaPrimaryKey, and
 * NotaFiscalPropria, TributacaoArgs and OperacaoTipo are set here for the class's other handlers.
 */
using Veltatec.Base.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Transportadora.Views;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Propria
{
    public partial class FrmNotaFiscalPropriaOperacao : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Runs on every request, postbacks included, so all server event subscriptions and grid
        /// hooks are attached again each time; only the final !IsPostBack block sets initial
        /// values, loads data and adds client-side confirmation scripts.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base page load runs first, so the generic page setup is in place before this
            // page adds its own wiring.
            base.Page_Load(sender, e);

            InitializeProdutoControlBlurEvents();

            // Both values come through the decrypting helper; isEnvioNFe is used only on the first
            // request, where it is compared against "1".
            var isEnvioNFe = this.GetDecryptedQueryString(Request, "IsEnvioNFe");
            var primaryKey = this.GetDecryptedQueryString(Request, "PrimaryKey");

            // The hidden field is overwritten only when the parameter is present, so a request
            // without it keeps whatever key the field already carries.
            if (primaryKey != null)
            {
                this.hiddenNotaPrimaryKey.StatelessValue = primaryKey;
            }

            // Each of the three grids gets the same trio: a PrepareGrid handler, a hidden
            // pre-filter object and a PrepareGridFilters handler.
            gridChaveRef.PrepareGrid += gridChaveRef_FrmLoad;
            gridChaveRef.HiddenPreFilters = gridChaveRefHiddenPreFilters;
            gridChaveRef.PrepareGridFilters += gridChaveRef_PrepareGridFilters;

            gridCupomRef.PrepareGrid += gridCupomRef_FrmLoad;
            gridCupomRef.HiddenPreFilters = gridCupomRefHiddenPreFilters;
            gridCupomRef.PrepareGridFilters += gridCupomRef_PrepareGridFilters;

            this.gridProdutos.PrepareGrid += this.gridProdutos_FrmLoad;
            this.gridProdutos.HiddenPreFilters = this.gridProdutosHiddenPreFilters;
            this.gridProdutos.PrepareGridFilters += gridProdutos_PrepareGridFilters;

            // TabId and MenuId are read straight from the query string, unlike PrimaryKey,
            // IsEnvioNFe and OperacaoTipo, which go through decryption.
            this.TabId = this.Request.QueryString["TabId"];
            this.MenuId = Request.QueryString[QUERY_STRING_MENU_ID].ToInteger();

            // The logged company drives the default price table, the product search pre-filters
            // and every preference check below.
            var empresaVO = PageUtils.GetEmpresaLogada(Page);

            // This empty instance serves only as the target of the SetDataColumn lambdas below;
            // none of its property values are read here.
            var notaFiscalModeloEntity = new NotaFiscalPropriaVO();

            btnIniciarNota.DirectClick += this.btnIniciarNota_Click;

            // Modelo
            txtModelo.SetDataColumn(() => notaFiscalModeloEntity.Modelo);
            // The lookup pattern repeated across this method is as follows. DefaultTextControl
            // shows the description, ConsultaUrl is the search page, and the trigger click and
            // special key share the generic handlers from UserControlsExtension. SearchComplete
            // runs a loader and BtnAfterSearch names the button tied to it.
            txtModelo.DefaultTextControl = this.txtModeloDescricao;
            txtModelo.ConsultaUrl = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalModelo.aspx";
            txtModelo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtModelo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            txtModelo.SearchComplete += this.CarregarModelo;
            txtModelo.BtnAfterSearch = this.btnModelo;

            btnModelo.DirectClick += this.btnModelo_Click;

            // Série
            this.txtSerie.SetDataColumn(() => notaFiscalModeloEntity.Serie);

            // Número
            this.txtNumero.SetDataColumn(() => notaFiscalModeloEntity.Numero);

            // CFOP
            var cfopEntity = new EfdCfopVO();
            // cfopEntity is shared with the product CFOP field and with the Id expression built
            // for the Faturamento check near the end.
            txtCfop.SetDataColumn(() => cfopEntity);
            this.txtCfop.DefaultTextControl = this.txtCfopDescricao;
            // The header CFOP lookup loads only Id, Descricao and IsDevolucao.
            this.txtCfop.ExpressionList = Veltatec.Data.Framework.Criteria.ExpressionList.New(() => cfopEntity.Id, () => cfopEntity.Descricao, () => cfopEntity.IsDevolucao);
            this.txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            this.txtCfop.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtCfop.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            this.txtCfop.SearchComplete += this.CarregarCfop;
            this.txtCfop.BtnAfterSearch = this.btnCfop;

            btnCfop.DirectClick += BtnCfop_Click;

            // Data Emissão
            this.txtDataEmissao.SetDataColumn(() => notaFiscalModeloEntity.DataEmissao);

            // Data de Lançamento
            this.txtDataLancamento.SetDataColumn(() => notaFiscalModeloEntity.DataLancamento);

            // Data de Saída/Entrada
            this.txtDataSaida.SetDataColumn(() => notaFiscalModeloEntity.DataSaida);

            // Hora de Saída/Entrada
            this.txtHoraSaida.SetDataColumn(() => notaFiscalModeloEntity.HoraSaida);

            // Regime Fiscal
            var regimeFiscalVO = new EfdRegimeFiscalVO();
            // Regime Fiscal and Mensagem are plain lookups with no SearchComplete loader attached.
            txtRegimeFiscal.SetDataColumn(() => regimeFiscalVO);
            txtRegimeFiscal.DefaultTextControl = txtRegimeFiscalDescricao;
            txtRegimeFiscal.ConsultaUrl = "~/Consultas/EFD/FrmConsulta_EFD_RegimeFiscal.aspx";
            txtRegimeFiscal.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtRegimeFiscal.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Mensagens
            var mensagem = new MensagemNFeVO();
            txtMensagem.SetDataColumn(() => mensagem);
            txtMensagem.DefaultTextControl = txtMensagemDescricao;
            txtMensagem.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_MensagemNFe.aspx";
            txtMensagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtMensagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.btnInserirMensagem.DirectClick += this.btnInserirMensagem_Click;

            this.btnInserirDestinatario.DirectClick += this.btnInserirDestinatario_Click;

            #region Pedido

            // The price table is required by the product search pre-filter below. If it is
            // missing, the method shows a message, runs the same parent-destroy script that
            // btnCancelar uses and returns. Everything after this point is then skipped for the
            // request, including product wiring, TributacaoArgs and first-load initialization.
            var tabelaPrecoPadrao = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresaVO);
            if (tabelaPrecoPadrao == null)
            {
                ControlUtils.ShowMessageBox("Configure uma tabela de preço padrão.");
                ControlUtils.Call(ControlUtils.GetDestroyParentControl(String.Empty));
                return;
            }

            // Serves only as the expression target for the CST PIS, COFINS and IPI output columns.
            var regraTributariaVO = new RegraTributariaVO();

            #region Produto

            var produtoConsulta = new ProdutoConsultaVW();
            txtProdutoConsulta.SetDataColumn(() => produtoConsulta);
            txtProdutoConsulta.Template = RepositoryUtils.Template.ProdutoConsultaMarca;
            // Three expressions (packaging Id, Ean, Descricao) are given as unique keys, while
            // ExpressionList names the six fields loaded for the result, including sale price,
            // current stock and the image column.
            txtProdutoConsulta.UniqueKeyExpressionList = Veltatec.Data.Framework.Criteria.ExpressionList.NewList(() => produtoConsulta.ProdutoEmbalagem.Id, () => produtoConsulta.ProdutoEmbalagem.Ean, () => produtoConsulta.ProdutoEmbalagem.Descricao);
            txtProdutoConsulta.ExpressionList = Veltatec.Data.Framework.Criteria.ExpressionList.New(() => produtoConsulta.ProdutoEmbalagem.Id, () => produtoConsulta.ProdutoEmbalagem.Descricao, () => produtoConsulta.ProdutoEmbalagem.Produto.Marca.Descricao, () => produtoConsulta.PrecoVenda, () => produtoConsulta.EstoqueAtual, () => produtoConsulta.cOperacaoImagem);
            txtProdutoConsulta.DefaultTextControl = txtProdutoConsultaDescricao;
            txtProdutoConsulta.ConsultaUrl = "~/Consultas/Produto/FrmConsulta_ProdutoConsulta.aspx";
            txtProdutoConsulta.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoConsulta.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // These pre-filters limit the search to the logged company, the default price table,
            // active products and packagings not marked inactive.
            txtProdutoConsulta.AddPreFilter(() => produtoConsulta.Empresa.Id, empresaVO.Id);
            txtProdutoConsulta.AddPreFilter(() => produtoConsulta.TabelaPreco.Id, tabelaPrecoPadrao.Id);
            txtProdutoConsulta.AddPreFilter(() => produtoConsulta.Produto.Ativo, true);
            txtProdutoConsulta.AddPreFilter(() => produtoConsulta.ProdutoEmbalagem.IsInativo, false);
            // Choosing a product runs CarregarValoresTributos, and btnProdutoCarregarTributos,
            // whose server click is wired further down, is bound as its after-search button.
            txtProdutoConsulta.SearchComplete += this.CarregarValoresTributos;
            txtProdutoConsulta.BtnAfterSearch = this.btnProdutoCarregarTributos;

            #endregion

            #region CFOP

            this.txtProdutoCfop.SetDataColumn(() => cfopEntity);
            this.txtProdutoCfop.DefaultTextControl = this.txtProdutoCfopDescricao;
            // The item CFOP loads more than the header CFOP: entry, outside-state and exterior
            // flags plus the CfopParametros purchase-price and cost-price flags.
            this.txtProdutoCfop.ExpressionList = Veltatec.Data.Framework.Criteria.ExpressionList.New(() => cfopEntity.Id, () => cfopEntity.Descricao, () => cfopEntity.IsDevolucao, () => cfopEntity.IsEntrada, () => cfopEntity.IsForaUF, () => cfopEntity.IsExterior, () => cfopEntity.CfopParametros.IsPrecoCompra, () => cfopEntity.CfopParametros.IsPrecoCusto);
            this.txtProdutoCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            this.txtProdutoCfop.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoCfop.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // Unlike the header CFOP, the loader is registered through AddSearchComplete together
            // with the shared cfopEntity.
            this.txtProdutoCfop.AddSearchComplete(cfopEntity, this.CarregarProdutoCfop);

            #endregion

            #region NCM

            var ncmEntity = new EfdNcmVO();
            this.txtProdutoNCM.SetDataColumn(() => ncmEntity);
            this.txtProdutoNCM.DefaultTextControl = this.txtProdutoNCMDescricao;
            this.txtProdutoNCM.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_NCM.aspx";
            this.txtProdutoNCM.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoNCM.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            #endregion

            #region CST ICMS

            var cstIcmsEntity = new EfdCstIcmsVO();
            this.txtProdutoCstIcms.SetDataColumn(() => cstIcmsEntity);
            this.txtProdutoCstIcms.DefaultTextControl = this.txtProdutoCstIcmsDescricao;
            this.txtProdutoCstIcms.ExpressionList = Veltatec.Data.Framework.Criteria.ExpressionList.New(() => cstIcmsEntity.Id, () => cstIcmsEntity.Descricao);
            this.txtProdutoCstIcms.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ICMS.aspx";
            this.txtProdutoCstIcms.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoCstIcms.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            this.txtProdutoCstIcms.AddSearchComplete(cstIcmsEntity, this.CarregarProdutoCstIcms);

            // This Listeners handler runs entirely in the browser. It hides the ICMS credit window
            // and moves focus to the ICMS base field, with no server request.
            this.btnProdutoConfirmarCreditoIcms.Listeners.Click.Handler += ExtHelper.Hide(this.windowProdutoIcmsCredito) + ExtHelper.SetFocus(this.txtProdutoBaseCalculoIcms);

            #endregion

            #region CST PIS

            // PIS, COFINS and IPI bind to the output (Saida) CST properties of the tax rule.
            this.txtProdutoCstPis.SetDataColumn(() => regraTributariaVO.CstPisSaida);
            this.txtProdutoCstPis.DefaultTextControl = txtProdutoCstPisDescricao;
            txtProdutoCstPis.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx";
            txtProdutoCstPis.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoCstPis.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            #endregion

            #region CST COFINS

            this.txtProdutoCstCofins.SetDataColumn(() => regraTributariaVO.CstCofinsSaida);
            this.txtProdutoCstCofins.DefaultTextControl = txtProdutoCstCofinsDescricao;
            this.txtProdutoCstCofins.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_COFINS.aspx";
            this.txtProdutoCstCofins.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoCstCofins.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            #endregion

            #region CST IPI

            this.txtProdutoCstIpi.SetDataColumn(() => regraTributariaVO.CstIpiSaida);
            this.txtProdutoCstIpi.DefaultTextControl = txtProdutoCstIpiDescricao;
            this.txtProdutoCstIpi.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_IPI.aspx";
            this.txtProdutoCstIpi.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoCstIpi.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            #endregion

            #region Inserir/Editar

            this.btnIncluirProduto.DirectEvents.Click.Event += this.btnIncluirProduto_Click;
            // BtnEditarProduto_Click also handles a cell double-click on the product grid further
            // down.
            this.btnEditarProduto.DirectEvents.Click.Event += BtnEditarProduto_Click;
            this.btnConfirmarProduto.DirectEvents.Click.Event += this.btnConfirmarProduto_Click;
            this.btnCancelarProduto.DirectEvents.Click.Event += BtnCancelarProduto_Click;
            this.btnProdutoCarregarTributos.DirectEvents.Click.Event += btnProdutoCarregarTributos_Click;
            this.btnDetalharProduto.DirectEvents.Click.Event += this.BtnDetalharProduto_Click;
            this.btnVoltarProduto.DirectEvents.Click.Event += this.BtnVoltarProduto_Click;
            this.btnExcluirProduto.DirectEvents.Click.Event += this.BtnExcluirProduto_Click;

            // In Raw mode the value is JavaScript evaluated in the browser. The result of
            // confirmaExclusao, called with the product grid's client id, is sent as the
            // confirmaExclusao parameter of the delete request.
            this.btnExcluirProduto.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("confirmaExclusao", "confirmaExclusao('" + this.gridProdutos.ClientID + "')", Ext.Net.ParameterMode.Raw));

            #endregion

            #region Baixar Arquivo

            // IsUpload makes these three direct events submit as an upload-style request, which
            // lets the server answer with a file to download.
            this.btnBaixarXml.DirectEvents.Click.IsUpload = true;
            this.btnBaixarXmlRejeitado.DirectEvents.Click.IsUpload = true;
            this.btnImprimirDanfe.DirectEvents.Click.IsUpload = true;

            #endregion

            this.btnLimparChave.DirectClick += this.BtnLimparChave_Click;

            #region Identificação do Cliente

            this.btnConfirmarClienteIdentificacao.DirectEvents.Click.Event += BtnConfirmarClienteIdentificacao_Click;
            this.btnCancelarClienteIdentificacao.Listeners.Click.Handler += ExtHelper.Hide(this.windowIdentificacaoCliente);
            // After the CPF/CNPJ field, focus goes to the confirm button so the entry can be
            // confirmed at once.
            this.txtIdentificacaoCpfCnpj.SetNextFocusComponent(this.btnConfirmarClienteIdentificacao);

            #endregion

            #region DI

            this.btnInserirDi.DirectEvents.Click.Event += this.BtnInserirDi_Click;
            this.btnRemoverDi.DirectEvents.Click.Event += this.BtnRemoverDi_Click;
            this.btnConfirmarDi.DirectEvents.Click.Event += this.BtnConfirmarDi_Click;
            this.btnCancelarDi.DirectEvents.Click.Event += this.BtnCancelarDi_Click;

            #endregion

            #region Grid dos Produtos

            // The mask is shown while the double-click request is in progress.
            this.gridProdutos.DirectEvents.CellDblClick.Event += this.BtnEditarProduto_Click;
            this.gridProdutos.DirectEvents.CellDblClick.EventMask.ShowMask = true;

            #endregion

            #endregion

            // This is a snapshot of the product fields' decimal values taken when page load runs.
            // It is rebuilt on every request from the values posted with that request, and the tax
            // handlers read these arguments rather than the fields.
            this.TributacaoArgs = new TributacaoArgs
            {
                PrecoInicial = this.txtProdutoPreco.GetDecimalValue(),
                Quantidade = this.txtProdutoQuantidade.GetDecimalValue(),
                PrecoFreteValor = this.txtProdutoFreteValor.GetDecimalValue(),
                PrecoFretePercentual = this.txtProdutoFretePercentual.GetDecimalValue(),
                PrecoSeguroValor = this.txtProdutoSeguroValor.GetDecimalValue(),
                PrecoSeguroPercentual = this.txtProdutoSeguroPercentual.GetDecimalValue(),
                PrecoOutrasDespesasValor = this.txtProdutoOutrasDespesasValor.GetDecimalValue(),
                PrecoOutrasDespesasPercentual = this.txtProdutoOutrasDespesasPercentual.GetDecimalValue(),
                PrecoDescontosValor = this.txtProdutoDescontoValor.GetDecimalValue(),
                PrecoDescontosPercentual = this.txtProdutoDescontoPercentual.GetDecimalValue(),
                PrecoIcmsPercentual = this.txtProdutoIcmsPercentual.GetDecimalValue(),
                PrecoIcmsCreditoPercentual = this.txtProdutoIcmsCreditoPercentual.GetDecimalValue(),
                PrecoReducaoIcmsPercentual = this.txtProdutoReducaoIcmsPercentual.GetDecimalValue(),
                PrecoReducaoIcmsStPercentual = this.txtProdutoReducaoIcmsStPercentual.GetDecimalValue(),
                PrecoIcmsCreditoStPercentual = this.txtProdutoIcmsStCreditoPercentual.GetDecimalValue(),
                PrecoIcmsStPercentual = this.txtProdutoIcmsStPercentual.GetDecimalValue(),
                PrecoMvaStPercentual = this.txtProdutoMvaPercentual.GetDecimalValue(),
                PrecoPautaValor = this.txtProdutoPautaValor.GetDecimalValue(),
                PrecoIpiPercentual = this.txtProdutoIpiPercentual.GetDecimalValue(),
                PrecoPisPercentual = this.txtProdutoPisPercentual.GetDecimalValue(),
                PrecoCofinsPercentual = this.txtProdutoCofinsPercentual.GetDecimalValue()
            };

            // Destinatário
            this.txtDestinatario.SetDataColumn(() => notaFiscalModeloEntity.DestinatarioPessoa);
            this.txtDestinatario.DefaultTextControl = this.txtDestinatarioDescricao;
            this.txtDestinatario.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            this.txtDestinatario.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtDestinatario.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // These are the popup size for the recipient lookup.
            this.txtDestinatario.WindowWidth = 890;
            this.txtDestinatario.WindowHeight = 530;

            // Transportadora
            var transportadoraVO = new TransportadoraVW();
            this.txtTransportadora.SetDataColumn(() => transportadoraVO);
            this.txtTransportadora.DefaultTextControl = this.txtTransportadoraDescricao;
            this.txtTransportadora.ConsultaUrl = "~/Cadastros/Transportadora/FrmCad_Transportadora.aspx";
            this.txtTransportadora.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtTransportadora.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Activating either Faturamento tab triggers a server handler.
            this.pnlFaturamento.DirectEvents.Activate.Event += this.PnlFaturamento_Activate;
            this.pnlFaturamentoDevolucao.DirectEvents.Activate.Event += this.pnlFaturamentoDevolucao_Activate;

            // Chave
            this.btnChaveAdicionar.DirectEvents.Click.Event += BtnChaveAdicionar_Click;

            // Runs only on the initial request: it sets defaults, loads the note and adds client
            // scripts.
            if (!IsPostBack)
            {
                // Focus starts on the model field, the first header input.
                this.txtModelo.Focus();

                // SetValueAndFireSelect sets the default and also fires the select event, so any
                // select handlers run for the default value as they would for a user choice.
                cmbPresencaComprador.FillFromEnum<PelnoDex.Domain.Enums.NotaFiscal.PresencaCompradorEnum>();
                cmbPresencaComprador.SetValueAndFireSelect(PelnoDex.Domain.Enums.NotaFiscal.PresencaCompradorEnum.Nao);

                cmbModalidadeSt.FillFromEnum<PelnoDex.Domain.Enums.EFD.ModalidadeSt>();

                cmbModalidadeFrete.FillFromEnum<PelnoDex.Domain.Enums.NotaFiscal.ModalidadeFreteEnum>();
                cmbModalidadeFrete.SetValueAndFireSelect(PelnoDex.Domain.Enums.NotaFiscal.ModalidadeFreteEnum.SemFrete);

                cmbFinalidadeNota.FillFromEnum<PelnoDex.Domain.Enums.NotaFiscal.FinalidadeNFeEnum>();
                cmbFinalidadeNota.SetValueAndFireSelect(PelnoDex.Domain.Enums.NotaFiscal.FinalidadeNFeEnum.Normal);

                // DI

                cmbDiUfDesembaraco.FillFromEnumNull<PelnoDex.Domain.Enums.NotaFiscal.UnidadeFederativa>();
                // The DI combos use the Null fill variant and get no default value.
                cmbDiTipoViaTransporte.FillFromEnumNull<PelnoDex.Domain.Enums.NotaFiscal.TipoViaTransporteDI>();
                cmbDiFormaImportacao.FillFromEnumNull<PelnoDex.Domain.Enums.NotaFiscal.TipoIntermedioDI>();
                cmdDiUfAdquirente.FillFromEnumNull<PelnoDex.Domain.Enums.NotaFiscal.UnidadeFederativa>();

                // This client-side cancel runs the same parent-destroy script used when the price
                // table is missing.
                btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl(String.Empty);

                // When the include request completes, focus returns to the product search, ready
                // for the next item.
                this.btnIncluirProduto.DirectEvents.Click.Complete = ExtHelper.SetFocus(this.txtProdutoConsulta);

                // The stock checkbox is shown only when the company preference allows choosing it
                // per note.
                if (PreferenciaEmpresaEFDBusiness.IsEscolherNotaFiscalContabilizaEstoque(empresaVO))
                {
                    this.chkNaoContabilizaEstoque.Hidden = false;
                }

                // The key is read back from the hidden field, which holds the query-string key if
                // one was set above.
                var notaFiscalPropriaKey = hiddenNotaPrimaryKey.StatelessValue.FormatString();

                // The preference value is cast to the NFe library's environment enum. Homologacao
                // gets the red class and any other value the blue one, and the opposite class is
                // removed first so only one colour class remains.
                var tipoAmbiente = (Veltatec.NFe.Model.Enums.TipoAmbiente)PreferenciaEmpresaEFDBusiness.GetAmbienteNFe(empresaVO);

                this.txtAmbiente.RemoveClass("x-form-item-label");

                if (tipoAmbiente == Veltatec.NFe.Model.Enums.TipoAmbiente.Homologacao)
                {
                    this.txtAmbiente.RemoveClass("css-ambiente-azul");
                    this.txtAmbiente.AddClass("css-ambiente-vermelho");
                }
                else
                {
                    this.txtAmbiente.RemoveClass("css-ambiente-vermelho");
                    this.txtAmbiente.AddClass("css-ambiente-azul");
                }

                // The label shows "Ambiente de " followed by the enum's description text.
                this.txtAmbiente.Text = "Ambiente de " + Veltatec.Base.Utils.EnumUtils.Description(tipoAmbiente);

                // A non-empty key means an existing note is being opened; otherwise this is a new
                // note.
                if (!notaFiscalPropriaKey.IsEmpty())
                {
                    // With IsEnvioNFe equal to "1", the page opens on the Envio tab with
                    // BlockEdit(true, false); any other value leaves the generate/sign/send button
                    // disabled.
                    if (isEnvioNFe == "1")
                    {
                        this.tabPanel.Activate(pnlEnvio);
                        this.BlockEdit(true, false);
                    }
                    else
                    {
                        this.btnGerarAssinarEnviar.Disabled = true;
                    }

                    // This must run before the lines below, which read state, recibo, protocol and
                    // motivo from NotaFiscalPropria.
                    this.CarregarTelaNotaFiscal();

                    var estado = NotaFiscalPropria.Estado;

                    // An authorized note is locked again and the send button is re-enabled,
                    // overriding the disable above. For example, with a key but no IsEnvioNFe, the
                    // button is disabled at first and then enabled here when the state is
                    // Autorizada.
                    if (estado == PelnoDex.Domain.Enums.NotaFiscal.NotaFiscalPropriaEstado.Autorizada)
                    {
                        this.BlockEdit(true, false);
                        this.btnGerarAssinarEnviar.Disabled = false;
                    }

                    // The rejected-XML download is visible only for a Rejeitada note and is hidden
                    // for every other state.
                    if (estado == PelnoDex.Domain.Enums.NotaFiscal.NotaFiscalPropriaEstado.Rejeitada)
                    {
                        this.btnBaixarXmlRejeitado.Show();
                    }
                    else
                    {
                        this.btnBaixarXmlRejeitado.Hide();
                    }

                    this.txtNumeroRecibo.Text = NotaFiscalPropria.NumeroRecibo;
                    this.txtNumeroProtocolo.Text = NotaFiscalPropria.NumeroProtocolo;
                    this.txtNumeroProtocoloCancelamento.Text = NotaFiscalPropria.NumeroProtocoloCancelamento;
                    this.txtEstado.Text = Veltatec.Base.Utils.EnumUtils.Description(estado);
                    // Motivo is written as Html, so newlines become <br /> tags to keep its line
                    // breaks.
                    this.txtMotivo.Html = NotaFiscalPropria.Motivo.Replace("\n", "<br />");
                }
                else
                {
                    // For a new note the stock checkbox may start checked by preference. Clear-key
                    // and insert-recipient are disabled and the panels are turned off by
                    // EnablePanels(false).
                    if (PreferenciaEmpresaEFDBusiness.IsNotaFiscalPropriaNaoContabilizaEstoquePorPadrao(empresaVO))
                    {
                        this.chkNaoContabilizaEstoque.Checked = true;
                    }

                    this.btnLimparChave.Disabled = true;
                    this.btnInserirDestinatario.Disabled = true;
                    this.EnablePanels(false);
                }

                // The operation type name is decrypted from the query string and parsed into
                // OperacaoTipoEnum. Because this runs after the note handling, Detalhar locks the
                // form with BlockEdit(true, true) whatever the note's state.
                this.OperacaoTipo = Veltatec.Base.Utils.EnumUtils.GetEnumByName<OperacaoTipoEnum>(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]));

                if (this.OperacaoTipo == OperacaoTipoEnum.Detalhar)
                {
                    this.BlockEdit(true, true);
                }

                // desabilita a aba Faturamento
                var cfopVO = this.txtCfop.GetEntity<EfdCfopVO>(Veltatec.Data.Framework.Criteria.ExpressionList.New(() => cfopEntity.Id));
                var regraTributariaVOEstoque = PreferenciaEmpresaEFDBusiness.GetRegraTributariaEntregaFuturaEntrega(empresaVO);
                if (cfopVO != null && regraTributariaVOEstoque != null && regraTributariaVOEstoque.CfopSaida != null && regraTributariaVOEstoque.CfopSaidaFora != null && (cfopVO.Id == regraTributariaVOEstoque.CfopSaida.Id || cfopVO.Id == regraTributariaVOEstoque.CfopSaidaFora.Id))
                {
                    this.btnAcoes.Disabled = true;
                    this.pnlFaturamento.Disabled = true;
                }

                // Script para preencher a chave ao selecionar a linha
                var script = $@"                        
                        var record = {gridChaveRef.ClientID}.store.getAt(rowIndex); 
                        {txtChaveAdicionar.ClientID}.setValue($(record.data[0])[0].innerHTML);";

                // Removing a reference key first asks for a Yes/No confirmation, and
                // BtnChaveRemover_Click is called only on Yes.
                this.btnChaveRemover.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja Remover a Chave Referenciada?", BtnChaveRemover_Click, icon: Ext.Net.MessageBox.Icon.QUESTION);
                this.gridChaveRef.Listeners.RowClick.Handler += script;

                // Importing the sale's items uses the same Yes/No confirmation before
                // btnImportarItemsVenda_Click runs.
                this.btnImportarItensVenda.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente importar os itens da venda?", this.btnImportarItemsVenda_Click, icon: Ext.Net.MessageBox.Icon.QUESTION);
            }
        }
    }
}
