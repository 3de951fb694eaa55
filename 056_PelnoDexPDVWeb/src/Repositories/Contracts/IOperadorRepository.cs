/*
 * Extends IRepository with an operator CSV and a load cycle: listing operators to load, generating
 * loads, then checking and confirming one operator's load by id.
 */
using System;
using System.Collections.Generic;
using PelnoDex.PDV.Model.Models.Cadastros.Operador;
using PelnoDex.PDV.Model.Results;
namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface IOperadorRepository : IRepository, IDisposable
    {
        CsvResult OperadoresCsv();

        IList<Operador> OperadoresCarga();

        void GerarCarga(IList<OperadorCarga> operadoresCarga);

        OperadorCarga ChecarCarga(double operadorId);

        void ConfirmarCarga(double operadorId);
    }
}
