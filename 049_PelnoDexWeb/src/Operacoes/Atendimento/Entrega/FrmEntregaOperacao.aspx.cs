/*
 * Drives the page that schedules one delivery (Entrega) for a service record. It loads the
 * delivery named by an encrypted query-string key, lets the user pick client, address, phone,
 * vehicle and deliverer, and moves service items into the delivery. Page_Load wires the lookups,
 * buttons and grids on every request but fills the form only on the first load; the lookup
 * callbacks (the *_SearchComplete methods and btnCEP_Click) copy the chosen data into the editable
 * delivery fields. Item buttons call EntregaBusiness and reload both grids. Confirming validates
 * the fields, may store a new address or phone for the client, saves the delivery as scheduled and
 * opens the sale printouts or the invoice screen.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Atendimento.Entrega;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Veiculo;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento.Entrega;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Atendimento.Entrega;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Master.Pages.Sistema;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.Web.Operacoes.Atendimento.Entrega
{
    public partial class FrmEntregaOperacao : WPGenerica
    {
        /// <summary>
        /// Client-side id of the hosting tab, read raw from the query string; Imprimir and
        /// NotaFiscal pass it on when they open other tabs.
        /// </summary>
        public string TabId { get; set; }
        /// <summary>
        /// Decrypted delivery key from EntregaPrimaryKey; every item operation, grid pre-filter and
        /// LoadEntrega works from this value.
        /// </summary>
        public string PrimaryKey { get; set; }
        /// <summary>
        /// Mode requested by the caller; Detalhar locks the form in Page_Load and changes which
        /// delivery items the second grid lists.
        /// </summary>
        public OperacaoTipoEnum OperacaoTipo { get; set; }
        /// <summary>
        /// Delivery being edited. Page_Load loads it with the client's person id; LoadEntrega,
        /// btnAddAll_Click and ConfirmarEntrega fill more columns into it, and ConfirmarEntrega
        /// saves it.
        /// </summary>
        public EntregaVO Entrega { get; set; }
        /// <summary>
        /// The company's general-consumer client, reloaded on every Page_Load. Selecting it skips
        /// the default address and phone copy, the registered-address check and new-phone saving.
        /// </summary>
        public ClienteVO ConsumidorGeral { get; set; }
        /// <summary>
        /// Sale state from the optional VendaEstado parameter; when the parameter is absent it
        /// keeps the enum's default value. ConfirmarEntrega uses it to choose what to open after
        /// confirming.
        /// </summary>
        public VendaEstadoEnum VendaEstado { get; set; }
        /// <summary>
        /// Typed access to the master page; hides the base Master property.
        /// </summary>
        public WMGenericBase Master { get { return (WMGenericBase)base.Master; } }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // Runs in PreInit, before OnInit builds the grid context menus and before Page_Load
            // configures the grids.
            UcGridPanel.SetLockingGridView(Context);
        }
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            /* Botoões da Grid de itens disponiveis */
            Ext.Net.MenuItem menuItem = new Ext.Net.MenuItem();
            // The context menus are built in Init on every request, so their direct-event handlers
            // exist when a click is sent back. The ClientID suffix keeps each item id unique to
            // its menu. "Adicionar" only opens the quantity window; the save happens in
            // btnConfirmarQuantidade_Click.
            menuItem.ID = "menuAdd_" + gridAtendimentoItensContextMenu.ClientID;
            menuItem.Text = "Adicionar";
            menuItem.Icon = Ext.Net.Icon.Add;
            menuItem.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnContextAdd_Click);
            gridAtendimentoItensContextMenu.Items.Add(menuItem);
            /* Botoões da Grid dos itens da entrega */
            Ext.Net.MenuItem menuItem3 = new Ext.Net.MenuItem();
            // The remove entry reuses btnRemove_Click, so it acts on the row selected in the
            // delivery items grid.
            menuItem3.ID = "menuRemove_" + gridEntregaItensContextMenu.ClientID;
            menuItem3.Text = "Remover";
            menuItem3.Icon = Ext.Net.Icon.Delete;
            menuItem3.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnRemove_Click);
            gridEntregaItensContextMenu.Items.Add(menuItem3);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Every query-string value except TabId arrives encrypted and is decrypted here on
            // every request, postback or not.
            this.TabId = Request.QueryString["TabId"];
            this.PrimaryKey = EncryptUtils.Decrypt(Request.QueryString["EntregaPrimaryKey"]);
            // The decrypted text is converted to an integer and then mapped to the enum value.
            this.OperacaoTipo = EnumUtils.GetEnumByValue<OperacaoTipoEnum>(ConvertibleUtils.ToInteger(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"])));

            // VendaEstado is optional; without it the property keeps its default.
            if (Request.QueryString["VendaEstado"] != null)
            {
                this.VendaEstado = EnumUtils.GetEnumByValue<VendaEstadoEnum>(ConvertibleUtils.ToInteger(EncryptUtils.Decrypt(Request.QueryString["VendaEstado"])));
            }

            // Only the client's person id is loaded here. LoadEntrega and ConfirmarEntrega later
            // fill further columns into this same property within the request.
            if (this.Entrega == null)
            {
                EntregaVO entregaVO = new EntregaVO();
                this.Entrega = EntityUtils.GetEntityByCriteria<EntregaVO>(entregaVO, ExpressionList.New(() => entregaVO.Cliente.Pessoa.Id), DetachedCriteria.NewFromKeys(entregaVO, PrimaryKey));
            }

            #region Entrega

            // The fresh instances below only give the lambdas a type from which to name a column
            // or entity. Values reach the controls through LoadEntrega and the lookup callbacks,
            // not through these objects.
            EntregaVO entrega = new EntregaVO();

            /* Codigo Entrega */
            txtCodigo.SetDataColumn(() => entrega.Id);

            /* Frame Entrega */
            txtEntregaCep.SetDataColumn(() => entrega.EnderecoCep);
            // The CEP field gets a trigger icon. Clicking it posts the field's current client
            // value as the Value parameter and runs btnCEP_Click, which reads txtEntregaCep.Text.
            txtEntregaCep.Triggers.Add(new Ext.Net.FieldTrigger { IconCls = "css-class-icon-web", });
            txtEntregaCep.DirectEvents.TriggerClick.ExtraParams.Add(new Ext.Net.Parameter("Value", string.Format("{0}.getValue()", txtEntregaCep.ClientID), Ext.Net.ParameterMode.Raw));
            txtEntregaCep.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnCEP_Click);

            txtEntregaNome.SetDataColumn(() => entrega.Destinatario);
            txtEntregaEndereco.SetDataColumn(() => entrega.EnderecoDescricao);
            txtEntregaNumero.SetDataColumn(() => entrega.EnderecoNumero);
            txtEntregaComplemento.SetDataColumn(() => entrega.EnderecoComplemento);
            txtEntregaTelefone.SetDataColumn(() => entrega.TelefoneNumero);

            // The Bairro, Municipio and EnderecoTipo lookups share one pattern: a code field, a
            // text control that shows the description, the registration page used for searching,
            // and the common trigger-click and special-key handlers.
            BairroVO bairroVO = new BairroVO();
            txtEntregaBairro.SetDataColumn(() => bairroVO);
            txtEntregaBairro.DefaultTextControl = txtEntregaBairroDescricao;
            txtEntregaBairro.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Bairro.aspx";
            txtEntregaBairro.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtEntregaBairro.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            MunicipioVO municipioVO = new MunicipioVO();
            txtEntregaMunicipio.SetDataColumn(() => municipioVO);
            txtEntregaMunicipio.DefaultTextControl = txtEntregaMunicipioNome;
            txtEntregaMunicipio.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Municipio.aspx";
            txtEntregaMunicipio.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtEntregaMunicipio.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            PessoaEnderecoTipoVO pessoaEnderecoTipoVO = new PessoaEnderecoTipoVO();
            txtEntregaEnderecoTipo.SetDataColumn(() => pessoaEnderecoTipoVO);
            txtEntregaEnderecoTipo.DefaultTextControl = txtEntregaEnderecoTipoDescricao;
            txtEntregaEnderecoTipo.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_PessoaEnderecoTipo.aspx";
            txtEntregaEnderecoTipo.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtEntregaEnderecoTipo.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtDataEntrega.SetDataColumn(() => entrega.DataEntrega);
            // The concluded, departure and cancelled dates are only loaded and shown;
            // ConfirmarEntrega writes the delivery date but none of these three.
            txtDataConcluido.SetDataColumn(() => entrega.DataConcluido);
            txtDataSaida.SetDataColumn(() => entrega.DataSaidaEntrega);
            txtDataCancelado.SetDataColumn(() => entrega.DataCancelado);

            /* Frame Cliente */
            ClienteVO clienteVO = new ClienteVO();
            // Unlike the other lookups, the client lookup is bound to entrega.Cliente. After a
            // pick, txtCliente_SearchComplete copies the client's default address and phone into
            // the delivery fields.
            txtCliente.SetDataColumn(() => entrega.Cliente);
            txtCliente.DefaultTextControl = txtClienteDescricao;
            txtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
            txtCliente.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtCliente.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            txtCliente.AddSearchComplete(clienteVO, txtCliente_SearchComplete);

            /* Endereco */
            PessoaEnderecoVO pessoaEnderecoVO = new PessoaEnderecoVO();
            // Picking a stored address refreshes the delivery address fields through
            // txtEndereco_SearchComplete.
            txtEndereco.SetDataColumn(() => pessoaEnderecoVO);
            txtEndereco.DefaultTextControl = txtEnderecoDescricao;
            txtEndereco.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_PessoaEndereco.aspx";
            txtEndereco.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtEndereco.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            txtEndereco.AddSearchComplete(pessoaEnderecoVO, txtEndereco_SearchComplete);
            // The address lookup's pre-filters change with the chosen client, at the end of
            // Page_Load and in txtTelefone_SearchComplete, and IsRefreshPreFilters is switched on
            // for it.
            txtEndereco.IsRefreshPreFilters = true;

            /* Telefone */
            PessoaFoneVO pessoaFoneVO = new PessoaFoneVO();
            txtTelefone.SetDataColumn(() => pessoaFoneVO);
            txtTelefone.DefaultTextControl = txtTelefoneDescricao;
            // The phone lookup is keyed on both Id and Fone.
            txtTelefone.AddUniqueKeyExpression(() => pessoaFoneVO.Id);
            txtTelefone.AddUniqueKeyExpression(() => pessoaFoneVO.Fone);
            txtTelefone.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_PessoaFone.aspx";
            txtTelefone.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtTelefone.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            txtTelefone.AddSearchComplete(pessoaFoneVO, txtTelefone_SearchComplete);

            /* Frame Atendimento */
            VeiculoVO veiculoVO = new VeiculoVO();
            // Choosing a vehicle can also fill the deliverer (see txtVeiculo_SearchComplete); the
            // deliverer lookup has no callback of its own.
            txtVeiculo.SetDataColumn(() => veiculoVO);
            txtVeiculo.DefaultTextControl = txtVeiculoDescricao;
            txtVeiculo.ConsultaUrl = "~/Cadastros/Veiculo/FrmCad_Veiculo.aspx";
            txtVeiculo.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtVeiculo.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            txtVeiculo.AddSearchComplete(veiculoVO, txtVeiculo_SearchComplete);

            EntregadorVO entregadorVO = new EntregadorVO();
            txtEntregador.SetDataColumn(() => entregadorVO);
            txtEntregador.DefaultTextControl = txtEntregadorDescricao;
            txtEntregador.ConsultaUrl = "~/Cadastros/Atendimento/FrmCad_Entregador.aspx";
            txtEntregador.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtEntregador.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            #endregion

            #region Botoões button

            // btnConfirmar_Click may stop to ask whether to register a new address; the answer
            // comes back through the Confirmar_Click direct method.
            btnConfirmar.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnConfirmar_Click);
            btnConfirmarQuantidade.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnConfirmarQuantidade_Click);

            btnAdd.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnAdd_Click);
            // While an item button's request runs, the screen is blocked and Voltar is disabled;
            // both are undone when the request completes, so the tab cannot be closed in the
            // middle of an item operation.
            btnAdd.DirectEvents.Click.Before += ExtHelper.BlockScreen() + ExtHelper.Disable(btnVoltar);
            btnAdd.DirectEvents.Click.Complete += ExtHelper.UnblockScreen() + ExtHelper.Enable(btnVoltar);
            btnAddAll.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnAddAll_Click);
            btnAddAll.DirectEvents.Click.Before += ExtHelper.BlockScreen() + ExtHelper.Disable(btnVoltar);
            btnAddAll.DirectEvents.Click.Complete += ExtHelper.UnblockScreen() + ExtHelper.Enable(btnVoltar);
            btnRemove.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnRemove_Click);
            btnRemove.DirectEvents.Click.Before += ExtHelper.BlockScreen() + ExtHelper.Disable(btnVoltar);
            btnRemove.DirectEvents.Click.Complete += ExtHelper.UnblockScreen() + ExtHelper.Enable(btnVoltar);
            btnRemoveAll.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnRemoveAll_Click);
            btnRemoveAll.DirectEvents.Click.Before += ExtHelper.BlockScreen() + ExtHelper.Disable(btnVoltar);
            btnRemoveAll.DirectEvents.Click.Complete += ExtHelper.UnblockScreen() + ExtHelper.Enable(btnVoltar);

            #endregion
            
            #region GridList

            // Each grid gets its column setup (PrepareGrid), its filter setup (PrepareGridFilters)
            // and the hidden field named for its pre-filters.
            gridAtendimentoItens.PrepareGrid += new ConsultaEventHandler(GridAtendimentoItensPrepareGrid);
            gridAtendimentoItens.PrepareGridFilters += new Action(GridAtendimentoItensPrepareGridFilters);
            gridAtendimentoItens.HiddenPreFilters = gridAtendimentoItensHiddenPreFilters;

            gridEntregaItens.PrepareGrid += new ConsultaEventHandler(GridEntregaItensPrepareGrid);
            gridEntregaItens.PrepareGridFilters += new Action(GridEntregaItensPrepareGridFilters);
            gridEntregaItens.HiddenPreFilters = gridEntregaItensHiddenPreFilters;

            #endregion

            #region Teclas de Atalho

            // After the quantity field, focus moves on to the quantity confirm button.
            txtQuantidade.SetNextFocusComponent(btnConfirmarQuantidade);

            #endregion

            // Client-side listeners and the form contents are set only on the first load. Later
            // direct-event requests keep what the browser already has.
            if (!this.IsPostBack)
            {
                // Cancelar and Voltar both close the containing window or tab without saving.
                btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
                btnCancelarQuantidade.Listeners.Click.Handler = ExtHelper.Hide(windowQuantidade);
                btnVoltarLocalizarTelefone.Listeners.Click.Handler = ExtHelper.Hide(windowLocalizarTelefone);
                btnLocalizarTelefone.Listeners.Click.Handler = ExtHelper.Show(windowLocalizarTelefone);
                btnVoltarSelecionarEndereco.Listeners.Click.Handler = ExtHelper.Hide(windowSelecionarEndereco);
                btnSelecionarEndereco.Listeners.Click.Handler = ExtHelper.Show(windowSelecionarEndereco);

                // LoadEntrega fills every field before the Detalhar lock disables them, so a
                // read-only view still shows the stored data.
                LoadEntrega();

                if (this.OperacaoTipo == OperacaoTipoEnum.Detalhar)
                {
                    this.BloquearComponentes(true);
                }
            }

            #region PreFilters

            // Read on every request, before the pre-filters below and before any direct-event
            // handler of this request compares a client against it.
            this.ConsumidorGeral = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(PageUtils.GetEmpresaLogada(this.Page));

            // Reads the selected client with its person id. With no client chosen, the address
            // lookup's pre-filters are left unchanged.
            ClienteVO cliente = txtCliente.GetEntity<ClienteVO>(ExpressionList.New(() => clienteVO.Pessoa.Id));
            if (cliente != null)
            {
                if (cliente.Id.Equals(this.ConsumidorGeral.Id))
                {
                    // For the general consumer the address lookup is restricted by a fixed person
                    // id of -1 instead of a real person. Only the other branch clears the existing
                    // pre-filters first.
                    txtEndereco.AddPreFilter(() => pessoaEnderecoVO.Pessoa.Id == (double?)-1);
                }
                else
                {
                    // Clearing first keeps a single person filter on the lookup: after switching
                    // from client A to client B, only B's addresses are offered.
                    txtEndereco.PreFilters.Clear();
                    txtEndereco.AddPreFilter(() => pessoaEnderecoVO.Pessoa.Id == cliente.Pessoa.Id);
                }
            }

            #endregion
        }

        #region DirectEvents

        private void txtVeiculo_SearchComplete(Veltatec.Domain.Contracts.Contracts.IEntity obj)
        {
            try
            {
                // A deliverer already chosen is kept; the vehicle's default deliverer is only used
                // when the field is empty.
                EntregadorVO entregadorVO = txtEntregador.GetEntityOnlyWithKeys<EntregadorVO>();
                if (entregadorVO == null)
                {
                    VeiculoVO veiculoVO = new VeiculoVO();
                    // Loads the vehicle's default deliverer with its person names, then pushes it
                    // into the deliverer lookup.
                    VeiculoVO veiculo = EntityUtils.FillEntity((VeiculoVO)obj, ExpressionList.New(() => veiculoVO.EntregadorPadrao.Id,
                                                               () => veiculoVO.EntregadorPadrao.PessoaFisica.Pessoa.NomeRazao,
                                                               () => veiculoVO.EntregadorPadrao.PessoaFisica.Pessoa.ApelidoFantasia));

                    txtEntregador.SearchEntity<EntregadorVO>(veiculo.EntregadorPadrao);
                }
            }
            catch (Exception ex)
            {
                // Errors are shown as a notification and the deliverer field is left as it was.
                ControlUtils.ShowNotificationError(ex);
            }
        }

        protected void btnCEP_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // Only digits are sent to the lookup, e.g. "12345-678" becomes "12345678".
                string cep = StringUtils.OnlyNumericChars(txtEntregaCep.Text);
                PelnoDex.WebUtils.Result.CepResult cepConsulta = PelnoDex.WebUtils.Utils.CepUtils.ConsultarCep(cep);

                // Special characters are removed from the returned names before they are compared
                // with stored rows; only the street is also trimmed.
                string logradouroStr = StringUtils.RemoveSpecials(cepConsulta.Logradouro).Trim();
                string municipioStr = StringUtils.RemoveSpecials(cepConsulta.Localidade);
                string bairroStr = StringUtils.RemoveSpecials(cepConsulta.Bairro);
                string ufStr = cepConsulta.Uf;
                MunicipioVO municipio = new MunicipioVO();

                // The municipality must match both the cleaned name and the state code. With no
                // match the municipality field is left as it is.
                municipio = EntityUtils.GetEntityByCriteria<MunicipioVO>(municipio, () => municipio.Nome == municipioStr, () => municipio.Sigla == ufStr);

                BairroVO bairro = new BairroVO();
                // Neighbourhoods are matched by name only. With no match, a non-blank name is
                // saved as a new BairroVO in its own operation, while a blank name gives null and
                // leaves the field unchanged. With several matches the first one returned is used.
                IList <BairroVO> bairroResultList = EntityUtils.GetAll<BairroVO>(bairro, () => bairro.Nome == bairroStr);

                if (bairroResultList.Count == 0)
                {
                    if (bairroStr.Trim() != "")
                    {
                        bairro = new BairroVO() { Nome = bairroStr };
                        EntityUtils.SaveSingleOperation(bairro);
                    }
                    else
                    {
                        bairro = null;
                    }
                }
                else
                {
                    bairro = bairroResultList.First();
                }

                // An empty street from the lookup does not erase what the user typed.
                if (!string.IsNullOrEmpty(logradouroStr))
                {
                    txtEntregaEndereco.Text = logradouroStr;
                }

                if (bairro != null)
                {
                    txtEntregaBairro.SearchEntity(bairro);
                }

                if (municipio != null)
                {
                    txtEntregaMunicipio.SearchEntity(municipio);
                }
            }
            catch (Exception x)
            {
                // Any failure in the lookup or the saves is shown as a validation notice, and
                // focus returns to the CEP field.
                ControlUtils.ShowNotificationError(new ValidationNotification { Message = x.Message });
                txtEntregaCep.Focus();
            }
        }

        private void txtCliente_SearchComplete(Veltatec.Domain.Contracts.Contracts.IEntity obj)
        {
            try
            {
                // One entity manager serves the client reload and both default-record queries. It
                // is passed into the FillEntrega* overloads that take it, so they open no second
                // manager.
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    /* Usado para não dar erro no banco SQLITE */
                    em.BeginTransaction();

                    ClienteVO clienteVO = new ClienteVO();
                    ClienteVO cliente = (ClienteVO)obj;
                    // The picked entity arrives with its keys; the person's name is loaded here.
                    cliente = EntityUtils.FillEntity(cliente, em, ExpressionList.New(() => clienteVO.Pessoa.NomeRazao));

                    // Default data is copied only for a client other than the general consumer;
                    // for the general consumer, the lookups are cleared instead.
                    if (cliente.Id != this.ConsumidorGeral.Id)
                    {
                        /* Preenche os dados do local de entrega do cliente previamente selecionado */
                        txtEntregaNome.SetTextValue(cliente.Pessoa.NomeRazao);

                        /* Busca o registro de acordo com o cliente, porém pegando apenas as propriedades necessárias*/
                        PessoaEnderecoVO pessoaEnderecoVO = new PessoaEnderecoVO();
                        // Takes the client's address flagged Padrao. If none exists,
                        // FillEntregaEndereco receives null and clears the address fields.
                        PessoaEnderecoVO pessoaEndereco = EntityUtils.GetEntityByCriteria<PessoaEnderecoVO>(em, pessoaEnderecoVO,
                        ExpressionList.New(() => pessoaEnderecoVO.Descricao, () => pessoaEnderecoVO.Numero, () => pessoaEnderecoVO.Complemento,
                                           () => pessoaEnderecoVO.Bairro.Nome, () => pessoaEnderecoVO.Municipio.Nome, () => pessoaEnderecoVO.Municipio.Sigla),
                        DetachedCriteria.New(() => pessoaEnderecoVO.Pessoa.Id == cliente.Pessoa.Id, () => pessoaEnderecoVO.Padrao));

                        this.FillEntregaEndereco(em, pessoaEndereco);

                        PessoaFoneVO pessoaFoneVO = new PessoaFoneVO();
                        // Takes the phone flagged Padrao in the same way; a null phone clears both
                        // phone fields.
                        PessoaFoneVO pessoaFone = EntityUtils.GetEntityByCriteria<PessoaFoneVO>(em, pessoaFoneVO,
                                                                ExpressionList.New(() => pessoaFoneVO.Id, () => pessoaFoneVO.Fone),
                                                                DetachedCriteria.New(() => pessoaFoneVO.Pessoa.Id == cliente.Pessoa.Id, () => pessoaFoneVO.Padrao));

                        this.FillEntregaTelefone(em, pessoaFone);
                    }
                    else
                    {
                        /* Caso o cliente de entrega não for previamente selecionado, limpa o endereço e o telefone */
                        txtEndereco.Clear();
                        // Only the lookups and their description boxes are cleared here; the
                        // delivery fields typed so far are kept.
                        txtEnderecoDescricao.Clear();
                        txtTelefone.Clear();
                        txtTelefoneDescricao.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void txtEndereco_SearchComplete(Veltatec.Domain.Contracts.Contracts.IEntity obj)
        {
            try
            {
                // searchEntity is false because the address lookup already holds the chosen
                // entity, so only the delivery fields are refreshed.
                this.FillEntregaEndereco((PessoaEnderecoVO)obj, false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void txtTelefone_SearchComplete(Veltatec.Domain.Contracts.Contracts.IEntity obj)
        {
            try
            {
                // Works backwards from a phone: it loads the phone's person, finds the client for
                // that person, then fills client, recipient name, phone and default address.
                PessoaFoneVO pessoaFoneVO = new PessoaFoneVO();
                PessoaFoneVO pessoaFone = (PessoaFoneVO)obj;
                pessoaFone = EntityUtils.FillEntity(pessoaFone, ExpressionList.New(() => pessoaFoneVO.Pessoa.Id, () => pessoaFoneVO.Fone,
                                                                                    () => pessoaFoneVO.FoneTipo.Id, () => pessoaFoneVO.FoneTipo.Descricao));

                ClienteVO clienteVO = new ClienteVO();
                ClienteVO cliente = EntityUtils.GetEntityByCriteria<ClienteVO>(clienteVO,
                                                       ExpressionList.New(() => clienteVO.Pessoa.Id, () => clienteVO.Pessoa.NomeRazao),
                                                       DetachedCriteria.New(() => clienteVO.Pessoa.Id == pessoaFone.Pessoa.Id));

                // A phone whose person is not a client is refused before any field changes.
                if (cliente == null)
                {
                    throw new Exception("Não existe cliente vinculado a esse telefone.");
                }

                // false: the phone lookup already holds this phone.
                this.FillEntregaTelefone(pessoaFone, false);

                /* Preenche os dados do cliente */
                txtCliente.SearchEntityWithoutSearch<ClienteVO>(cliente);

                /* Preenche os dados do endereço e do cliente */
                txtEntregaNome.SetTextValue(cliente.Pessoa.NomeRazao);

                // The default address is the one with Padrao == true; a null result clears the
                // address fields.
                PessoaEnderecoVO pessoaEnderecoVO = new PessoaEnderecoVO();
                PessoaEnderecoVO pessoaEndereco = EntityUtils.GetEntityByCriteria<PessoaEnderecoVO>(pessoaEnderecoVO,
                                                                                            ExpressionList.New(() => pessoaEnderecoVO.Descricao, () => pessoaEnderecoVO.Numero,
                                                                                                               () => pessoaEnderecoVO.Complemento, () => pessoaEnderecoVO.Bairro.Nome,
                                                                                                               () => pessoaEnderecoVO.Municipio.Nome, () => pessoaEnderecoVO.Municipio.Sigla),
                                                                                            DetachedCriteria.New(() => pessoaEnderecoVO.Pessoa.Id == pessoaFone.Pessoa.Id,
                                                                                                                 () => pessoaEnderecoVO.Padrao == true));

                this.FillEntregaEndereco(pessoaEndereco);

                /* Add predefinição de filtro para busca do endereço do cliente */
                txtEndereco.AddPreFilter(() => pessoaEnderecoVO.Pessoa.Id == cliente.Pessoa.Id);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Standalone version: it opens its own manager and transaction, commits on success, and
        /// rolls back and rethrows on failure, so the caller's try/catch reports the error.
        /// </summary>
        private void FillEntregaEndereco(PessoaEnderecoVO pessoaEndereco, bool searchEntity = true)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    this.FillEntregaEndereco(em, pessoaEndereco, searchEntity);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Shared by both overloads. With searchEntity true it also sets the stored-address lookup;
        /// false is for callers whose lookup already shows the address. Only the listed columns are
        /// loaded, and they overwrite the delivery's copies. A null address clears the lookup and
        /// every delivery address field; the recipient name and phone are left alone.
        /// </summary>
        private void FillEntregaEndereco(IEntityManager em, PessoaEnderecoVO pessoaEndereco, bool searchEntity = true)
        {
            if (pessoaEndereco != null)
            {
                if (searchEntity)
                {
                    /* Preenche os dados do endereço cadastrado */
                    txtEndereco.SearchEntityWithoutSearch<PessoaEnderecoVO>(pessoaEndereco);
                }

                /* Busca dados do endereço que passou por parâmetro, apenas das propriedades usadas no campo entrega */
                PessoaEnderecoVO pessoaEnderecoVO = new PessoaEnderecoVO();
                pessoaEndereco = EntityUtils.FillEntity(pessoaEndereco, em,
                                                 ExpressionList.New(() => pessoaEnderecoVO.Cep, () => pessoaEnderecoVO.Descricao,
                                                                    () => pessoaEnderecoVO.Numero, () => pessoaEnderecoVO.Complemento,
                                                                    () => pessoaEnderecoVO.Bairro.Id, () => pessoaEnderecoVO.Bairro.Nome,
                                                                    () => pessoaEnderecoVO.Municipio.Id, () => pessoaEnderecoVO.Municipio.Nome,
                                                                    () => pessoaEnderecoVO.Municipio.Sigla, () => pessoaEnderecoVO.EnderecoTipo.Id,
                                                                    () => pessoaEnderecoVO.EnderecoTipo.Descricao));

                /* Preenche os dados do endereço em entrega */
                txtEntregaCep.SetTextValue(pessoaEndereco.Cep);
                txtEntregaEndereco.SetTextValue(pessoaEndereco.Descricao);
                txtEntregaNumero.SetTextValue(pessoaEndereco.Numero);
                txtEntregaComplemento.SetTextValue(pessoaEndereco.Complemento);
                // Neighbourhood, municipality and type are set as entities so the lookups keep
                // their ids for saving.
                txtEntregaBairro.SearchEntityWithoutSearch<BairroVO>(pessoaEndereco.Bairro);
                txtEntregaMunicipio.SearchEntityWithoutSearch<MunicipioVO>(pessoaEndereco.Municipio);
                txtEntregaEnderecoTipo.SearchEntityWithoutSearch<PessoaEnderecoTipoVO>(pessoaEndereco.EnderecoTipo);
            }
            else
            {
                /* Caso o endereço for nulo, limpa os campos que dependem do mesmo */
                txtEndereco.Clear();
                txtEntregaCep.Clear();
                txtEntregaEndereco.Clear();
                txtEntregaNumero.Clear();
                txtEntregaComplemento.Clear();
                txtEntregaBairro.Clear();
                txtEntregaMunicipio.Clear();
                txtEntregaEnderecoTipo.Clear();
            }
        }

        /// <summary>
        /// Same transaction wrapper as the address version: own manager, commit, or rollback and
        /// rethrow.
        /// </summary>
        private void FillEntregaTelefone(PessoaFoneVO pessoaFone, bool searchEntity = true)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    this.FillEntregaTelefone(em, pessoaFone, searchEntity);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Works like the address overload. With searchEntity true the phone lookup is set too;
        /// only Fone is loaded and copied into the delivery phone field; a null phone clears both
        /// phone fields.
        /// </summary>
        private void FillEntregaTelefone(IEntityManager em, PessoaFoneVO pessoaFone, bool searchEntity = true)
        {
            if (pessoaFone != null)
            {
                if (searchEntity)
                {
                    /* Preenche os dados do telefone caso o usuário tenha alterado o mesmo */
                    this.txtTelefone.SearchEntityWithoutSearch<PessoaFoneVO>(pessoaFone);
                }

                /* Busca dados do telefone que passou por parâmetro, apenas das propriedades usadas no campo entrega */
                PessoaFoneVO pessoaFoneVO = new PessoaFoneVO();
                pessoaFone = EntityUtils.FillEntity(pessoaFone, em, ExpressionList.New(() => pessoaFoneVO.Fone));

                /* Preenche os dados do telefone de entrega */
                this.txtEntregaTelefone.SetTextValue(pessoaFone.Fone);
            }
            else
            {
                /* Caso o telefone for nulo, limpa os campos que dependem do mesmo */
                txtTelefone.Clear();
                txtEntregaTelefone.Clear();
            }
        }

        /// <summary>
        /// Checks run in screen order and stop at the first gap, focusing that field: CEP, street,
        /// number, neighbourhood, municipality, address type. Text is trimmed, so blanks count as
        /// empty; the complement is optional.
        /// </summary>
        private void ValidarEntregaEndereco()
        {
            if (StringUtils.IsEmpty(txtEntregaCep.Text.Trim()))
            {
                txtEntregaCep.Focus();
                throw new Exception("CEP Inválido.");
            }

            if (StringUtils.IsEmpty(txtEntregaEndereco.Text.Trim()))
            {
                txtEntregaEndereco.Focus();
                throw new Exception("Entrega Inválido.");
            }

            if (StringUtils.IsEmpty(txtEntregaNumero.Text.Trim()))
            {
                txtEntregaNumero.Focus();
                throw new Exception("Número Inválido.");
            }

            if (txtEntregaBairro.GetEntity<BairroVO>() == null)
            {
                txtEntregaBairro.Focus();
                throw new Exception("Bairro Inválido.");
            }

            if (txtEntregaMunicipio.GetEntity<MunicipioVO>() == null)
            {
                txtEntregaMunicipio.Focus();
                throw new Exception("Município Inválido.");
            }

            if (txtEntregaEnderecoTipo.GetEntity<PessoaEnderecoTipoVO>() == null)
            { 
                txtEntregaEnderecoTipo.Focus();
                throw new Exception("Tipo de Endereço Inválido.");
            } 
        }

        private void ValidarEntregaTelefone()
        {
            // Only digits count: a masked value with punctuation and no digits is rejected.
            if (StringUtils.IsEmpty(StringUtils.OnlyNumericChars(txtEntregaTelefone.Text)))
            {
                txtEntregaTelefone.Focus();
                throw new Exception("Número Telefone Inválido.");
            }
        }

        /// <summary>
        /// Disables or enables the editable fields and the item buttons according to value. The
        /// button swap at the end does not depend on value: Confirmar and Cancelar are hidden and
        /// Voltar is shown.
        /// </summary>
        private void BloquearComponentes(bool value)
        {
            txtDataEntrega.Disabled = value;
            txtEndereco.Disabled = value;
            txtTelefone.Disabled = value;
            txtCliente.Disabled = value;
            txtVeiculo.Disabled = value;
            txtEntregador.Disabled = value;

            txtEntregaNome.Disabled = value;
            txtEntregaCep.Disabled = value;
            txtEntregaEndereco.Disabled = value;
            txtEntregaNumero.Disabled = value;
            txtEntregaComplemento.Disabled = value;
            txtEntregaBairro.Disabled = value;
            txtEntregaMunicipio.Disabled = value;
            txtEntregaEnderecoTipo.Disabled = value;
            txtEntregaTelefone.Disabled = value;

            btnAdd.Disabled = value;
            btnAddAll.Disabled = value;
            btnRemove.Disabled = value;
            btnRemoveAll.Disabled = value;

            this.btnConfirmar.Hide();
            this.btnCancelar.Hide();
            this.btnVoltar.Show();
        }

        #endregion

        #region // Itens Atendimento \\

        /// <summary>
        /// Adiciona na entrega o item selecionado com toda a quantidade restante
        /// </summary>
        private void btnAdd_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // Takes the grid's first selection model as a row model; a SelectedIndex below
                // zero means nothing is selected.
                var itemSelected = gridAtendimentoItens.SelectionModel.ToList()[0] as Ext.Net.RowSelectionModel;

                if (itemSelected.SelectedIndex < 0)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                // The row id is the key of the EntregaAtendimentoItemControleVW row and is also
                // passed to SalvarItemEntrega as the item key.
                string gridresult = itemSelected.SelectedRecordID;

                EntregaAtendimentoItemControleVW atendimentoControle = new EntregaAtendimentoItemControleVW();
                atendimentoControle.SetPrimaryKey(gridresult);
                // Reads the remaining quantity just before saving; e.g. a row showing Qtd.
                // Restante 6 adds 6 to this delivery.
                atendimentoControle = EntityUtils.FillEntity(atendimentoControle, ExpressionList.New(() => atendimentoControle.QuantidadeRestante,
                                                             () => atendimentoControle.AtendimentoItem.Id));

                EntregaBusiness.SalvarItemEntrega(atendimentoControle.QuantidadeRestante, gridresult, this.PrimaryKey, PageUtils.GetUsuarioLogado(this.Page));

                ControlUtils.ShowNotification("Novo Item Inserido.", Ext.Net.Icon.Accept, 3500);

                // Hides the quantity window in case it is open.
                windowQuantidade.Hide();
                
                // Both grids are reloaded so remaining quantities and delivery items show the
                // change. With the QuantidadeRestante != 0 pre-filter, a row whose remaining
                // quantity reaches zero drops out of the first grid.
                gridAtendimentoItens.Reload();
                gridEntregaItens.Reload();
            }
            catch (Exception x)
            {
                ControlUtils.ShowNotificationError(x);
            }
        }

        private void btnContextAdd_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var itemSelected = gridAtendimentoItens.SelectionModel.ToList()[0] as Ext.Net.RowSelectionModel;

                if (itemSelected.SelectedIndex < 0)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                // The window's fields are cleared so an earlier quantity does not carry over. The
                // save is in btnConfirmarQuantidade_Click, which reads the same grid selection.
                ControlUtils.LimpaTodosOsCamposNoContainer(windowQuantidade);

                windowQuantidade.Show();
            }
            catch (Exception x)
            {
                ControlUtils.ShowNotificationError(x);
            }
        }

        /// <summary>
        /// Everything runs in one transaction. The current items are removed first and then every
        /// service item is added with its remaining quantity, so repeated clicks do not
        /// duplicate rows. Any failure rolls back, so the earlier items are kept.
        /// </summary>
        private void btnAddAll_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // Entrega may be unset on this request, so it is rebuilt from the key to give
                    // the fill below an instance to load into.
                    if (this.Entrega == null)
                    {
                        this.Entrega = new EntregaVO();
                        this.Entrega.SetPrimaryKey(this.PrimaryKey);
                    }

                    EntregaVO entregaVO = new EntregaVO();
                    this.Entrega = EntityUtils.FillEntity<EntregaVO>(this.Entrega, em,
                                                                     ExpressionList.New(() => entregaVO.Atendimento.Id,
                                                                                        () => entregaVO.Atendimento.Empresa.Id));

                    // Runs inside the transaction opened above, on the same manager as the saves
                    // below.
                    EntregaBusiness.RemoveAllItemEntrega(em, this.PrimaryKey, PageUtils.GetUsuarioLogado(this.Page));

                    // Lists the items of the service record that owns this delivery.
                    IList<AtendimentoItemVO> atendimentoItens = AtendimentoBusiness.GetAtendimentoItems(em, this.Entrega.Atendimento);

                    foreach (AtendimentoItemVO atendimentoItem in atendimentoItens)
                    {
                        AtendimentoItemVO atendimentoItemVO = new AtendimentoItemVO();
                        // Loads the item's Quantidade through the transaction's manager; its
                        // PrimaryKey keys both the view row and the saved delivery item.
                        AtendimentoItemVO item = EntityUtils.FillEntity(atendimentoItem, em, ExpressionList.New(() => atendimentoItemVO.Quantidade));

                        // The remaining quantity is read after this delivery's items were removed
                        // above, so quantities delivered elsewhere are not added again.
                        EntregaAtendimentoItemControleVW atendimentoControle = new EntregaAtendimentoItemControleVW();
                        atendimentoControle.SetPrimaryKey(item.PrimaryKey);
                        atendimentoControle = EntityUtils.FillEntity(atendimentoControle, em, ExpressionList.New(() => atendimentoControle.QuantidadeRestante));

                        if (atendimentoControle.QuantidadeRestante > 0)
                        {
                            // Items with nothing left (remaining 0) are skipped; each other item
                            // gets a delivery item with its full remaining quantity.
                            EntregaBusiness.SalvarItemEntrega(em, atendimentoControle.QuantidadeRestante, item.PrimaryKey, this.PrimaryKey, PageUtils.GetUsuarioLogado(this.Page));
                        }
                    }

                    em.CommitTransaction();

                    // The grids reload only after a commit; on failure the catch rolls back and
                    // shows the error.
                    gridAtendimentoItens.Reload();
                    gridEntregaItens.Reload();
                }
                catch (Exception x)
                {
                    em.RollbackTransaction();
                    ControlUtils.ShowNotificationError(x);
                }
            }
        }

        private void btnRemove_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // Reads the selection of the delivery items grid, whose record id is the
                // EntregaItemVO key set in GridEntregaItensPrepareGrid.
                var itemSelected = gridEntregaItens.SelectionModel.ToList()[0] as Ext.Net.RowSelectionModel;

                if (itemSelected.SelectedIndex < 0)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                EntregaItemVO entregaItemVO = new EntregaItemVO();
                entregaItemVO.SetPrimaryKey(itemSelected.SelectedRecordID);
                // Only the linked service item id is loaded before the business layer removes the
                // row.
                entregaItemVO = EntityUtils.FillEntity(entregaItemVO, ExpressionList.New(() => entregaItemVO.AtendimentoItem.Id));

                EntregaBusiness.RemoveItemEntrega(entregaItemVO, PageUtils.GetUsuarioLogado(this.Page));

                gridAtendimentoItens.Reload();
                gridEntregaItens.Reload();
            }
            catch (Exception x)
            {
                ControlUtils.ShowNotificationError(x);
            }
        }

        private void btnRemoveAll_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // Removes every item of this delivery in one business call, outside any
                // transaction of this page.
                EntregaBusiness.RemoveAllItemEntrega(this.PrimaryKey, PageUtils.GetUsuarioLogado(this.Page));
                gridAtendimentoItens.Reload();
                gridEntregaItens.Reload();
            }
            catch (Exception x)
            {
                ControlUtils.ShowNotificationError(x);
            }
        }

        #endregion

        #region Confirmar Entrega

        private void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            PessoaEnderecoVO pessoaEnderecoVO = new PessoaEnderecoVO();
            ClienteVO clienteVO = new ClienteVO();
            // A client must be chosen before anything else is checked.
            ClienteVO cliente = txtCliente.GetEntity<ClienteVO>(ExpressionList.New(() => clienteVO.Pessoa.Id));

            if (cliente == null)
            {
                ControlUtils.ShowNotificationError("Cliente Inválido.");
                txtCliente.Focus();
                return;
            }

            // The registered-address check applies only to clients other than the general
            // consumer; the general consumer goes straight to ConfirmarEntrega.
            if (!cliente.Id.Equals(this.ConsumidorGeral.Id))
            {
                // The unmasked CEP is used, the same form that SaveNovoEndereco and
                // ConfirmarEntrega store.
                string entregaCep = txtEntregaCep.UnmaskedText;
                string entregaDescricao = txtEntregaEndereco.Text;
                string entregaNumero = txtEntregaNumero.Text;
                MunicipioVO entregaMunicipio = txtEntregaMunicipio.GetEntity<MunicipioVO>();

                if (entregaMunicipio == null)
                {
                    ControlUtils.ShowNotificationError("Município Inválido.");
                    txtEntregaMunicipio.Focus();
                    return;
                }

                // Looks for an address of this client with exactly the same CEP, street, number
                // and municipality; complement, neighbourhood and type are not compared. Any match
                // lets the confirmation go ahead.
                List<PessoaEnderecoVO> resultList = EntityUtils.GetAll<PessoaEnderecoVO>(pessoaEnderecoVO, ExpressionList.New(() => pessoaEnderecoVO.Id),
                                        DetachedCriteria.New(() => pessoaEnderecoVO.Pessoa.Id == cliente.Pessoa.Id, () => pessoaEnderecoVO.Cep == entregaCep,
                                        () => pessoaEnderecoVO.Descricao == entregaDescricao, () => pessoaEnderecoVO.Numero == entregaNumero,
                                        () => pessoaEnderecoVO.Municipio.Id == entregaMunicipio.Id)).ToList();


                if (resultList.Count == 0)
                {
                    // With no match the user is asked whether to register the address. The click
                    // returns now, and the answer arrives later through Confirmar_Click.
                    MessageUtils.ConfirmYesNoCancel("Atenção", "O endereço definido não está cadastrado para o cliente. Dejesa cadastrar o novo endereço?",
                                                    new System.Action<bool?>(this.Confirmar_Click), Ext.Net.MessageBox.Icon.QUESTION);

                    return;
                }
            }

            // No address is passed, so ConfirmarEntrega itself checks whether the stored-address
            // lookup still matches the fields.
            this.ConfirmarEntrega();
        }

        /// <summary>
        /// Exposed as a direct method so the browser's message box can call back with the answer.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento.Entrega")]
        public void Confirmar_Click(bool? value)
        {
            try
            {
                // A null answer ends the flow without saving. True first stores the typed address
                // and links it; false confirms with no address given, so ConfirmarEntrega compares
                // the lookup instead.
                if (value.HasValue == false)
                {
                    return;
                }

                PessoaEnderecoVO pessoaEndereco = null;
                if (value == true)
                {
                    pessoaEndereco = this.SaveNovoEndereco();
                }

                this.ConfirmarEntrega(pessoaEndereco);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Valida se o endereço de entrega foi previamente selecionado anteriormente
        /// </summary>
        /// <returns>Retorna o endereço que foi validado</returns>
        private PessoaEnderecoVO ValidarEndereco(PessoaEnderecoVO pessoaEndereco, EntregaVO entrega)
        {
            // Returns the address only if all links are loaded and every compared value equals
            // what the delivery holds; otherwise it returns null, so an edited address is not
            // linked. E.g. a stored number "120" against a delivery number "121" gives null.
            if (pessoaEndereco != null && pessoaEndereco.Bairro != null && pessoaEndereco.Municipio != null && pessoaEndereco.EnderecoTipo != null && pessoaEndereco.Pessoa != null)
            {
                if (pessoaEndereco.Cep == entrega.EnderecoCep && pessoaEndereco.Descricao == entrega.EnderecoDescricao &&
                    pessoaEndereco.Numero == entrega.EnderecoNumero && pessoaEndereco.Bairro.Id == entrega.EnderecoBairro.Id &&
                    pessoaEndereco.Municipio.Id == entrega.EnderecoMunicipio.Id && pessoaEndereco.EnderecoTipo.Id == entrega.EnderecoTipo.Id &&
                    pessoaEndereco.Pessoa.Id == entrega.Cliente.Pessoa.Id)
                {
                    return pessoaEndereco;
                }
            }

            return null;
        }

        /// <summary>
        /// Valida se o telefone de entrega foi previamente selecionado anteriormente
        /// </summary>
        /// <returns>Retorna o telefone que foi validado</returns>
        private PessoaFoneVO ValidarTelefone(PessoaFoneVO pessoaFone, EntregaVO entrega)
        {
            // Same rule for the phone: the number and the owner must both match, or the result is
            // null.
            if (pessoaFone != null && pessoaFone.Pessoa != null)
            {
                if (pessoaFone.Fone == entrega.TelefoneNumero && pessoaFone.Pessoa.Id == entrega.Cliente.Pessoa.Id)
                {
                    return pessoaFone;
                }
            }

            return null;
        }

        /// <summary>
        /// Confirma a entrega
        /// </summary>
        private void ConfirmarEntrega(PessoaEnderecoVO pessoaEndereco = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    /* Valida se existe os registros necessérios basiando na busca */
                    this.ValidarEntrega();
                    this.ValidarEntregaEndereco();
                    this.ValidarEntregaTelefone();

                    // Validation runs before the transaction opens; any failure is thrown into the
                    // catch below, which shows it.
                    em.BeginTransaction();

                    // The date comes from the field; the time of day and the scheduling stamp come
                    // from the server clock at confirmation.
                    this.Entrega.DataEntrega = txtDataEntrega.GetDateTime().ToDateTime();
                    this.Entrega.HoraEntrega = DateTime.Now.TimeOfDay;
                    this.Entrega.DataAgendado = DateTime.Now;
                    this.Entrega.UsuarioAgendado = PageUtils.GetUsuarioLogado(this.Page);

                    ClienteVO clienteVO = new ClienteVO();
                    // The client is reloaded through the transaction's manager with its person id
                    // and name.
                    ClienteVO cliente = txtCliente.GetEntity<ClienteVO>(em, () => clienteVO.Pessoa.Id, () => clienteVO.Pessoa.NomeRazao);

                    this.Entrega.Cliente = cliente;
                    // A blank recipient falls back to the client's name.
                    this.Entrega.Destinatario = StringUtils.IsEmpty(txtEntregaNome.Text) ? cliente.Pessoa.NomeRazao : txtEntregaNome.Text;
                    this.Entrega.EnderecoTipo = txtEntregaEnderecoTipo.GetEntity<PessoaEnderecoTipoVO>(em);
                    this.Entrega.EnderecoCep = txtEntregaCep.UnmaskedText;
                    this.Entrega.EnderecoDescricao = txtEntregaEndereco.Text;
                    this.Entrega.EnderecoNumero = txtEntregaNumero.Text;
                    this.Entrega.EnderecoComplemento = txtEntregaComplemento.Text;
                    this.Entrega.EnderecoBairro = txtEntregaBairro.GetEntity<BairroVO>(em);
                    this.Entrega.EnderecoMunicipio = txtEntregaMunicipio.GetEntity<MunicipioVO>(em);

                    // An address passed in comes from SaveNovoEndereco and is linked as it is.
                    // Otherwise the stored-address lookup is checked against the delivery fields
                    // just set.
                    if (pessoaEndereco == null)
                    {
                        PessoaEnderecoVO pessoaEnderecoVO = new PessoaEnderecoVO();
                        pessoaEndereco = this.ValidarEndereco(txtEndereco.GetEntity<PessoaEnderecoVO>(em, () => pessoaEnderecoVO.Cep, () => pessoaEnderecoVO.Descricao, 
                                                              () => pessoaEnderecoVO.Numero, () => pessoaEnderecoVO.Bairro.Id,
                                                              () => pessoaEnderecoVO.Municipio.Id, () => pessoaEnderecoVO.EnderecoTipo.Id,
                                                              () => pessoaEnderecoVO.Pessoa.Id), this.Entrega);
                    }

                    this.Entrega.PessoaEndereco = pessoaEndereco;
                    // Only digits are stored, e.g. "(12) 3456-7890" becomes "1234567890".
                    this.Entrega.TelefoneNumero = StringUtils.OnlyNumericChars(txtEntregaTelefone.UnmaskedText);
                    PessoaFoneVO pessoaFoneVO = new PessoaFoneVO();

                    // The lookup phone is linked only when its number equals those digits and it
                    // belongs to the client.
                    PessoaFoneVO pessoaFone = this.ValidarTelefone(txtTelefone.GetEntity<PessoaFoneVO>(em,
                                            () => pessoaFoneVO.Id, () => pessoaFoneVO.Fone, () => pessoaFoneVO.FoneTipo.Id, () => pessoaFoneVO.Pessoa.Id), this.Entrega);

                    // The new-phone box saves or reuses a phone for clients other than the general
                    // consumer, replacing the result above.
                    if (cbxNovoTelefone.Checked && !cliente.Id.Equals(this.ConsumidorGeral.Id))
                    {
                        pessoaFone = this.SaveNovoTelefone(em, cliente.Pessoa);
                    }

                    this.Entrega.Fone = pessoaFone;
                    this.Entrega.Estado = EntregaEstadoEnum.Agendado;
                    this.Entrega.Veiculo = txtVeiculo.GetEntity<VeiculoVO>(em);
                    this.Entrega.Entregador = txtEntregador.GetEntity<EntregadorVO>(em);

                    /* Preenche campo veiculo e entregador no atendimento */
                    EntregaVO entregaVO = new EntregaVO();
                    // Loads the service record's ids, plus its current vehicle and deliverer, into
                    // Entrega.Atendimento.
                    this.Entrega.Atendimento = EntityUtils.FillEntity(this.Entrega, em, ExpressionList.New(() => entregaVO.Atendimento.Id, () => entregaVO.Atendimento.Empresa.Id, 
                                                                                                     () => entregaVO.Atendimento.Veiculo.Id, () => entregaVO.Atendimento.Entregador.Id)).Atendimento;

                    // If either the vehicle or the deliverer of the service record is missing,
                    // both are replaced by the delivery's choices, and only those two columns are
                    // saved.
                    if (this.Entrega.Atendimento.Veiculo == null || this.Entrega.Atendimento.Entregador == null)
                    {
                        this.Entrega.Atendimento.Veiculo = this.Entrega.Veiculo;
                        this.Entrega.Atendimento.Entregador = this.Entrega.Entregador;
                        em.Save(this.Entrega.Atendimento, () => this.Entrega.Atendimento.Veiculo, () => this.Entrega.Atendimento.Entregador);
                    }

                    // Only the listed columns are written; the delivery's other columns keep their
                    // stored values.
                    em.Save(this.Entrega, () => this.Entrega.DataEntrega, () => this.Entrega.HoraEntrega, () => this.Entrega.Destinatario,
                                                               () => this.Entrega.PessoaEndereco, () => this.Entrega.EnderecoTipo, () => this.Entrega.EnderecoCep,
                                                               () => this.Entrega.EnderecoDescricao, () => this.Entrega.EnderecoNumero, () => this.Entrega.EnderecoComplemento,
                                                               () => this.Entrega.EnderecoBairro, () => this.Entrega.EnderecoMunicipio, () => this.Entrega.TelefoneNumero,
                                                               () => this.Entrega.TelefoneTipo, () => this.Entrega.Fone, () => this.Entrega.Estado, () => this.Entrega.Cliente,
                                                               () => this.Entrega.Veiculo, () => this.Entrega.Entregador, () => this.Entrega.DataAgendado, () => this.Entrega.UsuarioAgendado);

                    // Flushed before the success message and the follow-up screens are opened.
                    em.FlushTransaction();

                    ControlUtils.ShowMessageBox("Entrega confirmada com sucesso!");

                    // If a printout key was passed, the sale state decides the target: a
                    // concluded sale opens the sale printouts, and a sale with its invoice
                    // emitted (NF-e or NFC-e) opens the invoice screen. Any other state opens
                    // nothing.
                    if (Request.QueryString["ImpressaoPrimaryKey"] != null)
                    {
                        switch (VendaEstado)
                        {
                            case VendaEstadoEnum.Concluida:
                                Imprimir(Request.QueryString["ImpressaoPrimaryKey"]);
                                break;
                            case VendaEstadoEnum.EmitidaNFe:
                                this.NotaFiscal(Request.QueryString["ImpressaoPrimaryKey"]);
                                break;
                            case VendaEstadoEnum.EmitidaNFCe:
                                this.NotaFiscal(Request.QueryString["ImpressaoPrimaryKey"]);
                                break;
                        }
                    }
                    else
                    {
                        // Without a printout key, the sale of the same service record and company
                        // is found, and its printouts are opened with its key encrypted.
                        VendaVO vendaVO = new VendaVO();
                        VendaVO venda = EntityUtils.GetEntityByCriteria<VendaVO>(em, vendaVO, ExpressionList.New(() => vendaVO.Id, () => vendaVO.Empresa.Id),
                                                                         DetachedCriteria.New(() => vendaVO.Atendimento.Id == this.Entrega.Atendimento.Id,
                                                                                              () => vendaVO.Atendimento.Empresa.Id == this.Entrega.Atendimento.Empresa.Id));

                        Imprimir(EncryptUtils.Encrypt(venda.PrimaryKey));
                    }

                    // Finally closes the tab or window that hosts this page.
                    ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
                }
                catch (Exception x)
                {
                    // Any failure, validation included, lands here: rollback first, then the
                    // message.
                    em.RollbackTransaction();
                    ControlUtils.ShowNotificationError(x);
                }
            }
        }

        private PessoaEnderecoVO SaveNovoEndereco()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    // Runs in its own manager and transaction and commits before ConfirmarEntrega
                    // opens its own, so a later failure there does not undo this address.
                    em.BeginTransaction();

                    PessoaEnderecoVO pessoaEndereco = new PessoaEnderecoVO();

                    PessoaEnderecoTipoVO pessoaEnderecoTipoVO = new PessoaEnderecoTipoVO();

                    // A typed neighbourhood name without a chosen code is matched in upper case
                    // and created when absent, e.g. "centro" is looked up and saved as "CENTRO".
                    // Otherwise the entity chosen in the lookup is used.
                    if (!StringUtils.IsEmpty(txtEntregaBairroDescricao.Text) && StringUtils.IsEmpty(txtEntregaBairro.Text))
                    {
                        BairroVO bairroVO = new BairroVO();
                        BairroVO bairro = EntityUtils.GetEntityByCriteria<BairroVO>(em, bairroVO, ExpressionList.New(() => bairroVO.Id, () => bairroVO.Nome),
                                                                                       DetachedCriteria.New(() => bairroVO.Nome == txtEntregaBairroDescricao.Text.ToUpper()));

                        if (bairro == null)
                        {
                            bairro = new BairroVO();
                            bairro.Nome = txtEntregaBairroDescricao.Text.ToUpper();
                            em.Save(bairro);
                        }

                        pessoaEndereco.Bairro = bairro;
                    }
                    else
                    {
                        pessoaEndereco.Bairro = txtEntregaBairro.GetEntity<BairroVO>(em);
                    }

                    ClienteVO clienteVO = new ClienteVO();
                    ClienteVO cliente = txtCliente.GetEntity<ClienteVO>(em, () => clienteVO.Pessoa.Id);

                    // The address belongs to the selected client's person and copies the delivery
                    // fields as typed.
                    pessoaEndereco.Pessoa = cliente.Pessoa;
                    pessoaEndereco.Cep = txtEntregaCep.UnmaskedText;
                    pessoaEndereco.Descricao = txtEntregaEndereco.Text;
                    pessoaEndereco.Numero = txtEntregaNumero.Text;
                    pessoaEndereco.Complemento = txtEntregaComplemento.Text;
                    pessoaEndereco.Municipio = txtEntregaMunicipio.GetEntity<MunicipioVO>(em);
                    // Only the type's id is loaded; that is all the save needs.
                    pessoaEndereco.EnderecoTipo = txtEntregaEnderecoTipo.GetEntity<PessoaEnderecoTipoVO>(em, () => pessoaEnderecoTipoVO.Id);

                    em.Save(pessoaEndereco);

                    em.CommitTransaction();

                    // After the commit, the address lookup shows the new address.
                    txtEndereco.SearchEntityWithoutSearch<PessoaEnderecoVO>(pessoaEndereco);

                    return pessoaEndereco;
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        private PessoaFoneVO SaveNovoTelefone(IEntityManager em, PessoaVO pessoa)
        {
            PessoaFoneVO pessoaFoneVO = new PessoaFoneVO();
            PessoaFoneVO pessoaFone = new PessoaFoneVO();
            PessoaFoneTipoVO pessoaFoneTipoVO = new PessoaFoneTipoVO();
            // Symbols are stripped before matching and saving.
            string entregaTelefone = StringUtils.RemoveSimbols(txtEntregaTelefone.UnmaskedText);

            // An existing phone of this person with the same number is returned instead of saving
            // a second copy.
            PessoaFoneVO result = EntityUtils.GetEntityByCriteria<PessoaFoneVO>(em, pessoaFoneVO, ExpressionList.New(() => pessoaFoneVO.Id),
                                                        DetachedCriteria.New(() => pessoaFoneVO.Pessoa.Id == pessoa.Id, () => pessoaFoneVO.Fone == entregaTelefone));

            if (result != null)
            {
                return result;
            }

            pessoaFone.Pessoa = pessoa;
            pessoaFone.Fone = entregaTelefone;
            // A new phone gets the first phone type the query returns.
            pessoaFone.FoneTipo = em.GetAllList<PessoaFoneTipoVO>(pessoaFoneTipoVO, ExpressionList.New(() => pessoaFoneTipoVO.Id)).FirstOrDefault();

            // Saved through the caller's manager, so it commits or rolls back together with the
            // delivery.
            em.Save(pessoaFone);

            // Only a newly saved phone is placed in the phone lookup; an existing match has
            // already returned above.
            txtTelefone.SearchEntityWithoutSearch<PessoaFoneVO>(pessoaFone);

            return pessoaFone;
        }

        private void btnConfirmarQuantidade_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // Zero or negative quantities are refused: 0 and -2 fail, while 0.5 passes this
                // check.
                decimal quantidade = txtQuantidade.GetDecimalValue();

                if (quantidade <= 0)
                {
                    ControlUtils.ShowNotificationError("Quantidade Inválida.");
                    txtQuantidade.Focus();
                    return;
                }

                // Uses the selection left in the first grid when btnContextAdd_Click opened the
                // window.
                var itemSelected = gridAtendimentoItens.SelectionModel.ToList()[0] as Ext.Net.RowSelectionModel;

                string gridresult = itemSelected.SelectedRecordID;

                EntregaAtendimentoItemControleVW atendimentoControle = new EntregaAtendimentoItemControleVW();
                atendimentoControle.SetPrimaryKey(gridresult);
                atendimentoControle = EntityUtils.FillEntity(atendimentoControle, ExpressionList.New(() => atendimentoControle.QuantidadeRestante, 
                                                             () => atendimentoControle.AtendimentoItem.Id));

                // A quantity above the remaining one is refused, but an equal one is allowed: with
                // 5 remaining, 5 passes and 5.1 fails.
                if (quantidade > atendimentoControle.QuantidadeRestante)
                {
                    ControlUtils.ShowNotificationError("Quantidade maior do que a quantidade restante.");
                    txtQuantidade.Focus();
                    return;
                }

                // Unlike btnAdd_Click, this saves the typed quantity instead of the full
                // remainder.
                EntregaBusiness.SalvarItemEntrega(quantidade, gridresult, this.PrimaryKey, PageUtils.GetUsuarioLogado(this.Page));

                ControlUtils.ShowNotification("Novo Item Inserido.", Ext.Net.Icon.Accept, 3500);

                windowQuantidade.Hide();

                gridAtendimentoItens.Reload();
                gridEntregaItens.Reload();
            }
            catch (Exception x)
            {
                ControlUtils.ShowNotificationError(x);
            }
        }

        /// <summary>
        /// Verifica a Entrega estar apto para confirmação com base na data de entrega e na existência de itens
        /// </summary>
        private void ValidarEntrega()
        {
            // Today is allowed, any earlier day fails. Only the date part of now is compared, so a
            // field holding today at midnight still passes.
            DateTime dataEntrega = txtDataEntrega.GetDateTime().ToDateTime();

            if (dataEntrega < DateTime.Now.Date)
            {
                throw new Exception("Data de entrega anterior ao dia de hoje!");
            }

            // Counts the items of this delivery; at least one is required.
            if (EntregaBusiness.CountEntregaItens(this.Entrega) < 1)
            {
                throw new Exception("Não é possivel confirmar uma Entrega sem items!");
            }
        }

        #endregion

        private void LoadEntrega()
        {
            // Without a loaded delivery, an instance carrying only the key is built for the fill
            // below.
            if (this.Entrega == null)
            {
                this.Entrega = new EntregaVO();
                this.Entrega.SetPrimaryKey(this.PrimaryKey);
            }

            EntregaVO entregaVO = new EntregaVO();
            // One call loads every column the form shows, both the delivery's own copied address
            // and phone fields and the linked stored records.
            this.Entrega = EntityUtils.FillEntity(this.Entrega, ExpressionList.New(() => entregaVO.Atendimento.Cliente.Id, () => entregaVO.Atendimento.Cliente.Pessoa.NomeRazao,
                                                                                   () => entregaVO.DataEntrega, () => entregaVO.DataConcluido, () => entregaVO.DataSaidaEntrega,
                                                                                   () =>  entregaVO.DataCancelado, () => entregaVO.PessoaEndereco.Id, () => entregaVO.PessoaEndereco.Descricao,
                                                                                   () => entregaVO.PessoaEndereco.Numero, () => entregaVO.PessoaEndereco.Complemento, () => entregaVO.PessoaEndereco.Bairro.Nome,
                                                                                   () => entregaVO.PessoaEndereco.Cep, () => entregaVO.PessoaEndereco.Municipio.Nome, () => entregaVO.PessoaEndereco.Municipio.Sigla,
                                                                                   () => entregaVO.Fone.Id, () => entregaVO.Fone.Fone, () => entregaVO.Cliente.Pessoa.Id, () => entregaVO.Cliente.Pessoa.NomeRazao,
                                                                                   () => entregaVO.Veiculo.Id, () => entregaVO.Veiculo.Descricao, () => entregaVO.Veiculo.Marca, () => entregaVO.Veiculo.Modelo,
                                                                                   () => entregaVO.Veiculo.Cor, () => entregaVO.Veiculo.Placa, () => entregaVO.Entregador.Id, () => entregaVO.Entregador.PessoaFisica.Pessoa.NomeRazao,
                                                                                   () => entregaVO.Destinatario, () => entregaVO.EnderecoCep, () => entregaVO.EnderecoDescricao, () => entregaVO.EnderecoNumero,
                                                                                   () => entregaVO.EnderecoComplemento, () => entregaVO.EnderecoBairro.Nome, () => entregaVO.EnderecoMunicipio.Nome,
                                                                                   () => entregaVO.EnderecoMunicipio.Sigla, () => entregaVO.EnderecoTipo.Descricao, () => entregaVO.TelefoneNumero, () => entregaVO.TelefoneTipo.Id, () => entregaVO.TelefoneTipo.Descricao));

            txtCodigo.SetTextValue(this.Entrega.Id);
            txtCliente.SearchEntityWithoutSearch<ClienteVO>(this.Entrega.Cliente);
            // An unset delivery date is shown as now.
            txtDataEntrega.SetTextValue(this.Entrega.DataEntrega ?? DateTime.Now);
            txtDataConcluido.SetTextValue(this.Entrega.DataConcluido);
            txtDataSaida.SetTextValue(this.Entrega.DataSaidaEntrega);
            txtDataCancelado.SetTextValue(this.Entrega.DataCancelado);
            // The lookups get the linked stored records, while the text fields get the delivery's
            // own copies, which can differ from them.
            txtEndereco.SearchEntityWithoutSearch<PessoaEnderecoVO>(this.Entrega.PessoaEndereco);
            txtTelefone.SearchEntityWithoutSearch<PessoaFoneVO>(this.Entrega.Fone);
            txtVeiculo.SearchEntityWithoutSearch<VeiculoVO>(this.Entrega.Veiculo);
            txtEntregador.SearchEntityWithoutSearch<EntregadorVO>(this.Entrega.Entregador);
            txtEntregaNome.SetTextValue(this.Entrega.Destinatario);
            txtEntregaCep.SetTextValue(this.Entrega.EnderecoCep);
            txtEntregaEndereco.SetTextValue(this.Entrega.EnderecoDescricao);
            txtEntregaNumero.SetTextValue(this.Entrega.EnderecoNumero);
            txtEntregaComplemento.SetTextValue(this.Entrega.EnderecoComplemento);
            txtEntregaBairro.SearchEntityWithoutSearch<BairroVO>(this.Entrega.EnderecoBairro);
            txtEntregaMunicipio.SearchEntityWithoutSearch<MunicipioVO>(this.Entrega.EnderecoMunicipio);
            txtEntregaEnderecoTipo.SearchEntityWithoutSearch<PessoaEnderecoTipoVO>(this.Entrega.EnderecoTipo);
            txtEntregaTelefone.SetTextValue(this.Entrega.TelefoneNumero);
        }

        #region GridList

        private void GridAtendimentoItensPrepareGridFilters()
        {
            EntregaAtendimentoItemControleVW entityInstance = new EntregaAtendimentoItemControleVW();
            // Pre-filters are added only when a delivery key is present.
            if (!StringUtils.IsEmpty(this.PrimaryKey))
            {
                EntregaVO entregaVO = new EntregaVO();
                // Loads the delivery's service record and company ids to restrict the view.
                entregaVO = EntityUtils.GetEntityByCriteria<EntregaVO>(entregaVO, ExpressionList.New(() => entregaVO.Atendimento.Id, () => entregaVO.Atendimento.Empresa.Id), DetachedCriteria.NewFromKeys(entregaVO, this.PrimaryKey));
                // Lists only items of this service record and company that still have a remaining
                // quantity and are in state Valido.
                gridAtendimentoItens.AddPreFilter(() => entityInstance.AtendimentoItem.Atendimento.Id, entregaVO.Atendimento.Id);
                gridAtendimentoItens.AddPreFilter(() => entityInstance.AtendimentoItem.Atendimento.Empresa.Id, entregaVO.Atendimento.Empresa.Id);
                gridAtendimentoItens.AddPreFilter(() => entityInstance.QuantidadeRestante != 0);
                gridAtendimentoItens.AddPreFilter(() => entityInstance.AtendimentoItem.Estado == AtendimentoItemEstadoEnum.Valido);
            }
        }

        private void GridAtendimentoItensPrepareGrid(ConsultaEventArgs args)
        {
            EntregaAtendimentoItemControleVW entityInstance = new EntregaAtendimentoItemControleVW();
            // The view supplies the remaining quantity. btnAdd_Click and
            // btnConfirmarQuantidade_Click treat a selected record id as the view's primary key.
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            // Rows are ordered by service item id.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.AtendimentoItem.Id);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.AtendimentoItem.ProdutoEmbalagem.Id, new ColumnMetaData { Alignment = Ext.Net.Alignment.Right, Sortable = false, Header = "Embalagem", Width = 60, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.AtendimentoItem.ProdutoEmbalagem.Descricao, new ColumnMetaData { Sortable = false, Header = "Descrição", Width = 250 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.AtendimentoItem.Quantidade, new ColumnMetaData { Alignment = Ext.Net.Alignment.Right, Sortable = false, Header = "Qtd. Produto", Width = 90, Renderer = new DecimalFlexRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.QuantidadeRestante, new ColumnMetaData { Alignment = Ext.Net.Alignment.Right, Sortable = false, Header = "Qtd. Restante", Width = 90, Renderer = new DecimalFlexRenderer() });
        }

        private void GridEntregaItensPrepareGridFilters()
        {
            EntregaItemVO entityInstance = new EntregaItemVO();
            if (!StringUtils.IsEmpty(this.PrimaryKey))
            {
                EntregaVO entrega = new EntregaVO();
                // Restricts the second grid to this delivery's items.
                entrega = EntityUtils.GetEntityByCriteria<EntregaVO>(entrega, ExpressionList.New(() => entrega.Id), DetachedCriteria.NewFromKeys(entrega, this.PrimaryKey));
                gridEntregaItens.AddPreFilter(() => entityInstance.Entrega.Id, entrega.Id);

                // Reads as (OperacaoTipo == Detalhar) == false. Outside Detalhar only items with
                // Estado 0 are listed; Detalhar lists every state.
                if (this.OperacaoTipo == OperacaoTipoEnum.Detalhar == false)
                {
                    gridEntregaItens.AddPreFilter(() => entityInstance.Estado, 0);
                }
            }
        }

        private void GridEntregaItensPrepareGrid(ConsultaEventArgs args)
        {
            EntregaItemVO entityInstance = new EntregaItemVO();
            // Record ids in this grid are EntregaItemVO primary keys, which btnRemove_Click loads
            // by.
            args.GridPanel.SearchConfig.PrimaryKeyExpression = () => entityInstance.PrimaryKey;
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData { Alignment = Ext.Net.Alignment.Right, Sortable = false, Header = "Código", Width = 60 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.AtendimentoItem.ProdutoEmbalagem.Id, new ColumnMetaData { Alignment = Ext.Net.Alignment.Right, Sortable = false, Header = "Embalagem", Width = 60, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.AtendimentoItem.ProdutoEmbalagem.Descricao, new ColumnMetaData { Sortable = false, Header = "Descrição", Width = 250 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new ColumnMetaData { Sortable = false, Header = "Estado", Width = 60, Renderer = new EnumRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.AtendimentoItem.Quantidade, new ColumnMetaData { Alignment = Ext.Net.Alignment.Right, Sortable = false, Header = "Qtd. Produto", Width = 90, Renderer = new DecimalFlexRenderer() });
            // Qtd. Produto is the service item's quantity, and Qtd. Entrega is the part placed in
            // this delivery.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new ColumnMetaData { Alignment = Ext.Net.Alignment.Right, Sortable = false, Header = "Qtd. Entrega", Width = 90, Renderer = new DecimalFlexRenderer() });
        }
        #endregion

        /// <summary>
        /// Abre a página de Impressões do Atendimento.
        /// </summary>
        private void Imprimir(string vendaPrimaryKeyEncrypt)
        {
            try
            {
                string webPath = "~/Operacoes/Impressoes/Atendimento/FrmVendaImpressoes.aspx";

                QueryStringArray queryStringArray = QueryStringArray.New(
                                                                QueryString.New("VendaPrimaryKey", vendaPrimaryKeyEncrypt)
                                                               );
                // Opening from the page's frame needs a parent reference: "tab3" becomes
                // "parent.tab3", while "parent.tab3" stays as it is.
                string tabId = TabId.StartsWith("parent.") ? TabId : "parent." + TabId;

                WMImpressoes.AbrirPaginaImpressoes(this.Page, "Impressões de Venda", tabId, webPath, queryStringArray);
            }
            catch (Exception x)
            {
                // Errors are shown in a message box and not rethrown, so ConfirmarEntrega still
                // goes on to close its tab.
                ControlUtils.ShowMessageBox(x.Message);
            }
        }

        /// <summary>
        /// Abre a página da Nota Fiscal.
        /// </summary>
        private void NotaFiscal(string notaFiscalPropriaPrimaryKeyEncrypt)
        {
            // Opens the own-invoice screen in edit mode. The page is found in the repository by
            // its path; the key is passed on unchanged as PrimaryKey, OperacaoTipo is the
            // encrypted Editar value, and TabId and MenuId are passed through.
            PageVO page = Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao.aspx"];

            // Redireciona para a tela da nota fiscal
            ControlUtils.ShowTabCadOperacao(TabId, null, "Nota Fiscal Própria", this.Page, string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}&TabId={3}&MenuId={4}",
                                                page.Url, notaFiscalPropriaPrimaryKeyEncrypt,
                                                EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Editar)),
                                                TabId, MenuId), true);
        }
    }
}
