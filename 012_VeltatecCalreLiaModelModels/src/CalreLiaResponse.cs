/*
 * A success flag paired with a message string.
 */
namespace Veltatec.CalreLia.Model.Models
{
    public class CalreLiaResponse
    {
        public bool sucesso { get; set; }
        public string mensagem { get; set; }
    }
}
