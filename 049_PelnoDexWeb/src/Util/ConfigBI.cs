/*
 * Holds static settings for an Analysis Services server and database, and keeps that database's
 * cubes in memory by name. Init must run first: it connects once, refreshes and stores each cube
 * of the named database, and sets IsConfigured only if no step throws. GetServer and
 * GetConnectionString then build MSOLAP connection strings from the stored server and database
 * names, the latter only for a cube present in the cache.
 */
using Veltatec.Base.Utils;
using Microsoft.AnalysisServices;
using System;
using System.Collections.Generic;

namespace PelnoDex.Web.Util
{
    public static class ConfigBI
    {
        public static bool IsConfigured { get; private set; }
        public static string ServerName;
        public static string Database;
        private static Dictionary<string, Cube> cubes;
        public static Dictionary<string, Cube> Cubes
        {
            // Returns null until Init succeeds, so callers never see a partly filled dictionary
            // left by a failed Init.
            get { return IsConfigured ? cubes : null; }
        }


        public static void Init(string serverName, string databaseName)
        {
            try
            {
                // An empty database name leaves all state, including IsConfigured, as it was.
                if (!StringUtils.IsEmpty(databaseName))
                {
                    ServerName = serverName;
                    Database = databaseName;
                    
                    //Acessa as informações dos cubos e os deixa carregados em memória
                    cubes = new Dictionary<string, Cube>();
                    string connectionString = string.Format("Provider=MSOLAP; Data Source={0}", ServerName);
                    Server server = new Server();
                    server.Connect(connectionString);
                    foreach (Database database in server.Databases)
                    {
                        if (database.Name == Database)
                        {
                            foreach (Cube cube in database.Cubes)
                            {
                                //Atualiza e adiciona o cubo no dicionário
                                cube.Refresh();
                                // Add throws on a repeated cube name, which the catch turns into
                                // IsConfigured being false.
                                cubes.Add(cube.Name, cube);
                            }
                        }
                    }
                    server.Disconnect();
                    server.Dispose();
                    IsConfigured = true;
                }
            }
            catch
            {
                // Any failure, such as an unreachable server, is swallowed here, so callers learn
                // of it only through IsConfigured.
                IsConfigured = false;
            }
        }

        public static Server GetServer()
        {
            if (IsConfigured)
            {
                string connectionString = string.Format("Provider=MSOLAP; Data Source={0};Initial Catalog={1};", ServerName, Database);
                Server server = new Server();
                server.Connect(connectionString);
                // The connection is returned still open, and this class keeps no reference to it.
                return server;
            }
            else
                throw new Exception("Servidor de BI não configurado.");
        }

        public static string GetConnectionString(string cube)
        {
            // Cubes is null before a successful Init, so this lookup needs Init to have succeeded
            // first.
            if (Cubes.ContainsKey(cube))
            {
                return string.Format("Provider=MSOLAP;Integrated Security=SSPI;Persist Security Info=False;Data Source={0};Initial Catalog={1}; cube name={2}", ServerName, Database, cube);
            }
            else
                throw new Exception("Cubo não registrado.");
        }
    }
}
