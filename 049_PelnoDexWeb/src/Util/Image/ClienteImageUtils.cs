/*
 * Produces a site-relative path to a client's resized thumbnail, caching it as a file under
 * Imagens/Clientes/40-40. GetClienteImagePath wraps the id in a ClienteVO and calls GetImage.
 * GetImage looks up the client's registration operation and reuses the cached file unless
 * EntityImageUtils reports a newer image. Otherwise it unzips the stored upload, resizes it and
 * overwrites the cache. Null comes back when no operation or no stored file is found.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Web;
using Veltatec.Base.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.Operacao;

namespace PelnoDex.Web.Util.Image
{
    public static class ClienteImageUtils
    {
        /// <summary>
        /// Lookup keys passed to both EntityImageUtils queries: the operation may belong to either
        /// menu function, and only the alteration operation type is searched.
        /// </summary>
        private static int[] Funcao = new int[] { (int)FuncaoMenuEnum.ClienteOperacoesCliente, (int)FuncaoMenuEnum.ClienteOperacoesEmpresa };
        private static int TipoOperacao = TipoOperacaoEnum.Alteracao;
        private static string ImagesPath = string.Concat(HttpRuntime.AppDomainAppPath, @"/Imagens/Clientes/40-40/");
        public static string GetClienteImagePath(double clienteId)
        {
            try
            {
                ClienteVO cliente = new ClienteVO();
                ((Entity)cliente).SetEntityId(clienteId);
                var serverPath = GetImage(cliente, ImagesPath);
                // Removes the physical application root so callers get a path relative to the
                // site; a null result passes through unchanged.
                if (serverPath != null) { serverPath = serverPath.Replace(HttpRuntime.AppDomainAppPath, ""); }
                return (serverPath);
            }
            catch (System.Exception exc)
            {
                throw (exc);
            }
        }
        private static string GetImage(ClienteVO cliente, string serverPath)
        {
            if (cliente == null)
            {
                return (null);
            }
            else
            {
                if (!Directory.Exists(ImagesPath))
                {
                    Directory.CreateDirectory(ImagesPath);
                }

                // With no operation for this client there is no image, so null is returned before
                // the cache file is looked at.
                OperacaoCadastroVO operacaoCadastroVO = EntityImageUtils.GetOperacaoCadastro(cliente.Id, Funcao, TipoOperacao);
                if (operacaoCadastroVO == null)
                {
                    return (null);
                }
                OperacaoVO operacaoVO = operacaoCadastroVO.Operacao;
                string imageFilePath = GetClienteImageFileName(cliente);
                ArquivoOperacaoVO arquivoOperacaoVO;

                if (File.Exists(imageFilePath))
                {
                    DateTime lastWriteTime = File.GetLastWriteTime(imageFilePath);
                    // Reuses the cached file unless ExisteNovaImagem reports an image newer than
                    // the file's last write time.
                    if (!EntityImageUtils.ExisteNovaImagem(lastWriteTime, operacaoVO))
                    {
                        return (imageFilePath);
                    }
                }

                arquivoOperacaoVO = EntityImageUtils.GetArquivoOperacao(cliente.Id, Funcao, TipoOperacao);
                if (arquivoOperacaoVO == null)
                {
                    return (null);
                }

                // The stored bytes are zipped. They are unpacked, decoded, resized to the default
                // width and height, and saved over any existing cache file. The nested using
                // blocks release the stream and both images once the save is done.
                using (var ms = new System.IO.MemoryStream(Veltatec.Base.Utils.CompressUtils.UnZipToBytes(arquivoOperacaoVO.Arquivo.Arquivo)))
                {
                    using (var img = System.Drawing.Image.FromStream(ms))
                    {
                        using (var newImg = EntityImageUtils.RedimensionarImagem(EntityImageUtils.WidthDefault, EntityImageUtils.HeightDefault, img))
                        {
                            newImg.Save(imageFilePath, EntityImageUtils.ImageFormatDefault);
                        }

                    }
                }
                return (imageFilePath);
            }
        }
        private static string GetClienteImageFileName(ClienteVO cliente)
        {
            // Builds the name from the id plus the default format's name, so id 5 gives 5.<format
            // name>. The same name is checked and written, which is what lets the file act as a
            // cache.
            return (ImagesPath + string.Format("{0}.{1}", cliente.Id, EntityImageUtils.ImageFormatDefault.ToString()));
        }
    }
}
