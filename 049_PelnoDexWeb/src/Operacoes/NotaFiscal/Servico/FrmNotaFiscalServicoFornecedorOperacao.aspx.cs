/*
 * Drives a form for recording a service invoice received from a supplier: the user fills a header,
 * starts the note, adds, edits or deletes service items in a popup window, and then concludes the
 * note. Page_Load runs on every request. It rebinds each field to an entity property, reattaches
 * all handlers and reseeds TributacaoArgs from the posted item fields. The note key lives in
 * hiddenNotaPrimaryKey, and the handlers rebuild the note entity from that key rather than keeping
 * it between requests. Each item save or delete runs in its own transaction and then calls
 * CalcularTotais, which recomputes the header totals and saves them. Blur handlers on the item
 * window recompute the net value, the tax bases and the tax amounts on the server.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Ext.Net;
using DirectEventHandler = Ext.Net.ComponentDirectEvent.DirectEventHandler;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Servico.Fornecedor;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Operacao.Generic;
using System.Data;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using System.Linq.Expressions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Domain.Entities.Cadastro.OrdemServico;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Contracts;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Framework.Util;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Servico
{
    public partial class FrmNotaFiscalServicoFornecedorOperacao : WPGenerica
    {
        /// <summary>
        /// Set only on the first, non-postback request, from the decrypted OperacaoTipo query
        /// value. On later requests it keeps its default value.
        /// </summary>
        public Gui.Enumeradores.OperacaoTipoEnum OperacaoTipo { get; set; }

        /// <summary>
        /// Holds the working numbers for one item's price and tax math. Page_Load rebuilds it on
        /// every request from the item window fields, so the calcula* helpers start from whatever
        /// the user last posted.
        /// </summary>
        protected TributacaoArgs TributacaoArgs { get; set; }

        /// <summary>
        /// The note currently in hand. Handlers reassign it freely: some fill it completely, while
        /// others create a new instance that carries only the key taken from hiddenNotaPrimaryKey.
        /// </summary>
        protected NotaFiscalServicoFornecedorVO NotaFiscalServicoFornecedor { get; set; }

        /// <summary>
        /// Runs on every request, direct events included, so bindings, handler wiring and
        /// TributacaoArgs are set up again each time. Only the block guarded by !IsPostBack runs
        /// once.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The key arrives encrypted in the query string. Its decrypted form goes into the
            // hidden field, which every later handler reads to find the note.
            if (Request.QueryString["PrimaryKey"] != null)
            {
                hiddenNotaPrimaryKey.StatelessValue = Veltatec.Base.Utils.EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
            }

            // Only the presence of Detalhar matters here; its value is never read. The item
            // buttons are disabled, and confirm and cancel give way to a back button that closes
            // the parent container.
            if (Request.QueryString["Detalhar"] != null)
            {
                btnIncluirProduto.Disabled = true;
                btnEditarProduto.Disabled = true;
                btnExcluirProduto.Disabled = true;

                btnConfirmar.Hidden = true;
                btnCancelar.Hidden = true;

                btnVoltar.Hidden = false;
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
            }

            // Handlers are attached again on each load, postbacks included, so the direct event
            // raised by the browser finds its server method.
            btnIniciarNota.DirectClick += new DirectEventHandler(btnIniciarNota_Click);

            // Serves as the object the binding lambdas below point at, to name the note properties
            // each header field maps to.
            NotaFiscalServicoFornecedorVO entityInstance = new NotaFiscalServicoFornecedorVO();

            // Every lookup field here is set up the same way: bind it to a property, pair it with
            // a description control, give it a search page, and attach the shared trigger-click
            // and special-key handlers from UserControlsExtension.
            txtPessoa.SetDataColumn(() => entityInstance.Pessoa);
            txtPessoa.DefaultTextControl = txtPessoaDescricao;
            txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            txtPessoa.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtPessoa.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            NotaFiscalModeloVO notaFiscalModelo = new NotaFiscalModeloVO();
            txtModelo.SetDataColumn(() => entityInstance.Modelo);
            txtModelo.DefaultTextControl = txtModeloDescricao;
            txtModelo.ConsultaUrl = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalModelo.aspx";
            txtModelo.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtModelo.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtSerie.SetDataColumn(() => entityInstance.Serie);

            txtNumero.SetDataColumn(() => entityInstance.Numero);

            txtObservacoes.SetDataColumn(() => entityInstance.Observacoes);

            // cfop only gives the prefilter lambdas a target. AddPreFilter with true limits the
            // CFOP lookup to records whose IsEntrada is true.
            EfdCfopVO cfop = new EfdCfopVO();
            txtCfop.SetDataColumn(() => entityInstance.Cfop);
            txtCfop.AddPreFilter(() => cfop.IsEntrada, true);
            txtCfop.DefaultTextControl = txtCfopDescricao;
            txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            txtCfop.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtCfop.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtDataEmissao.SetDataColumn(() => entityInstance.DataEmissao);
            txtDataLancamento.SetDataColumn(() => entityInstance.DataLancamento);

            // The item window fields bind to properties of an item instance, not the note, because
            // they describe a single line of the note.
            NotaFiscalServicoFornecedorItemVO produtoServicoFornecedorItens = new NotaFiscalServicoFornecedorItemVO();
            txtProdutoServicoFornecedor.SetDataColumn(() => produtoServicoFornecedorItens.Servico);
            txtProdutoServicoFornecedor.DefaultTextControl = txtProdutoServicoFornecedorDescricao;
            txtProdutoServicoFornecedor.ConsultaUrl = "~/Cadastros/OrdemServico/FrmCad_Servico.aspx";
            txtProdutoServicoFornecedor.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtProdutoServicoFornecedor.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            // Once a service has been found, CarregarTributos copies its CFOP, price, tax codes
            // and rates into the window. BtnAfterSearch links the same reload to
            // btnProdutoCarregarTributos.
            txtProdutoServicoFornecedor.SearchComplete += new Action<IEntity>(CarregarTributos);
            txtProdutoServicoFornecedor.BtnAfterSearch = btnProdutoCarregarTributos;
            btnProdutoCarregarTributos.DirectClick += new DirectEventHandler(btnProdutoCarregarTributos_Click);

            txtCfop.AddPreFilter(() => cfop.IsEntrada, true);
            // Unlike the other lookups, this field binds to the CFOP entity itself rather than to
            // an item property.
            txtProdutoCfop.SetDataColumn(() => cfop);
            txtProdutoCfop.AddPreFilter(() => cfop.IsEntrada, true);
            txtProdutoCfop.DefaultTextControl = txtProdutoCfopDescricao;
            txtProdutoCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            txtProdutoCfop.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtProdutoCfop.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            // The accounting account may stay empty. btnConfirmarProduto_Click then asks
            // TributacaoBusiness for one based on the company and the item CFOP.
            txtContaContabil.SetDataColumn(() => produtoServicoFornecedorItens.ContaContabil);
            txtContaContabil.DefaultTextControl = txtContaContabilDescricao;
            txtContaContabil.ConsultaUrl = "~/Cadastros/EFD/FrmCad_ContaContabil.aspx";
            txtContaContabil.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtContaContabil.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            // These are the item's quantity, price, net value, other-expense and discount fields.
            // They are the inputs and outputs of calculaValorTotal, calculaDesconto and
            // calculaOutrasDespesas.
            txtProdutoQuantidade.SetDataColumn(() => produtoServicoFornecedorItens.Quantidade);
            txtProdutoPreco.SetDataColumn(() => produtoServicoFornecedorItens.ValorUnitarioBruto);
            txtProdutoPrecoLiquido.SetDataColumn(() => produtoServicoFornecedorItens.ValorTotalLiquido);
            txtProdutoOutrasDespesasValor.SetDataColumn(() => produtoServicoFornecedorItens.OutrasDespesas);
            txtProdutoDescontoPercentual.SetDataColumn(() => produtoServicoFornecedorItens.DescontoPercentual);
            txtProdutoOutrasDespesasPercentual.SetDataColumn(() => produtoServicoFornecedorItens.OutrasDespesas);
            txtProdutoDescontoValor.SetDataColumn(() => produtoServicoFornecedorItens.DescontoValor);

            // ISSQN group: a CST lookup, then the base, rate and value fields. calculaValorTotal
            // fills the base and calculaImpostos fills the value.
            txtProdutoIssqn.SetDataColumn(() => produtoServicoFornecedorItens.CstIssqn);
            txtProdutoIssqn.DefaultTextControl = txtProdutoIssqnDescricao;
            txtProdutoIssqn.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ISSQN.aspx";
            txtProdutoIssqn.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtProdutoIssqn.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            txtProdutoBaseCalculoIssqn.SetDataColumn(() => produtoServicoFornecedorItens.BaseCalculoIssqn);
            txtProdutoIssqnPercentual.SetDataColumn(() => produtoServicoFornecedorItens.IssqnPercentual);
            txtProdutoIssqnValor.SetDataColumn(() => produtoServicoFornecedorItens.IssqnValor);

            // The PIS group follows the same CST, base, rate and value layout as ISSQN.
            txtProdutoPis.SetDataColumn(() => produtoServicoFornecedorItens.CstPis);
            txtProdutoPis.DefaultTextControl = txtProdutoPisDescricao;
            txtProdutoPis.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx";
            txtProdutoPis.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtProdutoPis.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            txtProdutoBaseCalculoPis.SetDataColumn(() => produtoServicoFornecedorItens.BaseCalculoPis);
            txtProdutoPisPercentual.SetDataColumn(() => produtoServicoFornecedorItens.PisPercentual);
            txtProdutoPisValor.SetDataColumn(() => produtoServicoFornecedorItens.PisValor);

            // The COFINS group follows the same CST, base, rate and value layout as ISSQN and PIS.
            txtProdutoCofins.SetDataColumn(() => produtoServicoFornecedorItens.CstCofins);
            txtProdutoCofins.DefaultTextControl = txtProdutoCofinsDescricao;
            txtProdutoCofins.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_COFINS.aspx";
            txtProdutoCofins.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtProdutoCofins.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            txtProdutoBaseCalculoCofins.SetDataColumn(() => produtoServicoFornecedorItens.BaseCalculoCofins);
            txtProdutoCofinsPercentual.SetDataColumn(() => produtoServicoFornecedorItens.CofinsPercentual);
            txtProdutoCofinsValor.SetDataColumn(() => produtoServicoFornecedorItens.CofinsValor);

            // PrepareGrid defines the columns. PrepareGridFilters limits the rows to the current
            // note and runs while the grid prepares its filters.
            gridProduto.PrepareGrid += new ConsultaEventHandler(gridProdutos_FrmLoad);
            gridProduto.HiddenPreFilters = gridProdutosHiddenPreFilters;
            gridProduto.PrepareGridFilters += new Action(gridProdutos_PrepareGridFilters);

            // Seeded from the posted values on every request. Blur handlers run after Page_Load,
            // so any field the helpers do not reread still carries the value it had when the
            // request arrived.
            TributacaoArgs = new TributacaoArgs();
            TributacaoArgs.PrecoInicial = txtProdutoPreco.GetDecimalValue();
            TributacaoArgs.Quantidade = txtProdutoQuantidade.GetDecimalValue();
            TributacaoArgs.ImpostoOutrasDespesasValor = txtProdutoOutrasDespesasValor.GetDecimalValue();
            TributacaoArgs.ImpostoOutrasDespesasPercentual = txtProdutoOutrasDespesasPercentual.GetDecimalValue();
            TributacaoArgs.ImpostoDescontosValor = txtProdutoDescontoValor.GetDecimalValue();
            TributacaoArgs.ImpostoDescontosPercentual = txtProdutoDescontoPercentual.GetDecimalValue();
            TributacaoArgs.ImpostoBaseCalculoIssqn = txtProdutoBaseCalculoIssqn.GetDecimalValue();
            TributacaoArgs.ImpostoIssqnPercentual = txtProdutoIssqnPercentual.GetDecimalValue();
            TributacaoArgs.ImpostoIssqnValor = txtProdutoIssqnValor.GetDecimalValue();
            TributacaoArgs.ImpostoPisPercentual = txtProdutoPisPercentual.GetDecimalValue();
            TributacaoArgs.ImpostoPisValor = txtProdutoPisValor.GetDecimalValue();
            TributacaoArgs.ImpostoCofinsPercentual = txtProdutoCofinsPercentual.GetDecimalValue();
            TributacaoArgs.ImpostoCofinsValor = txtProdutoCofinsValor.GetDecimalValue();
            TributacaoArgs.TotalLiquido = txtProdutoPrecoLiquido.GetDecimalValue();

            // Must run after TributacaoArgs exists, because every blur handler reads or writes it.
            InitializeProdutoControlBlurEvents();

            // Each item-window button gets its server handler here. Delete also sends the result
            // of a client-side confirmation as an extra parameter.
            btnIncluirProduto.DirectEvents.Click.Event += new DirectEventHandler(btnIncluirProduto_Click);
            btnEditarProduto.DirectEvents.Click.Event += new DirectEventHandler(btnEditarProduto_Click);
            btnConfirmarProduto.DirectClick += new DirectEventHandler(btnConfirmarProduto_Click);
            btnCancelarProduto.DirectClick += new DirectEventHandler(btnCancelarProduto_Click);
            btnExcluirProduto.DirectEvents.Click.Event += new DirectEventHandler(btnExcluirProduto_Click);
            // Raw mode makes the browser evaluate confirmaExclusao with the grid's client id and
            // send back the result. btnExcluirProduto_Click converts that result to bool and stops
            // when it is false.
            btnExcluirProduto.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("confirmaExclusao", string.Format("confirmaExclusao('{0}')", gridProduto.ClientID), ParameterMode.Raw));
            btnDetalharProduto.DirectEvents.Click.Event += new DirectEventHandler(btnDetalharProduto_Click);
            btnVoltarProduto.DirectEvents.Click.Event += new DirectEventHandler(btnVoltarProduto_Click);

            // The setup in this block runs once, when the page first opens.
            if (!IsPostBack)
            {
                tabPanel.ActiveIndex = 0;
                btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");

                // With a key, the saved note is loaded into the form. Without one, the item panel
                // stays disabled until btnIniciarNota_Click has created the note.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
                {
                    LoadNotaFiscal(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue));
                }
                else
                {
                    EnablePanels(false);
                }

                // This check comes after LoadNotaFiscal. DisablePrimaryControls inside
                // LoadNotaFiscal re-enables btnConfirmar, and BlockEdit(true) disables it again
                // for the detail mode.
                if (Request.QueryString["OperacaoTipo"] != null)
                {
                    OperacaoTipo = EnumUtils.GetEnumByName<OperacaoTipoEnum>(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]));
                    if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
                    {
                        BlockEdit(true);
                    }
                }
            }
        }

        #region Eventos dos Botões do Grid de Produtos

        //btnDetalharProduto
        private void btnDetalharProduto_Click(object sender, DirectEventArgs e)
        {
            // Fills the window from the selected grid row and then locks it, so only the back
            // button is usable. With no row selected, FillWindowProduto throws and the message box
            // shows why.
            try
            {
                FillWindowProduto();
                WindowProdutosBlock(true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Unlocks the fields before clearing them, so the next Include or Edit opens an editable
        /// window.
        /// </summary>
        private void btnVoltarProduto_Click(object sender, DirectEventArgs e)
        {
            windowProduto.Hide();
            WindowProdutosBlock(false);
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
        }

        /// <summary>
        /// true makes the window read-only: confirm and cancel are hidden, back is shown and the
        /// listed fields are disabled. false reverses every one of these settings.
        /// </summary>
        private void WindowProdutosBlock(bool value)
        {
            btnConfirmarProduto.Hidden = value;
            btnCancelarProduto.Hidden = value;

            btnVoltarProduto.Hidden = !value;

            txtProdutoServicoFornecedor.Disabled = value;
            txtProdutoCfop.Disabled = value;
            txtProdutoQuantidade.Disabled = value;
            txtProdutoPreco.Disabled = value;
            txtProdutoPrecoLiquido.Disabled = value;
            txtProdutoOutrasDespesasValor.Disabled = value;
            txtProdutoOutrasDespesasPercentual.Disabled = value;
            txtProdutoDescontoValor.Disabled = value;
            txtProdutoBaseCalculoIssqn.Disabled = value;
            txtProdutoIssqn.Disabled = value;
            txtProdutoIssqnPercentual.Disabled = value;
            txtProdutoIssqnValor.Disabled = value;
            txtProdutoBaseCalculoPis.Disabled = value;
            txtProdutoPis.Disabled = value;
            txtProdutoPisPercentual.Disabled = value;
            txtProdutoPisValor.Disabled = value;
            txtProdutoBaseCalculoCofins.Disabled = value;
            txtProdutoCofins.Disabled = value;
            txtProdutoCofinsPercentual.Disabled = value;
            txtProdutoCofinsValor.Disabled = value;

            txtProdutoDescontoPercentual.Disabled = value;
        }

        /// <summary>
        /// Locks or unlocks the header fields and the item buttons. The item window's own fields
        /// are handled by WindowProdutosBlock.
        /// </summary>
        public void BlockEdit(bool value)
        {
            btnConfirmar.Disabled = value;
            txtPessoa.Disabled = value;
            txtModelo.Disabled = value;
            txtSerie.Disabled = value;
            txtNumero.Disabled = value;
            txtObservacoes.Disabled = value;
            txtCfop.Disabled = value;
            txtDataEmissao.Disabled = value;
            txtDataLancamento.Disabled = value;

            btnIniciarNota.Disabled = value;

            btnIncluirProduto.Disabled = value;
            btnEditarProduto.Disabled = value;
            btnExcluirProduto.Disabled = value;
        }

        // btnIncluirProduto
        private void btnIncluirProduto_Click(object sender, DirectEventArgs e)
        {
            // Clearing hiddenProdutoPrimaryKey makes btnConfirmarProduto_Click save a new item
            // instead of updating the one last edited.
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
            WindowProdutosBlock(false);
            hiddenProdutoPrimaryKey.StatelessValue = "";
            windowProduto.Show();
        }

        // btnCarregarTributos
        private void btnProdutoCarregarTributos_Click(object sender, DirectEventArgs e)
        {
            // CarregarTributos catches its own exceptions, so this catch only sees failures raised
            // outside that method.
            try
            {
                CarregarTributos();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        #endregion

        #region Métodos da Tela

        /// <summary>
        /// The entity argument is ignored, and the service is read from the lookup field. If no
        /// service is selected, the property access throws, and the catch shows the message instead
        /// of filling anything. Quantity starts at 1, so the net value starts equal to the unit
        /// price.
        /// </summary>
        private void CarregarTributos(IEntity entity = null)
        {
            try
            {
                ServicoVO servicoFornecedor = txtProdutoServicoFornecedor.GetEntity<ServicoVO>();

                txtProdutoCfop.SearchEntity<EfdCfopVO>(servicoFornecedor.Cfop.FillEntity<EfdCfopVO>());
                txtProdutoPreco.SetTextValue(servicoFornecedor.ValorUnitario);
                txtProdutoQuantidade.SetTextValue(1);
                txtProdutoPrecoLiquido.SetTextValue(servicoFornecedor.ValorUnitario);

                txtProdutoIssqn.SearchEntity<EfdCstIssqnVO>(servicoFornecedor.CstIssqn.FillEntity<EfdCstIssqnVO>());
                txtProdutoIssqnPercentual.SetTextValue(servicoFornecedor.AliquotaIssqn);

                txtProdutoPis.SearchEntity<EfdCstPisVO>(servicoFornecedor.CstPis.FillEntity<EfdCstPisVO>());
                txtProdutoPisPercentual.SetTextValue(servicoFornecedor.AliquotaPis);

                txtProdutoCofins.SearchEntity<EfdCstCofinsVO>(servicoFornecedor.CstCofins.FillEntity<EfdCstCofinsVO>());
                txtProdutoCofinsPercentual.SetTextValue(servicoFornecedor.AliquotaCofins);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Checks the header fields in order: person, model, CFOP, series, number, issue date,
        /// posting date. It throws on the first one missing, with a message for the user. It never
        /// returns false, so callers rely on the exception rather than the result.
        /// </summary>
        public bool ValidarNota(out PessoaVO pessoa,
            out NotaFiscalModeloVO modelo,
            out EfdCfopVO cfop,
            out string serie,
            out string numero)
        {
            pessoa = txtPessoa.GetEntity<PessoaVO>();
            if (pessoa == null)
            {
                throw new Exception("Selecione uma pessoa para a nota.");
            }

            modelo = txtModelo.GetEntity<NotaFiscalModeloVO>();
            if (modelo == null)
            {
                throw new Exception("Selecione um modelo para a nota.");
            }

            cfop = txtCfop.GetEntity<EfdCfopVO>();
            if (cfop == null)
            {
                throw new Exception("Selecione um CFOP para a nota.");
            }

            serie = txtSerie.Text;
            if (StringUtils.IsEmpty(serie))
            {
                throw new Exception("Insira a série da nota.");
            }

            numero = txtNumero.Text;
            if (StringUtils.IsEmpty(numero))
            {
                throw new Exception("Insira o número da nota.");
            }

            if (StringUtils.IsEmpty(txtDataEmissao.Text))
            {
                throw new Exception("Insira a Data de Emissão da nota.");
            }

            if (StringUtils.IsEmpty(txtDataLancamento.Text))
            {
                throw new Exception("Insira a Data de Lançamento da nota.");
            }

            return true;
        }

        /// <summary>
        /// Runs the same header checks in the same order as ValidarNota. btnIniciarNota_Click uses
        /// it before the note exists.
        /// </summary>
        public bool ValidarInicioNota(out PessoaVO pessoa,
            out NotaFiscalModeloVO modelo,
            out EfdCfopVO cfop,
            out string serie,
            out string numero)
        {
            pessoa = txtPessoa.GetEntity<PessoaVO>();
            if (pessoa == null)
            {
                throw new Exception("Selecione uma pessoa para a nota.");
            }

            modelo = txtModelo.GetEntity<NotaFiscalModeloVO>();
            if (modelo == null)
            {
                throw new Exception("Selecione um modelo para a nota.");
            }

            cfop = txtCfop.GetEntity<EfdCfopVO>();
            if (cfop == null)
            {
                throw new Exception("Selecione um CFOP para a nota.");
            }

            serie = txtSerie.Text;
            if (StringUtils.IsEmpty(serie))
            {
                throw new Exception("Insira a série da nota.");
            }

            numero = txtNumero.Text;
            if (StringUtils.IsEmpty(numero))
            {
                throw new Exception("Insira o número da nota.");
            }

            if (StringUtils.IsEmpty(txtDataEmissao.Text))
            {
                throw new Exception("Insira a Data de Emissão da nota.");
            }

            if (StringUtils.IsEmpty(txtDataLancamento.Text))
            {
                throw new Exception("Insira a Data de Lançamento da nota.");
            }

            return true;
        }
        #endregion

        #region Eventos do Botões/Comandos da Tela


        /// <summary>
        /// Validates the header and asks NotaFiscalServicoFornecedorBusiness to create the note. It
        /// then saves the returned key and header identity in hidden fields, locks the identity
        /// fields and opens the item panel. Any validation or business failure ends in a message
        /// box, and the form stays as it was.
        /// </summary>
        private void btnIniciarNota_Click(object sender, DirectEventArgs e)
        {
            try
            {
                PessoaVO pessoa;
                NotaFiscalModeloVO modelo;
                EfdCfopVO cfop;
                string serie;
                string numero;

                if (ValidarInicioNota(out pessoa, out modelo, out cfop, out serie, out numero))
                {
                    // The number typed as text is converted to double for the business call.
                    // Company and user come from the logged-in session on the page.
                    NotaFiscalServicoFornecedor = NotaFiscalServicoFornecedorBusiness.IniciarNotaServicoFornecedor(new NotaFiscalServicoFornecedorArgs()
                    {
                        Empresa = PageUtils.GetEmpresaLogada(Page),
                        Usuario = PageUtils.GetUsuarioLogado(Page),
                        Cfop = cfop,
                        DataEmissao = txtDataEmissao.GetDateTime(),
                        DataLancamento = txtDataLancamento.GetDateTime(),
                        Modelo = modelo,
                        Numero = ConvertibleUtils.ToDouble(numero),
                        Pessoa = pessoa,
                        Serie = serie,
                        Observacoes = txtObservacoes.Text
                    });
                    // From this point on, every handler rebuilds the note from this hidden key.
                    hiddenNotaPrimaryKey.StatelessValue = NotaFiscalServicoFornecedor.PrimaryKey;

                    hiddenEmpresa.StatelessValue = NotaFiscalServicoFornecedor.Empresa.Id;
                    hiddenPessoa.StatelessValue = NotaFiscalServicoFornecedor.Pessoa.Id;
                    hiddenModelo.StatelessValue = NotaFiscalServicoFornecedor.Modelo.Id;
                    hiddenSerie.StatelessValue = NotaFiscalServicoFornecedor.Serie;
                    hiddenNumero.StatelessValue = NotaFiscalServicoFornecedor.Numero;

                    // The identity fields are locked only after the note exists, so a failed start
                    // leaves them editable.
                    DisablePrimaryControls();
                    EnablePanels(true);
                    tabPanel.ActiveTabIndex = 0;
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Locks only the identity fields: person, model, series and number. CFOP, dates and
        /// observations stay editable, because btnConfirmar_Click reads them again when the note is
        /// concluded. It also enables btnConfirmar.
        /// </summary>
        private void DisablePrimaryControls()
        {
            btnIniciarNota.Disabled = true;

            txtPessoa.Disabled = true;
            txtModelo.Disabled = true;
            txtSerie.Disabled = true;
            txtNumero.Disabled = true;

            btnConfirmar.Disabled = false;
        }
        // btnEditarProduto
        public void btnEditarProduto_Click(object sender, DirectEventArgs e)
        {
            // Unlocks the window first, because a previous detail view may have left it read-only.
            try
            {
                WindowProdutosBlock(false);
                FillWindowProduto();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Shared by Edit and Detail. It fills the item from the grid's selected record id, stores
        /// its key in hiddenProdutoPrimaryKey so a later confirm updates that item, and copies
        /// every stored value into the window.
        /// </summary>
        private void FillWindowProduto()
        {
            RowSelectionModel ssmLinha = gridProduto.RowSelecionModel;

            // SelectedIndex is negative when no row is selected.
            if (ssmLinha.SelectedIndex < 0)
            {
                // Hidden before throwing, so a failed Edit or Detail never leaves an old window on
                // screen.
                windowProduto.Hide();
                throw new Exception("É necessário selecionar uma linha do grid!");
            }

            NotaFiscalServicoFornecedorItemVO item = new NotaFiscalServicoFornecedorItemVO();
            item = item.FillEntity<NotaFiscalServicoFornecedorItemVO>(ssmLinha.SelectedRecordID);

            hiddenProdutoPrimaryKey.StatelessValue = item.PrimaryKey;

            txtProdutoServicoFornecedor.SearchEntity<ServicoVO>(item.Servico.FillEntity<ServicoVO>());
            txtProdutoCfop.SearchEntity<EfdCfopVO>(item.Cfop.FillEntity<EfdCfopVO>());

            // The account is the only reference checked for null. The service, CFOP and the three
            // CST references are filled without a check.
            if (item.ContaContabil != null)
            {
                txtContaContabil.SearchEntity<ContaContabilVO>(item.ContaContabil.FillEntity<ContaContabilVO>());
            }
            txtProdutoNaturezaBaseCalculo.SetTextValue(item.NaturezaBaseCalculo);
            txtProdutoQuantidade.SetTextValue(item.Quantidade);
            txtProdutoPreco.SetTextValue(item.ValorUnitarioBruto);
            txtProdutoPrecoLiquido.SetTextValue(item.ValorTotalLiquido);
            txtProdutoOutrasDespesasValor.SetTextValue(item.OutrasDespesas);
            txtProdutoDescontoPercentual.SetTextValue(item.DescontoPercentual);
            txtProdutoDescontoValor.SetTextValue(item.DescontoValor);
            txtProdutoBaseCalculoIssqn.SetTextValue(item.BaseCalculoIssqn);
            txtProdutoIssqn.SearchEntity<EfdCstIssqnVO>(item.CstIssqn.FillEntity<EfdCstIssqnVO>());
            txtProdutoIssqnPercentual.SetTextValue(item.IssqnPercentual);
            txtProdutoIssqnValor.SetTextValue(item.IssqnValor);
            txtProdutoBaseCalculoPis.SetTextValue(item.BaseCalculoPis);
            txtProdutoPis.SearchEntity<EfdCstPisVO>(item.CstPis.FillEntity<EfdCstPisVO>());
            txtProdutoPisPercentual.SetTextValue(item.PisPercentual);
            txtProdutoPisValor.SetTextValue(item.PisValor);
            txtProdutoBaseCalculoCofins.SetTextValue(item.BaseCalculoCofins);
            txtProdutoCofins.SearchEntity<EfdCstCofinsVO>(item.CstCofins.FillEntity<EfdCstCofinsVO>());
            txtProdutoCofinsPercentual.SetTextValue(item.CofinsPercentual);
            txtProdutoCofinsValor.SetTextValue(item.CofinsValor);

            windowProduto.Show();
        }

        // btnExcluirProduto
        private void btnExcluirProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // A false result from the client-side confirmation ends the handler quietly, with
                // no message and no change.
                bool showMessage = Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]);
                if (!showMessage)
                {
                    return;
                }

                // The delete runs in its own transaction. On failure it rolls back and rethrows,
                // so the outer catch reports the error and the totals and grid are left untouched.
                using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        NotaFiscalServicoFornecedorItemVO itemProduto = gridProduto.GetSelectedEntity<NotaFiscalServicoFornecedorItemVO>();
                        em.Delete(itemProduto);

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();

                        throw;
                    }
                }

                // A fresh instance carrying only the key goes to CalcularTotais. That method
                // recomputes the totals and saves only the total columns it lists.
                NotaFiscalServicoFornecedor = new NotaFiscalServicoFornecedorVO();
                NotaFiscalServicoFornecedor.SetPrimaryKey(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue));

                CalcularTotais(NotaFiscalServicoFornecedor);
                gridProduto.Reload();
                ControlUtils.ShowMessageBox("Item excluido com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        // btnConfirmarProduto
        private void btnConfirmarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ServicoVO servico = txtProdutoServicoFornecedor.GetEntity<ServicoVO>();

                if (servico == null)
                {
                    throw new Exception("Selecione um Produto");
                }

                EfdCfopVO cfop = txtProdutoCfop.GetEntity<EfdCfopVO>();
                if (cfop == null)
                {
                    throw new Exception("Selecione um CFOP válido.");
                }

                // Quantity and price are parsed from text with the PT-BR decimal format. The check
                // rejects only an exact zero.
                decimal quantidade = txtProdutoQuantidade.Text.ToDecimalPTBR();
                if (quantidade == decimal.Zero)
                {
                    throw new Exception("A Quantidade deve ser maior que zero.");
                }

                decimal preco = txtProdutoPreco.Text.ToDecimalPTBR();
                if (preco == decimal.Zero)
                {
                    throw new Exception("O preço do produto deve ser maior que zero.");
                }

                EfdCstIssqnVO cstIssqn = txtProdutoIssqn.GetEntity<EfdCstIssqnVO>();
                if (cstIssqn == null)
                {
                    throw new Exception("Selecione um CST Issqn.");
                }

                // A CST marked as taxed needs a nonzero rate. A CST not marked as taxed may have a
                // zero rate.
                if (txtProdutoIssqnPercentual.GetDecimalValue() == decimal.Zero && cstIssqn.IsTributada)
                {
                    throw new Exception("O CST ISSQN é tributado, a alíquota do ISSQN não pode ser 0.");
                }

                EfdCstPisVO cstPis = txtProdutoPis.GetEntity<EfdCstPisVO>();
                if (cstPis == null)
                {
                    throw new Exception("Selecione um CST PIS.");
                }

                if (txtProdutoPisPercentual.GetDecimalValue() == decimal.Zero && cstPis.IsTributada)
                {
                    throw new Exception("O CST PIS é tributado, a alíquota do PIS não pode ser 0.");
                }

                EfdCstCofinsVO cstCofins = txtProdutoCofins.GetEntity<EfdCstCofinsVO>();
                if (cstCofins == null)
                {
                    throw new Exception("Selecione um CST COFINS.");
                }

                if (txtProdutoCofinsPercentual.GetDecimalValue() == decimal.Zero && cstCofins.IsTributada)
                {
                    throw new Exception("O CST COFINS é tributado, a alíquota do COFINS não pode ser 0.");
                }

                // Recomputes the net value, bases and tax amounts from the current fields before
                // saving. The saved item therefore matches its inputs even when a blur event never
                // fired.
                calculaValorTotal();

                using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        // The note is filled in full so the item can reference it.
                        NotaFiscalServicoFornecedor = new NotaFiscalServicoFornecedorVO();
                        NotaFiscalServicoFornecedorItemVO nfSerFornecedorItens = new NotaFiscalServicoFornecedorItemVO();

                        NotaFiscalServicoFornecedor.SetPrimaryKey(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue));
                        NotaFiscalServicoFornecedor = NotaFiscalServicoFornecedor.FillEntity<NotaFiscalServicoFornecedorVO>();
                        nfSerFornecedorItens.NotaFiscalServicoFornecedor = NotaFiscalServicoFornecedor;

                        nfSerFornecedorItens.Servico = servico;

                        nfSerFornecedorItens.Cfop = cfop;

                        EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(Page);
                        ContaContabilVO contaContabil = new ContaContabilVO();

                        // An empty account field falls back to the account TributacaoBusiness
                        // returns for the logged-in company and the item's CFOP, looked up with
                        // the same entity manager.
                        contaContabil = txtContaContabil.GetEntity<ContaContabilVO>(em, () => contaContabil.Id);
                        if (contaContabil == null)
                        {
                            nfSerFornecedorItens.ContaContabil = TributacaoBusiness.GetContaContabil(em, empresaLogada, nfSerFornecedorItens.Cfop);
                        }
                        else
                        {
                            nfSerFornecedorItens.ContaContabil = contaContabil;
                        }

                        nfSerFornecedorItens.NaturezaBaseCalculo = txtProdutoNaturezaBaseCalculo.Text;
                        nfSerFornecedorItens.Descricao = servico.Descricao;
                        nfSerFornecedorItens.Quantidade = quantidade;
                        nfSerFornecedorItens.ValorUnitarioBruto = preco;
                        // Gross is quantity times unit price, for example 3 × 50 = 150. Net is
                        // read from the field that calculaValorTotal has just rewritten, so it
                        // already includes discount and other expenses.
                        nfSerFornecedorItens.ValorTotalBruto = quantidade * preco;
                        nfSerFornecedorItens.ValorTotalLiquido = txtProdutoPrecoLiquido.Text.ToDecimalPTBR();
                        nfSerFornecedorItens.OutrasDespesas = txtProdutoOutrasDespesasValor.Text.ToDecimalPTBR();
                        nfSerFornecedorItens.DescontoPercentual = txtProdutoDescontoPercentual.Text.ToDecimalPTBR();
                        nfSerFornecedorItens.DescontoValor = txtProdutoDescontoValor.Text.ToDecimalPTBR();

                        nfSerFornecedorItens.CstIssqn = cstIssqn;
                        nfSerFornecedorItens.BaseCalculoIssqn = txtProdutoBaseCalculoIssqn.Text.ToDecimalPTBR();
                        nfSerFornecedorItens.IssqnPercentual = txtProdutoIssqnPercentual.Text.ToDecimalPTBR();
                        nfSerFornecedorItens.IssqnValor = txtProdutoIssqnValor.Text.ToDecimalPTBR();

                        nfSerFornecedorItens.CstPis = cstPis;
                        nfSerFornecedorItens.BaseCalculoPis = txtProdutoBaseCalculoPis.Text.ToDecimalPTBR();
                        nfSerFornecedorItens.PisPercentual = txtProdutoPisPercentual.Text.ToDecimalPTBR();
                        nfSerFornecedorItens.PisValor = txtProdutoPisValor.Text.ToDecimalPTBR();

                        nfSerFornecedorItens.CstCofins = cstCofins;
                        nfSerFornecedorItens.BaseCalculoCofins = txtProdutoBaseCalculoCofins.Text.ToDecimalPTBR();
                        nfSerFornecedorItens.CofinsPercentual = txtProdutoCofinsPercentual.Text.ToDecimalPTBR();
                        nfSerFornecedorItens.CofinsValor = txtProdutoCofinsValor.Text.ToDecimalPTBR();

                        nfSerFornecedorItens.Persisted = true;

                        // passa a pk do item no gridpanel e caso o usuário selecione um outro produto e deseje editar ele novamente, vai entrar aqui e pegar sempre a pk
                        if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenProdutoPrimaryKey.StatelessValue)))
                        {
                            // With a key from Edit, the item takes that key and is marked as
                            // loaded before Save. Without a key, Save receives a new item.
                            nfSerFornecedorItens.SetPrimaryKey(FormaterUtils.FormatString(hiddenProdutoPrimaryKey.StatelessValue));
                            nfSerFornecedorItens.MakeLoaded();
                        }

                        em.Save(nfSerFornecedorItens);

                        em.CommitTransaction();

                        // These steps run only after the commit. Clearing the item key keeps the
                        // next Include from being treated as an edit.
                        gridProduto.Reload();
                        CalcularTotais(NotaFiscalServicoFornecedor);
                        hiddenProdutoPrimaryKey.StatelessValue = null;
                        windowProduto.Hide();
                    }
                    catch
                    {
                        // Rolls back and rethrows, so the outer catch shows the message and the
                        // window stays open for correction.
                        em.RollbackTransaction();

                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        // btnCancelarProduto
        private void btnCancelarProduto_Click(object sender, DirectEventArgs e)
        {
            // Closes the window and empties its fields. Nothing is saved.
            windowProduto.Hide();
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
        }
        #endregion

        #region Carregar Nota
        /// <summary>
        /// Fills the note by key and copies it into the hidden fields, the header controls and the
        /// total fields. The totals shown are the stored ones, not recomputed. It then locks the
        /// identity fields and reloads the item grid.
        /// </summary>
        private void LoadNotaFiscal(string primaryKey)
        {
            NotaFiscalServicoFornecedor = new NotaFiscalServicoFornecedorVO();
            NotaFiscalServicoFornecedor = NotaFiscalServicoFornecedor.FillEntity<NotaFiscalServicoFornecedorVO>(primaryKey);

            hiddenNotaPrimaryKey.StatelessValue = NotaFiscalServicoFornecedor.PrimaryKey;

            hiddenEmpresa.StatelessValue = NotaFiscalServicoFornecedor.Empresa.Id;
            hiddenPessoa.StatelessValue = NotaFiscalServicoFornecedor.Pessoa.Id;
            hiddenModelo.StatelessValue = NotaFiscalServicoFornecedor.Modelo.Id;
            hiddenSerie.StatelessValue = NotaFiscalServicoFornecedor.Serie;
            hiddenNumero.StatelessValue = NotaFiscalServicoFornecedor.Numero;

            txtNumero.SetTextValue(NotaFiscalServicoFornecedor.Numero);
            txtPessoa.SearchEntity<PessoaVO>(NotaFiscalServicoFornecedor.Pessoa.FillEntity<PessoaVO>());
            txtModelo.SearchEntity<NotaFiscalModeloVO>(NotaFiscalServicoFornecedor.Modelo.FillEntity<NotaFiscalModeloVO>());
            txtSerie.SetTextValue(NotaFiscalServicoFornecedor.Serie);
            txtObservacoes.SetTextValue(NotaFiscalServicoFornecedor.Observacoes);

            // CFOP and the two dates go through the same lookup and value setters as the person
            // and model, so the description controls fill as well.
            txtCfop.SearchEntity<EfdCfopVO>(NotaFiscalServicoFornecedor.Cfop.FillEntity<EfdCfopVO>());

            txtDataEmissao.SetValue(NotaFiscalServicoFornecedor.DataEmissao);
            txtDataLancamento.SetValue(NotaFiscalServicoFornecedor.DataLancamento);

            DisablePrimaryControls();

            // These fields and the label show the totals last saved by CalcularTotais.
            txtBaseCalculo.SetTextValue(NotaFiscalServicoFornecedor.TotalNotaValor);
            txtValorIssqn.SetTextValue(NotaFiscalServicoFornecedor.IssqnValor);
            txtValorProdutos.SetTextValue(NotaFiscalServicoFornecedor.TotalProdutosValor);
            txtValorDesconto.SetTextValue(NotaFiscalServicoFornecedor.DescontoValor);
            txtValorOutrasDespesas.SetTextValue(NotaFiscalServicoFornecedor.OutrasDespesasValor);
            txtValorPis.SetTextValue(NotaFiscalServicoFornecedor.PisValor);
            txtValorCofins.SetTextValue(NotaFiscalServicoFornecedor.CofinsValor);
            txtTotal.SetTextValue(NotaFiscalServicoFornecedor.TotalNotaValor);
            lblTotal.Text = NotaFiscalServicoFornecedor.TotalNotaValor.ToString();

            gridProduto.Reload();
        }
        #endregion

        #region Manipulação dos painéis

        /// <summary>
        /// Only the item panel depends on whether a note has been started.
        /// </summary>
        public void EnablePanels(bool value)
        {
            pnlProdutos.Disabled = !value;
        }
        #endregion

        #region Funcionalidades dos Grids

        // Grid Produtos
        private void gridProdutos_PrepareGridFilters()
        {
            // Adds the filters only once a note key exists. With no key, no filters are added.
            NotaFiscalServicoFornecedorItemVO entityInstance = new NotaFiscalServicoFornecedorItemVO();

            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
            {
                // The instance receives only the key, and the five filter values are read from its
                // Numero, Serie, Modelo, Pessoa and Empresa properties.
                NotaFiscalServicoFornecedor = new NotaFiscalServicoFornecedorVO();
                NotaFiscalServicoFornecedor.SetPrimaryKey(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue));

                gridProduto.AddPreFilter(() => entityInstance.NotaFiscalServicoFornecedor.Numero, NotaFiscalServicoFornecedor.Numero);
                gridProduto.AddPreFilter(() => entityInstance.NotaFiscalServicoFornecedor.Serie, NotaFiscalServicoFornecedor.Serie);
                gridProduto.AddPreFilter(() => entityInstance.NotaFiscalServicoFornecedor.Modelo.Id, NotaFiscalServicoFornecedor.Modelo.Id);
                gridProduto.AddPreFilter(() => entityInstance.NotaFiscalServicoFornecedor.Pessoa.Id, NotaFiscalServicoFornecedor.Pessoa.Id);
                gridProduto.AddPreFilter(() => entityInstance.NotaFiscalServicoFornecedor.Empresa.Id, NotaFiscalServicoFornecedor.Empresa.Id);
            }
        }

        #endregion

        #region Eventos dos Botões e Comandos

        // btnConfirmar
        public void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
                {
                    throw new Exception("Nota não Inicializada.");
                }

                PessoaVO pessoa;
                NotaFiscalModeloVO modelo;
                EfdCfopVO cfop;
                string serie;
                string numero;

                ValidarNota(out pessoa, out modelo, out cfop, out serie, out numero);

                NotaFiscalServicoFornecedor = new NotaFiscalServicoFornecedorVO();
                NotaFiscalServicoFornecedor.SetPrimaryKey(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue));
                NotaFiscalServicoFornecedor = NotaFiscalServicoFornecedor.FillEntity<NotaFiscalServicoFornecedorVO>();

                // Totals are recomputed and saved before the item count is checked. A conclude
                // attempt that fails for lack of items has still saved fresh totals.
                CalcularTotais(NotaFiscalServicoFornecedor);

                if (NotaFiscalServicoFornecedorBusiness.GetProdutosCount(NotaFiscalServicoFornecedor) == 0)
                {
                    tabPanel.ActiveTabIndex = 0;
                    throw new Exception("Não é possível concluir uma nota fiscal sem produtos.");
                }

                // Person, model, CFOP, dates and observations come from the form at this moment.
                // Company and Operacao are filled again from their stored references before the
                // save.
                NotaFiscalServicoFornecedor.Pessoa = pessoa;
                NotaFiscalServicoFornecedor.Modelo = modelo;
                NotaFiscalServicoFornecedor.Empresa = NotaFiscalServicoFornecedor.Empresa.FillEntity<EmpresaVO>();
                NotaFiscalServicoFornecedor.Operacao = NotaFiscalServicoFornecedor.Operacao.FillEntity<OperacaoVO>();
                NotaFiscalServicoFornecedor.Cfop = cfop;
                NotaFiscalServicoFornecedor.Observacoes = txtObservacoes.Text;
                NotaFiscalServicoFornecedor.Estado = Domain.Enums.NotaFiscal.NotaFiscalServicoFornecedorEstado.Gerada;
                NotaFiscalServicoFornecedor.DataEmissao = txtDataEmissao.GetDateTime().ToDateTime();
                NotaFiscalServicoFornecedor.DataLancamento = txtDataLancamento.GetDateTime().ToDateTime();

                NotaFiscalServicoFornecedor.SaveSingleOperation();

                ControlUtils.ShowMessageBox("Nota de Serviço Fornecedor concluída com sucesso.");
                // Runs the client script that destroys the container hosting this page, closing
                // the form after success.
                ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        #endregion

        #region Métodos do Grid

        // Define as propriedades do grid Produtos
        private void gridProdutos_FrmLoad(ConsultaEventArgs args)
        {
            NotaFiscalServicoFornecedorItemVO entityInstance = new NotaFiscalServicoFornecedorItemVO();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
            args.GridPanel.FooterToolBar.Visible = false;

            // The Id column is the item code, shown as an integer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Código",
                Width = 15,
                Renderer = new IntegerRenderer()
            });

            // The description column shows the service's description through the item's Servico
            // reference.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Servico.Descricao, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Descrição",
                Width = 35,
                Renderer = new TextRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new ColumnMetaData()
            {
                Alignment = Ext.Net.Alignment.Left,
                Header = "Quantidade",
                Width = 20,
                Renderer = new DoubleRenderer()
            });

            // Only the unit value uses DecimalFlexRenderer. The other numeric columns use
            // DoubleRenderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioBruto, new ColumnMetaData()
            {
                Alignment = Ext.Net.Alignment.Left,
                Sortable = true,
                Header = "Valor Unitário",
                Width = 15,
                Renderer = new DecimalFlexRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IssqnPercentual, new ColumnMetaData()
            {
                Alignment = Ext.Net.Alignment.Left,
                Sortable = true,
                Header = "Aliq. Issqn",
                Width = 15,
                Renderer = new DoubleRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IssqnValor, new ColumnMetaData()
            {
                Alignment = Ext.Net.Alignment.Left,
                Sortable = true,
                Header = "Valor. Issqn",
                Width = 15,
                Renderer = new DoubleRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PisPercentual, new ColumnMetaData()
            {
                Alignment = Ext.Net.Alignment.Left,
                Sortable = true,
                Header = "Aliq. Pis",
                Width = 15,
                Renderer = new DoubleRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PisValor, new ColumnMetaData()
            {
                Alignment = Ext.Net.Alignment.Left,
                Sortable = true,
                Header = "Valor Pis",
                Width = 15,
                Renderer = new DoubleRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CofinsPercentual, new ColumnMetaData()
            {
                Alignment = Ext.Net.Alignment.Left,
                Sortable = true,
                Header = "Aliq. Cofins",
                Width = 15,
                Renderer = new DoubleRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CofinsValor, new ColumnMetaData()
            {
                Alignment = Ext.Net.Alignment.Left,
                Sortable = true,
                Header = "Valor Cofins",
                Width = 15,
                Renderer = new DoubleRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido, new ColumnMetaData()
            {
                Alignment = Ext.Net.Alignment.Left,
                Sortable = true,
                Header = "Valor Total",
                Width = 15,
                Renderer = new DoubleRenderer()
            });
        }
        #endregion

        #region Calculo dos Totais

        /// <summary>
        /// Asks NotaFiscalServicoFornecedorBusiness for each sum over the note's items and derives
        /// the note total. It saves only these total columns and copies the results to the total
        /// fields and the label.
        /// </summary>
        private void CalcularTotais(NotaFiscalServicoFornecedorVO notaFiscalServicoFornecedor)
        {
            notaFiscalServicoFornecedor.BaseCalculoIssqnValor = NotaFiscalServicoFornecedorBusiness.GetTotalBaseCalculoIssqn(notaFiscalServicoFornecedor);
            notaFiscalServicoFornecedor.BaseCalculoPisValor = NotaFiscalServicoFornecedorBusiness.GetTotalBaseCalculoPis(notaFiscalServicoFornecedor);
            notaFiscalServicoFornecedor.BaseCalculoCofinsValor = NotaFiscalServicoFornecedorBusiness.GetTotalBaseCalculoCofins(notaFiscalServicoFornecedor);
            notaFiscalServicoFornecedor.IssqnValor = NotaFiscalServicoFornecedorBusiness.GetTotalIssqn(notaFiscalServicoFornecedor);
            notaFiscalServicoFornecedor.PisValor = NotaFiscalServicoFornecedorBusiness.GetTotalPis(notaFiscalServicoFornecedor);
            notaFiscalServicoFornecedor.CofinsValor = NotaFiscalServicoFornecedorBusiness.GetTotalCofins(notaFiscalServicoFornecedor);
            notaFiscalServicoFornecedor.TotalProdutosValor = NotaFiscalServicoFornecedorBusiness.GetTotalProdutos(notaFiscalServicoFornecedor);
            notaFiscalServicoFornecedor.DescontoValor = NotaFiscalServicoFornecedorBusiness.GetTotalDesconto(notaFiscalServicoFornecedor);
            notaFiscalServicoFornecedor.OutrasDespesasValor = NotaFiscalServicoFornecedorBusiness.GetTotalOutrasDespesas(notaFiscalServicoFornecedor);
            // Taxes are not part of the note total: products plus other expenses minus discount.
            // For example, 1000 + 50 − 100 = 950.
            notaFiscalServicoFornecedor.TotalNotaValor = notaFiscalServicoFornecedor.TotalProdutosValor + notaFiscalServicoFornecedor.OutrasDespesasValor - notaFiscalServicoFornecedor.DescontoValor;

            // Each lambda names one column for SaveSingleOperation, so the callers' key-only
            // instances can be saved here.
            notaFiscalServicoFornecedor.SaveSingleOperation(() => notaFiscalServicoFornecedor.BaseCalculoIssqnValor, () => notaFiscalServicoFornecedor.BaseCalculoPisValor, () => notaFiscalServicoFornecedor.BaseCalculoCofinsValor,
                                                            () => notaFiscalServicoFornecedor.IssqnValor, () => notaFiscalServicoFornecedor.PisValor, () => notaFiscalServicoFornecedor.CofinsValor,
                                                            () => notaFiscalServicoFornecedor.TotalProdutosValor, () => notaFiscalServicoFornecedor.DescontoValor, () => notaFiscalServicoFornecedor.OutrasDespesasValor,
                                                            () => notaFiscalServicoFornecedor.TotalNotaValor);

            // The base-calculation field shows TotalNotaValor, the same value as txtTotal.
            txtBaseCalculo.SetTextValue(notaFiscalServicoFornecedor.TotalNotaValor);
            txtValorIssqn.SetTextValue(notaFiscalServicoFornecedor.IssqnValor);
            txtValorProdutos.SetTextValue(notaFiscalServicoFornecedor.TotalProdutosValor);
            txtValorDesconto.SetTextValue(notaFiscalServicoFornecedor.DescontoValor);
            txtValorOutrasDespesas.SetTextValue(notaFiscalServicoFornecedor.OutrasDespesasValor);
            txtValorPis.SetTextValue(notaFiscalServicoFornecedor.PisValor);
            txtValorCofins.SetTextValue(notaFiscalServicoFornecedor.CofinsValor);
            txtTotal.SetTextValue(notaFiscalServicoFornecedor.TotalNotaValor);
            lblTotal.Text = notaFiscalServicoFornecedor.TotalNotaValor.ToString();
        }
        #endregion

        #region Cálculos dos impostos
        /// <summary>
        /// Each item input gets a server blur handler. Leaving a field recalculates the values that
        /// depend on it.
        /// </summary>
        private void InitializeProdutoControlBlurEvents()
        {
            txtProdutoDescontoPercentual.AddBlur(txtProdutoDescontoPercentual_Blur);
            txtProdutoDescontoValor.AddBlur(txtProdutoDescontoValor_Blur);

            txtProdutoOutrasDespesasPercentual.AddBlur(txtProdutoOutrasDespesasPercentual_Blur);
            txtProdutoOutrasDespesasValor.AddBlur(txtProdutoOutrasDespesasValor_Blur);

            txtProdutoQuantidade.AddBlur(txtProdutoQuantidade_Blur);
            txtProdutoPreco.AddBlur(txtProdutoPreco_Blur);
            txtProdutoPrecoLiquido.AddBlur(txtProdutoPrecoLiquido_Blur);

            txtProdutoBaseCalculoIssqn.AddBlur(txtProdutoBaseCalculoIssqn_Blur);
            txtProdutoIssqnPercentual.AddBlur(txtProdutoIssqnPercentual_Blur);
            txtProdutoBaseCalculoPis.AddBlur(txtProdutoBaseCalculoPis_Blur);
            txtProdutoPisPercentual.AddBlur(txtProdutoPisPercentual_Blur);
            txtProdutoBaseCalculoCofins.AddBlur(txtProdutoBaseCalculoCofins_Blur);
            txtProdutoCofinsPercentual.AddBlur(txtProdutoCofinsPercentual_Blur);
        }

        /// <summary>
        /// Net value = quantity × price − discount + other expenses. For example, 2 × 100 − 20 + 10
        /// = 190. Each tax base is set to the net value when its CST is taxed, to zero when it is
        /// not, and left alone when no CST is chosen. The tax amounts are then recomputed from
        /// those bases.
        /// </summary>
        private void calculaValorTotal()
        {
            // Quantity and price are parsed from the field text as PT-BR decimals, which replaces
            // the values seeded in Page_Load. Discount and other expenses are read from their
            // value fields.
            TributacaoArgs.Quantidade = txtProdutoQuantidade.Text.ToDecimalPTBR();
            TributacaoArgs.ImpostoOutrasDespesasValor = txtProdutoOutrasDespesasValor.GetDecimalValue();
            TributacaoArgs.ImpostoDescontosValor = txtProdutoDescontoValor.GetDecimalValue();
            TributacaoArgs.PrecoInicial = txtProdutoPreco.Text.ToDecimalPTBR();
            TributacaoArgs.TotalLiquido = TributacaoArgs.Quantidade * TributacaoArgs.PrecoInicial
                - TributacaoArgs.ImpostoDescontosValor + TributacaoArgs.ImpostoOutrasDespesasValor;
            txtProdutoPrecoLiquido.SetTextValue(TributacaoArgs.TotalLiquido);

            EfdCstIssqnVO cstIssqn = txtProdutoIssqn.GetEntity<EfdCstIssqnVO>();

            if (cstIssqn != null)
            {
                txtProdutoBaseCalculoIssqn.SetTextValue((cstIssqn.IsTributada ? TributacaoArgs.TotalLiquido : decimal.Zero));
            }

            EfdCstPisVO cstPis = txtProdutoPis.GetEntity<EfdCstPisVO>();

            if (cstPis != null)
            {
                txtProdutoBaseCalculoPis.SetTextValue((cstPis.IsTributada ? TributacaoArgs.TotalLiquido : decimal.Zero));
            }

            EfdCstCofinsVO cstCofins = txtProdutoCofins.GetEntity<EfdCstCofinsVO>();

            if (cstCofins != null)
            {
                txtProdutoBaseCalculoCofins.SetTextValue((cstCofins.IsTributada ? TributacaoArgs.TotalLiquido : decimal.Zero));
            }

            calculaImpostos();
        }

        /// <summary>
        /// The discount value is a percentage of the gross amount. For example, 10% of 2 × 100
        /// gives 20. Quantity and price come from TributacaoArgs as seeded in Page_Load, so the
        /// gross uses the values posted with this request.
        /// </summary>
        private void calculaDesconto()
        {
            TributacaoArgs.ImpostoDescontosPercentual = txtProdutoDescontoPercentual.GetDecimalValue();
            TributacaoArgs.ImpostoDescontosValor = (TributacaoArgs.ImpostoDescontosPercentual / 100) * (TributacaoArgs.Quantidade * TributacaoArgs.PrecoInicial);
            txtProdutoDescontoValor.SetTextValue(TributacaoArgs.ImpostoDescontosValor);
        }

        /// <summary>
        /// Works the same way as calculaDesconto. For example, 5% of 2 × 100 gives 10 of other
        /// expenses. The result is written to the value field, which calculaValorTotal then reads.
        /// </summary>
        private void calculaOutrasDespesas()
        {
            TributacaoArgs.ImpostoOutrasDespesasPercentual = txtProdutoOutrasDespesasPercentual.GetDecimalValue();
            TributacaoArgs.ImpostoOutrasDespesasValor = TributacaoArgs.ImpostoOutrasDespesasPercentual / 100 * (TributacaoArgs.Quantidade * TributacaoArgs.PrecoInicial);
            txtProdutoOutrasDespesasValor.SetTextValue(TributacaoArgs.ImpostoOutrasDespesasValor);
        }

        /// <summary>
        /// Each tax amount = rate / 100 × the base currently in its field. For example, a 5% rate
        /// on a base of 190 gives 9.5. The bases themselves are not recomputed here, so a base
        /// typed by hand is used as it stands.
        /// </summary>
        private void calculaImpostos()
        {

            TributacaoArgs.ImpostoIssqnPercentual = txtProdutoIssqnPercentual.GetDecimalValue();
            TributacaoArgs.ImpostoBaseCalculoIssqn = txtProdutoBaseCalculoIssqn.GetDecimalValue();
            TributacaoArgs.ImpostoIssqnValor = (TributacaoArgs.ImpostoIssqnPercentual / 100) * TributacaoArgs.ImpostoBaseCalculoIssqn;
            txtProdutoIssqnValor.SetTextValue(TributacaoArgs.ImpostoIssqnValor);

            TributacaoArgs.ImpostoPisPercentual = txtProdutoPisPercentual.GetDecimalValue();
            TributacaoArgs.ImpostoPisValor = (TributacaoArgs.ImpostoPisPercentual / 100) * txtProdutoBaseCalculoPis.GetDecimalValue();
            txtProdutoPisValor.SetTextValue(TributacaoArgs.ImpostoPisValor);

            TributacaoArgs.ImpostoCofinsPercentual = txtProdutoCofinsPercentual.GetDecimalValue();
            TributacaoArgs.ImpostoCofinsValor = (TributacaoArgs.ImpostoCofinsPercentual / 100) * txtProdutoBaseCalculoCofins.GetDecimalValue();
            txtProdutoCofinsValor.SetTextValue(TributacaoArgs.ImpostoCofinsValor);



        }

        /// <summary>
        /// A change to quantity or price affects the net value, the bases and the taxes, so the
        /// whole chain runs.
        /// </summary>
        private void txtProdutoQuantidade_Blur(object sender, EventArgs e)
        {
            calculaValorTotal();
        }

        private void txtProdutoPreco_Blur(object sender, EventArgs e)
        {
            calculaValorTotal();
        }

        /// <summary>
        /// The discount value is derived from the percentage first, so calculaValorTotal picks up
        /// the new value.
        /// </summary>
        private void txtProdutoDescontoPercentual_Blur(object sender, EventArgs e)
        {
            calculaDesconto();
            calculaValorTotal();
        }

        /// <summary>
        /// A discount typed as a value is used as it stands, and the percentage field is not
        /// changed.
        /// </summary>
        private void txtProdutoDescontoValor_Blur(object sender, EventArgs e)
        {
            calculaValorTotal();
        }

        /// <summary>
        /// Copies TributacaoArgs.TotalLiquido into the bases of the taxed CSTs. Page_Load seeded
        /// that value from this field, so a net value typed by hand becomes the base. The tax
        /// amounts are not recalculated here.
        /// </summary>
        private void txtProdutoPrecoLiquido_Blur(object sender, EventArgs e)
        {
            EfdCstIssqnVO cstIssqn = txtProdutoIssqn.GetEntity<EfdCstIssqnVO>();

            if (cstIssqn != null)
            {
                txtProdutoBaseCalculoIssqn.SetTextValue((cstIssqn.IsTributada ? TributacaoArgs.TotalLiquido : decimal.Zero));
            }

            EfdCstPisVO cstlIssqn = txtProdutoPis.GetEntity<EfdCstPisVO>();

            if (cstlIssqn != null)
            {
                txtProdutoBaseCalculoPis.SetTextValue(cstlIssqn.IsTributada ? TributacaoArgs.TotalLiquido : decimal.Zero);
            }

            EfdCstCofinsVO cstCofins = txtProdutoCofins.GetEntity<EfdCstCofinsVO>();

            if (cstCofins != null)
            {
                txtProdutoBaseCalculoCofins.SetTextValue(cstCofins.IsTributada ? TributacaoArgs.TotalLiquido : decimal.Zero);
            }
        }

        /// <summary>
        /// The other-expenses value is derived from the percentage first, so calculaValorTotal
        /// picks up the new value.
        /// </summary>
        private void txtProdutoOutrasDespesasPercentual_Blur(object sender, EventArgs e)
        {
            calculaOutrasDespesas();
            calculaValorTotal();
        }

        /// <summary>
        /// An other-expenses value typed by hand is used as it stands.
        /// </summary>
        private void txtProdutoOutrasDespesasValor_Blur(object sender, EventArgs e)
        {
            calculaValorTotal();
        }

        /// <summary>
        /// A change to any base or rate recomputes all three tax amounts, because calculaImpostos
        /// always handles ISSQN, PIS and COFINS together.
        /// </summary>
        private void txtProdutoBaseCalculoIssqn_Blur(object sender, EventArgs e)
        {
            calculaImpostos();
        }

        private void txtProdutoIssqnPercentual_Blur(object sender, EventArgs e)
        {
            calculaImpostos();
        }

        private void txtProdutoBaseCalculoPis_Blur(object sender, EventArgs e)
        {
            calculaImpostos();
        }

        private void txtProdutoPisPercentual_Blur(object sender, EventArgs e)
        {
            calculaImpostos();
        }

        private void txtProdutoBaseCalculoCofins_Blur(object sender, EventArgs e)
        {
            calculaImpostos();
        }

        private void txtProdutoCofinsPercentual_Blur(object sender, EventArgs e)
        {
            calculaImpostos();
        }

        #endregion

        /// <summary>
        /// Gives typed access to the master page. The cast throws InvalidCastException if the
        /// page's master is of another type.
        /// </summary>
        public Gui.Master.Pages.WMGenericBase Master
        {
            get { return ((Gui.Master.Pages.WMGenericBase)Page.Master); }
        }
    }
}
