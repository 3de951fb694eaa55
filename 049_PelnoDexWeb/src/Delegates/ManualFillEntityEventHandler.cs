using PelnoDex.Web.Arguments;

namespace PelnoDex.Web.Delegates
{
    /// <summary>
    /// Manipulador do evento de Cadastro Manual
    /// </summary>
    public delegate void ManualFillEntityEventHandler(ManualOperationEventArgs args);
}
