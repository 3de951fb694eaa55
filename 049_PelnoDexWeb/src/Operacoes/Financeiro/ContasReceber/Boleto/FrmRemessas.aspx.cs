/*
 * Builds bank remittance batches (remessas) for boletos and turns them into CNAB files. The user
 * picks a cedente, optionally a client and date ranges, and runs a search. The search saves a new
 * BoletoRemessaVO with one item for each boleto that needs an inclusion, alteration or write-off,
 * then shows those items preselected in the detail grid. Generating takes the selected items,
 * marks the boletos and items, numbers the batch from the cedente's counter, and writes the file
 * with BoletoNet into the batch's Arquivo text, which is then sent as a download. HiddenRemessa
 * carries the batch key from the search to the generate and download postbacks. A second grid
 * lists saved batches, with actions to open a detail tab or download the stored file.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Boleto;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Boleto
{
    public partial class FrmRemessas : WPGenerica
    {
        /// <summary>
        /// These three toolbar buttons are not in the designer fields. ConfigureControls creates
        /// them in code on every request, which is what lets their DirectClick handlers be found on
        /// postback. Only the search button starts visible; the flow reveals the other two later.
        /// </summary>
        private PButton btnBuscarBoletosParaRemessa;
        private PButton btnBaixarRemessa;
        private PButton btnGerarRemessa;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The grids raise these events when they build their columns and filters, so the
            // handlers are attached during init, before any grid is prepared.
            consultaRemessas.PrepareGrid += ConsultaRemessaPrepareConsulta;
            consultaRemessas.PrepareGridFilters += ConsultaRemessaPrepareConsultaFilters;
            consultaRemessaDetalhes.PrepareGrid += ConsultaRemessaDetalhesPrepareConsulta;
            // The detail grid's prefilters are bound to the hidden field
            // HiddenRemessaDetalhesPreFilters. The search writes that grid's prefilters (batch and
            // cedente ids) later.
            consultaRemessaDetalhes.HiddenPreFilters = HiddenRemessaDetalhesPreFilters;
            // Multi-selection on the detail grid matters: GerarRemessaArquivoContent sends only
            // the rows selected here to the bank file.
            consultaRemessaDetalhes.ConfigMultiSelection(consultaRemessaDetalhes.RowSelecionModel, null, null, null);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // Runs on postbacks too, not only on the first load. Without it, the code-created
                // buttons and menu items, and their event handlers, would not exist when a click
                // is handled.
                ConfigureControls();

                // The new instance is only the typed target of the expression that binds the
                // search field to FinanceiroCedenteVO. Its values are never read. The same pattern
                // binds txtCliente to ClienteVO below.
                FinanceiroCedenteVO cedente = new FinanceiroCedenteVO();
                txtCedente.SetDataColumn(() => cedente);
                txtCedente.DefaultTextControl = txtCedenteDescricao;
                txtCedente.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCedente.aspx";
                txtCedente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCedente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                ClienteVO cliente = new ClienteVO();
                txtCliente.SetDataColumn(() => cliente);
                txtCliente.DefaultTextControl = txtClienteDescricao;
                txtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
                txtCliente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCliente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // Moving on from the last due-date field puts focus on the search button, so the
                // user can go straight from the filters to the search.
                txtDataVencimentoFinal.NextComponentFocus = btnBuscarBoletosParaRemessa;

                // Defaults are set only on the first load, so the values a user types survive
                // later postbacks. Both emission dates default to today. A search with untouched
                // fields therefore narrows new boletos by emission date and alterations by
                // last-alteration date to today, while write-offs ignore dates.
                if (!IsPostBack)
                {
                    txtDataEmissaoInicial.SetTextValue(DateTime.Now);
                    txtDataEmissaoFinal.SetTextValue(DateTime.Now);

                    EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

                    // The company's financial preferences may name a default cedente. When they
                    // do, it is reloaded by primary key with its default text expressions so the
                    // search field can show its description. If that reload returns nothing, the
                    // field stays empty and does not take focus.
                    cedente = PreferenciaEmpresaFinanceiroBusiness.GetCedentePadraoDoRepository(empresa);

                    if (cedente != null)
                    {
                        cedente = EntityUtils.GetEntityByCriteria(cedente, cedente.DefaultTextExpressions, DetachedCriteria.NewFromKeys(cedente, cedente.PrimaryKey));

                        if (cedente != null)
                        {
                            txtCedente.SearchEntity(cedente);
                        }
                    }
                    else
                    {
                        // With no default cedente the cursor starts on the cedente field, since
                        // the search refuses to run without one.
                        txtCedente.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while wiring or preloading becomes an on-screen error message
                // instead of a failed page.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Builds the three toolbar buttons and the action-menu items. It must run on every request
        /// because nothing else declares these controls.
        /// </summary>
        private void ConfigureControls()
        {
            btnBuscarBoletosParaRemessa = new PButton();
            btnBuscarBoletosParaRemessa.Text = "Buscar Boletos para Remessa";
            btnBuscarBoletosParaRemessa.IconCls = "css-class-btn-Remessa";
            btnBuscarBoletosParaRemessa.StyleSpec = "margin-top:7px;";
            btnBuscarBoletosParaRemessa.DirectClick += BtnBuscarBoletosParaRemessa_Click;
            toolbarPrintBoleto.Items.Add(btnBuscarBoletosParaRemessa);

            btnGerarRemessa = new PButton();
            btnGerarRemessa.Text = "Gerar Remessa";
            btnGerarRemessa.IconCls = "css-class-btnConfirmar";
            btnGerarRemessa.StyleSpec = "margin-top:7px;";
            // Hidden until a search has created a batch and filled the detail grid.
            btnGerarRemessa.Hidden = true;
            btnGerarRemessa.DirectClick += BtnGerarRemessa_Click;
            toolbarPrintBoleto.Items.Add(btnGerarRemessa);
            
            btnBaixarRemessa = new PButton();
            btnBaixarRemessa.Text = "Baixar Remessa";
            btnBaixarRemessa.IconCls = "css-class-icon-Download";
            btnBaixarRemessa.StyleSpec = "margin-top:7px;";
            // Hidden until a file has been generated. BtnGerarRemessa_Click shows it and fires its
            // click.
            btnBaixarRemessa.Hidden = true;
            // IsUpload makes this click a full form submission. That lets BtnBaixarRemessa_Click
            // write the file into the response as a browser download instead of a DirectEvent
            // result.
            btnBaixarRemessa.DirectEvents.Click.IsUpload = true;
            btnBaixarRemessa.DirectClick += BtnBaixarRemessa_Click;
            toolbarPrintBoleto.Items.Add(btnBaixarRemessa);

            SetButtonAcoes();
        }

        /// <summary>
        /// Adds two entries to the actions menu of the saved-batch list: open the batch details in
        /// a tab, and download its stored file.
        /// </summary>
        private void SetButtonAcoes()
        {
            PMenuItem menuDetalhar = new PMenuItem();
            menuDetalhar.ID = "menuDetalhar";
            menuDetalhar.Text = "Detalhar";
            menuDetalhar.IconCls = "css-class-btnDetalhar";
            menuDetalhar.DirectEvents.Click.Event += MenuDetalhar_DirectClick;
            consultaRemessas.AddMenuItemAcoes(menuDetalhar);

            PMenuItem menuBaixarRemessa = new PMenuItem();
            menuBaixarRemessa.ID = "menuBaixarRemessa";
            menuBaixarRemessa.Text = "Baixar Remessa";
            menuBaixarRemessa.IconCls = "css-class-icon-Download";
            // Same upload mode as the toolbar download button, because MenuBaixarRemessa_Click
            // writes the file straight into the response.
            menuBaixarRemessa.DirectEvents.Click.IsUpload = true;
            menuBaixarRemessa.DirectEvents.Click.Event += MenuBaixarRemessa_Click;
            consultaRemessas.AddMenuItemAcoes(menuBaixarRemessa);
        }

        /// <summary>
        /// Defines the detail grid of BoletoRemessaItemVO rows, one row per boleto in the current
        /// batch. Its columns show the batch code, nosso número, client, occurrence, protest days,
        /// parcel dates, value and confirmation flag.
        /// </summary>
        private void ConsultaRemessaDetalhesPrepareConsulta(UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            BoletoRemessaItemVO entityInstance = new BoletoRemessaItemVO();

            args.GridPanel.SearchConfig.Title = "Boletos";

            // The grid loads only when the search has set the batch prefilters and calls
            // ReloadSync. Auto-loading earlier would query items without a batch filter.
            args.GridPanel.StorePrimary.AutoLoad = false;
            // Without pagination every item of the batch is on one page. This matters because the
            // selection, which the search selects entirely, decides which items go into the file.
            args.GridPanel.HasPagination = false;
            // Keeps the batch and cedente prefilters when the grid is refreshed after generation.
            // The reload then shows the same batch with its confirmation flags updated.
            args.GridPanel.IgnoreClearPreFiltersOnRefresh = true;
            args.GridPanel.SetMultiSelection(null, null, null);

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Remessa.CodigoRemessa, new ColumnMetaData()
            {
                Fixed = true,
                Sortable = false,
                Header = "Remessa",
                Width = 70
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.BoletoParcelaReceber.NossoNumero, new ColumnMetaData()
            {
                Fixed = true,
                Sortable = false,
                Header = "Nosso Nr.",
                Width = 150
            });

            // The client column shows the client's Id, reached through parcel, contract and
            // client. The next column shows the name through the client's Pessoa.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.BoletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id, new ColumnMetaData()
            {
                Fixed = true,
                Sortable = false,
                Header = "Cliente",
                Width = 80
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.BoletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Nome",
                Width = 10
            });

            // The occurrence code and description are the values stored on the item when the
            // search created it, for inclusion, alteration or write-off.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CodigoOcorrencia, new ColumnMetaData()
            {
                Fixed = true,
                Sortable = false,
                Header = "Ocorrência",
                Width = 100,
                Alignment = Ext.Net.Alignment.Left
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DescricaoOcorrencia, new ColumnMetaData()
            {
                Fixed = true,
                Sortable = false,
                Header = "Descrição",
                Width = 200
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DiasProtesto, new ColumnMetaData()
            {
                Fixed = true,
                Sortable = false,
                Header = "Dias Protesto",
                Width = 100
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.BoletoParcelaReceber.DocumentoParcelaReceber.DataEmissao, new ColumnMetaData()
            {
                Fixed = true,
                Sortable = false,
                Header = "Emissão",
                Width = 110,
                Renderer = new DateRenderer()
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.BoletoParcelaReceber.DocumentoParcelaReceber.DataVencimento, new ColumnMetaData()
            {
                Fixed = true,
                Sortable = false,
                Header = "Vencimento",
                Width = 110,
                Renderer = new DateRenderer()
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.BoletoParcelaReceber.DocumentoParcelaReceber.DataRecebimento, new ColumnMetaData()
            {
                Fixed = true,
                Sortable = false,
                Header = "Recebimento",
                Width = 110,
                Renderer = new DateRenderer()
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.BoletoParcelaReceber.DocumentoParcelaReceber.ValorCapitalTotal, new ColumnMetaData()
            {
                Fixed = true,
                Sortable = false,
                Alignment = Ext.Net.Alignment.Left,
                Header = "Valor",
                Width = 100
            });

            // Shows a check mark from the boolean IsConfirmado. Generation sets this flag for each
            // item it puts in the file.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.IsConfirmado, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Confirmado?",
                Fixed = true,
                Width = 100,
                Renderer = RendererUtils.GreenCheck(x => (bool)x)
            });

            // Tells the grid which entity type to query and which instance the column expressions
            // refer to.
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
        }

        /// <summary>
        /// Filters for the saved-batch list: code, cedente, exact remittance date, and
        /// confirmation. The confirmation filter is given true as its value.
        /// </summary>
        private void ConsultaRemessaPrepareConsultaFilters()
        {
            BoletoRemessaVO entityInstance = new BoletoRemessaVO();
			
            consultaRemessas.GridPanel.InitFilters(entityInstance);

            consultaRemessas.GridPanel.AddFilter(() => entityInstance.Id, "Código", true);
            consultaRemessas.GridPanel.AddFilter(() => entityInstance.Cedente, "Cedente", true);
            consultaRemessas.GridPanel.AddFilter(() => entityInstance.DataRemessa, OperatorEnum.Equal, "Data");
            consultaRemessas.GridPanel.AddFilter(() => entityInstance.IsConfirmado, "Confirmado", false, new object[] { true });
        }

        private void ConsultaRemessaPrepareConsulta(UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            BoletoRemessaVO entityInstance = new BoletoRemessaVO();

            // The saved-batch list shows batches newest first by Id, is paginated, and waits for
            // the user to search instead of loading on open.
            args.GridPanel.SearchConfig.Title = "Remessas";

            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = true;
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Id);

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Id, new ColumnMetaData()
            {
                Header = "Código",
                Width = 10
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CodigoRemessa, new ColumnMetaData()
            {
                Header = "Código Banco",
                Width = 10
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DataRemessa, new ColumnMetaData()
            {
                Header = "Data",
                Width = 10,
                Renderer = new DateRenderer()
            });

            // Cedente and bank are shown by their descriptions, reached through the cedente's bank
            // account.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Cedente.ContaBancaria.Descricao, new ColumnMetaData()
            {
                Header = "Cedente",
                Width = 20
            });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Cedente.ContaBancaria.Banco.Descricao, new ColumnMetaData()
            {
                Header = "Banco",
                Width = 20
            });

            // A batch becomes confirmed when BtnGerarRemessa_Click saves its file.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.IsConfirmado, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Confirmado?",
                Fixed = true,
                Width = 100,
                Renderer = RendererUtils.GreenCheck(x => (bool)x)
            });

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
        }

        /// <summary>
        /// Opens FrmRemessaDetalhes in a new tab of tabPanel for the batch selected in the list.
        /// The batch Id is passed encrypted in the Remessa query parameter. With no selection the
        /// thrown message is caught and shown as an error.
        /// </summary>
        private void MenuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                BoletoRemessaVO remessaPreenchida = consultaRemessas.GetSelectedEntity<BoletoRemessaVO>();

                if (remessaPreenchida != null)
                {
                    var params_pg = String.Format("?Remessa={0}", EncryptUtils.Encrypt(remessaPreenchida.Id.FormatString()));
                    var url = ControlUtils.ResolveUrl(Page, "~/Operacoes/Financeiro/ContasReceber/Boleto/FrmRemessaDetalhes.aspx", params_pg);
                    ControlUtils.Call(ControlUtils.AddTab(tabPanel.ClientID, "Boletos", "Boletos", url));
                }
                else
                {
                    throw new Exception("Selecione uma remessa.");
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Builds the bank file for the batch whose key is in HiddenRemessa, using only the rows
        /// selected in the detail grid. In one transaction it updates each selected boleto's
        /// remittance state, marks the item confirmed, builds a BoletoNet boleto, numbers the batch
        /// if needed and renders the file. The file text is set on the returned batch's Arquivo but
        /// not saved here; callers decide whether to save it. Any failure rolls everything back and
        /// rethrows.
        /// </summary>
        private BoletoRemessaVO GerarRemessaArquivoContent()
        {
            if (!StringUtils.IsEmpty(HiddenRemessa.StatelessValue.FormatString()))
            {
                var remessasSelecionadas = consultaRemessaDetalhes.GetPrimaryKeysSelected();

                // Refuses an empty selection before any reading or writing takes place.
                if (remessasSelecionadas.Count == 0)
                {
                    throw new Exception("É necessário confirmar pelo menos um boleto na remessa.");
                }

                BoletoRemessaVO remessa = new BoletoRemessaVO();
                // Loads only the batch's Id, bank code and cedente Id. These are enough to filter
                // its items and to decide whether it still needs a number.
                remessa = EntityUtils.GetEntityByCriteria(remessa, ExpressionList.New(
                    () => remessa.Id,
                    () => remessa.CodigoRemessa,
                    () => remessa.Cedente.Id),
                    DetachedCriteria.NewFromKeys(remessa, HiddenRemessa.StatelessValue.FormatString()));
                BoletoRemessaItemVO remessaItemVO = new BoletoRemessaItemVO();
                // Loads every item of the batch with the boleto, cedente, bank account, parcel,
                // client address, client and company data that GerarBoletoBancario and BoletoNet
                // use. Unselected items are loaded too and are skipped in the loop.
                var items = EntityUtils.GetAll(remessaItemVO, ExpressionList.New(
                         () => remessaItemVO.Id,
                        () => remessaItemVO.IsConfirmado,
                        () => remessaItemVO.IsRemessaAlteracao,
                        () => remessaItemVO.IsRemessaBaixa,
                        () => remessaItemVO.DiasProtesto,
                        () => remessaItemVO.CodigoOcorrencia,

                        //Parcela Receber
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.Id,

                        () => remessaItemVO.BoletoParcelaReceber.CodigoBarra,
                        () => remessaItemVO.BoletoParcelaReceber.NossoNumero,
                        () => remessaItemVO.BoletoParcelaReceber.LinhaDigitavel,
                        () => remessaItemVO.BoletoParcelaReceber.Instrucao,
                        () => remessaItemVO.BoletoParcelaReceber.DiasProtesto,

                        //Dados do Cedente
                        () => remessaItemVO.BoletoParcelaReceber.Cedente.Id,
                        () => remessaItemVO.BoletoParcelaReceber.Cedente.NumeroConvenio,
                        () => remessaItemVO.BoletoParcelaReceber.Cedente.CodigoRemessa,
                        () => remessaItemVO.BoletoParcelaReceber.Cedente.CobrancaRegistrada,
                        () => remessaItemVO.BoletoParcelaReceber.Cedente.CodigoRetornoMovimentoAlteracao,
                        () => remessaItemVO.BoletoParcelaReceber.Cedente.CodigoRetornoMovimentoBaixa,
                        () => remessaItemVO.BoletoParcelaReceber.Cedente.CodigoRetornoMovimentoInclusao,
                        () => remessaItemVO.BoletoParcelaReceber.Cedente.CodigoRetornoMovimentoInclusaoComProtesto,
                        () => remessaItemVO.BoletoParcelaReceber.Cedente.CodigoRetornoMovimentoLiquidacao,
                        () => remessaItemVO.BoletoParcelaReceber.Cedente.DiasProtesto,
                        () => remessaItemVO.BoletoParcelaReceber.Cedente.Instrucao,
                        () => remessaItemVO.BoletoParcelaReceber.Cedente.Layout,
                        () => remessaItemVO.BoletoParcelaReceber.Cedente.LayoutRetorno,
                        () => remessaItemVO.BoletoParcelaReceber.Cedente.ContaBancaria.Id,
                        () => remessaItemVO.BoletoParcelaReceber.Cedente.ContaBancaria.Descricao,
                        () => remessaItemVO.BoletoParcelaReceber.Cedente.ContaBancaria.OperacaoConta,
                        () => remessaItemVO.BoletoParcelaReceber.Cedente.ContaBancaria.NumeroConta,
                        () => remessaItemVO.BoletoParcelaReceber.Cedente.ContaBancaria.Agencia,
                        () => remessaItemVO.BoletoParcelaReceber.Cedente.ContaBancaria.Banco.Id,
                        () => remessaItemVO.BoletoParcelaReceber.Cedente.ContaBancaria.Banco.Descricao,
                        () => remessaItemVO.BoletoParcelaReceber.Cedente.Carteira,
                        () => remessaItemVO.BoletoParcelaReceber.Cedente.VersaoRemessa,
                        () => remessaItemVO.BoletoParcelaReceber.Cedente.VersaoLoteRemessa,

                        //Dados da Parcela Receber
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.Parcela,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.DataEmissao,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.DataRecebimento,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.DataVencimento,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.DataCancelamento,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.NumeroDocumento,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.Observacoes,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.PercentualJurosDiario,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.Referencia,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.ValorCapitalTotal,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.ValorLiquidado,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.ValorRestante,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.ValorTotalDesconto,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.ValorTotalJuros,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.OperacaoGeradora.Id,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.OperacaoGeradora.Empresa.Id,

                        //Dados de Endereço Cliente
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Endereco.Descricao,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Endereco.Cep,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Endereco.Complemento,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Endereco.Numero,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Endereco.Bairro.Nome,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Endereco.Municipio,

                        //Dados do Cliente
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.ApelidoFantasia,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.CpfCnpj,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.RgIe,

                        //Dados do Empresa
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.PessoaJuridica.Pessoa.NomeRazao,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.PessoaJuridica.Pessoa.ApelidoFantasia,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.PessoaJuridica.Pessoa.CpfCnpj,
                        () => remessaItemVO.BoletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.PessoaJuridica.Pessoa.RgIe),

                        DetachedCriteria.New(
                        () => remessaItemVO.Remessa.Id == remessa.Id,
                        () => remessaItemVO.Remessa.Cedente.Id == remessa.Cedente.Id));

                UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);
                EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(Page);

                // Daily interest and fine rates come from the logged-in company's preferences and
                // are applied the same way to every boleto in the file.
                decimal jurosDiaria = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(empresaLogada);
                decimal percentualMulta = PreferenciaEmpresaFinanceiroBusiness.GetTaxaMulta(empresaLogada);

                BoletoNet.Boletos boletos = new BoletoNet.Boletos();

                // One transaction covers the boleto updates, item confirmations, batch numbering
                // and cedente counter increment. A failure anywhere, including in BoletoNet while
                // writing the file, undoes all of them.
                using (var manager = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();

                        foreach (var remessaItem in items)
                        {
                            // Grid selections are compared by primary key, so an item that the
                            // user unchecked stays unconfirmed and its boleto keeps its flags.
                            if (!remessasSelecionadas.Contains(remessaItem.PrimaryKey)) continue;

                            var boletoParcelaReceber = remessaItem.BoletoParcelaReceber;

                            // Save writes only the columns in this list. Both pending flags are
                            // always written, and each branch below appends the columns it stamps.
                            var props = ExpressionList.NewList(
                               () => boletoParcelaReceber.IsRemessaAlteracao,
                               () => boletoParcelaReceber.IsRemessaBaixa);

                            // Clearing both flags takes the boleto out of the alteration and
                            // write-off searches until something flags it again.
                            boletoParcelaReceber.IsRemessaAlteracao = false;
                            boletoParcelaReceber.IsRemessaBaixa = false;

                            // Alteration is checked before write-off. The search creates items
                            // with at most one of the two flags set, and an item with neither is
                            // an inclusion.
                            if (remessaItem.IsRemessaAlteracao)
                            {
                                boletoParcelaReceber.UsuarioUltimaAlteracao = usuarioLogado;
                                boletoParcelaReceber.DataUltimaAlteracao = DateTime.Now;
                                boletoParcelaReceber.UltimaRemessa = remessa;

                                props.Add(() => boletoParcelaReceber.UsuarioUltimaAlteracao);
                                props.Add(() => boletoParcelaReceber.DataUltimaAlteracao);
                                props.Add(() => boletoParcelaReceber.UltimaRemessa);

                            }
                            else if (remessaItem.IsRemessaBaixa)
                            {
                                boletoParcelaReceber.UsuarioUltimaBaixa = usuarioLogado;
                                boletoParcelaReceber.DataUltimaBaixa = DateTime.Now;
                                boletoParcelaReceber.UltimaRemessa = remessa;

                                props.Add(() => boletoParcelaReceber.UsuarioUltimaBaixa);
                                props.Add(() => boletoParcelaReceber.DataUltimaBaixa);
                                props.Add(() => boletoParcelaReceber.UltimaRemessa);
                            }
                            else
                            {
                                // Inclusion sets IsEnviadoRemessa, which removes the boleto from
                                // the new-boleto search and makes it eligible for later alteration
                                // or write-off batches. PrimeiraRemessa records this batch.
                                boletoParcelaReceber.IsEnviadoRemessa = true;
                                boletoParcelaReceber.UsuarioRemessaInclusao = usuarioLogado;
                                boletoParcelaReceber.DataRemessaInclusao = DateTime.Now;
                                boletoParcelaReceber.PrimeiraRemessa = remessa;

                                props.Add(() => boletoParcelaReceber.IsEnviadoRemessa);
                                props.Add(() => boletoParcelaReceber.UsuarioRemessaInclusao);
                                props.Add(() => boletoParcelaReceber.DataRemessaInclusao);
                                props.Add(() => boletoParcelaReceber.PrimeiraRemessa);
                            }

                            // Saves only the listed columns of the boleto through the shared
                            // manager, inside the open transaction.
                            manager.Save(boletoParcelaReceber, props.ToArray());

                            remessaItem.IsConfirmado = true;
                            // Only IsConfirmado is written for the item. This is the flag the
                            // detail grid's check column shows after the reload.
                            manager.Save(remessaItem, ()=> remessaItem.IsConfirmado);

                            // The BoletoNet boleto is built from the already-updated parcel data
                            // using the same manager, so it reads within the open transaction.
                            BoletoNet.BoletoBancario boletoBancario = ContaReceberBoletoBusiness.GerarBoletoBancario(manager, boletoParcelaReceber);
                            boletoBancario.Boleto.Remessa = new BoletoNet.Remessa();

                            // TipoDocumento is "2" only when the cedente's carteira is exactly the
                            // string "RG"; any other value, including null, gives "1".
                            if (boletoParcelaReceber.Cedente.Carteira == "RG")
                                boletoBancario.Boleto.Remessa.TipoDocumento = "2";
                            else
                                boletoBancario.Boleto.Remessa.TipoDocumento = "1";


                            // The item's stored code is assigned first. One of the three branches
                            // below always replaces it with the cedente's current code for the
                            // item's kind.
                            boletoBancario.Boleto.Remessa.CodigoOcorrencia = remessaItem.CodigoOcorrencia;

                            if (remessaItem.IsRemessaAlteracao)
                            {
                                boletoBancario.Boleto.Remessa.CodigoOcorrencia = boletoParcelaReceber.Cedente.CodigoRetornoMovimentoAlteracao;
                            }
                            else if (remessaItem.IsRemessaBaixa)
                            {
                                boletoBancario.Boleto.Remessa.CodigoOcorrencia = boletoParcelaReceber.Cedente.CodigoRetornoMovimentoBaixa;
                            }
                            else
                            {
                                boletoBancario.Boleto.Remessa.CodigoOcorrencia = boletoParcelaReceber.Cedente.CodigoRetornoMovimentoInclusao;
                            }

                            // Protest days go into the file only for inclusion items with a
                            // positive value. For example, an inclusion item with 5 days gets
                            // DiasProtesto 5, while an alteration item with 5 days keeps whatever
                            // GerarBoletoBancario set.
                            if (remessaItem.DiasProtesto > 0 && !remessaItem.IsRemessaAlteracao && !remessaItem.IsRemessaBaixa)
                            {
                                boletoBancario.Boleto.DiasProtesto = remessaItem.DiasProtesto;
                            }

                            // The percentage is passed through unchanged. The interest amount is
                            // derived by GetRealValue from the parcel's capital total and the same
                            // daily rate.
                            boletoBancario.Boleto.PercJurosMora = jurosDiaria;
                            boletoBancario.Boleto.JurosMora = boletoParcelaReceber.DocumentoParcelaReceber.ValorCapitalTotal.GetRealValue(jurosDiaria);
                            boletoBancario.Boleto.PercMulta = percentualMulta;

                            // The file receives only the selected items, in the order the items
                            // were loaded.
                            boletos.Add(boletoBancario.Boleto);
                        }

                        // Header data comes from the first loaded item's cedente and the first
                        // generated boleto's cedente and bank. With the batch filter above they
                        // all belong to the same cedente.
                        FinanceiroCedenteVO cedente = items[0].BoletoParcelaReceber.Cedente;
                        BoletoNet.Cedente cedenteBoleto = boletos[0].Cedente;
                        BoletoNet.IBanco banco = boletos[0].Banco;

                        // A batch is numbered once. If it has no number, it takes the cedente's
                        // counter and the counter moves up by one, both saved in this transaction.
                        // For example, counter 41 gives batch 41 and leaves the counter at 42.
                        // Generating an already numbered batch again keeps its number and leaves
                        // the counter untouched.
                        if (!remessa.CodigoRemessa.HasValue)
                        {
                            remessa.CodigoRemessa = cedente.CodigoRemessa;
                            manager.Save(remessa, () => remessa.CodigoRemessa);

                            cedente.CodigoRemessa++;
                            manager.Save(cedente, () => cedente.CodigoRemessa);
                        }

                        // The file is written to memory. A Layout of 0 selects CNAB240, and any
                        // other value selects CNAB400.
                        using (MemoryStream ms = new MemoryStream())
                        {
                            BoletoNet.ArquivoRemessa arquivoRemessa;

                            if (cedente.Layout == 0)
                                arquivoRemessa = new BoletoNet.ArquivoRemessa(BoletoNet.TipoArquivo.CNAB240);
                            else
                                arquivoRemessa = new BoletoNet.ArquivoRemessa(BoletoNet.TipoArquivo.CNAB400);

                            // CodigoRemessa has a value here, either from before or from the block
                            // just above, and it is passed as the file's sequence number.
                            arquivoRemessa.GerarArquivoRemessa(cedente.NumeroConvenio, banco, cedenteBoleto, boletos, ms, remessa.CodigoRemessa.Value);
                            // The bytes are read back with Encoding.Default, the system's default
                            // code page. The download handlers write this string back out with
                            // Response.Write.
                            remessa.Arquivo = Encoding.Default.GetString(ms.ToArray());
                        }

                        // Commits only after the file has been built, so boletos are never marked
                        // as sent when building the file fails.
                        manager.CommitTransaction();
                    }
                    catch
                    {
                        manager.RollbackTransaction();
                        throw;
                    }
                }

                return remessa;
            }
            else
            {
                // Reached when no search has stored a batch key in HiddenRemessa during this
                // page's life.
                throw new Exception("Remessa não gerada.");
            }
        }

        /// <summary>
        /// Generates the file, then saves the batch's Arquivo and marks the batch confirmed. This
        /// save runs in its own transaction after GerarRemessaArquivoContent has already committed
        /// the item and boleto changes.
        /// </summary>
        private void BtnGerarRemessa_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var remessa = GerarRemessaArquivoContent();

                using (var manager = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();

                        remessa.IsConfirmado = true;
                        manager.Save(remessa, () => remessa.Arquivo, () => remessa.IsConfirmado);

                        manager.CommitTransaction();
                    }
                    catch
                    {
                        manager.RollbackTransaction();
                        throw;
                    }
                }

                // Reloading shows the confirmation checks set during generation.
                consultaRemessaDetalhes.ReloadSync();

                // After generation the page offers only the download. A new search would need a
                // fresh page.
                btnBuscarBoletosParaRemessa.Hide();
                btnGerarRemessa.Hide();
                btnBaixarRemessa.Show();

                // Fires the download button's click on the client, so the file download starts
                // without a second user action.
                ControlUtils.Call(ExtHelper.FireClick(btnBaixarRemessa));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Sends the current batch's file as a download. If the stored Arquivo is empty, it builds
        /// the file with GerarRemessaArquivoContent first, which also updates boletos and items,
        /// and sends that text without saving it to the batch.
        /// </summary>
        private void BtnBaixarRemessa_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (!StringUtils.IsEmpty(HiddenRemessa.StatelessValue.FormatString()))
                {
                    BoletoRemessaVO remessa = new BoletoRemessaVO();
                    // Reloads the batch by the key in HiddenRemessa to get its stored file and the
                    // name chosen by the search.
                    remessa = EntityUtils.GetEntityByCriteria(remessa, ExpressionList.New(
                        () => remessa.Id,
                        () => remessa.CodigoRemessa,
                        () => remessa.Arquivo,
                        () => remessa.NomeArquivo),
                        DetachedCriteria.NewFromKeys(remessa, HiddenRemessa.StatelessValue.FormatString()));

                    if (StringUtils.IsEmpty(remessa.Arquivo))
                    {
                        remessa = GerarRemessaArquivoContent();
                    }

                    // Prefers the name set by the search. Without one it falls back to CB plus the
                    // batch number and .TXT; for example, batch 41 gives CB41.TXT.
                    var nomeArquivo = remessa.NomeArquivo ?? String.Format("CB{0}.TXT", remessa.CodigoRemessa);

                    // Clears anything already buffered so the response holds only the file text as
                    // a plain-text attachment. Response.End then ends the request so nothing else
                    // is appended.
                    Response.Clear();
                    Response.ClearHeaders();
                    Response.ClearContent();
                    Response.ContentType = "text/plain";
                    Response.AddHeader("content-disposition", String.Format("attachment;filename=\"{0}\"", nomeArquivo));
                    Response.Write(remessa.Arquivo);
                    Response.End();
                }
                else
                {
                    throw new Exception("Remessa inexistente.");
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Downloads the file of the batch selected in the saved-batch list, writing the Arquivo
        /// held by the selected entity. The name here is always CB plus the batch number and .txt,
        /// regardless of the name the search chose; a batch without a number gives CB.txt. Errors
        /// appear as a message box rather than an application error.
        /// </summary>
        private void MenuBaixarRemessa_Click(object sender, DirectEventArgs e)
        {
            try
            {
                BoletoRemessaVO remessaPreenchida = consultaRemessas.GetSelectedEntity<BoletoRemessaVO>();

                if (remessaPreenchida != null)
                {
                    Response.Clear();
                    Response.ClearHeaders();
                    Response.ClearContent();
                    Response.ContentType = "text/plain";
                    Response.AddHeader("content-disposition", String.Format("attachment;filename=\"CB{0}.txt\"", remessaPreenchida.CodigoRemessa));
                    Response.Write(remessaPreenchida.Arquivo);
                    Response.End();
                }
                else
                {
                    throw new Exception("Selecione uma remessa.");
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Validates the cedente, finds the boletos due for inclusion, alteration or write-off, and
        /// saves them as a new batch with one item each. It then points the detail grid at that
        /// batch and selects every row, ready for BtnGerarRemessa_Click.
        /// </summary>
        private void BtnBuscarBoletosParaRemessa_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var cedente = txtCedente.GetEntity<FinanceiroCedenteVO>();

                if (cedente == null)
                {
                    txtCedente.Focus();
                    throw new Exception("Selecione um cedente.");
                }

                // All three movement codes are required because every item copies one of them as
                // its occurrence code, and generation writes them into the file.
                if (cedente.CodigoRetornoMovimentoInclusao == null)
                {
                    throw new Exception("O código de inclusão de remessas não esta preenchido para este cedente.");
                }

                if (cedente.CodigoRetornoMovimentoAlteracao == null)
                {
                    throw new Exception("O código de alteração de remessas não esta preenchido para este cedente.");
                }

                if (cedente.CodigoRetornoMovimentoBaixa == null)
                {
                    throw new Exception("O código de baixa de remessas não esta preenchido para este cedente.");
                }

                var dataInicial = txtDataEmissaoInicial.GetDateTime();
                var dataFinal = txtDataEmissaoFinal.GetDateTime();

                // New and alteration boletos must belong to an open parcel. Write-offs have no
                // situation filter.
                var situacaoAbertoId = ((DocumentoSituacaoEnum)DocumentoSituacaoEnum.Aberto).ToInteger();

                BoletoParcelaReceberVO boletoVO = new BoletoParcelaReceberVO();
                // The same field list is loaded for all three queries. It covers the cedente, bank
                // account, parcel, client and company data shown in the grid and later copied onto
                // the items.
                var propsBoleto = ExpressionList.New(
                    () => boletoVO.CodigoBarra,
                    () => boletoVO.NossoNumero,
                    () => boletoVO.LinhaDigitavel,
                    () => boletoVO.Instrucao,
                    () => boletoVO.Cedente.Id,
                    () => boletoVO.Cedente.NumeroConvenio,
                    () => boletoVO.Cedente.CodigoRemessa,
                    () => boletoVO.Cedente.CobrancaRegistrada,
                    () => boletoVO.Cedente.CodigoRetornoMovimentoAlteracao,
                    () => boletoVO.Cedente.CodigoRetornoMovimentoBaixa,
                    () => boletoVO.Cedente.CodigoRetornoMovimentoInclusao,
                    () => boletoVO.Cedente.CodigoRetornoMovimentoInclusaoComProtesto,
                    () => boletoVO.Cedente.CodigoRetornoMovimentoLiquidacao,
                    () => boletoVO.Cedente.DiasProtesto,
                    () => boletoVO.Cedente.Instrucao,
                    () => boletoVO.Cedente.Layout,
                    () => boletoVO.Cedente.LayoutRetorno,
                    () => boletoVO.Cedente.ContaBancaria.Id,
                    () => boletoVO.Cedente.ContaBancaria.Descricao,
                    () => boletoVO.Cedente.ContaBancaria.NumeroConta,
                    () => boletoVO.Cedente.ContaBancaria.Agencia,
                    () => boletoVO.Cedente.ContaBancaria.Banco.Id,
                    () => boletoVO.Cedente.ContaBancaria.Banco.Descricao,
                    () => boletoVO.Cedente.Carteira,
                    () => boletoVO.DocumentoParcelaReceber.DataEmissao,
                    () => boletoVO.DocumentoParcelaReceber.DataRecebimento,
                    () => boletoVO.DocumentoParcelaReceber.DataVencimento,
                    () => boletoVO.DocumentoParcelaReceber.DataCancelamento,
                    () => boletoVO.DocumentoParcelaReceber.NumeroDocumento,
                    () => boletoVO.DocumentoParcelaReceber.Observacoes,
                    () => boletoVO.DocumentoParcelaReceber.PercentualJurosDiario,
                    () => boletoVO.DocumentoParcelaReceber.Referencia,
                    () => boletoVO.DocumentoParcelaReceber.ValorCapitalTotal,
                    () => boletoVO.DocumentoParcelaReceber.ValorLiquidado,
                    () => boletoVO.DocumentoParcelaReceber.ValorRestante,
                    () => boletoVO.DocumentoParcelaReceber.ValorTotalDesconto,
                    () => boletoVO.DocumentoParcelaReceber.ValorTotalJuros,
                    () => boletoVO.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Endereco.Descricao,
                    () => boletoVO.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Endereco.Cep,
                    () => boletoVO.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Endereco.Complemento,
                    () => boletoVO.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Endereco.Numero,
                    () => boletoVO.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Endereco.Bairro.Nome,
                    () => boletoVO.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Endereco.Municipio,
                    () => boletoVO.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao,
                    () => boletoVO.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.ApelidoFantasia,
                    () => boletoVO.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.CpfCnpj,
                    () => boletoVO.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.RgIe,
                    () => boletoVO.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.PessoaJuridica.Pessoa.NomeRazao,
                    () => boletoVO.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.PessoaJuridica.Pessoa.ApelidoFantasia,
                    () => boletoVO.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.PessoaJuridica.Pessoa.CpfCnpj,
                    () => boletoVO.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.PessoaJuridica.Pessoa.RgIe);

                //Nova
                var filterNovaRemessa = DetachedCriteria.New(
                () => boletoVO.Cedente.Id == cedente.Id,
                () => boletoVO.IsEnviadoRemessa == false,
                () => boletoVO.DocumentoParcelaReceber.Situacao.Id == situacaoAbertoId);

                //Alterar
                var filterRemessaAlteracao = DetachedCriteria.New(
                () => boletoVO.Cedente.Id == cedente.Id,
                () => boletoVO.IsEnviadoRemessa == true,
                () => boletoVO.IsRemessaAlteracao == true,
                () => boletoVO.IsRemessaBaixa == false,
                () => boletoVO.DocumentoParcelaReceber.Situacao.Id == situacaoAbertoId);

                //Baixa
                var filterRemessaBaixa = DetachedCriteria.New(
                () => boletoVO.Cedente.Id == cedente.Id,
                () => boletoVO.IsEnviadoRemessa == true,
                () => boletoVO.IsRemessaBaixa == true);

                // Emission dates narrow new boletos by parcel emission date but alterations by the
                // parcel's last alteration date. Write-offs are never narrowed by dates.
                if (dataInicial != null)
                {
                    filterNovaRemessa.Add(() => boletoVO.DocumentoParcelaReceber.DataEmissao >= dataInicial.ToDateTime());
                    filterRemessaAlteracao.Add(() => boletoVO.DocumentoParcelaReceber.DataUltimaAlteracao >= dataInicial.ToDateTime());
                }

                if (dataFinal != null)
                {
                    filterNovaRemessa.Add(() => boletoVO.DocumentoParcelaReceber.DataEmissao <= dataFinal.ToDateTime());
                    filterRemessaAlteracao.Add(() => boletoVO.DocumentoParcelaReceber.DataUltimaAlteracao <= dataFinal.ToDateTime());
                }

                var vencimentoInicial = txtDataVencimentoInicial.GetDateTime();
                var vencimentoFinal = txtDataVencimentoFinal.GetDateTime();

                // Due dates narrow new and alteration boletos only. Every write-off flagged for
                // the cedente is included whatever its due date.
                if (vencimentoInicial != null)
                {
                    filterNovaRemessa.Add(() => boletoVO.DocumentoParcelaReceber.DataVencimento >= vencimentoInicial.ToDateTime());
                    filterRemessaAlteracao.Add(() => boletoVO.DocumentoParcelaReceber.DataVencimento >= vencimentoInicial.ToDateTime());
                }

                if (vencimentoFinal != null)
                {
                    filterNovaRemessa.Add(() => boletoVO.DocumentoParcelaReceber.DataVencimento <= vencimentoFinal.ToDateTime());
                    filterRemessaAlteracao.Add(() => boletoVO.DocumentoParcelaReceber.DataVencimento <= vencimentoFinal.ToDateTime());
                }

                ClienteVO clienteVO = new ClienteVO();
                clienteVO = txtCliente.GetEntity<ClienteVO>(ExpressionList.New(() => clienteVO.Id));

                // The client filter, when given, applies to all three lists.
                if (clienteVO != null)
                {
                    filterNovaRemessa.Add(() => boletoVO.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id == clienteVO.Id);
                    filterRemessaAlteracao.Add(() => boletoVO.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id == clienteVO.Id);
                    filterRemessaBaixa.Add(() => boletoVO.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id == clienteVO.Id);
                }

                IList<BoletoParcelaReceberVO> items = EntityUtils.GetAll(boletoVO, propsBoleto, filterNovaRemessa);
                IList<BoletoParcelaReceberVO> itemsAlteracao = EntityUtils.GetAll(boletoVO, propsBoleto, filterRemessaAlteracao);
                IList<BoletoParcelaReceberVO> itemsBaixa = EntityUtils.GetAll(boletoVO, propsBoleto, filterRemessaBaixa);

                // Stops before creating an empty batch when none of the three lists has a boleto.
                if (items.Count == 0 && itemsAlteracao.Count == 0 && itemsBaixa.Count == 0)
                {
                    throw new Exception("Não existe nenhum boleto para ser enviado nesta data.");
                }

                var usuario = PageUtils.GetUsuarioLogado(Page);

                BoletoRemessaVO remessa = new BoletoRemessaVO();

                // The batch and all its items are saved in one transaction, so a failure leaves no
                // partial batch behind.
                using (var manager = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();

                        remessa.Usuario = usuario;
                        remessa.Cedente = cedente;
                        // The date and time of creation are stored separately. The 748 branch
                        // counts earlier batches of the same day by this date.
                        remessa.DataRemessa = DateTime.Now.Date;
                        remessa.HoraRemessa = DateTime.Now.TimeOfDay;


                        string nome = String.Empty;
                        string extensao = String.Empty;

                        // Bank 748 uses a name made from the agreement number, a one-character
                        // month code and a two-digit day. Example: agreement 12345 on 7 October
                        // gives 12345O07.CRM. The count query runs after the new batch is set up
                        // but before it is saved, so one is added for it. With one batch already
                        // saved that day, the total is 2 and the extension becomes .RM2. With none,
                        // it stays .CRM.
                        if (remessa.Cedente.ContaBancaria.Banco.Id == 748)
                        {
                            nome = remessa.Cedente.NumeroConvenio + MesSicredi() + String.Format("{0:00}", DateTime.Now.Day);
                            extensao = ".CRM";

                            BoletoRemessaVO remessaDia = new BoletoRemessaVO();
                            var remessasDia = EntityUtils.GetAll(remessaDia, ExpressionList.New(() => remessaDia.Id), DetachedCriteria.New(
                                () => remessaDia.Cedente.Id == remessa.Cedente.Id,
                                () => remessaDia.DataRemessa == remessa.DataRemessa));

                            var totalRemessasDia = remessasDia.Count + 1;
                            if (totalRemessasDia > 1)
                            {
                                extensao = ".RM" + totalRemessasDia.FormatInteger();
                            }
                        }
                        else if (remessa.Cedente.ContaBancaria.Banco.Id == 1)
                        {
                            nome = String.Format("CB{0}", remessa.Cedente.CodigoRemessa);
                            extensao = ".REM";
                        }
                        else
                        {
                            nome = String.Format("CB{0}", remessa.Cedente.CodigoRemessa);
                            extensao = ".TXT";
                        }
                        remessa.NomeArquivo = String.Format("{0}{1}", nome, extensao);
                        // The batch is saved before its items, which reference it.
                        manager.Save(remessa);

                        // Inclusion items take the cedente's inclusion code and protest days.
                        // Generation uses those protest days only for this kind of item.
                        foreach (var item in items)
                        {
                            BoletoRemessaItemVO remessaItem = new BoletoRemessaItemVO();
                            remessaItem.BoletoParcelaReceber = item;
                            remessaItem.Remessa = remessa;
                            remessaItem.CodigoOcorrencia = cedente.CodigoRetornoMovimentoInclusao;
                            remessaItem.DescricaoOcorrencia = "Inclusão de Boleto";
                            remessaItem.IsRemessaAlteracao = false;
                            remessaItem.IsRemessaBaixa = false;
                            remessaItem.DiasProtesto = cedente.DiasProtesto;
                            manager.Save(remessaItem);
                        }

                        // Alteration items take the cedente's alteration code. Their
                        // IsRemessaAlteracao flag is what selects the alteration branch during
                        // generation.
                        foreach (var item in itemsAlteracao)
                        {
                            BoletoRemessaItemVO remessaItem = new BoletoRemessaItemVO();
                            remessaItem.BoletoParcelaReceber = item;
                            remessaItem.Remessa = remessa;
                            remessaItem.CodigoOcorrencia = cedente.CodigoRetornoMovimentoAlteracao;
                            remessaItem.DiasProtesto = cedente.DiasProtesto;
                            remessaItem.DescricaoOcorrencia = "Alteração de Boleto";
                            remessaItem.IsRemessaAlteracao = true;
                            remessaItem.IsRemessaBaixa = false;
                            manager.Save(remessaItem);
                        }

                        // Write-off items take the cedente's write-off code. Their IsRemessaBaixa
                        // flag selects the write-off branch during generation.
                        foreach (var item in itemsBaixa)
                        {
                            BoletoRemessaItemVO remessaItem = new BoletoRemessaItemVO();
                            remessaItem.BoletoParcelaReceber = item;
                            remessaItem.Remessa = remessa;
                            remessaItem.CodigoOcorrencia = cedente.CodigoRetornoMovimentoBaixa;
                            remessaItem.DiasProtesto = cedente.DiasProtesto;
                            remessaItem.DescricaoOcorrencia = "Baixa de Boleto";
                            remessaItem.IsRemessaAlteracao = false;
                            remessaItem.IsRemessaBaixa = true;
                            manager.Save(remessaItem);
                        }

                        // Stores the new batch's key for the generate and download postbacks,
                        // which cannot run without it.
                        HiddenRemessa.StatelessValue = remessa.PrimaryKey;

                        manager.CommitTransaction();
                    }
                    catch
                    {
                        manager.RollbackTransaction();
                        throw;
                    }
                }

                BoletoRemessaItemVO remessaItemVO = new BoletoRemessaItemVO();

                // Replaces any earlier prefilters with this batch's Id and cedente, then reloads
                // synchronously so the rows exist before the client-side select-all runs.
                consultaRemessaDetalhes.ClearPreFilters();
                consultaRemessaDetalhes.AddPreFilter(() => remessaItemVO.Remessa.Id, remessa.Id);
                consultaRemessaDetalhes.AddPreFilter(() => remessaItemVO.Remessa.Cedente.Id, cedente.Id);
                consultaRemessaDetalhes.ReloadSync();

                // Every item starts selected, so generating without changes sends the whole batch.
                // The user can uncheck rows to leave them out.
                ControlUtils.Call(ExtHelper.SelectAll(consultaRemessaDetalhes.RowSelecionModel));

                btnGerarRemessa.Show();

                ControlUtils.ShowMessageBox("Remessa gerada com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Maps the current month to one character for the 748 file name: months 1 to 9 give their
        /// digit, and 10, 11 and 12 give O, N and D. The final empty return is never reached
        /// because DateTime.Month is always between 1 and 12.
        /// </summary>
        private string MesSicredi()
        {
            switch (DateTime.Now.Month)
            {
                case 1: return "1";
                case 2: return "2";
                case 3: return "3";
                case 4: return "4";
                case 5: return "5";
                case 6: return "6";
                case 7: return "7";
                case 8: return "8";
                case 9: return "9";
                case 10: return "O";
                case 11: return "N";
                case 12: return "D";
            }

            return String.Empty;
        }
    }
}
