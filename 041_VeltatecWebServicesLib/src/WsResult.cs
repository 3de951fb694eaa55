/*
 * Carries a result object and an extra object, with a count and two strings, in one container.
 */
namespace Veltatec.Web.Services.Lib
{
    public class WsResult
    {
        public object Result { get; set; }
        public object ResultExtra { get; set; }

        public int Count { get; set; }
        public string Erro { get; set; }

        public string Extra { get; set; }

        public WsResult()
        {

            // Erro starts empty rather than null, while Result, ResultExtra and Extra are left
            // null.
            Erro = string.Empty;
            Count = 0;
        }
    }
}
