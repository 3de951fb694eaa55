/*
 * Runs the user registration form: it edits a user's login, passwords and flags, stores
 * per-company preferences (seller, PDV operator flag, default register, treasury and bank
 * account), and grants access through six checkbox trees covering menus, companies, reports,
 * widgets, mobile menus and cubes. For each area, a Build method creates the tree and a lookup
 * dictionary keyed by node id. A Fill method checks the nodes the user already has. A Save method
 * deletes every stored access row for the user and inserts one row per checked node. The handlers
 * are subscribed in Page_Load, and the save handler rebuilds the trees first so that the lookup
 * dictionaries are filled on the postback.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Linq.Expressions;
using System.Text;
using Ext.Net;
using Veltatec.Common.Collections;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Business.Preferencias;
using PelnoDex.Business.Preferencias.Usuario;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Domain.Contracts;
using PelnoDexRepository = PelnoDex.Core.Repository;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.BI;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using PelnoDex.Domain.Entities.Sistema.Widget;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Sistema.Parametros;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;

namespace PelnoDex.Web.Cadastros.Seguranca
{
    public class FrmCad_UsuarioOperacao : PelnoDex.Web.Gui.Web.Pages.WPCadastroOperacao
    {
        #region Fields

        // Menu
        private string rootMenuAcessoNodeName = "menuRoot";
        /// <summary>
        /// Maps a menu's Nivel, which is also its node id, to the MenuVO. BuildMenuAcessosTree
        /// fills it and SaveUsuarioMenuAcessos reads it, so a checked node whose id is missing here
        /// throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, MenuVO> menuDictionary = new Dictionary<string, MenuVO>();
        /// <summary>
        /// InitMenuCriterias appends to this list on every call. BuildRelatorioAcessosTree passes
        /// it as the filter for its menu query.
        /// </summary>
        private List<Expression<Func<bool>>> menuCriteriaExpression = new List<Expression<Func<bool>>>();
        /// <summary>
        /// Holds the menu nodes keyed by the segments of Nivel split on '.'. Its AfterAdd handler
        /// nests each TreeNode under its parent's TreeNode.
        /// </summary>
        private DictionaryTree<string, TreeNode> dictMenuAcessosTreeNodes;

        // Empresa
        private string rootEmpresaAcessoNodeName = "empresaRoot";
        private Dictionary<string, EmpresaVO> empresaDictionary = new Dictionary<string, EmpresaVO>();
        private List<Expression<Func<bool>>> empresaCriteriaExpression = new List<Expression<Func<bool>>>();
        private DictionaryTree<string, TreeNode> dictEmpresaAcessosTreeNodes;

        // Relatorio
        private string rootRelatorioAcessoNodeName = "relatorioRoot";
        private Dictionary<string, RelatorioVO> relatorioDictionary = new Dictionary<string, RelatorioVO>();
        /// <summary>
        /// BuildRelatorioAcessosTree fills this with the menus it loads, keyed by Nivel.
        /// Dictionary.Add throws if the same Nivel is added twice to one page instance.
        /// </summary>
        private Dictionary<string, MenuVO> relatorioMenusDictionary = new Dictionary<string, MenuVO>();
        private List<Expression<Func<bool>>> relatorioCriteriaExpression = new List<Expression<Func<bool>>>();
        /// <summary>
        /// Groups reports that have a menu by that menu's Nivel. OnAddRelatorioAcessosTreeNodes
        /// uses it to decide whether a menu level that holds reports shows its child nodes.
        /// </summary>
        private Dictionary<string, IGrouping<string, RelatorioVO>> relatorioGroupBy = new Dictionary<string, IGrouping<string, RelatorioVO>>();
        /// <summary>
        /// Unlike the other trees, each entry carries a MenuVO as its object. Report entries are
        /// added without one, which is how OnAddRelatorioAcessosTreeNodes tells menus from reports.
        /// </summary>
        private DictionaryTree<string, TreeNode, MenuVO> dictRelatorioAcessosTreeNodes;

        // Widget
        private string rootWidgetAcessoNodeName = "widgetRoot";
        private Dictionary<string, WidgetVO> widgetDictionary = new Dictionary<string, WidgetVO>();
        private List<Expression<Func<bool>>> widgetCriteriaExpression = new List<Expression<Func<bool>>>();
        private DictionaryTree<string, TreeNode> dictWidgetAcessosTreeNodes;

        // MenuMobile
        private string rootMenuAcessoMobileName = "mobileRoot";
        private Dictionary<string, MenuVO> mobileDictionary = new Dictionary<string, MenuVO>();
        private List<Expression<Func<bool>>> mobileCriteriaExpression = new List<Expression<Func<bool>>>();
        /// <summary>
        /// InitMenuMobileCriterias assigns this as an ordering by menu Nivel.
        /// </summary>
        private OrderBy MenuMobileOrderBy;
        private DictionaryTree<string, TreeNode> dictMenuAcessosMobileTreeNodes;

        // Cubo
        private string rootCuboAcessoNodeName = "cuboRoot";
        private Dictionary<string, CuboVO> cuboDictionary = new Dictionary<string, CuboVO>();
        private List<Expression<Func<bool>>> cuboCriteriaExpression = new List<Expression<Func<bool>>>();
        private DictionaryTree<string, TreeNode> dictCuboAcessosTreeNodes;

        // Usuario
        private UsuarioVO usuario;

        // Abas
        protected Menu TreeContextMenu;
        protected MenuItem marcarTodos;
        protected MenuItem desmarcarTodos;

        protected global::Ext.Net.BorderLayout layoutPrincipal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabUsuario;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNome;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtLogin;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSenha;
        protected global::Ext.Net.CompositeField CompositeField1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEmpresa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmpresaDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PFieldSet fsGoogle;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtContaGoogle;
        protected global::PelnoDex.Web.UI.Entity.Controls.PFieldSet fsMega;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtContaMega;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSenhaMega;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkAtivo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkMaster;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        protected global::Ext.Net.CompositeField CompositeField2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtVendedor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtVendedorDescricao;
        protected global::Ext.Net.CompositeField CompositeField3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtRegistradora;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtRegistradoraDescricao;
        protected global::Ext.Net.CompositeField CompositeField4;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtTesouraria;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtTesourariaDescricao;
        protected global::Ext.Net.CompositeField CompositeField5;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtContaBancaria;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtContaBancariaDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsOperador;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsLiberaRestrito;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsPodeConfigurarGrids;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlAcessoMenu;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTreePanel treePanelMenuAcessos;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlAcessoEmpresa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTreePanel treePanelEmpresaAcessos;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlAcessoRelatorios;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTreePanel treePanelRelatorioAcessos;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlAcessoWidget;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTreePanel treePanelWidgetAcessos;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlAcessoMenuMobile;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTreePanel treePanelMenuAcessosMobile;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTreePanel treePanelCuboAcessos;

        #endregion Fields 


        #region Event Handlers

        /// <summary>
        /// Calls the base Page_Load first, as its comment says. It then subscribes this page's
        /// handlers to the master page's form events and sets up the five lookup fields, which need
        /// their columns, description boxes and search pages before any event uses them.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            // Primeiro executa o gerador de formulários
            base.Page_Load(sender, e);

            #region Eventos de Operações Manuais

            // These subscriptions run on every request, first load and postback alike, so each
            // request's handlers are bound to the current page instance.
            Master.OnFrmLoad += new PelnoDex.Web.Delegates.FrmLoadEventHandler(Master_OnFrmLoad);
            Master.OnManualFillForm += new PelnoDex.Web.Delegates.ManualOperationEventHandler(Master_OnManualFillForm);
            Master.OnManualSaveEntity += new PelnoDex.Web.Delegates.ManualOperationEventHandler(Master_OnManualFillEntity);
            Master.OnSaveEntityDependences += new PelnoDex.Web.Delegates.EntityDependencesEventHandler(Master_OnSaveEntityDependences);
            Master.OnValidateFormFields += new PelnoDex.Web.Delegates.ValidateFormFieldsEventHandler(Master_OnValidateFormFields);

            #endregion Eventos de Operações Manuais

            #region Definição de Controles de Consulta

            // The blank instance is only used inside the lambda, so SetDataColumn can bind the
            // lookup to the EmpresaPadrao property. Master_OnValidateFormFields later reads the
            // chosen company back through GetEntity.
            UsuarioVO entityInstance = new UsuarioVO();
            txtEmpresa.SetDataColumn(() => entityInstance.EmpresaPadrao);
            txtEmpresa.DefaultTextControl = txtEmpresaDescricao;
            // ConsultaUrl is the registration page opened when the user searches. The
            // trigger-click and special-key events both go to the shared handlers in
            // UserControlsExtension.
            txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            txtEmpresa.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtEmpresa.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            VendedorVO vendedor = new VendedorVO();
            txtVendedor.SetDataColumn(() => vendedor);
            txtVendedor.DefaultTextControl = txtVendedorDescricao;
            txtVendedor.ConsultaUrl = "~/Cadastros/Atendimento/FrmCad_Vendedor.aspx";
            txtVendedor.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtVendedor.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            FinanceiroRegistradoraVO registradora = new FinanceiroRegistradoraVO();
            txtRegistradora.SetDataColumn(() => registradora);
            txtRegistradora.DefaultTextControl = txtRegistradoraDescricao;
            txtRegistradora.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroRegistradora.aspx";
            // The pre-filter restricts the registers offered to those with Ativo true. Treasury
            // and bank account below get the same filter, while company and seller do not.
            txtRegistradora.AddPreFilter(() => registradora.Ativo, true);
            txtRegistradora.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtRegistradora.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            FinanceiroTesourariaVO tesouraria = new FinanceiroTesourariaVO();
            txtTesouraria.SetDataColumn(() => tesouraria);
            txtTesouraria.DefaultTextControl = txtTesourariaDescricao;
            txtTesouraria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroTesouraria.aspx";
            txtTesouraria.AddPreFilter(() => tesouraria.Ativo, true);
            txtTesouraria.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtTesouraria.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            FinanceiroContaBancariaVO contaBancaria = new FinanceiroContaBancariaVO();
            txtContaBancaria.SetDataColumn(() => contaBancaria);
            txtContaBancaria.DefaultTextControl = txtContaBancariaDescricao;
            txtContaBancaria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancaria.aspx";
            txtContaBancaria.AddPreFilter(() => contaBancaria.Ativo, true);
            txtContaBancaria.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtContaBancaria.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            #endregion Definição de Controles de Consulta
        }

        #endregion Event Handlers 
        #region Methods

        #region Page Events

        /// <summary>
        /// Runs from the master page's form-load event. It binds the plain fields to UsuarioVO
        /// columns, adjusts the password box and the active flag for the current operation, and
        /// builds the six access trees on the first request only. Any exception shows the message
        /// and runs the script from GetDestroyParentControl, so the form is not left half
        /// initialised.
        /// </summary>
        private void Master_OnFrmLoad(PelnoDex.Web.Arguments.FrmLoadEventArgs args)
        {
            try
            {
                // As in Page_Load, the instance only supplies property expressions for
                // SetDataColumn. Its values are never read.
                UsuarioVO entityInstance = new UsuarioVO();
                txtCodigo.SetDataColumn(() => entityInstance.Id);
                txtNome.SetDataColumn(() => entityInstance.Nome);
                txtLogin.SetDataColumn(() => entityInstance.Login);
                txtContaGoogle.SetDataColumn(() => entityInstance.ContaGoogle);
                txtContaMega.SetDataColumn(() => entityInstance.ContaMega);
                chkAtivo.SetDataColumn(() => entityInstance.Ativo);
                chkMaster.SetDataColumn(() => entityInstance.Master);
                chkIsLiberaRestrito.SetDataColumn(() => entityInstance.IsLiberaRestrito);
                chkIsPodeConfigurarGrids.SetDataColumn(() => entityInstance.IsPodeConfigurarGrids);

                // In Edit mode, the logged user is loaded with only the Master column. If that
                // user is not a master, the password box gets SecurityDataReadOnly.
                if (Master.OperacaoTipoEnum == PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum.Editar)
                {
                    UsuarioVO usuarioLogado = new UsuarioVO();
                    usuarioLogado = EntityUtils.FillEntity<UsuarioVO>(PageUtils.GetUsuarioLogado(this.Page), ExpressionList.New(() => usuarioLogado.Master));
                    if (!usuarioLogado.Master)
                        txtSenha.ControleDeDado = Veltatec.Base.Enums.DataControl.SecurityDataReadOnly;
                }
                else if (Master.OperacaoTipoEnum == PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum.Incluir)
                {
                    // A new user starts as active. This runs before the form is filled, so it is
                    // just the default shown on insert.
                    chkAtivo.Checked = true;
                }

                txtSenha.FieldLabel = "Senha";
                txtSenhaMega.FieldLabel = "Senha MEGA";

                // The trees are built only on the initial GET. On postbacks
                // Master_OnSaveEntityDependences builds them again before saving, because the
                // lookup dictionaries are instance fields and start empty on each request.
                if (!this.IsPostBack)
                {
                    BuildMenuAcessosTree();
                    BuildEmpresaAcessosTree();
                    BuildRelatorioAcessosTree();
                    BuildWidgetAcessosTree();
                    BuildMenuMobileAcessosTree();
                    BuildCuboAcessosTree();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
                ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
            }
        }


        #region Nivel Acesso
        /// <summary>
        /// Appends the IsMenu == true expression to menuCriteriaExpression. The list is never
        /// cleared, so each call adds another copy of the same condition, which yields the same
        /// filter.
        /// </summary>
        private void InitMenuCriterias()
        {
            MenuVO menuVO = new MenuVO();
            menuCriteriaExpression.Add(() => menuVO.IsMenu == true);
        }
        #endregion


        /// <summary>
        /// Runs when the master page fills the form with an existing user. It stores the user in
        /// the usuario field, which every Fill and Save method filters on, then checks the trees,
        /// loads the preference lookups for the logged company and sets the operator checkbox.
        /// </summary>
        private void Master_OnManualFillForm(PelnoDex.Web.Arguments.ManualOperationEventArgs args)
        {
            usuario = (UsuarioVO)args.EntityInstance;
            // Both password boxes are emptied, so stored encrypted values never reach the form.
            // Master_OnManualFillEntity treats an empty box during edit as "keep the current
            // password".
            txtSenha.Text = string.Empty;
            txtSenhaMega.Text = string.Empty;

            // This block is skipped in Detalhar (detail) mode. In other modes, if the logged user
            // is not a master or the edited login is "sysadmin", login and password are disabled,
            // but only when editing. On insert, isOperacaoEditar is false, so both fields stay
            // enabled.
            if (!Master.OperacaoTipoEnum.Equals(PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum.Detalhar))
            {
                bool isOperacaoEditar = Master.OperacaoTipoEnum == PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum.Editar;

                UsuarioVO usuarioLogado = new UsuarioVO();
                usuarioLogado = EntityUtils.FillEntity<UsuarioVO>(PageUtils.GetUsuarioLogado(this.Page), ExpressionList.New(() => usuarioLogado.Master));

                if (!usuarioLogado.Master || usuario.Login == "sysadmin")
                {
                    txtLogin.Disabled = isOperacaoEditar;
                    txtSenha.Disabled = isOperacaoEditar;
                }
            }

            // The Fill methods read the dict…TreeNodes fields, so the matching Build methods must
            // have run earlier in the same request. Otherwise those fields are null.
            FillMenuAcessosTree();
            FillEmpresaAcessosTree();
            FillRelatorioAcessosTree();
            FillWidgetAcessosTree();
            FillMenuMobileAcessosTree();
            FillCuboAcessosTree();

            // Each preference is read for the logged company and this user. The lookups below show
            // the returned entities through SearchEntity.
            VendedorVO vendedor = PreferenciaUsuarioAtendimentoBusiness.GetAtendimentoVendedor(PageUtils.GetEmpresaLogada(Page), usuario); //Carrega o vendedor
            bool isOperador = PreferenciaUsuarioAtendimentoBusiness.IsOperadorPDV(PageUtils.GetEmpresaLogada(Page), usuario); //Carrega se é operador PDV

            FinanceiroRegistradoraVO registradora = PreferenciaUsuarioFinanceiroBusiness.GetRegistradoraPadrao(PageUtils.GetEmpresaLogada(Page), usuario);
            FinanceiroTesourariaVO tesouraria = PreferenciaUsuarioFinanceiroBusiness.GetTesourariaPadrao(PageUtils.GetEmpresaLogada(Page), usuario);
            FinanceiroContaBancariaVO contaBancaria = PreferenciaUsuarioFinanceiroBusiness.GetContaBancariaPadrao(PageUtils.GetEmpresaLogada(Page), usuario);

            txtVendedor.SearchEntity(vendedor);
            txtRegistradora.SearchEntity<FinanceiroRegistradoraVO>(registradora);
            txtTesouraria.SearchEntity<FinanceiroTesourariaVO>(tesouraria);
            txtContaBancaria.SearchEntity<FinanceiroContaBancariaVO>(contaBancaria);

            // The PDV operator flag is a per-company preference, not a UsuarioVO column, so it is
            // set by hand instead of through SetDataColumn.
            chkIsOperador.Checked = isOperador;
        }

        /// <summary>
        /// AfterAdd handler for the report tree, called with the parent entry and the newly added
        /// entry. A child's TreeNode is nested under its parent's in two cases: the child is a menu
        /// whose Page is null, or the parent's dotted key path is a menu Nivel that has reports in
        /// relatorioGroupBy. Report entries carry no object, so they attach only through the second
        /// case. A menu with a page attaches only when its parent menu holds reports.
        /// </summary>
        private void OnAddRelatorioAcessosTreeNodes(DictionaryTreeNode<string, TreeNode, MenuVO> father, DictionaryTreeNode<string, TreeNode, MenuVO> current)
        {
            string fatherPath = father.GetKeyPathString(".");
            string currentPath = current.GetKeyPathString(".");

            // Example: report 45 under menu "01.03" is added at path ["01","03","45"]. Its parent
            // path "01.03" is a key of relatorioGroupBy, so the report node is nested even though
            // its object is null.
            if (!(current.Object == null || current.Object.Page != null) || (relatorioGroupBy.ContainsKey(fatherPath)))
            {
                father.Value.Nodes.Add(current.Value);
            }
        }

        /// <summary>
        /// Copies the password boxes into the entity just before it is saved. On Insert, both are
        /// always encrypted, even when left empty. On edit, a field is replaced only when the user
        /// typed something, so an empty box keeps the stored value.
        /// </summary>
        private void Master_OnManualFillEntity(PelnoDex.Web.Arguments.ManualOperationEventArgs args)
        {
            UsuarioVO entity = (UsuarioVO)args.EntityInstance;
            if (args.Operation.Equals(Operation.Insert) || !string.IsNullOrEmpty(txtSenha.Text))
                entity.Senha = EncryptUtils.Encrypt(txtSenha.Text);
            if (args.Operation.Equals(Operation.Insert) || !string.IsNullOrEmpty(txtSenhaMega.Text))
                entity.SenhaMega = EncryptUtils.Encrypt(txtSenhaMega.Text);

            // An entity with Id 0 is rejected with an exception after the passwords are set.
            // Because the method throws, IsOperationOk is not set to true.
            if (entity.Id == 0)
                throw new Exception("Não é possível editar o usuário [Sistema].");

            args.IsOperationOk = true;
        }

        /// <summary>
        /// Runs after the user row is saved and inside the same EntityManager. It warns when
        /// another user already has the same seller or register, stores the five preferences for
        /// the logged company, then rebuilds all six trees and replaces the stored access rows from
        /// the checked nodes. Finally it calls PreferenciaBusiness.InitUsuarios so the saved
        /// preferences are reloaded.
        /// </summary>
        private void Master_OnSaveEntityDependences(PelnoDex.Web.Arguments.EntityDependencesEventArgs args)
        {
            // The saved entity replaces the field, so a newly inserted user's Id is used by the
            // duplicate checks and by every Delete and Save criterion below.
            usuario = (UsuarioVO)args.FatherEntity;

            // GetEntityWithoutSearch reads the lookup's current entity without querying again. A
            // null seller or register skips the duplicate check but is still passed to
            // SetParametroConfig.
            VendedorVO vendedor = txtVendedor.GetEntityWithoutSearch<VendedorVO>();
            if (vendedor != null)
                CheckUsuariosMesmosVendedores(args, vendedor);

            FinanceiroRegistradoraVO registradora = txtRegistradora.GetEntityWithoutSearch<FinanceiroRegistradoraVO>();
            if (registradora != null)
                CheckUsuariosMesmasRegistradoras(args, registradora);

            FinanceiroTesourariaVO tesouraria = txtTesouraria.GetEntityWithoutSearch<FinanceiroTesourariaVO>();
            FinanceiroContaBancariaVO contaBancaria = txtContaBancaria.GetEntityWithoutSearch<FinanceiroContaBancariaVO>();

            bool isOperador = chkIsOperador.Checked;

            // Each call writes one named preference for this company and user through the shared
            // EntityManager. The duplicate warnings above are only message boxes, so the save
            // continues regardless.
            PreferenciaUsuarioBusiness.SetParametroConfig(args.EntityManager, PageUtils.GetEmpresaLogada(Page), usuario, "AtendimentoVendedor", vendedor, false);
            PreferenciaUsuarioBusiness.SetParametroConfig(args.EntityManager, PageUtils.GetEmpresaLogada(Page), usuario, "IsOperadorPDV", chkIsOperador.Checked, false);

            PreferenciaUsuarioBusiness.SetParametroConfig(args.EntityManager, PageUtils.GetEmpresaLogada(Page), usuario, "RegistradoraPadrao", registradora, false);
            PreferenciaUsuarioBusiness.SetParametroConfig(args.EntityManager, PageUtils.GetEmpresaLogada(Page), usuario, "TesourariaPadrao", tesouraria, false);
            PreferenciaUsuarioBusiness.SetParametroConfig(args.EntityManager, PageUtils.GetEmpresaLogada(Page), usuario, "ContaBancariaPadrao", contaBancaria, false);

            // Acessos menu
            BuildMenuAcessosTree();
            // These rebuilds, together with the menu rebuild just above, fill the lookup
            // dictionaries the Save methods need on this postback. A Save run without them would
            // throw KeyNotFoundException for every checked node.
            BuildEmpresaAcessosTree();
            BuildRelatorioAcessosTree();
            BuildWidgetAcessosTree();
            BuildMenuMobileAcessosTree();
            BuildCuboAcessosTree();

            // Every Save method deletes all of the user's rows for its area before inserting, so
            // an unchecked node is removed and nothing builds up across saves.
            SaveUsuarioMenuAcessos(args);
            SaveUsuarioEmpresaAcessos(args);
            SaveUsuarioRelatorioAcessos(args);
            SaveUsuarioWidgetAcessos(args);
            SaveUsuarioMenuMobileAcessos(args);
            SaveUsuarioCuboAcessos(args);
            args.IsOperationOk = true;
            PreferenciaBusiness.InitUsuarios(args.EntityManager);
        }


        /// <summary>
        /// Lists other users whose preference view row has this seller. The Usuario.Id !=
        /// usuario.Id condition leaves out the user being saved, so saving a user again does not
        /// flag themselves.
        /// </summary>
        private void CheckUsuariosMesmosVendedores(PelnoDex.Web.Arguments.EntityDependencesEventArgs args, VendedorVO vendedor)
        {
            UsuarioParametroVW usuarioParametroVW = new UsuarioParametroVW();
            // Only Usuario.Id and Usuario.Nome are loaded, because they are all the message needs,
            // one line per user in the form "Id - Nome".
            IList<UsuarioParametroVW> usuarios = args.EntityManager.GetAllList<UsuarioParametroVW>(
        usuarioParametroVW, ExpressionList.New(() => usuarioParametroVW.Usuario.Id, () => usuarioParametroVW.Usuario.Nome),
        DetachedCriteria.New(() => usuarioParametroVW.AtendimentoVendedor == vendedor.Id,
        () => usuarioParametroVW.Usuario.Id != usuario.Id));

            // With no matches, nothing is shown. This method never blocks the save.
            if (usuarios.Count > 0)
            {
                StringBuilder stb = new StringBuilder();
                stb.AppendLine("Os seguintes usuários tem o mesmo vendedor configurado:");
                foreach (UsuarioParametroVW usuarioParametro in usuarios)
                {
                    stb.AppendLine(string.Format("{0} - {1}", usuarioParametro.Usuario.Id, usuarioParametro.Usuario.Nome));
                }

                ControlUtils.ShowMessageBox(stb.ToString());
            }
        }

        /// <summary>
        /// Same check as CheckUsuariosMesmosVendedores, run against the RegistradoraPadrao column
        /// of the preference view.
        /// </summary>
        private void CheckUsuariosMesmasRegistradoras(PelnoDex.Web.Arguments.EntityDependencesEventArgs args, FinanceiroRegistradoraVO registradora)
        {
            UsuarioParametroVW usuarioParametroVW = new UsuarioParametroVW();
            IList<UsuarioParametroVW> usuarios = args.EntityManager.GetAllList<UsuarioParametroVW>(
        usuarioParametroVW, ExpressionList.New(() => usuarioParametroVW.Usuario.Id, () => usuarioParametroVW.Usuario.Nome),
        DetachedCriteria.New(() => usuarioParametroVW.RegistradoraPadrao == registradora.Id,
        () => usuarioParametroVW.Usuario.Id != usuario.Id));

            if (usuarios.Count > 0)
            {
                StringBuilder stb = new StringBuilder();
                stb.AppendLine("Os seguintes usuários tem a mesma registradora configurada:");
                foreach (UsuarioParametroVW usuarioParametro in usuarios)
                {
                    stb.AppendLine(string.Format("{0} - {1}", usuarioParametro.Usuario.Id, usuarioParametro.Usuario.Nome));
                }

                ControlUtils.ShowMessageBox(stb.ToString());
            }
        }

        /// <summary>
        /// Requires a default company. Setting IsCanceled stops the master page's save, and the
        /// error text tells the user what to fill in.
        /// </summary>
        private void Master_OnValidateFormFields(PelnoDex.Web.Arguments.ValidateFormFieldsEventArgs args)
        {
            EmpresaVO empresa = txtEmpresa.GetEntity<EmpresaVO>();
            if (empresa == null)
            {
                args.IsCanceled = true;
                ControlUtils.ShowApplicationError("Preencha a empresa padrão.");
            }
        }
        #endregion


        #region Master


        /// <summary>
        /// AfterAdd handler for the desktop menu tree. Every child's TreeNode is placed under its
        /// parent's, so the Ext.Net tree mirrors the dotted Nivel hierarchy.
        /// </summary>
        private void OnAddMenuAcessosTreeNodes(DictionaryTreeNode<string, TreeNode, object> father, DictionaryTreeNode<string, TreeNode, object> current)
        {
            father.Value.Nodes.Add(current.Value);
        }

        /// <summary>
        /// Builds the desktop menu tree from the cached menus of the logged company. Nodes are
        /// keyed by Nivel, for example "01.02", which is split into ["01","02"] so they nest, while
        /// menuDictionary maps each Nivel to its MenuVO for SaveUsuarioMenuAcessos. The top-level
        /// entries go under a synthetic "Menus" root that Save skips. The catch only rethrows, so
        /// errors reach the caller unchanged.
        /// </summary>
        private void BuildMenuAcessosTree()
        {
            try
            {
                InitMenuCriterias();
                dictMenuAcessosTreeNodes = new DictionaryTree<string, TreeNode>();
                dictMenuAcessosTreeNodes.AfterAdd += new Action<DictionaryTreeNode<string, TreeNode, object>, DictionaryTreeNode<string, TreeNode, object>>(OnAddMenuAcessosTreeNodes);

                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
                // Reads the repository's per-company menu map with the logged company's
                // PrimaryKey. A company missing from that map makes the indexer throw.
                Dictionary<double, MenuVO> menus = PelnoDexRepository.MenusPorEmpresa[empresa.PrimaryKey];

                foreach (MenuVO menu in menus.Values)
                {
                    // Mobile menus are left out here because BuildMenuMobileAcessosTree shows them
                    // in their own tab.
                    if (menu.IsMobile)
                        continue;

                    TreeNode nodeId = new TreeNode()
                    {
                        Text = string.Format("{0:0} - {1}", menu.Id, menu.Descricao),
                        Checked = ThreeStateBool.False,
                        NodeID = menu.Nivel
                    };

                    // Example: a menu with Id 12, Descricao "Vendas" and Nivel "03.01" is shown as
                    // "12 - Vendas". It is added at path ["03","01"], which nests it under the
                    // "03" entry, and its NodeID is "03.01".
                    dictMenuAcessosTreeNodes.Add(menu.Nivel.Split('.'), nodeId);
                    // Add throws if two menus share a Nivel. The node id must be unique for
                    // SaveUsuarioMenuAcessos to map a checked node back to one menu.
                    menuDictionary.Add(menu.Nivel, menu);
                }

                TreeNode rootNode = new TreeNode()
                {
                    NodeID = rootMenuAcessoNodeName,
                    Text = "Menus",
                    Checked = ThreeStateBool.False,
                    Expanded = true
                };

                // Only the tree's top-level entries are copied under the root. Deeper levels come
                // along because AfterAdd already nested them inside these TreeNodes.
                rootNode.Nodes.AddRange(dictMenuAcessosTreeNodes.Root.Nodes.Select(x => x.Value.Value));
                treePanelMenuAcessos.Root.Add(rootNode);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Checks every menu node whose Nivel matches one of the user's stored menu accesses. The
        /// root is checked only when the number of nodes equals the number of stored rows, for
        /// example 40 nodes and 40 rows. The AfterRender script has the client run
        /// updateCheckSelection once the tree is drawn.
        /// </summary>
        private void FillMenuAcessosTree()
        {
            UsuarioAcessoMenuVO menuAcessoVO = new UsuarioAcessoMenuVO();
            // ToDictionary throws if two stored rows point at menus with the same Nivel. Keying by
            // Nivel matches the NodeID used in BuildMenuAcessosTree.
            Dictionary<string, UsuarioAcessoMenuVO> usuarioMenuDict = EntityUtils.GetAll(menuAcessoVO, () => menuAcessoVO.Usuario.Id == usuario.Id)
                                                                                  .ToDictionary(x => x.Menu.Nivel);

            List<TreeNode> nodes = dictMenuAcessosTreeNodes.GetSortedValues();
            foreach (TreeNode n in nodes)
            {
                if (usuarioMenuDict.ContainsKey(n.NodeID))
                {
                    n.Checked = ThreeStateBool.True;
                }
            }

            // Stored rows for menus that are no longer in the tree still count toward
            // usuarioMenuDict.Count, so this comparison is by count only.
            if (nodes.Count == usuarioMenuDict.Count)
                treePanelMenuAcessos.Root.Primary.Checked = ThreeStateBool.True;

            // The handler runs in the browser after the tree renders, so the check state set on
            // the server is reapplied on the client.
            treePanelMenuAcessos.Listeners.AfterRender.Handler = "this.updateCheckSelection();";
        }

        /// <summary>
        /// Turns the checked nodes posted by the client into UsuarioAcessoMenuVO rows. Every
        /// checked node except the root is mapped through menuDictionary, all of the user's
        /// existing rows are deleted, and one row with Permissao true is saved per mapped menu.
        /// </summary>
        private void SaveUsuarioMenuAcessos(PelnoDex.Web.Arguments.EntityDependencesEventArgs args)
        {
            Dictionary<string, MenuVO> permitidosDict = new Dictionary<string, MenuVO>();
            // CheckedNodes can be null when nothing is checked. The delete below still runs, so
            // clearing every box removes all of the user's menu access.
            if (treePanelMenuAcessos.CheckedNodes != null)
            {
                // Dictionary com os nodes que estao marcados (permitidos) pelo usuario
                foreach (SubmittedNode n in treePanelMenuAcessos.CheckedNodes)
                {
                    if (n.NodeID != rootMenuAcessoNodeName)
                    {
                        // Add throws if the same node id is posted twice, and the indexer throws
                        // for an id the current build did not produce.
                        permitidosDict.Add(n.NodeID, menuDictionary[n.NodeID]);
                    }
                }
            }


            var menuAcessoVO = new UsuarioAcessoMenuVO();
            // The delete and the inserts share args.EntityManager, the same one used to save the
            // user.
            args.EntityManager.Delete(menuAcessoVO, EntityUtils.GetCriteria(() => menuAcessoVO.Usuario.Id == usuario.Id));

            foreach (var item in permitidosDict)
            {
                UsuarioAcessoMenuVO usuarioMenu = new UsuarioAcessoMenuVO();
                usuarioMenu.Menu = item.Value;
                // Here the user comes from args.FatherEntity. Other Save methods use the usuario
                // field, which Master_OnSaveEntityDependences set from the same FatherEntity.
                usuarioMenu.Usuario = (UsuarioVO)args.FatherEntity;
                usuarioMenu.Permissao = true;

                args.EntityManager.Save(usuarioMenu);
            }

            args.IsOperationOk = true;
        }

        /// <summary>
        /// Builds a flat tree of all companies ordered by Id, with no AfterAdd handler, since
        /// PrimaryKey has no path structure. Each node's id is the company's PrimaryKey, and
        /// empresaDictionary maps it back to the EmpresaVO for SaveUsuarioEmpresaAcessos.
        /// </summary>
        private void BuildEmpresaAcessosTree()
        {
            dictEmpresaAcessosTreeNodes = new DictionaryTree<string, TreeNode>();

            EmpresaVO empresaVO = new EmpresaVO();
            // This lists every company, not only the logged one, because these nodes grant access
            // across companies.
            IList<EmpresaVO> empresas = EntityUtils.GetAllSorted(empresaVO, new OrderBy(() => empresaVO.Id));

            foreach (EmpresaVO empresa in empresas)
            {
                TreeNode nodeId = new TreeNode()
                {
                    Text = string.Format("{0:0} - {1}", empresa.Id, empresa.PessoaJuridica.Pessoa.ApelidoFantasia),
                    Checked = ThreeStateBool.False,
                    NodeID = empresa.PrimaryKey
                };

                // The node text reads PessoaJuridica.Pessoa.ApelidoFantasia, so each company needs
                // that chain loaded. A null link along it throws here.
                dictEmpresaAcessosTreeNodes.Add(empresa.PrimaryKey, nodeId);
                empresaDictionary.Add(empresa.PrimaryKey, empresa);
            }

            TreeNode rootNode = new TreeNode()
            {
                NodeID = rootEmpresaAcessoNodeName,
                Text = "Empresas",
                Checked = ThreeStateBool.False,
                Expanded = true
            };

            rootNode.Nodes.AddRange(dictEmpresaAcessosTreeNodes.Root.Nodes.Select(x => x.Value.Value));
            treePanelEmpresaAcessos.Root.Add(rootNode);
        }

        /// <summary>
        /// Same check-and-count scheme as FillMenuAcessosTree, keyed by the company PrimaryKey that
        /// BuildEmpresaAcessosTree used as NodeID.
        /// </summary>
        private void FillEmpresaAcessosTree()
        {
            UsuarioAcessoEmpresaVO acessoEmpresaVO = new UsuarioAcessoEmpresaVO();
            Dictionary<string, UsuarioAcessoEmpresaVO> empresaDict = EntityUtils.GetAll(acessoEmpresaVO, () => acessoEmpresaVO.Usuario.Id == usuario.Id)
                                                                                .ToDictionary(x => x.Empresa.PrimaryKey);

            List<TreeNode> nodes = dictEmpresaAcessosTreeNodes.GetSortedValues();
            foreach (TreeNode n in nodes)
            {
                if (empresaDict.ContainsKey(n.NodeID))
                {
                    n.Checked = ThreeStateBool.True;
                }
            }

            // The root is marked checked when the number of company nodes equals the number of
            // stored company accesses.
            if (nodes.Count == empresaDict.Count)
                treePanelEmpresaAcessos.Root.Primary.Checked = ThreeStateBool.True;

            treePanelEmpresaAcessos.Listeners.AfterRender.Handler = "this.updateCheckSelection();";
        }

        /// <summary>
        /// Deletes all of the user's company accesses and saves one row per checked company node,
        /// skipping the root. Node ids are resolved through empresaDictionary.
        /// </summary>
        private void SaveUsuarioEmpresaAcessos(PelnoDex.Web.Arguments.EntityDependencesEventArgs args)
        {
            Dictionary<string, EmpresaVO> permitidosDict = new Dictionary<string, EmpresaVO>();
            if (treePanelEmpresaAcessos.CheckedNodes != null)
            {
                foreach (SubmittedNode n in treePanelEmpresaAcessos.CheckedNodes)
                {
                    if (n.NodeID != rootEmpresaAcessoNodeName)
                    {
                        permitidosDict.Add(n.NodeID, empresaDictionary[n.NodeID]);
                    }
                }
            }

            UsuarioAcessoEmpresaVO empresaAcessoVO = new UsuarioAcessoEmpresaVO();
            // The delete runs even when nothing was checked, which leaves the user with no company
            // access rows.
            args.EntityManager.Delete(empresaAcessoVO, EntityUtils.GetCriteria(() => empresaAcessoVO.Usuario.Id == usuario.Id));

            foreach (var item in permitidosDict)
            {
                UsuarioAcessoEmpresaVO usuarioEmpresa = new UsuarioAcessoEmpresaVO();
                usuarioEmpresa.Empresa = item.Value;
                usuarioEmpresa.Usuario = usuario;
                usuarioEmpresa.Permissao = true;

                args.EntityManager.Save(usuarioEmpresa);
            }

            args.IsOperationOk = true;
        }

        /// <summary>
        /// Builds the report tree. Menus matching menuCriteriaExpression form folders, reports
        /// linked to a menu sit under their menu's Nivel, and reports with no menu sit directly
        /// under the root. Every report node gets an "Envia E-mail" child. relatorioDictionary maps
        /// each report node id to its RelatorioVO, and SaveUsuarioRelatorioAcessos relies on it.
        /// </summary>
        private void BuildRelatorioAcessosTree()
        {
            InitMenuCriterias();
            dictRelatorioAcessosTreeNodes = new DictionaryTree<string, TreeNode, MenuVO>();
            dictRelatorioAcessosTreeNodes.AfterAdd += new Action<DictionaryTreeNode<string, TreeNode, MenuVO>, DictionaryTreeNode<string, TreeNode, MenuVO>>(OnAddRelatorioAcessosTreeNodes);

            MenuVO menuVO = new MenuVO();

            // The menus are loaded sorted by Nivel, so levels are added in order. Only menus
            // matching the accumulated criteria, currently IsMenu == true, become folders.
            IList<MenuVO> menus = EntityUtils.GetAllSorted(menuVO, OrderBy.New(() => menuVO.Nivel), menuCriteriaExpression.ToArray());

            RelatorioVO relatorioVO = new RelatorioVO();

            // Pega todos os relatórios que estão agrupados em menu (que possuem menu)
            IList<RelatorioVO> relatoriosFilhos = EntityUtils.GetAllSorted(relatorioVO,
                                                                           new OrderBy(() => relatorioVO.Menu.Nivel),
                                                                           () => relatorioVO.Menu != null);
            // Grouping by Menu.Nivel must happen before the menus are added, because AfterAdd
            // reads relatorioGroupBy while nodes are attached.
            relatorioGroupBy = relatoriosFilhos.GroupBy(item => item.Menu.Nivel).ToDictionary(item => item.Key);

            foreach (MenuVO menu in menus)
            {
                TreeNode nodeId = new TreeNode()
                {
                    Text = string.Format("{0:0} - {1}", menu.Id, menu.Descricao)
                    , NodeID = menu.Nivel
                    , IconCls = "css-class-icon-relatorio-folder"
                };

                // Menu entries are added with the MenuVO as their object.
                // OnAddRelatorioAcessosTreeNodes uses it to tell folders from reports, and
                // FillRelatorioAcessosTree uses it to hide empty folders.
                dictRelatorioAcessosTreeNodes.Add(menu.Nivel.Split('.'), nodeId, menu);
                relatorioMenusDictionary.Add(menu.Nivel, menu);
            }

            // Example: report Id 45 under menu Nivel "01.03" gets NodeID "01.03.45", given that
            // FormatString yields "45". Its e-mail child gets "01.03.45.Email". The text starts
            // with "R45".
            foreach (RelatorioVO relatorio in relatoriosFilhos)
            {
                TreeNode relatorioNode = new TreeNode()
                {
                    Text = string.Format("R{4:0} - {0} - {1} - {2} - {3}", relatorio.Titulo, relatorio.Descricao, relatorio.Menu.Nivel, relatorio.Menu.Descricao, relatorio.Id)
                    , Checked = ThreeStateBool.False
                    , NodeID = relatorio.Menu.Nivel + "." + FormaterUtils.FormatString(relatorio.Id)
                    , Icon = Icon.None
                    , IconFile = ""
                };

                // The e-mail node is attached straight to the report's TreeNode and is never added
                // to the dictionary tree. FillRelatorioAcessosTree therefore reaches it only as
                // the report's first child.
                TreeNode emailNode = new TreeNode()
                {
                    Text = string.Format("Envia E-mail")
                    , Checked = ThreeStateBool.False
                    , NodeID = relatorio.Menu.Nivel + "." + FormaterUtils.FormatString(relatorio.Id) + ".Email"
                    , Icon = Icon.None
                    , IconFile = ""
                };
                relatorioNode.Nodes.Add(emailNode);

                // Report entries are added without an object, so AfterAdd nests them only when
                // their parent path is a menu Nivel with reports.
                dictRelatorioAcessosTreeNodes.Add((relatorio.Menu.Nivel + "." + FormaterUtils.FormatString(relatorio.Id)).Split('.'), relatorioNode);
                // The key equals the node's NodeID, so SaveUsuarioRelatorioAcessos can look a
                // checked report up directly, or after removing the ".Email" suffix.
                relatorioDictionary.Add(relatorio.Menu.Nivel + "." + FormaterUtils.FormatString(relatorio.Id), relatorio);
            }

            TreeNode rootNode = new TreeNode()
            {
                NodeID = rootRelatorioAcessoNodeName
                , Text = "Relatórios"
                , IconCls = "css-class-icon-relatorio-folder"
                , IconFile = ""
                , Checked = ThreeStateBool.False
                , Expanded = true
            };

            // Menus and menu-linked reports are copied under the root before the reports without a
            // menu are appended below.
            rootNode.Nodes.AddRange(dictRelatorioAcessosTreeNodes.Root.Nodes.Select(x => x.Value.Value));

            // Pega todos os relatórios que não estão agrupados em menu
            IList<RelatorioVO> relatoriosPai = EntityUtils.GetAllSorted(relatorioVO,
                                                                           new OrderBy(() => relatorioVO.Menu.Nivel),
                                                                           () => relatorioVO.Menu == null);

            // Reports without a menu use their formatted Id alone as node id, for example "45" and
            // "45.Email". The id has no dot, so it does not collide with a menu Nivel path unless
            // a top-level menu Nivel equals that Id text.
            foreach (RelatorioVO relatorio in relatoriosPai)
            {
                TreeNode relatorioNode = new TreeNode()
                {
                    Text = string.Format("{2:0} - {0} - {1}", relatorio.Titulo, relatorio.Descricao, relatorio.Id)
                    , Checked = ThreeStateBool.False
                    , NodeID = FormaterUtils.FormatString(relatorio.Id)
                    , Icon = Icon.None
                    , IconFile = ""
                };

                TreeNode emailNode = new TreeNode()
                {
                    Text = string.Format("Envia E-mail")
                    , Checked = ThreeStateBool.False
                    , NodeID = FormaterUtils.FormatString(relatorio.Id) + ".Email"
                    , Icon = Icon.None
                    , IconFile = ""
                };
                relatorioNode.Nodes.Add(emailNode);

                // The key is added as a single segment and the node is also added to rootNode by
                // hand. A single-segment entry has the dictionary tree's root as its parent, which
                // this method never copies from again.
                dictRelatorioAcessosTreeNodes.Add(FormaterUtils.FormatString(relatorio.Id), relatorioNode);
                relatorioDictionary.Add(FormaterUtils.FormatString(relatorio.Id), relatorio);
                rootNode.Nodes.Add(relatorioNode);
            }

            treePanelRelatorioAcessos.Root.Add(rootNode);
        }

        /// <summary>
        /// Checks stored report accesses and their e-mail flag, then hides folder entries that have
        /// nothing under them. The lookup key is rebuilt with the same rule as the NodeIDs: menu
        /// Nivel plus "." plus the formatted Id, or the formatted Id alone when the report has no
        /// menu.
        /// </summary>
        private void FillRelatorioAcessosTree()
        {
            UsuarioAcessoRelatorioVO acessoRelatorioVO = new UsuarioAcessoRelatorioVO();
            // Only the menu Nivel, report Id and IsEnviaEmail are loaded, which is all the key and
            // the e-mail check need. Two rows for the same report make ToDictionary throw.
            Dictionary<string, UsuarioAcessoRelatorioVO> relatorioDict =
                EntityUtils.GetAll(acessoRelatorioVO,
                                   ExpressionList.New(() => acessoRelatorioVO.Relatorio.Menu.Nivel, () => acessoRelatorioVO.Relatorio.Id, () => acessoRelatorioVO.IsEnviaEmail),
                                   DetachedCriteria.New(() => acessoRelatorioVO.Usuario.Id == usuario.Id))
                           .ToDictionary(x => x.Relatorio.Menu != null ? x.Relatorio.Menu.Nivel + "." + FormaterUtils.FormatString(x.Relatorio.Id) : FormaterUtils.FormatString(x.Relatorio.Id));

            List<TreeNode> nodes = dictRelatorioAcessosTreeNodes.GetSortedValues();
            foreach (TreeNode n in nodes)
            {
                if (relatorioDict.ContainsKey(n.NodeID))
                {
                    UsuarioAcessoRelatorioVO usuarioRelatorio = relatorioDict[n.NodeID];
                    n.Checked = ThreeStateBool.True;
                    // The first child of a report node is the e-mail node created in
                    // BuildRelatorioAcessosTree, so it is checked when the stored access has
                    // IsEnviaEmail set.
                    if (usuarioRelatorio.IsEnviaEmail)
                        n.Nodes.First().Checked = ThreeStateBool.True;
                }

                // The dictionary tree is looked up by the node's id split on '.'. A childless
                // entry that carries a MenuVO is a folder with no reports, and its node is hidden.
                // Reports have no object, so they are never hidden here.
                var nodo = dictRelatorioAcessosTreeNodes.Get(n.NodeID.Split('.'));
                if (nodo.Nodes.Count == 0)
                {
                    if (nodo.Object != null)
                    {
                        nodo.Value.Hidden = true;
                    }
                }
            }

            // The root counts as fully checked when the number of tree entries, folders included,
            // equals the number of stored report accesses.
            if (nodes.Count == relatorioDict.Count)
            {
                treePanelRelatorioAcessos.Root.Primary.Checked = ThreeStateBool.True;
            }

            treePanelRelatorioAcessos.Listeners.AfterRender.Handler = "this.updateCheckSelection();";
        }

        /// <summary>
        /// Builds one access per checked report from the posted nodes. A checked e-mail node maps
        /// to its report with IsEnviaEmail true, and a checked report node maps to itself with
        /// IsEnviaEmail false. All existing report accesses of the user are then deleted, and each
        /// entry is saved with Permissao true.
        /// </summary>
        private void SaveUsuarioRelatorioAcessos(PelnoDex.Web.Arguments.EntityDependencesEventArgs args)
        {
            Dictionary<string, dynamic> permitidosDict = new Dictionary<string, dynamic>();
            if (treePanelRelatorioAcessos.CheckedNodes != null)
            {
                foreach (SubmittedNode n in treePanelRelatorioAcessos.CheckedNodes)
                {
                    if (n.NodeID != rootRelatorioAcessoNodeName)
                    {
                        // Example: "01.03.45.Email" becomes "01.03.45" after Replace, and
                        // relatorioDictionary["01.03.45"] gives the report. An e-mail node checked
                        // without its report still grants the report.
                        if (n.NodeID.EndsWith("Email"))
                        {
                            String id = n.NodeID.Replace(".Email", "");
                            dynamic relat = new System.Dynamic.ExpandoObject();
                            relat.Relatorio = relatorioDictionary[id];
                            relat.IsEnviaEmail = true;

                            // The indexer overwrites, so when the report node was already added
                            // earlier in CheckedNodes, its entry is upgraded to send e-mail.
                            permitidosDict[id] = relat;
                        }
                        else
                        {
                            dynamic relat = new System.Dynamic.ExpandoObject();
                            relat.Relatorio = relatorioDictionary[n.NodeID];
                            relat.IsEnviaEmail = false;

                            // Add throws if the key is already present.
                            permitidosDict.Add(n.NodeID, relat);
                        }
                    }
                }
            }

            UsuarioAcessoRelatorioVO relatorioAcessoVO = new UsuarioAcessoRelatorioVO();
            // All report rows for the user are deleted before the loop saves the new set, in the
            // same EntityManager.
            args.EntityManager.Delete(relatorioAcessoVO, EntityUtils.GetCriteria(() => relatorioAcessoVO.Usuario.Id == usuario.Id));

            foreach (var item in permitidosDict)
            {
                dynamic rel = item.Value;
                // The local named usuario shadows the field within this loop. this.usuario on the
                // next lines is the user being saved.
                UsuarioAcessoRelatorioVO usuario = new UsuarioAcessoRelatorioVO();
                usuario.Relatorio = (RelatorioVO)rel.Relatorio;
                usuario.Usuario = this.usuario;
                usuario.Permissao = true;
                usuario.IsEnviaEmail = rel.IsEnviaEmail;

                args.EntityManager.Save(usuario);
            }

            args.IsOperationOk = true;
        }

        /// <summary>
        /// Builds a two-level widget tree: the root, one node per page that owns widgets (id
        /// "page|" plus the page key), then the widgets under each page. Widgets are read with a
        /// separate EntityManager that is disposed before the tree is built. Widget 4 is offered
        /// only when the logged company's person has an address marked Padrao, as the inline
        /// comments say.
        /// </summary>
        private void BuildWidgetAcessosTree()
        {
            TreeNode rootNode = new TreeNode()
            {
                NodeID = rootWidgetAcessoNodeName,
                Text = "Widgets",
                Checked = ThreeStateBool.False,
                Expanded = true
            };

            dictWidgetAcessosTreeNodes = new DictionaryTree<string, TreeNode>();

            IList<WidgetVO> widgets;
            // This EntityManager is created just for this read and disposed by the using block. It
            // is separate from the save transaction.
            using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                WidgetVO widgetVO = new WidgetVO();
                widgets = entityManager.GetAllList<WidgetVO>(widgetVO, ExpressionList.New(() => widgetVO, () => widgetVO.Page));
            }

            // Grouping by Page.Id requires every widget to have its Page loaded, which the
            // ExpressionList above requests. A widget with a null Page throws here.
            var widgetsByPage = widgets.GroupBy(x => x.Page.Id);
            
            foreach (var widgetGroup in widgetsByPage)
            {
                PageVO parentPage = widgetGroup.First().Page;

                TreeNode pageTreeNode = new TreeNode()
                {
                    Text = string.Format("{0:0} - {1}", parentPage.Id, parentPage.Descricao),
                    Checked = ThreeStateBool.False,
                    NodeID = "page|" + parentPage.PrimaryKey
                };

                rootNode.Nodes.Add(pageTreeNode);

                foreach (WidgetVO widget in widgetGroup)
                {
                    try
                    {
                        // Inside the foreach, continue skips only this widget. Any failure while
                        // loading the company or its address also skips it instead of aborting the
                        // tree.
                        if (widget.Id == 4)
                        {
                            try
                            {
                                EmpresaVO empresaLogada = new EmpresaVO();
                                empresaLogada = EntityUtils.FillEntity<EmpresaVO>(PageUtils.GetEmpresaLogada(this.Page));

                                PessoaEnderecoVO pessoaEndereco = new PessoaEnderecoVO();
                                DetachedCriteria criteria = EntityUtils.GetCriteria(() => pessoaEndereco.Pessoa.Id == empresaLogada.PessoaJuridica.Pessoa.Id,
                                                                                () => pessoaEndereco.Padrao == true);

                                // GetEntityByCriteria returns the default address, and a null
                                // result leads to the skip below.
                                pessoaEndereco = EntityUtils.GetEntityByCriteria<PessoaEnderecoVO>(pessoaEndereco, criteria);

                                // Se não tiver endereço padrão na empresa logada não exibe como acesso
                                if (pessoaEndereco is null)
                                    continue;
                            }
                            catch
                            {
                                // Caso dê algum erro, não exibe como acesso
                                continue;
                            }
                        }


                        TreeNode nodeId = new TreeNode()
                        {
                            Text = string.Format("{0:0} - {1}", widget.Id, widget.Descricao),
                            Checked = ThreeStateBool.False,
                            NodeID = widget.PrimaryKey
                        };

                        // Widget ids go into the dictionary tree as a single segment, so
                        // GetSortedValues in FillWidgetAcessosTree returns widget nodes only,
                        // never page nodes.
                        dictWidgetAcessosTreeNodes.Add(widget.PrimaryKey, nodeId);
                        widgetDictionary.Add(widget.PrimaryKey, widget);
                        // The node is attached to its page node by hand, because this dictionary
                        // tree has no AfterAdd handler.
                        pageTreeNode.Nodes.Add(nodeId);
                    }
                    catch
                    {
                        throw;
                    }
                }
            }

            treePanelWidgetAcessos.Root.Add(rootNode);
        }

        /// <summary>
        /// Checks the widget nodes that have a stored access with Permissao true for this user.
        /// Page nodes are not checked here.
        /// </summary>
        private void FillWidgetAcessosTree()
        {
            UsuarioAcessoWidgetVO widgetAcessoVO = new UsuarioAcessoWidgetVO();
            DetachedCriteria widgetCriteria = EntityUtils.GetCriteria(() => widgetAcessoVO.Usuario.Id == usuario.Id,
                                                                          () => widgetAcessoVO.Permissao == true);

            Dictionary<string, UsuarioAcessoWidgetVO> widgetDict = EntityUtils.GetAll(widgetAcessoVO, widgetCriteria)
                                                                               .ToDictionary(x => x.Widget.PrimaryKey);

            List<TreeNode> nodesSorted = dictWidgetAcessosTreeNodes.GetSortedValues();


            foreach (TreeNode node in nodesSorted)
            {
                if (widgetDict.ContainsKey(node.NodeID))
                {
                    node.Checked = ThreeStateBool.True;
                }
            }

            // The root is marked checked when the widget node count equals the number of stored
            // permitted accesses.
            if (nodesSorted.Count == widgetDict.Count)
                treePanelWidgetAcessos.Root.Primary.Checked = ThreeStateBool.True;

            treePanelWidgetAcessos.Listeners.AfterRender.Handler = "this.updateCheckSelection();";
        }

        /// <summary>
        /// Saves widget accesses while keeping each user's dashboard layout. The existing
        /// UsuarioConfigWidgetVO rows are read first. Then the configs and accesses are deleted,
        /// and every checked widget gets a new access plus a copy of its old config when one
        /// existed. Page-node ids are skipped.
        /// </summary>
        private void SaveUsuarioWidgetAcessos(PelnoDex.Web.Arguments.EntityDependencesEventArgs args)
        {
            Dictionary<string, WidgetVO> permitidosDict = new Dictionary<string, WidgetVO>();
            if (treePanelWidgetAcessos.CheckedNodes != null)
            {
                foreach (SubmittedNode n in treePanelWidgetAcessos.CheckedNodes)
                {
                    // Page nodes have ids starting with "page", so they and the root are dropped.
                    // Only widget keys reach widgetDictionary.
                    if (n.NodeID != rootWidgetAcessoNodeName && !n.NodeID.StartsWith("page"))
                    {
                        permitidosDict.Add(n.NodeID, widgetDictionary[n.NodeID]);
                    }
                }
            }

            // busca os widgets atuais do usuário
            UsuarioConfigWidgetVO widgetConfigAtual = new UsuarioConfigWidgetVO();
            DetachedCriteria criteria = EntityUtils.GetCriteria(() => widgetConfigAtual.UsuarioAcessoWidget.Usuario.Id == usuario.Id);
            // The configs are read before either delete. They are then removed before the access
            // rows, because the delete criterion goes through UsuarioAcessoWidget.Usuario and
            // would match nothing once those access rows were gone.
            var widgetConfigList = args.EntityManager.GetAllList<UsuarioConfigWidgetVO>(widgetConfigAtual, criteria);

            // limpa as configurações
            args.EntityManager.Delete(widgetConfigAtual, EntityUtils.GetCriteria(() => widgetConfigAtual.UsuarioAcessoWidget.Usuario.Id == usuario.Id));

            // limpa os acessos
            UsuarioAcessoWidgetVO widgetAcessoVO = new UsuarioAcessoWidgetVO();
            args.EntityManager.Delete(widgetAcessoVO, EntityUtils.GetCriteria(() => widgetAcessoVO.Usuario.Id == usuario.Id));

            foreach (var item in permitidosDict)
            {
                UsuarioAcessoWidgetVO acesso = new UsuarioAcessoWidgetVO();
                acesso.Widget = item.Value;
                acesso.Usuario = usuario;
                acesso.Permissao = true;

                args.EntityManager.Save(acesso);

                // A config row is saved only when the user had one for this widget. A newly
                // granted widget gets an access row and no config.
                UsuarioConfigWidgetVO widget = new UsuarioConfigWidgetVO();
                widget.UsuarioAcessoWidget = acesso;

                // The loop matches old configs to the new access by Widget.Id, copies the display
                // settings, saves one config, and breaks at the first match.
                foreach (UsuarioConfigWidgetVO config in widgetConfigList)
                {
                    if (config.UsuarioAcessoWidget.Widget.Id == acesso.Widget.Id)
                    {
                        // Exibir comes from the first config for this widget, which is the same
                        // row as config because the loop stops at the first match.
                        widget.Exibir = widgetConfigList.Where(x => x.UsuarioAcessoWidget.Widget.Id == widget.UsuarioAcessoWidget.Widget.Id).First().Exibir;
                        widget.ColumnIndex = config.ColumnIndex;
                        widget.Position = config.Position;
                        widget.ConfigJson = config.ConfigJson;

                        args.EntityManager.Save(widget);

                        break;
                    }
                }
            }

            args.IsOperationOk = true;
        }

        #region MenuMobile


        /// <summary>
        /// AfterAdd handler for the mobile menu tree. It nests each child's TreeNode under its
        /// parent's, as in the desktop menu tree.
        /// </summary>
        private void OnAddMobileAcessosTreeNodes(DictionaryTreeNode<string, TreeNode, object> father, DictionaryTreeNode<string, TreeNode, object> current)
        {
            father.Value.Nodes.Add(current.Value);
        }

        /// <summary>
        /// Builds the mobile menu tree from the menus with IsMobile true, keyed by the Nivel
        /// segments as in the desktop tree. mobileDictionary maps each Nivel to its menu for
        /// SaveUsuarioMenuMobileAcessos.
        /// </summary>
        private void BuildMenuMobileAcessosTree()
        {
            try
            {
                // This appends to mobileCriteriaExpression and sets MenuMobileOrderBy. The query
                // below filters on IsMobile == true through its own criteria.
                InitMenuMobileCriterias();
                dictMenuAcessosMobileTreeNodes = new DictionaryTree<string, TreeNode>();
                dictMenuAcessosMobileTreeNodes.AfterAdd += new Action<DictionaryTreeNode<string, TreeNode, object>, DictionaryTreeNode<string, TreeNode, object>>(OnAddMobileAcessosTreeNodes);

                MenuVO menuVO = new MenuVO();
                // This query has no ordering. Menus arrive in whatever order the query returns.
                IList<MenuVO> menus = EntityUtils.GetAll(menuVO, EntityUtils.GetCriteria(() => menuVO.IsMobile == true));

                foreach (MenuVO menu in menus)
                {
                    TreeNode nodeId = new TreeNode()
                    {
                        Text = string.Format("{0:0} - {1}", menu.Id, menu.Descricao),
                        Checked = ThreeStateBool.False,
                        NodeID = menu.Nivel
                    };

                    dictMenuAcessosMobileTreeNodes.Add(menu.Nivel.Split('.'), nodeId);
                    mobileDictionary.Add(menu.Nivel, menu);
                }

                TreeNode rootNode = new TreeNode()
                {
                    NodeID = rootMenuAcessoMobileName,
                    Text = "Menus",
                    Checked = ThreeStateBool.False,
                    Expanded = true
                };

                rootNode.Nodes.AddRange(dictMenuAcessosMobileTreeNodes.Root.Nodes.Select(x => x.Value.Value));
                treePanelMenuAcessosMobile.Root.Add(rootNode);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same scheme as FillMenuAcessosTree, reading UsuarioAcessoMenuMobileVO rows keyed by
        /// Menu.Nivel.
        /// </summary>
        private void FillMenuMobileAcessosTree()
        {
            UsuarioAcessoMenuMobileVO menuAcessoVO = new UsuarioAcessoMenuMobileVO();
            Dictionary<string, UsuarioAcessoMenuMobileVO> usuarioMenuDict = EntityUtils.GetAll(menuAcessoVO, () => menuAcessoVO.Usuario.Id == usuario.Id)
                                                                                  .ToDictionary(x => x.Menu.Nivel);

            List<TreeNode> nodes = dictMenuAcessosMobileTreeNodes.GetSortedValues();
            foreach (TreeNode n in nodes)
            {
                if (usuarioMenuDict.ContainsKey(n.NodeID))
                {
                    n.Checked = ThreeStateBool.True;
                }
            }

            if (nodes.Count == usuarioMenuDict.Count)
                treePanelMenuAcessosMobile.Root.Primary.Checked = ThreeStateBool.True;

            treePanelMenuAcessosMobile.Listeners.AfterRender.Handler = "this.updateCheckSelection();";
        }

        /// <summary>
        /// Salvar Menu Acessos
        /// </summary>
        /// <param name="args"></param>
        private void SaveUsuarioMenuMobileAcessos(PelnoDex.Web.Arguments.EntityDependencesEventArgs args)
        {
            // Mirrors SaveUsuarioMenuAcessos for mobile menus. The root is skipped, ids are
            // resolved through mobileDictionary, old rows are deleted and one row is saved per
            // checked menu.
            Dictionary<string, MenuVO> permitidosDict = new Dictionary<string, MenuVO>();
            if (treePanelMenuAcessosMobile.CheckedNodes != null)
            {
                // Dictionary com os nodes que estao marcados (permitidos) pelo usuario
                foreach (SubmittedNode n in treePanelMenuAcessosMobile.CheckedNodes)
                {
                    if (n.NodeID != rootMenuAcessoMobileName)
                    {
                        // The indexer throws for a Nivel that the current build did not add.
                        permitidosDict.Add(n.NodeID, mobileDictionary[n.NodeID]);
                    }
                }
            }


            var menuAcessoVO = new UsuarioAcessoMenuMobileVO();
            // The delete covers every mobile menu access of the user, so unchecked menus lose
            // their access.
            args.EntityManager.Delete(menuAcessoVO, EntityUtils.GetCriteria(() => menuAcessoVO.Usuario.Id == usuario.Id));

            foreach (var item in permitidosDict)
            {
                UsuarioAcessoMenuMobileVO usuarioMenu = new UsuarioAcessoMenuMobileVO();
                usuarioMenu.Menu = item.Value;
                usuarioMenu.Usuario = (UsuarioVO)args.FatherEntity;
                usuarioMenu.Permissao = true;

                args.EntityManager.Save(usuarioMenu);
            }

            args.IsOperationOk = true;
        }

        /// <summary>
        /// Appends three menu conditions (IsMenu, IsMobile and a non-null Page) and sets
        /// MenuMobileOrderBy to sort by Nivel. Repeated calls keep adding the same conditions to
        /// the list.
        /// </summary>
        private void InitMenuMobileCriterias()
        {
            MenuVO menuVO = new MenuVO();
            mobileCriteriaExpression.Add(() => menuVO.IsMenu == true);
            mobileCriteriaExpression.Add(() => menuVO.IsMobile == true);
            mobileCriteriaExpression.Add(() => menuVO.Page != null);

            MenuMobileOrderBy = new OrderBy(() => menuVO.Nivel);
        }

        #endregion MenuMobile



        #region Cubos

        /// <summary>
        /// Builds a flat tree of every cube under a "Cubos" root, read with its own disposable
        /// EntityManager. Nodes are keyed by the cube's PrimaryKey, and cuboDictionary maps that
        /// key back to the CuboVO for saving.
        /// </summary>
        private void BuildCuboAcessosTree()
        {
            TreeNode rootNode = new TreeNode()
            {
                NodeID = rootCuboAcessoNodeName,
                Text = "Cubos",
                Checked = ThreeStateBool.False,
                Expanded = true
            };

            dictCuboAcessosTreeNodes = new DictionaryTree<string, TreeNode>();

            IList<CuboVO> cubos;
            // The manager is created only for this read and disposed before the nodes are built.
            using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                CuboVO cuboVO = new CuboVO();
                cubos = entityManager.GetAllList<CuboVO>(cuboVO, ExpressionList.New(() => cuboVO));
            }

            foreach (CuboVO cubo in cubos)
            {
                TreeNode nodeId = new TreeNode()
                {
                    Text = string.Format("{0:0} - {1}", cubo.Id, cubo.Nome),
                    Checked = ThreeStateBool.False,
                    NodeID = cubo.PrimaryKey
                };

                dictCuboAcessosTreeNodes.Add(cubo.PrimaryKey, nodeId);
                cuboDictionary.Add(cubo.PrimaryKey, cubo);
                // Nodes are attached to the root by hand. The dictionary tree is used only so
                // FillCuboAcessosTree can list them with GetSortedValues.
                rootNode.Nodes.Add(nodeId);
            }

            treePanelCuboAcessos.Root.Add(rootNode);
        }

        /// <summary>
        /// Checks the cube nodes whose PrimaryKey has a stored access with Permissao true for this
        /// user, then marks the root when the counts match.
        /// </summary>
        private void FillCuboAcessosTree()
        {
            UsuarioAcessoCuboVO cuboAcessoVO = new UsuarioAcessoCuboVO();
            DetachedCriteria cuboCriteria = EntityUtils.GetCriteria(() => cuboAcessoVO.Usuario.Id == usuario.Id,
                                                                          () => cuboAcessoVO.Permissao == true);

            Dictionary<string, UsuarioAcessoCuboVO> cuboDict = EntityUtils.GetAll(cuboAcessoVO, cuboCriteria)
                                                                               .ToDictionary(x => x.Cubo.PrimaryKey);

            List<TreeNode> nodesSorted = dictCuboAcessosTreeNodes.GetSortedValues();


            foreach (TreeNode node in nodesSorted)
            {
                if (cuboDict.ContainsKey(node.NodeID))
                {
                    node.Checked = ThreeStateBool.True;
                }
            }

            // Example: 5 cube nodes and 5 permitted rows check the root. With 4 rows the root
            // stays unchecked.
            if (nodesSorted.Count == cuboDict.Count)
                treePanelCuboAcessos.Root.Primary.Checked = ThreeStateBool.True;

            treePanelCuboAcessos.Listeners.AfterRender.Handler = "this.updateCheckSelection();";
        }

        /// <summary>
        /// Replaces the user's cube accesses with one row per checked cube node, resolved through
        /// cuboDictionary. Nothing checked leaves the user with no cube access.
        /// </summary>
        private void SaveUsuarioCuboAcessos(PelnoDex.Web.Arguments.EntityDependencesEventArgs args)
        {
            Dictionary<string, CuboVO> permitidosDict = new Dictionary<string, CuboVO>();
            if (treePanelCuboAcessos.CheckedNodes != null)
            {
                foreach (SubmittedNode n in treePanelCuboAcessos.CheckedNodes)
                {
                    if (n.NodeID != rootCuboAcessoNodeName)
                    {
                        permitidosDict.Add(n.NodeID, cuboDictionary[n.NodeID]);
                    }
                }
            }

            UsuarioAcessoCuboVO cuboAcessoVO = new UsuarioAcessoCuboVO();
            // The delete runs in args.EntityManager, the same one the new rows are saved with.
            args.EntityManager.Delete(cuboAcessoVO, EntityUtils.GetCriteria(() => cuboAcessoVO.Usuario.Id == usuario.Id));

            foreach (var item in permitidosDict)
            {
                UsuarioAcessoCuboVO acesso = new UsuarioAcessoCuboVO();
                acesso.Cubo = item.Value;
                acesso.Usuario = usuario;
                acesso.Permissao = true;

                args.EntityManager.Save(acesso);
            }

            args.IsOperationOk = true;
        }
        #endregion


        #endregion Master

        #endregion Methods 

        /// <summary>
        /// Typed access to the master page. The cast succeeds only when the page runs under
        /// WMCadastroOperacao, whose events Page_Load subscribes to and whose OperacaoTipoEnum the
        /// handlers read.
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao)base.Master; }
        }
    }
}
