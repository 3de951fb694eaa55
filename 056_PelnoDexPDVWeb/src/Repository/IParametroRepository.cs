/*
 * Disposable contract for a company parameters CSV export and a list of PdvParametro, filtered by
 * a nullable id.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Empresa;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repository
{
    public interface IParametroRepository : IDisposable
    {
        CsvResultDTO EmpresaParametrosCsv();

        IList<PdvParametro> PdvParametrosJson(double? id);
    }
}
