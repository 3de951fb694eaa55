using System.IO;

namespace PelnoDex.Web.UI.Entity.Converters
{
    /// <summary>
    /// Delegating stream which does not close the underlying stream.
    /// </summary>
    public class NonClosingDelegatingStream : DelegatingStream
    {
        public NonClosingDelegatingStream(Stream innerStream)
            : base(innerStream)
        { }

        /// <summary>
        /// Stream.Dispose goes through Close, so disposing this wrapper also leaves the inner
        /// stream open.
        /// </summary>
        public override void Close()
        {
            // Do not close the underlying stream.
        }
    }
}
