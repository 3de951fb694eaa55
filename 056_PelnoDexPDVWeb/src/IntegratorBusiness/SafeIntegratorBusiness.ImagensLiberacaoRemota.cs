/*
 * Serves product and client photos and supervisor release requests for the PDV, with each database
 * step running in its own transaction on an entity manager for the given empresa. Photo checksums
 * are computed on demand as an uppercase MD5 of the image bytes and saved back when missing.
 * GetImagem puts that checksum into its cached file name. A remote release request is written as
 * an open record by GerarSolicitacaoLiberacaoRemotaSupervisor, then read back by the returned id
 * through ChecarSolicitacaoLiberacaoRemotaSupervisor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq.Expressions;
using System.Web.Hosting;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Business.Utils;
using PelnoDex.PDV.Model.Enums;
using PelnoDex.PDV.Model.Models.Cadastros.Arquivo;
using PelnoDex.PDV.Model.Models.Operacoes.Supervisao;
using Safe.Data.Utils;
using Safe.Domain.Entities.Cadastro.Cliente;
using Safe.Domain.Entities.Cadastro.Produto;
using Safe.Domain.Entities.Operacao.Supervisao;

namespace PelnoDex.PDV.Web.IntegratorBusiness
{
    public static partial class SafeIntegratorBusiness
    {
        /// <summary>
        /// Returns the stored checksum when there is one; a null image gives null. Otherwise it
        /// hashes the image bytes, saves the checksum on the PdvProdutosFotoVO with the same Id,
        /// and returns the new value.
        /// </summary>
        public static string           GetProdutoFotoChecksum(
            int                        empresaId,
            ArquivoImage               arquivoImagem)
        {
            if (arquivoImagem == null)
            {
                return null;
            }

            if (!String.IsNullOrEmpty(arquivoImagem.Checksum))
            {
                return arquivoImagem.Checksum;
            }

            using (var mgr = SafeEntityUtils.CreateEntityManager(empresaId))
            {
                try
                {
                    mgr.BeginTransaction();

                    var produtoFoto = EntityUtils.NewLoaded<PdvProdutosFotoVO>(arquivoImagem.Id);
                    produtoFoto.Foto = arquivoImagem.Arquivo;
                    produtoFoto.Checksum = EncryptUtils.EncryptMd5(produtoFoto.Foto).ToUpper();

                    // Only Checksum is passed as the field to save for the newly loaded entity.
                    mgr.Save(produtoFoto, () => produtoFoto.Checksum);
                    mgr.CommitTransaction();

                    return produtoFoto.Checksum;
                }
                catch
                {
                    // Any failure rolls back and rethrows, so no checksum from a failed attempt is
                    // committed.
                    mgr.RollbackTransaction();
                    throw;
                }
            }
            
        }

        /// <summary>
        /// Same flow as GetProdutoFotoChecksum, applied to the client photo entity
        /// PdvClientesFotoVO.
        /// </summary>
        public static string           GetClienteFotoChecksum(
            int                        empresaId,
            ArquivoImage               arquivoImagem)
        {
            if (arquivoImagem == null)
            {
                return null;
            }

            if (!String.IsNullOrEmpty(arquivoImagem.Checksum))
            {
                return arquivoImagem.Checksum;
            }

            using (var mgr = SafeEntityUtils.CreateEntityManager(empresaId))
            {
                try
                {
                    mgr.BeginTransaction();

                    var clienteFoto = EntityUtils.NewLoaded<PdvClientesFotoVO>(arquivoImagem.Id);
                    clienteFoto.Foto = arquivoImagem.Arquivo;
                    clienteFoto.Checksum = EncryptUtils.EncryptMd5(clienteFoto.Foto).ToUpper();

                    mgr.Save(clienteFoto, () => clienteFoto.Checksum);
                    mgr.CommitTransaction();

                    return clienteFoto.Checksum;
                }
                catch
                {
                    mgr.RollbackTransaction();
                    throw;
                }
            }

        }

        /// <summary>
        /// Returns the image resized to 300x300, saved as JPEG and compressed by GetImagemBytes.
        /// The JPEG is cached on disk under Imagens/&lt;folder&gt; in the site root, and an image
        /// with no bytes yields an empty array.
        /// </summary>
        public static byte[]           GetImagem(
            ArquivoImage               arquivoImage,
            string                     folder)
        {
            if (arquivoImage.Arquivo == null)
            {
                return new byte[] { };
            }

            var path      = Path.Combine(HostingEnvironment.MapPath("~"), "Imagens", folder);

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // Using Id plus checksum in the name means new photo content gets a new file. An empty
            // checksum still produces a name such as 12_.jpg.
            var fileName  = Path.Combine(path, $"{arquivoImage.Id}_{arquivoImage.Checksum}.jpg");

            if (File.Exists(fileName))
            {
                var lastWrite = File.GetLastWriteTime(fileName);

                // The cached file is reused only when it was written after the image's last
                // change; otherwise it is regenerated and overwritten.
                if (arquivoImage.DataHoraUltimaAlteracao < lastWrite)
                {
                    return GetImagemBytes(ref fileName);
                }
            }

            using (var arquivo      = new MemoryStream(arquivoImage.Arquivo))
            using (var origem       = Image.FromStream(arquivo))
            using (var convertida   = ImagemUtils.RedimensionarImagem(300, 300, origem))
            {
                convertida.Save(fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
            }

            return GetImagemBytes(ref fileName);
        }

        /// <summary>
        /// Creates an open supervisor release request and returns its Id as a double, the value
        /// later passed to ChecarSolicitacaoLiberacaoRemotaSupervisor.
        /// </summary>
        public static double    GerarSolicitacaoLiberacaoRemotaSupervisor(
            int empresaId,
            LiberacaoRemotaSupervisorDtoRequest solicitacaoDto)
        {
            double                  id;

            using (var mgr = SafeEntityUtils.CreateEntityManager(empresaId))
            {
                try
                {
                    mgr.BeginTransaction();

                    var solicitacao  = new LiberacaoSuperVO();
                    solicitacao.Usuario = solicitacaoDto.OperadorNome;
                    solicitacao.Motivo = solicitacaoDto.Motivo;
                    solicitacao.Obs = solicitacaoDto.Observacao;
                    // Data keeps only the date, while Hora carries the full current timestamp.
                    solicitacao.Data = DateTime.Now.Date;
                    solicitacao.Hora = DateTime.Now;
                    solicitacao.Situacao = (double)LiberacaoRemotaSupervisorSituacaoEnum.Aberta;
                    solicitacao.TipoSenha = "SUPER";     

                    mgr.Save(solicitacao);

                    // The Id is read after Save and before commit. If the commit throws, the catch
                    // rolls back and rethrows, and no id is returned.
                    id = (double)solicitacao.Id;

                    mgr.CommitTransaction();
                }
                catch
                {
                    mgr.RollbackTransaction();
                    throw;
                }
            }

            return id;
        }

        /// <summary>
        /// The response starts as Aberta. Only Situacao, Supervisor and CodigoSuper are loaded for
        /// the given id, and a missing record yields Desconhecida.
        /// </summary>
        public static LiberacaoRemotaSupervisorDtoResponse ChecarSolicitacaoLiberacaoRemotaSupervisor(int empresaId, double solicitacaoLiberacaoRemotaId)
        {
            var response = new LiberacaoRemotaSupervisorDtoResponse
            {
                Situacao = LiberacaoRemotaSupervisorSituacaoEnum.Aberta
            };

            using (var mgr = SafeEntityUtils.CreateEntityManager(empresaId))
            {
                var liberacaoSuperSafe = new LiberacaoSuperVO();

                liberacaoSuperSafe = EntityUtils.GetEntityByCriteria(mgr, liberacaoSuperSafe, ExpressionList.New(
                                                                () => liberacaoSuperSafe.Situacao,
                                                                () => liberacaoSuperSafe.Supervisor,
                                                                () => liberacaoSuperSafe.CodigoSuper)
                                                          ,      DetachedCriteria.New(
                                                                 () => liberacaoSuperSafe.Id == solicitacaoLiberacaoRemotaId));

                if (liberacaoSuperSafe == null)
                {
                    response.Situacao = LiberacaoRemotaSupervisorSituacaoEnum.Desconhecida;
                }
                else
                {
                    // The stored numeric situation is mapped back to the enum, and the
                    // supervisor's code and name are copied alongside.
                    response.Situacao = EnumUtils.GetEnumByValue<LiberacaoRemotaSupervisorSituacaoEnum>(liberacaoSuperSafe.Situacao);
                    response.SupervisorId = liberacaoSuperSafe.CodigoSuper;
                    response.SupervisorNome = liberacaoSuperSafe.Supervisor;
                }
            }

            return response;
        }

        /// <summary>
        /// Builds a field list holding only the client Id. The new instance is there so the
        /// expression can refer to the property.
        /// </summary>
        internal static IEnumerable<Expression<Func<object>>> GetClienteIdFields()
        {
            var clienteSafeVO = new ClienteSafeVO();

            return ExpressionList.New(() => clienteSafeVO.Id);
        }

        /// <summary>
        /// Reads the file into a buffer sized by the file length and returns it compressed with
        /// CompressUtils.Zip.
        /// </summary>
        static byte[]                  GetImagemBytes(ref string filename)
        {
            byte[] data;

            using (var fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                data = new byte[fs.Length];
                fs.Read(data, 0, data.Length);
            }

            return CompressUtils.Zip(data);
        }


    }
}
