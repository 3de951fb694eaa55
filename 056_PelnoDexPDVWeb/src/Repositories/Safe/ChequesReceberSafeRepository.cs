/*
 * Checks whether a CPF or CNPJ has a bounced cheque by asking SafeIntegratorBusiness, scoped to
 * the current company.
 */
namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class ChequesReceberSafeRepository : SafeRepository, Contracts.IChequesReceberRepository
    {
        public bool ChecarSeContemChequeDevolvido(string cpfCnpj)
        {
            // The inherited EmpresaId goes along with the document number, so the answer applies
            // only to the current company.
            var result = IntegratorBusiness.SafeIntegratorBusiness.ContemFinanceiroChequeDevolvido(EmpresaId, cpfCnpj);
            return result;
        }
    }
}
