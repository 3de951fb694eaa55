/*
 * The constructor always sets IsError to false, so an error response has to set IsError
 * afterwards.
 */
using System.Web;

namespace PelnoDex.Web.ViewModels.Generic
{
    public class ResponseViewModel
    {
        public bool IsError { get; set; }
        public string Message { get; set; }

        public ResponseViewModel(string message)
        {
            IsError = false;
            Message = message;
        }
    }
}
