/*
 * Edits a legal-entity client record hosted by a WMCadastroOperacao master page, with tabs for the
 * company data and for its addresses, phones, e-mails, references, guarantors, partners, financial
 * data, assets, history and authorised persons. Page_Load wires the handlers into the master and
 * the child user controls. Master_OnFrmLoad binds the client fields and turns off automatic fill
 * and save. After that, Master_OnManualFillForm copies the entity into the controls,
 * Master_OnValidateFormFields can cancel a save, Master_OnManualSaveEntity copies the controls
 * back and saves, and Master_SaveEntityDependences saves the child grids against the client's
 * Pessoa. The Cliente and Pessoa fields cache the loaded records, so GetCliente and
 * GetFatherEntityCustom hit the database at most once per page instance.
 */
#region

using PelnoDex.Web.UI.Utils;
using System;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Data.Framework.SqlCommand;

#endregion

namespace PelnoDex.Web.Cadastros.Cliente
{
    #region

    using Arguments;
    using Business.Operacoes.Conversao;
    using Delegates;
    using Domain.Contracts;
    using Domain.Entities.Cadastro.Cliente;
    using Domain.Entities.Cadastro.Cliente.Views;
    using Domain.Entities.Cadastro.Pessoa;
    using Domain.Entities.Cadastro.Seguranca;
    using Gui.Enumeradores;
    using Gui.Master.Pages;
    using Gui.UserControls.Generic;
    using Gui.Web.Pages;
    using Business.Preferencias.Usuario.Cadastro.Cliente;
    using UI.Entity.Extensions;
    using global::Veltatec.Data;
    using global::Veltatec.Data.Framework;
    using global::Veltatec.Data.Framework.Criteria;
    using global::Veltatec.Data.Utils;
    using Ext.Net;
    using global::Veltatec.Domain.Contracts.Contracts;
    #endregion

    public partial class FrmCad_ClientePessoaJuridicaOperacao :WPGenerica
    {
        #region Properties

        /// <summary>
        /// Explicit cast of the base master, so the page throws InvalidCastException if it is ever
        /// hosted by another master type.
        /// </summary>
        public WMCadastroOperacao Master { get { return (WMCadastroOperacao)base.Master; } }
        /// <summary>
        /// Set to true in Page_Load; when true, Master_OnValidateFormFields cancels the save if the
        /// address control reports no default address.
        /// </summary>
        bool enderecoObrigatorio;
        /// <summary>
        /// Set to false in Page_Load, so the phone check in Master_OnValidateFormFields is computed
        /// but never blocks a save.
        /// </summary>
        bool telefoneObrigatorio;
        /// <summary>
        /// Cached client loaded by GetCliente; reused on later calls in the same page instance as
        /// long as IsLoaded is true.
        /// </summary>
        ClientePessoaJuridicaVO Cliente;
        /// <summary>
        /// Cached Pessoa, shared by every child grid through GetFatherEntityCustom; GetCliente also
        /// sets it to the loaded client's Pessoa.
        /// </summary>
        PessoaVO Pessoa;
        #endregion

        #region Events

        /// <summary>
        /// ASP.NET creates a new page object per request, so every handler and delegate below is
        /// wired again on each request, postbacks included.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Keeps an entity the master already holds; only a missing one is replaced by an empty
            // ClientePessoaJuridicaVO.
            Master.EntityInstance = Master.EntityInstance ?? new ClientePessoaJuridicaVO();
            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnSaveEntityDependences += Master_SaveEntityDependences;
            Master.OnManualFillForm += Master_OnManualFillForm;
            Master.OnManualSaveEntity += Master_OnManualSaveEntity;
            Master.OnValidateFormFields += Master_OnValidateFormFields;

            // A single delegate rather than an event, so this assignment replaces any loader set
            // before it.
            Master.GetCustomEntity = Master_GetCustomEntity;

