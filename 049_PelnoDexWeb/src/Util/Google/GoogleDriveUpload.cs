/*
 * Sends one backup archive to Google Drive for a user and records the attempt in the backup upload
 * log. ExecutarUpload first fills the user's name and Google account and gets a Drive integrator.
 * It then creates the upload record and takes the archive from the first listed folder that holds
 * it. The file is streamed as application/zip, and the log gets Realizando, then Finalizado or
 * Erro, all against that same record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using Google.Apis.Upload;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Backup;
using PelnoDex.Domain.Enums.Servico.Backup;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;

namespace PelnoDex.Web.Util.Google
{
    /// <summary>
    /// Uploads a backup file to the user's Google Drive, logging its states to the backup log. A
    /// user who has not authorised the site stops it before any upload is recorded.
    /// </summary>
    public class GoogleDriveUpload : PelnoDex.Web.Util.UploadService.Upload
    {
        public override void ExecutarUpload(UsuarioVO usuario, BackupVO backup, HashSet<string> pastasList, bool servicoAutomatico = false, HttpRequest request = null)
        {
            // Loads only Nome and ContaGoogle onto the user, the data the integrator is built from
            // next.
            usuario = EntityUtils.FillEntity(usuario, ExpressionList.New(() => usuario.Nome, () => usuario.ContaGoogle));
            var integrator = GoogleDriveIntegrator.GetIntegrator(usuario, request, !servicoAutomatico, true);

            // Created before the try, so the catch can log a failure against this record. Anything
            // thrown before this point leaves no upload record.
            UploadVO upload = CriarNovoUpload(usuario, backup, null, TipoUploadEnum.GoogleDrive);
            try
            {
                // As in the MEGA upload, each folder path already ends with its separator.
                string arquivo = pastasList.Select(pasta => pasta + backup.NomeDoArquivo).FirstOrDefault(File.Exists);
                if (arquivo == null)
                    throw new Exception("Arquivo de backup não encontrado.");

                BackupUtils.SalvarUploadEstadoLog(usuario, backup, upload, UploadEstadoEnum.Realizando, "Realizando upload do Backup [" + backup.Id + " - " + backup.DataHora + "] para o [Google Drive]");
                using (var stream = File.OpenRead(arquivo))
                {
                    var progresso = integrator.DriveService.Files.Create(new global::Google.Apis.Drive.v3.Data.File { Name = backup.NomeDoArquivo }, stream, "application/zip").Upload();
                    // Upload reports failure through the returned progress instead of throwing.
                    // Any status other than Completed is rethrown as the progress exception, or,
                    // when that is null, as a new one named after the status.
                    if (progresso.Status != UploadStatus.Completed)
                        throw progresso.Exception ?? new Exception(progresso.Status.ToString());
                }
                BackupUtils.SalvarUploadEstadoLog(usuario, backup, upload, UploadEstadoEnum.Finalizado, "Upload do arquivo [" + arquivo + "] finalizado.");
            }
            catch (Exception ex)
            {
                BackupUtils.SalvarUploadEstadoLog(usuario, backup, upload, UploadEstadoEnum.Erro, "Erro ao realizar o upload do backup [" + backup.Id + "]. Erro: [" + ex.Message + "]");
                // Callers receive only a generic message. The original error text reaches the log
                // line above and is not attached as an inner exception.
                throw new Exception("Erro ao realizar o upload do arquivo, verifique o log para mais informações.");
            }
        }
    }
}
