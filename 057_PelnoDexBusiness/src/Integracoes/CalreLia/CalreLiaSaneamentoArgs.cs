using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Business.Integracoes.CalreLia
{
    /// <summary>
    /// Representa a mensagem de saneamento mapeado para armazenar
    /// em uma listagem
    /// </summary>
    public class CalreLiaSaneamentoArgs
    {
        /// <summary>
        /// Representa o código da mensagem de saneamento.
        /// </summary>
        public string Codigo { get; }

        /// <summary>
        /// Representa a mensagem detalhada do saneamento
        /// <para>
        /// Example: PS - PIS não calculado
        /// </para>
        /// </summary>
        public string Descricao { get; }

        /// <summary>
        /// Inicia uma nova instância da classe <see cref="CalreLiaSaneamentoArgs"/>
        /// </summary>
        /// <param name="codigo">Código do saneamento.</param>
        /// <param name="descricao">Mensagem detalhada do saneamento.</param>
        public CalreLiaSaneamentoArgs(string codigo, string descricao)
        {
            // Both values are fixed at construction; the properties have no setters, so an
            // instance cannot change after it is built.
            Codigo = codigo;
            // No check is made here, so null or empty text is stored as given.
            Descricao = descricao;
        }
    }
}
