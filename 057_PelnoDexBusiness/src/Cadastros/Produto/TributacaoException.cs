using System;

namespace PelnoDex.Business.Cadastros.Produto
{
    /// <summary>
    /// A product's packaging has no tax rule to work out its taxes from.
    /// </summary>
    public class TributacaoException : Exception
    {
        public TributacaoException(string message) : base(message)
        {
        }
    }
}
