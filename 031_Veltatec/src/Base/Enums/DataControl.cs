namespace Veltatec.Base.Enums
{
    /// <summary>
    /// Default is the zero value, so unset fields get it.
    /// </summary>
    public enum DataControl
    {
        Default,
        NotNull,
        RequestFocus,
        Display,
        DisplayNotNull,

        /// <summary>
        /// The states the web controls take, each under the names the pages and controls use: an
        /// input field; one that is read and written; only read; one that must be filled; the
        /// key field; one of a group of which one must be filled; one consulted that must be
        /// filled; a field free of checks; a disabled one; a reference; one the page's script
        /// controls.
        /// </summary>
        Input,
        ReadWrite,
        Editavel = ReadWrite,
        Writable = ReadWrite,
        Force = ReadWrite,
        ReadOnly,
        Read = ReadOnly,
        Somente_Leitura = ReadOnly,
        Nao_Editar = ReadOnly,
        SecurityDataReadOnly = ReadOnly,
        Required,
        Mandatory = Required,
        Obrigatorio = Required,
        Requerido = Required,
        NotAllowBlank = Required,
        NotAllowBlankPanel = Required,
        Key,
        Principal = Key,
        Alternancia,
        MandatoryConsult,
        Free,
        None = Free,
        Nenhum = Free,
        Normal = Free,
        Disable,
        Disabled = Disable,
        DISABLE = Disable,
        Inativo = Disable,
        Reference,
        ControledByFrontEnd
    }
}
