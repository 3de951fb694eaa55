/*
 * Runs the edit page for a client who is a natural person, on top of a master page that raises
 * events for each step of the operation. Page_Load creates the entity if needed, hooks the
 * master's events and links eleven child user controls for addresses, phones, e-mails and other
 * person data to the master. Master_OnFrmLoad turns off automatic fill and save and binds each
 * field to a client property; the manual fill and save handlers then copy data between the client
 * and the controls. Master_SaveEntityDependences saves each child control's rows against the
 * person. The Cliente and Pessoa fields cache loaded entities for the request, and GetCliente sets
 * Pessoa so the dependency grids reuse it in GetFatherEntityCustom.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Operacoes.Conversao;
using PelnoDex.Business.Preferencias.Usuario.Cadastro.Cliente;
using PelnoDex.Business.Services.Pessoa.Results;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa;
using PelnoDex.Web.Gui.UserControls.Generic;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Delegates.Args;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace PelnoDex.Web.Cadastros.Cliente
{
    public partial class FrmCad_ClientePessoaFisicaOperacao : WPGenerica
    {
        /// <summary>
        /// When true, Master_OnValidateFormFields cancels the save unless the address control
        /// reports a default address. Page_Load resets it on every request.
        /// </summary>
        bool enderecoObrigatorio;
        /// <summary>
        /// Set to false in Page_Load, so the default-phone check in Master_OnValidateFormFields
        /// does not cancel the save while it stays false.
        /// </summary>
        bool telefoneObrigatorio;
        /// <summary>
        /// Client loaded once by GetCliente and reused for the rest of the request, since a new
        /// page instance is created for each request.
        /// </summary>
        ClientePessoaFisicaVO Cliente;
        /// <summary>
        /// Person of the client, set by GetCliente or loaded by GetFatherEntityCustom, and shared
        /// by every dependency grid as their parent entity.
        /// </summary>
        PessoaVO Pessoa;

        /// <summary>
        /// Casts Page.Master, so this page must run under WMCadastroOperacao; any other master
        /// makes the cast throw InvalidCastException.
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao Master { get { return (PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao)Page.Master; } }

        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base load runs first, before the master events and child controls are wired
            // below.
            base.Page_Load(sender, e);

            // deve ser criado antes dos eventos para que seja possível manipulá-lo nos eventos
            this.Master.EntityInstance = this.Master.EntityInstance ?? new ClientePessoaFisicaVO();

            // eventos
            Master.OnFrmLoad += Master_OnFrmLoad;
            // Handlers are not kept between requests, so every master event and child callback
            // below has to be subscribed again on each load.
            Master.OnSaveEntityDependences += Master_SaveEntityDependences;
            Master.OnManualFillForm += Master_OnManualFillForm;
            Master.OnManualSaveEntity += Master_OnManualSaveEntity;
            Master.OnValidateFormFields += Master_OnValidateFormFields;
            // Assigned with = rather than +=, so this page supplies the only entity loader the
            // master calls.
            Master.GetCustomEntity = Master_GetCustomEntity;
            cadPessoaFisica.Master = Master;
            // When cadPessoaFisica raises these lookups with the results for a person, it passes
            // the address, phone and e-mail lists straight to the matching child controls.
            cadPessoaFisica.FillConsultaPessoaEndereco += new Action<List<PessoaEnderecoResult>>(cadPessoaEndereco.FillConsultaPessoaEndereco);
            cadPessoaFisica.FillConsultaPessoaTelefone += new Action<List<PessoaTelefoneResult>>(cadPessoaFone.FillConsultaPessoaTelefone);
            cadPessoaFisica.FillConsultaPessoaEmail += new Action<List<PessoaEmailResult>>(cadPessoaEmail.FillConsultaPessoaEmail);
            // cadPessoaFisica asks this handler whether a client already exists for a chosen
            // person.
            cadPessoaFisica.FatherEntityAlreadyExists += cadPessoaFisica_FatherEntityAlreadyExists;
            cadPessoaEndereco.Master = Master;
            // Each dependency grid resolves its parent through GetFatherEntityCustom, so all
            // eleven grids share the single cached Pessoa rather than loading their own.
            cadPessoaEndereco.entityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;
            cadPessoaFone.Master = Master;
            cadPessoaFone.entityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;
            cadPessoaDependente.Master = Master;
            cadPessoaDependente.entityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;
            cadPessoaReferencia.Master = Master;
            cadPessoaReferencia.entityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;
            cadPessoaAvalista.Master = Master;
            cadPessoaAvalista.entityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;
            cadPessoaEmail.Master = Master;
            cadPessoaEmail.entityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;
            cadPessoaBens.Master = Master;
            cadPessoaBens.entityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;
            cadPessoaHistorico.Master = Master;
            cadPessoaHistorico.entityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;
            cadPessoaFinanceiro.Master = Master;
            cadPessoaFinanceiro.entityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;
            cadPessoaTrabalhoLocal.Master = Master;
            // This control exposes its grid through the capitalised EntityDependenciesGrid member,
            // unlike the others.
            cadPessoaTrabalhoLocal.EntityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;
            cadPessoaAutorizada.Master = Master;
            cadPessoaAutorizada.entityDependenciesGrid.EntityGridUnpersistent.GetFatherEntityCustom += GetFatherEntityCustom;

            // Gives the person control direct access to the address and phone controls in addition
            // to the lookup events wired above.
            cadPessoaFisica.ControlePessoaEndereco = cadPessoaEndereco;
            cadPessoaFisica.ControlePessoaFone = cadPessoaFone;

            Master.MainTabPanel = this.tabCliente;

            // These flags are plain fields, so they are set again on each request rather than kept
            // from an earlier postback.
            enderecoObrigatorio = true;
            telefoneObrigatorio = false;
        }

        /// <summary>
        /// Selects only the Id of any ClienteVO whose Pessoa.Id equals the given person's Id and
        /// returns true when a row comes back. A null result means no client uses that person yet.
        /// </summary>
        private bool cadPessoaFisica_FatherEntityAlreadyExists(PessoaVO pessoa)
        {
            var cliente = new ClienteVO();
            // The new ClienteVO is only a template for the lambdas; the variable is then replaced
            // by the query result.
            cliente = cliente.GetEntityByCriteria(ExpressionList.New(() => cliente.Id), DetachedCriteria.New(() => cliente.Pessoa.Id == pessoa.Id));
            return cliente != null;
        }

        /// <summary>
        /// Loads the person once per request using the key text from the grid. When Pessoa is
        /// already loaded, for example by GetCliente, it is returned as is and primaryKey is not
        /// used, so every grid gets the same instance.
        /// </summary>
        private IEntity GetFatherEntityCustom(string primaryKey)
        {
            this.Pessoa = this.Pessoa ?? new PessoaVO();
            if (!this.Pessoa.IsLoaded)
            {
                // Only the listed columns are requested, and DetachedCriteria.NewFromKeys builds
                // the filter from the serialized key.
                this.Pessoa = this.Pessoa.GetEntityByCriteria(ExpressionList.New(new System.Linq.Expressions.Expression<Func<object>>[] {
                    () => this.Pessoa.Id,
                    () => this.Pessoa.ApelidoFantasia,
                    () => this.Pessoa.CpfCnpj,
                    () => this.Pessoa.DataAlteracao,
                    () => this.Pessoa.DataInclusao,
                    () => this.Pessoa.IeProdutor,
                    () => this.Pessoa.IdEstrangeiro,
                    () => this.Pessoa.NomeRazao,
                    () => this.Pessoa.RgIe,
                    () => this.Pessoa.SituacaoReceita,
                    () => this.Pessoa.TipoPessoa
                }), DetachedCriteria.NewFromKeys(this.Pessoa, primaryKey));
            }

            // This returns the cached instance, so changes a grid makes to it are visible to the
            // other grids.
            return this.Pessoa;
        }

        /// <summary>
        /// Used by the master to load the client for edit. It opens its own entity manager, and the
        /// using block disposes it as soon as GetCliente returns.
        /// </summary>
        private PelnoDexEntity Master_GetCustomEntity(string primaryKey)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // GetCliente fills the Cliente and Pessoa caches as a side effect, so later grid
                // calls in the same request skip their own query.
                return GetCliente(em, primaryKey);
            }
        }

        /// <summary>
        /// Loads the client once and caches it in Cliente. A second call in the same request
        /// returns the cached entity without querying, whatever key it is given.
        /// </summary>
        private PelnoDexEntity GetCliente(IEntityManager em, string primaryKey)
        {
            // A blank instance is created first so the expression lambdas below have an object to
            // name properties on and IsLoaded can be tested.
            this.Cliente = this.Cliente ?? new ClientePessoaFisicaVO();

            if (!this.Cliente.IsLoaded)
            {
                // Only the listed columns are requested. Each reference brings its Id with its
                // Descricao or Nome, which the search fields show, and the nested Pessoa columns
                // feed cadPessoaFisica.FillForm. A field added to the form needs its column added
                // here too.
                this.Cliente = this.Cliente.GetEntityByCriteria(em, ExpressionList.New(new System.Linq.Expressions.Expression<Func<object>>[] {
                    () => this.Cliente.Id,
                    () => this.Cliente.Senha,
                    () => this.Cliente.DiaVencimento,
                    () => this.Cliente.DiasTolerancia,
                    () => this.Cliente.Inativo,
                    () => this.Cliente.Observacao,
                    () => this.Cliente.IsNaoEmitirNFePDV,
                    () => this.Cliente.IsNaoEmitirNFCePDV,
                    () => this.Cliente.IsEnvioAutomaticoEmail,
                    () => this.Cliente.IsRestrito,
                    () => this.Cliente.IsDescontoAutomaticoVenda,
                    () => this.Cliente.DescontoVendaPercentual,

                    () => this.Cliente.Regiao.Id,
                    () => this.Cliente.Regiao.Descricao,

                    () => this.Cliente.Rota.Id,
                    () => this.Cliente.Rota.Descricao,

                    () => this.Cliente.RotaSequencia.Id,
                    () => this.Cliente.RotaSequencia.Descricao,

                    () => this.Cliente.RotaSequenciaOrdem.Id,
                    () => this.Cliente.RotaSequenciaOrdem.Descricao,

                    () => this.Cliente.Segmento.Id,
                    () => this.Cliente.Segmento.Descricao,

                    () => this.Cliente.Tipo.Id,
                    () => this.Cliente.Tipo.Descricao,

                    () => this.Cliente.Conceito.Id,
                    () => this.Cliente.Conceito.Descricao,

                    () => this.Cliente.PessoaFisica.Pessoa.Id,
                    () => this.Cliente.PessoaFisica.Pessoa.ApelidoFantasia,
                    () => this.Cliente.PessoaFisica.Pessoa.CpfCnpj,
                    () => this.Cliente.PessoaFisica.Pessoa.DataAlteracao,
                    () => this.Cliente.PessoaFisica.Pessoa.DataInclusao,
                    () => this.Cliente.PessoaFisica.Pessoa.IeProdutor,
                    () => this.Cliente.PessoaFisica.Pessoa.NomeRazao,
                    () => this.Cliente.PessoaFisica.Pessoa.RgIe,
                    () => this.Cliente.PessoaFisica.Pessoa.IdEstrangeiro,
                    () => this.Cliente.PessoaFisica.Pessoa.SituacaoReceita,
                    () => this.Cliente.PessoaFisica.Pessoa.TipoPessoa,
                    () => this.Cliente.PessoaFisica.Pessoa.IndicadorIe,
                    () => this.Cliente.PessoaFisica.Conjuge.Pessoa.Id,
                    () => this.Cliente.PessoaFisica.Conjuge.Pessoa.NomeRazao,
                    () => this.Cliente.PessoaFisica.ConjugeNome,
                    () => this.Cliente.PessoaFisica.EstadoCivil.Id,
                    () => this.Cliente.PessoaFisica.EstadoCivil.Descricao,
                    () => this.Cliente.PessoaFisica.FiliacaoMae.Pessoa.Id,
                    () => this.Cliente.PessoaFisica.FiliacaoMae.Pessoa.NomeRazao,
                    () => this.Cliente.PessoaFisica.FiliacaoMaeNome,
                    () => this.Cliente.PessoaFisica.FiliacaoPai.Pessoa.Id,
                    () => this.Cliente.PessoaFisica.FiliacaoPai.Pessoa.NomeRazao,
                    () => this.Cliente.PessoaFisica.FiliacaoPaiNome,
                    () => this.Cliente.PessoaFisica.NascimentoData,
                    () => this.Cliente.PessoaFisica.NascimentoMunicipio.Id,
                    () => this.Cliente.PessoaFisica.NascimentoMunicipio.Nome,
                    () => this.Cliente.PessoaFisica.RgDataEmissao,
                    () => this.Cliente.PessoaFisica.RgOrgaoEmissor,
                    () => this.Cliente.PessoaFisica.RgOrgaoEmissorUF.Id,
                    () => this.Cliente.PessoaFisica.RgOrgaoEmissorUF.Nome,
                    () => this.Cliente.PessoaFisica.RgOrgaoEmissorUF.Sigla,
                    () => this.Cliente.PessoaFisica.Sexo,

                }), DetachedCriteria.NewFromKeys(this.Cliente, primaryKey));

                // Copying the nested person into Pessoa lets GetFatherEntityCustom return it later
                // instead of running a second query.
                this.Pessoa = this.Cliente.PessoaFisica.Pessoa;
            }

            // On later calls this is the same cached client, since IsLoaded is then true.
            return this.Cliente;
        }
        /// <summary>
        /// Runs each time the master loads the form. It binds each control to a client property
        /// and, only on the first request of an insert, fills default lookup values.
        /// </summary>
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // não executa o preenchimento da entidade e do formulário automaticamente
            args.IsAutomaticallyFillEntity = false;
            // With automatic fill off, the form is filled only by Master_OnManualFillForm.
            args.IsAutomaticallyFillForm = false;

            // sempre salva manualmente nas rotinas "Master_OnManualSaveEntity"
            args.IsManualSave = true;

            // coloca os "data column" dos TextEdit e AutoCompletes
            var cliente = new ClientePessoaFisicaVO();

            // pessoa fisica
            cadPessoaFisica.OnLoad(this, args);
            // The cliente instance above is never saved; it only lets the SetDataColumn lambdas
            // name client properties. The person control's OnLoad runs before its code field is
            // bound to the client Id.
            cadPessoaFisica.txtCodigo.SetDataColumn(() => cliente.Id);

            // regiao
            txtRegiao.SetDataColumn(() => cliente.Regiao);
            // Each search field gets the same set-up: a text box that shows the description, a
            // lookup page URL, and trigger-click and special-key handlers that open that lookup.
            // Rota, the two sequence fields, conceito, segmento and tipo repeat it below.
            txtRegiao.DefaultTextControl = txtRegiaoDescricao;
            txtRegiao.ConsultaUrl = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteRegiao.aspx";
            this.txtRegiao.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtRegiao.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // rota
            txtRota.SetDataColumn(() => cliente.Rota);
            txtRota.DefaultTextControl = txtRotaNome;
            txtRota.ConsultaUrl = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteRota.aspx";
            this.txtRota.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtRota.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // rotasequencia
            txtRotaSequencia.SetDataColumn(() => cliente.RotaSequencia);
            txtRotaSequencia.DefaultTextControl = txtRotaSequenciaDescricao;
            txtRotaSequencia.ConsultaUrl = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteRotaSequencia.aspx";
            this.txtRotaSequencia.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtRotaSequencia.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // rotasequenciaordem
            txtRotaSequenciaOrdem.SetDataColumn(() => cliente.RotaSequenciaOrdem);
            txtRotaSequenciaOrdem.DefaultTextControl = txtRotaSequenciaOrdemDescricao;
            txtRotaSequenciaOrdem.ConsultaUrl = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteRotaSequenciaOrdem.aspx";
            this.txtRotaSequenciaOrdem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtRotaSequenciaOrdem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // conceito
            txtConceito.SetDataColumn(() => cliente.Conceito);
            txtConceito.DefaultTextControl = txtConceitoDescricao;
            txtConceito.ConsultaUrl = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteConceito.aspx";
            this.txtConceito.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtConceito.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // segmento
            txtSegmento.SetDataColumn(() => cliente.Segmento);
            txtSegmento.DefaultTextControl = txtSegmentoDescricao;
            txtSegmento.ConsultaUrl = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteSegmento.aspx";
            this.txtSegmento.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtSegmento.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // tipo
            txtTipo.SetDataColumn(() => cliente.Tipo);
            txtTipo.DefaultTextControl = txtTipoDescricao;
            txtTipo.ConsultaUrl = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteTipo.aspx";
            this.txtTipo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtTipo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // Only the tipo search turns off moving focus to the next field when its lookup window
            // closes.
            this.txtTipo.WinConsultaBeforeShow += (WinConsultaBeforeShowEventArgs e) => e.IsMoveNextFocusOnCloseWindow = false;

            // cliente
            txtSenha.SetDataColumn(() => cliente.Senha);
            // Plain client fields and check boxes are bound by property; their values are copied
            // in Master_OnManualFillForm and Master_OnManualSaveEntity.
            txtDiaVencimento.SetDataColumn(() => cliente.DiaVencimento);
            txtDiasTolerancia.SetDataColumn(() => cliente.DiasTolerancia);
            txtDescontoVendaPercentual.SetDataColumn(() => cliente.DescontoVendaPercentual);
            chkIsNaoEmitirNFePDV.SetDataColumn(() => cliente.IsNaoEmitirNFePDV);
            chkIsNaoEmitirNFCePDV.SetDataColumn(() => cliente.IsNaoEmitirNFCePDV);
            chkEnvioAutomaticoEmail.SetDataColumn(() => cliente.IsEnvioAutomaticoEmail);
            chkIsDescontoAutomaticoVenda.SetDataColumn(() => cliente.IsDescontoAutomaticoVenda);
            chkInativo.SetDataColumn(() => cliente.Inativo);
            chkIsRestrito.SetDataColumn(() => cliente.IsRestrito);
            txtObservacao.SetDataColumn(() => cliente.Observacao);

            // preenche os "search" de regiao e rota caso seja inclusão
            if (!IsPostBack && args.Operation == OperacaoTipoEnum.Incluir)
            {
                // The IsPostBack test limits these defaults to the first request of an insert, so
                // they never overwrite values the user chose on later postbacks. Edits get no
                // defaults.
                var usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);

                // The region comes from the logged user's preference for the logged company. With
                // no preference, the query below sorts regions by Id and takes the first, so
                // regions 3, 7 and 9 give 3. With no regions, null is passed on.
                var regiao = PreferenciaUsuarioClienteBusiness.GetUsuarioRegiao(PageUtils.GetEmpresaLogada(Page), usuarioLogado);
                if (regiao == null)
                {
                    ClienteRegiaoVO clienteRegiao = new ClienteRegiaoVO();
                    txtRegiao.SearchEntity<ClienteRegiaoVO>(EntityUtils.GetAll(clienteRegiao, ExpressionList.New(new System.Linq.Expressions.Expression<Func<object>>[] {
                        () => clienteRegiao.Id,
                        () => clienteRegiao.Descricao,
                    }), OrderBy.NewArray(() => clienteRegiao.Id), 1).FirstOrDefault());
                }
                else
                {
                    txtRegiao.SearchEntity<ClienteRegiaoVO>(regiao);
                }

                // Route follows the same rule: the user's preferred route, otherwise the lowest-Id
                // route returned.
                var rota = PreferenciaUsuarioClienteBusiness.GetUsuarioRota(PageUtils.GetEmpresaLogada(Page), usuarioLogado);
                if (rota == null)
                {
                    ClienteRotaVO clienteRota = new ClienteRotaVO();
                    txtRota.SearchEntity<ClienteRotaVO>(EntityUtils.GetAll(clienteRota, ExpressionList.New(new System.Linq.Expressions.Expression<Func<object>>[] {
                        () => clienteRota.Id,
                        () => clienteRota.Descricao,
                    }), OrderBy.NewArray(() => clienteRota.Id), 1).FirstOrDefault());
                }
                else
                {
                    txtRota.SearchEntity<ClienteRotaVO>(rota);
                }

                // Conceito, segmento and tipo have no user preference and always default to the
                // first row ordered by Id. The two route sequence fields get no default.
                var conceito = new ClienteConceitoVO();
                txtConceito.SearchEntity<ClienteConceitoVO>(EntityUtils.GetAll(conceito, ExpressionList.New(new System.Linq.Expressions.Expression<Func<object>>[] {
                        () => conceito.Id,
                        () => conceito.Descricao,
                    }), OrderBy.NewArray(() => conceito.Id), 1).FirstOrDefault());

                var segmento = new ClienteSegmentoVO();
                txtSegmento.SearchEntity<ClienteSegmentoVO>(EntityUtils.GetAll(segmento, ExpressionList.New(new System.Linq.Expressions.Expression<Func<object>>[] {
                        () => segmento.Id,
                        () => segmento.Descricao,
                    }), OrderBy.NewArray(() => segmento.Id), 1).FirstOrDefault());

                var tipo = new ClienteTipoVO();
                txtTipo.SearchEntity<ClienteTipoVO>(EntityUtils.GetAll(tipo, ExpressionList.New(new System.Linq.Expressions.Expression<Func<object>>[] {
                        () => tipo.Id,
                        () => tipo.Descricao,
                    }), OrderBy.NewArray(() => tipo.Id), 1).FirstOrDefault());
            }
        }

        /// <summary>
        /// Copies the loaded client into the controls. The child controls are keyed by the person's
        /// primary key, not the client's, because their rows belong to the person. This relies on
        /// PessoaFisica.Pessoa having been loaded, as GetCliente does.
        /// </summary>
        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            var cliente = (ClientePessoaFisicaVO)args.EntityInstance;

            cadPessoaEndereco.FatherEntityKeyValuesSerialized = cliente.PessoaFisica.Pessoa.PrimaryKey;
            cadPessoaFone.FatherEntityKeyValuesSerialized = cliente.PessoaFisica.Pessoa.PrimaryKey;
            cadPessoaDependente.entityDependenciesGrid.FatherEntityKeyValuesSerialized = cliente.PessoaFisica.Pessoa.PrimaryKey;
            cadPessoaReferencia.entityDependenciesGrid.FatherEntityKeyValuesSerialized = cliente.PessoaFisica.Pessoa.PrimaryKey;
            cadPessoaAvalista.entityDependenciesGrid.FatherEntityKeyValuesSerialized = cliente.PessoaFisica.Pessoa.PrimaryKey;
            cadPessoaEmail.entityDependenciesGrid.FatherEntityKeyValuesSerialized = cliente.PessoaFisica.Pessoa.PrimaryKey;
            cadPessoaBens.entityDependenciesGrid.FatherEntityKeyValuesSerialized = cliente.PessoaFisica.Pessoa.PrimaryKey;
            cadPessoaHistorico.entityDependenciesGrid.FatherEntityKeyValuesSerialized = cliente.PessoaFisica.Pessoa.PrimaryKey;
            cadPessoaFinanceiro.entityDependenciesGrid.FatherEntityKeyValuesSerialized = cliente.PessoaFisica.Pessoa.PrimaryKey;
            cadPessoaTrabalhoLocal.EntityDependenciesGrid.FatherEntityKeyValuesSerialized = cliente.PessoaFisica.Pessoa.PrimaryKey;
            cadPessoaAutorizada.entityDependenciesGrid.FatherEntityKeyValuesSerialized = cliente.PessoaFisica.Pessoa.PrimaryKey;

            // The person control receives the client Id and the nested PessoaFisica to show.
            cadPessoaFisica.FatherEntityId = cliente.Id;
            cadPessoaFisica.FillForm(cliente.PessoaFisica);

            // The plain fields receive the whole client, while the search fields receive the
            // referenced entity, such as cliente.Regiao for txtRegiao.
            UserControlsExtension.SetTextValue(cliente, cadPessoaFisica.txtCodigo);

            UserControlsExtension.SetTextValue(cliente.Regiao, txtRegiao);
            UserControlsExtension.SetTextValue(cliente.Rota, txtRota);
            UserControlsExtension.SetTextValue(cliente.RotaSequencia, txtRotaSequencia);
            UserControlsExtension.SetTextValue(cliente.RotaSequenciaOrdem, txtRotaSequenciaOrdem);
            UserControlsExtension.SetTextValue(cliente.Conceito, txtConceito);
            UserControlsExtension.SetTextValue(cliente.Segmento, txtSegmento);
            UserControlsExtension.SetTextValue(cliente.Tipo, txtTipo);

            UserControlsExtension.SetTextValue(cliente, txtSenha);
            UserControlsExtension.SetTextValue(cliente, txtDiaVencimento);
            UserControlsExtension.SetTextValue(cliente, txtDiasTolerancia);
            UserControlsExtension.SetTextValue(cliente, txtDescontoVendaPercentual);
            UserControlsExtension.SetCheckValue(cliente, chkIsNaoEmitirNFePDV);
            UserControlsExtension.SetCheckValue(cliente, chkIsNaoEmitirNFCePDV);
            UserControlsExtension.SetCheckValue(cliente, chkEnvioAutomaticoEmail);
            UserControlsExtension.SetCheckValue(cliente, chkIsDescontoAutomaticoVenda);
            UserControlsExtension.SetCheckValue(cliente, chkInativo);
            UserControlsExtension.SetCheckValue(cliente, chkIsRestrito);
            UserControlsExtension.SetTextValue(cliente, txtObservacao);
        }

        /// <summary>
        /// Builds the client from the controls and saves it in the master's entity manager, so the
        /// save shares that manager's unit of work.
        /// </summary>
        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            var cliente = (ClientePessoaFisicaVO)args.EntityInstance;

            // inclusão
            if (args.Operation.Equals(Operation.Insert))
            {
                // On insert a blank PessoaFisica with a blank PessoaVO replaces any existing one,
                // so FillEntity always fills a new person. On update the person loaded by
                // GetCliente is filled in place.
                cliente.PessoaFisica = new PessoaFisicaVO() { Pessoa = new PessoaVO() };
            }

            // The person is filled before the client fields and before Save, so the client is
            // saved with its person already set.
            cliente.PessoaFisica = cadPessoaFisica.FillEntity(args.EntityManager, cliente.PessoaFisica, args.Operation);

            // These mirror the fill handler in reverse, copying each control's value back to the
            // client; search fields set the referenced entity.
            UserControlsExtension.SetEntityValue(cliente, txtRegiao);
            UserControlsExtension.SetEntityValue(cliente, txtRota);
            UserControlsExtension.SetEntityValue(cliente, txtRotaSequencia);
            UserControlsExtension.SetEntityValue(cliente, txtRotaSequenciaOrdem);
            UserControlsExtension.SetEntityValue(cliente, txtConceito);
            UserControlsExtension.SetEntityValue(cliente, txtSegmento);
            UserControlsExtension.SetEntityValue(cliente, txtTipo);

            UserControlsExtension.SetEntityValue(cliente, txtSenha);
            UserControlsExtension.SetEntityValue(cliente, txtDiaVencimento);
            UserControlsExtension.SetEntityValue(cliente, txtDiasTolerancia);
            UserControlsExtension.SetEntityValue(cliente, txtDescontoVendaPercentual);
            UserControlsExtension.SetEntityValue(cliente, chkIsNaoEmitirNFePDV);
            UserControlsExtension.SetEntityValue(cliente, chkIsNaoEmitirNFCePDV);
            UserControlsExtension.SetEntityValue(cliente, chkEnvioAutomaticoEmail);
            UserControlsExtension.SetEntityValue(cliente, chkIsDescontoAutomaticoVenda);
            UserControlsExtension.SetEntityValue(cliente, chkInativo);
            UserControlsExtension.SetEntityValue(cliente, chkIsRestrito);
            UserControlsExtension.SetEntityValue(cliente, txtObservacao);

            // Master_SaveEntityDependences later reads the person from the father entity, which is
            // where the child rows are attached.
            args.EntityManager.Save(cliente);

            // salva a operação
            args.IsOperationOk = true;

            // marca no log que foi editada
            if (!ConversaoBusiness.PessoaEditada(args.EntityManager, cliente.PessoaFisica.Pessoa, PageUtils.GetUsuarioLogado(this.Page)))
                ControlUtils.ShowMessageBox("Log de conversão não atualizado!");
        }

        /// <summary>
        /// Validation order: person fields, due day, default address, then default phone. The first
        /// failure stops the checks. The person, address and phone failures set IsCanceled and
        /// switch to the tab to fix.
        /// </summary>
        private void Master_OnValidateFormFields(PelnoDex.Web.Arguments.ValidateFormFieldsEventArgs args)
        {
            PelnoDex.Web.Arguments.SpecificValidationEventArgs val = new PelnoDex.Web.Arguments.SpecificValidationEventArgs();
            val.TabPanel = tabCliente;

            // valida a pessoa
            if (!cadPessoaFisica.ValidateForm(val))
            {
                // Tab 0 holds the person panel.
                val.TabPanel.ActiveTabIndex = 0;
                args.IsCanceled = true;
                return;
            }

            // dia de vencimento
            var diaVencimento = txtDiaVencimento.GetIntegerValue();
            // The day must be 0 to 28 inclusive, so 28 passes and 29 or -1 fails. This check
            // throws an exception instead of setting IsCanceled, after selecting tab 1 and
            // focusing the field.
            if(diaVencimento < 0 || diaVencimento > 28)
            {
                val.TabPanel.ActiveTabIndex = 1;
                txtDiaVencimento.Focus();
                throw new Exception("O dia de vencimento deve estar entre 0 e 28.");
            }

            // endereço
            var enderecoPadrao = cadPessoaEndereco.HasEnderecoPadrao();
            if (enderecoObrigatorio && !enderecoPadrao.Success)
            {
                ValidationNotification vn = new ValidationNotification();
                vn.Message = enderecoPadrao.Message;
                vn.ShowMassage = true;
                // Bottom = -60 sets the notification's offset.
                vn.Bottom = -60;
                ControlUtils.ShowNotificationError(vn);
                tabCliente.ActiveTabIndex = enderecoPadrao.TabIndex;
                // MainTabPanel is set again to tabCliente after the tab index changes.
                Master.MainTabPanel = this.tabCliente;
                args.IsCanceled = true;
                return;
            }

            // telefone
            var fonePadrao = cadPessoaFone.HasFonePadrao();
            if (telefoneObrigatorio && !fonePadrao.Success)
            {
                ValidationNotification vn = new ValidationNotification();
                vn.Message = fonePadrao.Message;
                vn.ShowMassage = true;
                vn.Bottom = -60;
                ControlUtils.ShowNotificationError(vn);
                tabCliente.ActiveTabIndex = fonePadrao.TabIndex;
                Master.MainTabPanel = this.tabCliente;
                args.IsCanceled = true;
                return;
            }
        }

        /// <summary>
        /// Runs after the client is saved and saves every child control's rows with the same entity
        /// manager, all against the client's person. The father entity must be a
        /// ClientePessoaFisicaVO whose PessoaFisica.Pessoa is set, as Master_OnManualSaveEntity
        /// leaves it.
        /// </summary>
        private void Master_SaveEntityDependences(EntityDependencesEventArgs args)
        {
            var cadPessoa = ((ClientePessoaFisicaVO)args.FatherEntity).PessoaFisica.Pessoa;

            // All eleven controls are saved in a fixed order and each gets the same false
            // argument.
            cadPessoaEndereco.SaveEntity(args.EntityManager, cadPessoa, false);
            cadPessoaFone.SaveEntity(args.EntityManager, cadPessoa, false);
            cadPessoaDependente.SaveEntity(args.EntityManager, cadPessoa, false);
            cadPessoaReferencia.SaveEntity(args.EntityManager, cadPessoa, false);
            cadPessoaAvalista.SaveEntity(args.EntityManager, cadPessoa, false);
            cadPessoaBens.SaveEntity(args.EntityManager, cadPessoa, false);
            cadPessoaHistorico.SaveEntity(args.EntityManager, cadPessoa, false);
            cadPessoaFinanceiro.SaveEntity(args.EntityManager, cadPessoa, false);
            cadPessoaEmail.SaveEntity(args.EntityManager, cadPessoa, false);
            cadPessoaTrabalhoLocal.SaveEntity(args.EntityManager, cadPessoa, false);
            cadPessoaAutorizada.SaveEntity(args.EntityManager, cadPessoa, false);

            // Set once all eleven calls return; a call that throws leaves it unset.
            args.IsOperationOk = true;
        }
    }
}
