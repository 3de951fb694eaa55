/*
 * Wraps a payload of type T with an HTTP status code and message fields. Helper constructors build
 * a 200 success, a 200 whose data is compressed base64 JSON, and a 500 error built from an
 * exception.
 */
using Veltatec.Base.Utils;
using Veltatec.Serialization.Serializers;

namespace PelnoDex.PDV.Web.Results
{
    public class ResponseModel<T>
    {
        public T Data { get; set; }

        /// <summary>
        /// Only 200, 201 and 202 count as success. A 204, for instance, gives false.
        /// </summary>
        public bool IsSuccessful
        {
            get
            {
                return StatusCode == 200 || StatusCode == 201 || StatusCode == 202;
            }
        }

        public int StatusCode { get; set; }

        public string Message { get; set; }

        public string MessageType { get; set; }

        public string MethodName { get; set; }

        public static ResponseModel<T> OK(T data)
        {
            return new ResponseModel<T>
            {
                StatusCode = (int)System.Net.HttpStatusCode.OK,
                Message = System.Net.HttpStatusCode.OK.ToString(),
                Data = data,
            };
        }

        /// <summary>
        /// A null obj yields Data = null, still with status 200. Otherwise the object is serialized
        /// to JSON, zipped and encoded as base64, and the result is always a
        /// ResponseModel&lt;string&gt; whatever T is.
        /// </summary>
        public static ResponseModel<string> ToJsonCompressedBase64StringOK<TObject>(TObject obj)
        {
            return ResponseModel<string>.OK(
                (
                    obj == null ?
                    null :
                    CompressUtils.ZipToBase64String(
                        JsonSerializer.ToJson(obj)
                    )
                )
            );
        }

        /// <summary>
        /// Data keeps its default value. The exception's message and full type name, plus the given
        /// method name, tell the caller what failed and where.
        /// </summary>
        public static ResponseModel<T> Error(string methodName, System.Exception ex)
        {
            return new ResponseModel<T>
            {
                StatusCode = (int)System.Net.HttpStatusCode.InternalServerError,
                Message = ex.Message,
                MessageType = ex.GetType().FullName,
                MethodName = methodName,
            };
        }
    }
}
