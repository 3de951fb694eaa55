/*
 * Extends IRepository with company parameters as CSV and PDV parameters as a typed list; the PDV
 * lookup accepts a null id.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Empresa;
using PelnoDex.PDV.Model.Results;
using System;
using System.Collections.Generic;
namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface IParametroRepository : IRepository, IDisposable
    {
        CsvResult EmpresaParametrosCsv();

        IList<PdvParametro> PdvParametrosJson(int? id);
    }
}
