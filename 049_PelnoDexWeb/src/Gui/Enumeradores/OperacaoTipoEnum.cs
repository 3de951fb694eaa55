/*
 * Operation kinds with implicit values 0 to 4 in declaration order.
 */
namespace PelnoDex.Web.Gui.Enumeradores
{
    
    public enum OperacaoTipoEnum
    {
        Incluir,
        Editar,
        Detalhar,
        Excluir,
        Outra
    }
}
