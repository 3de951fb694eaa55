/*
 * Base class for exporters that answer web-service requests with WsResult values. Each request
 * method is virtual. Some default to returning null and others throw NotImplementedException, so a
 * concrete exporter overrides only the requests it handles. The protected helpers build results.
 * ResultComErro wraps an exception into an error result, and ToJsonAndCompressToBase64String turns
 * an object into zipped text. The CompressDataSet overloads run each QueryCommand through the
 * entity manager, name each resulting table and collect them in one DataSet. They then hand it to
 * the private overload, which zips the serialized set and counts its rows.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Extensions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts;
using Veltatec.Integrator.Lib;
using Veltatec.Api.Client;
using PelnoDex.PDV.Web.Config;
using Veltatec.Serialization.Serializers;
using PelnoDex.PDV.Web.Results;
using PelnoDex.PDV.Web.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Veltatec.Data.Utils;

namespace PelnoDex.PDV.Web.Exporter
{
    /// <summary>
    /// métodos comuns entre todos os tipos exporters
    /// </summary>
    public abstract class Exporter : IExporter
    {
        /// <summary>
        /// Shared message that subclasses can use for input that cannot be imported.
        /// </summary>
        protected const string INFORMACAO_INVALIDA_IMPORTACAO = "Informação inválida para importação.";

        #region ChecarSeExisteChequeDevolvido

        #region Default

        /// <summary>
        /// The default returns null rather than throwing, so an exporter that does not override it
        /// yields no result instead of an error.
        /// </summary>
        public virtual WsResult ChecarSeExisteChequeDevolvido(int empresaId, string cpfCnpj)
        {
            return null;
        }

        #endregion

        #endregion

        #region GetAtendimentoGourmet

        #region Default

        public virtual WsResult GetAtendimentoGourmet(int empresaId, double atendimentoId)
        {
            return null;
        }

        #endregion

        #endregion

        #region GetAtendimentosGourmetPorComandas

        #region Default

        public virtual WsResult GetAtendimentosGourmetPorComandas(int empresaId, double[] comandaIds)
        {
            return null;
        }

        #endregion

        #endregion

        #region GetAtendimentosGourmetMapa

        #region Default

        public virtual WsResult GetAtendimentosGourmetMapa(int empresaId, string filtro, bool isSomenteComanda, bool isSomenteLocalizacao)
        {
            // Unlike the null-returning defaults above, this request throws, with the message
            // built from the method name through nameof.
            throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado(nameof(GetAtendimentosGourmetMapa)));
        }

        #endregion

        #endregion

        #region GetAtendimentosDeliveryMapa

        #region Default

        public virtual WsResult GetAtendimentosDeliveryMapa(int empresaId, string filtro, bool isSomenteSaiuEntrega)
        {
            throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado(nameof(GetAtendimentosDeliveryMapa)));
        }

        #endregion

        #endregion

        #region GetAllAtendimentosGourmet

        #region Default

        public virtual WsResult GetAllAtendimentosGourmet(int empresaId)
        {
            throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado(nameof(GetAllAtendimentosGourmet)));
        }

        #endregion

        #endregion

        #region GetAtendimentoIdentificacaoConsumidorDelivery

        #region Default

        public virtual WsResult GetAtendimentoIdentificacaoConsumidorDelivery(int empresaId, double atendimentoId)
        {
            throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado(nameof(GetAtendimentoIdentificacaoConsumidorDelivery)));
        }

        #endregion

        #endregion

        #region ChecarSolicitacaoLiberacaoRemotaSupervisor

        #region Default

        public virtual WsResult ChecarSolicitacaoLiberacaoRemotaSupervisor(int empresaId, double solicitacaoLiberacaoRemotaId)
        {
            return null;
        }

        #endregion

        #endregion

        #region métodos compartilhados entre os diferentes exporters

        /// <summary>
        /// padrão de retorno de métodos para exportar em caso de exception
        /// </summary>
        protected WsResult ResultComErro(string methodName, Exception ex)
        {
            // The error text is "WS (name)." followed by one line break and the exception message.
            // For method Foo with message "x" it gives "WS (Foo)." plus a newline plus "x". Result
            // is an empty string and ErroTipo holds the exception's full type name.
            string erro = "WS (" + methodName + ")." + NewLine(1) + ex.Message;
            return new WsResult()
            {
                Erro = erro,
                Result = string.Empty,
                ErroTipo = ex.GetType().FullName
            };
        }

        protected string ToJsonAndCompressToBase64String<T>(T obj)
        {
            // The object becomes JSON first and is then zipped and encoded as Base64, so the
            // compressed data travels as a string.
            string result = JsonSerializer.ToJson(obj);
            result = CompressUtils.ZipToBase64String(result);
            return result;
        }

        private WsResult CompressDataSet(DataSet dataSet)
        {
            // Count is the sum of rows across all tables; tables with 3 and 5 rows give 8.
            int total = 0;
            foreach (DataTable dt in dataSet.Tables.OfType<DataTable>())
                total += dt.Rows.Count;
            // Result holds the zipped output of the serialized DataSet, not Base64 text.
            return new WsResult()
            {
                Result = CompressUtils.Zip(DataSetSerialize.SerializeDataSet(dataSet)),
                Count = total
            };
        }

        /// <summary>
        /// Each dictionary key becomes its DataTable's name. A null or empty key stops the export
        /// at that entry with InvalidOperationException.
        /// </summary>
        protected WsResult CompressDataSet(IEntityManager em, IDictionary<string, QueryCommand> queryDict)
        {
            DataSet dataSet = new DataSet();
            foreach (KeyValuePair<string, QueryCommand> queryKvp in queryDict)
            {
                QueryCommand q = queryKvp.Value;
                string dataTableName = queryKvp.Key;
                if (string.IsNullOrEmpty(dataTableName))
                {
                    throw new InvalidOperationException(string.Format("Entidade '{0}' com erro:{1}'DataTableName' não pode ser nula.", q.EntityInstance.GetType().Name, NewLine(1)));
                }
                // Each query is turned into SQL by EntityUtils.GetSelectQuery and run at once
                // through em. Tables are added in the order the dictionary enumerates.
                DataTable dtDataTable = em.GetDataTable(EntityUtils.GetSelectQuery(em, q));
                dtDataTable.TableName = dataTableName;
                dataSet.Tables.Add(dtDataTable);
            }
            return CompressDataSet(dataSet);
        }

        /// <summary>
        /// This list variant takes each table name from the entity's TableAttribute.Description,
        /// which must be non-empty.
        /// </summary>
        protected WsResult CompressDataSet(IEntityManager em, IList<QueryCommand> queryList)
        {
            DataSet dataSet = new DataSet();
            foreach (QueryCommand q in queryList)
            {
                if (string.IsNullOrEmpty(q.EntityInstance.TableAttribute.Description))
                {
                    throw new InvalidOperationException(string.Format("Entidade '{0}' com erro:{1}'DataTableName' não pode ser nula.", q.EntityInstance.GetType().Name, NewLine(1)));
                }
                DataTable dt = em.GetDataTable(EntityUtils.GetSelectQuery(em, q));
                dt.TableName = q.EntityInstance.TableAttribute.Description;
                dataSet.Tables.Add(dt);
            }
            return CompressDataSet(dataSet);
        }

        /// <summary>
        /// Lets subclasses compress through IntegratorUtils.
        /// </summary>
        protected byte[] Compress<T>(T obj)
        {
            return IntegratorUtils.Compress(obj);
        }

        protected string NewLine(int total = 1) => StringUtils.NewLine(total);

        #endregion

    }
}
