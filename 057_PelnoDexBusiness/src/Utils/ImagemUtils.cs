/*
 * Keeps resized JPEG copies of item images on the web server's disk and hands back either their
 * URL or their local path. GetImagemItem looks up an "Alteracao" operation for the record, then
 * uses ExisteNovaImagem to compare the cached file's last write time with the modification date of
 * the operation's default image. It rebuilds the file only when the file is missing or older. To
 * rebuild, it unzips the stored bytes, scales them with RedimensionarImagem and saves them under
 * Imagens\<folder>. GetImagemItemFromClient only looks for a cached file and never queries the
 * database.
 */
namespace PelnoDex.Business.Utils
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Web;
    using System.Web.Hosting;
    using Veltatec.Base.Utils;
    using Domain.Entities.Operacao;
    using Domain.Entities.Operacao.Generic;
    using Domain.Entities.Upload;
    using Enums;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Data.Utils;
    using Extensions;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Enums.Operacao;

    /// <summary>
    /// Ferramentas para manipulao de imagem de itens
    /// </summary>
    public static class ImagemUtils
    {
        /// <summary>
        /// Largura Mnima.
        /// </summary>
        public const int MinWidth = 120;

        /// <summary>
        /// Altura Mnima.
        /// </summary>
        public const int MinHeight = 120;

        /// <summary>
        /// Nome da pasta de imagens.
        /// </summary>
        public const string imagesFolder = "Imagens";

        /// <summary>
        /// Retorna a imagem do Item
        /// </summary>
        /// <param name="requestUri">Uri da solicitao.</param>
        /// <param name="entityId">Id da Entidade</param>
        /// <param name="imageConfigEnum">Configurao da Imagem.</param>
        /// <param name="isService">Recupera caminho apropriado para servio.</param>
        /// <returns>URL da Imagem do Item.</returns>
        public static string GetImagemItem(System.Uri requestUri, double? entityId, ImageConfigEnum imageConfigEnum, bool isService = false)
        {
            // The entity manager is created and disposed here, and the overload below runs all its
            // queries on it without opening a transaction.
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetImagemItem(em, requestUri, entityId, imageConfigEnum, isService);
            }
        }
        
        /// <summary>
        /// Retorna a imagem do Item
        /// </summary>
        /// <param name="em">Gerenciador de Entidades.</param>
        /// <param name="requestUri">Uri da solicitao.</param>
        /// <param name="entityId">Id da Entidade</param>
        /// <param name="imageConfigEnum">Configurao da Imagem.</param>
        /// <param name="isService">Recupera caminho apropriado para servio.</param>
        /// <returns>URL da Imagem do Item.</returns>
        public static string GetImagemItem(IEntityManager em, System.Uri requestUri, double? entityId, ImageConfigEnum imageConfigEnum, bool isService = false)
        {
            // Size, file-name format, folder and menu filters all come from the enum's extension
            // methods; imgFormat is a format string whose {0} receives entityId.
            var width = imageConfigEnum.Width();
            var height = imageConfigEnum.Height();
            var imgFormat = imageConfigEnum.NameStrFormat();
            var folder = imageConfigEnum.Folder();
            var cadMenuId = imageConfigEnum.CadMenuId();
            var cadMenuIds = imageConfigEnum.CadMenuIds();

            // Physical folder under the site root, for example <root>\Imagens\X\ when Folder()
            // returns "X".
            var saveServerPath = HostingEnvironment.MapPath("~") + "\\Imagens" + "\\" + folder + "\\";

            // The URL keeps imgFormat's placeholder, which String.Format fills with entityId just
            // before it is returned.
            var imagemServerUrl = ResolveUrl(requestUri, "~/Imagens" + "/" + folder) + "/" + imgFormat;

            // The folder is created up front so that the later newImage.Save never fails because
            // the directory is missing.
            if (!Directory.Exists(saveServerPath))
            {
                Directory.CreateDirectory(saveServerPath);
            }

            var operacaoCadastroItens = new OperacaoCadastroVO();

            // Base filter: an operation of type Alteracao on this record; the filters below are
            // added to it with AND.
            var criterioOperacaoCadastroItens = Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
                () => operacaoCadastroItens.TipoOperacao == TipoOperacaoEnum.Alteracao, // 0 Alterao
                () => operacaoCadastroItens.IdCadastro == entityId);

            // A single menu function is required only when cadMenuId is positive; zero means no
            // filter on Funcao.
            if (cadMenuId > 0)
            {
                criterioOperacaoCadastroItens.Conjunction.Add(
                    () => operacaoCadastroItens.Funcao == cadMenuId);
            }

            // The listed functions are joined with OR and that group is ANDed to the base filter,
            // so any one of them matches.
            if (cadMenuIds != null)
            {
                var disjunction = Veltatec.Data.Framework.Criteria.Restrictions.Disjunction();

                foreach (var item in cadMenuIds)
                {
                    disjunction.Add(() => operacaoCadastroItens.Funcao == item);

                }

                criterioOperacaoCadastroItens.Conjunction.Add(disjunction);
            }

            // Offset 0 and count 1 fetch at most one operation, loading only Operacao.Id; no order
            // is given, so with several matches the database decides which one is used.
            var lstOperacaoCadastroItens = em.Query(operacaoCadastroItens, Veltatec.Data.Framework.Criteria.ExpressionList.New(() => operacaoCadastroItens.Operacao.Id), criterioOperacaoCadastroItens, 0, 1).ToArray<OperacaoCadastroVO>();

            // With no matching operation no file is read or written and the caller gets an empty
            // string.
            if (lstOperacaoCadastroItens.Length == 0)
            {
                return string.Empty;
            }

            var arquivoFileName = saveServerPath + String.Format(imgFormat, entityId);

            var operacao = lstOperacaoCadastroItens[0].Operacao;

            // A cached file is reused only while the default image's modification date is not
            // later than the file's last write time.
            if (File.Exists(saveServerPath + String.Format(imgFormat, entityId)))
            {
                var arquivoCreationTime =
                    File.GetLastWriteTime(saveServerPath + String.Format(imgFormat, entityId));
                if (!ExisteNovaImagem(em, arquivoCreationTime, operacao))
                {
                    // isService selects the local disk path instead of the public URL.
                    return isService ? arquivoFileName : String.Format(imagemServerUrl, entityId);
                }
            }

            var arquivoOperacao = new ArquivoOperacaoVO();

            // Loads the compressed bytes of the operation's default image attachment; if several
            // exist, only the first returned is used.
            var arquivoFisico = em.GetAllArray(arquivoOperacao, Veltatec.Data.Framework.Criteria.ExpressionList.New(() => arquivoOperacao.Arquivo.Arquivo, () => arquivoOperacao.IsPadrao, () => arquivoOperacao.Arquivo.IsImage), Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
                () => arquivoOperacao.Operacao.Id == operacao.Id,
                () => arquivoOperacao.IsPadrao,
                () => arquivoOperacao.Arquivo.IsImage)).FirstOrDefault();

            if (arquivoFisico == null)
            {
                return string.Empty;
            }

            // The stored bytes are compressed, so they are unzipped before GDI+ decodes them.
            using (var image =
                Image.FromStream(new MemoryStream(CompressUtils.UnZipToBytes(arquivoFisico.Arquivo.Arquivo))))
            {
                // The file is always written as JPEG, whatever extension imgFormat gives it, and
                // it replaces any stale copy at the same path.
                using (var newImage = RedimensionarImagem(width, height, image))
                {
                    newImage.Save(arquivoFileName, ImageFormat.Jpeg);
                }
            }

            return isService ? arquivoFileName : String.Format(imagemServerUrl, entityId);
        }

        /// <summary>
        /// Retorna a imagem do Item
        /// </summary>
        /// <param name="requestUri">Uri da solicitao.</param>
        /// <param name="entityId">Id do Item</param>
        /// <param name="imageConfigEnum">Configurao da Imagem.</param>
        /// <returns>URL da Imagem do Item.</returns>
        public static string GetImagemItemFromClient(System.Uri requestUri, double? entityId, ImageConfigEnum imageConfigEnum)
        {
            var imgFormat = imageConfigEnum.NameStrFormat();
            var folder = imageConfigEnum.Folder();

            var saveServerPath = HostingEnvironment.MapPath("~") + "\\Imagens" + "\\" + folder + "\\";

            var imagemServerUrl = ResolveUrl(requestUri, "~/Imagens" + "/" + folder) + "/" + imgFormat;
            // Only the disk is checked, so a stale cached file is returned as is and a missing one
            // gives an empty string.
            if (File.Exists(saveServerPath + String.Format(imgFormat, entityId)))
            {
                return String.Format(imagemServerUrl, entityId);
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Verifica se existe uma nova imagem.
        /// </summary>
        /// <param name="em">Gerenciador de Entidades.</param>
        /// <param name="arquivoCreationTime">Data.</param>
        /// <param name="operacao">Operacao.</param>
        /// <returns> True para sim / False para no.</returns>
        public static bool ExisteNovaImagem(IEntityManager em, DateTime arquivoCreationTime, OperacaoVO operacao)
        {
            var arquivoOperacao = new ArquivoOperacaoVO();

            // Reads only IsPadrao and DataModificacao of the operation's default image attachment.
            var gestorContaItensOperacao = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<ArquivoOperacaoVO>(
                em,
                arquivoOperacao,
                Veltatec.Data.Framework.Criteria.ExpressionList.New(
                    () => arquivoOperacao.IsPadrao,
                    () => arquivoOperacao.DataModificacao),
                Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
                    () => arquivoOperacao.Operacao.Id == operacao.Id,
                    () => arquivoOperacao.Arquivo.IsImage,
                    () => arquivoOperacao.IsPadrao));

            if (gestorContaItensOperacao != null)
            {
                // Strictly later means the cache is outdated; equal times keep the cached file.
                return gestorContaItensOperacao.DataModificacao > arquivoCreationTime;
            }
        
            // With no default image attachment the cached file counts as current.
            return false;
        }

        /// <summary>
        /// Redimensiona uma imagem.
        /// </summary>
        /// <param name="largura">Largura</param>
        /// <param name="altura">Altura</param>
        /// <param name="image">Imagem.</param>
        /// <returns> Imagem redimensionada.</returns>
        public static System.Drawing.Image RedimensionarImagem(int largura, int altura, System.Drawing.Image image)
        {
            // Images with width or height at or below 120 are returned unchanged as the same
            // instance, so the caller's using blocks then dispose one object twice.
            if (image.Width <= MinWidth || image.Height <= MinHeight)
            {
                return image;
            }

            var ratioX = (double)largura / image.Width;
            var ratioY = (double)altura / image.Height;

            // The smaller ratio keeps the aspect ratio and fits both bounds: 800x600 into 200x200
            // gives ratioX 0.25 and ratioY 0.333, so ratio 0.25 yields 200x150. A target larger
            // than the source gives a ratio above 1 and enlarges the image.
            var ratio = Math.Min(ratioX, ratioY);

            // The int casts truncate, so 333.9 pixels becomes 333.
            var newWidth = (int)(image.Width * ratio);
            var newHeight = (int)(image.Height * ratio);

            // The result is a new Bitmap owned by the caller, and the source image is left intact.
            Image newImage = new Bitmap(newWidth, newHeight);
            Graphics thumbGraph = Graphics.FromImage(newImage);

            thumbGraph.InterpolationMode = InterpolationMode.HighQualityBicubic;
            thumbGraph.SmoothingMode = SmoothingMode.AntiAlias;

            thumbGraph.DrawImage(image, 0, 0, newWidth, newHeight);

            return newImage;
        }

        /// <summary>
        /// Resolve url.
        /// </summary>
        /// <param name="uri">uri</param>
        /// <param name="partialUrl">partialUrl</param>
        /// <returns>Resolve uma url.</returns>
        public static string ResolveUrl(Uri uri, string partialUrl)
        {
            var newurl = uri.Scheme + "://" + uri.Authority + VirtualPathUtility.ToAbsolute(partialUrl);
            return newurl;
        }
    }
}
