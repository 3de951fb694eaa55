/*
 * Creates a new importer on each call from the application type, supporting PelnoDex and Safe and
 * throwing for any other value.
 */
using Veltatec.Integrator.Lib.Enums;
using System;
using System.Web;

namespace PelnoDex.PDV.Web.Importer
{
    public static class ImporterFactory
    {
        public static IImporter CreateImporter(ApplicationType exporterType) 
        {
            switch (exporterType)
            {
                case ApplicationType.PelnoDex:
                    return new PelnoDexImporter();
                case ApplicationType.Safe:
                    return new SafeImporter();
                default:
                    // Any other value, including an undefined integer cast to the enum, ends here
                    // with a general Exception whose message names that value.
                    throw new Exception($"Sistema Gestor '{exporterType}' não suportado.");
            }
        }
    }
}
