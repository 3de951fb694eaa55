using System;
using System.IO;
using System.Reflection;

namespace Veltatec.NFe.Resource.Utils
{
    /// <summary>
    /// Utilitário para acesso a recursos embutidos no assembly Veltatec.NFe.Resource.
    /// Cada método público retorna um <see cref="Stream"/> do recurso solicitado.
    /// O chamador é responsável por liberar o stream após o uso.
    /// </summary>
    internal static class NFeResourceUtils
    {
        // ------------------------------------------------------------------ //
        // Nomes de recurso (relativos ao namespace do assembly)              //
        // ------------------------------------------------------------------ //

        /// <summary>Tabela CSV de alíquotas internas e interestaduais (ER-EFD).</summary>
        public const string ALIQUOTAS_INTERNA_E_INTERESTADUAL = "Resources.EFD.AliquotasInternaEInterestadual.csv";

        /// <summary>CSV de combustíveis sujeitos a tributação monofásica (NT 2025.002).</summary>
        public const string COMBUSTIVEIS_SUJEITOS_TRIBUTACAO_MONOFASICA = "Resources.Combustivel.CombustiveisSujeitosTributacaoMonofasica.csv";

        // ------------------------------------------------------------------ //
        // Métodos privados de acesso                                         //
        // ------------------------------------------------------------------ //

        private static Stream GetResourceStream(string name)
        {
            // The executing assembly is this resource assembly, so callers in other assemblies
            // still read from here.
            var assembly = Assembly.GetExecutingAssembly();
            // The manifest name is the assembly name, a dot, then the path relative to the project
            // with folders joined by dots, so renaming a folder or file under Resources breaks the
            // lookup.
            var resourceName = $"{assembly.GetName().Name}.{name}";

            var stream = assembly.GetManifestResourceStream(resourceName);
            // GetManifestResourceStream returns null rather than throwing when the name is absent,
            // so a missing resource is turned into an exception here.
            if (stream == null)
            {
                throw new InvalidOperationException($"Resource {name} não encontrado.");
            }

            return stream;
        }

        // ------------------------------------------------------------------ //
        // API pública do utilitário                                          //
        // ------------------------------------------------------------------ //

        /// <summary>
        /// Retorna o stream do CSV de alíquotas internas e interestaduais da Tabela ER-EFD.
        /// Chamador é responsável por liberar o stream.
        /// </summary>
        /// <returns>Stream com o conteúdo do CSV.</returns>
        public static Stream GetAliquotasInternaEInterestadual()
        {
            // Each call opens a new stream, and the caller must dispose it.
            return GetResourceStream(ALIQUOTAS_INTERNA_E_INTERESTADUAL);
        }

        /// <summary>
        /// Retorna o stream do CSV de combustíveis sujeitos a tributação monofásica (NT 2025.002).
        /// Chamador é responsável por liberar o stream.
        /// </summary>
        /// <returns>Stream com o conteúdo do CSV.</returns>
        public static Stream GetCombustiveisSujeitosTributacaoMonofasica()
        {
            return GetResourceStream(COMBUSTIVEIS_SUJEITOS_TRIBUTACAO_MONOFASICA);
        }
    }
}
