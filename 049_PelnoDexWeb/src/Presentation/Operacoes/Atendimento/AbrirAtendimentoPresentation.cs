
/*
 * Holds one string key for a seller; null until set.
 */
namespace PelnoDex.Web.Presentation.Operacoes.Atendimento
{
    public class AbrirAtendimentoPresentation
    {
        public string VendedorPrimaryKey
        {
            get;
            set;
        }
    }
}
