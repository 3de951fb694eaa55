/*
 * Keeps one exception in a static settable property that all requests and threads share.
 */
using System;

namespace PelnoDex.Web.Sistema
{
    public class SystemError
    {
        public static Exception Except { get; set; }
    }
}
