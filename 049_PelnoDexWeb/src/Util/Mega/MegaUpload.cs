/*
 * Uploads a backup file to a MEGA account and records each stage against an upload record.
 * ExecutarUpload finds the backup file in the given folders, creates the upload record, loads the
 * user's MEGA credentials, logs in, makes sure a VeltatecBackup folder exists and uploads with a
 * progress callback. PrintProgression runs on each progress report; it rereads the upload state to
 * honour a cancel, logs selected percentages and marks the upload finished at 100. Failures are
 * logged with their detail and rethrown as one generic exception.
 */
using Veltatec.MegaApi;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Backup;
using PelnoDex.Domain.Enums.Servico.Backup;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;

namespace PelnoDex.Web.Util.Mega
{
    public class MegaUpload : PelnoDex.Web.Util.UploadService.Upload
    {
        public override void ExecutarUpload(UsuarioVO usuario, BackupVO backup, HashSet<string> pastasList, bool servicoAutomatico = false, HttpRequest request = null)
        {
            UploadVO upload = new UploadVO();

            MegaApiClient client = new MegaApiClient(new WebClient(1200000));

            try
            {

                string arquivo = null;

                // Each folder entry is joined directly to the file name, so it must end with a
                // path separator. The first folder that holds the file wins, and a HashSet gives
                // no defined order when several folders hold it.
                foreach (string path in pastasList)
                {
                    string tmpArquivo = path + backup.NomeDoArquivo;

                    if (File.Exists(tmpArquivo))
                    {
                        arquivo = tmpArquivo;
                        break;
                    }
                }

                // Created before the file check, so a missing file is still logged against this
                // upload record.
                upload = CriarNovoUpload(usuario, backup, upload, TipoUploadEnum.Mega);

                if (StringUtils.IsEmpty(arquivo))
                {
                    BackupUtils.Log("Arquivo de backup não encontrado.", backup, usuario, upload);
                    throw new Exception("Arquivo de backup não encontrado.");
                }

                // Reloads only the name and the MEGA account fields, which the messages and the
                // login below need.
                usuario = EntityUtils.FillEntity(usuario, ExpressionList.New(() => usuario.Nome, () => usuario.ContaMega, () => usuario.SenhaMega));

                BackupUtils.SalvarUploadEstadoLog(usuario, upload.Backup, upload, UploadEstadoEnum.Iniciando, "Upload iniciado pelo usuário [" + usuario.Id + " - " + usuario.Nome + "]");

                // The stored password is encrypted; an empty account, or a password that decrypts
                // to an empty string, stops the upload before any login.
                if (StringUtils.IsEmpty(usuario.ContaMega) || StringUtils.IsEmpty(EncryptUtils.Decrypt(usuario.SenhaMega)))
                {
                    BackupUtils.Log("A conta do MEGA não está configurada corretamente para o usuário [" + usuario.Id + " - " + usuario.Nome + "].", backup, usuario, upload);
                    throw new Exception("A conta do MEGA não está configurada corretamente para o usuário [" + usuario.Id + " - " + usuario.Nome + "].");
                }

                client.Login(usuario.ContaMega, EncryptUtils.Decrypt(usuario.SenhaMega));

                IAccountInformation accountInformation = client.GetAccountInformation();
                // When used quota has reached the total, this whole block is skipped: nothing is
                // uploaded, logged or marked done, and the method returns normally.
                if (accountInformation.TotalQuota > accountInformation.UsedQuota)
                {
                    var nodes = client.GetNodes();
                    INode root = nodes.Single(x => x.Type == NodeType.Root);
                    INode folder = null;

                    BackupUtils.Log("Procurando pasta [VeltatecBackup]...", backup, usuario, upload);
                    // Only the first lookup is by FirstOrDefault; Single below throws if more than
                    // one node is named VeltatecBackup, and the name is matched anywhere in the
                    // tree, not only under root.
                    if (nodes.FirstOrDefault(x => x.Name == "VeltatecBackup") == null)
                    {
                        folder = client.CreateFolder("VeltatecBackup", root);
                        BackupUtils.Log("Pasta [VeltatecBackup] não localizada, criando a pasta.", backup, usuario, upload);

                    }
                    else
                    {
                        folder = nodes.Single(x => x.Name == "VeltatecBackup");
                        BackupUtils.Log("Pasta [VeltatecBackup] localizada.", backup, usuario, upload);
                    }

                    BackupUtils.SalvarUploadEstadoLog(usuario, upload.Backup, upload, UploadEstadoEnum.Realizando, "Realizando upload do Backup [" + upload.Backup.Id + " - " + upload.Backup.DataHora + "] para o [" + TipoUploadEnum.Mega.Description() + "]");

                    // Subscribed before the upload starts, so the progress reports from
                    // UploadWithProgression reach PrintProgression together with this upload and
                    // file.
                    client.ProgressionHandler += (progression) => PrintProgression(usuario, progression, upload, arquivo);

                    client.UploadWithProgression(arquivo, folder);

                    // Reached only when UploadWithProgression returns without throwing.
                    BackupUtils.SalvarIsUploadRealizado(upload.Backup);
                }
            }
            catch (ApiException ex)
            {
                // The MEGA error message is kept in the log, while the caller gets only the
                // generic message. The catches log against the backup parameter, not
                // upload.Backup.
                BackupUtils.SalvarUploadEstadoLog(usuario, backup, upload, UploadEstadoEnum.Erro, "Erro ao realizar o upload do backup [" + backup.Id + "]. O serviço do mega retornou o seguinte erro: [" + ex.Message + "]");
                throw new Exception("Erro ao realizar o upload do arquivo, verifique o log para mais informações.");
            }
            catch (NotSupportedException)
            {
                // A NotSupportedException is logged as a wrong login or password.
                BackupUtils.SalvarUploadEstadoLog(usuario, backup, upload, UploadEstadoEnum.Erro, "Erro ao realizar o upload do backup [" + backup.Id + "]. Erro: [Login ou senha incorretos.]");
                throw new Exception("Erro ao realizar o upload do arquivo, verifique o log para mais informações.");
            }
            catch (Exception ex)
            {
                BackupUtils.SalvarUploadEstadoLog(usuario, backup, upload, UploadEstadoEnum.Erro, "Erro ao realizar o upload do backup [" + backup.Id + "]. Erro: [" + ex.Message + "]");
                throw new Exception("Erro ao realizar o upload do arquivo, verifique o log para mais informações.");
            }
        }

