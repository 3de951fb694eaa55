namespace PelnoDex.Core
{
    public static partial class Repository
    {
        /// <summary>
        /// The page and menu catalogue; the bodies are in Repository.Catalogo.cs.
        /// </summary>
        static partial void InitPaginas();

        static partial void InitMenus();
    }
}
