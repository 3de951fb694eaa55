/*
 * Base type for upload implementations: subclasses supply ExecutarUpload, which receives the user,
 * the backup, a set of folder names, a flag for automatic runs and an optional HTTP request.
 * CriarNovoUpload is the shared step that creates and persists an UploadVO record tying the user
 * and backup to a destination, and returns it.
 */
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Backup;
using PelnoDex.Domain.Enums.Servico.Backup;
using Veltatec.Data.Utils;
using PelnoDex.Domain;
using System;
using System.Collections.Generic;
using Veltatec.Data;
using PelnoDex.Domain.Contracts;
using System.Web;
using PelnoDex.Business;

namespace PelnoDex.Web.Util.UploadService
{
    public abstract class Upload
    {
        public abstract void ExecutarUpload(UsuarioVO usuario, BackupVO backup, HashSet<string> pastasList, Boolean servicoAutomatico = false, HttpRequest request = null);

        public UploadVO CriarNovoUpload(UsuarioVO usuario, BackupVO backup, UploadVO upload, TipoUploadEnum destino)
        {
            try
            {
                // The upload argument is replaced here, so whatever the caller passed in is
                // ignored and the returned object is the newly saved record.
                upload = new UploadVO();
                upload.Backup = backup;
                upload.DataHora = DateTime.Now;
                upload.Usuario = usuario;
                // Every new record starts in the Iniciando state, with the backup's file name and
                // the current time.
                upload.Estado = UploadEstadoEnum.Iniciando;
                upload.NomeDoArquivo = backup.NomeDoArquivo;
                upload.Destino = destino;

                // Only the six properties listed are passed to the save.
                EntityUtils.SaveSingleOperation(upload,
                                                () => upload.Backup,
                                                () => upload.DataHora,
                                                () => upload.Usuario,
                                                () => upload.Estado,
                                                () => upload.NomeDoArquivo,
                                                () => upload.Destino);
                return upload;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

    }
}
