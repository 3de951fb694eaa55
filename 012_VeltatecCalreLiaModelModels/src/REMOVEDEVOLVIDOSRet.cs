/*
 * Has the same two members as CalreLiaResponse: a flag and a message.
 */
namespace Veltatec.CalreLia.Model.Models
{
    public class REMOVEDEVOLVIDOSRet
    {
        public bool sucesso { get; set; }
        public string mensagem { get; set; }
    }
}