            cadPessoaJuridica.Master = Master;
            // Lets the company-data control trigger lookups in the address, phone and e-mail
            // controls, for example after a person is found.
            cadPessoaJuridica.FillConsultaPessoaEndereco += cadPessoaEndereco.FillConsultaPessoaEndereco;
            cadPessoaJuridica.FillConsultaPessoaTelefone += cadPessoaFone.FillConsultaPessoaTelefone;
            cadPessoaJuridica.FillConsultaPessoaEmail += cadPessoaEmail.FillConsultaPessoaEmail;
            cadPessoaEndereco.Master = Master;
            // Each dependency grid resolves its parent through GetFatherEntityCustom, so all ten
            // grids share the same cached Pessoa instead of loading it separately.
            cadPessoaEndereco.entityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;
            cadPessoaFone.Master = Master;
            cadPessoaFone.entityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;
            cadPessoaReferencia.Master = Master;
            cadPessoaReferencia.entityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;
            cadPessoaAvalista.Master = Master;
            cadPessoaAvalista.entityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;
            cadPessoaSocio.Master = Master;
            cadPessoaSocio.entityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;
            cadPessoaEmail.Master = Master;
            cadPessoaEmail.entityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;
            cadPessoaBens.Master = Master;
            cadPessoaBens.entityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;
            cadPessoaHistorico.Master = Master;
            cadPessoaHistorico.entityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;
            cadPessoaFinanceiro.Master = Master;
            cadPessoaFinanceiro.entityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;
            cadPessoaAutorizada.Master = Master;
            cadPessoaAutorizada.entityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;
            
            cadPessoaJuridica.ControlePessoaEndereco = cadPessoaEndereco;
            cadPessoaJuridica.ControlePessoaFone = cadPessoaFone;
            Master.MainTabPanel = tabCliente;
            enderecoObrigatorio = true;
            telefoneObrigatorio = false;
        }

        /// <summary>
        /// Returns the cached Pessoa and queries it by primaryKey only when it is not loaded yet.
        /// Once GetCliente has filled Pessoa, the key argument is ignored and the client's Pessoa
        /// is returned.
        /// </summary>
        private IEntity GetFatherEntityCustom(string primaryKey)
        {
            Pessoa = Pessoa ?? new PessoaVO();

            if (!Pessoa.IsLoaded)
            {
                // Loads only the listed columns. This list is narrower than the Pessoa columns in
                // GetCliente, which also include IndicadorIe.
                Pessoa = Pessoa.GetEntityByCriteria(ExpressionList.New(
                    () => Pessoa.Id,
                    () => Pessoa.ApelidoFantasia,
                    () => Pessoa.CpfCnpj,
                    () => Pessoa.DataAlteracao,
                    () => Pessoa.DataInclusao,
                    () => Pessoa.IeProdutor,
                    () => Pessoa.NomeRazao,
                    () => Pessoa.RgIe,
                    () => Pessoa.IdEstrangeiro,
                    () => Pessoa.SituacaoReceita,
                    () => Pessoa.TipoPessoa),
                  
                    DetachedCriteria.NewFromKeys(Pessoa, primaryKey));
            }

            return Pessoa;
        }

