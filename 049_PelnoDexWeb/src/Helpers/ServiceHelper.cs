/*
 * Makes sure a named Windows service is running and set to start automatically. Status checks and
 * starting go through ServiceController. The start-type change goes through P/Invoke into
 * advapi32's service-control API, because ServiceController has no setter for StartType.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace PelnoDex.Web.Helpers
{
    public static class ServiceHelper
    {
        /// <summary>
        /// Passed for every ChangeServiceConfig argument that must keep its current value.
        /// </summary>
        private const uint SERVICE_NO_CHANGE = 0xffffffff;
        private const uint SERVICE_QUERY_CONFIG = 0x00000001;
        private const uint SERVICE_CHANGE_CONFIG = 0x00000002;
        /// <summary>
        /// Opening the service control manager with all access normally needs administrative
        /// rights; otherwise the call returns zero and ChangeStartMode throws.
        /// </summary>
        private const uint SC_MANAGER_ALL_ACCESS = 0x000F003F;
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool ChangeServiceConfig(
            IntPtr hService,
            uint nServiceType,
            uint nStartType,
            uint nErrorControl,
            string lpBinaryPathName,
            string lpLoadOrderGroup,
            IntPtr lpdwTagId,
            [In] char[] lpDependencies,
            string lpServiceStartName,
            string lpPassword,
            string lpDisplayName);
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, uint dwDesiredAccess);
        [DllImport("advapi32.dll", EntryPoint = "OpenSCManagerW", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr OpenSCManager(string machineName, string databaseName, uint dwAccess);
        [DllImport("advapi32.dll")]
        public static extern int CloseServiceHandle(IntPtr hSCObject);

        public static void EnsureIsRunningAndConfigured(string serviceName)
        {
            var service = new ServiceController(serviceName);

            if (service == null)
            {
                throw new Exception("O serviço [" + serviceName + "] não está instalado.");
            }

            // Start only requests the start and does not wait for Running, so the start-type check
            // follows at once.
            if (service.Status != ServiceControllerStatus.Running)
            {
                service.Start();
            }

            // Checa se o serviço está como Automatic
            if (service.StartType != ServiceStartMode.Automatic)
            {
                ChangeStartMode(service, ServiceStartMode.Automatic);
            }
        }

        public static void ChangeStartMode(ServiceController controller, ServiceStartMode mode)
        {
            // Null machine and database names select the local machine's active services database.
            IntPtr scManagerHandle = OpenSCManager(null, null, SC_MANAGER_ALL_ACCESS);
            if (scManagerHandle == IntPtr.Zero)
                throw new ExternalException("Open Service Manager Error");

            // Requests only the query and change-configuration rights that ChangeServiceConfig
            // needs.
            IntPtr serviceHandle = OpenService(
                scManagerHandle,
                controller.ServiceName,
                SERVICE_QUERY_CONFIG | SERVICE_CHANGE_CONFIG);
            if (serviceHandle == IntPtr.Zero)
                throw new ExternalException("Open Service Error");

            // The cast relies on ServiceStartMode values matching the Win32 start-type codes, for
            // example Automatic is 2. Null strings and pointers leave those settings unchanged.
            bool result = ChangeServiceConfig(
                serviceHandle,
                SERVICE_NO_CHANGE,
                (uint)mode,
                SERVICE_NO_CHANGE,
                null,
                null,
                IntPtr.Zero,
                null,
                null,
                null,
                null);

            if (result == false)
            {
                // The error code is read immediately after the failing call; this works because
                // the import sets SetLastError = true.
                int nError = Marshal.GetLastWin32Error();
                var win32Exception = new Win32Exception(nError);
                throw new ExternalException("Could not change service start type: " + win32Exception.Message);
            }

            // The service handle is closed before the manager handle it was opened through.
            CloseServiceHandle(serviceHandle);
            CloseServiceHandle(scManagerHandle);
        }
    }
}
