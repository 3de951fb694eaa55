using Veltatec.Util.Lib.Windows.IIS.DataSource;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Veltatec.Util.Lib.Windows.BusinessArgs
{
    /// <summary>
    /// This class is a storage component for certain aspects
    /// of the application business logic that are intended to
    /// remain flexible. Developers using this library can modify
    /// the properties to adapt the library to their needs.
    /// </summary>
    public class IISManagerBusinessArgs
    {   
        /// <summary>
        /// Holds settings the web application manager reads; every property can be replaced by the
        /// caller.
        /// </summary>
        public System.Drawing.Icon Icon { get; set; }
        public string DefaultVirtualDirName { get; set; }
        /// <summary>
        /// Command-line text parameters used in the method RegisterIISWithAspnet
        /// </summary>
        public IList<string> CmdAspnetRegIIS { get; set; }

        /* Connection configuration parameters */
        public string ServerNameAttribute { get; set; }
        /// <summary>
        /// These hold attribute names to look up, not the connection values themselves.
        /// </summary>
        public string DatabaseNameAttribute { get; set; }
        public string DatabaseUserNameAttribute { get; set; }
        public string DatabasePasswordAttribute { get; set; }

        /// <summary>
        /// Types of applications stored in IIS, and queried
        /// by this utility. An example of this type is an 
        /// implementation of the IApplicationConnectionInfo
        /// interface, which stores an application's IIS 
        /// DirectoryEntry
        /// </summary>
        public string ApplicationTypeAttribute { get; set; }
        public IList<ApplicationDataSource> Applications { get; set; }

        /// <summary>
        /// Expected to name the type described by ApplicationTypeAttribute.
        /// </summary>
        public Type ApplicationType { get; set; }

        public IISManagerBusinessArgs()
        {
            CmdAspnetRegIIS = new string[0];
            // Starts empty rather than null, so callers can enumerate without a null check.
            Applications = new List<ApplicationDataSource>();
        }
    }
}
