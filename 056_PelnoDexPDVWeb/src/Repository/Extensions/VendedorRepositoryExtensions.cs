/*
 * Builds what a caller needs to export Vendedor records as CSV. The query selects Id, Descricao,
 * Senha, CartaoId and CartaoRegistroId, orders by Id and filters by EmpresaId. It comes with a
 * count validator and a per-entity formatter. The formatter strips invalid characters from
 * Descricao and, when the repository is a SafeRepository, replaces Senha with its encrypted form.
 * The private query builder feeds the public tuple method, which binds both delegates to the given
 * repository.
 */
using Veltatec.Base.Utils;
using PelnoDex.PDV.Model.Models.Cadastros.Vendedor;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repository.Safe;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repository.Extensions
{
    internal static class VendedorRepositoryExtensions
    {
        /// <summary>
        /// Senha and the two card columns must stay in this select list, because the formatter
        /// reads Senha from every entity it receives.
        /// </summary>
        private static Query<T> VendedorCsvQuery<T>(this T model, string tableName, int? empresaId) where T : Vendedor => model.Of<T>(tableName)
                                                                                                                              .Select(m => m.Id.Cast<object>()
                                                                                                                                          , m => m.Descricao
                                                                                                                                          , m => m.Senha
                                                                                                                                          , m => m.CartaoId
                                                                                                                                          , m => m.CartaoRegistroId
                                                                                                                              )
                                                                                                                              .OrderBy(m => m.Id.Cast<object>())
                                                                                                                              .WhereAnd(m => m.EmpresaId
                                                                                                                                      , empresaId
                                                                                                                              );

        public static (Query<Vendedor> Query
                     , Action<IEnumerable<Vendedor>> Validator
                     , Action<Vendedor> FormatEntity
                     ) VendedorCsvQueryTyple<TRep>(this TRep repository
                                                 , string tableName
                                                 , int? empresaId = default
                                                 ) where TRep : IRepository
                                                        , IVendedorRepository
        {
            // The empty Vendedor serves only as the extension receiver that fixes the query's type
            // as Vendedor.
            var model = new Vendedor();

            var query = model.VendedorCsvQuery(tableName
                                             , empresaId
                                             );

            // The formatter is an inline lambda that closes over repository, since its encryption
            // step depends on which repository was passed in.
            return ( query, (e) => repository.EntitiesCountValidator(e, "vendedor(es) de PDV cadastrado(s)"), (entity) => { 
                
                // The lambda only names Descricao as the member whose invalid characters are
                // removed.
                entity.RemoveInvalidChars(m => m.Descricao);

                // This is a runtime type test. Only a SafeRepository, or a subclass of one, gets
                // encrypted passwords; any other IVendedorRepository leaves Senha exactly as it
                // was read.
                if (repository is SafeRepository)
                {
                    // Senha is overwritten on the entity itself, so apply the formatter once per
                    // entity; a second call would encrypt the already encrypted value.
                    entity.Senha = EncryptUtils.Encrypt(entity.Senha);
                }
            });

        }
    }
}
