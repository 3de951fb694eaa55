/*
 * Holds the fields of an HTTP error payload, including a nested InnerException of the same type,
 * and turns them into readable text. ToString uses reflection and writes only Message,
 * MessageDetail and ExceptionMessage, one per line, then descends into inner errors. Any failure
 * falls back to the default object text.
 */
using System.Reflection;
using System.Text;

namespace PelnoDex.PDV.Exceptions
{
    public class HttpResponseError
    {
        public string Message { get; set; }

        public string MessageDetail { get; set; }

        public string ExceptionMessage { get; set; }

        public string ExceptionType { get; set; }

        public string StackTrace { get; set; }

        public HttpResponseError InnerException { get; set; }

        public override string ToString() => GetErrorMessages();

        private string GetErrorMessages()
        {
            try
            {
                var builder = new StringBuilder();
                AppendErrorMessages(builder, this);
                return builder.ToString();
            }
            catch
            {
                return base.ToString();
            }
        }

        internal static void AppendErrorMessages(StringBuilder pBuilder, HttpResponseError pHttpResponseError)
        {
            // GetProperties does not guarantee a fixed order, so the line order follows whatever
            // order reflection returns. Null values are skipped.
            foreach (PropertyInfo property in pHttpResponseError.GetType().GetProperties())
            {
                var value = property.GetValue(pHttpResponseError);
                if (value == null)
                    continue;

                if (value is string text)
                {
                    if (property.Name == "Message" || property.Name == "MessageDetail" || property.Name == "ExceptionMessage")
                        pBuilder.AppendLine(text);
                }
                else if (value is HttpResponseError inner)
                {
                    AppendErrorMessages(pBuilder, inner);
                }
            }
        }
    }
}
