/*
 * Pulls master data and operational records from a remote server into the local point-of-sale
 * database, and keeps some environment settings in step with what arrives. Most receive methods
 * pair an entity type with an API resource and go through ReceiveDataCsvFromApi or
 * ReceiveDataMultCsvFromApi. These raise the start event, fetch a CsvResult, write it to a
 * temporary CSV file, bulk-load it into MySQL inside a transaction and then raise the finish
 * event. Table-service records instead arrive from Service as a compressed serialized DataSet and
 * are upserted table by table in OnReceiveDataCompleted. A full receive clears the target table
 * first, while a partial receive only adds or replaces rows; optional callbacks run right after
 * the transaction begins and right before it commits.
 */
using MySql.Data.MySqlClient;
using PelnoDex.PDV.Args;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Business.Cadastros.Promocao;
using PelnoDex.PDV.Business.Operacoes.Abastecimento;
using PelnoDex.PDV.Business.Operacoes.Atendimento;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Business.Operacoes.PreVenda;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Service;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using PelnoDex.PDV.Domain.Entities.Cadastro.Promocao;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model.Models.Cadastros.Produto;
using PelnoDex.PDV.Model.Models.Operacoes.Abastecimento;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using PelnoDex.PDV.Model.Models.Operacoes.PreVenda;
using PelnoDex.PDV.Model.Models.Operacoes.Supervisao;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Integrator.Lib.Enums;
using PelnoDex.PDV.Model.Models.Operacoes.Arquivo;
using PelnoDex.PDV.Model.Models.Operacoes.NotaFiscalPropria;

namespace PelnoDex.PDV.Data.Sync
{
    /// <summary>
    /// Each constructor path reaches Configure before any receive method can run. ReceberProdutos
    /// and ReceberClientes call Configure again to switch between the long and default timeouts
    /// around their requests.
    /// </summary>
    public class ReceiveData : DataSync
    {
        /// <summary>
        /// Raised by OnReceiveDataStarted once per entity, with the entity as sender, after
        /// IsOcupado is set and before the request is sent.
        /// </summary>
        public event EventHandler<SyncDataEventArgs> ReceiveDataStarted;

        /// <summary>
        /// Raised from a finally block in every receive wrapper, so it fires even when the request
        /// or the save failed.
        /// </summary>
        public event EventHandler<SyncDataEventArgs> ReceiveDataFinished;

        /// <summary>
        /// Raised just before rows of an entity are written; in the DataSet path it fires once for
        /// each table in the response.
        /// </summary>
        public event EventHandler<SyncDataEventArgs> SaveDataInit;

        /// <summary>
        /// Carries the affected row count, which is zero when the server returned no data for the
        /// entity.
        /// </summary>
        public event EventHandler<ReceiveDataSaveEventArgs> SaveDataFinally;

        /// <summary>
        /// Read from AppConfig on every access, so each request URL or body uses whatever default
        /// price table AppConfig holds at that moment.
        /// </summary>
        private double TabelaPrecoPadraoId => AppConfig.Venda.TabelaPrecoPadraoId;

        /// <summary>
        /// Static, so every instance shares it. It turns true when any entity receive starts and
        /// false when it finishes. During ReceberTudo it therefore flips once per entity rather
        /// than staying true for the whole batch.
        /// </summary>
        public static bool IsOcupado { get; private set; }

        public static bool PodeReceber { get; set; }

        /// <summary>
        /// Lets callers refuse to start another receive. When busy it passes a waiting message to
        /// onOnupado, which may be null, and it returns the flag itself.
        /// </summary>
        public static bool ChecarSeEstaOcupado(Action<string> onOcupado)
        {
            if (IsOcupado)
            {
                onOcupado?.Invoke("Aguarde o recebimento de dados atual ser finalizado.");
            }
            return IsOcupado;
        }

        /// <summary>
        /// Chains to the int constructor with a timeout of 100000, which also clears stale CSV
        /// files; the busy flag is reset only after that chained call returns.
        /// </summary>
        public ReceiveData() : this(100000)
        {
            IsOcupado = false;
        }

        /// <summary>
        /// Instance field initializers run before any constructor body, so this path is already set
        /// when the int constructor calls ExcluirArquivosCsvs.
        /// </summary>
        private readonly string TEMP_PATH = Path.GetTempPath();

        /// <summary>
        /// Besides setting the timeout, removes CSV files left in the temporary directory by
        /// earlier loads, unless the environment is in intervention mode.
        /// </summary>
        public ReceiveData(int timeout)
        {
            Configure(timeout);
            ExcluirArquivosCsvs();
        }

        /// <summary>
        /// Targets an explicit company and server endpoint with the default timeout. Unlike the int
        /// constructor, it neither clears old CSV files nor touches IsOcupado.
        /// </summary>
        public ReceiveData(int empresaId, string ip, string porta, string diretorioVirtual)
        {
            Configure(DEFAULT_TIME_OUT, empresaId, ip, porta, diretorioVirtual);
        }

        /// <summary>
        /// Runs every receive step in sequence. The partial flag only reaches products and clients;
        /// every other entity is received according to its own method. Each generic receive catches
        /// exceptions and hands them to OnSyncDataError, so whether the sequence goes on after a
        /// failing entity depends on what that handler does.
        /// </summary>
        public void ReceberTudo(bool isRecebimentoParcial)
        {
            ReceberEntidadesConfiguracoes();
            ReceberEntidadesProdutos(isRecebimentoParcial);
            ReceberClientes(isRecebimentoParcial);
            ReceberAbastecimentoBicos();
            ReceberPontosDeVendas();
            ReceberCanaisDeVendas();
            ReceberProdutosAdicionaisCategorias();
            ReceberComandas();
            ReceberLocalizacoesComandas();
            ReceberEntregadores();
            ReceberPortadores();
        }

        /// <summary>
        /// Always refreshes the operator and seller data in the environment after receiving them.
        /// </summary>
        public void ReceberEntidadesConfiguracoes()
        {
            ReceberEntidadesConfiguracoes(true);
        }

        /// <summary>
        /// Receives company parameters first, then people, cash and payment entities.
        /// isAtualizaAmbiente is forwarded only to AtualizarOperador and AtualizarVendedor; every
        /// entity received here uses the full-replace default of ReceiveDataCsvFromApi.
        /// </summary>
        public void ReceberEntidadesConfiguracoes(bool isAtualizaAmbiente)
        {
            ReceberEmpresaParametros();
            ReceberOperadores(isAtualizaAmbiente);
            ReceberVendedores(isAtualizaAmbiente);
            ReceberSupervisores();
            ReceberBiometrias();
            ReceberRegistradoras();
            ReceberTesourarias();
            ReceberContasBancarias();
            ReceberRedesCartoes();
            ReceberBandeirasCartoes();
            ReceberMeiosPagamento();
            ReceberFormasPagamento();
            ReceberCentrosCustos();
        }

        /// <summary>
        /// Defaults to a full receive of all product-related entities.
        /// </summary>
        public void ReceberEntidadesProdutos()
        {
            ReceberEntidadesProdutos(false);
        }

        /// <summary>
        /// A partial receive skips groups, brands, sections, references and kits, and asks
        /// ReceberProdutos for an incremental load. Price tables, prices and promotions are fetched
        /// in every mode.
        /// </summary>
        public void ReceberEntidadesProdutos(bool isRecebimentoParcial)
        {
            if (!isRecebimentoParcial)
            {
                ReceberGrupos();
                ReceberMarcas();
                ReceberSecoes();
            }
            ReceberProdutos(isRecebimentoParcial);
            ReceberTabelaPrecos();
            ReceberPrecos();
            if (!isRecebimentoParcial)
            {
                ReceberProdutoReferencia();
                ReceberProdutoKit();
            }
            ReceberPromocoes();
            ReceberPromocoesScanntech();
        }

        /// <summary>
        /// The flag is set before the event is raised, so handlers already see the receiver as
        /// busy.
        /// </summary>
        private void OnReceiveDataStarted(PdvEntity entity)
        {
            IsOcupado = true;
            ReceiveDataStarted?.Invoke(entity, new SyncDataEventArgs(entity));
        }

