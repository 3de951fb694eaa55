using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Ext.Net;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Servicos.Backup;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Backup;
using PelnoDex.Domain.Enums.Servico.Backup;
using PelnoDex.Web.Util;

namespace PelnoDex.Web
{
    /// <summary>
    /// The database backup: a dump of the site's database, zipped and copied to the folders of the
    /// backup service's setting (Pasta, a JSON set of paths), at the hours of its setting (Horario, a
    /// JSON map of "HH:mm" to whether an upload follows).
    /// </summary>
    public static class BackupUtils
    {
        /// <summary>
        /// The automatic service's check, once a minute: false when the service is off (the service
        /// then stops); at one of the set hours, makes the backup unless this minute already has one.
        /// </summary>
        public static bool VerificarHorario(UsuarioVO usuario)
        {
            var servico = new BackupServicoAutomaticoVO();
            servico = EntityUtils.GetAll(servico, BackupBusiness.BackupServicoAutomaticoExpressionList, 1).FirstOrDefault();
            if (servico == null || !servico.IsAtivo)
                return false;

            var horarios = JSON.Deserialize<Dictionary<string, bool>>(servico.Horario ?? "") ?? new Dictionary<string, bool>();
            DateTime agora = DateTime.Now;
            if (horarios.TryGetValue(agora.ToString("HH:mm"), out bool isRealizarUpload))
            {
                DateTime minuto = agora.Date.AddHours(agora.Hour).AddMinutes(agora.Minute);
                var backup = new BackupVO();
                if (EntityUtils.GetAll(backup, ExpressionList.New(() => backup.Id),
                        DetachedCriteria.New(() => backup.IsBackupAutomatico == true && backup.DataHora >= minuto)).Count == 0)
                    RealizarBackup(usuario, servico, true, isRealizarUpload);
            }
            return true;
        }

        /// <summary>
        /// Dumps the database, zips the dump and copies the zip to each folder of the setting; the
        /// backup row follows the steps and ends Finalizado, or FinalizadoParcialmente when a folder
        /// could not take the copy. The upload (Google Drive, MEGA) is made from the backup page.
        /// </summary>
        public static string RealizarBackup(UsuarioVO usuario, BackupServicoAutomaticoVO servico, bool isBackupAutomatico, bool isRealizarUpload)
        {
            if (servico == null)
                throw new Exception("Serviço de backup não configurado.");

            var pastas = JSON.Deserialize<HashSet<string>>(servico.Pasta ?? "") ?? new HashSet<string>();
            DateTime agora = DateTime.Now;
            var backup = new BackupVO
            {
                DataHora = agora,
                Usuario = usuario,
                Pastas = servico.Pasta,
                Estado = BackupEstadoEnum.Realizando,
                IsBackupAutomatico = isBackupAutomatico,
                NomeDoArquivo = string.Format("{0}_{1:yyyyMMdd_HHmmss}.zip", DbConfigUtils.DataBaseName, agora)
            };
            backup.Save();

            string temporaria = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(backup.NomeDoArquivo));
            string zip = temporaria + ".zip";
            try
            {
                Directory.CreateDirectory(temporaria);
                Dump(Path.Combine(temporaria, DbConfigUtils.DataBaseName + ".sql"));

                backup.Estado = BackupEstadoEnum.Comprimindo;
                backup.Save(() => backup.Estado);
                ZipFile.CreateFromDirectory(temporaria, zip);

                backup.Estado = BackupEstadoEnum.Copiando;
                backup.Save(() => backup.Estado);
                var copiadas = new HashSet<string>();
                foreach (string pasta in pastas)
                {
                    try
                    {
                        File.Copy(zip, Path.Combine(pasta, backup.NomeDoArquivo), true);
                        copiadas.Add(pasta);
                    }
                    catch (Exception)
                    {
                        // The folder stays out of PastasArquivo: the backup is partial.
                    }
                }

                backup.PastasArquivo = JSON.Serialize(copiadas);
                backup.Estado = copiadas.Count == pastas.Count ? BackupEstadoEnum.Finalizado : BackupEstadoEnum.FinalizadoParcialmente;
                backup.Save(() => backup.PastasArquivo, () => backup.Estado);
            }
            catch (Exception)
            {
                backup.Estado = BackupEstadoEnum.Erro;
                backup.Save(() => backup.Estado);
                throw;
            }
            finally
            {
                if (Directory.Exists(temporaria))
                    Directory.Delete(temporaria, true);
                if (File.Exists(zip))
                    File.Delete(zip);
            }

            return backup.Estado == BackupEstadoEnum.Finalizado
                ? string.Format("Backup [{0}] realizado.", backup.NomeDoArquivo)
                : string.Format("Backup [{0}] realizado parcialmente: copiado em {1} de {2} pasta(s).", backup.NomeDoArquivo, JSON.Deserialize<HashSet<string>>(backup.PastasArquivo).Count, pastas.Count);
        }

        /// <summary>
        /// Whether the site may write in the folder: a file is written there and removed.
        /// </summary>
        public static bool ChecarPermissao(string pasta)
        {
            string arquivo = Path.Combine(pasta, Guid.NewGuid().ToString("N") + ".tmp");
            try
            {
                File.WriteAllText(arquivo, "");
                File.Delete(arquivo);
                return true;
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Saves whether the backup's file reached an upload destination (the list's "Upload Realizado?").
        /// </summary>
        public static void SalvarIsUploadRealizado(BackupVO backup, bool isUploadRealizado = true)
        {
            backup.IsUploadRealizado = isUploadRealizado;
            backup.Save(() => backup.IsUploadRealizado);
        }

        /// <summary>
        /// A line of the backup's log (of its upload, when given), cut to the column's 250 characters.
        /// </summary>
        public static void Log(string observacao, BackupVO backup, UsuarioVO usuario, UploadVO upload = null)
        {
            var log = new BackupLogVO { Backup = backup, Upload = upload, Usuario = usuario, DataHora = DateTime.Now, Observacao = Cortar(observacao) };
            EntityUtils.SaveSingleOperation(log);
        }

        /// <summary>
        /// The upload's new state with its note, the note also written in the backup's log.
        /// </summary>
        public static void SalvarUploadEstadoLog(UsuarioVO usuario, BackupVO backup, UploadVO upload, UploadEstadoEnum estado, string observacao)
        {
            upload.Estado = estado;
            upload.Observacao = Cortar(observacao);
            EntityUtils.SaveSingleOperation(upload, () => upload.Estado, () => upload.Observacao);
            Log(observacao, backup, usuario, upload);
        }

        private static string Cortar(string texto)
        {
            return texto.Length > 250 ? texto.Substring(0, 250) : texto;
        }

        private static void Dump(string arquivo)
        {
            var info = new ProcessStartInfo("mysqldump",
                string.Format("--host={0} --user={1} --result-file=\"{2}\" --single-transaction --routines \"{3}\"",
                    DbConfigUtils.ServerName, DbConfigUtils.User, arquivo, DbConfigUtils.DataBaseName))
            {
                UseShellExecute = false,
                RedirectStandardError = true
            };
            // The password goes through the environment, not the command line.
            info.EnvironmentVariables["MYSQL_PWD"] = DbConfigUtils.Password;
            using (var processo = Process.Start(info))
            {
                string erro = processo.StandardError.ReadToEnd();
                processo.WaitForExit();
                if (processo.ExitCode != 0)
                    throw new Exception(string.Format("Erro ao gerar o backup do banco de dados: {0}", erro));
            }
        }
    }
}
