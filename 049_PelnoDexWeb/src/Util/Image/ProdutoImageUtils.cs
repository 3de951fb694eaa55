/*
 * Produces a cached, resized image file for a product packaging and returns its path relative to
 * the application root. GetProdutoImagePath loads the packaging's product id. GetImage then checks
 * whether a cached file named after that product exists and is still current; otherwise it unzips
 * the stored image, resizes it to the default size and writes it to the cache. The result is null
 * when the packaging, its OperacaoCadastroVO or its ArquivoOperacaoVO is not found.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Web;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Web.Util.Image
{
    public static class ProdutoImageUtils
    {
        /// <summary>
        /// Funcao and TipoOperacao are passed unchanged to both EntityImageUtils lookups, so the
        /// operation and the file that are found come from the same filter.
        /// </summary>
        private static int[] Funcao = { 111 };
        private static int TipoOperacao = 0;
        /// <summary>
        /// Resolved once, when the class is first used; the cache file paths and the prefix
        /// stripped in GetProdutoImagePath both derive from it.
        /// </summary>
        private static string ImagesPath = HttpRuntime.AppDomainAppPath + @"/Imagens/Produtos/40-40/";

        public static string GetProdutoImagePath(double produtoEmbalagemId)
        {
            try
            {
                ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();

                produtoEmbalagem = EntityUtils.GetEntityByCriteria(produtoEmbalagem,
                                                     ExpressionList.New(() => produtoEmbalagem.Produto.Id),
                                                     DetachedCriteria.New(() => produtoEmbalagem.Id == produtoEmbalagemId));


                string imagemPath = GetImage(produtoEmbalagem, ImagesPath);

                if (imagemPath != null)
                {
                    // Stripping the application root makes the path relative. For example, root
                    // C:\site\ and file C:\site\/Imagens/Produtos/40-40/12.<format> give
                    // /Imagens/Produtos/40-40/12.<format>.
                    imagemPath = imagemPath.Replace(HttpRuntime.AppDomainAppPath, "");
                }

                return imagemPath;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private static string GetImage(ProdutoEmbalagemVO produtoEmbalagem, string serverPath)
        {
            if (produtoEmbalagem == null)
            {
                return null;
            }

            // Created before any lookup, so the later Save always has a target folder.
            if (!Directory.Exists(ImagesPath))
            {
                Directory.CreateDirectory(ImagesPath);
            }

            OperacaoCadastroVO operacaoCadastro = EntityImageUtils.GetOperacaoCadastro(produtoEmbalagem.Produto.Id, Funcao, TipoOperacao);

            if (operacaoCadastro == null)
            {
                return null;
            }

            OperacaoVO operacao = operacaoCadastro.Operacao;

            string expectedImageFileName = GetProdutoImageFileName(produtoEmbalagem);

            // A cached file is reused unless ExisteNovaImagem reports a newer image for the
            // operation than the file's last write time. A missing or outdated file falls through
            // to regeneration, which overwrites it.
            if (File.Exists(expectedImageFileName))
            {
                DateTime lastWriteTime = File.GetLastWriteTime(expectedImageFileName);

                if (!EntityImageUtils.ExisteNovaImagem(lastWriteTime, operacao))
                {
                    return expectedImageFileName;
                }
            }

            ArquivoOperacaoVO arquivoOperacao = EntityImageUtils.GetArquivoOperacao(produtoEmbalagem.Produto.Id, Funcao, TipoOperacao);

            if (arquivoOperacao == null)
            {
                return null;
            }

            // The stored bytes are zipped; they are unzipped and decoded in memory. The stream
            // stays open while tmpImage is in use, as Image.FromStream requires.
            MemoryStream zipedImageMemoryStream = new MemoryStream(CompressUtils.UnZipToBytes(arquivoOperacao.Arquivo.Arquivo));

            using (var tmpImage = System.Drawing.Image.FromStream(zipedImageMemoryStream))
            {
                using (var image = EntityImageUtils.RedimensionarImagem(EntityImageUtils.WidthDefault, EntityImageUtils.HeightDefault, tmpImage))
                {
                    image.Save(expectedImageFileName, EntityImageUtils.ImageFormatDefault);
                }
            }

            return expectedImageFileName;
        }

        private static string GetProdutoImageFileName(ProdutoEmbalagemVO produtoEmbalagem)
        {
            // The name uses the product id, not the packaging id, so all packagings of one product
            // share one cached file. For example, product 12 gives ImagesPath + "12." followed by
            // the format's ToString text.
            return ImagesPath + String.Format("{0}.{1}", produtoEmbalagem.Produto.Id, EntityImageUtils.ImageFormatDefault.ToString());
        }

        private static string AssegurarCorretudeChecksum(double produtoId)
        {
            string checksum = null;

            ProdutoConsultaGourmetVW produtoConsultaGourmet = new ProdutoConsultaGourmetVW();
            produtoConsultaGourmet = EntityUtils.GetEntityByCriteria(produtoConsultaGourmet,
                                                                     ExpressionList.New(() => produtoConsultaGourmet.Arquivo.Id,
                                                                                        () => produtoConsultaGourmet.Arquivo.Checksum,
                                                                                        () => produtoConsultaGourmet.Arquivo.CompressedChecksum),
                                                                     DetachedCriteria.New(() => produtoConsultaGourmet.Produto == produtoId));


            if (produtoConsultaGourmet.Arquivo != null)
            {
                checksum = produtoConsultaGourmet.Arquivo.Checksum;

                string compressedChecksum = produtoConsultaGourmet.Arquivo.CompressedChecksum;

                if (StringUtils.IsEmpty(checksum) || StringUtils.IsEmpty(compressedChecksum))
                {
                    checksum = ChecksumUtils.CorrigirChecksum(produtoConsultaGourmet.Arquivo.Id);
                }
            }

            return checksum;
        }
    }
}
