/*
 * Builds a zip of the logged-in company's invoice XML files for a date range, optionally filtered
 * by model and CFOP, then either streams it as a download or opens an email form to send it.
 * Page_Load wires the two search fields, builds the email control and makes the generate button a
 * yes/no confirm. The confirm calls btnGerar_Click with isUpload true exactly when the email box
 * is unchecked. btnGerar_Click writes the XML files to disk through the two helper methods, packs
 * them into folders by status and model, and saves the zip in a per-company folder. It also stores
 * the zip's path in hiddenLastFileName, and ucEmailOperacao_AdicionarAnexo later attaches the file
 * named there, so a package must be generated before an email can carry it.
 */
namespace PelnoDex.Web.Operacoes.NotaFiscal.Propria
{
    using Veltatec.Base.Utils;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Utils;
    using Ext.Net;
    using PelnoDex.Business.Operacoes.NotaFiscal;
    using PelnoDex.Business.Utils;
    using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
    using PelnoDex.Domain.Entities.Cadastro.Tabelas;
    using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
    using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
    using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
    using PelnoDex.Web.Gui.Controls.Operacao.Email;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Entity.Extensions;
    using PelnoDex.Web.UI.Entity.Utils;
    using PelnoDex.Web.UI.Utils;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public partial class FrmNotaFiscalPropriaDownloadXml : WPGenerica
    {


        protected Ext.Net.BorderLayout layoutPrincipal1;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel panelPrincipal;
        protected Ext.Net.Toolbar Toobar1;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnGerar;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLastFileName;
        protected PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataInicial;
        protected PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataFinal;
        protected Ext.Net.CompositeField CompositeField2;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtModelo;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtModeloDescricao;
        protected Ext.Net.CompositeField CompositeField1;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCfop;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCfopDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox checkBoxDataAutorizacao;
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox checkBoxNotaFiscalFornecedor;
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox checkBoxEnviarPorEmail;
        /// <summary>
        /// This control is created in code on every request, not in markup, so its ID and callbacks
        /// are set again in each Page_Load.
        /// </summary>
        protected PelnoDex.Web.Gui.Controls.Operacao.Email.UcEmailOperacao UcEmailOperacao { get; private set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            NotaFiscalModeloVO modeloVO = new NotaFiscalModeloVO();
            this.txtModelo.SetDataColumn(() => modeloVO);
            this.txtModelo.DefaultTextControl = this.txtModeloDescricao;
            this.txtModelo.ConsultaUrl = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalModelo.aspx";
            // Clicking the trigger and pressing a special key both go to the shared search
            // handlers, which open ConsultaUrl and fill DefaultTextControl.
            this.txtModelo.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtModelo.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            EfdCfopVO cfop = new EfdCfopVO();
            this.txtCfop.SetDataColumn(() => cfop);
            this.txtCfop.DefaultTextControl = this.txtCfopDescricao;
            this.txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            this.txtCfop.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event);
            this.txtCfop.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            // The control is rebuilt on postbacks too, with a fixed ID, so its state and events
            // line up across requests.
            this.UcEmailOperacao = new PelnoDex.Web.Gui.Controls.Operacao.Email.UcEmailOperacao(false);
            this.UcEmailOperacao.ID = "ucMailOperacaoBoleto";
            this.UcEmailOperacao.AdicionarAnexo = this.ucEmailOperacao_AdicionarAnexo;
            this.UcEmailOperacao.EmailFinalizado = this.ucEmailOperacao_EmailFinalizado;
            this.panelPrincipal.Controls.Add(this.UcEmailOperacao);

            // The confirm calls the direct method by the namespace given on btnGerar_Click, so the
            // two names must match. The screen is blocked only when emailing. The last argument
            // builds the parameters object on the client at click time, with isUpload set to the
            // negation of the email box.
            this.btnGerar.Listeners.Click.Handler = MessageUtils.ConfirmYesNullActionOnNoConfigure(
                "Atenção",
                "Deseja realmente gerar o pacote de notas fiscais?",
                "PelnoDex.Web.Operacoes.NotaFiscal.Propria.btnGerar_Click",
                null,
                MessageBox.Icon.WARNING,
                "if (" + this.checkBoxEnviarPorEmail.ClientID + ".checked) { blockScreen(); }",
                "((_ => { return { isUpload: !" + this.checkBoxEnviarPorEmail.ClientID + ".checked }; })()), ((_ => { return { isUpload: !" + this.checkBoxEnviarPorEmail.ClientID + ".checked }; })())");

            // The close handler is appended on first load only; appending it on every load would
            // run the destroy code more than once.
            if (!IsPostBack) this.btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
        }

