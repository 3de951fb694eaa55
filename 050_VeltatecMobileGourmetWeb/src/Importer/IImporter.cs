/*
 * Declares operations that each take Double identifiers and return a WsResult, plus a settable
 * callback property. Members that act on an existing atendimento receive its id from the caller.
 * The callback has no return value, so whatever it does is reported only through its own side
 * effects.
 */
using System;
using Veltatec.Web.Services.Lib;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Atendimento.Comanda;

namespace Veltatec.Mobile.Gourmet.Web.Importer
{
    public interface IImporter
    {
        /// <summary>
        /// quantidade is Decimal while every id is Double; the trailing byte array defaults to
        /// null, so callers can leave it off.
        /// </summary>
        WsResult GravarAtendimentoItem(
            Double empresaId,
            Double vendedorId,
            Double comandaId,
            Double produtoEmbalagemId,
            Decimal quantidade,
            Boolean isFinalizarPedido,
            Double localizacaoId,
            Double pontoVendaId,
            String cpf,
            String observacao,
            Byte[] atendimentoAdicionalListZipped = null);

        WsResult BloquearComanda(Double empresaId, Double vendedorId, Double comandaId);

        WsResult SetLocalizacaoComanda(Double empresaId, Double atendimentoId, Double localizacaoId);

        /// <summary>
        /// Takes the same four ids in the same order as EnviarAtendimentoMesa.
        /// </summary>
        WsResult CancelarAtendimentoMesa(Double empresaId, Double vendedorId, Double atendimentoId, Double comandaId);

        WsResult CancelarAtendimentoItem(Double empresaId, Double vendedorId, Double atendimentoId, Double atendimentoItemId);

        WsResult EnviarAtendimentoMesa(Double empresaId, Double vendedorId, Double atendimentoId, Double comandaId);

        WsResult InformarCompradorDescricaoAtendimento(Double empresaId, Double atendimentoId, String comprador);

        /// <summary>
        /// Because the property is settable, whoever invokes it uses the callback most recently
        /// assigned.
        /// </summary>
        Action<
            EmpresaVO,
            ImpressoraComandaVO,
            AtendimentoVO,
            AtendimentoMesaPedidoVO,
            ImpressaoComandaTipoEnum> ImprimirComandaPendenteDelegate { get; set; }
    }
}
