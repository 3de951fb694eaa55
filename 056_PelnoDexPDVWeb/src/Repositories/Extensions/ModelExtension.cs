using Veltatec.Base.Utils;
using PelnoDex.PDV.Model.Contracts;
using PelnoDex.PDV.Web.Data.Extensions;
using PelnoDex.PDV.Web.Repositories.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.PDV.Web.Repositories.Extensions
{
    /// <summary>
    /// Each cleaner reads the current value, cleans it and writes it back through the property
    /// named in the expression.
    /// </summary>
    internal static class ModelExtension
    {
        /// <summary>
        /// Remove os caraceres inválidos
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value">Valor</param>
        /// <returns></returns>
        private static T RemoveInvalidChars<T>(T value) => value is string s ? (T)(object)StringUtils.RemoveInvalidChars(s) : value;

        /// <summary>
        /// Remove os caraceres inválidos
        /// </summary>
        /// <typeparam name="T">Entidade</typeparam>
        /// <param name="model">Entidade</param>
        /// <param name="expression">Expressão</param>
        public static void RemoveInvalidChars<T>(this T model, Expression<Func<string>> expression) where T : Entity
        {
            // The parameterless lambda reads the value from whatever it captures, while the write
            // goes to model. Both must refer to the same object, or model receives another
            // object's cleaned value.
            var value = expression.Compile().Invoke();
            var property = expression.GetPropertyInfo();
            property.SetValue(model, RemoveInvalidChars(value));
        }

        /// <summary>
        /// Remove os caraceres inválidos
        /// </summary>
        /// <typeparam name="T">Entidade</typeparam>
        /// <param name="model">Entidade</param>
        /// <param name="expression">Expressão</param>
        public static void RemoveInvalidChars<T>(this T model, Expression<Func<T, string>> expression) where T : Entity
        {
            // The value is read from model itself, so the read and the write always target the
            // same instance.
            var value = expression.Compile().Invoke(model);
            var property = expression.GetPropertyInfo();
            property.SetValue(model, RemoveInvalidChars(value));
        }

        /// <summary>
        /// Permite somente números
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value">Valor</param>
        /// <returns></returns>
        private static T OnlyNumber<T>(T value) => value is string s ? (T)(object)StringUtils.OnlyNumber(s) : value;

        /// <summary>
        /// Permite somente números
        /// </summary>
        /// <typeparam name="T">Entidade</typeparam>
        /// <param name="model">Entidade</param>
        /// <param name="expression">Expressão</param>
        public static void OnlyNumber<T>(this T model, Expression<Func<string>> expression) where T : Entity
        {
            // Same rule as RemoveInvalidChars: the captured object must be model.
            var value = expression.Compile().Invoke();
            var property = expression.GetPropertyInfo();
            property.SetValue(model, OnlyNumber(value));
        }

        // ##### Validadores #####

        /// <summary>
        /// Valida se há entidades armazenadas
        /// </summary>
        /// <typeparam name="TRep">Tipo de repositório</typeparam>
        /// <typeparam name="TEntity">Entidade</typeparam>
        /// <param name="repository">Repositório</param>
        /// <param name="entities">Entidades</param>
        /// <param name="msg">Mensagem de erro</param>
        public static void EntitiesCountValidator<TRep, TEntity>(this TRep repository, IEnumerable<TEntity> entities, string msg) where TRep : IRepository where TEntity : Entity
        {
            // Throws when nothing was read. The message includes the repository's ToString so the
            // source can be identified.
            if (!entities.Any()) throw new InvalidOperationException($"Não contém {msg} no Sistema Gestor ({repository}).");
        }
    }
}