        private void ucEmailOperacao_EmailFinalizado()
        {
            // Once the email has been sent, the email form is hidden.
            this.UcEmailOperacao.Hide();
        }

        private void ucEmailOperacao_AdicionarAnexo(System.Net.Mail.MailMessage mailMessage)
        {
            var empresaLogada = this.GetEmpresaLogada();
            // This is the same per-company folder that btnGerar_Click saves into. GetFullPath
            // normalises the folder so the prefix check below compares like with like.
            string zipRelativeFolder = Path.GetFullPath(Server.MapPath($"~/NFeXML/Compactados/Empresa-{empresaLogada.Id:0}/"));
            // Only the file-name part of the stored value is kept. The full path stored by
            // btnGerar_Click is cut down to its name and rooted again in this company's folder.
            var zipFileName = Path.GetFileName(FormaterUtils.FormatString(hiddenLastFileName.StatelessValue));
            var zipFilePath = Path.GetFullPath(Path.Combine(zipRelativeFolder, zipFileName));
            // The resolved path must stay inside the folder and must name more than the folder
            // itself. An empty name resolves to the folder path, whose length is equal, and is
            // rejected; ".." resolves to the parent folder and fails StartsWith.
            if (!zipFilePath.StartsWith(zipRelativeFolder, StringComparison.OrdinalIgnoreCase) || zipFilePath.Length == zipRelativeFolder.Length)
                throw new Exception("Arquivo compactado inválido.");
            EmailUtils.AddAttachment(mailMessage, zipFilePath, "application/zip");
        }

