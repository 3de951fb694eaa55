/*
 * Looks up the operation linked to a registration record and its image files stored as
 * ArquivoOperacaoVO, and checks whether a stored image is newer than a caller's timestamp.
 * GetOperacaoCadastro resolves the link by operation type, function and registration id. The first
 * GetArquivoOperacaoImagem overload feeds that result into the second, which filters by the linked
 * operation's Id. The file-Id overloads skip the link and go straight to the file. Every method
 * works on an IEntityManager the caller supplies, and returns null or false when no row matches.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Upload;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.Business.Operacoes.Upload
{
    public static class UploadBusiness
    {

        /// <summary>
        /// Only Operacao.Id is listed in the expression list, so the returned link is for reaching
        /// its operation, not for reading its other columns. All three filters must match, and the
        /// trailing 0, 1 arguments page the query.
        /// </summary>
        public static OperacaoCadastroVO GetOperacaoCadastro(IEntityManager em, int tipoOperacao, int funcao, double cadastroId)
        {
            OperacaoCadastroVO operacaoCadastroVO = new OperacaoCadastroVO();

            var collection = em.Query(operacaoCadastroVO, ExpressionList.New(() => operacaoCadastroVO.Operacao.Id)
                                                       , DetachedCriteria.New(() => operacaoCadastroVO.TipoOperacao == tipoOperacao
                                                                           , () => operacaoCadastroVO.IdCadastro == cadastroId
                                                                           , () => operacaoCadastroVO.Funcao == funcao), 0, 1).ToArray<OperacaoCadastroVO>();

            // FirstOrDefault gives null on an empty array, and the second GetArquivoOperacaoImagem
            // overload passes that null straight through.
            var operacaoCadastro = collection.FirstOrDefault();


            return operacaoCadastro;
        }

        public static ArquivoOperacaoVO GetArquivoOperacaoImagem(IEntityManager em, int tipoOperacao, int funcao, double cadastroId, bool isPadrao = true)
        {
            var operacaoCadastro = GetOperacaoCadastro(em, tipoOperacao, funcao, cadastroId);

            return GetArquivoOperacaoImagem(em, operacaoCadastro, isPadrao);
        }

        public static ArquivoOperacaoVO GetArquivoOperacaoImagem(IEntityManager em, OperacaoCadastroVO operacaoCadastro, bool isPadrao = true)
        {
            ArquivoOperacaoVO arquivoOperacao;

            // A missing link stops here, so callers of the first overload get null when no
            // operation matches the type, function and registration id.
            if (operacaoCadastro == null)
                return null;


            var operacao = operacaoCadastro.Operacao;

            arquivoOperacao = new ArquivoOperacaoVO();

            // Results are always limited to images of this operation. The default-flag filter is
            // added only when isPadrao is true, so passing false lets any image of the operation
            // qualify, default or not.
            var dc = DetachedCriteria.New(() => arquivoOperacao.Operacao.Id == operacao.Id, () => arquivoOperacao.Arquivo.IsImage == true);

            if (isPadrao)
            {
                dc.Add(() => arquivoOperacao.IsPadrao == true);
            }

            // Ordering by Arquivo.Id descending makes FirstOrDefault pick the matching image with
            // the highest file Id. For example, if files 7 and 12 both match, 12 is returned. The
            // expression list requests the content, both checksums, the image flag, the
            // modification date and the default flag.
            arquivoOperacao = em.GetAllArray(arquivoOperacao, OrderByDesc.New(() => arquivoOperacao.Arquivo.Id)
                                            , ExpressionList.New(() => arquivoOperacao.Arquivo.Arquivo
                                                                , () => arquivoOperacao.Arquivo.Checksum
                                                                , () => arquivoOperacao.Arquivo.CompressedChecksum
                                                                , () => arquivoOperacao.Arquivo.IsImage
                                                                , () => arquivoOperacao.DataModificacao
                                                                , () => arquivoOperacao.IsPadrao), dc).FirstOrDefault();

            return arquivoOperacao;

        }

        /// <summary>
        /// Looks up by file Id instead of by operation. The IsImage condition means a file with
        /// that Id that is not an image yields null.
        /// </summary>
        public static ArquivoOperacaoVO GetArquivoOperacaoImagem(IEntityManager em, double arquivoId)
        {


            ArquivoOperacaoVO arquivoOperacao = new ArquivoOperacaoVO();

            arquivoOperacao = em.GetAllArray(arquivoOperacao, OrderByDesc.New(() => arquivoOperacao.Arquivo.Id)
                                            , ExpressionList.New(() => arquivoOperacao.Arquivo.Arquivo
                                                                , () => arquivoOperacao.Arquivo.Checksum
                                                                , () => arquivoOperacao.Arquivo.CompressedChecksum
                                                                , () => arquivoOperacao.Arquivo.IsImage
                                                                , () => arquivoOperacao.DataModificacao
                                                                , () => arquivoOperacao.IsPadrao)
                                            , DetachedCriteria.New(() => arquivoOperacao.Arquivo.Id == arquivoId
                                                                , () => arquivoOperacao.Arquivo.IsImage == true)).FirstOrDefault();


            return arquivoOperacao;

        }

        /// <summary>
        /// Only the operation's default image is compared; non-default images are ignored however
        /// recent they are.
        /// </summary>
        public static bool HasNovoArquivoOperacaoImagem(IEntityManager em, DateTime ultimaDataModificacao, OperacaoVO operacao)
        {

            var arquivoOperacaoVO = new ArquivoOperacaoVO();

            //busca o arquivo que esta marcado como padrao
            var arquivoOperacao = EntityUtils.GetEntityByCriteria(em, arquivoOperacaoVO, ExpressionList.New(() => arquivoOperacaoVO.IsPadrao
                                                                                             , () => arquivoOperacaoVO.DataModificacao)
                                                                      , DetachedCriteria.New(() => arquivoOperacaoVO.Operacao.Id == operacao.Id
                                                                                          , () => arquivoOperacaoVO.Arquivo.IsImage == true
                                                                                          , () => arquivoOperacaoVO.IsPadrao == true));

            // The null-conditional makes a missing default image compare as false, and the strict
            // greater-than means an equal timestamp is not new. With ultimaDataModificacao at
            // 10:00, a stored 10:00 gives false and 10:01 gives true.
            return arquivoOperacao?.DataModificacao > ultimaDataModificacao;
        }
        /// <summary>
        /// Same check keyed by file Id, requesting only DataModificacao and paged with 0, 1 like
        /// GetOperacaoCadastro. An unknown Id, or one belonging to a non-image file, returns false.
        /// </summary>
        public static bool HasNovoArquivoOperacaoImagem(IEntityManager em, DateTime ultimaDataModificacao, double arquivoId)
        {

            ArquivoOperacaoVO arquivoOperacao = new ArquivoOperacaoVO();

            arquivoOperacao = em.Query(arquivoOperacao, ExpressionList.New(() => arquivoOperacao.DataModificacao)
                                        , DetachedCriteria.New(() => arquivoOperacao.Arquivo.Id == arquivoId
                                        , () => arquivoOperacao.Arquivo.IsImage == true), OrderByDesc.New(() => arquivoOperacao.Arquivo.Id), 0, 1)
                                        .ToArray<ArquivoOperacaoVO>()
                                        .FirstOrDefault();


            return arquivoOperacao?.DataModificacao > ultimaDataModificacao;
        }
    }
}
