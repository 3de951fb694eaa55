using System;
using System.Collections.Generic;
using System.Web.UI;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Validation;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Ext.Net;

namespace PelnoDex.Web.Mobile.Gui.Master.Pages
{
    /// <summary>
    /// Base page for a create, edit or detail form. It reads the operation from the query string,
    /// fills the form, validates it, saves the record in one transaction, writes an audit entry and
    /// closes the tab.
    /// </summary>
    public class WMCadastroOperacao : WMGenericOperacao
    {
        /// <summary>
        /// Subscribers may set this during OnFrmLoad. The page only creates an instance when it is
        /// still null.
        /// </summary>
        public PelnoDexEntity EntityInstance;
        public TabPanel MainTabPanel;

        /// <summary>
        /// Holds the decrypted key values of the record. It stays empty when there is no query
        /// string, and it is passed to GetEntityByKeys on edit and detail.
        /// </summary>
        private string entityKeyValuesSerialized = "";
        private string entityFullName;
        private int fatherMenuId;
        private string gridPanelId = "";
        /// <summary>
        /// These three flags keep the same defaults an OnFrmLoad handler sees unless a handler
        /// changes them. Without a handler, the form and the entity are filled automatically.
        /// </summary>
        private bool isAutomaticallyFillEntity = true;
        private bool isAutomaticallyFillForm = true;
        private bool isManualSave;
        private string tabPanelId = "";
        private string lblStatus = "";

        //Botões da págna geŕada dinamicamente no código
        public PButton btnConfirmar;
        private PButton btnCancelar;

        protected System.Web.UI.WebControls.ContentPlaceHolder headGenerico;
        protected PPanel pnlGenerico;
        protected Toolbar toolbarCadastroOperacao;
        protected PPanel pnlPrincipal;
        protected System.Web.UI.WebControls.ContentPlaceHolder contentPrincipal;

        public ResourceManager ResourceManagerGenerico { get { return this.Master.ResourceManagerGenerico; } }
        public List<PButton> Buttons { get { return this.Master.Buttons; } }

        public event FrmLoadEventHandler OnFrmLoad;

        public event EntityDependencesEventHandler OnSaveEntityDependences;

        public event EntityDependencesEventHandler OnLoadEntityDependences;

        public event ManualOperationEventHandler OnManualSaveEntity;

        public event ManualOperationEventHandler OnManualFillForm;

        public event ValidateFormFieldsEventHandler OnValidateFormFields;

        public event ConfigureButtonsEventHandler BeforeConfigureButtons;

        public event ConfigureButtonsEventHandler AfterConfigureButtons;

        /// <summary>
        /// Query string parsing runs on every request, postbacks included, so the fields read here
        /// are available to the confirm click.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                if (Page.Request.QueryString.Count > 0)
                {
                    var qs = Page.Request.QueryString;
                    lblStatus = qs["LblStatus"];
                    gridPanelId = qs["ucOperacaoLiberacaoGrid"];
                    tabPanelId = qs["TabPanel"];
                    // Enum.Parse throws when "Operacao" is missing or unknown. The outer catch
                    // shows that exception as an application error.
                    fatherMenuId = qs["FatherMenuId"].ToInteger();
                    OperacaoTipoEnum = (OperacaoTipoEnum)Enum.Parse(typeof(OperacaoTipoEnum), qs["Operacao"]);
                    entityFullName = EncryptUtils.Decrypt(qs["EntityFullName"]);
                    entityKeyValuesSerialized = EncryptUtils.Decrypt(qs["EntityKeyValues"]);

                    // The null-coalescing keeps an instance set earlier and creates one from the
                    // decrypted type name otherwise.
                    EntityInstance = EntityInstance ?? EntityUtils.InitializeEntity<PelnoDexEntity>(entityFullName);
                }

                // Buttons are rebuilt on every request so the DirectClick handler is attached
                // again before the postback event fires.
                ConfigureButtons();

