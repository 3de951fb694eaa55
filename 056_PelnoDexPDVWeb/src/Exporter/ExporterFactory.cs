/*
 * Maps an ApplicationType to a concrete exporter, creating a new instance on each call. PelnoDex
 * and Safe are the only mapped values, and any other value throws an Exception naming it.
 */
using System;
using System.Web;

namespace PelnoDex.PDV.Web.Exporter
{
    public static class ExporterFactory
    {
        public static IExporter CreateExporter(Veltatec.Integrator.Lib.Enums.ApplicationType exporterType)
        {
            switch (exporterType)
            {
                case Veltatec.Integrator.Lib.Enums.ApplicationType.PelnoDex: return new PelnoDexExporter();
                case Veltatec.Integrator.Lib.Enums.ApplicationType.Safe: return new SafeExporter();
            }
            throw new Exception("Sistema Gestor '" + exporterType + "' não suportado.");
        }
    }
}
