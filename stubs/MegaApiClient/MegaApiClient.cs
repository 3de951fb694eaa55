// Stand-in for the MEGA storage client (MegaApiClient and its web client): an account's login,
// quota, nodes, folder creation and file upload with progress. The storage is a local store
// instead of MEGA's servers: a folder (app setting "MegaStore", by default "mega" under the
// temporary folder) holding a folder per account (its root) and the account's password in
// <account>.senha beside it.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;

namespace Veltatec.MegaApi
{
    public class WebClient
    {
        public WebClient(int responseTimeout)
        {
            ResponseTimeout = responseTimeout;
        }

        public int ResponseTimeout { get; }
    }

    public enum NodeType
    {
        File = 0,
        Directory = 1,
        Root = 2
    }

    public interface INode
    {
        NodeType Type { get; }

        string Name { get; }
    }

    public interface IAccountInformation
    {
        long TotalQuota { get; }

        long UsedQuota { get; }
    }

    public class ApiException : Exception
    {
        public ApiException(string message) : base(message)
        {
        }
    }

    public class MegaApiClient
    {
        private string raiz;

        public MegaApiClient(WebClient webClient)
        {
        }

        /// <summary>Reports the upload's progress, in percent.</summary>
        public event Action<double> ProgressionHandler;

        private static string Pasta => ConfigurationManager.AppSettings["MegaStore"] ?? Path.Combine(Path.GetTempPath(), "mega");

        /// <summary>An unknown account or another password is refused.</summary>
        public void Login(string email, string password)
        {
            string senha = Path.Combine(Pasta, email + ".senha");
            if (!File.Exists(senha) || File.ReadAllText(senha) != password)
                throw new NotSupportedException("Login ou senha incorretos.");
            raiz = Path.Combine(Pasta, email);
            Directory.CreateDirectory(raiz);
        }

        /// <summary>The used space is the account's files; the total adds the free space of the store.</summary>
        public IAccountInformation GetAccountInformation()
        {
            long usado = Directory.GetFiles(Conta(), "*", SearchOption.AllDirectories).Sum(a => new FileInfo(a).Length);
            return new Informacao { UsedQuota = usado, TotalQuota = usado + new DriveInfo(Path.GetPathRoot(Path.GetFullPath(raiz))).AvailableFreeSpace };
        }

        public IEnumerable<INode> GetNodes()
        {
            var nos = new List<INode> { new No(Conta(), NodeType.Root) };
            nos.AddRange(Directory.GetDirectories(raiz, "*", SearchOption.AllDirectories).Select(p => new No(p, NodeType.Directory)));
            nos.AddRange(Directory.GetFiles(raiz, "*", SearchOption.AllDirectories).Select(p => new No(p, NodeType.File)));
            return nos;
        }

        public INode CreateFolder(string name, INode parent)
        {
            string caminho = Path.Combine(((No)parent).Caminho, name);
            Directory.CreateDirectory(caminho);
            return new No(caminho, NodeType.Directory);
        }

        /// <summary>Copies the file into the folder in parts, reporting the progress after each.</summary>
        public INode UploadWithProgression(string filename, INode parent)
        {
            string destino = Path.Combine(((No)parent).Caminho, Path.GetFileName(filename));
            using (var origem = File.OpenRead(filename))
            using (var saida = File.Create(destino))
            {
                var parte = new byte[1 << 20];
                int lidos;
                ProgressionHandler?.Invoke(0);
                while ((lidos = origem.Read(parte, 0, parte.Length)) > 0)
                {
                    saida.Write(parte, 0, lidos);
                    ProgressionHandler?.Invoke(origem.Length == 0 ? 100 : Math.Round(100.0 * origem.Position / origem.Length, 2));
                }
            }
            return new No(destino, NodeType.File);
        }

        private string Conta()
        {
            if (raiz == null)
                throw new ApiException("Not logged in.");
            return raiz;
        }

        private class Informacao : IAccountInformation
        {
            public long TotalQuota { get; set; }

            public long UsedQuota { get; set; }
        }

        private class No : INode
        {
            public No(string caminho, NodeType tipo)
            {
                Caminho = caminho;
                Type = tipo;
            }

            public string Caminho { get; }

            public NodeType Type { get; }

            public string Name => Type == NodeType.Root ? null : Path.GetFileName(Caminho);
        }
    }
}
