/*
 * Hiro reuses every CompanyTec behaviour and only changes the name returned by ToString.
 */
using System.Windows.Forms;

namespace Veltatec.Bombas.Monitor.Integrator.TecnologiaIntegrator
{
    public class Hiro : CompanyTec
    {
        public Hiro(Form owner)
            : base(owner)
        {

        }

        public override string ToString()
        {
            return "Hiro";
        }
    }
}
