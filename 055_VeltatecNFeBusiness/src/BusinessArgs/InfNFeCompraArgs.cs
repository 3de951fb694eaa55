/*
 * Purchase references for the invoice, held as three free-text strings with no checks.
 */
namespace Veltatec.NFe.Business.BusinessArgs
{
    public class InfNFeCompraArgs
    {

        public string xNEmp { get; set; }

        public string xPed { get; set; }

        public string xCont { get; set; }

    }
}
