/*
 * Maps each supported TipoTecnologiaEnum value to a new integrator bound to the owner form; any
 * other value fails at once.
 */
using Veltatec.Bombas.Monitor.Config;
using Veltatec.Bombas.Monitor.Enums;
using System;
using System.Windows.Forms;

namespace Veltatec.Bombas.Monitor.Integrator.TecnologiaIntegrator
{
    public class TecnologiaFactory
    {
        public static ITecnologia CreateIntegrator(Form owner, TipoTecnologiaEnum tecnologia)
        {
            switch(tecnologia)
            {
                case TipoTecnologiaEnum.CompanyTec: return new CompanyTec(owner);
                case TipoTecnologiaEnum.EZTech: return new EZTech(owner);
                case TipoTecnologiaEnum.Hiro: return new Hiro(owner);
                // Enum values without a case fail here instead of returning null.
                default: throw new Exception(string.Format("Tecnologia {0} não suportada", tecnologia));
            }
        }
    }
}
