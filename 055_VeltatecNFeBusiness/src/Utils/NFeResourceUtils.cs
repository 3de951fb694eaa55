using System;
using System.IO;
using System.Reflection;

namespace Veltatec.NFe.Business.Utils
{
    /// <summary>
    /// Copies the spreadsheets embedded in this assembly to disk and opens them as streams.
    /// </summary>
    internal static class NFeResourceUtils
    {
        // chaves de recursos para aliquotas da empresa de acordo com o estado
        public const string ALIQUOTAS_INTERNA_E_INTERESTADUAL = "Resources.EFD.AliquotasInternaEInterestadual.xls";
        public const string COMBUSTIVEIS_SUJEITOS_TRIBUTACAO_MONOFASICA = "Resources.Combustivel.CombustiveisSujeitosTributacaoMonofasica.xls";
        /// <summary>
        /// Resource names are the assembly name plus a dot plus the given key, so a key must match
        /// the embedded path exactly.
        /// </summary>
        private static Stream GetResourceStream(string name)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // obtem o nome do recurso...
            string resourceName = assembly.GetName().Name + "." + name;
            // obtem o recurso...
            Stream stream = assembly.GetManifestResourceStream(resourceName);
            // A missing resource throws here instead of returning null, so callers never receive a
            // null stream.
            if (stream == null)
            {
                throw new InvalidOperationException("Resource " + name + " não encontrado.");
            }
            // retorno...
            return stream;
        }
        /// <summary>
        /// Writes the stream contents to fileName, replacing any existing file, and sizes the
        /// buffer from stream.Length, so the stream must support Length.
        /// </summary>
        public static void SalvarResource(Stream stream, string fileName)
        {
            using (FileStream fileStream = File.Create(fileName, (int)stream.Length))
            {
                byte[] bytesInStream = new byte[stream.Length];
                stream.Read(bytesInStream, 0, (int)bytesInStream.Length);
                fileStream.Write(bytesInStream, 0, bytesInStream.Length);
            }
        }
        // retorna o Excel com aliquotas de acordo com o Estado da Empresa
        public static Stream GetAliquotasInternaEInterestadual()
        {
            return GetResourceStream(ALIQUOTAS_INTERNA_E_INTERESTADUAL);
        }
        // retorna o Excel com os combustiveis sujeitos a tributacao monofasica
        public static Stream GetCombustiveisSujeitosTributacaoMonofasica()
        {
            return GetResourceStream(COMBUSTIVEIS_SUJEITOS_TRIBUTACAO_MONOFASICA);
        }
    }
}
