/*
 * Backs a form for registering a legal-entity person (PessoaJuridicaVO with its Pessoa) as an
 * Ext.Net user control. OnLoad binds each field to an entity column and wires the CNPJ trigger,
 * which looks up an existing record by CNPJ digits. If none is found it offers a Receita Federal
 * query through a confirmation window that fills the form and hands addresses, phones and e-mails
 * to host-supplied callbacks. FillForm copies an entity into the fields and FillEntity copies them
 * back and saves through the given entity manager. The host sets Master, FatherEntityId, the child
 * controls and the callbacks before these methods need them.
 */
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Services.Pessoa.Results;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Enums.Pessoa;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Validation;
using PelnoDex.Web.Util.Services.Pessoa;
using System;
using System.Linq;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa
{
    public partial class UcCadPessoaJuridica : System.Web.UI.UserControl
    {

        #region Propriedades

        /// <summary>
        /// Receives the person's primary key from FillDependencies and then reloads its addresses.
        /// When null it is skipped.
        /// </summary>
        public UcCadPessoaEndereco ControlePessoaEndereco { get; set; }

        /// <summary>
        /// Receives the person's primary key from FillDependencies and then reloads its phones.
        /// When null it is skipped.
        /// </summary>
        public UcCadPessoaFone ControlePessoaFone { get; set; }

        /// <summary>
        /// Read by FillForm for FatherMenuId and written by CnpjValidation to switch tabs, so it
        /// must be set before either runs.
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao Master { get; set; }

        /// <summary>
        /// The key is kept in a hidden field only in encrypted form. The setter encrypts the value
        /// and the getter decrypts it, so callers always see the plain key.
        /// </summary>
        public string EntityPrimaryKey
        {
            get { return EncryptUtils.Decrypt(this.hiddenEntityPrimaryKey.Text); }
            set { this.hiddenEntityPrimaryKey.Text = EncryptUtils.Encrypt(value); }
        }

        /// <summary>
        /// Invoked by ConsultaPessoaJuridicaReceitaFederal only when the result's address list is
        /// non-null and non-empty. A null callback is skipped.
        /// </summary>
        public Action<System.Collections.Generic.List<PessoaEnderecoResult>> FillConsultaPessoaEndereco { get; set; }

        public Action<System.Collections.Generic.List<PessoaTelefoneResult>> FillConsultaPessoaTelefone { get; set; }

        public Action<System.Collections.Generic.List<PessoaEmailResult>> FillConsultaPessoaEmail { get; set; }

        /// <summary>
        /// Id of the record whose inclusion and edit history FillForm reads. When null, those audit
        /// queries are not run at all.
        /// </summary>
        public double? FatherEntityId { get; set; }

        #endregion Propriedades

        #region Metodos

        // ------------------------------------------------------------------------------------------------------------------------------------------------
        // Metodo executado no evento Load do form.
        // ------------------------------------------------------------------------------------------------------------------------------------------------ 
        public void OnLoad(object sender, FrmLoadEventArgs args)
        {
            // The instance is referenced only inside the expressions passed to SetDataColumn,
            // which bind each field to a column. FillForm and FillEntity later rely on these
            // bindings.
            var pessoaJuridica = new PessoaJuridicaVO();

            this.txtCodigoPessoa.SetDataColumn(() => pessoaJuridica.Pessoa.Id);
            this.txtRazao.SetDataColumn(() => pessoaJuridica.Pessoa.NomeRazao);
            this.txtFantasia.SetDataColumn(() => pessoaJuridica.Pessoa.ApelidoFantasia);
            this.txtCNPJ.SetDataColumn(() => pessoaJuridica.Pessoa.CpfCnpj);
            this.txtIE.SetDataColumn(() => pessoaJuridica.Pessoa.RgIe);
            this.txtIdEstrangeiro.SetDataColumn(() => pessoaJuridica.Pessoa.IdEstrangeiro);
            this.txtIM.SetDataColumn(() => pessoaJuridica.InscricaoMunicipal);
            this.txtSuframa.SetDataColumn(() => pessoaJuridica.Suframa);
            this.txtDataFundacao.SetDataColumn(() => pessoaJuridica.DataFundacao);
            this.txtDataInclusao.SetDataColumn(() => pessoaJuridica.Pessoa.DataInclusao);
            this.txtDataAlteracao.SetDataColumn(() => pessoaJuridica.Pessoa.DataAlteracao);

            // The combo is filled from the enum only on the first request.
            if (!this.IsPostBack)
            {
                this.cmbIndicadorIE.FillFromEnum<PessoaIndicadorIeEnum>();
            }

            // In include mode the audit dates are hidden. On the first request the editable fields
            // start disabled until a CNPJ trigger lookup unlocks them.
            if (args.Operation.Equals(OperacaoTipoEnum.Incluir))
            {
                this.txtDataAlteracao.Visible = false;
                this.txtDataInclusao.Visible = false;
                if (!this.IsPostBack)
                {
                    this.BloquearComponentes(true);
                }
            }

            this.txtSituacaoReceita.SetDataColumn(() => pessoaJuridica.Pessoa.SituacaoReceita);
            // Binds txtCNPJ to the same column already bound above.
            this.txtCNPJ.SetDataColumn(() => pessoaJuridica.Pessoa.CpfCnpj);

            this.txtCNPJ.Triggers.Add(
                new Ext.Net.FieldTrigger()
                {
                    IconCls = "css-class-icon-web"
                }
            );
            // The parameter is a raw client-side expression, "<clientId>.getValue()", evaluated in
            // the browser. The handler itself reads txtCNPJ.Text instead.
            this.txtCNPJ.DirectEvents.TriggerClick.ExtraParams.Add(
                new Ext.Net.Parameter(
                     "Value",
                     string.Format(
                         "{0}.getValue()", 
                         txtCNPJ.ClientID),
                     Ext.Net.ParameterMode.Raw));
            // Handlers are attached on every load, including postbacks, so the trigger and confirm
            // button work on each request.
            this.txtCNPJ.DirectEvents.TriggerClick.Event += txtCNPJ_OnInitConsulta_Click;

            // Cancel only hides the window in the browser. Confirm posts back to run the Receita
            // Federal query.
            btnCancelarPesquisa.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Utils.ExtHelper.Hide(this.winConfirmarPesquisa);
            btnConfirmarPesquisa.DirectEvents.Click.Event += ConsultaPessoaJuridicaReceitaFederal;

            this.pnlConfirmacao.Html = "<div style='font-size: large;'>Deseja pesquisar o CNPJ na receita federal?</div>";
        }

        /// <summary>
        /// Strips the typed CNPJ to digits, e.g. "12.345.678/0001-90" becomes "12345678000190", and
        /// validates it before searching the database.
        /// </summary>
        void txtCNPJ_OnInitConsulta_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            PessoaJuridicaVO pessoaJuridica = null;

            var cnpj = StringUtils.OnlyNumericChars(this.txtCNPJ.Text);

            bool cnpjValidado = ValidatorHelper.ValidarCnpj(cnpj);

            if (cnpjValidado)
            {
                pessoaJuridica = new PessoaJuridicaVO();

                // Loads the VO and its Pessoa where CpfCnpj equals the digits-only string exactly.
                // The result is null when nothing matches.
                pessoaJuridica = EntityUtils.GetEntityByCriteria(
                    pessoaJuridica,
                    ExpressionList.New(
                    () => pessoaJuridica,
                    () => pessoaJuridica.Pessoa),
                    DetachedCriteria.New(
                        () => pessoaJuridica.Pessoa.CpfCnpj == cnpj
                    )
                );

                #region Preenchimento da Tela

                // These run even when nothing was found. A null entity clears EntityPrimaryKey and
                // the child controls' keys, so a previously shown record is no longer linked.
                this.FillForm(pessoaJuridica);

                this.FillDependencies(pessoaJuridica);

                #endregion Preenchimento da Tela

                // With no stored record, the user is asked whether to query the Receita Federal.
                // Any error while showing the window is reported in a message box.
                if (pessoaJuridica == null)
                {
                    try
                    {
                        this.winConfirmarPesquisa.Show();

                        PelnoDex.Web.UI.Entity.Utils.ExtHelper.SetFocus(this.btnConfirmarPesquisa, 2);
                    }
                    catch (Exception erro)
                    {
                        PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox(erro);
                    }
                }

                // Unlocks the fields whether or not a record was found, so a new CNPJ can be typed
                // in by hand.
                this.BloquearComponentes(false);
            }
            else
            {
                // For an invalid CNPJ, pessoaJuridica is still null here. The fill calls below
                // therefore clear the keys, and the lock state is left unchanged.
                var validationNotification = new ValidationNotification();
                validationNotification.Message = "CNPJ '" + this.txtCNPJ.Text + "' inválido.";

                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowNotificationError(validationNotification);

                this.FillForm(pessoaJuridica);

                this.FillDependencies(pessoaJuridica);
            }
        }

        /// <summary>
        /// Queries the Receita Federal with the raw field text and the logged-in company. The outer
        /// finally hides the confirmation window on every path, including the early return and
        /// caught errors.
        /// </summary>
        public void ConsultaPessoaJuridicaReceitaFederal(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                try
                {
                    PessoaJuridicaServiceResult result = PessoaClientUtils.ConsultarCnpj(this.txtCNPJ.Text, PageUtils.GetEmpresaLogada(this.Page));

                    // An empty answer leaves the form unchanged.
                    if (result?.PessoaJuridica == null)
                        return;

                    string nomeFantasia = result.PessoaJuridica.Fantasia ?? string.Empty;

                    // A trade name containing '*' is replaced by the company name, e.g. "****"
                    // becomes Razao.
                    if (nomeFantasia.Contains('*'))
                        nomeFantasia = result.PessoaJuridica.Razao;

                    this.txtRazao.SetTextValue(result.PessoaJuridica.Razao, false); ;
                    this.txtFantasia.SetTextValue(nomeFantasia, false);
                    // The returned CNPJ is written back as digits only.
                    this.txtCNPJ.SetTextValue(StringUtils.OnlyNumericChars(result.PessoaJuridica.Cnpj));
                    this.txtDataFundacao.SetTextValue(result.PessoaJuridica.DataFundacao);

                    this.txtSituacaoReceita.SetTextValue(result.PessoaJuridica.SituacaoReceita, false); ;
                    // The IE indicator is always set to ICMSPagamentoAVista, whatever the response
                    // holds.
                    this.cmbIndicadorIE.SetTextValue(PessoaIndicadorIeEnum.ICMSPagamentoAVista);

                    #region Preenche Pessoa Endereco, Telefone e Email

                    if (result.Enderecos != null && result.Enderecos.Count > 0)
                    {
                        if (this.FillConsultaPessoaEndereco != null)
                        {
                            this.FillConsultaPessoaEndereco(result.Enderecos);
                        }
                    }

                    if (result.Telefones != null && result.Telefones.Count > 0)
                    {
                        if (this.FillConsultaPessoaTelefone != null)
                        {
                            this.FillConsultaPessoaTelefone(result.Telefones);
                        }
                    }

                    if (result.Emails != null && result.Emails.Count > 0)
                    {
                        if (this.FillConsultaPessoaEmail != null)
                        {
                            this.FillConsultaPessoaEmail(result.Emails);
                        }
                    }

                    #endregion Preenche Pessoa Endereco, Telefone e Email
                }
                catch (Exception erro)
                {
                    // Errors are shown as a notification with the exception message and are not
                    // rethrown.
                    PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowNotificationError(new ValidationNotification() { Message = erro.Message });
                }
            }
            finally
            {
                this.winConfirmarPesquisa.Hide();
            }
        }

        /// <summary>
        /// Copies an entity into the fields. Null only clears EntityPrimaryKey and leaves the field
        /// values as they were.
        /// </summary>
        public void FillForm(PessoaJuridicaVO pessoaJuridica)
        {
            if (pessoaJuridica != null)
            {
                // The stored key is the Pessoa's key, not the VO's.
                this.EntityPrimaryKey = pessoaJuridica.Pessoa.PrimaryKey;

                // Each SetTextValue copies the column bound to that field in OnLoad. txtCodigo is
                // not filled here.
                pessoaJuridica.Pessoa.SetTextValue(this.txtCodigoPessoa);
                pessoaJuridica.Pessoa.SetTextValue(this.txtRazao);
                pessoaJuridica.Pessoa.SetTextValue(this.txtCNPJ);
                pessoaJuridica.Pessoa.SetTextValue(this.txtFantasia);
                pessoaJuridica.Pessoa.SetTextValue(this.txtIE);
                pessoaJuridica.Pessoa.SetTextValue(this.txtIdEstrangeiro);
                pessoaJuridica.SetTextValue(this.txtIM);
                pessoaJuridica.SetTextValue(this.txtSuframa);
                pessoaJuridica.SetTextValue(this.txtDataFundacao);
                pessoaJuridica.Pessoa.SetTextValue(this.txtDataInclusao);
                pessoaJuridica.Pessoa.SetTextValue(this.txtDataAlteracao);

                pessoaJuridica.Pessoa.SetTextValue(this.txtSituacaoReceita);

                // Sets the indicator and also fires the combo's select event.
                this.cmbIndicadorIE.SetValueAndFireSelect(pessoaJuridica.Pessoa.IndicadorIe);

                #region ColaboradorTabPanel

                #region Usuario Insercao e Alteracao

                if (this.FatherEntityId != null)
                {
                    var operacaoCadastro = new OperacaoCadastroVO();
                    // Takes one inclusion record for this entity and menu function, with no
                    // ordering applied.
                    var operacaoCadastroInclusao = EntityUtils.GetAll(
                        operacaoCadastro,
                        ExpressionList.New(
                            () => operacaoCadastro.Data,
                            () => operacaoCadastro.Usuario.Id,
                            () => operacaoCadastro.Usuario.Nome
                        ),
                        DetachedCriteria.New(
                            () => operacaoCadastro.TipoOperacao == OperacaoTipoEnum.Incluir.ToInteger(),
                            () => operacaoCadastro.IdCadastro == this.FatherEntityId,
                            () => operacaoCadastro.Funcao == this.Master.FatherMenuId
                        ), 1).FirstOrDefault();

                    // Takes the most recent edit, ordered by Data and then Hora descending,
                    // limited to one.
                    var operacaoCadastroAlteracao = EntityUtils.GetAll(
                        operacaoCadastro,
                        ExpressionList.New(
                            () => operacaoCadastro.Data,
                            () => operacaoCadastro.Usuario.Id,
                            () => operacaoCadastro.Usuario.Nome
                        ),
                        DetachedCriteria.New(
                            () => operacaoCadastro.TipoOperacao == OperacaoTipoEnum.Editar.ToInteger(),
                            () => operacaoCadastro.IdCadastro == this.FatherEntityId,
                            () => operacaoCadastro.Funcao == this.Master.FatherMenuId
                        ), Veltatec.Data.Framework.SqlCommand.OrderByDesc.NewArray(
                            () => operacaoCadastro.Data,
                            () => operacaoCadastro.Hora
                        ), 1).FirstOrDefault();

                    if (operacaoCadastroInclusao != null)
                    {
                        this.txtDataInclusao.SetTextValue(operacaoCadastroInclusao.Data);
                    }

                    if (operacaoCadastroAlteracao != null)
                    {
                        this.txtDataAlteracao.SetTextValue(operacaoCadastroAlteracao.Data);
                    }

                    // Shows the last editor's name, falling back to the creator's. It is left
                    // empty when neither record exists.
                    this.txtUsuarioAlteracao.SetTextValue(operacaoCadastroAlteracao?.Usuario?.Nome ?? operacaoCadastroInclusao?.Usuario?.Nome, false);
                }

                #endregion Usuario Insercao e Alteracao

                #endregion ColaboradorTabPanel
            }
            else
            {
                this.EntityPrimaryKey = null;
            }
        }

        /// <summary>
        /// Searches again by CNPJ digits within the given entity manager. If a record exists it
        /// replaces the passed VO, so saving updates that record instead of inserting a duplicate.
        /// Otherwise the passed VO and its Pessoa are filled and must not be null.
        /// </summary>
        public PessoaJuridicaVO FillEntity(IEntityManager entityManager, PessoaJuridicaVO pessoaJuridica, Veltatec.Data.Framework.Enum.Operation operation)
        {
            var cnpj = StringUtils.OnlyNumericChars(this.txtCNPJ.Text);

            PessoaJuridicaVO _pessoaJuridica = EntityUtils.GetEntityByCriteria(
                entityManager,
                pessoaJuridica,
                ExpressionList.New(
                () => pessoaJuridica,
                () => pessoaJuridica.Pessoa),
                DetachedCriteria.New(
                    () => pessoaJuridica.Pessoa.CpfCnpj == cnpj
                )
            );
            if (_pessoaJuridica != null)
            {
                pessoaJuridica = _pessoaJuridica;
            }

            // "J" marks the Pessoa as a legal entity.
            pessoaJuridica.Pessoa.TipoPessoa = "J";
            pessoaJuridica.Pessoa.SetEntityValue(this.txtCNPJ);
            pessoaJuridica.Pessoa.SetEntityValue(this.txtFantasia);
            pessoaJuridica.Pessoa.SetEntityValue(this.txtIE);
            pessoaJuridica.Pessoa.SetEntityValue(this.txtIdEstrangeiro);
            pessoaJuridica.Pessoa.SetEntityValue(this.txtRazao);
            pessoaJuridica.Pessoa.SetEntityValue(this.txtSituacaoReceita);
            pessoaJuridica.Pessoa.IndicadorIe = this.cmbIndicadorIE.GetValue<PessoaIndicadorIeEnum>();

            // A Pessoa not yet loaded from the database is new, so it gets both dates. An existing
            // one only gets its alteration date updated.
            if (!pessoaJuridica.Pessoa.IsLoaded)
            {
                pessoaJuridica.Pessoa.DataInclusao = DateTime.Now;
                pessoaJuridica.Pessoa.DataAlteracao = DateTime.Now;
            }
            else
            {
                pessoaJuridica.Pessoa.DataAlteracao = DateTime.Now;
            }

            // The Pessoa is saved first, so it exists before the VO that refers to it is saved
            // below.
            entityManager.Save(pessoaJuridica.Pessoa);

            // These columns belong to the VO itself, not to Pessoa.
            pessoaJuridica.SetEntityValue(this.txtIM);
            pessoaJuridica.SetEntityValue(this.txtSuframa);
            pessoaJuridica.SetEntityValue(this.txtDataFundacao);

            entityManager.Save(pessoaJuridica);

            return pessoaJuridica;
        }

        /// <summary>
        /// Passes the Pessoa key to the address and phone controls and reloads them. For null it
        /// only clears their keys, without reloading.
        /// </summary>
        private void FillDependencies(PessoaJuridicaVO pessoaJuridica)
        {
            if (pessoaJuridica != null)
            {
                if (this.ControlePessoaEndereco != null)
                {
                    this.ControlePessoaEndereco.FatherEntityKeyValuesSerialized = pessoaJuridica.Pessoa.PrimaryKey;
                    this.ControlePessoaEndereco.LoadEnderecos();
                }

                if (this.ControlePessoaFone != null)
                {
                    this.ControlePessoaFone.FatherEntityKeyValuesSerialized = pessoaJuridica.Pessoa.PrimaryKey;
                    this.ControlePessoaFone.LoadFones();
                }
            }
            else
            {
                if (this.ControlePessoaEndereco != null)
                {
                    this.ControlePessoaEndereco.FatherEntityKeyValuesSerialized = null;
                }

                if (this.ControlePessoaFone != null)
                {
                    this.ControlePessoaFone.FatherEntityKeyValuesSerialized = null;
                }
            }
        }

        #region Validation

        /// <summary>
        /// On an invalid CNPJ it shows an error and clears the field. It then switches the master's
        /// tab to args.TabPanel and focuses the field so the user sees the problem, and returns
        /// false.
        /// </summary>
        public bool CnpjValidation(SpecificValidationEventArgs args)
        {
            var passed = true;

            var cnpj = StringUtils.OnlyNumericChars(this.txtCNPJ.Text);
            bool cnpjValidado = ValidatorHelper.ValidarCnpj(cnpj);
            if (!cnpjValidado)
            {
                var validationNotification = new ValidationNotification();

                validationNotification.Message = "CNPJ '" + this.txtCNPJ.Text + "' inválido.";
                validationNotification.ShowMassage = true;

                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowNotificationError(validationNotification);

                this.txtCNPJ.Text = string.Empty;

                this.Master.MainTabPanel = args.TabPanel;
                this.txtCNPJ.Focus();

                passed = false;
            }

            return passed;
        }

        // ------------------------------------------------------------------------------------------------------------------------------------------------
        // Metodo executado na validacao do campos do form principal.
        // ------------------------------------------------------------------------------------------------------------------------------------------------ 
        public bool ValidateForm(SpecificValidationEventArgs args)
        {
            // The CNPJ check is the only rule applied to this form.
            if (!this.CnpjValidation(args))
            {
                return false;
            }

            return true;
        }

        #endregion Validation

        #region Utils

        /// <summary>
        /// True disables the eight editable fields and false enables them. txtCNPJ is not among
        /// them, so a CNPJ can always be typed.
        /// </summary>
        public void BloquearComponentes(bool value)
        {
            this.txtRazao.Disabled = value;
            this.txtFantasia.Disabled = value;
            this.cmbIndicadorIE.Disabled = value;
            this.txtIE.Disabled = value;
            this.txtIdEstrangeiro.Disabled = value;
            this.txtIM.Disabled = value;
            this.txtSuframa.Disabled = value;
            this.txtDataFundacao.Disabled = value;
        }

        #endregion Utils

        #endregion Metodos
    }
}
