/*
 * Disposable contract for a produto grupos CSV export and the photo of one grupo by id.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Arquivo;
using System;

namespace PelnoDex.PDV.Web.Repository
{
    public interface IProdutoGrupoRepository : IDisposable
    {
        CsvResultDTO GruposCsv();

        ArquivoImage Foto(double grupoId);
    }
}
