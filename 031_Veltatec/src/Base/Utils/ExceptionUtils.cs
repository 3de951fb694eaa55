namespace Veltatec.Base.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class ExceptionUtils
    {
        /// <summary>
        /// Get all messages contained in a exception (inner) throws
        /// </summary>
        /// <param name="exception">Exception thrown</param>
        /// <example>var messages = exception.GetExceptionMessages();</example>
        public static IEnumerable<string> GetExceptionMessages(this Exception exception)
        {
            // Outermost message first, then down the InnerException chain to null; a null
            // exception gives no messages.
            return EnumerableUtils.FromHierarchy(exception, nextItem => nextItem.InnerException).Select(ex => ex.Message);
        }

        private static IEnumerable<string> GetAggregateExceptionMessages(AggregateException exception)
        {
            foreach (var ie in exception.InnerExceptions)
                yield return ie.Message;
        }

        public static string GetMessages(this Exception exception)
        {
            // For an AggregateException only its direct InnerExceptions' messages, without its own
            // message or their inner chains.
            var messages = exception is AggregateException ? GetAggregateExceptionMessages((AggregateException)exception) : exception.GetExceptionMessages();
            return string.Join(Environment.NewLine, messages);
        }

        /// <summary>
        /// Get the real inner exception
        /// </summary>
        /// <param name="exception">Exception to get the real inner</param>
        /// <returns>A Exception indicating the real cause of this expcetion</returns>
        /// <example>
        /// <code>
        /// // this line will output the real cause of this exception
        /// Trace.Fail(ex.GetInnerException().Message);
        /// </code>
        /// </example>
        public static Exception GetInnerException(this Exception exception)
        {
            // Ends the recursion when an aggregate has no inner exception.
            if (exception == null)
                return null; 

            var aggregateException = exception as AggregateException;
            if (aggregateException != null)
                return GetInnerException(aggregateException.InnerException);

            // One level only: A → B → C gives B; with no inner, the exception itself.
            return exception.InnerException ?? exception;
        }
    }
}
