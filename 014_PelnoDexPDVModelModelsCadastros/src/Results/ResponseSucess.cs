namespace PelnoDex.PDV.Model.Results
{
    /// <summary>
    /// The envelope of a successful reply.
    /// </summary>
    public class ResponseSucess<T> : ResponseContent<T>
    {
        public static ResponseSucess<T> Ok(T data, int applicationType, bool isCompressed) =>
            new ResponseSucess<T> { Data = data, ApplicationType = applicationType, IsCompressed = isCompressed };
    }
}
