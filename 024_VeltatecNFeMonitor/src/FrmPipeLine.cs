/*
 * Runs one step of Brazilian electronic invoice (NF-e) work in a small borderless progress window,
 * then ends the whole process with Environment.Exit. It has two entry points. GerarNFeContigencia
 * reads "key=value" connection and invoice settings, builds a contingency XML for an invoice
 * already stored in the database, tries to print it, and writes the outcome to the console.
 * GerarNFe turns a sale into an invoice, reports through message boxes, and can loop to issue
 * more. Both entry points start a BackgroundWorker before the modal dialog opens. The completion
 * handler sets isOK, which FrmPipeLine_FormClosing reads to tell a finished run from a user abort.
 */
using Veltatec.Base.Utils;
using Veltatec.Common;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Monitor.Config;
using Veltatec.NFe.Monitor.Gui.Forms;
using Veltatec.NFe.Monitor.Helpers;
using Veltatec.NFe.Monitor.Panels;
using Veltatec.NFe.Monitor.Utils;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using Veltatec.Win.UI.Gui.UserControls.Bars;
using Veltatec.Win.UI.Utils;
using Safe.Business.Operacoes.NotaFiscalPropria;
using Safe.Domain.Entities.Operacao.NFe;
using Safe.Domain.Entities.Operacao.Venda;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using Safe.Domain.Contracts;
using Safe.Domain.Entities.Cadastro.Empresa;

namespace Veltatec.NFe.Monitor
{
    /// <summary>
    /// Used only through its two static entry points, each of which creates, shows and disposes its
    /// own instance.
    /// </summary>
    public class FrmPipeLine : FrmGenerico
    {
        /// <summary>
        /// Carries the parsed contingency settings into the DoWork handler as e.Argument; the
        /// struct is boxed there and unboxed by a cast.
        /// </summary>
        private struct GeraNFeContingenciaArgs
        {
            public string Modelo { get; set; }
            public string Serie { get; set; }
            public string Numero { get; set; }
            public string ServerName { get; set; }
            public string DatabaseName { get; set; }
        }
        /// <summary>
        /// Carries the validated GerarNFe inputs to the worker and back through e.Result, so the
        /// completion handler can reuse the connection, model and series for the next invoice.
        /// </summary>
        private struct GeraNFeArgs
        {
            public string ServerName { get; set; }
            public string DatabaseName { get; set; }
            public double VendaId { get; set; }
            public string Modelo { get; set; }
            public string Serie { get; set; }
            public string Numero { get; set; }
        }

        /// <summary>
        /// Created in InitComponents rather than by the designer; its ShowStatus and HideStatus
        /// calls are the only progress feedback.
        /// </summary>
        private UcNFCe pnlNFe;
        /// <summary>
        /// Starts false and is set true by either completion handler, after which it stays true for
        /// the rest of the form's life. FrmPipeLine_FormClosing uses it to decide whether closing
        /// means the user aborted.
        /// </summary>
        private bool isOK;
        #region Designer Generated Code
        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private UcHeaderBar headerBar;
        private Panel pnlContent;

