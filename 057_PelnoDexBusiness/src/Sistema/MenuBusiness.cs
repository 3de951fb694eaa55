namespace PelnoDex.Business.Sistema
{
    /// <summary>
    /// Menus the code checks a user's access to by id.
    /// </summary>
    public static class MenuBusiness
    {
        /// <summary>
        /// Menu ids, as the modules unlock them (the stock balance's menu is the Balanco module's 410).
        /// </summary>
        public enum MenuId
        {
            EstoqueBalanco = 410
        }
    }
}
