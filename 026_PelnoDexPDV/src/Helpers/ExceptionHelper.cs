/*
 * Turns a message into an exception: null or empty gives an OperationCanceledException, any other
 * text an InvalidOperationException carrying it.
 */
using System;

namespace PelnoDex.PDV.Helpers
{
    public static class ExceptionHelper
    {
        public static Exception Exception(String errorMessage)
        {
            if (String.IsNullOrEmpty(errorMessage))
                return new OperationCanceledException(String.Empty);

            return new InvalidOperationException(errorMessage);
        }
    }
}