                //Verifica se foi setado o evento OnFrmLoad
                if (OnFrmLoad != null) {
                    //Instancia o FrmLoadEventArgs e seta, infos como se trata de uma operação de Incluir, Editar ou Excluir
                    var frmLoadEventArgs = new FrmLoadEventArgs();
                    // These are the defaults a handler sees; it may override them. Without a
                    // handler the fields keep these same defaults.
                    frmLoadEventArgs.IsAutomaticallyFillEntity = true;
                    frmLoadEventArgs.IsAutomaticallyFillForm = true;
                    frmLoadEventArgs.IsManualSave = false;
                    frmLoadEventArgs.Operation = OperacaoTipoEnum;

                    //Invoca o evente informando os FrmLoadEventArgs
                    OnFrmLoad(frmLoadEventArgs);

                    //Obtém as configurações setadas no invoke do evento
                    //O programador pode alterar as configurações nos argumentos
                    isAutomaticallyFillEntity = frmLoadEventArgs.IsAutomaticallyFillEntity;
                    isAutomaticallyFillForm = frmLoadEventArgs.IsAutomaticallyFillForm;
                    isManualSave = frmLoadEventArgs.IsManualSave;
                }

                // Form setup and loading the record run only on the first request, so values the
                // user typed on a postback are not overwritten.
                if (!IsPostBack)
                {
                    ControlUtils.SetLabelSeparatorDoTextBox(pnlPrincipal, "*:");

                    //Verifica qual a operação a ser feita pela tela
                    if (OperacaoTipoEnum.Equals(OperacaoTipoEnum.Detalhar))
                    {
                        //Desabilita os campos do formulário
                        ControlUtils.HabilitaTodosOsCamposNoContainer(pnlPrincipal, false);

                        //Desabilita o botão Confirmar
                        btnConfirmar.Disabled = true;

                        //Foca no botão cancelar
                        btnCancelar.Focus();
                    }
                    else
                    {
                        //Seta os campos inativos que não podem ser alterados pela tela
                        ControlUtils.SetCamposInativosNoContainer(pnlPrincipal);

                        //Seta o focus no campo principal ou no primeiro campo ativo
                        if (!ControlUtils.SetFocusPrincipal(pnlPrincipal))
                        {
                            // The first active field gets focus only when no main field accepted
                            // it.
                            ControlUtils.SetFocusNoPrimeiroCampoAtivo(pnlPrincipal);
                        }
                    }

                    //Verifica se é uma operação de edição ou detalhe
                    if (OperacaoTipoEnum.Equals(OperacaoTipoEnum.Editar) ||
                        OperacaoTipoEnum.Equals(OperacaoTipoEnum.Detalhar))
                    {
                        //Obtém a entidade de acordo com as chaves
                        EntityInstance = EntityUtils.GetEntityByKeys(EntityInstance, entityKeyValuesSerialized);

                        //Verifica se é para preencher automaticamente
                        if (isAutomaticallyFillForm) ControlUtils.FillContainerFromEntityInstance(pnlPrincipal, EntityInstance);

                        //Verifica se o evento OnManualFillForm foi setado e invoca o evento
                        if (OnManualFillForm != null)
                        {
                            //Instancia os argumentos e seta a entidade do pai e os dados serializados da Entidade pai
                            var manualOperationEventArgs = new ManualOperationEventArgs();
                            // The handler receives the same instance that was just loaded, so
                            // changes it makes apply to the page's entity.
                            manualOperationEventArgs.EntityInstance = EntityInstance;
                            manualOperationEventArgs.EntityPrimaryKey = entityKeyValuesSerialized;
                            OnManualFillForm(manualOperationEventArgs);
                        }

                        //Verifica se a função OnLoadEntityDependences foi definida e invoca a função para carregar as dependências
                        if (OnLoadEntityDependences != null)
                        {
                            var elretecEntityDependencesEventArgs = new EntityDependencesEventArgs();
                            elretecEntityDependencesEventArgs.FatherEntity = EntityInstance;
                            OnLoadEntityDependences(elretecEntityDependencesEventArgs);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Order: the master sets the Cancel and Confirm buttons, then the Before hook, then
        /// Confirm and Cancel are added to the toolbar, then the After hook. Buttons a Before hook
        /// adds therefore come before them.
        /// </summary>
        private void ConfigureButtons()
        {
            Master.SetButtonsCancelarConfirmar();

            //Verifica se a função BeforeConfigureBuntons foi definida e invoca a mesma
            if (BeforeConfigureButtons != null)
            {
                var elretecConfigureButtonsArgs = new ConfigureButtonsEventArgs();
                elretecConfigureButtonsArgs.Toolbar = toolbarCadastroOperacao;

                BeforeConfigureButtons(elretecConfigureButtonsArgs);
            }

            //Configura o PButton Confirmar
            //Realiza a operação de como "Confirmar" ao invés de seguir o clone do botão
            //Fica aberto para incluir mais códigos e operações quando clicado
            btnConfirmar = Buttons[1];
            // Assumes the master put Cancel at index 0 and Confirm at index 1. A different button
            // set would swap them or throw.
            btnConfirmar.DirectClick += btnConfirmar_DirectClick;
            toolbarCadastroOperacao.Items.Add(btnConfirmar);

            //Configura o PButton Cancelar
            //Seta o JavaScript detalhado na classe de controle (CadastroUtils - GetCloseTabPanelScript)
            //O button Cancelar fica limitado ao comportamente pre-determinado pela classe de controle
            btnCancelar = Buttons[0];
            // Cancel only closes the tab on the client and never posts back.
            btnCancelar.Listeners.Click.Handler = CadastroUtils.GetCloseTabPanelScript(Page, tabPanelId, true);
            toolbarCadastroOperacao.Items.Add(btnCancelar);

            //Verifica se a função AfterConfigureBuntons foi definida e invoca a mesma
            if (AfterConfigureButtons != null)
            {
                var elretecConfigureButtonsArgs = new ConfigureButtonsEventArgs();
                elretecConfigureButtonsArgs.Toolbar = toolbarCadastroOperacao;

                AfterConfigureButtons(elretecConfigureButtonsArgs);
            }
        }

        /// <summary>
        /// Validation, hooks, the main save, dependency saves and the audit log all share one
        /// entity manager, so everything commits or rolls back together.
        /// </summary>
        private void btnConfirmar_DirectClick(object sender, DirectEventArgs e)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    //Seta a operacão como OK
                    bool isOk = true;

                    //Valida se algum campo obrigatório não está preenchido, exibe a msg de validação, caso negativo segue com o processo
                    var validationNotification = new ValidationNotification { ShowMassage = true };
                    // This return happens before BeginTransaction, so no rollback is needed.
                    // Dispose still runs through the using block.
                    if (ControlUtils.IsCampoObrigatorioNoContainerWithNotification(pnlPrincipal, validationNotification, MainTabPanel))
                    {
                        return;
                    }

                    //Verifica se o evento OnValidateFormFields  foi setado para validar se está tudo certo para a inserção ou edição
                    if (OnValidateFormFields != null)
                    {
                        // A handler cancels the save by setting IsCanceled. Any other outcome lets
                        // the save go ahead.
                        var validateFormFieldsEventArgs = new ValidateFormFieldsEventArgs();
                        OnValidateFormFields(validateFormFieldsEventArgs);

                        //Caso o evento seja cancelado, aborta o processo e retorna
                        if (validateFormFieldsEventArgs.IsCanceled) { return; }
                    }

                    //Inicia a transação
                    entityManager.BeginTransaction();

                    //Instancia os argumentos para o evento OnSaveEntityDependences
                    var elretecEntityChildrenEventArgs = new EntityDependencesEventArgs();

                    //Verifica se é uma operação de Incluir ou Editar
                    if (OperacaoTipoEnum.Equals(OperacaoTipoEnum.Incluir))
                    {
                        //Seta a operação de acordo com o Enum do framewrk
                        elretecEntityChildrenEventArgs.Operation = Operation.Insert;

                        //Instancia para evitar erro caso o programador tenha esquecido de Instanciar durante o evento OnFrmLoad
                        EntityInstance = EntityInstance ?? EntityUtils.InitializeEntity<PelnoDexEntity>(entityFullName);

                        //Verifica se é para preencher a entity automaticamente através dos controles do container
                        if (isAutomaticallyFillEntity)
                        {
                            // Fills the entity's fields from the controls in the main panel.
                            ControlUtils.SetEntityFromContainer(pnlPrincipal, EntityInstance);
                        }

                        //Verifica se o evento OnManualSaveEntity foi setado e invoca o evento
                        if (OnManualSaveEntity != null)
                        {
                            //Instancia o argumento de operação manual (isso permite enviar varias informaçõa no argumentos e pegar de volta pois o mesmo é passado por referência)
                            var manualOperationEventArgs = new ManualOperationEventArgs();
                            manualOperationEventArgs.EntityManager = entityManager;
                            manualOperationEventArgs.EntityInstance = EntityInstance;
                            manualOperationEventArgs.EntityPrimaryKey = entityKeyValuesSerialized;
                            // A manual handler can block the save by leaving IsOperationOk false.
                            // That skips the Insert, the dependency saves and the commit.
                            manualOperationEventArgs.Operation = elretecEntityChildrenEventArgs.Operation;
                            //Invoca a operação
                            OnManualSaveEntity(manualOperationEventArgs);
                            //Recupera se o que ele modificou foi bem sucedido ou não
                            isOk = manualOperationEventArgs.IsOperationOk;
                        }

                        //Verifica se não é manual e se a operação da entity está ok e salva
                        if (!isManualSave & isOk)
                        {
                            // Non-short-circuit &, but both operands are plain bools, so the
                            // result is the same as &&.
                            entityManager.Insert(EntityInstance);
                        }
                    }
                    else
                    {
                        // Every operation other than Incluir is treated as an update here.
                        elretecEntityChildrenEventArgs.Operation = Operation.Update;

                        //Obtém a entidade (Parent) de acordo com as chaves
                        EntityInstance = EntityUtils.GetEntityByKeys(EntityInstance, entityKeyValuesSerialized);

                        //Verifica se é para preencher a entity automaticamente através dos controles do container
                        if (isAutomaticallyFillEntity)
                        {
                            ControlUtils.SetEntityFromContainer(pnlPrincipal, EntityInstance);
                        }

                        //Verifica se o evento OnManualSaveEntity foi setado e invoca o evento
                        if (OnManualSaveEntity != null)
                        {
                            //Instancia o argumento de operação manual (isso permite enviar varias informaçõa no argumentos e pegar de volta pois o mesmo é passado por referência)
                            var manualOperationEventArgs = new ManualOperationEventArgs();
                            manualOperationEventArgs.EntityManager = entityManager;
                            manualOperationEventArgs.EntityInstance = EntityInstance;
                            manualOperationEventArgs.EntityPrimaryKey = entityKeyValuesSerialized;
                            manualOperationEventArgs.Operation = elretecEntityChildrenEventArgs.Operation;
                            //Invoca a operação
                            OnManualSaveEntity(manualOperationEventArgs);
                            //Recupera se o que ele modificou foi bem sucedido ou não
                            isOk = manualOperationEventArgs.IsOperationOk;
                        }

                        //Verifica se não é manual e se a operação da entity está ok e salva
                        if (!isManualSave & isOk)
                        {
                            // With isManualSave set, nothing is written here. The handler is
                            // expected to save through the shared entity manager.
                            entityManager.Update(EntityInstance);
                        }
                    }

                    //Verifica se a função OnSaveEntityDependences foi definida e e se a operação da entity está ok para chamar o salvar das dependências
                    if (OnSaveEntityDependences != null & isOk)
                    {
                        //Instancia para poder passar o EntityManager utilizado na operação principal, assim não é gerado Lock na tabela ou Erro
                        elretecEntityChildrenEventArgs.EntityManager = entityManager;

                        //Passa a entidade Pai (Pois o utilizador necessita da mesma para amarrar as funções quando a mesma é gerada
                        //no EntityInstance (por exemplo, no caso da includão em que o FPK é gerado dentro da entity manager de forma Readonly)
                        elretecEntityChildrenEventArgs.FatherEntity = EntityInstance;
                        // On insert, this runs after Insert, so generated keys on the father
                        // entity can be used to link the child records.
                        OnSaveEntityDependences(elretecEntityChildrenEventArgs);

                        //Recupera se houve sucesso na operação para commitar ou não a transação
                        isOk = elretecEntityChildrenEventArgs.IsOperationOk;
                    }

                    //Verifica se está ok para commitar as transações
                    if (isOk)
                    {
                        // The audit entries are saved through the same manager before commit, so a
                        // failed commit rolls them back as well.
                        SaveOperacaoLog(entityManager, EntityInstance, OperacaoTipoEnum);

                        var operationDescription = OperacaoTipoEnum.Equals(OperacaoTipoEnum.Incluir) ? "incluido" : "editado";
                        ControlUtils.ShowMessageBox(string.Format("Registro {0} com sucesso!", operationDescription));

                        //Atualiza o gridPanel
                        CadastroUtils.ReloadGridPanel(Page, gridPanelId, true);

                        //Fecha o TabPanel
                        CadastroUtils.CloseTabPanelScript(Page, tabPanelId, true);

                        // The message, grid reload and tab close are queued as client scripts
                        // before the commit. If the commit throws, the catch shows an error, but
                        // those scripts are already queued.
                        entityManager.CommitTransaction();
                    }
                    else
                    {
                        entityManager.RollbackTransaction();
                    }
                }
                catch (Exception exception)
                {
                    // Any exception, including one from the audit log or from the commit, ends up
                    // here.
                    entityManager.RollbackTransaction();
                    ControlUtils.ShowApplicationError(exception.Message);
                }
            }
        }

