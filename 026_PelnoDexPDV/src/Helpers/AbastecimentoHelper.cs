/*
 * Bridges the fuel-pump screens to two data sources, chosen per call by
 * AppConfig.Abastecimento.IsAbastecimentoLocal. In local mode, readings, temp records and locks
 * are read and written through AbastecimentoBusiness. Otherwise the same requests go to the
 * Sistema Gestor through DataSyncHelper, and the results are read back from AbastecimentoBusiness
 * where needed. Nozzle lists are read locally first and fetched from the Sistema Gestor only when
 * the local list is empty and fetching is allowed.
 */
using Veltatec.Win.UI.Helpers;
using PelnoDex.PDV.Business.Operacoes.Abastecimento;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Entities.Cadastro.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using PelnoDex.PDV.Model.Models.Operacoes.Abastecimento;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.PDV.Helpers
{
    public static class AbastecimentoHelper
    {
        /// <summary>
        /// Fetches nozzles from the Sistema Gestor, then returns the local nozzle collection. If
        /// the receive fails, it returns an empty array instead of throwing, so a caller such as
        /// GetBicos decides what an empty result means.
        /// </summary>
        public static IList<AbastecimentoBicoVO> ReceiveAndGetAbastecimentoBicoCollection()
        {
            var success = DataSyncHelper.ReceiveWithoutThrowException(receive => receive.ReceberAbastecimentoBicos(), 5000, () => "Falha ao obter bicos no Sistema Gestor");
            if (!success)
                return new AbastecimentoBicoVO[0];

            return AbastecimentoBusiness.GetAbastecimentoBicoCollection();
        }

        /// <summary>
        /// Local mode counts open readings, selecting only their Id column. Remote mode asks the
        /// Sistema Gestor and passes false as the last argument to the non-throwing receive.
        /// </summary>
        public static bool ContemAbastecimentoPendente()
        {
            if (AppConfig.Abastecimento.IsAbastecimentoLocal)
            {
                var vAbastecimento = new AbastecimentoLeituraVW();
                var abastecimentoPendenteCollection = AbastecimentoBusiness.GetAbastecimentoLeituraAbertoCollection(ExpressionList.New(() => vAbastecimento.Id));
                return abastecimentoPendenteCollection.Count > 0;
            }

            return DataSyncHelper.ReceiveWithoutThrowException(receive => receive.ChecarSeContemAbastecimentoPendente(), 100000, () => "Falha ao obter abastecimentos no Sistema Gestor", false);
        }

        public static IList<AbastecimentoDto> ReceiveAndGetAbastecimentosModel()
        {
            // Returns an empty list when fueling is not automated, so neither data source is
            // consulted.
            if (!AppConfig.Abastecimento.IsAbastecimentoAutomatizado)
                return new AbastecimentoDto[0];

            //Nao trazer abastecimentos que estiverem presente em vendas ainda em aberto na própria ECF.
            //Pois a baixa dos abastecimentos só deve ocorrer após a venda da ECF ser processada/fechada.
            var vendaAbertaOuNaoEnviadaIds = VendaBusiness.GetVendasAbertasOuNaoEnviadasIds();

            if (AppConfig.Abastecimento.IsAbastecimentoLocal)
            {
                // Temp records are deleted only when no sale is open or unsent, so records that
                // belong to a pending sale are kept.
                if (vendaAbertaOuNaoEnviadaIds.Count == 0)
                {
                    AbastecimentoBusiness.DeleteAllAbastecimentoTemp();
                }

                // Passing null instead of an expression list reads the open readings, which are
                // then copied field by field into DTOs in the same order.
                var vAbastecimentos = AbastecimentoBusiness.GetAbastecimentoLeituraAbertoCollection(null);
                var abastecimentos = new AbastecimentoDto[vAbastecimentos.Count];
                for (var i = 0; i < vAbastecimentos.Count; i++)
                {
                    var vAbastecimento = vAbastecimentos[i];
                    abastecimentos[i] = new AbastecimentoDto
                    {
                        Id = vAbastecimento.Id,
                        BicoId = vAbastecimento.BicoId,
                        Bico = vAbastecimento.Bico,
                        BicoAlternativo = vAbastecimento.BicoAlternativo,
                        BicoDescricao = vAbastecimento.BicoDescricao,
                        ProdutoId = vAbastecimento.ProdutoId,
                        ProdutoDescricao = vAbastecimento.ProdutoDescricao,
                        VendedorId = vAbastecimento.VendedorId,
                        VendedorDescricao = vAbastecimento.VendedorDescricao,
                        DataHora = vAbastecimento.DataHora,
                        PrecoUnitario = vAbastecimento.PrecoUnitario,
                        VolumeTotal = vAbastecimento.VolumeTotal,
                        PrecoTotal = vAbastecimento.PrecoTotal,
                        Encerrante = vAbastecimento.Encerrante,
                        IsBloqueado = vAbastecimento.IsBloqueado,
                    };
                }

                return abastecimentos;
            }
            else
            {
                // This branch uses Receive, not the WithoutThrowException variant used for
                // nozzles.
                var abastecimentos = DataSyncHelper.Receive(receive => receive.ReceberAbastecimentosDto(), 100000, () => "Falha ao obter abastecimentos no Sistema Gestor");
                if (vendaAbertaOuNaoEnviadaIds.Count != 0)
                {
                    var abastecimentoIds = VendaBusiness.GetAbastecimentoIdsByVendas(vendaAbertaOuNaoEnviadaIds);
                    if (abastecimentoIds.Count > 0)
                    {
                        foreach (var id in abastecimentoIds)
                        {
                            // Drops each fueling that is already referenced by an open or unsent
                            // sale, rebuilding the array once per id. Example: received ids 1, 2
                            // and 3 with sale-linked ids [2] leave 1 and 3.
                            abastecimentos = abastecimentos.Where(a => a.Id != id).ToArray();
                        }
                    }
                }

                return abastecimentos;
            }
        }

        /// <summary>
        /// Local mode creates the temp records directly from the ids. Remote mode runs the receive
        /// first and then returns the local temp collection for the same ids, not the receive
        /// call's return value.
        /// </summary>
        public static IList<AbastecimentoTempVO> ReceiveAndGetAbastecimentoTempCollection(double[] abastecimentoIds)
        {
            if (AppConfig.Abastecimento.IsAbastecimentoLocal)
            {
                return AbastecimentoBusiness.IncluirAbastecimentoTemps(abastecimentoIds);
            }
            else
            {
                DataSyncHelper.Receive(receive => receive.ReceberAbastecimentos(abastecimentoIds), 100000, () => "Falha ao obter abastecimentos no Sistema Gestor");
                return AbastecimentoBusiness.GetAbastecimentoTempCollection(abastecimentoIds);
            }
        }

        /// <summary>
        /// Local mode sets the lock flag on the temp record by Id. Remote mode sends the whole DTO,
        /// so its IsBloqueado value must already hold the desired state.
        /// </summary>
        public static void BloquearDesbloquearAbastecimento(AbastecimentoDto abastecimentoDto)
        {
            if (AppConfig.Abastecimento.IsAbastecimentoLocal)
            {
                AbastecimentoBusiness.BloquearDesbloquearAbastecimentoTemp(abastecimentoDto.Id, abastecimentoDto.IsBloqueado);
            }
            else
            {
                DataSyncHelper.Send(send => send.BloquearDesbloquearAbastecimento(abastecimentoDto), 15000, () => "Falha ao bloquear/desbloquear abastecimento no Sistema Gestor");
            }
        }

        /// <summary>
        /// Tries the local list first. When it is empty and podeReceber is true, it fetches from
        /// the Sistema Gestor. If the list is still empty, it throws, so callers never get an empty
        /// list back.
        /// </summary>
        public static IList<AbastecimentoBicoVO> GetBicos(bool podeReceber)
        {
            var bicoCollection = AbastecimentoBusiness.GetAbastecimentoBicoCollection();
            if (bicoCollection.Count == 0 && podeReceber)
            {
                bicoCollection = ReceiveAndGetAbastecimentoBicoCollection();
            }
            if (bicoCollection.Count == 0)
            {
                throw new InvalidOperationException("Não contém cadastro de bicos no Sistema Gestor.");
            }
            return bicoCollection;
        }

        public static IList<AbastecimentoBicoVO> GetBicosTask(IWin32Window owner)
        {
            // Runs GetBicos with fetching enabled inside BackgroundWorkerHelper, showing a
            // progress message over the owner window. Exceptions are handled however RunTask
            // handles them.
            return BackgroundWorkerHelper.RunTask(owner, "Obtendo bico(s)", () => GetBicos(true), 0.01);
        }

        public static void EnviarAfericao(AbastecimentoTempVO abastecimentoDto)
        {
            // Sends the calibration record through the non-throwing send with false as the last
            // argument.
            DataSyncHelper.SendWithoutThrowException(send => send.EnviarAfericao(abastecimentoDto), 15000, () => "Falha ao enviar aferição no Sistema Gestor", false);
        }
    }
}
