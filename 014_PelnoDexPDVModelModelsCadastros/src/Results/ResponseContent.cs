namespace PelnoDex.PDV.Model.Results
{
    /// <summary>
    /// The envelope of every reply of the PDV's server API: the payload as Data (JSON text, zipped
    /// and Base64 encoded when IsCompressed), the back-office kind (ApplicationType), and on error
    /// the message and the route (MethodName) that failed.
    /// </summary>
    public class ResponseContent<T>
    {
        public T Data { get; set; }
        public int ApplicationType { get; set; }
        public bool IsCompressed { get; set; }
        public string Message { get; set; }
        public string MethodName { get; set; }
    }
}
