using System;
using Veltatec.Base.Utils;

namespace PelnoDex.PDV.Model.Results
{
    /// <summary>
    /// The envelope of a failed reply: the message (an exception's messages, inner ones
    /// included) and the route that failed.
    /// </summary>
    public class ResponseError : ResponseContent<string>
    {
        public static ResponseError FromMessage(string message, string methodName, int applicationType) =>
            new ResponseError { Message = message, MethodName = methodName, ApplicationType = applicationType };

        public static ResponseError FromException(Exception exception, string methodName, int applicationType) =>
            FromMessage(ExceptionUtils.GetMessages(exception), methodName, applicationType);
    }
}
