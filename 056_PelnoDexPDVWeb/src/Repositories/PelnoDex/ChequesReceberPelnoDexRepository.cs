/*
 * Answers false for every CPF or CNPJ on returned cheques, without reading any data.
 */
using PelnoDex.PDV.Web.Repositories.Contracts;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    public class ChequesReceberPelnoDexRepository : PelnoDexRepository, IChequesReceberRepository
    {
        public bool ChecarSeContemChequeDevolvido(string cpfCnpj)
        {
            return false;
        }
    }
}
