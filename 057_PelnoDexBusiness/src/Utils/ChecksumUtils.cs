namespace PelnoDex.Business.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Domain.Entities.Upload;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Data.SqlBuilder;
    using Veltatec.Data.SqlBuilder.Query;
    using Veltatec.Data.Utils;
    using Veltatec.Base.Utils;
    using Extensions;
    using PelnoDex.Domain.Contracts;

    /// <summary>
    /// Utilitario para calculo de CheckSum de arquivos.
    /// </summary>
    public static class ChecksumUtils
    {
        /// <summary>
        /// CheckSum geral dos arquivos com base no Id(PK).
        /// </summary>
        /// <returns>CheckSum geral dos arquivos seguindo Id(PK).</returns>
        public static decimal TotalArquivos()
        {
            // The "checksum" here is the sum of all primary key ids, and NVL turns an empty table
            // into 0 instead of null.
            var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            var arquivoUpload = new ArquivoUploadVO();
            var qSelect = DBQuery.Select()
                .Field(DBFunction.Function(Function.NVL, DBAggregate.Aggregate(AggregateFunction.SUM,
                    DBField.Field(() => arquivoUpload.Id)), DBConst.Decimal(0)))
                .From(
                    arquivoUpload);
            var sql = qSelect.ToSQLString(em.DatabaseSqlBuilder());

            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// CheckSum dos arquivos sem CheckSum preenchido pelo sistema legado.
        /// </summary>
        /// <returns>CheckSum dos arquivos sem CheckSum preenchido no sistema legado.</returns>
        public static decimal TotalArquivosSemCheckSum()
        {
            var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
            var arquivoUpload = new ArquivoUploadVO();
            // This sums the ids only of rows whose compressed checksum is null or empty. The two
            // conditions are ORed.
            var qSelect = DBQuery.Select()
                .Field(DBFunction.Function(Function.NVL, DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => arquivoUpload.Id)), DBConst.Decimal(0)))
                .From(arquivoUpload)
            .WhereField(arquivoUpload.TableAttribute.Name, () => arquivoUpload.CompressedChecksum, Compare.Is, DBConst.Null())
            .OrWhere(arquivoUpload.TableAttribute.Name, () => arquivoUpload.CompressedChecksum, Compare.Equal, DBConst.String(""));
            var sql = qSelect.ToSQLString(em.DatabaseSqlBuilder());
            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }

        /// <summary>
        /// Corrigi os arquivos sem CheckSum por uma rotina interna.
        /// </summary>
        /// <returns>Total de arquivos corrigidos.</returns>
        public static int CorrigirChecksumAll(bool somenteChecksumVazio = false)
        {
            int count = 0;
            // The whole id list is read before any update. Each file is then fixed in its own
            // transaction, so a failure stops the loop and leaves the earlier files committed.
            var lista = GetAllArquivoUpload(somenteChecksumVazio);
            foreach (var arquivoUploadVO in lista)
            {
                CorrigirChecksum(arquivoUploadVO.Id.ToDouble());
                count++;
            }

            return count;
        }
        
        /// <summary>
        /// Corrigi o CheckSum de um arquivo.
        /// </summary>
        /// <param name="em">Gerenciador de Entidades.</param>
        /// <param name="arquivoUpload">Arquivo a ser corrigido.</param>
        /// <returns>Novo CheckSum do Arquivo.</returns>
        public static string CorrigirChecksum(IEntityManager em, ArquivoUploadVO arquivoUpload)
        {
            if (arquivoUpload == null)
            {
                return null;
            }

            // Two MD5 hashes are stored in upper-case text: one over the stored compressed bytes
            // and one over the decompressed content.
            var originCheckSum = CompressUtils.UnZipToBytes(arquivoUpload.Arquivo);
            arquivoUpload.CompressedChecksum = arquivoUpload.Arquivo.EncryptMd5().ToUpper();
            arquivoUpload.Checksum = originCheckSum.EncryptMd5().ToUpper();
            
            // Only the two checksum columns are written, so other fields loaded or left empty on
            // this partially fetched entity are not saved.
            em.Save(arquivoUpload, () => arquivoUpload.CompressedChecksum, () => arquivoUpload.Checksum);
            return arquivoUpload.Checksum;
        }

        /// <summary>
        /// Corrigi o CheckSum de um arquivo.
        /// </summary>
        /// <param name="em">Gerenciador de Entidades.</param>
        /// <param name="arquivoUploadId">Arquivo a ser corrigido.</param>
        /// <returns>Novo CheckSum do Arquivo.</returns>
        public static string CorrigirChecksum(IEntityManager em, double? arquivoUploadId)
        {
            if (!arquivoUploadId.HasValue)
            {
                return null;
            }

            var arquivoUpload = new ArquivoUploadVO();
            // Only the file content is fetched, which is all CorrigirChecksum needs. An id with no
            // matching row returns null from the overload it delegates to.
            arquivoUpload =
                EntityUtils.GetEntityByCriteria<ArquivoUploadVO>(
                    em,
                    arquivoUpload,
                    ExpressionList.New(
                        () => arquivoUpload.Arquivo
                        ), DetachedCriteria.New(
                        () => arquivoUpload.Id == arquivoUploadId));
            return CorrigirChecksum(em, arquivoUpload);
        }

        /// <summary>
        /// Corrigi o CheckSum de um arquivo.
        /// </summary>
        /// <param name="arquivoUploadId">Arquivo a ser corrigido.</param>
        /// <returns>Novo CheckSum do Arquivo.</returns>
        public static string CorrigirChecksum(double? arquivoUploadId)
        {
            // The transaction is committed only when the update succeeds. Any exception rolls it
            // back and is rethrown unchanged.
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    var ret = CorrigirChecksum(em, arquivoUploadId);
                    em.CommitTransaction();
                    return ret;
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Recupera a lista de arquivos.
        /// </summary>
        /// <param name="checksumVazio">Sinaliza que s devem retornar os arquivos com checksum vazio.</param>
        /// <returns>Lista de Arquivos.</returns>
        public static IList<ArquivoUploadVO> GetAllArquivoUpload(bool checksumVazio)
        {
            var arquivoUpload = new ArquivoUploadVO();
            DetachedCriteria criterio = null;
            if (checksumVazio)
            {
                // Without this filter the criteria stays null and every upload is returned. With
                // it, rows whose compressed checksum is null or empty are matched by an OR.
                criterio = new DetachedCriteria();
                criterio.Disjunction = Restrictions.Disjunction();
                criterio.Disjunction.Add(() => arquivoUpload.CompressedChecksum == null);
                criterio.Disjunction.Add(() => arquivoUpload.CompressedChecksum == "");
            }
            // Only the Id column is loaded. Callers reload each file by id before hashing it.
            var lst = EntityUtils.GetAll<ArquivoUploadVO>(arquivoUpload, ExpressionList.New(() => arquivoUpload.Id), criterio);
            return lst;
        }
    }
}
