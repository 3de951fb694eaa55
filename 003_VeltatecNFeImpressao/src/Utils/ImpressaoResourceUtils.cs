using System;
using System.IO;
using System.Reflection;

namespace Veltatec.NFe.Impressao.Utils
{
    /// <summary>
    /// Métodos utilitários relacionados aos recursos do assembly.
    /// </summary>
    internal static class ImpressaoResourceUtils
    {
        /// <summary>
        /// Recupera Stream do recurso relacionado ao DANFE incorporado no assembly.
        /// </summary>
        /// <param name="resourceName">Nome do recurso.</param>
        public static Stream GetDanfe(string resourceName)
        {
            // Embedded resource names are prefixed with the assembly name, so callers pass only
            // the part after it, such as "NFe.FastReports.NFe.frx".
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            resourceName = executingAssembly.GetName().Name + "." + resourceName;//Obtendo o Stream do recurso pelo nome da classe

            Stream resourceStream = Base.Utils.ResourceUtils.GetResourceStream(executingAssembly, resourceName);
            if (resourceStream == null)
            {
                // A missing resource fails here with the full name in the message, instead of
                // failing later as a null stream inside Report.Load.
                throw new InvalidOperationException("Resource '" + resourceName + "' inválido.");
            }

            return resourceStream;
        }
    }
}
