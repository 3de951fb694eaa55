namespace PelnoDex.Web.Delegates
{
    /// <summary>
    /// Argumentos do Evento Load do Formulário de Operação de Cadastro
    /// </summary>
    public delegate void FrmCadastroLoadEventHandler(Arguments.FrmCadastroLoadEventArgs args);
}
