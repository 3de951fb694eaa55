/*
 * Collects messages together with an IsOk flag that starts false. AddMensagem only appends and
 * never changes IsOk, so callers must set it themselves.
 */
using System.Collections.Generic;

namespace PelnoDex.Business.Arguments.EFD
{
    public class ValidacaoTributariaResult
    {
        public void AddMensagem(string mensagem)
        {
            Mensagens.Add(mensagem);
        }
        public List<string> Mensagens = new List<string>();
        public bool IsOk = false;
    }
}
