/*
 * Extends IRepository with a yes/no check for returned cheques under a CPF or CNPJ.
 */
using System;
using PelnoDex.PDV.Model.Results;

namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface IChequesReceberRepository : IRepository, IDisposable
    {
        bool ChecarSeContemChequeDevolvido(string cpfCnpj);
    }
}
