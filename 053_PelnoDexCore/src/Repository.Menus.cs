namespace PelnoDex.Core
{
    public static partial class Repository
    {
        /// <summary>
        /// The page and menu catalogue. Their bodies belong to the module/menu catalogue work and
        /// are not written yet; until an implementing part exists, the calls do nothing.
        /// </summary>
        static partial void InitPaginas();

        static partial void InitMenus();
    }
}
