// Stand-in for Analysis Management Objects (AMO): a server connection, its databases and their cubes.
// No Analysis Services server can run here: Connect refuses, so the databases stay empty.
using System;
using System.Collections.Generic;

namespace Microsoft.AnalysisServices
{
    public class Server : IDisposable
    {
        public List<Database> Databases { get; } = new List<Database>();

        public void Connect(string connectionString)
        {
            throw new InvalidOperationException("Nenhum servidor Analysis Services disponível: " + connectionString);
        }

        public void Disconnect()
        {
        }

        public void Dispose()
        {
        }
    }

    public class Database
    {
        public string Name { get; set; }

        public List<Cube> Cubes { get; } = new List<Cube>();
    }

    public class Cube
    {
        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Reads the cube's definition again from the server.
        /// </summary>
        public void Refresh()
        {
        }
    }
}
