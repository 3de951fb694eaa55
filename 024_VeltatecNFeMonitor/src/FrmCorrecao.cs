/*
 * Compares a Jet-readable Excel 2003 sheet of NFC-e records with the invoices held in the ERP
 * database and repairs or logs the differences. Choosing a file runs AbrirPlanilha, which fills
 * the sheet grid, sets the period to the month of the earliest row, and clicks "Mostrar" itself.
 * That click loads the database invoices into the second grid. "Comparar" then hands both grid
 * tables to a BackgroundWorker that walks them in two passes. Sheet invoices absent from the
 * loaded table but found in the database are marked as rejected, and all other differences go to a
 * log file. When the worker finishes, the log is opened and the sheet is reloaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Util;
using Veltatec.NFe.Model.InfNFe.Identificacao;
using Veltatec.NFe.Monitor.Config;
using Veltatec.NFe.Monitor.Helpers;
using Veltatec.NFe.Monitor.Gui.Forms;
using Veltatec.Util.Lib.Data;
using Veltatec.Win.UI.Utils;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums.NotaFiscal;
using Safe.Domain.Entities.Operacao.NFe;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data;
using Veltatec.Data.Utils;
using Veltatec.NFe.Util.Utils;

namespace Veltatec.NFe.Monitor
{
    public partial class FrmCorrecao : FrmGenerico
    {
        /// <summary>
        /// Replaced with a new worker on every comparison and null until the first one. FormClosing
        /// and BtnAbortar_Click read it to see whether work is running or to cancel it.
        /// </summary>
        private BackgroundWorker _backgroundWorker;

        #region Methods

        /// <summary>
        /// Entry point that shows the form modally. It then ends the whole process with exit code 0
        /// once the dialog closes, so nothing after this call in the caller runs.
        /// </summary>
        public static void Corrigir ()
        {
            using (FrmCorrecao frmCorrecao = new FrmCorrecao())
            {
                frmCorrecao.ShowDialog();
				Environment.Exit(0);
            }
        }

        #endregion

        public FrmCorrecao()
        {
            InitializeComponent();
            // The status label stays hidden until BloquerTela shows it for the running comparison.
            lblStatus.Visible = false;

            // This is a static switch, so it applies to every control in the process. It lets
            // BackgroundWorker_DoWork write lblStatus.Text from the worker thread without the
            // cross-thread exception.
            Control.CheckForIllegalCrossThreadCalls = false;
        }

        #region Eventos

        private void FrmCorrecao_Shown(object sender, EventArgs e)
        {
            try
            {
				// Paints the form before the database setup, so the window is visible while the
				// connection is configured.
				Update();
				string server = Preferences.ServidorBancoDados;
				// Only the first configured company is used. The null-conditional yields a null
				// database name when the list is empty.
				string database = Preferences.Empresas.FirstOrDefault()?.BancoDados;
				DatabaseHelper.ConfigureDatabase(server, database);
                lblBancoDados.Text = database;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BtlLocalizaPlanilha_Click (object sender, EventArgs e)
        {
            try
            {
                // These are locked before the dialog opens, so a cancelled dialog leaves "Filtrar"
                // disabled and the sheet name read-only, even if a file had been loaded earlier.
                btnFiltrar.Enabled = false;
                txtPlanilha.ReadOnly = true;
                DialogResult dialogResult = openFileDialog1.ShowDialog(this);
                if (dialogResult != DialogResult.OK)
                    return;
                txtNomePlanilha.Text = openFileDialog1.FileName;
                btnFiltrar.Enabled = true;
                txtPlanilha.ReadOnly = false;
				txtPlanilha.Focus();
				txtPlanilha.SelectAll();
                // Loads the sheet as soon as a file is chosen. Exceptions from it reach the catch
                // below.
                AbrirPlanilha();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Has no catch of its own, so a failure propagates to the click handler that called it,
        /// which shows the error. The finally block still restores the cursor.
        /// </summary>
        private void AbrirPlanilha()
        {
            try
            {
                // Stops quietly when the helper flags the file name or sheet name field. Grids and
                // totals then stay as they were.
                if (ControlUtils.FieldIsNull(txtNomePlanilha, lblExcelFileName))
                    return;
                if (ControlUtils.FieldIsNull(txtPlanilha, lblPlanilha))
                    return;
                Cursor = Cursors.WaitCursor;
				// Both grids and all four totals are reset, so a failed query leaves no stale data
				// from a previous load.
				dataGridNotaFiscalPropria.DataSource = null;
                dataGridPlanilha.DataSource = null;
                btnConectar.Enabled = false;
                lblTotalRegistrosPlanilha.Text = "Total: 0";
                lblTotalValorPlanilha.Text = "Total (R$): 0,00";
                lblTotalRegistrosNotaFiscalPropria.Text = "Total: 0";
                lblTotalValorNotaFiscalPropria.Text = "Total (R$): 0,00";

                // The sheet name goes inside "[name$]" with every "]" removed, so it cannot close
                // the bracket early. The row order set below makes the first row the earliest
                // emission date.
                var sql = string.Format("SELECT {0} FROM [{1}$] WHERE 1=1", "[DATA EMISSÃO], [SÉRIE], [NUMERO NOTA FISCAL], " +
					"[CHAVE DE ACESSO], [TIPO DE EMISSÃO], [NUMR DE PROTOCOLO], [DATA AUTORIZAÇÃO], [SITUAÇÃO], [VALR TOTAL NOTA FISCAL]", txtPlanilha.Text.Replace("]", ""));

                // Série and número are compared as quoted text, with single quotes doubled. For
                // example, O'1 becomes 'O''1'.
                if (!StringUtils.IsEmpty(txtSerie.Text))
                    sql += string.Format(" AND [SÉRIE] = '{0}'", txtSerie.Text.Replace("'", "''"));
                if (!StringUtils.IsEmpty(txtNumero.Text))
                    sql += string.Format(" AND [NUMERO NOTA FISCAL] = '{0}'", txtNumero.Text.Replace("'", "''"));
				// With the box ticked, only rows whose situação is one of the two listed texts are
				// kept.
				if (chkSomenteAutorizada.Checked)
					sql += " AND ([SITUAÇÃO] = 'Autorizada' OR [SITUAÇÃO] = 'Autorizada Fora Prazo')";

				sql += " ORDER BY [DATA EMISSÃO], [SÉRIE], [NUMERO NOTA FISCAL]";

                DataTable dataTable;

                using (var module = new ExcelJetModule(txtNomePlanilha.Text))
                {
                    try
                    {
                        dataTable = module.GetDataTable(sql);
                    }
                    catch (Exception ex)
                    {
                        // Keeps the original exception as the inner one and puts its message after
                        // a line break.
                        throw new Exception("Falha ao abrir planilha:" + StringUtils.NewLine(1) + ex.Message, ex);
                    }
                }

                dataGridPlanilha.DataSource = dataTable;
                lblTotalRegistrosPlanilha.Text = $"Total: {dataTable.Rows.Count}";
                // Enabled before the automatic PerformClick below, because PerformClick does
                // nothing on a disabled button.
                btnConectar.Enabled = dataTable.Rows.Count > 0;
                decimal valorTotal = 0;

                if (dataTable.Rows.Count > 0)
                {
                    // The period runs from the earliest emission date to the last day of that
                    // month. For example, a first row of 15/03/2024 gives DaysInMonth(2024, 3) =
                    // 31, so the period is 15/03/2024 to 31/03/2024. Later months in the sheet
                    // fall outside it.
                    DateTime dataInicial = ConvertibleUtils.ToDateTime(Convert.ToString(dataTable.Rows[0]["DATA EMISSÃO"]), CultureUtils.PT_BR).Date;
                    int day = DateTime.DaysInMonth(dataInicial.Year, dataInicial.Month);
                    DateTime dataFinal = new DateTime(dataInicial.Year, dataInicial.Month, day);

                    txtDataInicial.Text = FormaterUtils.FormatDateTime(dataInicial);
                    txtDataFinal.Text = FormaterUtils.FormatDateTime(dataFinal);
                    // Each row's total is parsed with pt-BR rules, so "1.234,56" counts as
                    // 1234.56.
                    valorTotal += dataTable.Rows.Cast<DataRow>().Sum(dr => ConvertibleUtils.ToDecimal(dr["VALR TOTAL NOTA FISCAL"], CultureUtils.PT_BR));
                }

                lblTotalValorPlanilha.Text = $"Total (R$): {FormaterUtils.FormatDecimal(valorTotal)}";

				// Loads the database invoices automatically, but only when the sheet had rows and
				// both date fields contain digits.
				if (dataTable.Rows.Count > 0
					&& !StringUtils.IsEmpty(StringUtils.OnlyNumericChars(txtDataInicial.Text))
                    && !StringUtils.IsEmpty(StringUtils.OnlyNumericChars(txtDataFinal.Text)))
                    btnConectar.PerformClick();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void BtnFiltrar_Click(object sender, EventArgs e)
		{
			try
			{
				AbrirPlanilha();
			}
			catch (Exception ex)
			{
				ShowError(ex);
			}
		}

        private void BtnSair_Click (object sender, EventArgs e) => Close();

        private void FrmCorrecao_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                e.Cancel = _backgroundWorker?.IsBusy ?? false;
            }
            catch
			{
                e.Cancel = true;
            }
        }

        private void BtnConectar_Click(object sender, EventArgs e)
        {
            try
            {
                // Both dates are checked for emptiness before any grid is cleared.
                if (ControlUtils.FieldIsNull(txtDataInicial, "Data Inicial"))
                    return;
                if (ControlUtils.FieldIsNull(txtDataFinal, "Data Final"))
                    return;
                Cursor = Cursors.WaitCursor;
                btnComparar.Enabled = false;
                dataGridNotaFiscalPropria.DataSource = null;
                lblTotalRegistrosNotaFiscalPropria.Text = "Total: 0";
                lblTotalValorNotaFiscalPropria.Text = "Total (R$): 0,00";

                DateTime dataInicial = ConvertibleUtils.ToDateTime(txtDataInicial.Text);
                DateTime dataFinal = ConvertibleUtils.ToDateTime(txtDataFinal.Text);
                string serie = txtSerie.Text;
                string numero = txtNumero.Text;
                bool somenteAutorizda = chkSomenteAutorizada.Checked;
                decimal valorTotal = 0;
                DataTable nfTable;

                // The load chooses the ERP branch through SistemaGestor, while the comparison
                // chooses it through IsZenteBex. Both must agree for the column names to match
                // the loaded table.
                if (Preferences.SistemaGestor == Veltatec.Integrator.Lib.Enums.ApplicationType.PelnoDex)
                {
                    nfTable = GetDataTableElretec(dataInicial, dataFinal, serie, numero, somenteAutorizda);
                    if (nfTable.Rows.Count > 0)
                    {
                        NotaFiscalPropriaVO notaFiscalPropriaVO = new NotaFiscalPropriaVO();
                        string columnName = ManagedEntityUtils.GetColumnAttribute(() => notaFiscalPropriaVO.TotalNotaValor).Name;

                        // Sums the total-value column of the loaded table. The column name comes
                        // from the property's column attribute, not from a literal.
                        valorTotal = (decimal)nfTable.Compute($"Sum({columnName})", "");
                    }
                }
                else
                {
                    nfTable = GetDataTableSafe(dataInicial, dataFinal, serie, numero, somenteAutorizda);

                    if (nfTable.Rows.Count > 0)
                    {
                        SafeNotaFiscalPropriaVO notaFiscalPropriaVO = new SafeNotaFiscalPropriaVO();
                        string columnName = ManagedEntityUtils.GetColumnAttribute(() => notaFiscalPropriaVO.ValorTotal).Name;

                        valorTotal = (decimal)nfTable.Compute($"Sum({columnName})", "");
                    }
                }

                // "Comparar" becomes available only when the database returned at least one
                // invoice.
                dataGridNotaFiscalPropria.DataSource = nfTable;
				lblTotalRegistrosNotaFiscalPropria.Text = $"Total: {nfTable.Rows.Count}";
				lblTotalValorNotaFiscalPropria.Text = $"Total (R$): {FormaterUtils.FormatDecimal(valorTotal)}";
                btnComparar.Enabled = (nfTable.Rows.Count > 0);
            }
            catch (Exception exception)
            {
                ShowError(exception);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void BtnCorrigir_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                // Disables the inputs and "Sair" and enables "Abortar" before the worker starts.
                BloquerTela();
				dataGridPlanilha.Focus();
                // Moves the current cell to the first sheet row in the current column. This reads
                // CurrentCell, so it depends on the sheet grid having rows and a current cell; a
                // failure here is handled by the catch below.
                dataGridPlanilha.CurrentCell = dataGridPlanilha.Rows[0].Cells[dataGridPlanilha.CurrentCell.ColumnIndex];

				// The worker receives the very DataTables bound to the two grids. Their rows are
				// read on the worker thread while the panels are disabled.
				DataTableComparerArgs args = new DataTableComparerArgs
                {
                    TablePlanilha = (DataTable)dataGridPlanilha.DataSource,
					TableNotaFiscalPropria = (DataTable)dataGridNotaFiscalPropria.DataSource
				};

				_backgroundWorker = new BackgroundWorker
                {
                    WorkerSupportsCancellation = true
                };
                _backgroundWorker.DoWork += BackgroundWorker_DoWork;
                _backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
                // Starting the worker ends this handler. Results arrive in
                // BackgroundWorker_RunWorkerCompleted.
                _backgroundWorker.RunWorkerAsync(args);
            }
            catch (Exception ex)
            {
                // Failures before or at start-up unlock the screen here, because the completed
                // handler will never run for them.
                DesbloquearTela();
                Cursor = Cursors.Default;
                ShowError(ex);
            }
        }

        /// <summary>
        /// Every exception, including the cancellation one, is caught and stored in e.Result. The
        /// completed handler therefore tells the outcomes apart by the type of e.Result.
        /// </summary>
        void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
			try
			{
				string databaseName;
				string numeroColumnName;
                string chaveColumnName;
                string emissaoColumnName;
				string valorTotalColumnName;
                Type entityType;

				DataTableComparerArgs args = (DataTableComparerArgs)e.Argument;
				BackgroundWorker worker = (BackgroundWorker)sender;
				CorrecaoBusinessArgs result = new CorrecaoBusinessArgs();

				// The relative name resolves against the current directory, at minute resolution.
				// Every write below appends, so two runs within the same minute share one file.
				FileInfo fileInfo = new FileInfo(string.Format("Log{0}.log",
					FormaterUtils.FormatDate(DateTime.Now, "yyyy_MM_dd_HH_mm")));

				// DataView Para Filtragem de Dados NotaFiscalPropria
                DataView dataView = new DataView(args.TableNotaFiscalPropria);

				// Notas Fiscais não encontradas no Sistema Gestor
				List<string> lista1 = new List<string>();
				// Notas Fiscais com dados divergentes
				List<string> lista2 = new List<string>();

                // Chooses the column names and entity type from IsZenteBex, while the table load
                // chose its branch through SistemaGestor. Both must pick the same ERP for these
                // names to exist in the loaded table.
                if (Preferences.IsZenteBex)
                {
                    entityType = typeof(PelnoDex.Domain.Contracts.PelnoDexEntity);

					// NotaFiscalPropria
					NotaFiscalPropriaVO notaFiscalPropriaVO = new NotaFiscalPropriaVO();
					databaseName = ManagedEntityUtils.GetColumnAttribute(() => notaFiscalPropriaVO.Serie).Name;
					numeroColumnName = ManagedEntityUtils.GetColumnAttribute(() => notaFiscalPropriaVO.Numero).Name;
					chaveColumnName = ManagedEntityUtils.GetColumnAttribute(() => notaFiscalPropriaVO.Chave).Name;
					emissaoColumnName = ManagedEntityUtils.GetColumnAttribute(() => notaFiscalPropriaVO.DataEmissao).Name;
					valorTotalColumnName = ManagedEntityUtils.GetColumnAttribute(() => notaFiscalPropriaVO.TotalNotaValor).Name;
				}
                else
                {
                    entityType = typeof(Safe.Domain.Contracts.SafeEntity);

					// NotaFiscalPropria
					SafeNotaFiscalPropriaVO notaFiscalPropriaVO = new SafeNotaFiscalPropriaVO();
					databaseName = ManagedEntityUtils.GetColumnAttribute(() => notaFiscalPropriaVO.Serie).Name;
					numeroColumnName = ManagedEntityUtils.GetColumnAttribute(() => notaFiscalPropriaVO.NumeroNF).Name;
					chaveColumnName = ManagedEntityUtils.GetColumnAttribute(() => notaFiscalPropriaVO.NFeNumero).Name;
					emissaoColumnName = ManagedEntityUtils.GetColumnAttribute(() => notaFiscalPropriaVO.Emissao).Name;
					valorTotalColumnName = ManagedEntityUtils.GetColumnAttribute(() => notaFiscalPropriaVO.ValorTotal).Name;
				}

                // One entity manager serves every lookup and update in the first pass.
                using (var em = EntityManagerHelper.CreateEntityManager(entityType))
                {
                    // Planilha
                    foreach (DataRow row in args.TablePlanilha.Rows)
                    {
                        // Cancellation is checked once per sheet row. Any rows already updated
                        // stay committed, and no log file is written when the run stops in this
                        // pass.
                        if (worker.CancellationPending)
                            throw new OperationCanceledException();

						string serie = Convert.ToString(row["SÉRIE"]);
						// Número is parsed as a double, so a non-numeric sheet value throws and
						// ends the whole comparison.
						double numero = Convert.ToDouble(row["NUMERO NOTA FISCAL"]);
						lblStatus.Text = $"[Planilha] Série: {serie} - Número {numero}";

                        // Filtrando registros NotaFiscalPropria
                        dataView.RowFilter = $"{databaseName} = {serie} AND {numeroColumnName} = {numero}";

                        // The filter above inserts série and número without quotes, for example
                        // "<serie column> = 1 AND <numero column> = 123". No match means the
                        // invoice is missing from the loaded table. That includes one that exists
                        // in the database but lies outside the chosen period or filters.
                        if (dataView.Count == 0)
                        {
                            string autorizacao = Convert.ToString(row["DATA EMISSÃO"]);
							string chave = StringUtils.OnlyNumericChars(FormaterUtils.FormatString(Convert.ToString(row["CHAVE DE ACESSO"])));

							// Repeats the ERP choice made by IsZenteBex through the entity type
							// chosen earlier.
							if (entityType == typeof(PelnoDex.Domain.Contracts.PelnoDexEntity))
							{
								NotaFiscalPropriaVO notaFiscalPropria = GetNotaFiscalPropriaElretec(em, serie, numero);

								if (notaFiscalPropria != null)
								{
									// A database invoice found by model 65, série and número is
									// rewritten as rejected. It gets the sheet's situação, the
									// sheet's emission date and the access key reduced to digits.
									RejeitarErroNaoCatalogadoElretec(em, notaFiscalPropria, GetSituacaoLote(row), ConvertibleUtils.ToDateTime(autorizacao), chave);
								}
								else
								{
									// Goes to the "not found in the ERP" section, with the access
									// key reduced to digits.
									lista1.Add($"Modelo: 65 - Série: {serie} - Número: {numero} - Emissão: {autorizacao} - Chave: {chave}");
								}
							}
							else
							{
								SafeNotaFiscalPropriaVO notaFiscalPropria = GetNotaFiscalPropriaSafe(em, serie, numero);

								if (notaFiscalPropria != null)
								{
									RejeitarErroNaoCatalogadoSafe(em, notaFiscalPropria, GetSituacaoLote(row), ConvertibleUtils.ToDateTime(autorizacao), chave);
								}
								else
								{
									lista1.Add($"Modelo: 65 - Série: {serie} - Número: {numero} - Emissão: {autorizacao} - Chave: {chave}");
								}
							}
                        }
                        else
                        {
							// Only the first matching database row is compared. The emission dates
							// are compared by day and the totals exactly, and each differing field
							// adds its own log line.
							string chave = Convert.ToString(dataView[0][chaveColumnName]);
							DateTime emissao = Convert.ToDateTime(dataView[0][emissaoColumnName]).Date;
							decimal notaFiscalTotal = Convert.ToDecimal(dataView[0][valorTotalColumnName]);

							string planChave = StringUtils.OnlyNumericChars(FormaterUtils.FormatString(Convert.ToString(row["CHAVE DE ACESSO"])));
							// The sheet values are parsed with pt-BR rules. The database values
							// use the current culture.
							DateTime planEmissao = Convert.ToDateTime(row["DATA EMISSÃO"], CultureUtils.PT_BR).Date;
							decimal planNotaFiscalTotal = Convert.ToDecimal(row["VALR TOTAL NOTA FISCAL"], CultureUtils.PT_BR);

							if (chave != planChave)
							{
								lista2.Add($"Modelo: 65 - Série: {serie} - Número: {numero} [Chave Acesso diferente: Planilha {planChave} - Sistema Gestor: {chave}]");
							}

							if (emissao != planEmissao)
							{
								lista2.Add($"Modelo: 65 - Série: {serie} - Número: {numero} [Data Emissão diferente: Planilha {FormaterUtils.FormatDate(planEmissao)} - Sistema Gestor: {FormaterUtils.FormatDate(emissao)}]");
							}

                            if (notaFiscalTotal != planNotaFiscalTotal)
							{
								lista2.Add($"Modelo: 65 - Série: {serie} - Número: {numero} [Valor Total Nota diferente: Planilha {FormaterUtils.FormatDecimal(planNotaFiscalTotal)} - Sistema Gestor: {FormaterUtils.FormatDecimal(notaFiscalTotal)}]");
                            }
                        }
                    }
                }

				// Holds the number of divergence lines written. The pass-two count is added to it
				// later, so the log is opened only when at least one line was written.
				int count = lista2.Count;

				if (lista2.Count > 0)
				{
					// Inside this block count is always greater than zero, so the file is opened
					// for appending.
					using (StreamWriter sw = new StreamWriter(fileInfo.FullName, (count > 0), System.Text.Encoding.UTF8))
					{
						sw.WriteLine("");
						sw.WriteLine("*** Notas Fiscais com inconsistências ***");
						sw.WriteLine("");
						foreach (string item in lista2)
						{
							sw.WriteLine(item);
						}
					}
				}

				int count2 = lista1.Count;

				if (lista1.Count > 0)
				{
					using (StreamWriter sw = new StreamWriter(fileInfo.FullName, (count2 > 0), System.Text.Encoding.UTF8))
					{
						sw.WriteLine("");
						sw.WriteLine("*** Notas Fiscais não encontradas no Sistema Gestor ***");
						sw.WriteLine("");
						foreach (string item in lista1)
						{
							sw.WriteLine(item);
						}
					}
				}

				// Procurando Registros não existente na planilha
				dataView = new DataView(args.TablePlanilha);

				// Notas Fiscais não encontradas na Planilha
				lista1 = new List<string>();

				// NotaFiscalPropria
				foreach (DataRow row in args.TableNotaFiscalPropria.Rows)
				{
					// Cancellation here comes after the first two sections are written. The log
					// file exists, but it is not opened, because the result is never set.
					if (worker.CancellationPending)
						throw new OperationCanceledException();

					string serie = Convert.ToString(row[databaseName]);
					double numero = Convert.ToDouble(row[numeroColumnName]);
					lblStatus.Text = $"[Nota Fiscal Própria] Série: {serie} - Número {numero}";

					// Filtrando registros Planilha
					string filter = "1=1";
					// Here the sheet view is filtered by the raw database values, the reverse of
					// the first pass. A database invoice without a matching sheet row is logged as
					// "not found in the sheet".
					filter += string.Format(" AND [SÉRIE] = {0}", serie);
					filter += string.Format(" AND [NUMERO NOTA FISCAL] = {0}", numero);

					dataView.RowFilter = filter;

					if (dataView.Count == 0)
					{
						string autorizacao = Convert.ToString(row[emissaoColumnName]);
						string chave = StringUtils.OnlyNumericChars(FormaterUtils.FormatString(Convert.ToString(row[chaveColumnName])));
						lista1.Add($"Modelo: 65 - Série: {serie} - Número: {numero} - Emissão: {autorizacao} - Chave: {chave}");
					}
				}

				// For example, 2 divergences plus 1 invoice missing from the sheet give count = 3.
				// With count2 = 0, the sum 3 still sets LogFileName.
				count += lista1.Count;

				if (lista1.Count > 0)
				{
					using (StreamWriter sw = new StreamWriter(fileInfo.FullName, true, System.Text.Encoding.UTF8))
					{
						sw.WriteLine("");
						sw.WriteLine("*** Notas Fiscais não encontradas na Planilha ***");
						sw.WriteLine("");
						foreach (string item in lista1)
						{
							sw.WriteLine(item);
						}
					}
				}

				// Null means no line was written, so the completed handler opens nothing.
				result.LogFileName = (count2 + count <= 0) ? null : fileInfo.FullName;
				result.IsCompleted = true;
				e.Result = result;
			}
			catch (Exception ex)
			{
				// A failed update from the first pass lands here and ends the run. Earlier updates
				// stay committed.
				e.Result = ex;
			}
        }
        
        void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                DesbloquearTela();
                Cursor = Cursors.Default;
                
                // This check must come before the general Exception test, because a cancellation
                // is also an Exception and would otherwise be reported as an error.
                if (e.Result is OperationCanceledException)
                    return;

                if (e.Result is Exception ex)
                {
                    ShowError(ex);
                    return;
                }

                if (e.Result is CorrecaoBusinessArgs result)
                {
					if (!StringUtils.IsEmpty(result.LogFileName))
						Process.Start(result.LogFileName);

					if (result.IsCompleted)
					{
						// Reloads the sheet, which in turn reloads the database table, so the
						// grids reflect the invoices just marked as rejected.
						BtnFiltrar_Click(btnFiltrar, EventArgs.Empty);
						ShowInformation("Operação efetuada com sucesso.");
					}
                }
            }
            catch (Exception exception)
            {
                ShowError(exception);
            }
        }

        private void BtnAbortar_Click (object sender, EventArgs e)
        {
            try
            {
                // Only sets CancellationPending. The worker stops at its next row check, and the
                // completed handler then unlocks the screen without a message.
                _backgroundWorker?.CancelAsync();
                btnAbortar.Enabled = false;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

		private void BtnAjuda_Click (object sender, EventArgs e)
		{
			try
			{
				Forms.FrmDetalheEvento.MostrarAjudaPlanilha(this);
			}
			catch (Exception ex)
			{
				ShowError(ex);
			}
		}

		/// <summary>
		/// Looks up one invoice by model "65", série (converted to a double) and número. The three
		/// properties are passed as the field list. The caller treats a null result as not found.
		/// </summary>
		private SafeNotaFiscalPropriaVO GetNotaFiscalPropriaSafe(Veltatec.Data.Framework.Manager.IEntityManager em, string serie, double numero)
		{
			SafeNotaFiscalPropriaVO notaFiscalPropria = new SafeNotaFiscalPropriaVO();
			notaFiscalPropria = EntityUtils.GetEntityByCriteria(em, notaFiscalPropria, ExpressionList.New(
				() => notaFiscalPropria.Modelo,
				() => notaFiscalPropria.Serie,
				() => notaFiscalPropria.NumeroNF), DetachedCriteria.New(
				() => notaFiscalPropria.Modelo == "65",
				() => notaFiscalPropria.Serie == ConvertibleUtils.ToDouble(serie),
				() => notaFiscalPropria.NumeroNF == numero));

			return notaFiscalPropria;
		}

		private void RejeitarErroNaoCatalogadoSafe(Veltatec.Data.Framework.Manager.IEntityManager em, SafeNotaFiscalPropriaVO notaFiscalPropria, string situacao, DateTime emissao, string chave)
		{
			try
			{
				// All field changes for this invoice are committed in one transaction.
				em.BeginTransaction();

				// The state is set to 999 and the reason to the text built by GetSituacaoLote.
				// Emission, posting and exit dates all take the sheet's emission date.
				notaFiscalPropria.Estado = 999;
				notaFiscalPropria.Motivo = situacao;
				notaFiscalPropria.Emissao = emissao;
				notaFiscalPropria.DataLancamento = emissao;
				notaFiscalPropria.Saida = emissao;
				notaFiscalPropria.NFeNumero = chave;
				// Marks contingency only when the emission type read from the access key is
				// offline contingency.
				notaFiscalPropria.NFeContingencia = NFeUtils.GetTipoEmissaoFromChave(chave) == TipoEmissao.ContingenciaOffLine;
				notaFiscalPropria.NFeXml = null;
				notaFiscalPropria.NFeXmlAssinado = null;
				notaFiscalPropria.NFeXMLDestinatario = null;
				notaFiscalPropria.NFeXMLCancelamento = null;
				notaFiscalPropria.NFeXMLInutilizacao = null;
				notaFiscalPropria.NFeRecibo = null;
				notaFiscalPropria.NFeProtocolo = null;
				notaFiscalPropria.NFeProtocoloCancelamento = null;
				notaFiscalPropria.NFeProtocoloInutilizacao = null;
				// Only the properties listed here are saved, so other columns of the record keep
				// their stored values.
				em.Save(notaFiscalPropria, () => notaFiscalPropria.Estado,
					() => notaFiscalPropria.Motivo, () => notaFiscalPropria.Emissao,
					() => notaFiscalPropria.DataLancamento, () => notaFiscalPropria.Saida,
					() => notaFiscalPropria.NFeNumero, () => notaFiscalPropria.NFeContingencia,
					() => notaFiscalPropria.NFeXml, () => notaFiscalPropria.NFeXmlAssinado,
					() => notaFiscalPropria.NFeXMLDestinatario, () => notaFiscalPropria.NFeXMLCancelamento,
					() => notaFiscalPropria.NFeXMLInutilizacao, () => notaFiscalPropria.NFeRecibo,
					() => notaFiscalPropria.NFeProtocolo, () => notaFiscalPropria.NFeProtocoloCancelamento,
					() => notaFiscalPropria.NFeProtocoloInutilizacao);

				em.CommitTransaction();
			}
			catch
			{
				// Rolls back and rethrows. BackgroundWorker_DoWork stores the exception, so one
				// failed invoice ends the whole comparison.
				em.RollbackTransaction();
				throw;
			}
		}

		/// <summary>
		/// Same lookup as the other branch, but série stays text and the model is matched through
		/// Modelo.Id.
		/// </summary>
		private NotaFiscalPropriaVO GetNotaFiscalPropriaElretec(Veltatec.Data.Framework.Manager.IEntityManager em, string serie, double numero)
		{
			NotaFiscalPropriaVO notaFiscalPropria = new NotaFiscalPropriaVO();
			notaFiscalPropria = EntityUtils.GetEntityByCriteria(em, notaFiscalPropria, ExpressionList.New(
				() => notaFiscalPropria.Modelo,
				() => notaFiscalPropria.Serie,
				() => notaFiscalPropria.Numero), DetachedCriteria.New(
				() => notaFiscalPropria.Modelo.Id == "65",
				() => notaFiscalPropria.Serie == serie,
				() => notaFiscalPropria.Numero == numero));

			return notaFiscalPropria;
		}

		private void RejeitarErroNaoCatalogadoElretec(Veltatec.Data.Framework.Manager.IEntityManager em, NotaFiscalPropriaVO notaFiscalPropria, string situacao, DateTime emissao, string chave)
		{
			try
			{
				em.BeginTransaction();

				// Sets the same dates, key and cleared XML and protocol fields as the other
				// branch, but stores no contingency flag.
				notaFiscalPropria.Estado = NotaFiscalPropriaEstado.ErroNaoCatalogado;
				notaFiscalPropria.Motivo = situacao;
				notaFiscalPropria.DataEmissao = emissao;
				notaFiscalPropria.DataLancamento = emissao;
				notaFiscalPropria.DataSaida = emissao;
				notaFiscalPropria.Chave = chave;
				notaFiscalPropria.Xml = null;
				notaFiscalPropria.XmlProcesso = null;
				notaFiscalPropria.XmlCancelamento = null;
				notaFiscalPropria.XmlInutilizacao = null;
				notaFiscalPropria.NumeroRecibo = null;
				notaFiscalPropria.NumeroProtocolo = null;
				notaFiscalPropria.NumeroProtocoloCancelamento = null;
				notaFiscalPropria.NumeroProtocoloInutilizacao = null;
				em.Save(notaFiscalPropria, () => notaFiscalPropria.Estado,
					() => notaFiscalPropria.Motivo, () => notaFiscalPropria.DataEmissao,
					() => notaFiscalPropria.DataLancamento, () => notaFiscalPropria.DataSaida,
					() => notaFiscalPropria.Chave, () => notaFiscalPropria.Xml,
					() => notaFiscalPropria.XmlProcesso, () => notaFiscalPropria.XmlCancelamento,
					() => notaFiscalPropria.XmlInutilizacao, () => notaFiscalPropria.NumeroRecibo,
					() => notaFiscalPropria.NumeroProtocolo, () => notaFiscalPropria.NumeroProtocoloCancelamento,
					() => notaFiscalPropria.NumeroProtocoloInutilizacao);

				em.CommitTransaction();
			}
			catch
			{
				em.RollbackTransaction();
				throw;
			}
		}

		private static string GetSituacaoLote (DataRow row)
		{
			// Builds the reason text from the current time in the current culture, the sheet's
			// situação and a fixed suffix.
			return
				$"{DateTime.Now} - {FormaterUtils.FormatString(Convert.ToString(row["SITUAÇÃO"]))} - Correção Planilha NFC-e SEFAZ";
		}

		#endregion

		#region Bloqueador

		/// <summary>
		/// Passing false locks the screen and passing true unlocks it.
		/// </summary>
		private void BloquerTela () => BloquerDesbloquearTela(false);

        private void DesbloquearTela () => BloquerDesbloquearTela(true);

        private void BloquerDesbloquearTela (bool b)
        {
            // While locked, only the status label and "Abortar" are active. Unlocking enables
            // "Comparar" and "Filtrar" whatever state they had before.
            lblStatus.Visible = !b;
            btnComparar.Enabled = b;
			btnFiltrar.Enabled = b;
			btnSair.Enabled = b;
            btnAbortar.Enabled = !b;
            pnlPlanilha.Enabled = b;
            pnlPeriodo.Enabled = b;
        }

		#endregion

		#region Inner Class

		/// <summary>
		/// Carries the two grid tables into the worker as its single argument.
		/// </summary>
		sealed class DataTableComparerArgs
        {
            public DataTable TablePlanilha { get; set; }
            public DataTable TableNotaFiscalPropria { get; set; }
        }

        /// <summary>
        /// Returned from the worker in e.Result. LogFileName stays null when nothing was logged.
        /// </summary>
        sealed class CorrecaoBusinessArgs
        {
            public string LogFileName { get; set; }
			public bool IsCompleted { get; set; }
        }

        #endregion
    }
}
