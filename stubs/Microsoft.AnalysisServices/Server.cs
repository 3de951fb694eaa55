// Stand-in for Analysis Management Objects (AMO): a server connection, its databases and their cubes.
// No Analysis Services server can run here: Connect fails as it does when the server can't be reached
// (a ConnectionException), so the databases stay empty.
using System;
using System.Collections.Generic;

namespace Microsoft.AnalysisServices
{
    public class Server : IDisposable
    {
        public List<Database> Databases { get; } = new List<Database>();

        public void Connect(string connectionString)
        {
            throw new ConnectionException("Não foi possível conectar ao servidor Analysis Services: " + connectionString);
        }

        public void Disconnect()
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The server could not be reached.
    /// </summary>
    public class ConnectionException : Exception
    {
        public ConnectionException(string message) : base(message)
        {
        }
    }

    public enum ProcessType
    {
        ProcessFull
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

        public List<CubeDimension> Dimensions { get; } = new List<CubeDimension>();

        public List<MeasureGroup> MeasureGroups { get; } = new List<MeasureGroup>();

        /// <summary>
        /// Reads the cube's definition again from the server.
        /// </summary>
        public void Refresh()
        {
        }

        /// <summary>
        /// Processing runs on the server, which can't be reached here.
        /// </summary>
        public void Process(ProcessType type)
        {
            throw new ConnectionException("Não foi possível conectar ao servidor Analysis Services para processar o cubo " + Name);
        }
    }
}
