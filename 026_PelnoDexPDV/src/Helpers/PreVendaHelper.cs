using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.PDV.Business.Operacoes.PreVenda;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Model.Models.Operacoes.PreVenda;

namespace PelnoDex.PDV.Helpers
{
    public static class PreVendaHelper
    {
        /// <summary>
        /// Recebimento e obtenção de pré-vendas enviadas pelo Sistema Gestor
        /// </summary>
        public static ObterPreVendasDtosResponse ReceiveAndGetPreVendaDto(double? prePrevendaId,
            double? vendedorId, double? clienteId,
            DateTime? dataInicial, DateTime? dataFinal)
        {
            return DataSyncHelper.Receive(receive => receive.ReceberPreVendasDto(prePrevendaId, vendedorId, clienteId, dataInicial, dataFinal), 100000, () => $"Falha ao obter pré-vendas no Sistema Gestor");
        }

        /// <summary>
        /// Recebe pré-vendas enviadas pelo Sistema Gestor e em seguida obtém as pré-vendas persistidas pelo seus respectivos ids
        /// </summary>
        /// <returns></returns>
        public static IList<AtendimentoTempVW> ReceiveAndGetPreVendas(IList<PreVendaDto> preVendas)
        {
            // Ids are taken before the receive so the lookup afterwards covers exactly the
            // pré-vendas sent, in their given order.
            var ids = preVendas.Select(p => p.Id).ToArray();
            // The type of the first item is used for the whole list, so every item is expected to
            // share one type; an empty list throws here before any call to the back office.
            var tipo = preVendas.First().Tipo;

            // When the receive fails, an empty array is returned rather than null, so callers can
            // iterate the result without a null check.
            return DataSyncHelper.Receive(receive => receive.ReceberPreVendas(preVendas), 100000, () => $"Falha ao obter pré-vendas no Sistema Gestor")
                ? PreVendaBusiness.GetPreVendas(ids, tipo)
                : new AtendimentoTempVW[0];
        }

        /// <summary>
        /// Obtém e insere a pré-venda no banco de dados
        /// </summary>
        /// <returns></returns>
        private static bool ReceivePreVenda(ReceiveData receive, PreVendaDto preVenda)
            => receive.ReceberPreVenda(preVenda);

        /// <summary>
        /// Recebe pré-venda enviadas pelo Sistema Gestor e em seguida obtém a pré-venda persistida pelo seu respectivo id.
        /// </summary>
        /// <param name="preVenda">Id de pré-venda do tipo pré-venda (balcão) ou tipo pré-venda lancada no SG.</param>
        /// <returns></returns>
        public static AtendimentoTempVW ReceiveAndGetPreVenda(PreVendaDto preVenda)
        {
            // Null is returned when the receive fails, so callers must check for null before
            // starting a sale from the result.
            return DataSyncHelper.Receive(receive => ReceivePreVenda(receive, preVenda), 15000, () => $"Falha ao obter pré-venda '{preVenda.Id}' no Sistema Gestor")
                ? PreVendaBusiness.GetPreVenda(preVenda.Id, preVenda.Tipo)
                : null;
        }

        /// <summary>
        /// Informa que deseja iniciar a venda/atendimento da pré-venda com o id informado.
        /// Após a chamada é resolvida no Sistema Gestor qual pré-venda deve ser
        /// utilizada como base para a venda.
        /// Se for uma pré-venda lançada no SG será utilizada ela.
        /// Se for de balcão será criada uma cópia e atribuído um novo id.
        /// </summary>
        /// <param name="preVendas">Pré-vendas que serão compradas</param>
        /// <returns>Retorna pré-venda resultante para ser utilizada no atendimento entre as informadas</returns>
        public static AtendimentoTempVW IniciarPreVendaNoSistemaGestor(IList<AtendimentoTempVW> preVendas)
        {
            var preVendaInclusao = new PreVendaIncluisao();

            double vendaId;
            double clienteId;
            string nomeComprador;
            double vendedorId;

            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                // The last pré-venda whose client is not the default consumer wins; if none has a
                // real client, the sale falls back to the consumer client.
                clienteId = preVendas.LastOrDefault(p => (object)p.Cliente != null && p.Cliente.Id != AppConfig.Ambiente.ClienteConsumidorId)?.Cliente.Id ?? AppConfig.Ambiente.ClienteConsumidorId;
                nomeComprador = preVendas.LastOrDefault(p => (object)p.Comprador != null)?.Comprador;
                // A seller comes from the last pré-venda that has one, otherwise from the seller
                // linked to the logged-in operator.
                vendedorId = preVendas.LastOrDefault(p => (object)p.Vendedor != null)?.Vendedor?.Id ?? AppConfig.Ambiente.Operador.Vendedor.Id;

                // The new sale id is one more than the highest local id; two registers reading the
                // same maximum at once would produce the same id.
                vendaId = VendaBusiness.GetVendaMaxId(manager) + 1;

                var ids = preVendas.Select(p => (double)p.Id).ToArray();

                preVendaInclusao.VendaId = vendaId;

                // This consumer default is overwritten below by clienteId, which already falls
                // back to the same value, so the assignment that takes effect is the later one.
                preVendaInclusao.ClienteId = AppConfig.Ambiente.ClienteConsumidorId;
                preVendaInclusao.RegistradoraId = AppConfig.Ambiente.RegistradoraId;
                preVendaInclusao.OperadorId = AppConfig.Ambiente.OperadorId;

                preVendaInclusao.VendedorId = vendedorId;
                preVendaInclusao.ClienteId = clienteId;
                preVendaInclusao.Comprador = nomeComprador;
                preVendaInclusao.DataMovimento = AppConfig.Ambiente.DataMovimento;
                preVendaInclusao.NumeroSerie = AppConfig.Ambiente.NumeroSerie;
                preVendaInclusao.PreVendaIds = ids;
            }

