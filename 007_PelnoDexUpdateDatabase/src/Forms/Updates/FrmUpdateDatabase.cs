/*
 * Checks the database schema against what DatabaseUpdater expects and then applies the missing
 * pieces. Verification runs on a background task: it stops the configured IIS pool, drops
 * triggers, jobs, functions, procedures, checks, invalid indexes and keys, then lists the pending
 * tables, columns and indexes in gridAnalise. If nothing is pending it rebuilds the dropped
 * objects and restarts the pool. If rows are pending, "Atualizar Banco" runs them in order from
 * rowIndex, rebuilds the dropped objects, and checks the database again. All handlers share
 * databaseUpdaterVerificacao, rowIndex and _isWorking, so an update has to follow the verification
 * whose grid it executes.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Win.UI.Gui.Controls;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Domain.Contracts;
using PelnoDex.Update.Database.Config;
using PelnoDex.Update.Database.Forms.Config;
using PelnoDex.Update.Database.Forms.Generic;
using PelnoDex.Update.Database.Log;
using PelnoDex.Update.Database.Updaters;
using System;
using System.Data;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PelnoDex.Update.Database.Forms.Updates
{
    public partial class FrmUpdateDatabase : FrmGeneric
    {
        /// <summary>
        /// Created once in the constructor and handed to every DatabaseUpdater built here, so
        /// status text and error lines from all runs go to lblStatus and listViewError.
        /// </summary>
        readonly Veltatec.Base.Logger.ILogWriter logWriter;
        /// <summary>
        /// Replaced on each verification and each full-update click. Later handlers act on
        /// whichever instance was created last, and the grid's rows can only be resolved against
        /// the dictionaries of the instance that produced them.
        /// </summary>
        DatabaseUpdater databaseUpdaterVerificacao;

        /// <summary>
        /// Win32 class style that disables the title-bar close button. Together with IsEscClose =
        /// false, the form can then be closed only through btnFechar.
        /// </summary>
        private const int CP_NOCLOSE_BUTTON = 0x200;
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams myCp = base.CreateParams;
                // ORing the flag keeps every class style the base form already set.
                myCp.ClassStyle = myCp.ClassStyle | CP_NOCLOSE_BUTTON;
                return myCp;
            }
        }

        public FrmUpdateDatabase()
        {
            InitializeComponent();

            var version = AssemblyUtils.GetFormattedVersion();
            Text = Text + " - " + version;

            // Lets the background tasks below set label text, checkboxes and grid selection
            // directly. Only some of the updates go through Invoke.
            Control.CheckForIllegalCrossThreadCalls = false;

            // The list has a single column with an empty caption, because the designer hides its
            // headers. The explicit width of 975 is set after AutoResize, so it is the width that
            // stays.
            var headerText = new ColumnHeader();
            headerText.Text = "";
            headerText.Name = "columnHeader";
            headerText.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
            headerText.Width = 975;

            listViewError.Columns.Add(headerText);

            logWriter = new LabelLogWriter(lblStatus, this.listViewError, this.tabPanel);

            // Opens a context only to test the connection before the form is shown; the context is
            // disposed right away.
            using (var ctx = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                ctx.TestConnection();
            }

            this.PrepareGridAnalise();

            // The single-step and show-commands buttons are made visible only while a debugger is
            // attached.
            if (Debugger.IsAttached)
            {
                this.btnExecutarProximo.Visible = true;
                this.btnVizualizarComandos.Visible = true;
            }

            if (!UpdaterConfig.ApplicationName.IsEmpty())
            {
                lblApplicationName.Text = UpdaterConfig.ApplicationName;
                lblApplicationName.Visible = true;
            }
        }

        /// <summary>
        /// Starts a full update through a new updater that also generates bulk-data scripts. Every
        /// button except Stop stays disabled until OnComplete or Stop re-enables them.
        /// </summary>
        private void btnAtualizarCompleto_Click(object sender, EventArgs e)
        {
            btnVerificarBanco.Enabled = false;
            btnAtualizarBanco.Enabled = false;
            btnAtualizarCompleto.Enabled = false;
            btnFechar.Enabled = false;

            btnPararAtualizacao.Enabled = true;

            databaseUpdaterVerificacao = new DatabaseUpdater(logWriter, new DatabaseUpdaterArgs()
            {
                IsGenerateDataBulkScripts = true
            });
            databaseUpdaterVerificacao.OnComplete += AtualizarCompleto_OnComplete;

            progressBar.Style = ProgressBarStyle.Marquee;
            // Marquee mode shows activity without a known length; the value itself is not advanced
            // here.
            progressBar.MarqueeAnimationSpeed = 1;

            databaseUpdaterVerificacao.Update();
        }

        /// <summary>
        /// Handler for the updater's OnComplete event; it puts the buttons back to the state they
        /// had before the full update started.
        /// </summary>
        void AtualizarCompleto_OnComplete()
        {
            progressBar.Value = 0;

            btnVerificarBanco.Enabled = true;
            btnAtualizarBanco.Enabled = true;
            btnAtualizarCompleto.Enabled = true;
            btnFechar.Enabled = true;

            btnPararAtualizacao.Enabled = false;
        }

        /// <summary>
        /// Tells the current updater to stop and restores the buttons immediately, without waiting
        /// for OnComplete.
        /// </summary>
        private void btnStop_Click(object sender, EventArgs e)
        {
            databaseUpdaterVerificacao.StopUpdate();

            btnVerificarBanco.Enabled = true;
            btnAtualizarBanco.Enabled = true;
            btnAtualizarCompleto.Enabled = true;
            btnFechar.Enabled = true;

            btnPararAtualizacao.Enabled = false;

            progressBar.Style = ProgressBarStyle.Blocks;
            progressBar.Value = 0;
        }

        /// <summary>
        /// Disabling the main tab page disables every button and checkbox on it at once. The debug
        /// buttons sit outside the tabs and are not affected.
        /// </summary>
        void BlockControls(bool disable)
        {
            tabPagePrincipal.Enabled = !disable;
        }

        private void btnContinuar_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// DataPropertyName values must match the column names of the DataTable returned by
        /// VerificarBancoDeDados. ExecutarProximaAcao reads Tipo, Tabela and Campo, and writes Log
        /// and IsAplicado. With AutoGenerateColumns off, only these five columns appear.
        /// </summary>
        private void PrepareGridAnalise()
        {
            gridAnalise.AutoGenerateColumns = false;
            gridAnalise.Columns.Clear();

            gridAnalise.Columns.Add(new PDataGridViewTextBoxColumn
            {
                AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells,
                Name = "Tipo",
                DataPropertyName = "Tipo",
                SortMode = DataGridViewColumnSortMode.NotSortable,
                ReadOnly = true,
            });

            gridAnalise.Columns.Add(new PDataGridViewTextBoxColumn
            {
                AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells,
                Name = "Tabela",
                DataPropertyName = "Tabela",
                SortMode = DataGridViewColumnSortMode.NotSortable,
                ReadOnly = true,
            });

            gridAnalise.Columns.Add(new PDataGridViewTextBoxColumn
            {
                AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells,
                Name = "Campo",
                DataPropertyName = "Campo",
                SortMode = DataGridViewColumnSortMode.NotSortable,
                ReadOnly = true,
            });

            gridAnalise.Columns.Add(new DataGridViewCheckBoxColumn
            {
                HeaderText = "*",
                Name = "IsAplicado",
                DataPropertyName = "IsAplicado",
                ReadOnly = true,
                SortMode = DataGridViewColumnSortMode.NotSortable,
                // Mono's check box cell refuses Popup.
                FlatStyle = FlatStyle.Flat,
                Width = 20,
            });

            gridAnalise.Columns.Add(new PDataGridViewTextBoxColumn
            {
                Name = "Log",
                DataPropertyName = "Log",
                ReadOnly = true,
                SortMode = DataGridViewColumnSortMode.NotSortable,
                Width = 300,
            });

            gridAnalise.ClearData();
        }

        /// <summary>
        /// Index of the next grid row to apply. Only verification resets it to 0; the update loop
        /// and the single-step button both advance it.
        /// </summary>
        int rowIndex = 0;
        /// <summary>
        /// Keeps the progress ticker running. Every completion and error path of verification and
        /// update sets it back to false.
        /// </summary>
        bool _isWorking = false;
        /// <summary>
        /// Runs two independent tasks, a progress ticker and the verification itself, and returns
        /// without waiting. The catch here sees only errors raised while setting them up.
        /// </summary>
        private void btnVerificarBanco_Click(object sender, EventArgs e)
        {
            try
            {
                _isWorking = true;

                rowIndex = 0;

                progressBar.Style = ProgressBarStyle.Blocks;
                progressBar.Step = 1;
                // The ticker adds one step every 200 ms, so with Maximum 300 the bar fills after
                // about 60 s and then stays full until the work finishes.
                progressBar.Maximum = 300;

                lblStatus.Text = "VERIFICANDO BANCO DE DADOS";

                logWriter.Clear();

                Task.Run(async () =>
                {
                    while (_isWorking)
                    {
                        await Task.Delay(200);
                        Invoke(new Action(() => progressBar.PerformStep()));
                    }
                }).ContinueWith(async _ =>
                {
                    Invoke(new Action(() => progressBar.Value = progressBar.Maximum));
                    await Task.Delay(1000);
                    Invoke(new Action(() => progressBar.Value = 0));
                });

                Task.Run(() =>
                {
                    try
                    {
                        BlockControls(true);

                        StopApplicationPool();

                        var stopwatch = Stopwatch.StartNew();
                        // A new updater is built for each verification. Its metadata dictionaries
                        // are the ones ExecutarProximaAcao looks up later, so the grid and the
                        // updater belong together.
                        databaseUpdaterVerificacao = new DatabaseUpdater(logWriter);

                        // Has to come after the updater is assigned, because it reads IsFirstRun
                        // from that instance.
                        ChangeCheckboxesForFirstRun();

                        databaseUpdaterVerificacao.GenerateScripts(true);
                        databaseUpdaterVerificacao.DropDeleteTriggers();
                        databaseUpdaterVerificacao.DropInsertUpdateTriggers();
                        databaseUpdaterVerificacao.LimparLDF();
                        databaseUpdaterVerificacao.DeletarJobLimparLDF();
                        databaseUpdaterVerificacao.DeletarJobEstoque();
                        databaseUpdaterVerificacao.DeletarJobMovimentacaoEstoque();
                        databaseUpdaterVerificacao.DeletarJobMovimentacaoEstoqueHoje();

                        databaseUpdaterVerificacao.DropHelperFunctions();
                        databaseUpdaterVerificacao.DropHelperProcedures();
                        databaseUpdaterVerificacao.DropFunctions();
                        databaseUpdaterVerificacao.DropProcedures();
                        databaseUpdaterVerificacao.DropChecks();

                        // Se o drop de indexes e chaves primarias e unicas falhar, dropar todas as Foreign Keys e tentar novamente
                        bool ok = false;
                        bool foreignKeysDropped = false;
                        // The loop exits after both drops succeed in the same pass. An exception
                        // thrown once the foreign keys are already dropped, or by DropForeignKeys
                        // itself, escapes to the outer catch.
                        while (!ok)
                        {
                            try
                            {
                                databaseUpdaterVerificacao.DropAllInvalidIndex();
                                databaseUpdaterVerificacao.DropAllInvalidPrimayKeyAndUnique();
                                ok = true;
                            }
                            catch when (!foreignKeysDropped)
                            {
                                // Example: the first pass fails on an index, the foreign keys are
                                // dropped and the flag set, and the second pass retries both
                                // drops.
                                databaseUpdaterVerificacao.DropForeignKeys();
                                foreignKeysDropped = true;
                            }
                        }

                        // When the keys are to be rebuilt they are dropped here, even if the retry
                        // loop above already dropped them.
                        if (chkRefazerForeignKeys.Checked)
                        {
                            databaseUpdaterVerificacao.DropForeignKeys();
                        }

                        if (chkViews.Checked)
                        {
                            databaseUpdaterVerificacao.DropViews();
                        }

                        // Sempre dropar e garantir a integridade delas
                        databaseUpdaterVerificacao.CreateHelperFunctions();
                        databaseUpdaterVerificacao.CreateHelperProcedures();

                        lblStatus.Text = "VERIFICANDO O BANCO DE DADOS";
                        // Also sets lblQtdPendencias to 0 / number of pending rows.
                        DataTable dataSource = GetDateSourceVerificarBancoDeDados();

                        lblStatus.Text = "CHECANDO PENDÊNCIAS";

                        // A null table makes this comparison false, so the rebuild branch is
                        // skipped in that case as well.
                        if (dataSource?.Rows.Count == 0)
                        {
                            lblStatus.Text = "ASSEGURANDO A INTEGRIDADE DO BANCO DE DADOS";

                            databaseUpdaterVerificacao.CreateFunctions();
                            databaseUpdaterVerificacao.CreateProcedures();
                            databaseUpdaterVerificacao.CreateJobLimparLDF();
                            databaseUpdaterVerificacao.CreateJobEstoque();

                            if (chkViews.Checked)
                            {
                                databaseUpdaterVerificacao.CreateViews();
                            }

                            // When keys exist and are not being rebuilt, they are only disabled
                            // while the data scripts below run, and they are enabled again after
                            // ExecuteCorrecoes.
                            if (databaseUpdaterVerificacao.ExistsForeignKeys() && !chkRefazerForeignKeys.Checked)
                            {
                                databaseUpdaterVerificacao.DisableForeignKeys();
                            }

                            if (chkAtualizarPaginasParametros.Checked)
                            {
                                databaseUpdaterVerificacao.ExecutePaginasMenus();
                                databaseUpdaterVerificacao.ExecuteRelatorios();
                                databaseUpdaterVerificacao.ExecuteParametros();
                                databaseUpdaterVerificacao.ExecuteRegimesFiscais();
                            }

                            if (chkViews.Checked)
                            {
                                databaseUpdaterVerificacao.ExecuteGeneralActions();
                                databaseUpdaterVerificacao.ExecuteResources();
                            }

                            if (chkEstoque.Checked)
                            {
                                databaseUpdaterVerificacao.ExecuteProdutoEstoqueMensal();
                                lblStatus.Text = "ATUALIZANDO ESTOQUE GERAL";
                                EstoqueBusiness.ExecuteProcedureAtualizarEstoque();

                                // Unchecked after it runs, so the stock procedure is not run again
                                // by the next verification or update in this session.
                                chkEstoque.Checked = false;
                            }

                            databaseUpdaterVerificacao.ExecuteCorrecoes();

                            if (databaseUpdaterVerificacao.ExistsForeignKeys() && !chkRefazerForeignKeys.Checked)
                            {
                                databaseUpdaterVerificacao.EnableForeignKeys();
                            }

                            // Creates the keys when none exist or when they were dropped for
                            // rebuilding.
                            if (!databaseUpdaterVerificacao.ExistsForeignKeys() || chkRefazerForeignKeys.Checked)
                            {
                                databaseUpdaterVerificacao.CreateForeignKeys();
                            }

                            databaseUpdaterVerificacao.CreateDeleteTriggers();
                            databaseUpdaterVerificacao.CreateInsertUpdateTriggers();
                            databaseUpdaterVerificacao.RegistrarExecucaoDaAtualizacao();

                            // The pool is restarted only on this path. When there are pending
                            // rows, it stays stopped until an update's recheck finds none.
                            StartApplicationPool();
                        }

                        lblStatus.Text = "FINALIZANDO";

                        // Grid binding and button states are set on the UI thread. When rows are
                        // pending, Close is disabled and Update enabled, so the pending rows have
                        // to be applied before the form can be closed.
                        Invoke(new Action(() =>
                        {
                            try
                            {
                                gridAnalise.DataSource = dataSource;
                                progressBar.Value = progressBar.Maximum;
                                stopwatch.Stop();

                                if (dataSource.Rows.Count > 0)
                                {
                                    // Whole seconds by integer division; for example, 61500 ms
                                    // shows as 61s.
                                    lblStatus.Text = $"TEMPO {stopwatch.ElapsedMilliseconds / 1000:0}s. BANCO DE DADOS VERIFICADO. EXISTEM PENDÊNCIAS, ATUALIZAÇÃO NECESSÁRIA";
                                    btnAtualizarBanco.Enabled = true;
                                    btnFechar.Enabled = false;
                                }
                                else
                                {
                                    lblStatus.Text = $"TEMPO {stopwatch.ElapsedMilliseconds / 1000:0}s. BANCO DE DADOS VERIFICADO. NÃO EXISTEM PENDÊNCIAS";
                                    btnAtualizarBanco.Enabled = false;
                                    btnFechar.Enabled = true;
                                }

                                btnAtualizarCompleto.Enabled = false;
                                btnPararAtualizacao.Enabled = false;
                                BlockControls(false);
                                _isWorking = false;
                            }
                            catch (Exception ex)
                            {
                                _isWorking = false;
                                ShowError(ex);
                            }
                        }));
                    }
                    catch (Exception ex)
                    {
                        _isWorking = false;
                        BlockControls(false);
                        ShowError(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Returns the pending-items table from the current updater and shows its row count as the
        /// total in lblQtdPendencias.
        /// </summary>
        DataTable GetDateSourceVerificarBancoDeDados()
        {
            var dataSource = databaseUpdaterVerificacao.VerificarBancoDeDados();

            UpdateLabelPendencias(0, dataSource.Rows.Count);

            return dataSource;
        }

        void UpdateLabelPendencias(int atual, int qtd)
        {
            // Example: 3 rows applied out of 10 shows "Pendências: 3 / 10".
            lblQtdPendencias.Text = $"Pendências: {atual:0} / {qtd:0}";
        }

        /// <summary>
        /// Applies the rows from rowIndex onward, then checks the database again with the same
        /// updater. An error from AtualizarBanco is shown, and the task still completes, so the
        /// recheck always runs.
        /// </summary>
        private void btnAtualizarBanco_Click(object sender, EventArgs e)
        {
            _isWorking = true;
            lblStatus.Text = "ATUALIZANDO BANCO DE DADOS. NÃO ENCERRE A APLICAÇÃO.";

            var stopwatch = Stopwatch.StartNew();

            Task.Run(() =>
            {
                try
                {
                    BlockControls(true);

                    this.AtualizarBanco();
                }
                catch (Exception ex)
                {
                    ShowError(ex);
                }
                return Task.CompletedTask;
            }).ContinueWith(_ =>
            {
                try
                {
                    DataTable dataTableRecheck = databaseUpdaterVerificacao.VerificarBancoDeDados();

                    Invoke(new Action(() =>
                    {
                        gridAnalise.DataSource = dataTableRecheck;

                        // Any line in the error list counts as a failed update, even when the
                        // recheck finds no pending rows.
                        if (dataTableRecheck.Rows.Count > 0 || listViewError.Items.Count > 0)
                        {
                            ShowWarning($"O banco de dados ainda possui {dataTableRecheck.Rows.Count} pendências. É necessário Verificar e Atualizar novamente.");
                        }
                        else
                        {
                            // The pool is restarted only when the recheck is clean and nothing was
                            // logged as an error.
                            StartApplicationPool();
                            btnFechar.Enabled = true;
                        }
                    }));

                    // Invoke is synchronous, so the grid already holds the recheck table when it
                    // is read here.
                    var dataTable = (DataTable)gridAnalise.DataSource;
                    stopwatch.Stop();

                    if (dataTable.Rows.Count > 0)
                    {
                        lblStatus.Text = $"TEMPO {stopwatch.ElapsedMilliseconds / 1000:0}s. BANCO DE DADOS ATUALIZADO v{databaseUpdaterVerificacao.CurrentVersion}. VERIFIQUE NOVAMENTE PARA TER CERTEZA";
                    }
                    else
                    {
                        lblStatus.Text = $"TEMPO {stopwatch.ElapsedMilliseconds / 1000:0}s. BANCO DE DADOS ATUALIZADO v{databaseUpdaterVerificacao.CurrentVersion}.";
                        ShowInformation("Banco de dados atualizado.");
                    }

                    BlockControls(false);
                    // Update stays disabled afterwards, so applying the rows again needs a new
                    // verification, which also resets rowIndex.
                    btnAtualizarBanco.Enabled = false;
                    _isWorking = false;
                }
                catch (Exception ex)
                {
                    BlockControls(false);
                    _isWorking = false;
                    ShowError(ex);
                }
            });
        }

        /// <summary>
        /// Debug-only button that applies a single pending row on a pool thread, using the shared
        /// rowIndex.
        /// </summary>
        private void btnExecutarProximo_Click(object sender, EventArgs e)
        {
            Task.Run(() =>
            {
                try
                {
                    ExecutarProximaAcao();
                }
                catch (Exception ex)
                {
                    ShowError(ex);
                }
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Debug-only button that writes each row's script into its Log column instead of running
        /// it.
        /// </summary>
        private void btnVizualizarComandos_Click(object sender, EventArgs e)
        {
            Task.Run(() =>
            {
                try
                {
                    PreencherLogsComComandos();
                }
                catch (Exception ex)
                {
                    ShowError(ex);
                }
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Runs one script on its own connection. Success writes "OK" to the row's Log cell. A
        /// failure is sent to UpdateLogger and its message written to the Log cell, and it is not
        /// rethrown, so the update loop moves on to the next row.
        /// </summary>
        void ExecuteScripts(DataRow dataRow, string script)
        {
            using (var ctx = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    ctx.OpenConnection();
                    ctx.ExecuteStatement(script);
                    ctx.CloseConnection();
                    dataRow["Log"] = "OK";
                }
                catch (Exception ex)
                {
                    databaseUpdaterVerificacao.UpdateLogger.LogError(new Veltatec.Base.Logger.LogItem
                    {
                        LogMessage = ex.Message,
                        Command = script,
                        Error = ex.ToString()
                    });

                    dataRow["Log"] = ex.Message;
                }
            }
        }

        /// <summary>
        /// Drops foreign keys and views, then runs the remaining grid rows in order. The finally
        /// block recreates functions, procedures, jobs, views, keys and triggers, and records the
        /// run, whether the row loop finished or threw. Unlike the clean path of verification,
        /// views, menus, parameters and foreign keys are rebuilt here without regard to the
        /// checkboxes.
        /// </summary>
        void AtualizarBanco()
        {
            try
            {
                ChangeCheckboxesForFirstRun();

                if (chkGenerateDataBulk.Checked)
                {
                    databaseUpdaterVerificacao.GetResourcesDataBulkScript();
                }

                databaseUpdaterVerificacao.DropForeignKeys();
                databaseUpdaterVerificacao.DropViews();

                lblStatus.Text = "ATUALIZANDO BANCO DE DADOS";

                var dataTable = (DataTable)gridAnalise.DataSource;
                if (dataTable != null)
                {
                    // The loop relies on each call advancing rowIndex by one. If a script lookup
                    // throws, rowIndex does not move, and the exception leaves the loop after the
                    // finally block has run.
                    while (rowIndex < dataTable.Rows.Count)
                    {
                        this.ExecutarProximaAcao();
                        // After the third of ten rows, for example, the label shows "Pendências: 3
                        // / 10".
                        UpdateLabelPendencias(rowIndex, dataTable.Rows.Count);
                    }
                }
            }
            finally
            {
                databaseUpdaterVerificacao.CreateFunctions();
                databaseUpdaterVerificacao.CreateProcedures();
                databaseUpdaterVerificacao.CreateJobLimparLDF();
                databaseUpdaterVerificacao.CreateJobEstoque();
                databaseUpdaterVerificacao.CreateViews();

                databaseUpdaterVerificacao.ExecutePaginasMenus();
                databaseUpdaterVerificacao.ExecuteRelatorios();
                databaseUpdaterVerificacao.ExecuteParametros();
                databaseUpdaterVerificacao.ExecuteRegimesFiscais();
                databaseUpdaterVerificacao.ExecuteGeneralActions();
                databaseUpdaterVerificacao.ExecuteResources();

                if (chkEstoque.Checked)
                {
                    databaseUpdaterVerificacao.ExecuteProdutoEstoqueMensal();
                    lblStatus.Text = "ATUALIZANDO ESTOQUE GERAL";
                    EstoqueBusiness.ExecuteProcedureAtualizarEstoque();

                    chkEstoque.Checked = false;
                }

                databaseUpdaterVerificacao.ExecuteCorrecoes();

                databaseUpdaterVerificacao.CreateForeignKeys();

                databaseUpdaterVerificacao.CreateDeleteTriggers();
                databaseUpdaterVerificacao.CreateInsertUpdateTriggers();

                // On a first run, this leaves only pages/parameters and views checked, so stock
                // refresh, bulk data and key rebuilding do not repeat.
                ChangeCheckboxesAfterFirstRun();

                databaseUpdaterVerificacao.RegistrarAspNetNoBancoDeDados();
                databaseUpdaterVerificacao.RegistrarExecucaoDaAtualizacao();
            }
        }

        /// <summary>
        /// On a first run, all five options are turned on; when there is no updater, the ?? false
        /// leaves the checkboxes unchanged.
        /// </summary>
        void ChangeCheckboxesForFirstRun()
        {
            if (databaseUpdaterVerificacao?.IsFirstRun ?? false)
            {
                chkAtualizarPaginasParametros.Checked = true;
                chkEstoque.Checked = true;
                chkGenerateDataBulk.Checked = true;
                chkRefazerForeignKeys.Checked = true;
                chkViews.Checked = true;
            }
        }

        void ChangeCheckboxesAfterFirstRun()
        {
            if (databaseUpdaterVerificacao?.IsFirstRun ?? false)
            {
                chkAtualizarPaginasParametros.Checked = true;
                chkEstoque.Checked = false;
                chkGenerateDataBulk.Checked = false;
                chkRefazerForeignKeys.Checked = false;
                chkViews.Checked = true;
            }
        }

        /// <summary>
        /// Applies the row at rowIndex, selects and scrolls the grid to it, marks it applied, and
        /// advances rowIndex. It does nothing when there is no updater or when every row has been
        /// applied.
        /// </summary>
        void ExecutarProximaAcao()
        {
            if (databaseUpdaterVerificacao == null)
                return;

            var dataTable = (DataTable)gridAnalise.DataSource;
            if (dataTable != null)
            {
                if (rowIndex == dataTable.Rows.Count)
                    return;

                var dataRow = dataTable.Rows[rowIndex];

                // Grid rows stay in the same order as the DataTable because no column can be
                // sorted, so the same index addresses both.
                gridAnalise.Rows[rowIndex].Selected = true;
                gridAnalise.FirstDisplayedScrollingRowIndex = gridAnalise.SelectedRows[0].Index;

                string table = (string)dataRow["Tabela"];
                string field = (string)dataRow["Campo"];
                string type = (string)dataRow["Tipo"];
                switch (type)
                {
                    case "Table":
                        {
                            var script = databaseUpdaterVerificacao.DictionaryTableMetaData[table].Script;
                            ExecuteScripts(dataRow, script);
                        }
                        break;
                    case "Column":
                        {
                            // The inner key is upper-case table|field, while the outer lookup uses
                            // the table name as given; for example, "Cliente" and "Nome" give the
                            // key "CLIENTE|NOME" under "Cliente".
                            var key = (table + "|" + field).ToUpper();
                            var script = databaseUpdaterVerificacao.DictionaryFieldMetaData[table][key].Script;
                            ExecuteScripts(dataRow, script);
                        }
                        break;
                    case "Index":
                        {
                            var key = (table + "|" + field).ToUpper();
                            var script = databaseUpdaterVerificacao.DictionaryIndexMetaData[table][key].Script;
                            ExecuteScripts(dataRow, script);
                        }
                        break;
                }

                // Set even when the script failed, or when the type matched no case; the Log cell
                // tells these cases apart.
                dataRow["IsAplicado"] = true;
                rowIndex++;
            }
        }

        /// <summary>
        /// Uses the same lookups as ExecutarProximaAcao for every row but only stores each script,
        /// without executing it or moving rowIndex.
        /// </summary>
        void PreencherLogsComComandos()
        {
            if (databaseUpdaterVerificacao == null)
                return;

            var dataTable = (DataTable)gridAnalise.DataSource;
            if (dataTable != null)
            {
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    var tableName = (string)dataRow["Tabela"];
                    var field = (string)dataRow["Campo"];
                    var type = (string)dataRow["Tipo"];
                    switch (type)
                    {
                        case "Table":
                            {
                                var script = databaseUpdaterVerificacao.DictionaryTableMetaData[tableName].Script;
                                dataRow["Log"] = script;
                            }
                            break;
                        case "Column":
                            {
                                var key = (tableName + "|" + field).ToUpper();
                                var script = databaseUpdaterVerificacao.DictionaryFieldMetaData[tableName][key].Script;
                                dataRow["Log"] = script;
                            }
                            break;
                        case "Index":
                            {
                                var key = (tableName + "|" + field).ToUpper();
                                var script = databaseUpdaterVerificacao.DictionaryIndexMetaData[tableName][key].Script;
                                dataRow["Log"] = script;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when no pool name is configured. Otherwise it runs appcmd through
        /// FrmConfigManager to stop the pool.
        /// </summary>
        void StopApplicationPool()
        {
            string appPoolName = UpdaterConfig.ApplicationPoolName;

            if (string.IsNullOrEmpty(appPoolName))
                return;

            lblStatus.Text = $"PARANDO POOL [{appPoolName}]";

            // Double quotes and percent signs are removed before the name is placed between
            // quotes; for example, a name A"B%C becomes ABC.
            string safePoolName = appPoolName.Replace("\"", string.Empty).Replace("%", string.Empty);
            string com = $"%windir%\\system32\\inetsrv\\appcmd stop apppool /apppool.name:\"{safePoolName}\"";
            FrmConfigManager.ExecuteTerminalCommand(com);
        }

        /// <summary>
        /// Same as the stop method but starts the pool. It is called after a clean verification and
        /// after an update whose recheck is clean.
        /// </summary>
        void StartApplicationPool()
        {
            string appPoolName = UpdaterConfig.ApplicationPoolName;

            if (string.IsNullOrEmpty(appPoolName))
                return;

            lblStatus.Text = $"INICIANDO POOL [{appPoolName}]";

            string safePoolName = appPoolName.Replace("\"", string.Empty).Replace("%", string.Empty);
            string com = $"%windir%\\system32\\inetsrv\\appcmd start apppool /apppool.name:\"{safePoolName}\"";
            FrmConfigManager.ExecuteTerminalCommand(com);
        }
    }
}
