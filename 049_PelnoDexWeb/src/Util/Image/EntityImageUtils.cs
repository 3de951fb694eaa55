/*
 * Finds the stored image of a register record for the thumbnails. Each public lookup opens its own
 * PelnoDex entity manager, which is disposed when the call returns, and delegates to
 * UploadBusiness or ImagemUtils. GetArquivoOperacao runs both the operation search and the file
 * lookup on that one manager.
 */
using System;
using System.Drawing.Imaging;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Operacoes.Upload;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;

namespace PelnoDex.Web.Util.Image
{
    /// <summary>
    /// The image of a register's record (customer, product) for the thumbnails: the record's
    /// operation under the first of the given register functions that has one, its default image
    /// file, and the 40x40 size the thumbnail folders are named after.
    /// </summary>
    public static class EntityImageUtils
    {
        public const int WidthDefault = 40;

        public const int HeightDefault = 40;

        /// <summary>
        /// Thumbnails are written in this format unless a caller picks another. JPEG keeps no
        /// transparency.
        /// </summary>
        public static readonly ImageFormat ImageFormatDefault = ImageFormat.Jpeg;

        public static OperacaoCadastroVO GetOperacaoCadastro(double? cadastroId, int[] funcoes, int tipoOperacao)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return GetOperacaoCadastro(em, cadastroId, funcoes, tipoOperacao);
        }

        /// <summary>
        /// Shares one manager between the operation search and the image-file lookup, so both read
        /// in the same session.
        /// </summary>
        public static ArquivoOperacaoVO GetArquivoOperacao(double? cadastroId, int[] funcoes, int tipoOperacao)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return UploadBusiness.GetArquivoOperacaoImagem(em, GetOperacaoCadastro(em, cadastroId, funcoes, tipoOperacao));
        }

        public static bool ExisteNovaImagem(DateTime arquivoCreationTime, OperacaoVO operacao)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                return ImagemUtils.ExisteNovaImagem(em, arquivoCreationTime, operacao);
        }

        /// <summary>
        /// A plain pass-through to ImagemUtils; it needs no entity manager.
        /// </summary>
        public static System.Drawing.Image RedimensionarImagem(int largura, int altura, System.Drawing.Image image)
        {
            return ImagemUtils.RedimensionarImagem(largura, altura, image);
        }

        /// <summary>
        /// Tries the functions in array order and returns the first operation found, so the array
        /// order sets the priority. An empty array, or no match at all, gives null. A null record
        /// id is searched as 0.
        /// </summary>
        private static OperacaoCadastroVO GetOperacaoCadastro(IEntityManager em, double? cadastroId, int[] funcoes, int tipoOperacao)
        {
            foreach (int funcao in funcoes)
            {
                var operacaoCadastro = UploadBusiness.GetOperacaoCadastro(em, tipoOperacao, funcao, cadastroId ?? 0);
                if (operacaoCadastro != null)
                    return operacaoCadastro;
            }

            return null;
        }
    }
}
