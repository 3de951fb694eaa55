/*
 * Loads optional settings for the person service from pessoaServiceConfig.json in the application
 * root. Init fills Database and TokenHD only when the file exists and is not locked; otherwise
 * they keep their earlier values, null before any load. IsAtivo reports whether a Database value
 * is set.
 */
using System.IO;
using System.Web.Hosting;
using Newtonsoft.Json;
using Veltatec.Base.Utils;

namespace PelnoDex.Web.Util.Services.Pessoa
{
    public static class PessoaServiceConfig
    {
        public static string Database { get; set; }
        public static string TokenHD { get; set; }
        
        public static void Init()
        {
            string arq = "pessoaServiceConfig.json";
            string caminho = $"~/{arq}";
            var enderecoData = HostingEnvironment.MapPath(caminho);
            if (File.Exists(enderecoData) && !FileUtils.IsFileLocked(enderecoData))
            {
                var file = new FileStream(enderecoData, FileMode.Open, FileAccess.Read);
                StreamReader stream = new StreamReader(file);
                string tmp = stream.ReadToEnd();
                stream.Close();
                stream.Dispose();
                dynamic config = JsonConvert.DeserializeObject(tmp);
                Database = config.Database;
                TokenHD = config.TokenHD;
            }
        }

        public static bool IsAtivo()
        {
            return !StringUtils.IsEmpty(Database);
        }
    }
}
