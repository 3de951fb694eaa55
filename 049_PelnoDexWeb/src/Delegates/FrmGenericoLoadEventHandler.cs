using PelnoDex.Web.Arguments;


namespace PelnoDex.Web.Delegates
{
    /// <summary>
    /// Argumentos do Evento Load do Formulário de Operação de Cadastro
    /// </summary>
    public delegate void FrmGenericoLoadEventHandler(FrmGenericoLoadEventArgs args);
}
