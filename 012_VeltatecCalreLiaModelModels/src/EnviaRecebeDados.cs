/*
 * Holds a nomeServico string and a Dados string, plus four string constants whose values equal
 * their own names.
 */
namespace Veltatec.CalreLia.Model.Models
{
    public class EnviaRecebeDados
    {
        public const string HISTORICOACESSO = "HISTORICOACESSO";
        public const string ALTERADOS = "ALTERADOS";
        public const string DESCRPRODUTOS = "DESCRPRODUTOS";
        public const string REMOVEDEVOLVIDOS = "REMOVEDEVOLVIDOS";
        public string nomeServico { get; set; }
        public string Dados { get; set; }

    }

}
