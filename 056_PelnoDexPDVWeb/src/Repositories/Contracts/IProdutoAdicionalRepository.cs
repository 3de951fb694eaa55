/*
 * Extends IRepository with a category CSV and, as typed lists, the items of a category or of one
 * modifier within a category.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Produto;
using PelnoDex.PDV.Model.Results;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface IProdutoAdicionalRepository : IRepository, IDisposable
    {
        CsvResult CategoriasCsv();

        IList<ProdutoAdicionalCategoriaItem> CategoriaItens(double categoriaId);

        IList<ProdutoAdicionalCategoriaItem> CategoriaModificadoresItens(double categoriaId, double categoriaModificadorId);

    }
}
