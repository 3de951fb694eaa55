/*
 * Joins a base address and a relative path with exactly one slash between them. A relative part
 * that is already absolute is returned as-is. The string overload validates and parses its inputs,
 * then passes them to the Uri overload.
 */
using System;

namespace Veltatec.Base.Utils
{
    public static class UriUtils
    {
        public static Uri CombineUris(Uri baseUri, Uri relativeUri)
        {
            if (baseUri == null)
                throw new ArgumentNullException("baseUri");

            // A null or empty relative part returns the base re-parsed as absolute, which throws
            // if the base was relative.
            if (relativeUri == null || string.IsNullOrEmpty(relativeUri.OriginalString))
            {
                return new Uri(baseUri.OriginalString, UriKind.Absolute);
            }

            if (relativeUri.IsAbsoluteUri)
            {
                return relativeUri;
            }

            // Slashes are trimmed on both sides of the join: a base ending in '/api/' and relative
            // '/v1/x' become '.../api' and 'v1/x', giving '.../api/v1/x'.
            var baseString = baseUri.OriginalString.TrimEnd(new[] { '/' });
            var relativeString = relativeUri.OriginalString.TrimStart(new[] { '/' });
            return new Uri(baseString + "/" + relativeString, UriKind.Absolute);
        }

        public static string CombineUris(string baseUri, string relativeUri)
        {
            if (string.IsNullOrEmpty(baseUri))
                throw new ArgumentNullException("baseUri");

            // An empty relative part returns the base string untouched, skipping the absolute
            // parse the Uri overload makes.
            if (string.IsNullOrEmpty(relativeUri))
            {
                return baseUri;
            }

            if (Uri.IsWellFormedUriString(relativeUri, UriKind.Absolute))
            {
                return relativeUri;
            }

            var newBaseUri = new Uri(baseUri, UriKind.Absolute);
            var newRelativeUri = new Uri(relativeUri, UriKind.Relative);
            // Uri.ToString gives an unescaped form, so escaping in the result may differ from the
            // inputs.
            return CombineUris(newBaseUri, newRelativeUri).ToString();
        }
    }
}