        public static void PrintProgression(UsuarioVO usuario, double progression, UploadVO upload, string arquivo)
        {
            // Rereads the upload on every callback so that a Cancelado state set elsewhere during
            // the upload is seen; the loaded values replace the upload that was passed in.
            upload = EntityUtils.GetEntityByCriteria(upload, ExpressionList.New(() => upload.Id,
                                                                                () => upload.Backup.Id,
                                                                                () => upload.Usuario.Id,
                                                                                () => upload.NomeDoArquivo,
                                                                                () => upload.Destino,
                                                                                () => upload.Observacao,
                                                                                () => upload.Estado),
                                                      DetachedCriteria.New(() => upload.Id == upload.Id));

            // A Cancelado state ends this callback with an exception instead of logging progress.
            if (upload.Estado == UploadEstadoEnum.Cancelado)
            {
                throw new Exception("Upload cancelado.");
            }

            // Progress is compared exactly, so only a report of precisely 100 marks the upload
            // Finalizado; a report of 99.9, for example, does nothing here.
            if (progression == 100)
            {
                BackupUtils.Log(progression + "% enviado.", upload.Backup, upload.Usuario, upload);
                BackupUtils.SalvarUploadEstadoLog(usuario, upload.Backup, upload, UploadEstadoEnum.Finalizado, "Upload do arquivo [" + arquivo + "] finalizado. ");
            }

            // Only the exact values 0, 10, 30, 60 and 80 are logged; reports such as 10.5 or 45
            // pass without a log line.
            if (progression == 0 || progression == 10 || progression == 30 || progression == 60 || progression == 80)
            {
                BackupUtils.Log(progression + "% enviado.", upload.Backup, upload.Usuario, upload);
            }
        }
    }
}
