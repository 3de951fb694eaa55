/*
 * Refreshes the local CEST and NCM tables from web services whose URLs come from the web config.
 * Each refresh downloads a JSON list by HTTP GET, reformats every item's CEST code, and
 * bulk-merges the list into the table named by the entity's table attribute. AtualizarCestNcm runs
 * the CEST refresh before the NCM one, so an exception in the first stops the second from running.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Serializers;
using Newtonsoft.Json;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Util;
using Z.Dapper.Plus;

namespace PelnoDex.Web.Util.Services
{
    public static class AtualizarNcmServiceUtils
    {
        /// <summary>
        /// Null or empty input gives null. Otherwise the symbols are stripped, the rest is parsed
        /// as Int64 and laid out as 00.000.00 with leading zeros, e.g. 1234567 gives "12.345.67"
        /// and 100100 gives "01.001.00". Text that does not parse as a number makes Convert.ToInt64
        /// throw.
        /// </summary>
        private static string FormatCest(string cest)
        {
            if (string.IsNullOrEmpty(cest))
            {
                cest = null;
            }
            else
            {
                cest = string.Format("{0:00\\.000\\.00}", Convert.ToInt64(StringUtils.RemoveSimbols(cest)));
            }

            return cest;
        }

        private static void AtualizarNcm()
        {
            string url = WebConfigUtils.AtualizarNcmServiceURL;
            if (StringUtils.IsEmpty(url))
            {
                throw new InvalidOperationException("Url do Serviço de Atualização de NCM não configurado.");
            }

            var list = url.ExecGet<IList<EfdNcm>>();
            EnumerableUtils.ForEach(list, ncm => ncm.cCest = FormatCest(ncm.cCest));
            // Only the table name is read from this fresh VO; it tells Merge which table the rows
            // are written to.
            string name = new EfdNcmVO().TableAttribute.Name;
            Merge(name, list);
        }

        private static void AtualizarCest()
        {
            string url = WebConfigUtils.AtualizarCestServiceURL;
            if (StringUtils.IsEmpty(url))
            {
                throw new InvalidOperationException("Url do Serviço de Atualização de CEST não configurado.");
            }

            var list = url.ExecGet<IList<EfdCest>>();
            EnumerableUtils.ForEach(list, cest => cest.cCest = FormatCest(cest.cCest));
            string name = new EfdCestVO().TableAttribute.Name;
            Merge(name, list);
        }

        public static void AtualizarCestNcm()
        {
            AtualizarCest();
            AtualizarNcm();
        }

        /// <summary>
        /// Maps T to the given table for Dapper Plus and bulk-merges the list on a connection from
        /// the PelnoDexEntity entity manager, so rows already there are updated and new ones
        /// inserted in one operation.
        /// </summary>
        private static void Merge<T>(string name, IList<T> models)
            where T : class
        {
            DapperPlusManager.AddLicense("LICENSE_NAME_PLACEHOLDER", "LICENSE_KEY_PLACEHOLDER");
            DapperPlusManager.Entity<T>().Table(name);
            using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                manager.Connection.Open();
                manager.Connection.BulkMerge(models);
            }
        }
       

        /// <summary>
        /// Synchronous wrapper: runs GetAsync through TaskUtils.Run, so the caller blocks until the
        /// download and deserialization finish.
        /// </summary>
        public static T ExecGet<T>(this string url) where T : class
        {
            return TaskUtils.Run(() => GetAsync<T>(url));
        }

        private static async Task<T> GetAsync<T>(string url) where T : class
        {
            string contentString = string.Empty;
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    using (HttpResponseMessage response = await client.GetAsync(url))
                    {
                        response.EnsureSuccessStatusCode();
                        using (var content = response.Content)
                        {
                            contentString = await content.ReadAsStringAsync().ConfigureAwait(false);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure in the request, including a non-success status raised by
                    // EnsureSuccessStatusCode, is rethrown as a WebException whose message starts
                    // with a service label and keeps the original as the inner exception.
                    StringBuilder messages = new StringBuilder($"Veltatec WS:{StringUtils.NewLine()}");
                    messages.AppendLine(ExceptionUtils.GetMessages(e));
                    throw new System.Net.WebException(messages.ToString(), e);
                }
            }

            // Deserialization runs outside the try, so malformed JSON surfaces as a Json.NET
            // exception rather than a WebException.
            return JsonConvert.DeserializeObject<T>(contentString);
        }
    }
}
