/*
 * Runs the section of an Ext.Net registration page that edits an individual (pessoa física). It
 * binds each control to a PessoaFisicaVO column, copies a loaded entity into the controls, and
 * writes the controls back into the entity on save. OnLoad must run before FillForm and the CPF
 * trigger, because it stores the load arguments whose operation type those paths branch on. The
 * CPF trigger searches for an existing record with that CPF. With no match, it offers a Receita
 * Federal query that fills the fields and hands addresses, phones and e-mails to delegates set by
 * the host. With a match, the insert path asks whether to reuse the record, and the edit path
 * loads its data while keeping the current key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using Ext.Net;
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Enums.Pessoa;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls.Delegates.Args;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util.Services.Pessoa;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using SqlCommand = Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Services.Pessoa.Results;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Validation;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Web.UI.Entity.Controls.Delegates;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa
{
    /// <summary>
    /// Host code must assign Master, the address and phone controls and the delegates before use.
    /// Master is dereferenced without a null check in FillForm (when FatherEntityId is set) and in
    /// both validation methods.
    /// </summary>
    public class UcCadPessoaFisica : System.Web.UI.UserControl
    {
        #region Field(s)

        /// <summary>
        /// Set by OnLoad. FillForm and the CPF trigger handler read its Operation, so calling them
        /// before OnLoad fails with a null reference.
        /// </summary>
        private FrmLoadEventArgs _frmLoadEventArgs;

        protected BorderLayout layoutPrincipal;
        protected PPanel pnlPrincipal;
        /// <summary>
        /// Carries the record's primary key in encrypted form between postbacks. Read and write it
        /// only through EntityPrimaryKey, which applies the encryption both ways.
        /// </summary>
        protected PHidden hiddenEntityPrimaryKey;
        public PTextBox txtCodigo;
        public PTextBox txtCodigoPessoa;
        public PDateBox txtDataInclusao;
        public PDateBox txtDataAlteracao;
        public PTextBox txtUsuarioAlteracao;
        protected PTriggerField txtCPF;
        protected PTextBox txtSituacaoReceita;
        public PTextBox txtNome;
        protected PTextBox txtApelido;
        protected PTextBox txtRG;
        protected CompositeField cpfRGOrgaoEmissor;
        protected PEntitySearchField txtRGOrgaoEmissor;
        protected PTextBox txtRGOrgaoEmissorNome;
        protected CompositeField cpfOrgaoEmissorUF;
        protected PEntitySearchField txtRgOrgaoEmissorUF;
        protected PTextBox txtRgOrgaoEmissorUFDescricao;
        protected PDateBox txtRGDataEmissao;
        protected PComboBox cmbIndicadorIE;
        protected PTextBox txtIEProdutor;
        protected PTextBox txtIdEstrangeiro;
        protected PComboBox cmbSexo;
        public PDateBox txtNascimentoData;
        protected CompositeField cpfNascimentoMunicipio;
        protected PEntitySearchField txtNascimentoMunicipio;
        protected PTextBox txtNascimentoMunicipioNome;
        protected CompositeField cpfEstadoCivil;
        public PEntitySearchField txtEstadoCivil;
        protected PTextBox txtEstadoCivilDescricao;
        protected CompositeField cpfConjuge;
        public PEntitySearchField txtConjuge;
        public PTextBox txtConjugeNome;
        protected CompositeField cpfFiliacaoPai;
        public PEntitySearchField txtFiliacaoPai;
        protected PTextBox txtFiliacaoPaiNome;
        protected CompositeField cpfFiliacaoMae;
        public PEntitySearchField txtFiliacaoMae;
        protected PTextBox txtFiliacaoMaeNome;
        protected PWindow WinReceita;
        protected PPanel PPanel1;
        protected Ext.Net.Toolbar WindowToolbar;
        public PButton btnConfirmar;
        protected PButton btnCancelar;
        protected Ext.Net.Panel pnlNascimento;
        protected PDateBox txtNascimentoCaptacha;
        protected PWindow winConfirmarPesquisa;
        protected PPanel pnlConfirmacao;
        protected PButton btnConfirmarPesquisa;
        protected PButton btnCancelarPesquisa;

        #endregion

        #region Property(ies)

        /// <summary>
        /// Address list control, reloaded with the person's key by FillDependencies and
        /// LoadDependenciesFrom. When it is null it is simply skipped.
        /// </summary>
        public UcCadPessoaEndereco ControlePessoaEndereco { get; set; }

        /// <summary>
        /// Phone list control, handled exactly like ControlePessoaEndereco and skipped when null.
        /// </summary>
        public UcCadPessoaFone ControlePessoaFone { get; set; }

        public WMCadastroOperacao Master { get; set; }

        /// <summary>
        /// Decrypts on every read and encrypts on every write. An empty value is what FillEntity
        /// treats as a new record, and PerguntarCadastrarNovaPessoa sets null on purpose to force
        /// an insert.
        /// </summary>
        public String EntityPrimaryKey
        {
            get
            {
                return EncryptUtils.Decrypt(this.hiddenEntityPrimaryKey.Text);
            }
            set
            {
                this.hiddenEntityPrimaryKey.Text = EncryptUtils.Encrypt(value);
            }
        }

        /// <summary>
        /// Receives the addresses returned by the Receita query. When this delegate is unassigned,
        /// those addresses are dropped.
        /// </summary>
        public Action<List<PessoaEnderecoResult>> FillConsultaPessoaEndereco { get; set; }

        public Action<List<PessoaTelefoneResult>> FillConsultaPessoaTelefone { get; set; }

        /// <summary>
        /// Same contract for e-mails. The phone delegate above works the same way, and each is
        /// called only with a non-empty list.
        /// </summary>
        public Action<List<PessoaEmailResult>> FillConsultaPessoaEmail { get; set; }

        /// <summary>
        /// Checked before an existing person is reused for the current record; returning true
        /// aborts the reuse with an error. Choosing reuse while it is unassigned also throws, so
        /// hosts that allow reuse must set it.
        /// </summary>
        public Func<PessoaVO, Boolean> FatherEntityAlreadyExists { get; set; }

        /// <summary>
        /// Id of the parent record in the operations log. When it is set, FillForm takes the
        /// inclusion and change dates and the user name from OperacaoCadastroVO instead of from
        /// Pessoa.
        /// </summary>
        public double? FatherEntityId { get; set; }

        #endregion

        #region Method(s) : Events

        /// <summary>
        /// Event handlers do not survive between requests, so the marital status completion
        /// callback is attached on every load. That keeps txtEstadoCivil_SearchComplete running
        /// each time a status is chosen.
        /// </summary>
        protected void Page_Load(Object sender, EventArgs args)
        {
            this.txtEstadoCivil.AddSearchComplete(new PessoaFisicaEstadoCivilVO(), this.txtEstadoCivil_SearchComplete, this.pnlPrincipal);
        }

        #endregion

        #region Method(s) : Public

        /// <summary>
        /// The lambdas name column paths rooted at a fresh PessoaFisicaVO; no data is read from
        /// that instance here. Bindings and direct events are registered on every call, and
        /// one-time setup waits for the first request below.
        /// </summary>
        public void OnLoad(object sender, FrmLoadEventArgs args)
        {
            this._frmLoadEventArgs = args;

            PessoaFisicaVO pessoaFisica = new PessoaFisicaVO();

            this.txtCodigoPessoa.SetDataColumn(() => pessoaFisica.Pessoa.Id);
            this.txtNome.SetDataColumn(() => pessoaFisica.Pessoa.NomeRazao);
            this.txtApelido.SetDataColumn(() => pessoaFisica.Pessoa.ApelidoFantasia);
            this.txtCPF.SetDataColumn(() => pessoaFisica.Pessoa.CpfCnpj);
            this.txtRG.SetDataColumn(() => pessoaFisica.Pessoa.RgIe);
            this.txtIEProdutor.SetDataColumn(() => pessoaFisica.Pessoa.IeProdutor);
            this.txtIdEstrangeiro.SetDataColumn(() => pessoaFisica.Pessoa.IdEstrangeiro);

            // Each lookup follows one pattern: bind the column, name the text box that shows the
            // description, give the search page, and send trigger clicks and special keys to the
            // shared handlers in UserControlsExtension.
            this.txtRGOrgaoEmissor.SetDataColumn(() => pessoaFisica.RgOrgaoEmissor);
            this.txtRGOrgaoEmissor.DefaultTextControl = this.txtRGOrgaoEmissorNome;
            this.txtRGOrgaoEmissor.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_OrgaoEmissor.aspx";
            this.txtRGOrgaoEmissor.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtRGOrgaoEmissor.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtRgOrgaoEmissorUF.SetDataColumn(() => pessoaFisica.RgOrgaoEmissorUF);
            this.txtRgOrgaoEmissorUF.DefaultTextControl = this.txtRgOrgaoEmissorUFDescricao;
            this.txtRgOrgaoEmissorUF.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_UF.aspx";
            this.txtRgOrgaoEmissorUF.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtRgOrgaoEmissorUF.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtRGDataEmissao.SetDataColumn(() => pessoaFisica.RgDataEmissao);

            this.cmbSexo.SetDataColumn(() => pessoaFisica.Sexo);
            this.txtNascimentoData.SetDataColumn(() => pessoaFisica.NascimentoData);

            this.txtNascimentoMunicipio.SetDataColumn(() => pessoaFisica.NascimentoMunicipio);
            this.txtNascimentoMunicipio.DefaultTextControl = this.txtNascimentoMunicipioNome;
            this.txtNascimentoMunicipio.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Municipio.aspx";
            this.txtNascimentoMunicipio.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtNascimentoMunicipio.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtEstadoCivil.SetDataColumn(() => pessoaFisica.EstadoCivil);
            this.txtEstadoCivil.DefaultTextControl = this.txtEstadoCivilDescricao;
            this.txtEstadoCivil.ConsultaUrl = "~/Cadastros/Pessoa/Tabelas/FrmCad_PessoaFisicaEstadoCivil.aspx";
            this.txtEstadoCivil.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtEstadoCivil.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // Sets IsSearchOnly to false on the marital status search window.
            this.txtEstadoCivil.WinConsultaBeforeShow += delegate (WinConsultaBeforeShowEventArgs e) { e.IsSearchOnly = false; };

            this.txtConjuge.SetDataColumn(() => pessoaFisica.Conjuge);
            this.txtConjuge.DefaultTextControl = this.txtConjugeNome;
            this.txtConjuge.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_PessoaFisica.aspx";
            this.txtConjuge.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtConjuge.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // Spouse, father and mother all look up individuals through the same registration page
            // and share the window settings from txtFiliacao_WinConsultaBeforeShow.
            this.txtConjuge.WinConsultaBeforeShow += this.txtFiliacao_WinConsultaBeforeShow;


            this.txtFiliacaoPai.SetDataColumn(() => pessoaFisica.FiliacaoPai);
            this.txtFiliacaoPai.DefaultTextControl = this.txtFiliacaoPaiNome;
            this.txtFiliacaoPai.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_PessoaFisica.aspx";
            this.txtFiliacaoPai.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtFiliacaoPai.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            this.txtFiliacaoPai.WinConsultaBeforeShow += this.txtFiliacao_WinConsultaBeforeShow;

            this.txtFiliacaoMae.SetDataColumn(() => pessoaFisica.FiliacaoMae);
            this.txtFiliacaoMae.DefaultTextControl = this.txtFiliacaoMaeNome;
            this.txtFiliacaoMae.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_PessoaFisica.aspx";
            this.txtFiliacaoMae.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtFiliacaoMae.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            this.txtFiliacaoMae.WinConsultaBeforeShow += this.txtFiliacao_WinConsultaBeforeShow;
            // Multicast handlers run in subscription order, so this extra handler runs after the
            // shared one and, for the mother only, keeps focus from moving to the next field when
            // the window closes.
            this.txtFiliacaoMae.WinConsultaBeforeShow += delegate (WinConsultaBeforeShowEventArgs e) { e.IsMoveNextFocusOnCloseWindow = false; };


            // The name boxes are bound to their own columns, so a plain name can be stored even
            // when no registered person is linked in the matching lookup.
            this.txtFiliacaoMaeNome.SetDataColumn(() => pessoaFisica.FiliacaoMaeNome);
            this.txtFiliacaoPaiNome.SetDataColumn(() => pessoaFisica.FiliacaoPaiNome);
            this.txtConjugeNome.SetDataColumn(() => pessoaFisica.ConjugeNome);

            this.txtDataInclusao.SetDataColumn(() => pessoaFisica.Pessoa.DataInclusao);
            this.txtDataAlteracao.SetDataColumn(() => pessoaFisica.Pessoa.DataAlteracao);

            // First request only. The indicator combo is filled from the enum, and in insert mode
            // the spouse fields and most inputs are locked until the CPF trigger calls
            // BloquearComponentes(false).
            if (!this.IsPostBack)
            {
                this.cmbIndicadorIE.FillFromEnum<PessoaIndicadorIeEnum>();

                if (_frmLoadEventArgs.Operation == OperacaoTipoEnum.Incluir)
                {
                    this.txtConjuge.Disabled = true;
                    this.txtConjugeNome.Disabled = true;
                    this.BloquearComponentes(true);
                }
            }

            this.txtSituacaoReceita.SetDataColumn(() => pessoaFisica.Pessoa.SituacaoReceita);
            this.txtCPF.SetDataColumn(() => pessoaFisica.Pessoa.CpfCnpj);
            // Adds a trigger to the CPF field. Each trigger click sends the client-side value as
            // the Value parameter and runs txtCPF_OnInitConsulta_Click, although that handler
            // reads txtCPF.Text.
            this.txtCPF.Triggers.Add(new FieldTrigger() { IconCls = "css-class-icon-web" });

            this.txtCPF.DirectEvents.TriggerClick.ExtraParams.Add(new Parameter("Value", string.Format("{0}.getValue()", txtCPF.ClientID), ParameterMode.Raw));
            this.txtCPF.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(this.txtCPF_OnInitConsulta_Click);

            // Cancel hides the Receita window and Confirm runs the query. Confirm-search in the
            // prompt opens the Receita window, while cancel-search hides the prompt on the client
            // without a server round trip.
            this.btnCancelar.DirectEvents.Click.Event += this.btnCancelar_Click;
            this.btnConfirmar.DirectEvents.Click.Event += this.ConsultaPessoaFisicaReceitaFederal;
            btnConfirmarPesquisa.DirectEvents.Click.Event += btnConfirmarPesquisa_Click;
            this.btnCancelarPesquisa.Listeners.Click.Handler += ExtHelper.Hide(this.winConfirmarPesquisa);

            this.pnlConfirmacao.Html = @"<div style='font-size: large;'>Deseja pesquisar o CPF na receita federal?</div>";

            // Once the birth date is entered in the Receita window, focus moves straight to the
            // Confirm button.
            this.txtNascimentoCaptacha.SetNextFocusComponent(this.btnConfirmar);
        }

        /// <summary>
        /// Null input only clears the key and leaves the controls as they are. The key is copied
        /// only in edit mode, so in insert mode displaying another record does not make the next
        /// save overwrite it; callers that want reuse set EntityPrimaryKey themselves.
        /// </summary>
        public void FillForm(PessoaFisicaVO pessoaFisica)
        {
            if (pessoaFisica is null)
            {
                this.EntityPrimaryKey = null;
                return;
            }

            if (_frmLoadEventArgs.Operation == OperacaoTipoEnum.Editar)
            {
                this.EntityPrimaryKey = pessoaFisica.Pessoa.PrimaryKey;
            }

            // A marital status with Id 1 disables the spouse fields. A null status fails the
            // pattern and leaves them alone. txtEstadoCivil_SearchComplete likewise disables them
            // for any status other than 2 or 4.
            if (pessoaFisica.EstadoCivil is { Id: 1 })
            {
                this.txtConjuge.Disabled = true;
                this.txtConjugeNome.Disabled = true;
            }
            
            pessoaFisica.Pessoa.SetTextValue(this.txtCodigoPessoa);
            pessoaFisica.Pessoa.SetTextValue(this.txtNome);
            pessoaFisica.Pessoa.SetTextValue(this.txtApelido);
            pessoaFisica.Pessoa.SetTextValue(this.txtCPF);
            pessoaFisica.Pessoa.SetTextValue(this.txtRG);
            pessoaFisica.Pessoa.SetTextValue(this.txtIEProdutor);
            pessoaFisica.Pessoa.SetTextValue(this.txtIdEstrangeiro);

            // The combo value is set through SetValueAndFireSelect rather than by assigning the
            // value alone.
            this.cmbIndicadorIE.SetValueAndFireSelect(pessoaFisica.Pessoa.IndicadorIe);

            pessoaFisica.RgOrgaoEmissor.SetTextValue(this.txtRGOrgaoEmissor);

            pessoaFisica.RgOrgaoEmissorUF.SetTextValue(this.txtRgOrgaoEmissorUF);
            pessoaFisica.NascimentoMunicipio.SetTextValue(this.txtNascimentoMunicipio);

            pessoaFisica.SetTextValue(this.txtRGDataEmissao);

            pessoaFisica.SetTextValue(this.cmbSexo);
            pessoaFisica.SetTextValue(this.txtNascimentoData);

            pessoaFisica.EstadoCivil.SetTextValue(this.txtEstadoCivil);

            // Mother, spouse and father are handled alike, and only when the stored name is
            // non-empty after FormatString. A linked person fills the lookup; otherwise the plain
            // name is put in the lookup too. Example: FiliacaoMaeNome "Maria" with FiliacaoMae
            // null shows "Maria" in both boxes.
            if (!string.IsNullOrEmpty(FormaterUtils.FormatString(pessoaFisica.FiliacaoMaeNome)))
            {
                this.txtFiliacaoMaeNome.SetValue(pessoaFisica.FiliacaoMaeNome);

                if (!(pessoaFisica.FiliacaoMae is null))
                {
                    pessoaFisica.FiliacaoMae.SetTextValue(this.txtFiliacaoMae);
                }
                else
                {
                    this.txtFiliacaoMae.SetValue(pessoaFisica.FiliacaoMaeNome);
                }
            }

            if (!string.IsNullOrEmpty(FormaterUtils.FormatString(pessoaFisica.ConjugeNome)))
            {
                this.txtConjugeNome.SetValue(pessoaFisica.ConjugeNome);

                if (!(pessoaFisica.Conjuge is null))
                {
                    pessoaFisica.Conjuge.SetTextValue(this.txtConjuge);
                }
                else
                {
                    this.txtConjuge.SetValue(pessoaFisica.ConjugeNome);
                }
            }

            if (!string.IsNullOrEmpty(FormaterUtils.FormatString(pessoaFisica.FiliacaoPaiNome)))
            {
                this.txtFiliacaoPaiNome.SetValue(pessoaFisica.FiliacaoPaiNome);

                if (!(pessoaFisica.FiliacaoPai is null))
                {
                    pessoaFisica.FiliacaoPai.SetTextValue(this.txtFiliacaoPai);
                }
                else
                {
                    this.txtFiliacaoPai.SetValue(pessoaFisica.FiliacaoPaiNome);
                }
            }

            pessoaFisica.Pessoa.SetTextValue(this.txtSituacaoReceita);
            pessoaFisica.Pessoa.SetTextValue(this.txtDataInclusao);
            pessoaFisica.Pessoa.SetTextValue(this.txtDataAlteracao);

            // With a parent id, the dates come from the operations log filtered by that id and by
            // the master's FatherMenuId, replacing the Pessoa dates set just above whenever a log
            // entry is found.
            if (FatherEntityId is not null)
            {
                OperacaoCadastroVO operacaoCadastro = new OperacaoCadastroVO();

                OperacaoCadastroVO operacaoCadastroInclusao =
                        EntityUtils.GetAll<OperacaoCadastroVO>(operacaoCadastro, ExpressionList.New(
                                                                                    () => operacaoCadastro.Data,
                                                                                    () => operacaoCadastro.Usuario.Id,
                                                                                    () => operacaoCadastro.Usuario.Nome),
                                                                                    DetachedCriteria.New(
                                                                                           () => operacaoCadastro.TipoOperacao == OperacaoTipoEnum.Incluir.ToInteger(),
                                                                                           () => operacaoCadastro.IdCadastro == FatherEntityId,
                                                                                           () => operacaoCadastro.Funcao == this.Master.FatherMenuId)).FirstOrDefault();

                // Edits are ordered by Data then Hora, newest first, so FirstOrDefault returns the
                // latest change. The inclusion query has no ordering and takes whichever matching
                // row comes first.
                OperacaoCadastroVO operacaoCadastroAlteracao =
                                            EntityUtils.GetAll<OperacaoCadastroVO>(operacaoCadastro, ExpressionList.New(
                                                                                                        () => operacaoCadastro.Data,
                                                                                                        () => operacaoCadastro.Usuario.Id,
                                                                                                        () => operacaoCadastro.Usuario.Nome),
                                                                                                        DetachedCriteria.New(
                                                                                                            () => operacaoCadastro.TipoOperacao == OperacaoTipoEnum.Editar.ToInteger(),
                                                                                                            () => operacaoCadastro.IdCadastro == FatherEntityId,
                                                                                                            () => operacaoCadastro.Funcao == this.Master.FatherMenuId),
                                                                                                        SqlCommand.OrderByDesc.NewArray(() => operacaoCadastro.Data, () => operacaoCadastro.Hora), 1).FirstOrDefault();

                if (operacaoCadastroInclusao is not null)
                {
                    this.txtDataInclusao.SetTextValue(operacaoCadastroInclusao.Data);
                }
                
                if (operacaoCadastroAlteracao is not null)
                {
                    this.txtDataAlteracao.SetTextValue(operacaoCadastroAlteracao.Data);
                }

                // Shows the last editor's name and falls back to the creator's. When neither log
                // entry exists, the value passed is null.
                this.txtUsuarioAlteracao.SetTextValue(operacaoCadastroAlteracao?.Usuario?.Nome ?? operacaoCadastroInclusao?.Usuario?.Nome, false);
            }
        }

        /// <summary>
        /// Both checks below throw InvalidOperationException before anything is saved. The Pessoa
        /// is saved first, then the PessoaFisica that refers to it, both through the given entity
        /// manager and in that order.
        /// </summary>
        public PessoaFisicaVO FillEntity(IEntityManager entityManager, PessoaFisicaVO pessoaFisica, Veltatec.Data.Framework.Enum.Operation operation)
        {
            // Only digits are kept, so "123.456.789-09" becomes "12345678909"; the check and the
            // duplicate query both use that form.
            String cpf = StringUtils.OnlyNumericChars(this.txtCPF.Text);

            bool valido = ValidatorHelper.ValidarCpf(cpf);

            if (!valido)
                throw new InvalidOperationException("CPF '" + this.txtCPF.Text + "' inválido.");

            // A non-empty key means an existing record. The key is applied and both entities are
            // marked loaded, which the IsLoaded checks below rely on to choose between update
            // rules and insert rules.
            if (!StringUtils.IsEmpty(this.EntityPrimaryKey))
            {
                ManagedEntityUtils.SetPrimaryKey(pessoaFisica, this.EntityPrimaryKey);
                pessoaFisica.MakeLoaded();
                pessoaFisica.Pessoa.MakeLoaded();
            }

            #region Verifica se já existe uma pessoa com o mesmo CPF e o mesmo IE de Produtor.

            String ieProdutor = this.txtIEProdutor.Text;

            PessoaFisicaVO pessoaFisicaExistenteIeProdutor = new PessoaFisicaVO();

            // A duplicate means the same CPF digits and the same IE produtor as typed. The same
            // CPF with a different IE is allowed, which is the rule the insert prompt describes.
            DetachedCriteria criteriaExisteIeProdutorIgual = DetachedCriteria.New(() => pessoaFisicaExistenteIeProdutor.Pessoa.CpfCnpj == cpf,
                                                                                  () => pessoaFisicaExistenteIeProdutor.Pessoa.IeProdutor == ieProdutor);

            // When updating, the record's own row is excluded, so saving it again unchanged does
            // not count as a duplicate of itself.
            if (pessoaFisica.Pessoa.IsLoaded)
            {
                criteriaExisteIeProdutorIgual.Add(() => pessoaFisicaExistenteIeProdutor.Pessoa.Id != pessoaFisica.Pessoa.Id);
            }

            pessoaFisicaExistenteIeProdutor =
                EntityUtils.GetAll(pessoaFisicaExistenteIeProdutor, ExpressionList.New(() => pessoaFisicaExistenteIeProdutor.Pessoa.Id), criteriaExisteIeProdutorIgual).FirstOrDefault();

            if (pessoaFisicaExistenteIeProdutor is not null)
            {
                throw new InvalidOperationException("Já existe uma pessoa cadastrada com o mesmo CPF e o mesmo IE de Produtor.");
            }

            #endregion

            // The type code is fixed to "F" for every record saved by this control.
            pessoaFisica.Pessoa.TipoPessoa = "F";

            pessoaFisica.Pessoa.SetEntityValue(txtNome);
            pessoaFisica.Pessoa.SetEntityValue(txtApelido);
            pessoaFisica.Pessoa.SetEntityValue(txtCPF);
            pessoaFisica.Pessoa.SetEntityValue(txtRG);
            pessoaFisica.Pessoa.SetEntityValue(txtIEProdutor);
            pessoaFisica.Pessoa.SetEntityValue(this.txtIdEstrangeiro);
            pessoaFisica.Pessoa.SetEntityValue(this.txtSituacaoReceita);

            pessoaFisica.Pessoa.IndicadorIe = this.cmbIndicadorIE.GetValue<PessoaIndicadorIeEnum>();

            // A new Pessoa gets both the inclusion and change dates set to now; an existing one
            // only has its change date refreshed.
            if (pessoaFisica.Pessoa.IsLoaded == false)
            {
                pessoaFisica.Pessoa.DataInclusao = DateTime.Now;
                pessoaFisica.Pessoa.DataAlteracao = DateTime.Now;
            }
            else
            {
                pessoaFisica.Pessoa.DataAlteracao = DateTime.Now;
            }

            // The Pessoa is saved before the PessoaFisica fields are copied in and the
            // PessoaFisica is saved.
            entityManager.Save(pessoaFisica.Pessoa);

            pessoaFisica.SetEntityValue(txtRgOrgaoEmissorUF);
            pessoaFisica.SetEntityValue(txtRGOrgaoEmissor);

            pessoaFisica.SetEntityValue(txtRGDataEmissao);

            pessoaFisica.SetEntityValue(cmbSexo);
            pessoaFisica.SetEntityValue(txtNascimentoData);
            pessoaFisica.SetEntityValue(txtNascimentoMunicipio);
            pessoaFisica.SetEntityValue(txtEstadoCivil);
            pessoaFisica.SetEntityValue(txtConjuge);
            pessoaFisica.SetEntityValue(txtFiliacaoPai);
            pessoaFisica.SetEntityValue(txtFiliacaoMae);
            pessoaFisica.SetEntityValue(txtFiliacaoMaeNome);
            pessoaFisica.SetEntityValue(txtFiliacaoPaiNome);
            pessoaFisica.SetEntityValue(txtConjugeNome);

            entityManager.Save(pessoaFisica);

            return pessoaFisica;
        }

        #endregion

        #region Method(s) : Private

        #region Common

        /// <summary>
        /// Binds the address and phone controls to the given person's key and reloads them. The key
        /// stays set afterwards, so those controls remain tied to that person.
        /// </summary>
        private void FillDependencies(PessoaFisicaVO pessoaFisica)
        {
            if (pessoaFisica is null)
                return;

            if (this.ControlePessoaEndereco != null)
            {
                this.ControlePessoaEndereco.FatherEntityKeyValuesSerialized = pessoaFisica.Pessoa.PrimaryKey;
                this.ControlePessoaEndereco.LoadEnderecos();
            }

            if (this.ControlePessoaFone != null)
            {
                this.ControlePessoaFone.FatherEntityKeyValuesSerialized = pessoaFisica.Pessoa.PrimaryKey;
                this.ControlePessoaFone.LoadFones();
            }
        }

        /// <summary>
        /// Loads the lists for the given key and then clears each control's parent key, so the rows
        /// are shown without leaving the control bound to that record. An empty key does nothing.
        /// </summary>
        private void LoadDependenciesFrom(string entityPrimaryKey)
        {
            if (StringUtils.IsEmpty(entityPrimaryKey))
                return;

            if (this.ControlePessoaEndereco != null)
            {
                this.ControlePessoaEndereco.FatherEntityKeyValuesSerialized = entityPrimaryKey;
                this.ControlePessoaEndereco.LoadEnderecos();
                this.ControlePessoaEndereco.FatherEntityKeyValuesSerialized = null;
            }

            if (this.ControlePessoaFone != null)
            {
                this.ControlePessoaFone.FatherEntityKeyValuesSerialized = entityPrimaryKey;
                this.ControlePessoaFone.LoadFones();
                this.ControlePessoaFone.FatherEntityKeyValuesSerialized = null;
            }
        }

        #endregion

        #region Receita

        private void btnCancelar_Click(object sender, DirectEventArgs e)
        {
            this.WinReceita.Hide();
        }

        /// <summary>
        /// Entry point of the CPF trigger. An invalid CPF shows a notification and stops. Otherwise
        /// the fields are unlocked and the flow branches on whether a record with these CPF digits
        /// exists.
        /// </summary>
        private void txtCPF_OnInitConsulta_Click(object sender, DirectEventArgs e)
        {
            String cpf = StringUtils.OnlyNumericChars(this.txtCPF.Text);

            bool valido = ValidatorHelper.ValidarCpf(this.txtCPF.Text);

            if (!valido)
            {
                ControlUtils.ShowNotificationError(new ValidationNotification()
                {
                    Message = "CPF inválido."
                });
                return;
            }

            // Loads the whole record with its lookups, but only the id and name of the mother,
            // father and spouse, which is what FillForm needs to show them.
            PessoaFisicaVO pessoaFisicaExistente = new PessoaFisicaVO();

            pessoaFisicaExistente =
                EntityUtils.GetAll(pessoaFisicaExistente, ExpressionList.New(
                                                                     () => pessoaFisicaExistente,
                                                                     () => pessoaFisicaExistente.Pessoa,
                                                                     () => pessoaFisicaExistente.RgOrgaoEmissor,
                                                                     () => pessoaFisicaExistente.RgOrgaoEmissorUF,
                                                                     () => pessoaFisicaExistente.NascimentoMunicipio,
                                                                     () => pessoaFisicaExistente.EstadoCivil,
                                                                     () => pessoaFisicaExistente.FiliacaoMae.Pessoa.Id,
                                                                     () => pessoaFisicaExistente.FiliacaoMae.Pessoa.NomeRazao,
                                                                     () => pessoaFisicaExistente.FiliacaoPai.Pessoa.Id,
                                                                     () => pessoaFisicaExistente.FiliacaoPai.Pessoa.NomeRazao,
                                                                     () => pessoaFisicaExistente.Conjuge.Pessoa.Id,
                                                                     () => pessoaFisicaExistente.Conjuge.Pessoa.NomeRazao),
                                                               DetachedCriteria.New(() => pessoaFisicaExistente.Pessoa.CpfCnpj == cpf)).FirstOrDefault();

            // Fields are unlocked on every valid-CPF path, whether or not a record was found.
            this.BloquearComponentes(false);

            if (pessoaFisicaExistente is null)
            {
                PerguntarConsultaCpfReceita();
            }
            else
            {
                // Insert mode asks yes/no/cancel. The callback passes the answer as a bool to
                // PerguntarCadastrarNovaPessoa, which runs on a later client call and so looks the
                // record up again.
                if (_frmLoadEventArgs.Operation == OperacaoTipoEnum.Incluir)
                {
                    MessageUtils.ConfirmYesNoCancel(
                    this,
                    "Atenção",
                    @"Já existe um cadastro com este CPF.<br/><br/>Deseja aproveitar o cadastro existente neste cadastro atual?" +
                    @"<br/><br/>Caso escolha não, será criado um novo cadastro com o mesmo CPF, repetindo-o." +
                    @"<br/><br/>A IE do Produtor deverá ser diferente do cadastro com CPF já existente para o cadastro novo ser criado.",
                    (aproveitarCadastroExistente) => { PerguntarCadastrarNovaPessoa(aproveitarCadastroExistente); }, true);
                }
                else if (_frmLoadEventArgs.Operation == OperacaoTipoEnum.Editar)
                {
                    // Edit mode keeps the record being edited. FillForm sets the key to the
                    // match's key, so the original key is saved first, used to reload the lists,
                    // and then restored along with the code shown.
                    String pessoaFisicaCriando = EntityPrimaryKey;
                    this.FillForm(pessoaFisicaExistente);
                    this.LoadDependenciesFrom(pessoaFisicaCriando);
                    ControlUtils.ShowMessageBox("Já existe um cadastro com este CPF. As informações do CPF [" + pessoaFisicaExistente.Pessoa.CpfCnpj + "] foram carregadas.");

                    PessoaVO pessoa = new PessoaVO();

                    // The key is deserialized into a throwaway PessoaVO only to read its Id for
                    // the code box.
                    ManagedEntityUtils.SetPrimaryKey(pessoa, pessoaFisicaCriando);

                    this.txtCodigoPessoa.Text = FormaterUtils.FormatInteger(pessoa.Id);
                    this.EntityPrimaryKey = pessoaFisicaCriando;
                }

            }

        }

        /// <summary>
        /// DirectMethod exposes this method to client script under the given namespace and masks
        /// the page during the call. This is how the yes/no callback above reaches it.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa", ShowMask = true)]
        public void PerguntarCadastrarNovaPessoa(bool aproveitarCadastroExistente)
        {
            try
            {
                String cpf = StringUtils.OnlyNumericChars(this.txtCPF.Text);

                PessoaFisicaVO pessoaFisicaExistente = new PessoaFisicaVO();

                pessoaFisicaExistente =
                            EntityUtils.GetAll(pessoaFisicaExistente, ExpressionList.New(
                                                                                     () => pessoaFisicaExistente,
                                                                                     () => pessoaFisicaExistente.Pessoa,
                                                                                     () => pessoaFisicaExistente.RgOrgaoEmissor,
                                                                                     () => pessoaFisicaExistente.RgOrgaoEmissorUF,
                                                                                     () => pessoaFisicaExistente.NascimentoMunicipio,
                                                                                     () => pessoaFisicaExistente.EstadoCivil,
                                                                                     () => pessoaFisicaExistente.FiliacaoMae.Pessoa.Id,
                                                                                     () => pessoaFisicaExistente.FiliacaoMae.Pessoa.NomeRazao,
                                                                                     () => pessoaFisicaExistente.FiliacaoPai.Pessoa.Id,
                                                                                     () => pessoaFisicaExistente.FiliacaoPai.Pessoa.NomeRazao,
                                                                                     () => pessoaFisicaExistente.Conjuge.Pessoa.Id,
                                                                                     () => pessoaFisicaExistente.Conjuge.Pessoa.NomeRazao),
                                                                               DetachedCriteria.New(() => pessoaFisicaExistente.Pessoa.CpfCnpj == cpf)).FirstOrDefault();

                // Reuse path. The host delegate must exist and must return false. The key is then
                // taken from the match, and the form and dependency controls are bound to it, so
                // the save updates that record.
                if (aproveitarCadastroExistente)
                {
                    if (this.FatherEntityAlreadyExists is not null)
                    {
                        if (this.FatherEntityAlreadyExists(pessoaFisicaExistente.Pessoa))
                            throw new Exception("Já existe um mesmo cadastro utilizando este CPF.");
                    }
                    else
                    {
                        throw new Exception("Método FatherEntityAlreadyExists não está configurado.");
                    }

                    this.EntityPrimaryKey = pessoaFisicaExistente.PrimaryKey;
                    this.FillForm(pessoaFisicaExistente);
                    this.FillDependencies(pessoaFisicaExistente);
                }
                else
                {
                    // New-record path. The match's data is shown as a template, the lists are
                    // reloaded from the current key, and then the code and key are cleared, so
                    // FillEntity inserts a new row and must pass the CPF plus IE duplicate rule.
                    this.FillForm(pessoaFisicaExistente);
                    this.LoadDependenciesFrom(this.EntityPrimaryKey);

                    this.txtCodigoPessoa.Text = null;
                    this.EntityPrimaryKey = null;
                }
            }
            catch (Exception e)
            {
                // Any failure, including a rejected reuse, is shown to the user instead of being
                // propagated.
                ControlUtils.ShowApplicationError(e);
            }
        }

        /// <summary>
        /// Shows the prompt asking whether to query the Receita Federal and focuses its confirm
        /// button.
        /// </summary>
        private void PerguntarConsultaCpfReceita()
        {
            this.winConfirmarPesquisa.Show();
            this.btnConfirmarPesquisa.Focus();
        }

        private void btnConfirmarPesquisa_Click(object sender, DirectEventArgs e)
        {
            this.WinReceita.Show();
            this.winConfirmarPesquisa.Hide();
        }

        /// <summary>
        /// Queries with the CPF as typed, the birth date from the window and the logged company. A
        /// null answer, or one without PessoaFisica, returns silently. On every outcome the finally
        /// block still hides the window.
        /// </summary>
        public void ConsultaPessoaFisicaReceitaFederal(object sender, DirectEventArgs e)
        {
            try
            {
                PessoaFisicaServiceResult receitaPessoa = PessoaClientUtils.ConsultarCpf(this.txtCPF.Text, this.txtNascimentoCaptacha.GetDateTime().ToDateTime(), PageUtils.GetEmpresaLogada(Page));

                if (receitaPessoa?.PessoaFisica is null)
                {
                    return;
                }

                this.txtNome.Text = receitaPessoa.PessoaFisica.Nome;

                this.txtSituacaoReceita.SetTextValue(receitaPessoa.PessoaFisica.SituacaoReceita, false);

                // The birth date comes from what the user typed in the window, not from the
                // service result.
                this.txtNascimentoData.Text = this.txtNascimentoCaptacha.Text;
                this.txtApelido.Text = receitaPessoa.PessoaFisica.Apelido;
                this.txtRG.Text = receitaPessoa.PessoaFisica.Rg;

                // The service returns an issuing body abbreviation, which is resolved against the
                // local OrgaoEmissorVO table before filling the lookup without opening a search.
                // The UF below is resolved the same way.
                if (!StringUtils.IsEmpty(receitaPessoa.PessoaFisica.RgOrgaoEmissorSigla))
                {
                    OrgaoEmissorVO orgaoEmissorVO = new OrgaoEmissorVO();
                    this.txtRGOrgaoEmissor.SearchEntityWithoutSearch(EntityUtils.GetEntityByCriteria<OrgaoEmissorVO>(
                                                                                             orgaoEmissorVO,
                                                                                             orgaoEmissorVO.DefaultTextExpressions,
                                                                                             DetachedCriteria.New(() => orgaoEmissorVO.Sigla == receitaPessoa.PessoaFisica.RgOrgaoEmissorSigla)));
                }

                if (!StringUtils.IsEmpty(receitaPessoa.PessoaFisica.RgOrgaoEmissorUFSigla))
                {

                    UnidadeFederativaVO unidadeFederativaVO = new UnidadeFederativaVO();
                    this.txtRgOrgaoEmissorUF.SearchEntityWithoutSearch(EntityUtils.GetEntityByCriteria<UnidadeFederativaVO>(
                                                                                                  unidadeFederativaVO,
                                                                                                  unidadeFederativaVO.DefaultTextExpressions,
                                                                                                  DetachedCriteria.New(() => unidadeFederativaVO.Sigla == receitaPessoa.PessoaFisica.RgOrgaoEmissorUFSigla)));
                }

                this.txtRGDataEmissao.SetValue(receitaPessoa.PessoaFisica.RgDataEmissao.ToDateTime());
                this.cmbSexo.SetValue(receitaPessoa.PessoaFisica.Sexo);

                this.txtFiliacaoPaiNome.Text = receitaPessoa.PessoaFisica.FiliacaoPaiNome;
                this.txtFiliacaoMaeNome.Text = receitaPessoa.PessoaFisica.FiliacaoMaeNome;

                // The marital status is matched by its description text in the local table. If no
                // row matches, the lookup receives whatever GetEntityByCriteria returns.
                if (!StringUtils.IsEmpty(receitaPessoa.PessoaFisica.EstadoCivilDescricao))
                {
                    PessoaFisicaEstadoCivilVO pessoaFisicaEstadoCivilVO = new PessoaFisicaEstadoCivilVO();
                    pessoaFisicaEstadoCivilVO = EntityUtils.GetEntityByCriteria<PessoaFisicaEstadoCivilVO>(
                                                                  pessoaFisicaEstadoCivilVO,
                                                                  pessoaFisicaEstadoCivilVO.DefaultTextExpressions,
                                                                  DetachedCriteria.New(() => pessoaFisicaEstadoCivilVO.Descricao == receitaPessoa.PessoaFisica.EstadoCivilDescricao));

                    this.txtEstadoCivil.SearchEntityWithoutSearch(pessoaFisicaEstadoCivilVO);

                    // A status whose Id is 2 enables the spouse lookup here.
                    if (pessoaFisicaEstadoCivilVO is { Id: 2 })
                    {
                        this.txtConjuge.Disabled = false;
                    }
                }

                this.txtConjugeNome.Text = receitaPessoa.PessoaFisica.ConjugeNome;

                // The address, phone and e-mail lists are each passed on only when non-empty and
                // when the host assigned the matching delegate.
                if (receitaPessoa.Enderecos != null && receitaPessoa.Enderecos.Count > 0)
                {
                    if (this.FillConsultaPessoaEndereco is not null)
                    {
                        this.FillConsultaPessoaEndereco(receitaPessoa.Enderecos);
                    }
                }

                if (receitaPessoa.Telefones != null && receitaPessoa.Telefones.Count > 0)
                {
                    if (this.FillConsultaPessoaTelefone is not null)
                    {
                        this.FillConsultaPessoaTelefone(receitaPessoa.Telefones);
                    }
                }

                if (receitaPessoa.Emails != null && receitaPessoa.Emails.Count > 0)
                {
                    if (this.FillConsultaPessoaEmail is not null)
                    {
                        this.FillConsultaPessoaEmail(receitaPessoa.Emails);
                    }
                }

                //Limpa campos preenchidos da receita federal.
                ControlUtils.LimpaTodosOsCamposNoContainer(WinReceita);
            }
            catch (Exception ex)
            {
                // The error is shown as a notification. The window fields were not cleared,
                // because the clearing step is inside the try block.
                ControlUtils.ShowNotificationError(new ValidationNotification() { Message = ex.Message });
            }
            finally
            {
                this.WinReceita.Hide();
            }
        }
        #endregion

        /// <summary>
        /// Shared settings for the spouse, father and mother search windows: a 700 by 600 window
        /// that is not limited to searching.
        /// </summary>
        private void txtFiliacao_WinConsultaBeforeShow(WinConsultaBeforeShowEventArgs args)
        {
            args.IsSearchOnly = false;
            args.Width = 700;
            args.Height = 600;
        }

        /// <summary>
        /// Fails when any Pessoa has the same CPF digits and a primary key different from
        /// EntityPrimaryKey, so with an empty key any match fails. On failure the CPF is cleared,
        /// the tab is switched and the field is focused.
        /// </summary>
        public Boolean ChecarCpfJaExiste(SpecificValidationEventArgs args)
        {
            Boolean result = true;

            //BuscaCPF
            String cpf = StringUtils.OnlyNumericChars(this.txtCPF.Text);
            PessoaVO pessoa = new PessoaVO();

            PessoaVO buscaCPF = EntityUtils.GetEntityByCriteria<PessoaVO>(pessoa, DetachedCriteria.New(() => pessoa.CpfCnpj == cpf));

            if (buscaCPF is not null)
            {
                if (!string.IsNullOrEmpty(buscaCPF.CpfCnpj))
                {
                    if (this.EntityPrimaryKey != buscaCPF.PrimaryKey)
                    {
                        ControlUtils.ShowNotificationError(new ValidationNotification()
                        {
                            Message = "Cpf já cadastrado em nosso sistema"
                        });

                        this.txtCPF.Text = string.Empty;
                        this.Master.MainTabPanel = args.TabPanel;
                        this.txtCPF.Focus();
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The marital status text holds the id, and a value of 2 with an empty spouse name fails.
        /// On failure the spouse lookup is cleared, the tab is switched and the lookup is focused.
        /// </summary>
        public Boolean ConjugeValidation(SpecificValidationEventArgs args)
        {
            Boolean result = true;

            if (!StringUtils.IsEmpty(this.txtEstadoCivil.Text)
                && this.txtEstadoCivil.Text.ToInteger() == 2 && string.IsNullOrEmpty(this.txtConjugeNome.Text))
            {
                ControlUtils.ShowNotificationError(new ValidationNotification()
                {
                    Message = "Erro ao Preencher Campo Conjuge"
                });
                this.txtConjuge.Text = string.Empty;
                this.Master.MainTabPanel = args.TabPanel;
                this.txtConjuge.Focus();
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Statuses 2 and 4 enable the spouse fields and move focus there. Any other status
        /// disables and clears them. Status 1 then moves focus to the father lookup, and other
        /// statuses focus the spouse lookup.
        /// </summary>
        public void txtEstadoCivil_SearchComplete(IEntity entity)
        {
            PEntitySearchField estadoCivil = this.txtEstadoCivil;

            if (!StringUtils.IsEmpty(estadoCivil.Text))
            {
                if (estadoCivil.Text.ToInteger() == 2 || estadoCivil.Text.ToInteger() == 4)
                {
                    this.txtConjuge.Disabled = false;
                    this.txtConjugeNome.Disabled = false;

                    this.txtConjuge.Focus();
                }
                else
                {
                    this.txtConjuge.Disabled = true;
                    this.txtConjugeNome.Disabled = true;

                    this.txtConjugeNome.Text = string.Empty;
                    this.txtConjuge.Text = string.Empty;

                    if (estadoCivil.Text.ToInteger() == 1)
                    {
                        this.txtFiliacaoPai.Focus();
                    }
                    else
                    {
                        this.txtConjuge.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Only the spouse rule is applied here; its result is returned as is.
        /// </summary>
        public Boolean ValidateForm(SpecificValidationEventArgs args)
        {
            Boolean result = true;

            result = ConjugeValidation(args);

            return result;
        }

        /// <summary>
        /// Passing true disables and false enables the same list of inputs. The CPF, code and
        /// spouse fields are not in the list; the spouse fields are switched by the marital status
        /// logic instead.
        /// </summary>
        public void BloquearComponentes(Boolean value)
        {
            txtNome.Disabled = value;
            txtApelido.Disabled = value;
            txtSituacaoReceita.Disabled = value;
            cmbIndicadorIE.Disabled = value;
            txtRG.Disabled = value;
            txtIEProdutor.Disabled = value;
            txtIdEstrangeiro.Disabled = value;
            txtRGOrgaoEmissor.Disabled = value;
            txtRgOrgaoEmissorUF.Disabled = value;
            txtRGDataEmissao.Disabled = value;
            cmbSexo.Disabled = value;
            txtNascimentoData.Disabled = value;
            txtNascimentoMunicipio.Disabled = value;
            txtEstadoCivil.Disabled = value;
            txtFiliacaoPai.Disabled = value;
            txtFiliacaoPaiNome.Disabled = value;
            txtFiliacaoMae.Disabled = value;
            txtFiliacaoMaeNome.Disabled = value;
        }
        #endregion
    }
}
