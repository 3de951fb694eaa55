/*
 * Records exceptions in the Log table of DB\Log.mdb, found under the current working directory.
 * When that file is missing, or when opening it or inserting fails, a text block is appended to a
 * log file in the working directory instead. Failures of the text fallback go only to
 * Debugger.Log.
 */
using Veltatec.Base.Utils;
using Veltatec.Util.Lib.Data;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;

namespace Veltatec.Bombas.Monitor.Utils
{
    public static class LogUtils
    {
        /// <summary>
        /// Text fallback. The method name is not written here, and the class line always shows
        /// LogUtils.
        /// </summary>
        private static void WriteLog(string exceptionMessage, string exceptionType)
        {
            try
            {
                List<string> linhas = new List<string>();

                using (FileStream fs = new FileStream("Veltatec.Bombas.Monitor.log", FileMode.OpenOrCreate, FileAccess.Write))
                {
                    // OpenOrCreate opens at position 0, so without this seek the new block would
                    // overwrite the start of an existing log.
                    fs.Seek(0, SeekOrigin.End);
                    linhas.Add(new string('-', 100));
                    linhas.Add($"Data/Hora...: {DateTime.Now.ToLocalTime()}");
                    linhas.Add($"Classe......: {nameof(LogUtils)}");
                    linhas.Add($"Tipo Exceção: {exceptionType}");
                    linhas.Add($"Erro:.......: {exceptionMessage}");
                    linhas.Add(new string('-', 100));
                    linhas.Add(new string(' ', 100));

                    // Disposing the writer flushes the lines and also closes fs.
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        foreach (string linha in linhas)
                            sw.WriteLine(linha);
                    }
                }
            }
            catch (Exception ex)
            {
                // Debugger.Log output is only seen when a debugger is attached.
                Debugger.Log(1, nameof(WriteLog), ex.Message);
            }
        }

        private static AccessJetModule GetDbModule()
        {
            // The path is resolved against the current working directory, which is not necessarily
            // the executable's folder.
            FileInfo file = new FileInfo(Path.Combine(Directory.GetCurrentDirectory(), @"DB\Log.mdb"));

            // A null result tells the caller to use the text file instead.
            if (!file.Exists)
                return null;

            return new AccessJetModule(file.FullName);
        }

        public static void WriteLog(string methodName, Exception ex)
        {
            WriteLog(methodName, ex.Message, ex.GetType().Name);
        }

        public static void WriteLog(string methodName, string exceptionMessage, string exceptionType)
        {
            try
            {
                // A using block accepts a null resource, so the null check can sit inside it.
                using (var dbModule = GetDbModule())
                {
                    if (dbModule == null)
                    {
                        WriteLog(exceptionMessage, exceptionType);
                        return;
                    }

                    List<DbParameter> parameters = new List<DbParameter>()
                    {
                        dbModule.CreateParameter("@DateTime", DbType.String, Veltatec.Base.Utils.FormaterUtils.FormatDate(DateTime.Now, "dd/MM/yyyy HH:mm:ss")),
                        dbModule.CreateParameter("@MethodName", DbType.String, methodName),
                        dbModule.CreateParameter("@ExceptionMessage", DbType.String, exceptionMessage),
                        dbModule.CreateParameter("@ExceptionType", DbType.String, exceptionType)
                    };

                    dbModule.ExecuteCommandWithoutTransaction("INSERT INTO Log ([DateTime], [MethodName], [ExceptionMessage], [ExceptionType]) VALUES (@DateTime, @MethodName, @ExceptionMessage, @ExceptionType)",
                        CommandType.Text, parameters);
                }
            }
            catch (Exception ex)
            {
                // This writes the database error's own message and type to the file, not the
                // exception being logged.
                WriteLog(ex.Message, ex.GetType().Name);
            }
        }
    }
}
