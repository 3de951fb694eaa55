using System;

namespace PelnoDex.Common.Exceptions
{
	/// <summary>
	/// Contains generic functions to handle errors and exceptions.
	/// </summary>
	public class ExceptionHelper
	{
		#region Constants
         
        /// <summary>
        /// Represents the constant 'Error: {0} sample.'.
        /// </summary>
        public const string MESSAGE_ERROR_SAMPLE = "Error: {0} sample.";

        /// <summary>
        /// The constant MESSAGE_DATA_ENVIRONMENT_NOT_CONFIGURED = 'The data environment is not configured.'
        /// </summary>
        public const string MESSAGE_DATA_ENVIRONMENT_NOT_CONFIGURED = "The data environment is not configured.";

        /// <summary>
        /// The constant 'This type default filter is not supported yet: '{0}'.'.
        /// </summary>
        public const string MESSAGE_DEFAULT_FILTER_TYPE_NOT_SUPPORTED_YET = "This type default filter is not supported yet: '{0}'.";

        #endregion

        #region Public functions definition

        /// <summary>
        /// Creates a new exception from an existing exception
        /// </summary>
        /// <param name="innerException">The inner exception that originated the new exception</param>
        /// <param name="message">The message that will be part of the new exception</param>
        /// <param name="parameters">Parameters to replace tokens in the message</param>
        /// <returns>A new exception formed from an existing exception</returns>
        public static Exception ThrowException(Exception innerException, string message, params object[] parameters)
        {
            // Formatting always runs, even with no parameters, so a literal brace in the message
            // throws FormatException, as does a placeholder index beyond the parameter count; a
            // null message throws ArgumentNullException. For example, MESSAGE_ERROR_SAMPLE with
            // "first" gives "Error: first sample.".
            return new Exception(string.Format(message, parameters), innerException);
        }

        /// <summary>
        /// Creates a new exception from a string
        /// </summary>
        /// <param name="message">The message to set to the newly created exception</param>
        /// <param name="parameters">Parameters to replace tokens in the message</param>
        /// <returns>A new exception with the string as message</returns>
        public static Exception ThrowException(string message, params object[] parameters)
        {
            // A null inner exception leaves the result without a cause, and the message is still
            // formatted by the overload above.
            return ThrowException(null, message, parameters);
        }

        /// <summary>
        /// Returns the exception with no modification.
        /// This function is required to use the structure try ... catch(Exception ex)
        ///     ... throw ExceptionHelper.ThrowException(ex); (Do not remove 'throw' statement).
        /// </summary>
        /// <param name="ex">Exception.</param>
        /// <returns>Exception.</returns>
        public static Exception ThrowException(Exception ex)
        {
            // Nothing is thrown here; the same instance is returned, so only the caller's throw
            // statement raises it, and that throw sets the stack trace again from its own
            // location.
            return ex;
        }

        #endregion
    }
}
