// Stand-in for FastReport's registry of object types: keeps the connection types registered.
using System;
using System.Collections.Generic;

namespace FastReport.Utils
{
    public static class RegisteredObjects
    {
        internal static List<Type> Connections { get; } = new List<Type>();

        public static void AddConnection(Type connectionType, string category)
        {
            if (!Connections.Contains(connectionType))
                Connections.Add(connectionType);
        }
    }
}
