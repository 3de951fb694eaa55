/*
 * Configures IIS through the IIS directory-service provider and reports the installed IIS major
 * version from the registry. CreateVDir first reads the metabase schema to choose how to create
 * the application. It then either replaces a named virtual directory under a site's Root, or
 * reconfigures Root itself. Next it writes the access, authentication and path properties, commits
 * them, and creates the application. GetIISVersion works independently and reads the InetStp
 * registry key.
 */
using System;
using System.Text;
using System.DirectoryServices;
using System.Data;
using Microsoft.Win32;

namespace Veltatec.Util.Lib.Windows.IIS
{
    public static class IISManager
    {
        /// <summary>
        /// Returns any delete error messages followed by "created". For example, a failed delete
        /// gives that error's message followed by "created". Errors outside the delete step
        /// propagate to the caller after the new entry is disposed.
        /// </summary>
        public static string CreateVDir(string sVDirName, string sPath, bool bRootDir, bool bChkRead, bool bChkWrite, bool bChkExecute, bool bChkScript, bool bChkAuth, bool bCkDirBrowsing, int iWebSiteNum, string sServerName)
        {
            StringBuilder sbResult = new StringBuilder();
            bool bUserAppSetting = false;

            using (DirectoryEntry deSchema = new DirectoryEntry("IIS://" + sServerName + "/Schema/AppIsolated"))
            {
                // The Syntax of the AppIsolated schema property decides two things later on:
                // whether AspEnableParentPaths is set, and which argument AppCreate receives.
                bUserAppSetting = String.Equals(deSchema.Properties["Syntax"].Value.ToString(), "BOOLEAN", StringComparison.OrdinalIgnoreCase);
            }

            DirectoryEntry deNewVdir = null;

            try
            {
                using (DirectoryEntry deVdir = new DirectoryEntry("IIS://" + sServerName + "/W3SVC/" + iWebSiteNum.ToString() + "/Root"))
                {
                    // An existing child with the same name is deleted first so that Add does not
                    // clash. A failed delete only records its message and the method carries on.
                    if (!bRootDir)
                    {
                        foreach (DirectoryEntry deEntry in deVdir.Children)
                        {
                            if (deEntry.Name == sVDirName)
                            {
                                try
                                {
                                    deVdir.Invoke("Delete", new object[] { deEntry.SchemaClassName, sVDirName });
                                    deVdir.CommitChanges();
                                }
                                catch (Exception ex)
                                {
                                    sbResult.Append(ex.Message);
                                }
                            }
                        }
                    }

                    if (!bRootDir)
                    {
                        deNewVdir = deVdir.Children.Add(sVDirName, "IIsWebVirtualDir");
                    }
                    else
                    {
                        // A separate entry on Root's own path keeps the target usable after the
                        // using block disposes deVdir.
                        deNewVdir = new DirectoryEntry(deVdir.Path);
                    }
                }

                deNewVdir.Properties["AccessRead"][0] = bChkRead;
                deNewVdir.Properties["AccessExecute"][0] = bChkExecute;
                deNewVdir.Properties["AccessWrite"][0] = bChkWrite;
                deNewVdir.Properties["AccessScript"][0] = bChkScript;
                deNewVdir.Properties["AuthNTLM"][0] = bChkAuth;
                deNewVdir.Properties["EnableDefaultDoc"][0] = true;
                deNewVdir.Properties["EnableDirBrowsing"][0] = bCkDirBrowsing;
                deNewVdir.Properties["Path"][0] = sPath;

                if (!bUserAppSetting)
                {
                    deNewVdir.Properties["AspEnableParentPaths"][0] = true;
                }

                // Properties must be committed before AppCreate is invoked on the entry.
                deNewVdir.CommitChanges();

                if (bUserAppSetting)
                {
                    // When Syntax is BOOLEAN the argument is false; otherwise it is the integer 1.
                    deNewVdir.Invoke("AppCreate", new object[] { false });
                }
                else
                {
                    deNewVdir.Invoke("AppCreate", new object[] { 1 });
                }

                sbResult.Append("created");
            }
            finally
            {
                deNewVdir?.Dispose();
            }

            return sbResult.ToString();
        }

        public static int GetIISVersion()
        {
            int iMajorVersion = -1;
            try
            {
                using (RegistryKey rkHttpVirtualRoot = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\InetStp", false))
                {
                    if (rkHttpVirtualRoot != null)
                    {
                        // A missing MajorVersion value returns the default of -1. A missing key
                        // also leaves -1, and so does any failure, including a value that is not
                        // an int.
                        iMajorVersion = (int)rkHttpVirtualRoot.GetValue("MajorVersion", iMajorVersion);
                    }
                }
            }
            catch
            {
                iMajorVersion = -1;
            }

            return iMajorVersion;
        }
    }
}