        /// <summary>
        /// Holds designer components; the UcNFCe panel is not registered here but belongs to
        /// pnlContent's control tree.
        /// </summary>
        private System.ComponentModel.IContainer? components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            pnlLayout = new TableLayoutPanel();
            headerBar = new UcHeaderBar();
            pnlContent = new Panel();
            pnlLayout.SuspendLayout();
            SuspendLayout();
            pnlLayout.ColumnCount = 1;
            pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlLayout.Controls.Add(headerBar, 0, 0);
            pnlLayout.Controls.Add(pnlContent, 0, 1);
            pnlLayout.Dock = DockStyle.Fill;
            pnlLayout.Location = new Point(1, 1);
            pnlLayout.Margin = new Padding(1);
            pnlLayout.Name = "pnlLayout";
            pnlLayout.RowCount = 2;
            pnlLayout.RowStyles.Add(new RowStyle());
            pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            pnlLayout.Size = new Size(555, 103);
            pnlLayout.TabIndex = 0;
            headerBar.BackColor = Color.Black;
            headerBar.CloseBox = true;
            headerBar.ColorTheme = Win.UI.Enums.ColorThemeEnum.Red;
            headerBar.Dock = DockStyle.Top;
            headerBar.Location = new Point(0, 0);
            headerBar.Margin = new Padding(0);
            headerBar.MaximizeBox = false;
            headerBar.MinimizeBox = false;
            headerBar.MoveParentForm = true;
            headerBar.Name = "headerBar";
            headerBar.Size = new Size(555, 39);
            headerBar.TabIndex = 0;
            headerBar.Tag = "1";
            headerBar.Title = "TITLE";
            pnlContent.Dock = DockStyle.Fill;
            pnlContent.Location = new Point(0, 39);
            pnlContent.Margin = new Padding(0);
            pnlContent.Name = "pnlContent";
            pnlContent.Padding = new Padding(0, 10, 0, 0);
            pnlContent.Size = new Size(555, 64);
            pnlContent.TabIndex = 1;
            AutoScaleDimensions = new SizeF(6F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(557, 105);
            Controls.Add(pnlLayout);
            FormBorderStyle = FormBorderStyle.None;
            Name = "FrmPipeLine";
            Text = "Veltatec NFe";
            FormClosing += FrmPipeLine_FormClosing;
            pnlLayout.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion
        /// <summary>
        /// InitComponents must run after InitializeComponent because it uses headerBar and
        /// pnlContent, which the designer code creates.
        /// </summary>
        public FrmPipeLine()
        {
            InitializeComponent();
            InitComponents();
        }

        private void InitComponents()
        {
            // Replaces the designer's placeholder title with the form Text, so the header shows
            // "Veltatec NFe".
            headerBar.Title = Text;
            pnlNFe = new UcNFCe(this, false) { Dock = DockStyle.Top };
            pnlContent.Controls.Add(pnlNFe);
        }

        #region GerarNFeContigencia
        /// <summary>
        /// Gera NF-e em Contigência
        /// </summary>
        /// <param name="databaseConfig">Parâmetros de Conexão do Banco de Dados</param>
        /// <param name="nfceConfig">Parâmetros da NF-e</param>
        public static void GerarNFeContigencia(IEnumerable<string> databaseConfig, IEnumerable<string> nfceConfig)
        {
            // The worker is queued before ShowDialog so that its completion arrives while the
            // modal message loop runs. The completion handler ends the process from inside that
            // loop.
            using (FrmPipeLine form = new FrmPipeLine())
            {
                form.GerarNFeContigenciaWorker(databaseConfig, nfceConfig);
                form.ShowDialog();
            }
        }
        /// <summary>
        /// This overload does the parsing; the DoWork overload below shares the name, and the
        /// compiler picks that one for bw.DoWork from the delegate signature.
        /// </summary>
        private void GerarNFeContigenciaWorker(
            IEnumerable<string> databaseConfig, 
            IEnumerable<string> nfceConfig)
        {
            try
            {
                // Database argument
                string serverName, databaseName;
                try
                {
                    // Each entry is split on '=' and the first two pieces become key and value.
                    // "Server=SRV01" gives ("Server","SRV01"); "Server" with no '=' throws
                    // IndexOutOfRangeException; "A=b=c" keeps only "b". A repeated key makes
                    // ToDictionary throw. Those errors are wrapped by the generic catch below.
                    var databaseArgs = databaseConfig
                        .Where(itemArr => !itemArr.IsEmpty())
                        .Select(itemArr => itemArr.Split('='))
                        .ToDictionary(item => item[0], item => item[1]);
                    // Keys are matched case-sensitively with the default comparer, so
                    // "server=SRV01" fails here with "Parâmetro 'Server' não configurado."
                    if (!databaseArgs.ContainsKey("Server"))
                    {
                        throw new InvalidOperationException($"Parâmetro 'Server' não configurado.");
                    }
                    if (!databaseArgs.ContainsKey("Database"))
                    {
                        throw new InvalidOperationException($"Parâmetro 'Database' não configurado.");
                    }
                    serverName = databaseArgs["Server"];
                    databaseName = databaseArgs["Database"];
                }
                catch (InvalidOperationException)
                {
                    // Missing-key errors are rethrown as they are, so they keep their own message
                    // instead of being wrapped in the generic "Falha ao carregar" text.
                    throw;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Falha ao carregar parâmetros do banco de dados:{NewLine()}{ex.Message}");
                }
                // NF-e Argument
                GeraNFeContingenciaArgs arg;
                try
                {
                    var nfceArgs = nfceConfig
                        .Where(itemArr => !itemArr.IsEmpty())
                        .Select(itemArr => itemArr.Split('='))
                        .ToDictionary(item => item[0], item => item[1]);
                    if (!nfceArgs.ContainsKey("Serie"))
                    {
                        throw new InvalidOperationException($"Parâmetro 'Serie' não configurado.");
                    }
                    if (!nfceArgs.ContainsKey("Numero"))
                    {
                        throw new InvalidOperationException($"Parâmetro 'Numero' não configurado.");
                    }
                    // The model is fixed to "65"; only series and number come from the settings.
                    string modelo = "65";
                    string serie = nfceArgs["Serie"];
                    string numero = nfceArgs["Numero"];
                    arg = new GeraNFeContingenciaArgs
                    {
                        Modelo = modelo,
                        Serie = serie,
                        Numero = numero,
                        ServerName = serverName,
                        DatabaseName = databaseName
                    };
                }
                catch (InvalidOperationException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Falha ao carregar parâmetros da NF-e modelo 65:{NewLine()}{ex.Message}");
                }
                // Every parse failure above reaches the outer catch instead, so the worker starts
                // only when all four values were found.
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += GerarNFeContigenciaWorker;
                bw.RunWorkerCompleted += GerarNFeContigenciaAsyncCompleted;
                bw.RunWorkerAsync(arg);
            }
            catch (Exception ex)
            {
                // On a setup failure the message goes to the console without a trailing newline,
                // and the process ends with exit code 0 before the dialog ever appears.
                Console.Write(ex.Message);
                Environment.Exit(0);
            }
        }
        /// <summary>
        /// Runs on the worker thread and never lets an exception escape; e.Result is either the
        /// message string from GerarNFeEmContingencia or the exception caught here.
        /// </summary>
        private void GerarNFeContigenciaWorker(object? sender, DoWorkEventArgs e)
        {
            try
            {
                GeraNFeContingenciaArgs args = (GeraNFeContingenciaArgs)e.Argument!;
                // Conecta no banco da empresa
                string serverName = args.ServerName;
                string databaseName = args.DatabaseName;
                pnlNFe.ShowStatus($"Conectando em {serverName} - {databaseName}...");
                // The database connection must be configured before GerarNFeEmContingencia opens
                // its entity manager.
                DatabaseHelper.ConfigureDatabase(serverName, databaseName);
                // Gera NF-e em contigência
                pnlNFe.ShowStatus($"Gerando NF-e modelo {args.Modelo} série {args.Serie} número {args.Numero}...");
                // GerarNFeEmContingencia turns its own failures into text, so an exception reaches
                // e.Result only from the connection step or the cast above.
                e.Result = GerarNFeEmContingencia(databaseName, args.Modelo, args.Serie, args.Numero);
            }
            catch (Exception ex)
            {
                e.Result = ex;
            }
        }
        /// <summary>
        /// Runs once the worker finishes and ends the process with exit code 0 through the finally
        /// block, whether the result was success text, an exception or null.
        /// </summary>
        private void GerarNFeContigenciaAsyncCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Set first so that the form closing during shutdown is not reported as a user
                // abort.
                isOK = true;
                // Obtém o resultado do processamento
                Exception? exResult = e.Result as Exception;
                if (exResult is not null)
                {
                    EscreverFalha(exResult);
                    return;
                }
                string? msgResult = e.Result as string;
                // A null result, for example from a worker that produced neither string nor
                // exception, prints the generic failure text instead.
                Console.Write(msgResult ?? "Falha ao emitir NF-e.");
            }
            catch (Exception ex)
            {
                EscreverFalha(ex);
            }
            finally
            {
                Environment.Exit(0);
            }
        }
        /// <summary>
        /// Returns a report text, never throws: every failure inside the entity manager scope is
        /// appended as a line to the same builder. Success gives "...gerada com sucesso." plus
        /// either the printer line or the print failure.
        /// </summary>
        private string GerarNFeEmContingencia(string databaseName, string modelo, string serie, string numero)
        {
            StringBuilder sb = new StringBuilder();
            // One entity manager serves the lookup, the XML generation, the print and the
            // transaction, and it is disposed when the method returns.
            using (var sm = EntityManagerHelper.CreateEntityManager(
                type: typeof(SafeEntity)))
            {
                try
                {
                    // Company preferences are matched to the database name ignoring case by
                    // upper-casing both sides, so "empresa01" finds an entry stored as
                    // "EMPRESA01".
                    Config.Empresa preferencias = ConfigJson.GetInstance().Empresas
                        .FirstOrDefault(e => e.BancoDados.ToUpper() == databaseName.ToUpper());
                    if (preferencias is null)
                    {
                        throw new InvalidOperationException($"Preferências para o banco de dados '{databaseName}' não foi encontrada.");
                    }
                    // Obtém a NF-e do Gestor
                    var nfeSafe = new SafeNotaFiscalPropriaVO();
                    // Series and number are converted to numbers for the query. "001" and "1"
                    // therefore find the same record, while the messages below echo the text as
                    // given.
                    nfeSafe = EntityUtils.GetEntityByCriteria<SafeNotaFiscalPropriaVO>(sm, nfeSafe, DetachedCriteria.New(
                        () => nfeSafe.Modelo == modelo,
                        () => nfeSafe.Serie == serie.ToDouble(),
                        () => nfeSafe.NumeroNF == numero.ToDouble()));
                    if (nfeSafe is null)
                    {
                        throw new InvalidOperationException($"NF-e modelo {modelo} " +
                            $"série {serie} " +
                            $"número {numero} " +
                            $"não encontrada no Sistema Gestor.");
                    }
                    // Valida situação da NF-e
                    if (nfeSafe.NFeXml is not null)
                    {
                        // Before any XML is built, the record is checked in order: no XML, no
                        // signed XML, not disabled, not cancelled, not denied, not authorized. The
                        // first check that fails decides the message.
                        throw new InvalidOperationException($"NF-e modelo {modelo} " +
                            $"série {serie} " +
                            $"número {numero} " +
                            $"não pode conter XML.");
                    }
                    if (nfeSafe.NFeXmlAssinado is not null)
                    {
                        throw new InvalidOperationException($"NF-e modelo {modelo} " +
                            $"série {serie} " +
                            $"número {numero} " +
                            $"não pode conter XML assinado.");
                    }
                    if (nfeSafe.Estado == (int)NFeEstado.Inutilizada ||
                        !string.IsNullOrEmpty(nfeSafe.NFeProtocoloInutilizacao) ||
                        nfeSafe.NFeInutilizada)
                    {
                        throw new InvalidOperationException($"NF-e modelo {modelo} " +
                            $"série {serie} " +
                            $"número {numero} " +
                            $"está inutilizada.");
                    }
                    if (nfeSafe.Estado == (int)NFeEstado.Cancelada ||
                        !string.IsNullOrEmpty(nfeSafe!.NFeProtocoloCancelamento) ||
                        nfeSafe.NFeCancelada)
                    {
                        throw new InvalidOperationException($"NF-e modelo {modelo} " +
                            $"série {serie} " +
                            $"número {numero} " +
                            $"está cancelada.");
                    }
                    // A record that has a protocol and NFeDenegada set is reported as denied here
                    // and so never reaches the authorized check below.
                    if (nfeSafe.Estado == (int)NFeEstado.Denegada ||
                        (!string.IsNullOrEmpty(nfeSafe.NFeProtocolo) && nfeSafe!.NFeDenegada))
                    {
                        throw new InvalidOperationException($"NF-e modelo {modelo} " +
                            $"série {serie} " +
                            $"número {numero} " +
                            $"está denegada.");
                    }
                    // A protocol without the denied flag counts as authorized even if Estado says
                    // otherwise.
                    if (nfeSafe.Estado == (int)NFeEstado.Autorizada ||
                        (!string.IsNullOrEmpty(nfeSafe.NFeProtocolo) && !nfeSafe!.NFeDenegada))
                    {
                        throw new InvalidOperationException($"NF-e modelo {modelo} " +
                            $"série {serie} " +
                            $"número {numero} " +
                            $"está autorizada.");
                    }
                    // Prepara o integrador
                    EmpresaSafeVO empresaEmitente = SafeIntegratorUtils.GetEmitente(sm);
                    // Release package, environment and contingency certificate all come from the
                    // issuing company record, so they must agree with the company read from this
                    // database.
                    var pacote = SafeIntegratorUtils.GetPacoteLiberacao(empresaEmitente);
                    var ambiente = SafeIntegratorUtils.GetAmbiente(empresaEmitente);
                    var certificado = SafeIntegratorUtils.GetCertificadoContingencia(empresaEmitente);
                    var uf = empresaEmitente.UF;
                    // Padded series and number are used only in the messages from here on; the
                    // database query above has already run with the raw values.
                    serie = serie.PadLeftZero(3);
                    numero = numero.FormatInteger().PadLeftZero(9);
                    try
                    {
                        // The contingency flag, the generated XML and any print-state fields are
                        // saved under one transaction, so a failure anywhere below rolls all of
                        // them back together.
                        sm.BeginTransaction();
                        // Gera o XML e assina em contigência
                        nfeSafe.NFeContingencia = true;
                        try
                        {
                            // A service is built from package, environment and state, with logging
                            // chosen by the company preference, and passed to the XML generation
                            // with the contingency certificate.
                            ISefazServico? service = IntegratorUtils.GetService(pacote, ambiente, uf, preferencias.GravarNFeLog);
                            SafeIntegratorUtils.GerarXmlNFe(sm, nfeSafe, empresaEmitente, service, certificado, false,
                                preferencias.RequerResponsavelTecnico);
                        }
                        catch (Exception ex)
                        {
                            // Wrapping keeps the invoice identity in the message; the rethrow
                            // below then rolls back, and the method's outer catch turns it into
                            // report text.
                            throw new InvalidOperationException($"Falha ao gerar XML da NF-e modelo {modelo} " +
                                $"série {serie} " +
                                $"número {numero}." +
                                $"{NewLine(2)}{ex.Message}");
                        }
                        // The success line is written before printing and commit. If the commit
                        // later throws, the report still holds this line followed by the error
                        // message.
                        sb.AppendFormat("NF-e modelo {0} série {1} número {2} gerada com sucesso.{3}", modelo, serie, numero, NewLine());
                        string printerName = string.Empty;
                        // Imprime DANFCe
                        bool printed;
                        try
                        {
                            // When the call returns false without throwing, nothing is appended
                            // and the print-later fields are not touched.
                            printed = SafeIntegratorUtils.ImprimirDanfeNFe(sm, nfeSafe, true, preferencias, out printerName);
                        }
                        catch (Exception ex)
                        {
                            // A print failure does not undo the invoice. The record is marked to
                            // be printed later with state Gerado (XML file made), only these three
                            // fields are saved, and the transaction is still committed.
                            printed = false;
                            nfeSafe.ImprimirDanfe = true;
                            nfeSafe.Estado = (int)NFeEstado.Gerado;
                            sm.Save(nfeSafe, () => nfeSafe.Estado, () => nfeSafe.NFeContingencia, () => nfeSafe.ImprimirDanfe);
                            sb.AppendFormat("{4}Falha ao imprimir DANFE NF-e modelo {0} " +
                                "série {1} " +
                                "número {2}:" +
                                "{4}{3}", modelo, serie, numero, ex.Message, NewLine());
                        }
                        // The printer name is reported only for a print that was sent, without a
                        // trailing newline.
                        if (printed)
                        {
                            sb.AppendFormat("Impressão enviada para: {0}", printerName);
                        }
                        // Commits both the clean print path and the print failure path; only
                        // exceptions thrown before this point, or by the commit itself, cause a
                        // rollback.
                        sm.CommitTransaction();
                    }
                    catch
                    {
                        // Rolls back, then rethrows so the method's outer catch records the
                        // message.
                        sm.RollbackTransaction();
                        throw;
                    }
                    finally
                    {
                        // Runs after commit or rollback alike, whenever a contingency certificate
                        // was obtained.
                        if (certificado is not null)
                        {
                            certificado.Reset();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // This also catches the validation errors raised before the transaction began.
                    sb.AppendLine(ex.Message);
                }
            }
            // The text is built in order of events, so a failed run can contain only the error
            // line.
            return sb.ToString();
        }
        #endregion

        #region GerarNFe
        /// <summary>
        /// Arguments are optional at this level; GerarNFeWork validates them and ends the process
        /// with exit code -1 when one is missing.
        /// </summary>
        public static void GerarNFe(
            string? serverName, string? databaseNane,
            double? vendaId, string? modelo, string? serie, string? numero)
        {
            using (FrmPipeLine form = new FrmPipeLine())
            {
                form.GerarNFeWork(serverName, databaseNane, vendaId, modelo, serie, numero);
                form.ShowDialog();
            }
        }
        /// <summary>
        /// Also called again by GerarNFeAsyncCompleted with a new sale and number, and each call
        /// starts a fresh BackgroundWorker on the same form.
        /// </summary>
        private void GerarNFeWork(
            string? serverName, string? databaseNane,
            double? vendaId, string? modelo, string? serie, string? numero)
        {
            try
            {
                // Valida parâmetros
                if (string.IsNullOrWhiteSpace(serverName))
                {
                    // The server name must not be blank, while the other text checks reject only
                    // null or empty, so a database name of spaces passes.
                    throw new InvalidOperationException($"Servidor de banco de dados não informado.");
                }
                if (string.IsNullOrEmpty(databaseNane))
                {
                    throw new InvalidOperationException($"Banco de dados não informado.");
                }
                // Missing sale, model, series or number raise ArgumentNullException. The catch
                // below shows that as an error box, not a warning.
                if (!vendaId.HasValue)
                {
                    throw new ArgumentNullException(nameof(vendaId));
                }
                if (string.IsNullOrEmpty(modelo))
                {
                    throw new ArgumentNullException(nameof(modelo));
                }
                if (string.IsNullOrEmpty(serie))
                {
                    throw new ArgumentNullException(nameof(serie));
                }
                if (string.IsNullOrEmpty(numero))
                {
                    throw new ArgumentNullException(nameof(numero));
                }
                // The null checks above prove these values are present, so the null-forgiving
                // operators only silence the compiler.
                GeraNFeArgs args = new GeraNFeArgs
                {
                    ServerName = serverName!,
                    DatabaseName = databaseNane!,
                    VendaId = vendaId!.Value,
                    Modelo = modelo,
                    Serie = serie,
                    Numero = numero
                };
                // The method group resolves to the DoWork overload by signature; args is boxed
                // into e.Argument.
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += GerarNFeWork;
                bw.RunWorkerCompleted += GerarNFeAsyncCompleted;
                bw.RunWorkerAsync(args);
            }
            catch (InvalidOperationException ex)
            {
                // Validation messages appear as warnings; both catch branches end the process with
                // exit code -1.
                PMessageBox.ShowWarning(this, ex.Message);
                Environment.Exit(-1);
            }
            catch (Exception ex)
            {
                PMessageBox.ShowError(this, ex.Message);
                Environment.Exit(-1);
            }
        }
        /// <summary>
        /// Runs on the worker thread and stores either the original args or the caught exception in
        /// e.Result; exceptions never escape to e.Error.
        /// </summary>
        private void GerarNFeWork(object? sender, DoWorkEventArgs e)
        {
            try
            {
                GeraNFeArgs args = (GeraNFeArgs)e.Argument!;
                // Conecta no banco da empresa
                string serverName = args.ServerName;
                string databaseName = args.DatabaseName;
                pnlNFe.ShowStatus($"Conectando em {serverName} - {databaseName}...");
                DatabaseHelper.ConfigureDatabase(serverName, databaseName);
                // Obtém venda
                pnlNFe.ShowStatus($"{DateTime.Now} - Verificando venda {args.VendaId}...");
                var venda = new VendaVO();
                // Reads the sale by Id, requesting only the Id expression, just to prove it
                // exists; a null result means no such sale.
                venda = EntityUtils.GetEntityByCriteria<VendaVO>(venda,
                    ExpressionList.New(
                        () => venda.Id),
                    DetachedCriteria.New(
                        () => venda.Id == args.VendaId));
                if (venda is null)
                {
                    throw new InvalidOperationException($"Venda '{args.VendaId}' inválida.");
                }
                // Emite NF-e
                pnlNFe.ShowStatus($"{DateTime.Now} - Gerando NF-e modelo {args.Modelo} " +
                    $"série {args.Serie} " +
                    $"número {args.Numero}...");
                NotaFiscalPropriaBusiness.GerarNotaFiscalPropria(venda.Id!.Value, args.Modelo,
                    Convert.ToDouble(args.Serie), Convert.ToDouble(args.Numero));
                pnlNFe.ShowStatus($"NF-e modelo {args.Modelo} " +
                    $"série {args.Serie} " +
                    $"número {args.Numero} " +
                    $"gerada com sucesso");
                // Returning the same args lets the completion handler keep server, database, model
                // and series for the next invoice.
                e.Result = args;
            }
            catch (Exception ex)
            {
                e.Result = ex;
            }
        }
        /// <summary>
        /// After a success it asks whether to issue another invoice, then prompts for a sale and an
        /// NF-e number, reusing the previous model and series. Each successful round calls
        /// GerarNFeWork again, so the window stays open until the user declines or cancels.
        /// </summary>
        private void GerarNFeAsyncCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Set on every completion, so any later close of the form, even during a repeat
                // run, is not reported as an abort.
                isOK = true;
                pnlNFe?.HideStatus();
                // Obtém o resultado do processamento
                Exception? exResult = e.Result as Exception;
                // A worker exception is shown as an error box and the process ends with exit code
                // -1.
                if (exResult is not null)
                {
                    PMessageBox.ShowError(this, exResult);
                    Environment.Exit(-1);
                }
                // Unboxes the args stored by the worker on success.
                GeraNFeArgs args = (GeraNFeArgs)e.Result!;
                // Invoca novo evento
                string msg = $"NF-e modelo {args.Modelo} " +
                    $"série {args.Serie} " +
                    $"número {args.Numero} " +
                    $"gerada com sucesso.{NewLine(2)}" +
                    $"Dejesa gerar outra NF-e?";
                // Any answer other than Yes ends the process with exit code 0.
                var result = MessageBox.Show(this, msg, "Informação", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result != DialogResult.Yes)
                {
                    Environment.Exit(0);
                    return;
                }
                string? venda;
                double vendaAux;
                // Repeats until the input parses as a double; Cancel or an empty entry ends the
                // process with exit code 0. "abc" shows a warning and asks again, while "123"
                // breaks with vendaAux = 123.
                while (true)
                {
                    venda = string.Empty;
                    if (ControlUtils.InputBox(this, headerBar.Title, "Número da Venda:", ref venda) != DialogResult.OK ||
                        string.IsNullOrEmpty(venda))
                    {
                        Environment.Exit(0);
                        return;
                    }
                    if (double.TryParse(venda, out vendaAux))
                    {
                        break;
                    }
                    PMessageBox.ShowWarning(this, $"Venda '{venda}' inválida.");
                }
                string? numero;
                double numeroAux;
                // Same loop for the NF-e number. numeroAux only confirms the text is numeric; the
                // original string is what gets passed on.
                while (true)
                {
                    numero = string.Empty;
                    if (ControlUtils.InputBox(this, headerBar.Title, $"Número da NF-e (Modelo {args.Modelo} Série {args.Serie}):", ref numero) != DialogResult.OK ||
                    string.IsNullOrEmpty(numero))
                    {
                        Environment.Exit(0);
                        return;
                    }
                    if (double.TryParse(numero, out numeroAux))
                    {
                        break;
                    }
                    PMessageBox.ShowWarning(this, $"Número da NF-e '{numero}' inválida.");
                }
                // Starts the next round with the new sale and number and the previous connection,
                // model and series.
                GerarNFeWork(args.ServerName, args.DatabaseName, vendaAux, args.Modelo, args.Serie, numero);
            }
            catch (InvalidOperationException ex)
            {
                PMessageBox.ShowWarning(this, ex.Message);
                Environment.Exit(-1);
            }
            catch (Exception ex)
            {
                PMessageBox.ShowError(this, ex.Message);
                Environment.Exit(-1);
            }
        }
        #endregion
        /// <summary>
        /// Closing before any worker finishes writes the abort text to the console and exits with
        /// code 0. After a completion it lets the form close normally.
        /// </summary>
        private void FrmPipeLine_FormClosing(object? sender, FormClosingEventArgs e)
        {
            if (!isOK)
            {
                Console.Write("Operação abortada pelo usuário.");
                Environment.Exit(0);
            }
        }
        #region Helpers
        /// <summary>
        /// Wraps StringUtils.NewLine so that messages can insert one or more line breaks; the
        /// default is one.
        /// </summary>
        private string NewLine(int total = 1) => StringUtils.NewLine(total);
        #endregion
        /// <summary>
        /// Writes failure text to the console without a trailing newline; a null exception leaves
        /// only the prefix.
        /// </summary>
        private void EscreverFalha(Exception? ex)
        {
            Console.Write($"Falha ao emitir NF-e:{NewLine(1)}{ex?.Message}");
        }
    }
}
