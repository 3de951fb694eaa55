/*
 * An abstract base gives each IImporter operation a virtual default that ignores its arguments and
 * returns a new WsResult, so a subclass overrides only the operations it handles. It also holds a
 * settable ImprimirComandaPendenteDelegate callback and protected helpers that turn objects into
 * text through SerializationUtils, and into zipped bytes through CompressUtils, and back again.
 */
using Veltatec.Base.Utils;
using Veltatec.Mobile.Gourmet.Shared.Utils;
using Veltatec.Web.Services.Lib;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using System;
using System.Linq;
using PelnoDex.Domain.Enums.Atendimento.Comanda;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;

namespace Veltatec.Mobile.Gourmet.Web.Importer
{
    public abstract class Importer : IImporter
    {
        /// <summary>
        /// The zipped list defaults to null, so callers may leave it out.
        /// </summary>
        public virtual WsResult GravarAtendimentoItem(double empresaId, double vendedorId, double comandaId, double produtoEmbalagemId, decimal quantidade, bool isFinalizarPedido, double localizacaoId, double pontoVendaId, string cpf, string observacao, byte[] atendimentoAdicionalListZipped = null)
        {
            return new WsResult();
        }

        public virtual WsResult BloquearComanda(double empresaId, double vendedorId, double comandaId)
        {
            return new WsResult();
        }

        public virtual WsResult SetLocalizacaoComanda(double empresaId, double atendimentoId, double localizacaoId)
        {
            return new WsResult();
        }

        public virtual WsResult CancelarAtendimentoMesa(double empresaId, double vendedorId, double atendimentoId, double comandaId)
        {
            return new WsResult();
        }

        public virtual WsResult CancelarAtendimentoItem(double empresaId, double vendedorId, double atendimentoId, double atendimentoItemId)
        {
            return new WsResult();
        }

        public virtual WsResult EnviarAtendimentoMesa(double empresaId, double vendedorId, double atendimentoId, double comandaId)
        {
            return new WsResult();
        }

        public virtual WsResult InformarCompradorDescricaoAtendimento(double empresaId, double atendimentoId, string comprador)
        {
            return new WsResult();
        }

        /// <summary>
        /// Nothing in this class assigns or invokes the callback, so it stays null until set and
        /// callers must check it before invoking.
        /// </summary>
        public Action<EmpresaVO, ImpressoraComandaVO, AtendimentoVO, AtendimentoMesaPedidoVO, ImpressaoComandaTipoEnum> ImprimirComandaPendenteDelegate { get; set; }

        protected string Serialize<T>(T obj)
        {
            return SerializationUtils.Serialize(obj);
        }

        protected T Deserialize<T>(string data)
        {
            return SerializationUtils.Deserialize<T>(data);
        }

        /// <summary>
        /// The object is serialized first and the resulting string is zipped; Decompress undoes
        /// these two steps in reverse order.
        /// </summary>
        protected byte[] Compress<T>(T obj)
        {
            return CompressUtils.Zip(Serialize(obj));
        }

        protected T Decompress<T>(byte[] data)
        {
            var output = CompressUtils.UnZip(data);
            // A null or empty unzipped string gives default(T), which is null for reference types
            // and zero for numeric types, and the deserializer is not called.
            return !string.IsNullOrEmpty(output) ? Deserialize<T>(output) : default(T);
        }

    }
}