        /// <summary>
        /// Clears the busy flag before notifying, so a handler can start another receive from
        /// inside the event.
        /// </summary>
        private void OnReceiveDataFinished(PdvEntity entity)
        {
            IsOcupado = false;
            ReceiveDataFinished?.Invoke(entity, new SyncDataEventArgs(entity));
        }

        /// <summary>
        /// Writes a DataSet response into the local tables in one transaction and returns whether
        /// the final row count is above zero. Each DataTable is matched to an entity through
        /// dictType by its table name, so the dictionary must cover every table the server can
        /// send. An unknown table name aborts and rolls back the whole result, including work done
        /// for earlier tables.
        /// </summary>
        private bool OnReceiveDataCompleted(WsResult wsResult, IDictionary<string, PdvEntity> dictType, Action<IEntityManager> onBeginTransaction)
        {
            byte[] result = null;
            // An error text is thrown before any connection is opened. A null wsResult passes both
            // checks, so the transaction below still runs onBeginTransaction and commits with
            // nothing written; callers that delete rows in that callback therefore end up with
            // those rows removed.
            if (!string.IsNullOrEmpty(wsResult?.Erro))
            {
                throw GetWsException(wsResult);
            }
            if (wsResult?.Result != null)
            {
                // The payload is zipped bytes; once unzipped, they hold a serialized DataSet.
                result = CompressUtils.UnZipToBytes((byte[])wsResult.Result);
            }
            bool isRowsEffected = false;
            PdvEntity entity = null;
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    // The callback runs inside the transaction before any write, so deletions it
                    // makes are rolled back together with the inserts if any table fails.
                    onBeginTransaction?.Invoke(em);
                    if (wsResult?.Count <= 0 || result == null)
                    {
                    }
                    else
                    {
                        int rowsAffected = 0;
                        DataSet ds = Veltatec.Serialization.Serializers.DataSetSerialize.DeserializeDataSet(result);
                        foreach (DataTable dt in ds.Tables)
                        {
                            String tableName = dt.TableName;
                            // Table names may carry a suffix after '#'; for example, "COMANDA#2"
                            // is looked up as "COMANDA". Because index must be above zero, a name
                            // that starts with '#' is looked up unchanged.
                            int index = tableName.IndexOf('#');
                            if (index > 0)
                            {
                                tableName = tableName.Substring(0, index);
                            }
                            if (!dictType.ContainsKey(tableName))
                            {
                                throw new InvalidOperationException(String.Concat("Tabela '", tableName, "' não encontrada."));
                            }
                            // Only the runtime type is taken from the dictionary entry. A fresh
                            // instance is created for each table, and it is what SaveDataInit,
                            // SaveDataFinally and the error wrapper receive.
                            Type entityType = dictType[tableName].GetType();
                            entity = EntityUtils.InitializeEntity<PdvEntity>(entityType) ?? throw new InvalidOperationException(String.Concat("Tipo '", entityType.FullName, "' inválido."));
                            SaveDataInit?.Invoke(entity, new SyncDataEventArgs(entity));
                            // Names are compared in upper case, so server columns match the mapped
                            // columns regardless of case. Columns the entity does not map are left
                            // out of the SELECT, and therefore out of the generated commands.
                            string[] columnsOfType = Configuration.GetColumns(entityType).Select(x => x.Value.Column.Name.ToUpper()).ToArray();
                            StringBuilder selectFields = new StringBuilder();
                            string[] columns = dt.Columns.Cast<DataColumn>().Where(c => columnsOfType.Contains(c.ColumnName.ToUpper())).Select(c => c.ColumnName).ToArray();
                            foreach (string column in columns)
                            {
                                selectFields.AppendFormat("{0},", column);
                            }
                            if (selectFields.Length > 0)
                            {
                                selectFields.Remove(selectFields.Length - 1, 1);
                            }
                            // The SELECT only supplies the table and column list to the command
                            // builder; for example, "SELECT ID,NOME FROM COMANDA" gives an insert
                            // over exactly those two columns.
                            string sql = "SELECT " + selectFields + " FROM " + tableName;
                            var adapter = em.GetAdapter(sql);
                            adapter.InsertCommand = em.GetCommandBuilder(adapter).GetInsertCommand();
                            // executar atualização em Array
                            DataTable dataTable = dt.CloneDataTable();
                            // Upserting is the default. Plain inserts through adapter.Update are
                            // used only when the dictionary holds a single type and that table
                            // currently has no rows. The only dictionary built in this file has
                            // eight entries, so the table-service methods here always take the
                            // upsert branch.
                            bool isRecebimentoParcial = true;
                            if (dictType.Count == 1)
                            {
                                isRecebimentoParcial = EntityUtils.GetCountValue(em, entity, null) != 0;
                            }
                            if (isRecebimentoParcial)
                            {
                                // The same parameter objects are reused for every row: each
                                // iteration overwrites Value from the row's SourceColumn and then
                                // executes with that list. Parameters without a source column keep
                                // whatever value they already had.
                                var parameters = adapter.UpdateCommand.Parameters.Cast<DbParameter>().ToList();
                                for (int i = 0; i < dataTable.Rows.Count; i++)
                                {
                                    var row = dataTable.Rows[i];
                                    foreach (var parameter in parameters.Where(parameter => !string.IsNullOrEmpty(parameter.SourceColumn)))
                                    {
                                        parameter.Value = row[parameter.SourceColumn];
                                    }
                                    string sqlStatement;
                                    // On Firebird the insert text is turned into an UPDATE OR
                                    // INSERT statement. For example, "INSERT INTO COMANDA
                                    // (ID,NOME) VALUES (...)" with key field ID becomes "UPDATE OR
                                    // INSERT INTO COMANDA (ID,NOME) VALUES (...) MATCHING (ID)".
                                    // The key list is rebuilt for every row.
                                    if (IsFirebirdDialect)
                                    {
                                        var keyFields = Configuration.GetKeyFields(entity);
                                        // Joins the key field names with a trailing comma, e.g.
                                        // "ID,EMPRESA_ID,"; the comma is stripped below, and an
                                        // empty result means the entity has no mapped key.
                                        string keys = keyFields.Aggregate(
                                            "",
                                            ((current, field) => current + (field.Key + ",")));
                                        if (string.IsNullOrEmpty(keys))
                                        {
                                            throw new InvalidOperationException(String.Concat("Chave primária da tabela '", tableName, "' não encontrada."));
                                        }
                                        keys = keys.Substring(0, keys.Length - 1);
                                        sqlStatement = String.Format("UPDATE OR {0} MATCHING ({1})", adapter.InsertCommand.CommandText, keys);
                                    }
                                    else if (IsMySqlDialect)
                                    {
                                        // On MySQL the assignment list between SET and WHERE in
                                        // the update command is appended as ON DUPLICATE KEY
                                        // UPDATE. For example, "UPDATE T SET NOME=@p2 WHERE
                                        // ID=@p1" contributes "NOME=@p2". The statement runs with
                                        // the update command's parameter list, so it only binds
                                        // when the insert text uses the same parameter names.
                                        String values = adapter.UpdateCommand.CommandText.Substring(adapter.UpdateCommand.CommandText.IndexOf("SET") + 3);
                                        if (values.Contains("WHERE"))
                                        {
                                            values = values.Substring(0, values.IndexOf("WHERE")).Trim();
                                        }
                                        sqlStatement = String.Format("{0} ON DUPLICATE KEY UPDATE {1}", adapter.InsertCommand.CommandText, values);
                                    }
                                    else
                                    {
                                        // Any other database dialect stops the whole result and
                                        // triggers the rollback below.
                                        throw new NotSupportedException("UPDATE OR INSERT");
                                    }
                                    rowsAffected += em.ExecuteStatement(sqlStatement, parameters);
                                }
                            }
                            else
                            {
                                // Insert-only path: the cloned table is pushed through the
                                // adapter, whose InsertCommand was assigned above.
                                rowsAffected = adapter.Update(dataTable);
                            }
                            SaveDataFinally?.Invoke(entity, new ReceiveDataSaveEventArgs(entity, rowsAffected));
                        }
                        // Only the count standing after the last table decides the return value.
                        // The upsert branch accumulates across tables, while the insert branch
                        // replaces the count with that table's result.
                        isRowsEffected = rowsAffected > 0;
                    }
                    em.CommitTransaction();
                }
                catch (Exception e)
                {
                    // Every failure rolls back all tables and the callback's deletions, then
                    // rethrows wrapped with the entity being processed; that entity is null if the
                    // failure came before the first table.
                    em.RollbackTransaction();
                    throw GetWsException(e, entity);
                }
            }
            return isRowsEffected;
        }

        /// <summary>
        /// Used when the server returned no CSV at all. A full receive deletes every row of the
        /// entity, while a partial one leaves the table alone. Both callbacks still run inside the
        /// transaction, so cleanups such as orphan image removal happen anyway. SaveDataFinally
        /// reports zero only after a successful commit.
        /// </summary>
        private void ConcluirRecebimentoSemDadosCsv(PdvEntity entity, bool isRecebimentoParcial, Action<IEntityManager> onBeginTransaction, Action<IEntityManager> onComitTransaction)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                SaveDataInit?.Invoke(entity, new SyncDataEventArgs(entity));
                try
                {
                    em.BeginTransaction();
                    onBeginTransaction?.Invoke(em);
                    if (!isRecebimentoParcial)
                    {
                        em.DeleteAll(entity);
                    }
                    onComitTransaction?.Invoke(em);
                    em.CommitTransaction();
                }
                catch (Exception e)
                {
                    em.RollbackTransaction();
                    throw GetWsException(e, entity);
                }
                SaveDataFinally?.Invoke(entity, new ReceiveDataSaveEventArgs(entity, 0));
            }
        }

        /// <summary>
        /// Loads one CSV into the entity's table and returns the number of rows the bulk loader
        /// reports. The text is first written to a file in the temporary directory, because the
        /// loader reads from a file rather than from memory.
        /// </summary>
        private int GravarDadosRecebidosCsv(PdvEntity entity, CsvResult csvResult, bool isRecebimentoParcial, Action<IEntityManager> onBeginTransaction, Action<IEntityManager> onComitTransaction)
        {
            String tableName = entity.TableAttribute.Name;
            string fileNane = CriarArquivoCsv(csvResult.Name, csvResult.Csv);
            // Empty CSV text creates no file, because CriarArquivoCsv returns null. The loader is
            // then skipped, but CarregarBulkCsv still clears the table on a full receive and runs
            // both callbacks.
            if (String.IsNullOrEmpty(fileNane) || String.IsNullOrEmpty(csvResult.Csv))
            {
                return CarregarBulkCsv(fileNane, tableName, null);
            }
            //
            int firstNewLine = csvResult.Csv.IndexOf(csvResult.NewLine);
            if (firstNewLine < 0)
            {
                throw GetWsException(String.Concat("Resultado de '", csvResult.Name, "' com CSV inválido."));
            }
            // Delimiter is a string, since it is also assigned to FieldTerminator; Convert.ToChar
            // accepts it only when it is exactly one character and otherwise throws
            // FormatException.
            char delimiter = Convert.ToChar(csvResult.Delimiter);
            string[] headers = csvResult.Csv.Substring(0, firstNewLine).Split(delimiter);
            string[] expressions = new string[headers.Length];
            // For the header "ID;NOME" with ';', the columns become "@ID" and "@NOME", and the
            // expressions become "ID=IF(@ID='',NULL,@ID)" and "NOME=IF(@NOME='',NULL,@NOME)". Each
            // field is read into a user variable, and empty text is stored as NULL.
            for (int i = 0; i < headers.Length; i++)
            {
                string field = headers[i];
                headers[i] = String.Concat("@", field);
                expressions[i] = String.Format("{0}=IF(@{0}='',NULL,@{0})", field);
            }
            return CarregarBulkCsv(fileNane, tableName, connection =>
            {
                // Runs on the entity manager's connection inside its transaction, so the
                // connection must be a MySqlConnection. Local makes the loader read the file from
                // this machine, Replace overwrites rows whose unique key already exists, which is
                // what lets a partial receive act as an upsert, and the first line is skipped as
                // the header.
                MySqlBulkLoader mySqlBulkLoader = new MySqlBulkLoader((MySqlConnection)connection)
                {
                    TableName = tableName,
                    FieldTerminator = csvResult.Delimiter,
                    LineTerminator = csvResult.NewLine,
                    FileName = fileNane,
                    Local = true,
                    ConflictOption = MySqlBulkLoaderConflictOption.Replace,
                    NumberOfLinesToSkip = 1
                };
                mySqlBulkLoader.Columns.AddRange(headers);
                mySqlBulkLoader.Expressions.AddRange(expressions);
                return mySqlBulkLoader.Load();
            });

            // Makes sure the temporary directory exists and returns null for empty content.
            // Otherwise it writes the text to "<name>.csv" in that directory and returns the full
            // path.
            string CriarArquivoCsv(string pName, string pCsv)
            {
                CriarTempPath();
                if (String.IsNullOrEmpty(pCsv))
                {
                    return null;
                }
                // A trailing separator is added so the prefix check below does not accept a
                // sibling directory whose name merely starts with the same text.
                string basePath = Path.GetFullPath(TEMP_PATH);
                if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    basePath += Path.DirectorySeparatorChar;
                }
                string result;
                try
                {
                    result = Path.GetFullPath(Path.Combine(basePath, pName + ".csv"));
                }
                catch (Exception x)
                {
                    throw new InvalidOperationException(String.Concat("Nome de CSV '", pName, "' inválido."), x);
                }
                // Names that resolve outside the temporary directory, for example through ".."
                // segments or a rooted path, are rejected before anything is written.
                if (!result.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidOperationException(String.Concat("Nome de CSV '", pName, "' inválido."));
                }
                try
                {
                    // Overwrites any earlier file with the same name; with no encoding given,
                    // File.WriteAllText writes UTF-8.
                    File.WriteAllText(result, pCsv);
                }
                catch (Exception x)
                {
                    throw new InvalidOperationException(String.Concat("Falha ao gravar CSV '", result, "'.", NewLine(1), x.Message), x);
                }
                return result;
            }

            // Shares isRecebimentoParcial and both callbacks with the enclosing method. On a
            // partial receive with no loader and no callbacks there is nothing to do, so it
            // returns zero without opening a connection.
            int CarregarBulkCsv(string pFileName, string pTableName, Func<IDbConnection, int> loadBulk)
            {
                int result = 0;
                if (isRecebimentoParcial && onBeginTransaction == null && loadBulk == null && onComitTransaction == null)
                {
                    ExcluirArquivoCsv();
                    return result;
                }
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
                {
                    try
                    {
                        em.BeginTransaction();
                        onBeginTransaction?.Invoke(em);
                        // Clearing the table in the same transaction as the load means a failed
                        // load restores the previous rows.
                        if (!isRecebimentoParcial)
                        {
                            em.ExecuteStatement("DELETE FROM " + pTableName + ";");
                        }
                        // A null loader, used for empty CSV text, counts as zero rows.
                        result = loadBulk?.Invoke(em.Connection) ?? 0;
                        onComitTransaction?.Invoke(em);
                        em.CommitTransaction();
                    }
                    catch (Exception e)
                    {
                        // The rollback undoes the delete, the load and any callback work; the
                        // error is wrapped with the table name. The temporary file is removed only
                        // after a successful commit, so on this path it stays on disk.
                        em.RollbackTransaction();
                        throw GetWsException(e, pTableName);
                    }
                }
                ExcluirArquivoCsv();
                return result;

                // In intervention mode the CSV files are kept on disk; a null file name is ignored
                // by ExcluirArquivo.
                void ExcluirArquivoCsv()
                {
                    if (!AppConfig.Ambiente.IsModoIntervencao)
                    {
                        ExcluirArquivo(pFileName);
                    }
                }
            }
        }

        /// <summary>
        /// Each CSV in the list is mapped to its own entity through DataSyncHelper.GetEntity and
        /// loaded in its own transaction. Earlier CSVs stay committed if a later one fails, and the
        /// row counts are summed; for example, loads of 3 and 5 rows return 8.
        /// </summary>
        private int GravarDadosRecebidosCsv(IList<CsvResult> csvResultList, bool isRecebimentoParcial, Action<IEntityManager> onBeginTransaction, Action<IEntityManager> onComitTransaction)
        {
            int sum = 0;
            foreach (var csvResult in csvResultList)
            {
                PdvEntity entity = DataSyncHelper.GetEntity(csvResult);
                sum += GravarDadosRecebidosCsv(entity, csvResult, isRecebimentoParcial, onBeginTransaction, onComitTransaction);
            }
            return sum;
        }

        /// <summary>
        /// GET wrapper for a single CSV. The new T instance only identifies the entity for events
        /// and for the table to load. An exception is handed to OnSyncDataError instead of leaving
        /// this method, and the return value is then zero.
        /// </summary>
        private int ReceiveDataCsvFromApi<T>(string resource, bool isRecebimentoParcial = false, Action<IEntityManager> onBeginTransaction = null, Action<IEntityManager> onComitTransaction = null) where T : PdvEntity
        {
            T entity = TypeUtils.New<T>();
            int result = 0;
            try
            {
                OnReceiveDataStarted(entity);
                var csvResult = GetAsModel<CsvResult>(resource);
                result = OnReceiveDataCsvFromApiCompleted(csvResult, entity, isRecebimentoParcial, onBeginTransaction, onComitTransaction);
            }
            catch (Exception e)
            {
                OnSyncDataError(e, entity);
            }
            finally
            {
                OnReceiveDataFinished(entity);
            }
            return result;
        }

        /// <summary>
        /// Same flow as the GET wrapper, but obj is posted as the request body; callers use it to
        /// send lists of ids.
        /// </summary>
        private int ReceiveDataCsvFromApi<T>(string resource, object obj, bool isRecebimentoParcial = false, Action<IEntityManager> onBeginTransaction = null, Action<IEntityManager> onComitTransaction = null) where T : PdvEntity
        {
            T entity = TypeUtils.New<T>();
            int result = 0;
            try
            {
                OnReceiveDataStarted(entity);
                var csvResult = PostAsModel<CsvResult>(resource, obj);
                result = OnReceiveDataCsvFromApiCompleted(csvResult, entity, isRecebimentoParcial, onBeginTransaction, onComitTransaction);
            }
            catch (Exception e)
            {
                OnSyncDataError(e, entity);
            }
            finally
            {
                OnReceiveDataFinished(entity);
            }
            return result;
        }

        /// <summary>
        /// GET wrapper for a list of CSVs. It always loads as a partial receive without callbacks,
        /// so callers that need a replacement delete local rows before calling, outside the load's
        /// transaction.
        /// </summary>
        private int ReceiveDataMultCsvFromApi<T>(string resource) where T : PdvEntity
        {
            T entity = TypeUtils.New<T>();
            int result = 0;
            try
            {
                OnReceiveDataStarted(entity);
                var csvResultList = GetAsModel<IList<CsvResult>>(resource);
                result = OnReceiveDataCsvFromApiCompleted(csvResultList, entity);
            }
            catch (Exception e)
            {
                OnSyncDataError(e, entity);
            }
            finally
            {
                OnReceiveDataFinished(entity);
            }
            return result;
        }

        /// <summary>
        /// POST variant of the list wrapper; obj carries the request filters.
        /// </summary>
        private int ReceiveDataMultCsvFromApi<T>(string resource, object obj) where T : PdvEntity
        {
            T entity = TypeUtils.New<T>();
            int result = 0;
            try
            {
                OnReceiveDataStarted(entity);
                var csvResultList = PostAsModel<IList<CsvResult>>(resource, obj);
                result = OnReceiveDataCsvFromApiCompleted(csvResultList, entity);
            }
            catch (Exception e)
            {
                OnSyncDataError(e, entity);
            }
            finally
            {
                OnReceiveDataFinished(entity);
            }
            return result;
        }

        /// <summary>
        /// A null CSV result goes to ConcluirRecebimentoSemDadosCsv, which raises its own save
        /// events. Otherwise the save events wrap GravarDadosRecebidosCsv and report its row count.
        /// </summary>
        private int OnReceiveDataCsvFromApiCompleted(CsvResult csvResult, PdvEntity entity, bool isRecebimentoParcial, Action<IEntityManager> onBeginTransaction, Action<IEntityManager> onComitTransaction)
        {
            if (csvResult == null)
            {
                ConcluirRecebimentoSemDadosCsv(entity, isRecebimentoParcial, onBeginTransaction, onComitTransaction);
                return 0;
            }
            SaveDataInit?.Invoke(entity, new SyncDataEventArgs(entity));
            int rowsAffected = GravarDadosRecebidosCsv(entity, csvResult, isRecebimentoParcial, onBeginTransaction, onComitTransaction);
            SaveDataFinally?.Invoke(entity, new ReceiveDataSaveEventArgs(entity, rowsAffected));
            return rowsAffected;
        }

        /// <summary>
        /// A null list and an empty list are treated alike: a partial completion that deletes
        /// nothing and reports zero rows.
        /// </summary>
        private int OnReceiveDataCsvFromApiCompleted(IList<CsvResult> csvResultList, PdvEntity entity)
        {
            if (csvResultList == null || csvResultList.Count == 0)
            {
                ConcluirRecebimentoSemDadosCsv(entity, true, null, null);
                return 0;
            }
            SaveDataInit?.Invoke(entity, new SyncDataEventArgs(entity));
            int rowsAffected = GravarDadosRecebidosCsv(csvResultList, true, null, null);
            SaveDataFinally?.Invoke(entity, new ReceiveDataSaveEventArgs(entity, rowsAffected));
            return rowsAffected;
        }

        private void ReceberOperadores(bool isAtualizaAmbiente)
        {
            // Uses the full-replace default; the environment refresh below runs even when this
            // receive failed and was handled by OnSyncDataError.
            ReceiveDataCsvFromApi<OperadorVO>("operador/operadores");
            AppConfig.Ambiente.AtualizarOperador(isAtualizaAmbiente);
        }

        public async Task<IList<Model.Models.Cadastros.Operador.Operador>> ReceiveOperadoresCargaAsync()
        {
            // Returns the operator models directly; nothing is stored locally.
            return await GetAsModelAsync<IList<Model.Models.Cadastros.Operador.Operador>>("operador/operadoresCarga");
        }

        public (bool Contem, Model.Models.Cadastros.Operador.OperadorCarga Carga) ChecarSeContemCargaOperador()
        {
            // In intervention or inoperative mode no request is made and the result is (false,
            // null).
            if (AppConfig.Ambiente.IsModoIntervencao || AppConfig.Ambiente.IsModoInoperante)
            {
                return (false, null);
            }
            var operadorCarga = GetAsModel<Model.Models.Cadastros.Operador.OperadorCarga>("operador/checarCarga");
            // A null response counts as having nothing to receive; otherwise any one of the three
            // flags is enough.
            bool contem = operadorCarga != null && (operadorCarga.IsReceberConfiguracoes || operadorCarga.IsReceberProdutos || operadorCarga.IsReceberClientes);
            return (contem, operadorCarga);
        }

        public void ConfirmarRecebimentoCargaOperador()
        {
            // Skipped in the same two modes as ChecarSeContemCargaOperador, so confirmation is
            // never sent when the check was not made.
            if (AppConfig.Ambiente.IsModoIntervencao || AppConfig.Ambiente.IsModoInoperante)
            {
                return;
            }
            Post("operador/confirmarCarga");
        }

        private void ReceberVendedores(bool isAtualizaAmbiente)
        {
            ReceiveDataCsvFromApi<VendedorVO>("vendedor/vendedores");
            AppConfig.Ambiente.AtualizarVendedor(isAtualizaAmbiente);
        }

        private void ReceberSupervisores()
        {
            ReceiveDataCsvFromApi<SupervisorVO>("supervisor/supervisores");
        }

        public int ReceberRegistradoras()
        {
            // Returns the number of rows loaded, or zero when the server sent nothing or the
            // receive failed.
            return ReceiveDataCsvFromApi<FinanceiroRegistradoraVO>("registradora/registradoras");
        }

        private void ReceberTesourarias()
        {
            ReceiveDataCsvFromApi<FinanceiroTesourariaVO>("tesouraria/tesourarias");
        }

        private void ReceberContasBancarias()
        {
            ReceiveDataCsvFromApi<FinanceiroContaBancariaVO>("contaBancaria/contasBancarias");
        }

        private void ReceberRedesCartoes()
        {
            ReceiveDataCsvFromApi<FinanceiroRedeCartaoVO>("redeCartao/redes");
        }

        private void ReceberBandeirasCartoes()
        {
            ReceiveDataCsvFromApi<FinanceiroBandeiraCartaoVO>("bandeiraCartao/bandeiras");
        }

        private void ReceberMeiosPagamento()
        {
            ReceiveDataCsvFromApi<FinanceiroMeioPagamentoVO>("formaPagamento/meiosPagamentos");
        }

        private void ReceberFormasPagamento()
        {
            ReceiveDataCsvFromApi<FinanceiroFormaPagamentoVO>("formaPagamento/formasPagamentos");
        }

        private void ReceberCentrosCustos()
        {
            ReceiveDataCsvFromApi<FinanceiroCentroCustoGestorVO>("centroCusto/centrosCustos");
        }

        public void ReceberGrupos()
        {
            ReceiveDataCsvFromApi<ProdutoGrupoVO>("produto/grupos");
        }

        public void ReceberMarcas()
        {
            ReceiveDataCsvFromApi<ProdutoMarcaVO>("produto/marcas");
        }

        public void ReceberSecoes()
        {
            ReceiveDataCsvFromApi<ProdutoSecaoVO>("produto/secoes");
        }

        private void ReceberProdutoReferencia()
        {
            ReceiveDataCsvFromApi<ProdutoReferenciaVO>("produto/referencias");
        }

        private void ReceberProdutoKit()
        {
            ReceiveDataCsvFromApi<ProdutoKitVO>("produto/kits");
        }

        public void ReceberProdutos(bool isRecebimentoParcial)
        {
            try
            {
                // The longer timeout applies only to this request. The finally block restores
                // DEFAULT_TIME_OUT, whatever timeout was set when the instance was built.
                Configure(LONG_TIME_OUT);
                var maxDataHoraUltimaAtualizacao = isRecebimentoParcial ? ProdutoBusiness.GetMaxDataHoraUltimaAtualizacao() : (DateTime?)null;
                // An incremental receive is only possible when local products have a last-update
                // timestamp; with an empty table the request silently becomes a full receive.
                isRecebimentoParcial = maxDataHoraUltimaAtualizacao.HasValue;
                // The URL carries the default price table id and the timestamp formatted as
                // yyyyMMddHHmmss. The commit callback removes orphaned product images inside the
                // same transaction as the load.
                ReceiveDataCsvFromApi<ProdutoVO>($"produto/produtos/{TabelaPrecoPadraoId}/{FormaterUtils.FormatDate(maxDataHoraUltimaAtualizacao, "yyyyMMddHHmmss")}", isRecebimentoParcial, null,
                    em =>
                    {
                        ProdutoBusiness.DeleteAllProdutoImagemOrfao(em);
                    });
            }
            finally
            {
                Configure(DEFAULT_TIME_OUT);
            }
        }

        public bool ReceberProduto(double produtoId)
        {
            // Partial receive, so other products are untouched; returns true when at least one row
            // was loaded.
            return ReceiveDataCsvFromApi<ProdutoVO>($"produto/produtoPorId/{TabelaPrecoPadraoId}/{produtoId}", true) > 0;
        }

        private void ReceberTabelaPrecos()
        {
            // A full receive: price rows per product are deleted and the price table is cleared at
            // the start. The default price table is refreshed before commit, all in one
            // transaction.
            ReceiveDataCsvFromApi<TabelaPrecoVO>("produto/tabelasPrecos", false,
                em =>
                {
                    ProdutoBusiness.DeleteAllProdutoTabelaPreco(em);
                },
                a =>
                {
                    AppConfig.Ambiente.AtualizarTabelaPrecoPadrao();
                });
        }

        private void ReceberPrecos()
        {
            // Prices are fetched only when price tables are enabled, and are then fully replaced.
            if (AppConfig.Venda.IsHabilitaTabelaPreco)
            {
                ReceiveDataCsvFromApi<ProdutoTabelaPrecoVO>("produto/precos");
            }
        }

        public IList<ProdutoAdicionalCategoriaItem> GetProdutoAdicionalCategoriaItens(double categoriaId)
        {
            // Returns the category items directly; nothing is written to the local database.
            return GetAsModel<IList<ProdutoAdicionalCategoriaItem>>($"produtoAdicional/itens/{categoriaId}");
        }

        public IList<ProdutoAdicionalCategoriaItem> GetProdutoAdicionalCategoriaModificadorItens(double categoriaId, double categoriaModificadorId)
        {
            return GetAsModel<IList<ProdutoAdicionalCategoriaItem>>($"produtoAdicional/modificadoresItens/{categoriaId}/{categoriaModificadorId}");
        }

        public bool ReceberProdutoEstoque(double produtoId)
        {
            // Posts a one-element id array; the returned stock values are applied locally before
            // counting them.
            var estoques = PostAsModel<List<ExpandoObject>>("produto/estoques", new[] { produtoId });
            ProdutoBusiness.AlterarEstoqueAtual(estoques);
            return estoques.Count > 0;
        }

        /// <summary>
        /// Sends the local checksum only when local image bytes exist, so a missing image always
        /// asks for the full picture. When the server's checksum differs, the product's checksum,
        /// the stored image and the file on disk are updated and the new bytes are returned;
        /// otherwise the local bytes are returned. Any failure yields an empty array instead of an
        /// exception.
        /// </summary>
        public byte[] ReceberProdutoImagem(ProdutoVO produto)
        {
            try
            {
                var imagem = ProdutoBusiness.GetProdutoImagem(produto) ?? new ProdutoImagemVO { ProdutoId = produto.Id };
                string checksum = (imagem.Imagem == null ? null : produto.ImagemChecksum);
                var result = GetAsModel<ArquivoImageResponse>($"produto/imagem/{produto.Id}/{checksum}");
                string novoChecksum = result.Checksum;
                if (novoChecksum != checksum)
                {
                    produto.ImagemChecksum = novoChecksum;
                    byte[] bytes = result.Imagem;
                    ProdutoBusiness.AlterarImagem(imagem, bytes, novoChecksum);
                    ProdutoHelper.SalvarProdutoImagem(novoChecksum, bytes);
                    return bytes;
                }
                return imagem.Imagem;
            }
            catch
            {
                return new byte[0];
            }
        }

        /// <summary>
        /// Same checksum flow as ReceberProdutoImagem, applied to product group images; failures
        /// also return an empty array.
        /// </summary>
        public byte[] ReceberProdutoGrupoImagem(ProdutoGrupoVO grupo)
        {
            try
            {
                var imagem = ProdutoGrupoBusiness.GetProdutoGrupoImagem(grupo) ?? new ProdutoGrupoImagemVO { GrupoId = grupo.Id };
                string checksum = (imagem.Imagem == null ? null : grupo.ImagemChecksum);
                var result = GetAsModel<ArquivoImageResponse>($"produto/grupoImagem/{grupo.Id}/{checksum}");
                string novoChecksum = result.Checksum;
                if (novoChecksum != checksum)
                {
                    grupo.ImagemChecksum = novoChecksum;
                    byte[] bytes = result.Imagem;
                    ProdutoGrupoBusiness.AlterarImagem(imagem, bytes, novoChecksum);
                    ProdutoHelper.SalvarProdutoGrupoImagem(novoChecksum, bytes);
                    return bytes;
                }
                return imagem.Imagem;
            }
            catch
            {
                return new byte[0];
            }
        }

        public void ReceberClientes()
        {
            // Defaults to a full receive of clients.
            ReceberClientes(false);
        }

        public void ReceberClientes(bool isRecebimentoParcial)
        {
            try
            {
                // Switches to the long timeout for this request only; it is restored to the
                // default in the finally block.
                Configure(LONG_TIME_OUT);
                var maxDataHoraUltimaAtualizacao = isRecebimentoParcial ? ClienteBusiness.GetMaxDataHoraUltimaAtualizacao() : (DateTime?)null;
                // As with products, a partial receive falls back to full when no local last-update
                // timestamp exists. Orphaned client images are removed before commit.
                isRecebimentoParcial = maxDataHoraUltimaAtualizacao.HasValue;

                ReceiveDataCsvFromApi<ClienteVO>("cliente/clientes/" + FormaterUtils.FormatDate(maxDataHoraUltimaAtualizacao, "yyyyMMddHHmmss"), isRecebimentoParcial, null,
                    em =>
                    {
                        ClienteBusiness.DeleteAllClienteImagemOrfao(em);
                    });
            }
            finally
            {
                Configure(DEFAULT_TIME_OUT);
            }
        }

        public bool ReceberClientePorCpfCnpj(string cpfCnpj)
        {
            // Partial receive of matching clients; true when at least one row was loaded.
            return ReceiveDataCsvFromApi<ClienteVO>("cliente/clientesPorCpfCnpj/" + cpfCnpj, true) > 0;
        }

        public bool ReceberClientePorFone(string fone)
        {
            return ReceiveDataCsvFromApi<ClienteVO>("cliente/clientesPorFone/" + fone, true) > 0;
        }

        public IList<Model.Models.Cadastros.Cliente.ClienteComprador> ReceberClienteCompradoresPorFone(string fone)
        {
            return GetAsModel<IList<Model.Models.Cadastros.Cliente.ClienteComprador>>("cliente/compradoresPorFone/" + fone);
        }

        public IList<Model.Models.Cadastros.Cliente.ClienteHistoricoCheque> ReceberClienteHistoricosChequesPorCpfCnpj(string cpfCnpj)
        {
            return GetAsModel<IList<Model.Models.Cadastros.Cliente.ClienteHistoricoCheque>>("cliente/historicosChequesPorCpfCnp/" + cpfCnpj);
        }

        public IList<Model.Models.Cadastros.Cliente.ClienteEndereco> ReceberClienteEnderecos(double clienteId)
        {
            return GetAsModel<IList<Model.Models.Cadastros.Cliente.ClienteEndereco>>($"cliente/enderecos/{clienteId}");
        }

        public IList<Model.Models.Cadastros.Cliente.ClienteEnderecoTipo> ReceberClienteEnderecoTipos()
        {
            return GetAsModel<IList<Model.Models.Cadastros.Cliente.ClienteEnderecoTipo>>("cliente/enderecosTipos");
        }

        public bool ReceberClientesFinanceiros(IList<double> clientesIds)
        {
            // An empty id list returns false without contacting the server.
            if (clientesIds.Count == 0)
            {
                return false;
            }
            var list = PostAsModel<IList<Model.Models.Cadastros.Cliente.ClienteFinanceiro>>("cliente/financeiros", clientesIds);
            // Each returned client's financial figures are written locally one by one; the result
            // is true when the server returned any client.
            foreach (var cliente in list)
            {
                ClienteBusiness.AlterarFinanceiro(cliente.Id, cliente.Limite, cliente.Credito, cliente.ValorTitulosEmAberto, cliente.PrimeiroVencimento, cliente.UltimoVencimento, cliente.Estado);
            }
            return list.Count > 0;
        }

        /// <summary>
        /// Same checksum logic as the product image, but without a catch, so request or storage
        /// errors reach the caller.
        /// </summary>
        public byte[] ReceberClienteImagem(ClienteVO cliente)
        {
            var imagem = ClienteBusiness.GetClienteImagem(cliente) ?? new ClienteImagemVO { ClienteId = (double)cliente.Id };
            string checksum = (imagem.Imagem == null ? null : cliente.ImagemChecksum);
            var result = GetAsModel<ArquivoImageResponse>($"cliente/imagem/{cliente.Id}/{checksum}");
            string novoChecksum = result.Checksum;
            if (novoChecksum != checksum)
            {
                cliente.ImagemChecksum = novoChecksum;
                byte[] bytes = result.Imagem;
                ClienteBusiness.AlterarClienteImagem(imagem, bytes, novoChecksum);
                ClienteHelper.SalvarImagem(novoChecksum, bytes);
                return bytes;
            }
            return imagem.Imagem;
        }

        public void ReceberPortadores()
        {
            // Portadores are received only when receivables are enabled in AppConfig.
            if (!AppConfig.Recebimento.IsHabilita)
            {
                return;
            }
            ReceiveDataCsvFromApi<FinanceiroPortadorVO>("contasReceber/portadores");
        }

        public int ReceberContasReceber(double clienteId)
        {
            // Local receivables of the client are deleted before the request and outside the
            // load's transaction, so they stay deleted if the request fails.
            FinanceiroContasReceberBusiness.DeleteContasReceberPorClienteId(clienteId);
            return ReceiveDataMultCsvFromApi<FinanceiroContasReceberVO>($"contasReceber/titulosEmAberto/{clienteId}");
        }

        public bool ChecarSeContemChequeDevolvido(string cpfCnpj)
        {
            return GetAsModel<bool>("chequesReceber/checarSeContemChequeDevolvido/" + cpfCnpj);
        }

        public double ReceberNFCeUltimoNumero(string serie)
        {
            // The serie is appended to a fixed resource path; the server's last issued number is
            // returned as a double.
            return GetAsModel<double>("notaFiscalPropria/ultimoNumero/65/" + serie);
        }

        public void AtualizarUltimoNumeroNFCe(string serie)
        {
            var x = ReceberNFCeUltimoNumero(serie);
            var y = NfeBusiness.GetNfceUltimoNumero();
            // Only ever raises the local number. With a server value of 120 and a local 118, 120
            // is stored and company preferences are refreshed; with a local 125 nothing changes.
            if (y < x)
            {
                NfeBusiness.AtualizarNfceUltimoNumero(x);
                AppConfig.Ambiente.AtualizarEmpresaPreferences();
            }
        }

        public IList<NFePendenteDtoResult> GetNFesPendentes()
        {
            return GetAsModel<IList<NFePendenteDtoResult>>("notaFiscalPropria/nfesPendentes/65");
        }

        private void ReceberEmpresaParametros()
        {
            // Company preferences are refreshed after the receive, whether or not it succeeded.
            ReceiveDataCsvFromApi<SistemaEmpresaParametroVO>("parametro/empresa");
            AppConfig.Ambiente.AtualizarEmpresaPreferences();
        }

        public IList<Model.Models.Cadastros.Empresa.PdvParametro> ReceberPdvParametros(int? configId)
        {
            // A null configId is interpolated as empty text, giving the path "parametro/pdv/".
            return GetAsModel<IList<Model.Models.Cadastros.Empresa.PdvParametro>>($"parametro/pdv/{configId}");
        }

        /// <summary>
        /// Throws the returned message when the check failed for any reason, including network
        /// errors, or when the system is blocked.
        /// </summary>
        public void ChecarValidarLiberacaoSistema()
        {
            (var sucesso, var bloqueado, var mensagem) = ChecarLiberacaoSistema();
            if (!sucesso || bloqueado)
            {
                throw new InvalidOperationException(mensagem);
            }
        }

        /// <summary>
        /// Any exception yields (false, false, message): not successful, but not blocked either.
        /// The environment's blocked state is updated only when the server answered.
        /// </summary>
        public (bool Sucesso, bool Bloqueado, string Mensagem) ChecarLiberacaoSistema()
        {
            bool isSucesso;
            bool isBloqueado;
            string mensagem;
            try
            {
                (var result, var gestor) = GetAsModelWithApplicationType<Model.Models.Operacoes.Liberacao.LiberacaoSistemaDtoResponse>("liberacaoSistema/checarLiberacao");
                BloquearDesbloquearAmbiente(result, gestor);
                isBloqueado = !result.IsLiberado;
                mensagem = result.Mensagem;
                isSucesso = true;
            }
            catch (Exception x)
            {
                isBloqueado = false;
                mensagem = ExceptionUtils.GetMessages(x);
                isSucesso = false;
            }
            // Falls back to a fixed message when the exception carried no text.
            if (!isSucesso && String.IsNullOrEmpty(mensagem))
            {
                mensagem = "Falha ao checar liberação no Sistema Gestor.";
            }
            return (isSucesso, isBloqueado, mensagem);
        }

        public ObterPreVendasDtosResponse ReceberPreVendasDto(double? preVendaId, double? vendedorId, double? clienteId, DateTime? dataInicial, DateTime? dataFinal)
        {
            // Every filter is optional; null values are sent as they are.
            var request = new ObterPreVendasDtosRequest
            {
                PreVendaId = preVendaId,
                VendedorId = vendedorId,
                ClienteId = clienteId,
                DataInicial = dataInicial,
                DataFinal = dataFinal
            };
            return PostAsModel<ObterPreVendasDtosResponse>("preVenda/preVendasDtos", request);
        }

        public bool ReceberPreVenda(PreVendaDto preVenda)
        {
            return ReceberPreVendas(new[] { preVenda });
        }

        public bool ReceberPreVendas(IList<PreVendaDto> preVendas)
        {
            // All local pre-sales are deleted before the request and outside the load's
            // transaction.
            PreVendaBusiness.ExcluirPreVendas();
            // Sends the chosen pre-sales, the billing setting and the default price table; the
            // result is true when the list load wrote any rows.
            var request = new ObterPreVendasRequest
            {
                PreVendas = preVendas,
                IsExportarFaturamentoParcela = AppConfig.PreVenda.IsUsarFaturamento,
                TabelaPrecoId = TabelaPrecoPadraoId
            };
            return ReceiveDataMultCsvFromApi<AtendimentoTempVO>("preVenda/preVendas", request) > 0;
        }

        public bool ReceberAbastecimentoBicos()
        {
            // Returns false without a request when refueling is disabled; otherwise it is a full
            // replace of the pumps.
            if (!AppConfig.Abastecimento.IsHabilita)
            {
                return false;
            }
            return ReceiveDataCsvFromApi<AbastecimentoBicoVO>("abastecimento/bicos") > 0;
        }

        public void ReceberAbastecimentos(IList<double> abastecimentoIds)
        {
            // Posts the ids as a partial receive. The temporary rows for exactly those ids are
            // deleted in the same transaction, so those records are swapped atomically and all
            // others stay.
            ReceiveDataCsvFromApi<AbastecimentoTempVO>("abastecimento/abastecimentos", abastecimentoIds, true,
                em =>
                {
                    AbastecimentoBusiness.DeleteAllAbastecimentoTemp(em, abastecimentoIds);
                });
        }

        public IList<AbastecimentoDto> ReceberAbastecimentosDto()
        {
            // Returns the models directly without storing them.
            return GetAsModel<IList<AbastecimentoDto>>("abastecimento/abastecimentosDtos");
        }

        public bool ChecarSeContemAbastecimentoPendente()
        {
            return GetAsModel<bool>("abastecimento/checarSeContemAbastecimentoPendente");
        }

        private void ReceberPromocoes()
        {
            // Deletes every promotion first, because the list load below never clears tables
            // itself.
            PromocaoBusiness.DeleteAllPromocoes();
            ReceiveDataMultCsvFromApi<PromocaoVO>("promocao/promocoes");
        }

        private void ReceberPromocoesScanntech()
        {
            // Skipped when that integration is disabled; it clears and reloads only its own
            // promotion set.
            if (!AppConfig.Scanntech.IsHabilita)
            {
                return;
            }
            PromocaoBusiness.DeleteAllPromocoesScanntech();
            ReceiveDataMultCsvFromApi<PromocaoVO>("promocao/promocoesScanntech");
        }

        public void ReceberPontosDeVendas()
        {
            ReceiveDataCsvFromApi<PontoVendaVO>("atendimento/pontosDeVendas");
        }

        public void ReceberCanaisDeVendas()
        {
            ReceiveDataCsvFromApi<CanalVendaVO>("atendimento/canaisDeVenda");
        }

        public void ReceberProdutosAdicionaisCategorias()
        {
            if (!AppConfig.Restaurante.IsHabilita)
            {
                return;
            }
            ReceiveDataCsvFromApi<ProdutoAdicionalCategoriaVO>("produtoAdicional/categorias");
        }

        public bool ReceberComandas(IList<double> comandaIds)
        {
            // Posts the ids as a partial receive, so only the listed comandas are replaced.
            return ReceiveDataCsvFromApi<ComandaVO>("atendimento/comandasPorIds", comandaIds, true) > 0;
        }

        public bool ReceberComandas()
        {
            // Returns false without a request when restaurant mode is disabled; otherwise it is a
            // full replace.
            if (!AppConfig.Restaurante.IsHabilita)
            {
                return false;
            }
            return ReceiveDataCsvFromApi<ComandaVO>("atendimento/comandas") > 0;
        }

        private void ReceberLocalizacoesComandas()
        {
            if (!AppConfig.Restaurante.IsHabilita)
            {
                return;
            }
            ReceiveDataCsvFromApi<LocalizacaoComandaVO>("atendimento/localizacoesDeComandas");
        }

        private void ReceberEntregadores()
        {
            if (!AppConfig.Restaurante.IsHabilita)
            {
                return;
            }
            ReceiveDataCsvFromApi<EntregadorVO>("atendimento/entregadores");
        }

        /// <summary>
        /// Maps each table name to a prototype entity of that table, eight in all, with new
        /// instances on every call. Two entities sharing a table name would make the collection
        /// initializer throw ArgumentException.
        /// </summary>
        public Dictionary<string, PdvEntity> GetAtendimentoMesaEntitiesDict()
        {
            var entityCliente = new ClienteVO();
            var entityComanda = new ComandaVO();
            var entityAtendimentoTemp = new AtendimentoTempVO();
            var entityAtendimentoItemTemp = new AtendimentoItemTempVO();
            var entityAtendimentoItemAdicionalMesaTemp = new AtendimentoItemAdicionalMesaTempVO();
            var entityAtendimentoFaturamentoTemp = new AtendimentoFaturamentoTempVO();
            var entityAtendimentoFaturamentoParcelaTemp = new AtendimentoFaturamentoParcelaTempVO();
            var entityAtendimentoMesaPedidoTemp = new AtendimentoMesaPedidoTempVO();
            var dictType = new Dictionary<string, PdvEntity>
            {
                { entityCliente.TableAttribute.Name, entityCliente },
                { entityComanda.TableAttribute.Name, entityComanda },
                { entityAtendimentoTemp.TableAttribute.Name, entityAtendimentoTemp },
                { entityAtendimentoItemTemp.TableAttribute.Name, entityAtendimentoItemTemp },
                { entityAtendimentoItemAdicionalMesaTemp.TableAttribute.Name, entityAtendimentoItemAdicionalMesaTemp },
                { entityAtendimentoFaturamentoTemp.TableAttribute.Name, entityAtendimentoFaturamentoTemp },
                { entityAtendimentoFaturamentoParcelaTemp.TableAttribute.Name, entityAtendimentoFaturamentoParcelaTemp },
                { entityAtendimentoMesaPedidoTemp.TableAttribute.Name, entityAtendimentoMesaPedidoTemp }
            };
            return dictType;
        }

        private bool OnReceberAtendimentoGourmetCompleted(WsResult wsResult, Action<IEntityManager> onBeginTransaction)
        {
            // Every table-service result is saved against the same eight-table dictionary.
            return OnReceiveDataCompleted(wsResult, GetAtendimentoMesaEntitiesDict(), onBeginTransaction);
        }

        internal bool OnReceberAtendimentoGourmetPorIdCompleted(WsResult wsResult, double atendimentoId)
        {
            // Deletes the local copy of the atendimento inside the transaction before the received
            // rows are written.
            return OnReceberAtendimentoGourmetCompleted(wsResult, em =>
            {
                AtendimentoGourmetBusiness.ExcluirAtendimento(em, atendimentoId);
            });
        }

        internal bool OnReceberAtendimentoGourmetPorComandaIdCompleted(WsResult wsResult, double comandaId)
        {
            // Deletes the local atendimentos of the comanda before the received rows are written.
            return OnReceberAtendimentoGourmetCompleted(wsResult, em =>
            {
                AtendimentoGourmetBusiness.ExcluirAtendimentosPorComandaId(em, comandaId);
            });
        }

        private bool OnReceberAtendimentoGourmetPorComandaIdsCompleted(WsResult wsResult, IList<double> comandaIds)
        {
            // Same pattern, deleting the local atendimentos of every listed comanda.
            return OnReceberAtendimentoGourmetCompleted(wsResult, em =>
            {
                AtendimentoGourmetBusiness.ExcluirAtendimentosPorComandaIds(em, comandaIds);
            });
        }

        /// <summary>
        /// On success the result of the save is returned straight from the try block, while the
        /// finally block still clears the busy flag. False comes back only after a failure has been
        /// passed to OnSyncDataError.
        /// </summary>
        public bool ReceberAtendimentoGourmet(double atendimentoId)
        {
            var entityAtendimentoTemp = new AtendimentoTempVO();
            bool result = false;
            try
            {
                OnReceiveDataStarted(entityAtendimentoTemp);
                var wsResult = Service.GetAtendimentoGourmet(atendimentoId);
                return OnReceberAtendimentoGourmetPorIdCompleted(wsResult, atendimentoId);
            }
            catch (Exception e)
            {
                OnSyncDataError(e);
            }
            finally
            {
                OnReceiveDataFinished(entityAtendimentoTemp);
            }
            return result;
        }

        public bool ReceberAtendimentosGourmetPorComandas(IList<double> comandaIds)
        {
            var entityAtendimentoTemp = new AtendimentoTempVO();
            bool result = false;
            try
            {
                OnReceiveDataStarted(entityAtendimentoTemp);
                // The service takes an array, so the list is copied.
                var wsResult = Service.GetAtendimentosGourmetPorComandas(comandaIds.ToArray());
                result = OnReceberAtendimentoGourmetPorComandaIdsCompleted(wsResult, comandaIds);
            }
            catch (Exception e)
            {
                OnSyncDataError(e);
            }
            finally
            {
                OnReceiveDataFinished(entityAtendimentoTemp);
            }
            return result;
        }

        public void ReceberAtendimentosGourmet()
        {
            var entityAtendimentoTemp = new AtendimentoTempVO();
            try
            {
                OnReceiveDataStarted(entityAtendimentoTemp);
                var wsResult = Service.GetAllAtendimentosGourmet();
                // Passes an empty id list to the deletion step; the save result is discarded.
                OnReceberAtendimentoGourmetPorComandaIdsCompleted(wsResult, new double[0]);
            }
            catch (Exception e)
            {
                OnSyncDataError(e);
            }
            finally
            {
                OnReceiveDataFinished(entityAtendimentoTemp);
            }
        }

        public IList<AtendimentoMesaMapa> ReceberAtendimentosGourmetMapa(string filtro, bool isSomenteComanda, bool isSomenteLocalizacao)
        {
            // Checks the error text first and then the blocked state, which also updates the
            // environment, before deserializing the map.
            var wsResult = Service.GetAtendimentosGourmetMapa(filtro, isSomenteComanda, isSomenteLocalizacao);
            if (!String.IsNullOrEmpty(wsResult?.Erro))
            {
                throw GetWsException(wsResult);
            }
            if (IsSistemaBloqueado(wsResult))
            {
                throw GetWsExceptionFromModoInoperanteMotivo();
            }
            return wsResult.ResultAsObject<IList<AtendimentoMesaMapa>>();
        }

        public IList<AtendimentoMesaMapa> ReceberAtendimentosDeliveryMapa(string filtro, bool isSomenteSaiuEntrega)
        {
            // Same checks as the table-service map: error text, then blocked state, then
            // deserialization.
            var wsResult = Service.GetAtendimentosDeliveryMapa(filtro, isSomenteSaiuEntrega);
            if (!String.IsNullOrEmpty(wsResult?.Erro))
            {
                throw GetWsException(wsResult);
            }
            if (IsSistemaBloqueado(wsResult))
            {
                throw GetWsExceptionFromModoInoperanteMotivo();
            }
            return wsResult.ResultAsObject<IList<AtendimentoMesaMapa>>();
        }

        public AtendimentoIdentificaConsumidorDelivery ReceberAtendimentoIdentificacaoConsumidorDelivery(double atendimentoId)
        {
            // Checks the error text and the blocked state before reading the consumer data from
            // the result.
            var wsResult = Service.GetAtendimentoIdentificacaoConsumidorDelivery(atendimentoId);
            if (!String.IsNullOrEmpty(wsResult?.Erro))
            {
                throw GetWsException(wsResult);
            }
            if (IsSistemaBloqueado(wsResult))
            {
                throw GetWsExceptionFromModoInoperanteMotivo();
            }
            return wsResult.ResultAsObject<AtendimentoIdentificaConsumidorDelivery>();
        }

        public LiberacaoRemotaSupervisorDtoResponse ChecarSolicitacaoLiberacaoRemotaSupervisor(double solicitacaoLiberacaoRemotaId)
        {
            return GetAsModel<LiberacaoRemotaSupervisorDtoResponse>($"liberacaoRemotaSupervisor/checarSolicitacao/{solicitacaoLiberacaoRemotaId}");
        }

        public Model.Models.Operacoes.Financeiro.Vale.ValeChecagemValidadeResponse ChecarValeValidade(string controleId)
        {
            return GetAsModel<Model.Models.Operacoes.Financeiro.Vale.ValeChecagemValidadeResponse>("vale/checarValidade/" + controleId);
        }

        public IList<Model.Models.Operacoes.Financeiro.Vale.ValeDetalheResponse> ObterValeDetalhes(IList<string> controleIds)
        {
            return PostAsModel<IList<Model.Models.Operacoes.Financeiro.Vale.ValeDetalheResponse>>("vale/detalhes", controleIds);
        }

        public decimal GetValeSaldo(string controleId)
        {
            return GetAsModel<decimal>("vale/saldo/" + controleId);
        }

        private void ReceberBiometrias()
        {
            ReceiveDataCsvFromApi<BiometriaVO>("biometria/biometrias");
        }

        private void BloquearDesbloquearAmbiente(Model.Models.Operacoes.Liberacao.LiberacaoSistemaDtoResponse response, ApplicationType? sistemaGestor)
        {
            // Records the managing system, then blocks the environment when the response is not
            // released, passing its message and contract along.
            SistemaUtils.SetSistemaGestor(sistemaGestor);
            SistemaUtils.BloquearDesbloquearAmbiente(!response.IsLiberado, response.Mensagem, response.Contrato);
        }

        private static void BloquearDesbloquearAmbiente(WsResult wsResult)
        {
            // Same as the overload above, but takes the managing system, blocked flag, message and
            // contract from a web-service result.
            SistemaUtils.SetSistemaGestor(wsResult.Gestor);
            SistemaUtils.BloquearDesbloquearAmbiente(wsResult.IsBloqueado, wsResult.Mensagem, wsResult.Contrato);
        }

        /// <summary>
        /// A null result returns false without touching the environment. A result with an empty
        /// contract throws. Otherwise the environment's blocked state is updated from the result
        /// before its flag is returned.
        /// </summary>
        private static bool IsSistemaBloqueado(WsResult wsResult)
        {
            if (wsResult != null)
            {
                if (String.IsNullOrEmpty(wsResult.Contrato))
                {
                    throw new InvalidOperationException("O contrato não pode estar vázio.");
                }
                BloquearDesbloquearAmbiente(wsResult);
                return wsResult.IsBloqueado;
            }
            return false;
        }

        private void CriarTempPath()
        {
            // Only creates the directory when it is missing, so calling it before every file write
            // is cheap.
            if (!Directory.Exists(TEMP_PATH))
            {
                Directory.CreateDirectory(TEMP_PATH);
            }
        }

        /// <summary>
        /// Empty names are ignored and delete errors are swallowed, so a locked or missing file
        /// never interrupts a receive.
        /// </summary>
        private void ExcluirArquivo(string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
            {
                return;
            }
            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch
                {
                    // IGNORA
                }
            }
        }

        /// <summary>
        /// Called at construction. It removes every *.csv directly in the temporary directory, not
        /// only files written here, unless the environment is in intervention mode.
        /// </summary>
        private void ExcluirArquivosCsvs()
        {
            if (AppConfig.Ambiente.IsModoIntervencao)
            {
                return;
            }
            string[] files = Directory.GetFiles(TEMP_PATH, "*.csv");
            foreach (string file in files)
            {
                ExcluirArquivo(file);
            }
        }
    }
}
