/*
 * Opens a modal IIS configuration dialog with a given window title and blocks until the user
 * closes it. Each overload builds the form from either loose settings or an IISManagerBusinessArgs
 * object, optionally subscribes a completion handler, shows the form and then disposes it. The
 * overloads without a handler forward to their matching handler overload with null, so no
 * subscription is made.
 */
using Veltatec.Util.Lib.Windows.Args;
using Veltatec.Util.Lib.Windows.BusinessArgs;
using Veltatec.Util.Lib.Windows.IIS.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Veltatec.Util.Lib.Windows.IIS.Helpers
{
    public static class IISManagerHelper
    {
        /// <summary>
        /// Builds the form from an icon, a default virtual directory name and a list of command
        /// strings, then runs it modally.
        /// </summary>
        public static void ConfigureIIS(String title, Icon icon, String defaultVirtualDirName, IList<String> cmdAspnetRegiis, EventHandler<OperationCompletedSuccessfullyEventArgs> operationCompletedSuccessfullyEventHanlder)
        {
            using (FrmIISManager frmIISManager = new FrmIISManager(icon, defaultVirtualDirName, cmdAspnetRegiis))
            {
                frmIISManager.Text = title;
                // A null handler is skipped, so the dialog still runs with no completion callback.
                if (operationCompletedSuccessfullyEventHanlder != null)
                {
                    // The subscription must happen before ShowDialog, because events can only be
                    // raised while the modal loop is running.
                    frmIISManager.OnOperationCompletedSuccessfully += operationCompletedSuccessfullyEventHanlder;
                }
                // ShowDialog blocks until the form closes, and the using block then disposes the
                // form, so handlers receive no events after this returns.
                frmIISManager.ShowDialog();
            }
        }

        /// <summary>
        /// A string array can be passed because arrays implement IList&lt;String&gt;.
        /// </summary>
        public static void ConfigureIIS(String title, Icon icon, String defaultVirtualDirName, String[] cmdAspnetRegiis)
        {
            ConfigureIIS(title, icon, defaultVirtualDirName, cmdAspnetRegiis, (EventHandler<OperationCompletedSuccessfullyEventArgs>)null);
        }

        /// <summary>
        /// Same flow as the basic overload, but it also passes names for the server, database, user
        /// and password attributes to the form.
        /// </summary>
        public static void ConfigureIIS(String title, Icon icon, String defaultVirtualDirName, IList<String> cmdAspnetRegiis, String serverNameAttribute, String dataBaseNameAttribute, String databaseUserNameAttribute, String databasePasswordAttribute, EventHandler<OperationCompletedSuccessfullyEventArgs> operationCompletedSuccessfullyEventHanlder)
        {
            using (FrmIISManager frmIISManager = new FrmIISManager(icon, defaultVirtualDirName, cmdAspnetRegiis, serverNameAttribute, dataBaseNameAttribute, databaseUserNameAttribute, databasePasswordAttribute))
            {
                frmIISManager.Text = title;
                if (operationCompletedSuccessfullyEventHanlder != null)
                {
                    frmIISManager.OnOperationCompletedSuccessfully += operationCompletedSuccessfullyEventHanlder;
                }
                frmIISManager.ShowDialog();
            }
        }

        public static void ConfigureIIS(String title, Icon icon, String defaultVirtualDirName, IList<String> cmdAspnetRegiis, String serverNameAttribute, String dataBaseNameAttribute, String databaseUserNameAttribute, String databasePasswordAttribute)
        {
            ConfigureIIS(title, icon, defaultVirtualDirName, cmdAspnetRegiis, serverNameAttribute, dataBaseNameAttribute, databaseUserNameAttribute, databasePasswordAttribute, (EventHandler<OperationCompletedSuccessfullyEventArgs>)null);
        }

        /// <summary>
        /// Gives the form every setting at once through the business args object.
        /// </summary>
        public static void ConfigureIIS(String title, IISManagerBusinessArgs args, EventHandler<OperationCompletedSuccessfullyEventArgs> operationCompletedSuccessfullyEventHanlder)
        {
            using (FrmIISManager frmIISManager = new FrmIISManager(args))
            {
                frmIISManager.Text = title;
                if (operationCompletedSuccessfullyEventHanlder != null)
                {
                    frmIISManager.OnOperationCompletedSuccessfully += operationCompletedSuccessfullyEventHanlder;
                }
                frmIISManager.ShowDialog();
            }
        }

        public static void ConfigureIIS(String title, IISManagerBusinessArgs args)
        {
            ConfigureIIS(title, args, (EventHandler<OperationCompletedSuccessfullyEventArgs>)null);
        }
    }
}
