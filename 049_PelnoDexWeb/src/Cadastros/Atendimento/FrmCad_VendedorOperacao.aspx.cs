/*
 * Seller (VendedorVO) registration page that leaves loading and saving to its WMCadastroOperacao
 * master and takes part through the master's events, which are subscribed on every Page_Load. The
 * load handler turns off automatic filling, asks for a manual save and binds the lookup fields.
 * The manual fill handler copies a loaded seller into the controls, and the manual save handler
 * copies them back and saves. Validation demands a default address and phone, gated by two fields
 * that Page_Load sets on each request. Addresses, phones and history are keyed to the seller's
 * Pessoa, both when filled and when saved as dependences.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using PelnoDex.Business.Services.Pessoa;
using PelnoDex.Business.Services.Pessoa.Results;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Validation;
using Veltatec.Data.Framework.Enum;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Core;
using PelnoDex.Web.UI.Entity.Extensions;
using Veltatec.Base.Utils;
using PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Web.Cadastros.Atendimento
{
    public partial class FrmCad_VendedorOperacao : Gui.Web.Pages.WPGenerica
    {
        
        #region Propriedades
        
        /// <summary>
        /// Typed view of the master page; every handler below relies on it being a
        /// WMCadastroOperacao, or the cast throws InvalidCastException.
        /// </summary>
        public new Gui.Master.Pages.WMCadastroOperacao Master
        {
            get { return (Gui.Master.Pages.WMCadastroOperacao)base.Master; }
        }

        #endregion

        #region Atributos

        /// <summary>
        /// When true, Master_OnValidateFormFields rejects the form unless the address control has a
        /// default address. Page_Load sets it on every request, because page fields do not survive
        /// between requests.
        /// </summary>
        private bool enderecoObrigatorio;
        /// <summary>
        /// Same gate for the default-phone check, also reset in each Page_Load.
        /// </summary>
        private bool telefoneObrigatorio;

        #endregion
        #region Eventos

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The logged-in company is used below only to decide which module-dependent fields
            // appear.
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
            //Eventos do master
            this.Master.OnFrmLoad += new Delegates.FrmLoadEventHandler(Master_OnFrmLoad);
            // These subscriptions are made on every request, postbacks included, because each
            // request builds a new page instance without the earlier handlers.
            this.Master.OnValidateFormFields += new Delegates.ValidateFormFieldsEventHandler(Master_OnValidateFormFields);
            this.Master.OnSaveEntityDependences += new Delegates.EntityDependencesEventHandler(Master_SaveEntityDependences);
            this.Master.OnManualFillForm += new Delegates.ManualOperationEventHandler(Master_OnManualFillForm);
            // The master's manual-save event goes to Master_OnManualFillEntity, which both copies
            // the form into the seller and saves it.
            this.Master.OnManualSaveEntity += new Delegates.ManualOperationEventHandler(Master_OnManualFillEntity);

            this.txtSenha.FieldLabel = "Senha";
            // The person control gets the typed master, while the address, phone and history
            // controls below receive it as a plain MasterPage.
            this.cadPessoaFisica.Master = this.Master;
            //Preenchendo os dados de endereco caso o usuario confirme a consulta global cpf/cnpj
            this.cadPessoaFisica.FillConsultaPessoaEndereco += this.cadPessoaEndereco.FillConsultaPessoaEndereco;
            //Preenchendo os dados de telefone caso o usuario confirme a consulta global cpf/cnpj
            this.cadPessoaFisica.FillConsultaPessoaTelefone += this.cadPessoaFone.FillConsultaPessoaTelefone;
            //Verificando se ja existe pessoa vinculada a algum cadastro para nao permitir vincular duas vezes
            this.cadPessoaFisica.FatherEntityAlreadyExists += cadPessoaFisica_FatherEntityAlreadyExists;

            this.cadPessoaEndereco.Master = (System.Web.UI.MasterPage)this.Master;
            this.cadPessoaFone.Master = (System.Web.UI.MasterPage)this.Master;
            this.cadPessoaHistorico.Master = (System.Web.UI.MasterPage)this.Master;

            // Gives the person control direct references to the address and phone controls on this
            // page.
            this.cadPessoaFisica.ControlePessoaEndereco = this.cadPessoaEndereco;
            this.cadPessoaFisica.ControlePessoaFone = this.cadPessoaFone;

            // Both required checks are on for this page; Master_OnValidateFormFields skips any
            // check whose flag is false.
            this.enderecoObrigatorio = true;
            this.telefoneObrigatorio = true;
            #region Visualizacao do campo de comissao de servico de ordem de servico

            // Module-dependent visibility is decided only on the first request, not on postbacks.
            if (!IsPostBack)
            {
                // The service-commission field appears only when the company's module list, looked
                // up by its PrimaryKey, contains OrdemServico.
                if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("OrdemServico"))
                    txtComissaoServico.Show();
                else
                    txtComissaoServico.Hide();

                // The fuel-station panel, with the frentista flag and identification, shows only
                // for companies that have the PostoCombustivel module.
                if (Repository.HasModulo(empresa, "PostoCombustivel"))
                    this.pnlPosto.Hidden = false;
                else
                    this.pnlPosto.Hidden = true;
            }

            #endregion
        }

        /// <summary>
        /// Returns true when some seller already points to the given Pessoa. It finds this by
        /// querying VendedorVO on PessoaFisica.Pessoa.Id and loading only the Id column.
        /// </summary>
        private bool cadPessoaFisica_FatherEntityAlreadyExists(PessoaVO pessoa)
        {
            // This instance only supplies the lambda expressions; the query result replaces it,
            // and null means no match.
            VendedorVO vendedor = new VendedorVO();
            vendedor = EntityUtils.GetEntityByCriteria<VendedorVO>(vendedor,
                                                                   ExpressionList.New(() => vendedor.Id),
                                                                   DetachedCriteria.New(
                                                                       () =>
                                                                       vendedor.PessoaFisica.Pessoa.Id == pessoa.Id));
            return vendedor != null;
        }

        /// <summary>
        /// Preenchimento dos campos do form
        /// </summary>
        /// <param name="args"></param>
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            //Aqui o evento do master não irá preencher automaticamente o formulario e nem a entidade, isso porque o cliente tem os seus proprios eventos para preencher o formulario
            args.IsAutomaticallyFillEntity = false;
            // With both automatic steps off, the form is filled by Master_OnManualFillForm and the
            // entity by Master_OnManualFillEntity.
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true; //Salvando manualmente e com chamada de triggers

            //Intanciando a entidade Principal
            VendedorVO entityInstance = new VendedorVO();

            // The person control binds its own fields from the same args. entityInstance is never
            // saved; it only names the VendedorVO columns the controls bind to, and txtCodigo
            // inside the person control is bound to the seller's Id.
            this.cadPessoaFisica.OnLoad(this, args);

            // Definindo o campo chave id do objeto txtCodigo
            this.cadPessoaFisica.txtCodigo.SetDataColumn(() => entityInstance.Id);

            //Preenchimento de campos que nao estao no controle cadPessoaFisica
            this.txtEmpresa.SetDataColumn(() => entityInstance.Empresa);
            // Each lookup follows the same pattern: the bound column, the control showing its
            // description, the search page opened by the trigger, and shared handlers for the
            // trigger click and special keys.
            this.txtEmpresa.DefaultTextControl = this.txtEmpresaDescricao;
            this.txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            this.txtEmpresa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtEmpresa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtRegiao.SetDataColumn(() => entityInstance.Regiao);
            this.txtRegiao.DefaultTextControl = this.txtRegiaoDescricao;
            this.txtRegiao.ConsultaUrl = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteRegiao.aspx";
            this.txtRegiao.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtRegiao.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtRota.SetDataColumn(() => entityInstance.Rota);
            this.txtRota.DefaultTextControl = this.txtRotaNome;
            this.txtRota.ConsultaUrl = "~/Cadastros/Cliente/Tabelas/FrmCad_ClienteRota.aspx";
            this.txtRota.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtRota.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtUsuarioSupervisor.SetDataColumn(() => entityInstance.UsuarioSupervisor);
            this.txtUsuarioSupervisor.DefaultTextControl = this.txtUsuarioSupervisorDescricao;
            this.txtUsuarioSupervisor.ConsultaUrl = "~/Cadastros/Seguranca/FrmCad_Usuario.aspx";
            this.txtUsuarioSupervisor.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtUsuarioSupervisor.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
        }

        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            // The cast assumes a VendedorVO whose PessoaFisica and Pessoa are loaded, since the
            // lines below dereference both.
            VendedorVO vendedor = (VendedorVO)args.EntityInstance;

            // Address, phone and history children are keyed by the Pessoa's key rather than the
            // seller's, so they belong to the person record.
            this.cadPessoaEndereco.FatherEntityKeyValuesSerialized = vendedor.PessoaFisica.Pessoa.PrimaryKey;
            this.cadPessoaFone.FatherEntityKeyValuesSerialized = vendedor.PessoaFisica.Pessoa.PrimaryKey;
            this.cadPessoaHistorico.FatherEntityKeyValuesSerialized = vendedor.PessoaFisica.Pessoa.PrimaryKey;

            // The seller's Id is handed to the person control before FillForm loads the person's
            // fields.
            this.cadPessoaFisica.FatherEntityId = vendedor.Id;
            this.cadPessoaFisica.FillForm(vendedor.PessoaFisica);

            // The stored password is never shown. Left blank, the box makes
            // Master_OnManualFillEntity keep the existing Senha on update.
            this.txtSenha.Text = string.Empty;
            // This runs after FillForm, so the code field ends up holding the seller's value.
            vendedor.SetTextValue(this.cadPessoaFisica.txtCodigo);
            this.cbxIsFrentistaPostoCombustivel.Checked = vendedor.IsFrentistaPostoCombustivel;
            this.txtIdentificacaoPostoCombustivel.Text = vendedor.IdentificacaoPostoCombustivel;

            //Preenchimento do campo de comissão porcentagem
            this.txtComissao.Text = vendedor.ComissaoPorcentagem.FormatDecimal();

            //Preenchimento do campo de comissão porcentagem de serviço
            this.txtComissaoServico.Text = vendedor.ComissaoPorcentagemServico.FormatDecimal();

            this.cbxIsBloqueado.Checked = vendedor.IsBloqueado;

            //Mobile
            this.txtModeloImpressora.Text = vendedor.ModeloImpressora;
            this.txtEmeiMobile.Text = vendedor.EmeiMobile;
            this.txtSerieNFE.Text = vendedor.SerieNFE;
            // Despite the txt prefix, these mobile flags are PCheckBox controls, hence Checked.
            this.txtReceberTodosClientes.Checked = vendedor.IsReceberTodosClientesMobile;
            this.txtVendaClientesNovos.Checked = vendedor.IsVendaClientesNovosMobile;
            this.txtMaiusculoCadastroCliente.Checked = vendedor.IsMaiusculoCadastroClienteMobile;
            this.txtMostrarPrecoCompra.Checked = vendedor.IsMostrarPrecoCompraMobile;
            this.txtAlterarPrecoVenda.Checked = vendedor.IsAlterarPrecoVendaMobile;

            this.txtAlterarPrecoNegociado.Checked = vendedor.IsAlterarPrecoNegociado;
            this.txtMostrarUltimosValoresProduto.Checked = vendedor.IsMostrarUltimosValoresProduto;

            // Region and route are shown only when set and when their Descricao is non-empty after
            // FormatString. Otherwise both boxes keep their current content.
            if (vendedor.Regiao != null && !string.IsNullOrEmpty(vendedor.Regiao.Descricao.FormatString()))
            {
                this.txtRegiaoDescricao.SetValue(vendedor.Regiao.Descricao);
                vendedor.Regiao.SetTextValue(this.txtRegiao);
            }
            if (vendedor.Rota != null && !string.IsNullOrEmpty(vendedor.Rota.Descricao.FormatString()))
            {
                this.txtRotaNome.SetValue(vendedor.Rota.Descricao);
                vendedor.Rota.SetTextValue(this.txtRota);
            }

            // Empresa and the supervisor are shown through SearchEntity instead of setting the
            // description and code separately.
            this.txtEmpresa.SearchEntity(vendedor.Empresa);

            // A set supervisor is first reloaded with the columns named by
            // UsuarioVO.DefaultTextExpressions; the new UsuarioVO only supplies that list.
            if (vendedor.UsuarioSupervisor != null)
            {
                UsuarioVO usuario = new UsuarioVO();
                vendedor.UsuarioSupervisor = EntityUtils.FillEntity(vendedor.UsuarioSupervisor, usuario.DefaultTextExpressions);
            }
            this.txtUsuarioSupervisor.SearchEntity(vendedor.UsuarioSupervisor);
        }

        private void Master_OnManualFillEntity(ManualOperationEventArgs args)
        {
            VendedorVO vendedor = (VendedorVO)args.EntityInstance;

            // On insert the seller has no person yet, so an empty PessoaFisica with an empty
            // Pessoa is created for the person control to fill. On update the loaded ones are
            // reused.
            if (args.Operation.Equals(Operation.Insert))
            {
                vendedor.PessoaFisica = new PessoaFisicaVO()
                {
                    Pessoa = new PessoaVO()
                };
            }

            // The person control returns the PessoaFisica to keep, so its result replaces the
            // property.
            vendedor.PessoaFisica = this.cadPessoaFisica.FillEntity(args.EntityManager, vendedor.PessoaFisica, args.Operation);
            // The password is set on every insert, but on update only when something was typed.
            // Because the fill handler clears the box, an untouched field keeps the stored Senha.
            if (args.Operation.Equals(Operation.Insert) || !string.IsNullOrEmpty(this.txtSenha.Text))
                vendedor.Senha = EncryptUtils.Encrypt(this.txtSenha.Text);
            vendedor.IsFrentistaPostoCombustivel = this.cbxIsFrentistaPostoCombustivel.Checked;
            vendedor.IdentificacaoPostoCombustivel = this.txtIdentificacaoPostoCombustivel.Text;
            vendedor.ComissaoPorcentagem = this.txtComissao.GetDecimalValue();

            //Porcentagem da comissão para ordem de serviço
            vendedor.ComissaoPorcentagemServico = this.txtComissaoServico.GetDecimalValue();

            vendedor.IsBloqueado = this.cbxIsBloqueado.Checked;

            //Mobile
            vendedor.ModeloImpressora = this.txtModeloImpressora.Text;
            vendedor.SerieNFE = this.txtSerieNFE.Text;
            vendedor.EmeiMobile = this.txtEmeiMobile.Text;
            vendedor.IsReceberTodosClientesMobile = this.txtReceberTodosClientes.Checked;
            vendedor.IsVendaClientesNovosMobile = this.txtVendaClientesNovos.Checked;
            vendedor.IsMaiusculoCadastroClienteMobile = this.txtMaiusculoCadastroCliente.Checked;
            vendedor.IsMostrarPrecoCompraMobile = this.txtMostrarPrecoCompra.Checked;
            vendedor.IsAlterarPrecoVendaMobile = this.txtAlterarPrecoVenda.Checked;
            vendedor.IsMostrarUltimosValoresProduto = this.txtMostrarUltimosValoresProduto.Checked;
            vendedor.IsAlterarPrecoNegociado = this.txtAlterarPrecoNegociado.Checked;

            // Lookup selections are copied back onto the seller through the columns bound in
            // Master_OnFrmLoad.
            vendedor.SetEntityValue(this.txtRegiao);
            vendedor.SetEntityValue(this.txtRota);
            vendedor.SetEntityValue(this.txtEmpresa);
            vendedor.SetEntityValue(this.txtUsuarioSupervisor);

            // IsOperationOk is set only after Save returns; if Save throws, it stays false.
            args.EntityManager.Save(vendedor);
            args.IsOperationOk = true;
        }

        /// <summary>
        /// Runs the required checks in order and stops at the first failure. On failure it shows
        /// the message, switches tabVendedor to the result's TabIndex, hands the panel to the
        /// master and sets IsCanceled. For example, with neither a default address nor a default
        /// phone, only the address error appears. When both checks pass, IsCanceled is left
        /// unchanged.
        /// </summary>
        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            if (this.enderecoObrigatorio)
            {
                HasPadraoResult resultado = this.cadPessoaEndereco.HasEnderecoPadrao();
                if (!resultado.Success)
                {
                    ValidationNotification notification = new ValidationNotification
                    {
                        Message = resultado.Message,
                        ShowMassage = true,
                        Bottom = -60
                    };
                    ControlUtils.ShowNotificationError(notification);

                    this.tabVendedor.ActiveTabIndex = resultado.TabIndex;
                    this.Master.MainTabPanel = this.tabVendedor;
                    args.IsCanceled = true;
                    return;
                }
            }

            if (this.telefoneObrigatorio)
            {
                HasPadraoResult resultado = this.cadPessoaFone.HasFonePadrao();
                if (!resultado.Success)
                {
                    ValidationNotification notification = new ValidationNotification
                    {
                        Message = resultado.Message,
                        ShowMassage = true,
                        Bottom = -60
                    };
                    ControlUtils.ShowNotificationError(notification);

                    this.tabVendedor.ActiveTabIndex = resultado.TabIndex;
                    this.Master.MainTabPanel = this.tabVendedor;
                    args.IsCanceled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Called with the saved seller as FatherEntity. Each child control saves its records
        /// against the seller's Pessoa, using the same EntityManager.
        /// </summary>
        private void Master_SaveEntityDependences(EntityDependencesEventArgs args)
        {
            PessoaVO pessoa = ((VendedorVO)args.FatherEntity).PessoaFisica.Pessoa;

            this.cadPessoaEndereco.SaveEntity(args.EntityManager, pessoa, false);
            this.cadPessoaFone.SaveEntity(args.EntityManager, pessoa, false);
            this.cadPessoaHistorico.SaveEntity(args.EntityManager, pessoa, false);
            // Success is reported only after all three saves return without throwing.
            args.IsOperationOk = true;
        }

        #endregion
    }
}
