/*
 * Supplies fixed application-wide settings as read-only static properties nested under a Sistema
 * class: names, login paths and a database dialect label. Each getter returns a constant literal,
 * so there is no shared state, setup or call order.
 */
namespace PelnoDex.Common.Sistema
{
    public static class GlobalObjetos
    {
        public static class Sistema
        {
            public static string ApplicationName
            {
                get
                {
                    return "ZenteBex";
                }
            }

            /// <summary>
            /// This is a site-relative path beginning with a slash, kept separate from the mobile
            /// entry point below.
            /// </summary>
            public static string LoginUrl
            {
                get
                {
                    return @"/Sistema/FrmLogin.aspx";
                }
            }

            public static string LoginMobileUrl
            {
                get
                {
                    return "/M";
                }
            }
            
            public static string CompanyName
            {
                get
                {
                    return @"Calsalio";
                }
            }
            public static string ApplicationType
            {
                get
                {
                    return @"PelnoDexApplication";
                }
            }

            /// <summary>
            /// This is a plain text label that nothing here validates.
            /// </summary>
            public static string DataBaseDialect
            {
                get
                {
                    return @"MssqlServer2012";
                }
            }
        }
    }
}
