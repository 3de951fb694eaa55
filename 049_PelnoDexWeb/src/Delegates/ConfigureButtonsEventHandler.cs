using PelnoDex.Web.Arguments;

namespace PelnoDex.Web.Delegates
{
    /// <summary>
    /// Argumentos do Evento de Configuração dos Botões de Operação
    /// </summary>
    public delegate void ConfigureButtonsEventHandler(ConfigureButtonsEventArgs args);
}
