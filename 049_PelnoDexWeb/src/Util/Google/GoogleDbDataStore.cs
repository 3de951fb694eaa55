/*
 * Persists Google auth library data in the database: each key maps to an OAuthTokenVO row whose
 * Token holds the value serialized to JSON and then encrypted, tied to the user given at
 * construction. StoreAsync inserts or updates the row for a key, GetAsync decrypts and
 * deserializes it, DeleteAsync removes it and ClearAsync empties the table. All the work finishes
 * before each method returns, and every method hands back an already completed task.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

using Google.Apis.Util.Store;

using Veltatec.Data;
using Veltatec.Data.Utils;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Serialization.Serializers;

using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Sistema.Google;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Manager;

namespace PelnoDex.Web.Util.Google
{
    public class GoogleDbDataStore : IDataStore
    {
        /// <summary>
        /// Recorded on every row that StoreAsync writes; GetAsync and DeleteAsync match on the key
        /// only, not on this user.
        /// </summary>
        public UsuarioVO Usuario { get; set; }

        public GoogleDbDataStore(UsuarioVO usuario)
        {
            try
            {
                this.Usuario = usuario;
            }
            catch
            {
                throw;
            }
        }

        public Task StoreAsync<T>(string key, T value)
        {
            if (string.IsNullOrEmpty(key)) { throw new ArgumentException("Key MUST have a value"); }

            var serializer = new JsonSerializer();

            var serialized = serializer.Serialize<object>(value);
            OAuthTokenVO oAuthToken = new OAuthTokenVO();

            // Reuses the existing row for this key when there is one, so storing again overwrites
            // the token instead of adding a row; otherwise a new entity is created.
            oAuthToken = EntityUtils.GetEntityByCriteria(oAuthToken, ExpressionList.New(() => oAuthToken.Token), DetachedCriteria.New(() => oAuthToken.UserKey == key)) ?? new OAuthTokenVO();

            oAuthToken.UserKey = key;
            oAuthToken.Token = EncryptUtils.Encrypt(serialized);
            oAuthToken.Usuario = Usuario;

            EntityUtils.SaveSingleOperation(oAuthToken);

            // Task.Delay(0) returns an already completed task, since the save has finished by this
            // point.
            return Task.Delay(0);
        }

        public Task DeleteAsync<T>(string key)
        {
            OAuthTokenVO oAuthToken = new OAuthTokenVO();

            EntityUtils.DeleteSingleOperation(oAuthToken, DetachedCriteria.New(() => oAuthToken.UserKey == key));

            return Task.Delay(0);
        }

        public Task<T> GetAsync<T>(string key)
        {
            if (string.IsNullOrEmpty(key)) { throw new ArgumentException("Key MUST have a value"); }

            Task<T> result = null;

            var tsc = new TaskCompletionSource<T>();

            try
            {
                OAuthTokenVO oAuthToken = new OAuthTokenVO();

                // When a key has duplicate rows, all of them are deleted from the database, yet
                // the first one, already loaded into query, is still decrypted and returned by
                // this call; a later call finds nothing and yields default(T).
                IList<OAuthTokenVO> query = EntityUtils.GetAll(oAuthToken, ExpressionList.New(() => oAuthToken.Token), DetachedCriteria.New(() => oAuthToken.UserKey == key));

                if (query.Count > 1)
                {
                    EntityUtils.DeleteSingleOperation(oAuthToken, DetachedCriteria.New(() => oAuthToken.UserKey == key));
                }

                oAuthToken = query.FirstOrDefault();

                if (oAuthToken != null)
                {                    
                    var resultado = EncryptUtils.Decrypt(oAuthToken.Token);
                    var serializer = new JsonSerializer();

                    tsc.SetResult(serializer.Deserialize<T>(resultado));
                }
                else
                {
                    // No row for the key yields default(T), which is null for reference types.
                    tsc.SetResult(default(T));
                }
            }
            catch (Exception ex)
            {
                // Failures here surface on the returned task instead of being thrown; only the
                // empty-key check above throws directly.
                tsc.SetException(ex);
            }
          
            result = tsc.Task;

            return result;
        }

        public Task ClearAsync()
        {
            try
            {
                // Truncates the whole token table, removing the rows of every user, not only those
                // of Usuario.
                String sql = "TRUNCATE TABLE TbInt_OAuthToken";

                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    entityManager.OpenConnection(); try { entityManager.ExecuteStatement(sql); }                 
                    finally { entityManager.CloseConnection(); }
                }

                return Task.Delay(0);
            }
            catch (Exception ex) { throw ex; }
        }
    }
}
