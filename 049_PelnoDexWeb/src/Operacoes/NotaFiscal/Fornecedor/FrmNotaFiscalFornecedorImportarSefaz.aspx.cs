/*
 * Imports a supplier electronic invoice (NF-e) through three entry paths, and lets the user send a
 * recipient manifestation event for an invoice key. The first path downloads the invoice by access
 * key through NotaFiscalFornecedorBusiness.DownloadNFe. The second reads an uploaded XML file, and
 * the third takes XML pushed from the browser through the SendNFeXml direct method. Every path
 * ends by wrapping the XML in an NFeDistDFeDownloadResult and calling ImportarNotaFiscal followed
 * by ImportarNotaFiscalEspelho. The key-download path can first ask for product classification
 * data in a window, depending on a company stock preference. Page_Load must rewire the event
 * handlers on every request, and it decrypts the optional "Chave" query value that pre-fills the
 * key field and marks the matching consultation record once an import succeeds.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Exceptions;
using Veltatec.NFe.Client.Results;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public class FrmNotaFiscalFornecedorImportarSefaz : WPGenerica
    {
        /// <summary>
        /// Decrypted from the "Chave" query value on every request, postbacks included, because it
        /// is not kept in view state. It stays null when the URL has no query string, and
        /// FinalizarNotaFiscalFornecedorConsultaDestinatario then does nothing.
        /// </summary>
        private String chaveNotaFiscal;

        #region Controls

        protected Ext.Net.Viewport viewPort;
        protected PPanel panelRealizarRetorno;
        protected Ext.Net.Toolbar toolbarRetorno;
        protected PButton CalsalioChromeExtension;
        protected Ext.Net.Panel panelPrincipal;
        protected PTextBox txtChaveNFe;
        protected PFormButton btnImportarXmlWeb;
        protected PFormButton btnImportarDFe;
        protected Ext.Net.FileUploadField fileUploadNFeXml;
        protected PFormButton btnImportarXml;
        protected PFieldSet fsCheckbox;
        protected PCheckBox chkIsConsiderarQtdTributavelNFFornecedor;
        protected PCheckBox chkIsSubstituirReferenciasImportacao;
        protected PCheckBox chKIsDesconsiderarIcmsDesoneradoNoCalculoNFFornecedor;
        protected PFieldSet fsEvento;
        protected PComboBox cmbTipoEvento;
        protected PTextArea txtJustificativa;
        protected PFormButton btnManifestarEvento;
        protected PWindow windowDadosProduto;
        protected PPanel PPanel1;
        protected Ext.Net.CompositeField CompositeField11;
        protected PEntitySearchField txtRegraTributaria;
        protected PTextBox txtRegraTributariaDescricao;
        protected Ext.Net.CompositeField cpfMarca;
        protected PEntitySearchField txtMarca;
        protected PTextBox txtMarcaDescricao;
        protected Ext.Net.CompositeField cpfGrupo;
        protected PEntitySearchField txtGrupo;
        protected PTextBox txtGrupoDescricao;
        protected Ext.Net.CompositeField cpfSubgrupo;
        protected PEntitySearchField txtSubGrupo;
        protected PTextBox txtSubGrupoDescricao;
        protected Ext.Net.CompositeField cpfSsecao;
        protected PEntitySearchField txtSecao;
        protected PTextBox txtSecaoDedscricao;
        protected Ext.Net.CompositeField cpfFamilia;
        protected PEntitySearchField txtFamilia;
        protected PTextBox txtFamiliaDescricao;
        protected Ext.Net.CompositeField cpfLinha;
        protected PEntitySearchField txtLinha;
        protected PTextBox txtDescLinha;
        protected PTextBox txtModelo;
        protected PFormButton btnConfirmarImportarNota;

        #endregion

        #region Properties

        #region Pages

        /// <summary>
        /// Hides the base Master property with a typed cast, so the master page's Buttons list can
        /// be reached without casting at each use.
        /// </summary>
        public new WMGenericBase Master { get { return (WMGenericBase)base.Master; } }

        #endregion

        public List<PButton> Buttons { get { return Master.Buttons; } }
        /// <summary>
        /// Read from the checkbox at call time, so it reflects the posted state, not the company
        /// preference the box was first filled from.
        /// </summary>
        public Boolean IsSubstituirReferenciaFornecedorImportacao { get { return chkIsSubstituirReferenciasImportacao.Checked; } }
        public Boolean IsDesconsiderarIcmsDesoneradoNoCalculoNFFornecedor { get { return chKIsDesconsiderarIcmsDesoneradoNoCalculoNFFornecedor.Checked; } }
        #endregion

        #region Page Events

        /// <summary>
        /// Runs on every request, including direct-event postbacks, so the handler wiring here and
        /// in ConfigureControls is rebuilt each time before the clicked control's handler can fire.
        /// </summary>
        protected override void Page_Load(Object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                // Handlers added in code are not persisted between requests; skipping this on
                // postbacks would leave the import buttons with no server handler.
                ConfigureControls();

                if (Page.Request.QueryString.Count > 0)
                {
                    var queryString = Page.Request.QueryString;
                    chaveNotaFiscal = EncryptUtils.Decrypt(queryString["Chave"]);
                }

                // Wired outside the IsPostBack check for the same reason: the manifestation click
                // arrives as a postback.
                btnManifestarEvento.DirectEvents.Click.Event += BtnManifestarEvento_Click;

                // Defaults are applied only on the first load; on later requests the controls keep
                // the values the user posted.
                if (!Page.IsPostBack)
                {
                    if (!StringUtils.IsEmpty(chaveNotaFiscal))
                    {
                        txtChaveNFe.SetTextValue(chaveNotaFiscal);
                    }

                    this.cmbTipoEvento.FillFromEnum<Veltatec.NFe.Model.Enums.TipoEventoManifestacaoDestinatario>();
                    // Preselects Ciencia so a manifestation can be sent without touching the
                    // combo.
                    this.cmbTipoEvento.SetValueAndFireSelect(Veltatec.NFe.Model.Enums.TipoEventoManifestacaoDestinatario.Ciencia);
                    var empresa = Page.GetEmpresaLogada();

                    // The three checkboxes start from the logged-in company's EFD preferences. The
                    // user may override them for this import only; nothing here writes them back.
                    this.chkIsConsiderarQtdTributavelNFFornecedor.Checked = PreferenciaEmpresaEFDBusiness.IsConsiderarQtdTributavelNFFornecedor(empresa);
                    this.chkIsSubstituirReferenciasImportacao.Checked = PreferenciaEmpresaEFDBusiness.IsSubstituirReferenciaFornecedorImportacao(empresa);
                    this.chKIsDesconsiderarIcmsDesoneradoNoCalculoNFFornecedor.Checked = PreferenciaEmpresaEFDBusiness.IsDesconsiderarIcmsDesoneradoNoCalculoAoImportarNFFornecedor(empresa);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Sends the event chosen in cmbTipoEvento for the key typed in txtChaveNFe, and shows the
        /// Mensagem returned by the business layer. It uses the field text, not chaveNotaFiscal, so
        /// a key edited by hand is the one sent.
        /// </summary>
        private void BtnManifestarEvento_Click(Object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var chave = this.txtChaveNFe.Text;
                if (StringUtils.IsEmpty(chave))
                {
                    this.txtChaveNFe.Focus();
                    throw new Exception("É necessário preencher a chave da NFe para Manifestar um Evento.");
                }

                var empresa = Page.GetEmpresaLogada();
                var usuario = Page.GetUsuarioLogado();
                // A blank justification is passed as null rather than as an empty string.
                var justificativa = StringUtils.IsEmpty(this.txtJustificativa.Text) ? null : this.txtJustificativa.Text;

                // Server.MapPath("~") hands the application's physical root folder to the business
                // call.
                var result = NotaFiscalFornecedorBusiness.ManifestacaoDestinatario(empresa, usuario, chave, this.cmbTipoEvento.GetValue<Veltatec.NFe.Model.Enums.TipoEventoManifestacaoDestinatario>(), Server.MapPath("~"), justificativa);
                ControlUtils.ShowMessageBox(result.Mensagem);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Attaches the three import handlers, adds a Voltar button to the return toolbar, and
        /// binds each lookup field in the product data window to an entity property, a description
        /// box and a search page.
        /// </summary>
        private void ConfigureControls()
        {
            this.btnImportarXml.DirectClick += BtnImportarXml_Click;
            this.btnImportarDFe.DirectClick += BtnImportarDFe_Click;
            this.btnConfirmarImportarNota.DirectClick += BtnConfirmarImportarNota_Click;

            var btnVoltar = new PButton();
            btnVoltar.ID = "btnVoltar";
            btnVoltar.Text = "Voltar";
            btnVoltar.IconCls = "css-class-btnVoltar";
            this.toolbarRetorno.Items.Add(btnVoltar);

            // This instance serves only as the target of the SetDataColumn expression; it tells
            // the lookup which entity type the field holds.
            RegraTributariaVO regraTributaria = new RegraTributariaVO();
            txtRegraTributaria.SetDataColumn(() => regraTributaria);
            txtRegraTributaria.DefaultTextControl = txtRegraTributariaDescricao;
            txtRegraTributaria.ConsultaUrl = "~/Cadastros/EFD/FrmCad_RegraTributaria.aspx";
            // Every lookup shares the same two handlers: one for the trigger click and one for
            // special keys, both opening its ConsultaUrl search.
            txtRegraTributaria.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtRegraTributaria.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // One product instance backs the six classification lookups, each bound to a different
            // property (Marca, Grupo, SubGrupo, Secao, Familia, Linha).
            ProdutoVO produto = new ProdutoVO();
            txtMarca.SetDataColumn(() => produto.Marca);
            txtMarca.DefaultTextControl = txtMarcaDescricao;
            txtMarca.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoMarca.aspx";
            txtMarca.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtMarca.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtGrupo.SetDataColumn(() => produto.Grupo);
            txtGrupo.DefaultTextControl = txtGrupoDescricao;
            txtGrupo.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoGrupo.aspx";
            txtGrupo.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtGrupo.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtSubGrupo.SetDataColumn(() => produto.SubGrupo);
            txtSubGrupo.DefaultTextControl = txtSubGrupoDescricao;
            txtSubGrupo.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoSubGrupo.aspx";
            txtSubGrupo.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtSubGrupo.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtSecao.SetDataColumn(() => produto.Secao);
            txtSecao.DefaultTextControl = txtSecaoDedscricao;
            txtSecao.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoSecao.aspx";
            txtSecao.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtSecao.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtFamilia.SetDataColumn(() => produto.Familia);
            txtFamilia.DefaultTextControl = txtFamiliaDescricao;
            txtFamilia.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoFamilia.aspx";
            txtFamilia.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtFamilia.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtLinha.SetDataColumn(() => produto.Linha);
            txtLinha.DefaultTextControl = txtDescLinha;
            txtLinha.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoLinha.aspx";
            txtLinha.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtLinha.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;


            // The client click script that closes the parent container is attached to Voltar only
            // on the first load.
            if (!Page.IsPostBack)
            {
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl(string.Empty);
            }
        }

        /// <summary>
        /// Second step of the key-download path, reached only when BtnImportarDFe opened the
        /// product data window. Regra tributária, marca, grupo and subgrupo are required and
        /// checked in that order; the first missing one gets focus and aborts with its message.
        /// Seção, família and linha are optional and may go through as null.
        /// </summary>
        private void BtnConfirmarImportarNota_Click(Object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var importarArgs = new NotaFiscalFornecedorImportarArgs();
                importarArgs.RegraTributaria = txtRegraTributaria.GetEntity<RegraTributariaVO>();
                if (importarArgs.RegraTributaria == null)
                {
                    this.txtRegraTributaria.Focus();
                    throw new Exception("É necessário selecionar uma regra tributária.");
                }
                importarArgs.Marca = txtMarca.GetEntity<ProdutoMarcaVO>();
                if (importarArgs.Marca == null)
                {
                    this.txtMarca.Focus();
                    throw new Exception("É necessário selecionar uma marca.");
                }
                importarArgs.Grupo = this.txtGrupo.GetEntity<ProdutoGrupoVO>();
                if (importarArgs.Grupo == null)
                {
                    this.txtGrupo.Focus();
                    throw new Exception("É necessário selecionar um grupo.");
                }
                importarArgs.SubGrupo = this.txtSubGrupo.GetEntity<ProdutoSubGrupoVO>();
                if (importarArgs.SubGrupo == null)
                {
                    this.txtSubGrupo.Focus();
                    throw new Exception("É necessário selecionar um subgrupo.");
                }
                importarArgs.Secao = this.txtSecao.GetEntity<ProdutoSecaoVO>();
                importarArgs.Familia = this.txtFamilia.GetEntity<ProdutoFamiliaVO>();
                importarArgs.Linha = this.txtLinha.GetEntity<ProdutoLinhaVO>();

                // The window is hidden once validation passes, before the download and import are
                // attempted.
                this.windowDadosProduto.Hide();
                importarArgs.IsConsiderarQtdTributavelNFFornecedor = this.chkIsConsiderarQtdTributavelNFFornecedor.Checked;

                ProcessarChaveDFe(importarArgs);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Handles the upload button. It reports an invoice that was already imported differently
        /// from other failures.
        /// </summary>
        private void BtnImportarXml_Click(Object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                ProcessarArquivoXml();
            }
            catch (NotaFiscalFornecedorJaImportadaException ex)
            {
                // A duplicate import sets HTTP 208 and shows a plain message box, not the
                // application error display used for other exceptions.
                Response.StatusCode = 208;
                ControlUtils.ShowMessageBox(ex.Message);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// First step of the key-download path. When the company preference
        /// IsCadastrarProdutoImportacaoXml is on, it only clears and opens the product data window,
        /// and the import continues in BtnConfirmarImportarNota_Click. Otherwise it imports right
        /// away with arguments carrying only the tributable-quantity flag.
        /// </summary>
        private void BtnImportarDFe_Click(Object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var empresa = Page.GetEmpresaLogada();
                var cadastraProduto = PreferenciaEmpresaEstoqueBusiness.IsCadastrarProdutoImportacaoXml(empresa);

                if (cadastraProduto)
                {
                    // Clearing every field in the window keeps classifications picked for an
                    // earlier invoice from carrying over.
                    ControlUtils.LimpaTodosOsCamposNoContainer(this.windowDadosProduto);
                    this.windowDadosProduto.Show();
                }
                else
                {
                    var importarArgs = new NotaFiscalFornecedorImportarArgs();
                    importarArgs.IsConsiderarQtdTributavelNFFornecedor = this.chkIsConsiderarQtdTributavelNFFornecedor.Checked;
                    ProcessarChaveDFe(importarArgs);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Exposed to client script under the given namespace, with a loading mask while it runs.
        /// The caller sends the XML HTML-encoded, so it is decoded here before import. Errors are
        /// shown through ShowApplicationError; the duplicate-import case gets no special handling
        /// on this path.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor", ShowMask = true)]
        public void SendNFeXml(string nfeXmlEconded)
        {
            try
            {
                var xmlContent = HttpUtility.HtmlDecode(nfeXmlEconded);
                ImportByWeb(xmlContent);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        #endregion

        #region Business

        /// <summary>
        /// Requires a key in txtChaveNFe, downloads the invoice for the logged-in company, and
        /// passes the result to ProcessarNFeResult. Both entry buttons validate the key here, so in
        /// the window flow a missing key is found only after the window has been closed.
        /// </summary>
        private void ProcessarChaveDFe(NotaFiscalFornecedorImportarArgs importarArgs)
        {
            if (txtChaveNFe.IsEmpty)
            {
                txtChaveNFe.Focus();
                throw new Exception("Insira uma chave para download da NFe.");
            }

            var empresa = Page.GetEmpresaLogada();
            // FillEntity loads the company id and the listed legal-person fields (name, trade
            // name, state registration, CPF/CNPJ, registration indicator, person type) that the
            // download call uses.
            empresa = empresa.FillEntity(() => empresa.Id,
                                         () => empresa.PessoaJuridica.Pessoa.Id,
                                         () => empresa.PessoaJuridica.Pessoa.NomeRazao,
                                         () => empresa.PessoaJuridica.Pessoa.ApelidoFantasia,
                                         () => empresa.PessoaJuridica.Pessoa.RgIe,
                                         () => empresa.PessoaJuridica.Pessoa.CpfCnpj,
                                         () => empresa.PessoaJuridica.Pessoa.IndicadorIe,
                                         () => empresa.PessoaJuridica.Pessoa.TipoPessoa);

            var result = NotaFiscalFornecedorBusiness.DownloadNFe(empresa, txtChaveNFe.Text, Server.MapPath("~"));
            ProcessarNFeResult(result, importarArgs);
        }

        /// <summary>
        /// Takes the XML either from a request file named "nfeXml" or from the upload field, and
        /// imports it through the same ProcessarNFeResult path as a download. When both are
        /// present, the "nfeXml" file wins because it is tested first.
        /// </summary>
        private void ProcessarArquivoXml()
        {
            if (!fileUploadNFeXml.HasFile && !Page.Request.Files.AllKeys.Any(x => x == "nfeXml"))
            {
                // Raised when neither source has a file.
                throw new Exception("Insira uma chave para download da nota ou selecione um arquivo XML.");
            }

            String content;
            if (Page.Request.Files.AllKeys.Any(x => x == "nfeXml"))
            {
                var httpPostedFile = Page.Request.Files.Get("nfeXml");
                StreamReader streamReader = new StreamReader(httpPostedFile.InputStream);
                content = streamReader.ReadToEnd();
            }
            else if (this.fileUploadNFeXml.HasFile)
            {
                var postedFile = this.fileUploadNFeXml.PostedFile;
                StreamReader streamReader = new StreamReader(postedFile.InputStream);
                content = streamReader.ReadToEnd();
            }
            else
            {
                return;
            }

            // The text is parsed and reserialized through OuterXml, so malformed XML fails here,
            // before any import. The result is then wrapped in an NFeDistDFeDownloadResult, so
            // uploads and downloads reach the business layer as the same type.
            var result = Veltatec.Base.Utils.XmlUtils.LoadXml(content).OuterXml;
            var nfeDistDFeDownloadResult = new NFeDistDFeDownloadResult(result);
            var importarArgs = new NotaFiscalFornecedorImportarArgs();
            importarArgs.IsConsiderarQtdTributavelNFFornecedor = this.chkIsConsiderarQtdTributavelNFFornecedor.Checked;

            ProcessarNFeResult(nfeDistDFeDownloadResult, importarArgs);
        }

        /// <summary>
        /// Shared end of the download and upload paths. A null result can only come from
        /// DownloadNFe and is reported as a download failure.
        /// </summary>
        private void ProcessarNFeResult(NFeDistDFeDownloadResult result, NotaFiscalFornecedorImportarArgs importarArgs)
        {
            if (result == null)
            {
                throw new Exception("Falha ao realizar o download da NFe.");
            }

            var empresa = Page.GetEmpresaLogada();
            // The company is reloaded with the same fields as in ProcessarChaveDFe, because this
            // method is also reached from the upload path, which never loaded them.
            empresa = empresa.FillEntity(() => empresa.Id,
                                         () => empresa.PessoaJuridica.Pessoa.Id,
                                         () => empresa.PessoaJuridica.Pessoa.NomeRazao,
                                         () => empresa.PessoaJuridica.Pessoa.ApelidoFantasia,
                                         () => empresa.PessoaJuridica.Pessoa.RgIe,
                                         () => empresa.PessoaJuridica.Pessoa.CpfCnpj,
                                         () => empresa.PessoaJuridica.Pessoa.IndicadorIe,
                                         () => empresa.PessoaJuridica.Pessoa.TipoPessoa);

            var usuario = Page.GetUsuarioLogado();
            // The main import runs before the mirror import, and both take the same result. If
            // either throws, the method stops there: no success message appears and the
            // consultation record is not marked.
            NotaFiscalFornecedorBusiness.ImportarNotaFiscal(empresa, usuario, result, Server.MapPath("~"), importarArgs, IsSubstituirReferenciaFornecedorImportacao, IsDesconsiderarIcmsDesoneradoNoCalculoNFFornecedor);
            NotaFiscalFornecedorBusiness.ImportarNotaFiscalEspelho(empresa, usuario, result);

            ControlUtils.ShowMessageBox("Nota importada com sucesso.");
            // Closes the container that hosts this page after the success message is queued.
            ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            // Runs last, so the consultation record is marked imported only after both imports
            // have succeeded.
            FinalizarNotaFiscalFornecedorConsultaDestinatario(result);
        }

        /// <summary>
        /// Import path for XML sent from the browser. It follows ProcessarNFeResult but skips the
        /// null check and the FillEntity reload of the company. It also does not call
        /// FinalizarNotaFiscalFornecedorConsultaDestinatario, so no consultation record is marked
        /// from this path.
        /// </summary>
        private void ImportByWeb(string xmlContent)
        {
            // Same parse-and-reserialize step as in ProcessarArquivoXml, so invalid XML throws
            // before anything is imported.
            var result = Veltatec.Base.Utils.XmlUtils.LoadXml(xmlContent).OuterXml;
            var nfeDistDFeDownloadResult = new NFeDistDFeDownloadResult(result);

            var empresa = Page.GetEmpresaLogada();
            var usuario = Page.GetUsuarioLogado();
            var importarArgs = new NotaFiscalFornecedorImportarArgs();
            importarArgs.IsConsiderarQtdTributavelNFFornecedor = this.chkIsConsiderarQtdTributavelNFFornecedor.Checked;

            NotaFiscalFornecedorBusiness.ImportarNotaFiscal(empresa, usuario, nfeDistDFeDownloadResult, Server.MapPath("~"), importarArgs, IsSubstituirReferenciaFornecedorImportacao, IsDesconsiderarIcmsDesoneradoNoCalculoNFFornecedor);
            NotaFiscalFornecedorBusiness.ImportarNotaFiscalEspelho(empresa, usuario, nfeDistDFeDownloadResult);

            ControlUtils.ShowMessageBox("Nota importada com sucesso.");
            ControlUtils.Call(ControlUtils.GetDestroyParentControl());
        }

        /// <summary>
        /// Acts only when the page was opened with a "Chave" query value. It looks up the
        /// consultation record by that key, loading only the Chave column. If a record is found, it
        /// sets IsImportada and stores the result's NFeProcXml, saving just those two columns. When
        /// no record matches, it does nothing.
        /// </summary>
        private void FinalizarNotaFiscalFornecedorConsultaDestinatario(NFeDistDFeDownloadResult result)
        {
            // The key used here comes from the URL, not from txtChaveNFe, so a key edited by hand
            // before import still marks the record the page was opened for.
            if (!StringUtils.IsEmpty(chaveNotaFiscal))
            {
                var notaFiscalFornecedorConsultaDestinatario = new NotaFiscalFornecedorConsultaDestinatarioVO();
                notaFiscalFornecedorConsultaDestinatario = notaFiscalFornecedorConsultaDestinatario.GetEntityByCriteria(
                    ExpressionList.New(() => notaFiscalFornecedorConsultaDestinatario.Chave),
                    DetachedCriteria.New(() => notaFiscalFornecedorConsultaDestinatario.Chave == chaveNotaFiscal));

                if (notaFiscalFornecedorConsultaDestinatario != null)
                {
                    notaFiscalFornecedorConsultaDestinatario.IsImportada = true;
                    notaFiscalFornecedorConsultaDestinatario.Xml = result.NFeProcXml;

                    EntityUtils.SaveSingleOperation(notaFiscalFornecedorConsultaDestinatario,
                        () => notaFiscalFornecedorConsultaDestinatario.IsImportada,
                        () => notaFiscalFornecedorConsultaDestinatario.Xml);
                }
            }
        }
        #endregion
    }
}
