/*
 * Opens resources embedded in this assembly. The report locale, the sound files and the
 * configuration file come back as streams, select scripts come back as text, and the values of the
 * constants declared on Consts come back as strings. Stream lookups prefix the assembly's short
 * name and throw when the resource is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Resources.Constants;

namespace PelnoDex.PDV.Resources.Utils
{
    public static class PdvResourceUtils
    {
        /// <summary>
        /// Recupera o stream referente ao recurso informado.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        static Stream GetResourceStream(string name)
        {
            // The lookup name is the assembly's short name, a dot, then name, so
            // "Sons.NovoPedido.mp3" is searched as that short name followed by
            // ".Sons.NovoPedido.mp3". GetManifestResourceStream returns null when nothing matches,
            // and that becomes an InvalidOperationException.
            var assembly = Assembly.GetExecutingAssembly();
            var resourceName = $"{assembly.GetName().Name}.{name}";
            var result = assembly.GetManifestResourceStream(resourceName);
            return result ?? throw new InvalidOperationException($"Recurso '{name}' não encontrado.");
        }

        /// <summary>
        /// The caller receives an open stream and should dispose it. The same holds for every
        /// stream getter here.
        /// </summary>
        public static Stream GetFastReportPtBrLocale()
        {
            var result = GetResourceStream("RPT.Portuguese (Brazil).frl");
            return result;
        }
        #region Rpts

        /// <summary>
        /// IsLiteral with !IsInitOnly keeps const fields and skips static readonly ones, for which
        /// GetRawConstantValue would throw. FlattenHierarchy also includes public static fields
        /// inherited from base types.
        /// </summary>
        static IList<string> GetConstants(Type type)
        {
            var result = new List<string>();
            var infos = type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            foreach (var info in infos)
            {
                if (info.IsLiteral && !info.IsInitOnly)
                {
                    result.Add(info.GetRawConstantValue().ToString());
                }
            }

            return result;
        }

        /// <summary>
        /// Gives one string per public constant on Consts.
        /// </summary>
        public static IList<string> GetRptExtras()
        {
            var result = GetConstants(typeof(Consts));
            return result;
        }
        #endregion

        #region Sounds
        public static Stream GetProdutoNaoLocalizado()
        {
            var result = GetResourceStream("Sons.ProdutoNaoLocalizado.wav");
            return result;
        }

        public static Stream GetNovoPedido()
        {
            var result = GetResourceStream("Sons.NovoPedido.mp3");
            return result;
        }
        #endregion

        #region Selects
        /// <summary>
        /// Looks under DB.Selects: "Operacao.Venda.SelectVendaItensCanceladosTotais.sql" resolves
        /// to the assembly short name plus
        /// ".DB.Selects.Operacao.Venda.SelectVendaItensCanceladosTotais.sql". Null or empty text is
        /// turned into an exception naming the full resource.
        /// </summary>
        public static string GetSelectTextFromResource(string name)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var resourceName = $"{assembly.GetName().Name}.DB.Selects.{name}";
            var result = ResourceUtils.GetTextFromResource(assembly, resourceName);
            if (string.IsNullOrEmpty(result))
            {
                throw new InvalidOperationException($"Recurso '{resourceName}' inválido.");
            }

            return result;
        }
        #endregion

        #region config
        public static Stream GetConfigurationFile()
        {
            var result = GetResourceStream("Config.App.config");
            return result;
        }
        #endregion
    }
}
