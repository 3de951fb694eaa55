/*
 * Declares a contract of operations that each return a WsResult rather than a typed value, so
 * callers must unpack every result themselves. Identifiers are passed as Double and text filters
 * as String. No shared state or call order is imposed, so each member can be called on its own.
 * Most members are scoped by an empresaId; GetProdutoGrupos, GetEmpresa, GetPontoVenda and
 * GetClientePorCpf are not.
 */
using Veltatec.Web.Services.Lib;
using System;

namespace Veltatec.Mobile.Gourmet.Web.Exporter
{
    public interface IExporter
    {
        WsResult GetVendedor(
            Double empresaId,
            Double vendedorId);

        /// <summary>
        /// isSearchMesa defaults to false, so callers that pass only searchValue get the non-mesa
        /// search.
        /// </summary>
        WsResult GetAllComandas(
            Double empresaId,
            Double vendedorId,
            String searchValue,
            Boolean isSearchMesa = false);
        
        WsResult GetAllProdutos(
            Double empresaId, 
            Double grupoId, 
            String searchValue);

        WsResult GetProduto(
            Double empresaId, 
            Double produtoId);

        WsResult GetProdutoAdicionalCategoriaEmbalagemList(
            Double empresaId,
            Double produtoAdicionalCategoriaId);

        /// <summary>
        /// checksum and serverPath are plain strings handed through unchanged, and the same pair
        /// appears on GetImagemProdutoGrupo.
        /// </summary>
        WsResult GetImagemProduto(
            Double empresaId, 
            Double produtoId, 
            String checksum, 
            String serverPath);

        WsResult GetImagemProdutoGrupo(
            Double empresaId, 
            Double grupoId, 
            String checksum, 
            String serverPath);

        WsResult GetImagemCliente(
            Double empresaId, 
            Double clienteId);

        WsResult GetComanda(
            Double empresaId,
            Double comandaId,
            Double vendedorId);

        WsResult GetComandaBloqueio(
            Double empresaId,
            Double vendedorId,
            String parametroPesquisa);

        WsResult ValidaComanda(
            Double empresaId,
            Double comandaId,
            Double vendedorId);

        /// <summary>
        /// skip and max are nullable and default to null, so a call may leave out either one or
        /// both.
        /// </summary>
        WsResult GetComandaItens(
            Double empresaId,
            Double comandaId,
            Double vendedorId, 
            Int32? skip = null,
            Int32? max = null);

        /// <summary>
        /// Takes no parameters, so unlike most members it cannot be narrowed to one empresa.
        /// </summary>
        WsResult GetProdutoGrupos();

        WsResult GetEmpresa(
            Double empresaId);

        WsResult GetPontoVenda(
             Double pontoVendaId);

        WsResult GetClientePorCpf(
            String cpf);

        WsResult GetPreferenciasUsuario(
            Double empresaId,
            Double vendedorId);

        WsResult ValidarIngresso(
            Double empresaId,
            Double vendedorId,
            String ean);
    }
}
