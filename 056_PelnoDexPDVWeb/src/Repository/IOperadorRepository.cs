/*
 * Disposable contract for Operador data: a CSV export, a typed list from OperadoresCarga, and the
 * OperadorCarga of one operador by id.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Operador;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repository
{
    public interface IOperadorRepository : IDisposable
    {
        CsvResultDTO OperadoresCsv();

        IList<Operador> OperadoresCarga();

        OperadorCarga Carga(double operadorId);
    }
}