            // The back office decides which pré-venda the sale is based on: a pedido launched
            // there is used as is, while a counter pré-venda is copied under a new id, which is
            // the id returned here.
            var preVendaId = DataSyncHelper.Send(send => send.IniciarPreVenda(preVendaInclusao), 100000, () => $"Falha ao iniciar pré-venda no Sistema Gestor");

            // Tipo is fixed at 1 for the pré-venda returned by the back office, whatever the types
            // of the pré-vendas passed in.
            var result = PreVendaHelper.ReceiveAndGetPreVenda(new PreVendaDto
            {
                Id = preVendaId,
                Tipo = 1,
            });

            return result;
        }

        /// <summary>
        /// Retorna pré-venda para o caixa do balcão.<br/>
        /// Se a pré-venda recebida é do tipo pedido lançado no SG, irá apenas destravar pré-venda para ser vendida.<br/>
        /// Se a pré-venda recebida é do tipo pré-venda de balcão, vai apagá-la.
        /// </summary>
        /// <param name="preVendaId">Id da pré-venda</param>
        public static void RetornarPreVendaParaBalcaoNoSistemaGestor(double preVendaId)
        {
            DataSyncHelper.Send(send => send.RetornarPreVendaParaBalcao(preVendaId, AppConfig.Ambiente.Operador.Id), 15000, () => $"Falha ao retornar pré-venda para o balcão no Sistema Gestor");
        }

        /// <summary>
        /// Cancela a pré-venda informada
        /// </summary>
        /// <param name="preVenda">Pré-venda</param>
        /// <param name="motivo">Motivo do cancelamento</param>
        public static void CancelarPreVendaNoSistemaGestor(AtendimentoTempVO preVenda, string motivo)
        {
            DataSyncHelper.Send(send => send.CancelarPreVenda(preVenda, AppConfig.Ambiente.Operador.Id, motivo), 15000, () => $"Falha ao cancelar pré-venda no Sistema Gestor");
        }

        /// <summary>
        /// Informa que deseja cancelar as pré-vendas informadas para obter uma resposta do Sistema Gestor
        /// se pode ou não proceder a operação.
        /// Caso não possa, será retornado um erro.
        /// </summary>
        /// <param name="preVendaIds">Ids das pré-vendas a serem canceladas</param>
        /// <exception cref="Exception"></exception>
        public static void ChecarSePodeCancelarPreVendasNoSistemaGestor(IList<double> preVendaIds)
        {
            // Unlike the other calls, the failure is read from the result and rethrown, so a
            // refusal from the back office reaches the caller as an exception.
            var (sucesso, ex) = DataSyncHelper.Send(send => send.ChecarSePodeCancelarPreVendas(preVendaIds), 5000, () => $"Falha ao checar se pode cancelar pré-vendas no Sistema Gestor");
            if (!sucesso)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Formata o id de pré-venda informado para série ou numérico, aonde ao id serão adicionados zeros a esquerda.
        /// </summary>
        /// <param name="id">Id da pré-venda (double)</param>
        /// <returns>Série ou número da pré-venda (string)</returns>
        public static string FormatPreVendaId(double? id)
        {
            // A null id gives null rather than an empty or zero-padded string.
            if (id == null)
            {
                return null;
            }

            // Convert.ToInt32 rounds any fraction to the nearest integer (ties to even) and throws
            // OverflowException above Int32.MaxValue; for example, 42.0 becomes 42.
            var idInt = Convert.ToInt32(id);
            // The result is padded to ten digits, so 42 becomes "0000000042"; an id that already
            // has more than ten digits keeps its full length.
            var result = StringUtils.PadLeftZero(idInt, 10);
            return result;
        }

        /// <summary>
        /// Formata o id de pré-venda informado para série ou numérico, aonde ao id serão adicionados zeros a esquerda.
        /// </summary>
        /// <param name="preVenda">Pré-venda</param>
        /// <returns>Série ou número da pré-venda (string)</returns>
        public static string FormatPreVendaId(AtendimentoTempVO preVenda)
        {
            return FormatPreVendaId(preVenda?.Id);
        }
    }
}
