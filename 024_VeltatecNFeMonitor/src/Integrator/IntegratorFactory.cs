/*
 * Builds a new integrator for the management system set in Preferences.SistemaGestor, creating a
 * fresh instance on every call.
 */
using Veltatec.NFe.Monitor.Config;

namespace Veltatec.NFe.Monitor.Integrator
{
    public static class IntegratorFactory
    {
        public static IIntegrator CreateIntegrator()
        {
            switch (Preferences.SistemaGestor)
            {

                case Veltatec.Integrator.Lib.Enums.ApplicationType.Safe:
                    return new SafeIntegrator();

                case Veltatec.Integrator.Lib.Enums.ApplicationType.PelnoDex:
                    return new PelnoDexIntegrator();

            }
            // Any other ApplicationType value ends up here, so callers must check for null.
            return null;
        }
    }
}
