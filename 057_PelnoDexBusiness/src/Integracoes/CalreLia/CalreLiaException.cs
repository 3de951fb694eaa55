using System;

namespace PelnoDex.Business.Integracoes.CalreLia
{
    /// <summary>
    /// Regra do saneamento CalreLia não atendida.
    /// </summary>
    public class CalreLiaException : Exception
    {
        public CalreLiaException(string message) : base(message)
        {
        }
    }
}
