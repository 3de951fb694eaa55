namespace PelnoDex.Web.Delegates
{
    /// <summary>
    /// Argumentos do evento de Validação do Formulário Operação
    /// </summary>
    public delegate void ValidateFormFieldsEventHandler(Arguments.ValidateFormFieldsEventArgs args);
}
