namespace PelnoDex.Business.Utils
{
    using Domain.Entities.Cadastro.Seguranca;
    using Domain.Entities.Cadastro.Tabelas;

    /// <summary>
    /// Argumentos de envio de e-mail.
    /// </summary>
    public class EmailArgs
    {
        /// <summary>
        /// E-mail do Remetente.
        /// </summary>
        public string EmailFrom { get; set; }

        /// <summary>
        /// E-mail do Destinatario.
        /// </summary>
        public string EmailTo { get; set; }

        /// <summary>
        /// E-mail em cpia para todos.
        /// </summary>
        public string EmailBcc { get; set; }

        /// <summary>
        /// Ttulo do E-mail.
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// Contedo do E-mail.
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// Empresa da query.
        /// </summary>
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Usurio da Query.
        /// </summary>
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// Funo da query para loggar em caso de erro.
        /// </summary>
        public int Funcao { get; set; }
    }
}