        /// <summary>
        /// Records a create or edit. Only Incluir creates a parent OperacaoVO; on edit, Operacao
        /// stays null.
        /// </summary>
        private void SaveOperacaoLog(IEntityManager em, PelnoDexEntity entity, OperacaoTipoEnum operacaoTipoEnum)
        {
            //Obtém a informação da empresa e do usuário logado na sessão
            var empresaVO = PageUtils.GetEmpresaLogada(Page);
            var usuarioVO = PageUtils.GetUsuarioLogado(Page);

            //Gera a operação
            OperacaoVO operacaoVO = null;

            //Mensagem informativa do registro
            var descricao = $"CADASTRO DE [{entity.TableAttribute.Name}] - CODIGO: ({entity.FirstKey.OnlyNumericChars()}) - PK: {{{entity.PrimaryKey}}}";

            if (operacaoTipoEnum == OperacaoTipoEnum.Incluir)
            {
                operacaoVO = OperacaoBusiness.GerarOperacao(empresaVO, usuarioVO, true);
                operacaoVO.Descricao = descricao;
                operacaoVO.IsCadastro = true;

                //Salva a operação
                em.Save(operacaoVO);
            }

            //Gera Operacao de Cadastro
            var operacaoCadastroVO = new OperacaoCadastroVO();
            operacaoCadastroVO.Operacao = operacaoVO;
            operacaoCadastroVO.Empresa = empresaVO;
            operacaoCadastroVO.Usuario = usuarioVO;
            operacaoCadastroVO.Descricao = descricao;
            operacaoCadastroVO.Data = DateTime.Now;
            // DateTime.Now is read twice, so Data and Hora can straddle midnight by a tick.
            operacaoCadastroVO.Hora = DateTime.Now.TimeOfDay;
            operacaoCadastroVO.Funcao = fatherMenuId;
            operacaoCadastroVO.TipoOperacao = ((int) operacaoTipoEnum).ToInteger();
            // ToInteger of the key's digits only; a non-numeric key yields whatever ToInteger
            // returns for an empty string.
            operacaoCadastroVO.IdCadastro = entity.FirstKey.OnlyNumericChars().ToInteger();
            operacaoCadastroVO.PrimaryKeyCadastro = entity.PrimaryKey;
            operacaoCadastroVO.Persisted = true;

            em.Save(operacaoCadastroVO);
        }

        public WMGenericBase Master { get { return (WMGenericBase)base.Master; } }
    }
}
