/*
 * Defines a base implementation of IExporter, the set of web-service queries a mobile client
 * makes: sellers, order tabs (comandas), products and product groups, images, company, point of
 * sale, customer lookup, user preferences and event ticket validation. Every query method is
 * virtual and returns a new, empty WsResult, so a subclass decides which queries actually produce
 * data by overriding them. Two protected helpers support those overrides: Compress packs a payload
 * into bytes through SerializationUtils, and ResultComErro turns a caught exception into a
 * WsResult that carries an error message instead of data.
 */
using Veltatec.Mobile.Gourmet.Shared.Utils;
using Veltatec.Web.Services.Lib;
using System;

namespace Veltatec.Mobile.Gourmet.Web.Exporter
{
    public class Exporter : IExporter
    {
        #region IExporter

        #region Vendedor

        /// <summary>
        /// Like every other IExporter member below, this returns a WsResult with no fields set
        /// here; callers get real data only from a subclass that overrides the method.
        /// </summary>
        public virtual WsResult GetVendedor(double empresaId, double vendedorId)
        {
            return new WsResult();
        }

        #endregion

        #region Comanda

        /// <summary>
        /// isSearchMesa defaults to false, so callers that omit it get the non-table search mode of
        /// whatever override handles the call.
        /// </summary>
        public virtual WsResult GetAllComandas(double empresaId, double vendedorId, string searchValue, bool isSearchMesa = false)
        {
            return new WsResult();
        }

        #endregion

        #region Produto

        public virtual WsResult GetAllProdutos(double empresaId, double grupoId, string searchValue)
        {
            return new WsResult();
        }

        public virtual WsResult GetProduto(double empresaId, double produtoId)
        {
            return new WsResult();
        }

        public virtual WsResult GetImagemProduto(double empresaId, double produtoId, string checksum, string serverPath)
        {
            return new WsResult();
        }

        public virtual WsResult GetProdutoAdicionalCategoriaEmbalagemList(double empresaId, double produtoAdicionalCategoriaId)
        {
            return new WsResult();
        }

        #endregion

        #region Cliente

        public virtual WsResult GetImagemCliente(double empresaId, double clienteId)
        {
            return new WsResult();
        }

        #endregion

        #region Atendimento

        public virtual WsResult GetComanda(double empresaId, double comandaId, double vendedorId)
        {
            return new WsResult();
        }
        public virtual WsResult GetComandaBloqueio(double empresaId, double vendedorId, string parametroPesquisa)
        {
            return new WsResult();
        }

        public virtual WsResult ValidaComanda(double empresaId, double comandaId, double vendedorId)
        {
            return new WsResult();
        }

        /// <summary>
        /// skip and max are nullable so that an override can tell paging that was not asked for
        /// (null) apart from an explicit zero.
        /// </summary>
        public virtual WsResult GetComandaItens(double empresaId, double comandaId, double vendedorId, int? skip = null, int? max = null)
        {
            return new WsResult();
        }

        #endregion

        #region ProdutoGrupo

        public virtual WsResult GetProdutoGrupos()
        {
            return new WsResult();
        }

        public virtual WsResult GetImagemProdutoGrupo(double empresaId, double grupoId, string checksum, string serverPath)
        {
            return new WsResult();
        }

        #endregion

        #region Empresa

        public virtual WsResult GetEmpresa(double empresaId)
        {
            return new WsResult();
        }

        #endregion

        #region PontoVenda

        public virtual WsResult GetPontoVenda(double pontoVendaId)
        {
            return new WsResult();
        }

        #endregion

        #region Cliente

        public virtual WsResult GetClientePorCpf(String cpf)
        {
            return new WsResult();
        }

        #endregion

        #region Preferencias

        public virtual WsResult GetPreferenciasUsuario(double empresaId, double vendedorId)
        {
            return new WsResult();
        }

        #endregion

        #region Eventos

        public virtual WsResult ValidarIngresso(double empresaId, double vendedorId, string ean)
        {
            return new WsResult();
        }

        #endregion

        #endregion

        /// <summary>
        /// Generic so an override can compress any payload type; it passes obj unchanged to
        /// SerializationUtils.Compress and returns that call's bytes.
        /// </summary>
        protected byte[] Compress<T>(T obj)
        {
            return SerializationUtils.Compress(obj);
        }

        /// <summary>
        /// Meant to be used from an override's catch block so a failure reaches the client as a
        /// normal WsResult rather than an exception.
        /// </summary>
        protected WsResult ResultComErro(string methodName, Exception ex)
        {
            // The method name is put in front of the exception text on its own line; for example
            // methodName "GetEmpresa" and message "timeout" give "WS (GetEmpresa)." followed by a
            // newline and "timeout".
            string mensagem = "WS (" + methodName + ")." + Environment.NewLine + ex.Message;

            // Result is set to an empty string rather than left unset, so the reply always has
            // both fields filled in when Erro is set.
            return new WsResult()
            {
                Erro = mensagem,
                Result = string.Empty
            };
        }
    }
}