        /// <summary>
        /// Namespace must stay equal to the string used in the confirm handler built in Page_Load.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.NotaFiscal.Propria")]
        public void btnGerar_Click(bool result, object parameters)
        {
            try
            {
                // Releases the screen that the client blocked before calling when the email box
                // was checked.
                ControlUtils.Call(ExtHelper.UnblockScreen());

                // parameters is the client-built object, read dynamically; isUpload true means
                // stream the file, false means open the email form.
                var isUpload = (bool)((dynamic)parameters).isUpload;

                // Validation failures are thrown and end up in the message box shown by the catch
                // below; equal start and end dates are allowed.
                if (this.txtDataInicial.DontHasDateTime()) throw new Exception("Informe a data inicial.");
                if (this.txtDataFinal.DontHasDateTime()) throw new Exception("Informe a data final.");
                DateTime dataInicial = this.txtDataInicial.GetDateTime().ToDateTime();
                DateTime dataFinal = this.txtDataFinal.GetDateTime().ToDateTime();

                if (dataInicial > dataFinal) throw new Exception("A data final está menor do que a data inicial.");

                EfdCfopVO cfop = new EfdCfopVO();
                // Only the CFOP's Id is loaded. The helpers add the CFOP and model filters only
                // when these values are non-null.
                cfop = this.txtCfop.GetEntity<EfdCfopVO>(ExpressionList.New(() => cfop.Id));

                var modelo = this.txtModelo.GetEntityOnlyWithKeys<NotaFiscalModeloVO>();
                var empresaLogada = this.GetEmpresaLogada();
                // Writing the files to disk is a side effect of this call, so the files exist
                // before the zip reads them.
                var listGravarDiscoNFesPropria = this.GetGravarDiscoXmlResultFromNotaFiscalPropria(empresaLogada, modelo, cfop);

                var listGravarDiscoNFesFornecedor = new List<GravarDiscoXMLResult>();
                // Unless the box is checked, the supplier list stays empty and the supplier loop
                // below adds nothing.
                if (this.checkBoxNotaFiscalFornecedor.Checked)
                    listGravarDiscoNFesFornecedor = this.GetGravarDiscoXmlResultFromNotaFiscalFornecedor(empresaLogada, modelo, cfop);

                // The Id is formatted with "0", so a company Id of 7 gives the folder "Empresa-7"
                // with no decimals. The folder is created on first use.
                string zipRelativeFolder = Server.MapPath($"~/NFeXML/Compactados/Empresa-{empresaLogada.Id:0}/");
                if (!Directory.Exists(zipRelativeFolder))
                {
                    Directory.CreateDirectory(zipRelativeFolder);
                }

                string dataInicialFile = dataInicial.ToString("dd-MM-yyyy");
                string dataFinalFile = dataFinal.ToString("dd-MM-yyyy");
                string modeloFilter = "";
                if (modelo != null) modeloFilter = "_" + this.txtModelo.Text;
                // The doubled braces survive interpolation as {0}, {1} and {2} for string.Format.
                // For company 7 with model text "M1", the name is
                // NF_Empresa-7_M1_<start>_<end>.zip, with both dates in dd-MM-yyyy; with no model,
                // the "_M1" part is absent.
                string zipFilename = string.Format($"NF_Empresa-{empresaLogada.Id:0}{{0}}_{{1}}_{{2}}.zip", modeloFilter, dataInicialFile, dataFinalFile);

                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    // Own-invoice files are sorted into /Proprias/<status>/<model> by matching
                    // their relative folder against "Autorizadas", "Denegadas", "Canceladas" and
                    // "Inutilizadas". A file whose folder contains none of these is left out of
                    // the zip.
                    listGravarDiscoNFesPropria
                        .Where(x => x.RelativeFolder.Contains("Autorizadas"))
                        .ForEach(x =>
                        {
                            // Wrapping the error puts the failing file's path in the message. The
                            // first failure leaves the using block, so no zip is saved.
                            try { zip.AddFile(x.FilePath, $"/Proprias/Autorizadas/{x.Modelo}"); }
                            catch (Exception exx) { throw new Exception($"Falha ao compactar XML '{x.FilePath}\n\n{exx.Message}'", exx); }
                        });
                    listGravarDiscoNFesPropria
                        .Where(x => x.RelativeFolder.Contains("Denegadas"))
                        .ForEach(x =>
                        {
                            try { zip.AddFile(x.FilePath, $"/Proprias/Denegadas/{x.Modelo}"); }
                            catch (Exception exx) { throw new Exception($"Falha ao compactar XML '{x.FilePath}\n\n{exx.Message}'", exx); }
                        });
                    listGravarDiscoNFesPropria
                        .Where(x => x.RelativeFolder.Contains("Canceladas"))
                        .ForEach(x =>
                        {
                            try { zip.AddFile(x.FilePath, $"/Proprias/Canceladas/{x.Modelo}"); }
                            catch (Exception exx) { throw new Exception($"Falha ao compactar XML '{x.FilePath}\n\n{exx.Message}'", exx); }
                        });
                    listGravarDiscoNFesPropria
                        .Where(x => x.RelativeFolder.Contains("Inutilizadas"))
                        .ForEach(x =>
                        {
                            try { zip.AddFile(x.FilePath, $"/Proprias/Inutilizadas/{x.Modelo}"); }
                            catch (Exception exx) { throw new Exception($"Falha ao compactar XML '{x.FilePath}\n\n{exx.Message}'", exx); }
                        });

                    // Supplier files all go under /Fornecedor/<model>, whatever their status.
                    listGravarDiscoNFesFornecedor
                        .ForEach(x =>
                        {
                            try { zip.AddFile(x.FilePath, $"/Fornecedor/{x.Modelo}"); }
                            catch (Exception exx) { throw new Exception($"Falha ao compactar XML '{x.FilePath}\n\n{exx.Message}'", exx); }
                        });

                    // The zip is saved to disk before either branch, so the email path can attach
                    // the saved file later.
                    zip.Save(zipRelativeFolder + zipFilename);
                }

                string zipFilePath = zipRelativeFolder + zipFilename;
                // The stored full path is what ucEmailOperacao_AdicionarAnexo reads when the email
                // is sent.
                this.hiddenLastFileName.StatelessValue = zipFilePath;

                if (isUpload)
                {
                    // The response is cleared and the saved file is streamed as an attachment
                    // named zipFilename, then the method returns.
                    Response.Clear();
                    Response.AddHeader("content-disposition", string.Format("attachment; filename={0}", zipFilename));
                    Response.TransmitFile(zipFilePath); //now for the transmission 
                    Response.ContentType = "application/zip";

                    return;
                }
                else
                {
                    // The company is refilled with its Id and name because the email subject below
                    // needs the name.
                    empresaLogada = EntityUtils.FillEntity(empresaLogada, ExpressionList.New(() => empresaLogada.Id
                                                                                                 , () => empresaLogada.PessoaJuridica.Pessoa.NomeRazao));

                    // For example: "PACOTE DE NF-XML - <company name> - <start> - <end>", with the
                    // same dd-MM-yyyy dates as the file name.
                    var titulo = $"PACOTE DE NF-XML - {empresaLogada.PessoaJuridica.Pessoa.NomeRazao} - {dataInicialFile} - {dataFinalFile}";
                    // Only From, To and Subject are copied from this message into the form
                    // arguments.
                    var mailMessage = EmailUtils.CreateEmailDestinatario(empresaLogada, null, titulo, possuiEmail: false);
                    var emailOperacaoArgs = new PelnoDex.Web.Gui.Controls.Operacao.Email.EmailOperacaoArgs
                    {
                        From = mailMessage.From.ToString(),
                        To = mailMessage.To,
                        Subject = mailMessage.Subject,
                        Funcao = this.MenuId.ToInteger()
                    };

                    // The zip is not attached here; the control asks for it through AdicionarAnexo
                    // when the user sends the email.
                    this.UcEmailOperacao.Show(emailOperacaoArgs, false);
                }
            }
            catch (Exception ex)
            {
                // Every failure, validation included, is shown as a message box and nothing
                // propagates.
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Writes to disk the XML of the company's own invoices of the period (by emission date, or
        /// by authorisation date when that box is checked), of the model and CFOP when given, and
        /// returns where each file went.
        /// </summary>
        private List<GravarDiscoXMLResult> GetGravarDiscoXmlResultFromNotaFiscalPropria(EmpresaVO empresa, NotaFiscalModeloVO modelo, EfdCfopVO cfop)
        {
            NotaFiscalPropriaVO nota = new NotaFiscalPropriaVO();
            double? empresaId = empresa.Id;
            // The end is the day after the final date and is used with "<", so the whole final day
            // is included. If both dates are the same day D, the range is D 00:00 up to, but not
            // including, D+1 00:00. The dates are read again from the fields; btnGerar_Click has
            // already checked them.
            DateTime inicio = this.txtDataInicial.GetDateTime().ToDateTime().Date, fim = this.txtDataFinal.GetDateTime().ToDateTime().Date.AddDays(1);

            // The checkbox chooses whether the range applies to the authorisation date or to the
            // emission date.
            DetachedCriteria criteria = this.checkBoxDataAutorizacao.Checked
                ? DetachedCriteria.New(() => nota.Empresa.Id == empresaId, () => nota.DataAutorizacao >= inicio, () => nota.DataAutorizacao < fim)
                : DetachedCriteria.New(() => nota.Empresa.Id == empresaId, () => nota.DataEmissao >= inicio, () => nota.DataEmissao < fim);
            if (modelo != null)
                criteria.Add(() => nota.Modelo.Id == modelo.Id);
            if (cfop != null)
                criteria.Add(() => nota.Cfop.Id == cfop.Id);

            // Only the listed columns are loaded, including the process, cancellation and disuse
            // XML that the disk write works from.
            var notas = EntityUtils.GetAll(nota, ExpressionList.New(
                () => nota.Numero, () => nota.Serie, () => nota.Modelo.Id, () => nota.Empresa.Id, () => nota.Chave, () => nota.Estado,
                () => nota.DataEmissao, () => nota.XmlProcesso, () => nota.XmlCancelamento, () => nota.XmlInutilizacao), criteria);

            // GravarDiscoPacoteMensalXml writes the files under the site root and returns, for
            // each one, the path and relative folder that the zip step filters on.
            return NotaFiscalPropriaBusiness.GravarDiscoPacoteMensalXml(Server.MapPath("~"), notas);
        }

        /// <summary>
        /// Writes to disk the imported XML of the company's supplier invoices issued in the period,
        /// of the model and CFOP when given, and returns where each file went.
        /// </summary>
        private List<GravarDiscoXMLResult> GetGravarDiscoXmlResultFromNotaFiscalFornecedor(EmpresaVO empresa, NotaFiscalModeloVO modelo, EfdCfopVO cfop)
        {
            NotaFiscalFornecedorVO nota = new NotaFiscalFornecedorVO();
            double? empresaId = empresa.Id;
            DateTime inicio = this.txtDataInicial.GetDateTime().ToDateTime().Date, fim = this.txtDataFinal.GetDateTime().ToDateTime().Date.AddDays(1);

            // Supplier invoices are always filtered by emission date, even when the
            // authorisation-date box is checked. Those without process XML are skipped.
            DetachedCriteria criteria = DetachedCriteria.New(() => nota.Empresa.Id == empresaId, () => nota.DataEmissao >= inicio, () => nota.DataEmissao < fim, () => nota.XmlProcesso != null);
            if (modelo != null)
                criteria.Add(() => nota.Modelo.Id == modelo.Id);
            if (cfop != null)
                criteria.Add(() => nota.Cfop.Id == cfop.Id);

            var notas = EntityUtils.GetAll(nota, ExpressionList.New(
                () => nota.Numero, () => nota.Serie, () => nota.Modelo.Id, () => nota.Empresa.Id, () => nota.Pessoa.Id, () => nota.Chave, () => nota.XmlProcesso), criteria);

            string serverPath = Server.MapPath("~");
            var list = new List<GravarDiscoXMLResult>();
            foreach (var notaFiscalFornecedor in notas)
            {
                // The path recorded next is built here, not returned by GravarDiscoXML. The zip
                // step reads from that path, so it has to match where the write puts the file.
                NotaFiscalFornecedorBusiness.GravarDiscoXML(serverPath, notaFiscalFornecedor, false);
                // The recorded path is the site root, then PATH_NFE_FORNECEDOR_XML, a backslash,
                // the invoice key and ".xml", and the company Id is converted to an integer.
                list.Add(new GravarDiscoXMLResult(ConvertibleUtils.ToInteger(notaFiscalFornecedor.Empresa.Id), notaFiscalFornecedor.Modelo.Id,
                    serverPath + NotaFiscalFornecedorBusiness.PATH_NFE_FORNECEDOR_XML + @"\" + notaFiscalFornecedor.Chave + ".xml", NotaFiscalFornecedorBusiness.PATH_NFE_FORNECEDOR_XML));
            }
            return list;
        }

        public WMGenericDefault Master { get { return ((WMGenericDefault)Page.Master); } }
    }
}
