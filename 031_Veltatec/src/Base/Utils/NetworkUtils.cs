/*
 * Reports whether any active TCP listener on this machine uses the given port, on any local
 * address. UDP sockets and outbound connections are not checked, and the answer is only a
 * snapshot.
 */
using System;
using System.Net.NetworkInformation;

namespace Veltatec.Base.Utils
{
    public static class NetworkUtils        
    {
        public static Boolean PortInUse(Int32 port)
        {            
            var inUse = false;
            var ipEndPoints = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners();            
            foreach (var ipEndPoint in ipEndPoints)
            {
                if (ipEndPoint.Port == port)
                {
                    inUse = true;
                    break;
                }                                
            }          
            return inUse;           
        }        
    }
}