        /// <summary>
        /// Opens a dedicated entity manager just for this load; the using block disposes it as soon
        /// as GetCliente returns.
        /// </summary>
        private PelnoDexEntity Master_GetCustomEntity(string primaryKey)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                return GetCliente(em, primaryKey);
        }

        /// <summary>
        /// Loads the client by primaryKey on first use and afterwards returns the cached instance,
        /// whatever key is passed.
        /// </summary>
        private PelnoDexEntity GetCliente(global::Veltatec.Data.Framework.Manager.IEntityManager em, string primaryKey)
        {
            Cliente = Cliente ?? new ClientePessoaJuridicaVO();

            if (!Cliente.IsLoaded)
            {
                // Paths such as Regiao.Id and Regiao.Descricao load only the id and description of
                // each related record, which is what the lookup fields display. The
                // PessoaJuridica.Pessoa paths load the company's person data in the same query.
                Cliente = Cliente.GetEntityByCriteria(em, ExpressionList.New(
                    () => Cliente.Id,
                    () => Cliente.Senha,
                    () => Cliente.DiaVencimento,
                    () => Cliente.DiasTolerancia,
                    () => Cliente.Inativo,
                    () => Cliente.Observacao,
                    () => Cliente.IsNaoEmitirNFePDV,
                    () => Cliente.IsNaoEmitirNFCePDV,
                    () => Cliente.IsEnvioAutomaticoEmail,
                    () => Cliente.IsRestrito,
                    () => Cliente.IsDescontoAutomaticoVenda,
                    () => Cliente.DescontoVendaPercentual,
                    () => Cliente.Regiao.Id,
                    () => Cliente.Regiao.Descricao,
                    () => Cliente.Rota.Id,
                    () => Cliente.Rota.Descricao,
                    () => Cliente.RotaSequencia.Id,
                    () => Cliente.RotaSequencia.Descricao,
                    () => Cliente.RotaSequenciaOrdem.Id,
                    () => Cliente.RotaSequenciaOrdem.Descricao,
                    () => Cliente.Segmento.Id,
                    () => Cliente.Segmento.Descricao,
                    () => Cliente.Tipo.Id,
                    () => Cliente.Tipo.Descricao,
                    () => Cliente.Conceito.Id,
                    () => Cliente.Conceito.Descricao,
                    () => Cliente.PessoaJuridica.Pessoa.Id,
                    () => Cliente.PessoaJuridica.Pessoa.ApelidoFantasia,
                    () => Cliente.PessoaJuridica.Pessoa.CpfCnpj,
                    () => Cliente.PessoaJuridica.Pessoa.DataAlteracao,
                    () => Cliente.PessoaJuridica.Pessoa.DataInclusao,
                    () => Cliente.PessoaJuridica.Pessoa.IeProdutor,
                    () => Cliente.PessoaJuridica.Pessoa.NomeRazao,
                    () => Cliente.PessoaJuridica.Pessoa.RgIe,
                    () => Cliente.PessoaJuridica.Pessoa.IdEstrangeiro,
                    () => Cliente.PessoaJuridica.Pessoa.SituacaoReceita,
                    () => Cliente.PessoaJuridica.Pessoa.TipoPessoa,
                    () => Cliente.PessoaJuridica.Pessoa.IndicadorIe,
                    () => Cliente.PessoaJuridica.InscricaoMunicipal,
                    () => Cliente.PessoaJuridica.Suframa,
                    () => Cliente.PessoaJuridica.DataFundacao,
                    () => Cliente.PessoaJuridica.SituacaoReceita,
                    () => Cliente.PessoaJuridica.CnaePrincipal),

                    DetachedCriteria.NewFromKeys(Cliente, primaryKey));

                // Shares the loaded Pessoa with GetFatherEntityCustom, so the child grids do not
                // query it again.
                Pessoa = Cliente.PessoaJuridica.Pessoa;
            }

            return Cliente;
        }

        /// <summary>
        /// Binds the client fields to entity properties. On the first GET of an insert, it also
        /// preselects default lookup values.
        /// </summary>
        void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // These three flags hand both directions of data transfer to the manual handlers
            // registered in Page_Load.
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;

            // A throwaway local that shadows the Cliente field; the lambdas below only use it to
            // name properties for SetDataColumn.
            var Cliente = new ClientePessoaJuridicaVO();

            cadPessoaJuridica.OnLoad(this, args);
            cadPessoaJuridica.txtCodigo.SetDataColumn(() => Cliente.Id);

            txtRegiao.SetDataColumn(() => Cliente.Regiao);
            txtRegiao.DefaultTextControl = txtRegiaoDescricao;
            txtRegiao.ConsultaUrl = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteRegiao.aspx";
            // The trigger click and special-key handlers open the lookup page set in ConsultaUrl
            // for this field.
            txtRegiao.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtRegiao.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
           
            txtRota.SetDataColumn(() => Cliente.Rota);
            txtRota.DefaultTextControl = txtRotaNome;
            txtRota.ConsultaUrl = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteRota.aspx";
            txtRota.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtRota.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
          
            txtConceito.SetDataColumn(() => Cliente.Conceito);
            txtConceito.DefaultTextControl = txtConceitoDescricao;
            txtConceito.ConsultaUrl = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteConceito.aspx";
            txtConceito.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtConceito.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            
            txtSegmento.SetDataColumn(() => Cliente.Segmento);
            txtSegmento.DefaultTextControl = txtSegmentoDescricao;
            txtSegmento.ConsultaUrl = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteSegmento.aspx";
            txtSegmento.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtSegmento.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
          
            txtTipo.SetDataColumn(() => Cliente.Tipo);
            txtTipo.DefaultTextControl = txtTipoDescricao;
            txtTipo.ConsultaUrl = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteTipo.aspx";
            txtTipo.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtTipo.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // Only the Tipo lookup keeps focus on its own field after the lookup window closes.
            txtTipo.WinConsultaBeforeShow += (e) => e.IsMoveNextFocusOnCloseWindow = false;

            txtSenha.SetDataColumn(() => Cliente.Senha);
            txtDiaVencimento.SetDataColumn(() => Cliente.DiaVencimento);
            txtDiasTolerancia.SetDataColumn(() => Cliente.DiasTolerancia);
           
            txtDescontoVendaPercentual.SetDataColumn(() => Cliente.DescontoVendaPercentual);
            chkIsNaoEmitirNFePDV.SetDataColumn(() => Cliente.IsNaoEmitirNFePDV);
            chkIsNaoEmitirNFCePDV.SetDataColumn(() => Cliente.IsNaoEmitirNFCePDV);
            chkEnvioAutomaticoEmail.SetDataColumn(() => Cliente.IsEnvioAutomaticoEmail);
            chkIsDescontoAutomaticoVenda.SetDataColumn(() => Cliente.IsDescontoAutomaticoVenda);
            chkInativo.SetDataColumn(() => Cliente.Inativo);
            chkIsRestrito.SetDataColumn(() => Cliente.IsRestrito);
            txtObservacao.SetDataColumn(() => Cliente.Observacao);

            // Defaults are applied once, on the initial GET of an insert. Postbacks and edits keep
            // whatever the controls or the loaded entity hold.
            if (!IsPostBack)
            {
                if (args.Operation == OperacaoTipoEnum.Incluir)
                {
                    UsuarioVO usuario = PelnoDex.Web.UI.Utils.PageUtils.GetUsuarioLogado(this.Page);
                    // Uses the logged user's preferred region for the logged company. Without one,
                    // it falls back to the region with the lowest Id.
                    ClienteRegiaoVO regiao = PreferenciaUsuarioClienteBusiness.GetUsuarioRegiao(PageUtils.GetEmpresaLogada(Page), usuario);
                    if (regiao == null)
                    {
                        var obj = new ClienteRegiaoVO();
                        // GetAll is limited to one row ordered by Id, so FirstOrDefault yields the
                        // lowest-Id region, or null when the table is empty.
                        txtRegiao.SearchEntity(obj.GetAll(ExpressionList.New(() => obj.Id,() => obj.Descricao),
                            OrderBy.NewArray(() => obj.Id), 1).FirstOrDefault());
                    }
                    else
                    {
                        txtRegiao.SearchEntity(regiao);
                    }
                    // Same preference-then-lowest-Id fallback as the region, this time for the
                    // route.
                    ClienteRotaVO rota = PreferenciaUsuarioClienteBusiness.GetUsuarioRota(PageUtils.GetEmpresaLogada(Page), usuario);
                    if (rota == null)
                    {
                        var obj = new ClienteRotaVO();
                        txtRota.SearchEntity(obj.GetAll(ExpressionList.New(() => obj.Id, () => obj.Descricao),
                            OrderBy.NewArray(() => obj.Id), 1).FirstOrDefault());
                    }
                    else
                    {
                        txtRota.SearchEntity(rota);
                    }

                    // Conceito, segmento and tipo have no user preference, so they always default
                    // to the record with the lowest Id.
                    var objConceito = new ClienteConceitoVO();
                    txtConceito.SearchEntity(objConceito.GetAll(ExpressionList.New(() => objConceito.Id, () => objConceito.Descricao),
                        OrderBy.NewArray(() => objConceito.Id), 1).FirstOrDefault());                                     
                   
                    var objSegmento = new ClienteSegmentoVO();
                    txtSegmento.SearchEntity(objSegmento.GetAll(ExpressionList.New(() => objSegmento.Id, () => objSegmento.Descricao),
                        OrderBy.NewArray(() => objSegmento.Id), 1).FirstOrDefault());
                    
                    var objTipo = new ClienteTipoVO();
                    txtTipo.SearchEntity(objTipo.GetAll(ExpressionList.New(() => objTipo.Id, () => objTipo.Descricao),
                        OrderBy.NewArray(() => objTipo.Id), 1).FirstOrDefault());                    
                }
            }
        }

        /// <summary>
        /// Fills the controls from the loaded client. Child grids are keyed by the Pessoa's primary
        /// key, while the company control receives the client's own Id.
        /// </summary>
        void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            ClientePessoaJuridicaVO entity = (ClientePessoaJuridicaVO)args.EntityInstance;

            // The address and phone controls take the key directly; the other controls take it
            // through their entityDependenciesGrid.
            cadPessoaEndereco.FatherEntityKeyValuesSerialized = entity.PessoaJuridica.Pessoa.PrimaryKey;
            cadPessoaFone.FatherEntityKeyValuesSerialized = entity.PessoaJuridica.Pessoa.PrimaryKey;
            cadPessoaReferencia.entityDependenciesGrid.FatherEntityKeyValuesSerialized = entity.PessoaJuridica.Pessoa.PrimaryKey;
            cadPessoaAvalista.entityDependenciesGrid.FatherEntityKeyValuesSerialized = entity.PessoaJuridica.Pessoa.PrimaryKey;
            cadPessoaSocio.entityDependenciesGrid.FatherEntityKeyValuesSerialized = entity.PessoaJuridica.Pessoa.PrimaryKey;
            cadPessoaEmail.entityDependenciesGrid.FatherEntityKeyValuesSerialized = entity.PessoaJuridica.Pessoa.PrimaryKey;
            cadPessoaBens.entityDependenciesGrid.FatherEntityKeyValuesSerialized = entity.PessoaJuridica.Pessoa.PrimaryKey;
            cadPessoaHistorico.entityDependenciesGrid.FatherEntityKeyValuesSerialized = entity.PessoaJuridica.Pessoa.PrimaryKey;
            cadPessoaFinanceiro.entityDependenciesGrid.FatherEntityKeyValuesSerialized = entity.PessoaJuridica.Pessoa.PrimaryKey;
            cadPessoaAutorizada.entityDependenciesGrid.FatherEntityKeyValuesSerialized = entity.PessoaJuridica.Pessoa.PrimaryKey;
            cadPessoaJuridica.FatherEntityId = entity.Id;

            // The company control fills its own fields from PessoaJuridica before the client-level
            // fields are set.
            cadPessoaJuridica.FillForm(entity.PessoaJuridica);
            entity.SetTextValue(cadPessoaJuridica.txtCodigo);
          
            // Each related record writes its value into its lookup field; the description boxes
            // are linked through DefaultTextControl set in Master_OnFrmLoad.
            entity.Regiao.SetTextValue(txtRegiao);
            entity.Rota.SetTextValue(txtRota);
            entity.Conceito.SetTextValue(txtConceito);
            entity.Segmento.SetTextValue(txtSegmento);
            entity.Tipo.SetTextValue(txtTipo);
           
            entity.SetTextValue(txtSenha);
            entity.SetTextValue(txtDiaVencimento);
            entity.SetTextValue(txtDiasTolerancia);            
          
            entity.SetTextValue(txtDescontoVendaPercentual);           
            entity.SetCheckValue(chkIsNaoEmitirNFePDV);
            entity.SetCheckValue(chkIsNaoEmitirNFCePDV);
            entity.SetCheckValue(chkEnvioAutomaticoEmail);
            entity.SetCheckValue(chkIsDescontoAutomaticoVenda);
            entity.SetCheckValue(chkInativo);
            entity.SetCheckValue(chkIsRestrito);
            entity.SetTextValue(txtObservacao);
        }

        /// <summary>
        /// Copies the controls into the client, saves it, then records the person edit for
        /// conversion. A failed conversion log only shows a message and does not undo the save.
        /// </summary>
        void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            ClientePessoaJuridicaVO entity = (ClientePessoaJuridicaVO)args.EntityInstance;

            // On insert, a fresh PessoaJuridica with a fresh Pessoa replaces whatever the entity
            // held, so FillEntity fills new records rather than existing ones.
            if (args.Operation.Equals(global::Veltatec.Data.Framework.Enum.Operation.Insert))
                entity.PessoaJuridica = new PessoaJuridicaVO { Pessoa = new PessoaVO() };

            // The instance returned by FillEntity replaces the reference, so the client points at
            // whatever the company control built or updated.
            entity.PessoaJuridica = cadPessoaJuridica.FillEntity(args.EntityManager, entity.PessoaJuridica, args.Operation);
           
            entity.SetEntityValue(txtRegiao);
            entity.SetEntityValue(txtRota);          
            entity.SetEntityValue(txtConceito);
            entity.SetEntityValue(txtSegmento);
            entity.SetEntityValue(txtTipo);
           
            entity.SetEntityValue(txtSenha);
            entity.SetEntityValue(txtDiaVencimento);
            entity.SetEntityValue(txtDiasTolerancia);
            
            entity.SetEntityValue(txtDescontoVendaPercentual);
          
            entity.SetEntityValue(chkIsNaoEmitirNFePDV);
            entity.SetEntityValue(chkIsNaoEmitirNFCePDV);
            entity.SetEntityValue(chkEnvioAutomaticoEmail);
            entity.SetEntityValue(chkIsDescontoAutomaticoVenda);
            entity.SetEntityValue(chkInativo);
            entity.SetEntityValue(chkIsRestrito);
            entity.SetEntityValue(txtObservacao);

            // IsOperationOk is set right after Save; the conversion call below cannot change it.
            args.EntityManager.Save(entity);
            args.IsOperationOk = true;

            // Runs on the same entity manager as the save, with the logged user passed in.
            if (!ConversaoBusiness.PessoaEditada(args.EntityManager, entity.PessoaJuridica.Pessoa, PelnoDex.Web.UI.Utils.PageUtils.GetUsuarioLogado(this.Page)))
            {
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox("Log de conversão não atualizado!", null);
            }
        }
        /// <summary>
        /// Validates in order: company data, then due day, then default address, then default
        /// phone. The first failure stops the checks.
        /// </summary>
        void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            SpecificValidationEventArgs eventArgsSpecific = new SpecificValidationEventArgs();
            eventArgsSpecific.TabPanel = tabCliente;
            // The company control validates first; on failure, the first tab is activated and the
            // save is cancelled.
            if (!cadPessoaJuridica.ValidateForm(eventArgsSpecific))
            {
                eventArgsSpecific.TabPanel.ActiveTabIndex = 0;
                args.IsCanceled = true;
                return;
            }

            // Accepts 0 through 28 inclusive; for example, 28 passes and 29 fails.
            int diaVencimento = txtDiaVencimento.GetIntegerValue();
            if (diaVencimento < 0 || diaVencimento > 28)
            {
                eventArgsSpecific.TabPanel.ActiveTabIndex = 1;
                txtDiaVencimento.Focus();
                // Unlike the other checks, this one throws instead of setting IsCanceled, so the
                // master's caller decides how the error is shown.
                throw new Exception("O dia de vencimento deve estar entre 0 e 28.");
            }           

            // Always computed, but acted on only when enderecoObrigatorio is true.
            Web.Gui.UserControls.Cadastros.Pessoa.HasPadraoResult resultEndereco = cadPessoaEndereco.HasEnderecoPadrao();
            if (enderecoObrigatorio)
            {
                if (resultEndereco.Success == false)
                {
                    Web.UI.Validation.ValidationNotification notification = new Web.UI.Validation.ValidationNotification();
                    notification.Message = resultEndereco.Message;
                    notification.ShowMassage = true;
                    // Negative bottom offset for the notification placement.
                    notification.Bottom = -60;
                    PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowNotificationError(notification);
                    // Switches to the tab the result reports, so the user lands on the missing
                    // data.
                    tabCliente.ActiveTabIndex = resultEndereco.TabIndex;
                    Master.MainTabPanel = tabCliente;
                    args.IsCanceled = true;
                    return;
                }
            }
            // With telefoneObrigatorio set to false in Page_Load, this result never cancels the
            // save.
            Gui.UserControls.Cadastros.Pessoa.HasPadraoResult resultTelefone = cadPessoaFone.HasFonePadrao();
            if (telefoneObrigatorio)
            {
                if (resultTelefone.Success == false)
                {
                    Web.UI.Validation.ValidationNotification notification = new Web.UI.Validation.ValidationNotification();
                    notification.Message = resultTelefone.Message;
                    notification.ShowMassage = true;
                    notification.Bottom = -60;
                    PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowNotificationError(notification);
                    tabCliente.ActiveTabIndex = resultTelefone.TabIndex;
                    Master.MainTabPanel = tabCliente;
                    args.IsCanceled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Saves every child grid against the client's Pessoa rather than the client itself, all
        /// through the master's entity manager. IsOperationOk is set to true after the calls
        /// return.
        /// </summary>
        void Master_SaveEntityDependences(EntityDependencesEventArgs args)
        {
            ClientePessoaJuridicaVO cliente = (ClientePessoaJuridicaVO)args.FatherEntity;

            // Taken from the father entity passed in, which Master_OnManualSaveEntity has already
            // filled, including on insert.
            PessoaVO pessoa = cliente.PessoaJuridica.Pessoa;
            cadPessoaEndereco.SaveEntity(args.EntityManager, pessoa, false);
            cadPessoaFone.SaveEntity(args.EntityManager, pessoa, false);
            cadPessoaEmail.SaveEntity(args.EntityManager, pessoa, false);
            cadPessoaReferencia.SaveEntity(args.EntityManager, pessoa, false);
            cadPessoaAvalista.SaveEntity(args.EntityManager, pessoa, false);
            cadPessoaSocio.SaveEntity(args.EntityManager, pessoa, false);
            cadPessoaFinanceiro.SaveEntity(args.EntityManager, pessoa, false);
            cadPessoaBens.SaveEntity(args.EntityManager, pessoa, false);
            cadPessoaHistorico.SaveEntity(args.EntityManager, pessoa, false);
            cadPessoaAutorizada.SaveEntity(args.EntityManager, pessoa, false);
            args.IsOperationOk = true;
        }        

        #endregion
    }
}
