using Veltatec.Data.Framework.Criteria;
using System;
using System.Linq.Expressions;

namespace Veltatec.Data.Utils
{
    /// <summary>
    /// Entry point for building criteria from boolean lambdas.
    /// </summary>
    public static class ComparissonList
    {
        /// <summary>
        /// Permite criar uma <see cref="DetachedCriteria"/>, nas duas formas expressas abaixo:
        /// <code>
        /// var criteria1 = ComparissonList.New(() => abc.Field == 'text');
        /// var criteria2 = ComparissonList.New(() => (abc.Field == val && bcd.Field == 48) || ghi.Field == date)
        /// </code>
        /// </summary>
        /// <param name="expressions"><see cref="LambdaExpression"/>O(s) lambda expression necessitam de ter o retorno Booleano.</param>
        public static DetachedCriteria New(params Expression<Func<bool>>[] expressions)
        {
            // All expressions are handed to GetCriteria together in one call.
            return EntityUtils.GetCriteria(expressions);
        }
    }
}
