/*
 * Controls the service-order state of an AtendimentoVO and reads a company's custom service-order
 * field configuration. LiberarOrdemServico and ConcluirOrdemServico share one guard,
 * VerificarAlteracaoOrdemServicoEstado. Each then checks the current OrdemServicoEstado and hands
 * the target state to AlterarEstadoOrdemServico, which saves that single property and then writes
 * a log entry. The allowed path is Aberto to Liberado to Concluido, one step per call.
 * HasPermission gates the feature on the company's module list and its service-order preference,
 * and GetOrdemServicoCampo loads the per-company field settings.
 */
using System;
using System.Linq;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.OrdemServico;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using Veltatec.Util;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Business.Preferencias.Empresa.OrdemServico;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static class OrdemServicoBusiness
    {
        /// <summary>
        /// Returns true only when isServico is true, the company's module list holds the string
        /// "OrdemServico" and the company preference activates service orders. Passing isServico as
        /// false always yields false without any lookup.
        /// </summary>
        public static bool HasPermission(EmpresaVO empresa, bool isServico = true)
        {
            if (isServico)
            {
                // The module list is found by indexing with the company's PrimaryKey, and the
                // preference check after it is skipped when the module is absent.
                if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("OrdemServico"))
                {
                    if (PreferenciaEmpresaOrdemServicoBusiness.GetAtivarOrdemServico(empresa))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Shared precondition for both state transitions: throws when the atendimento is null, is
        /// not of type OrdemServico, or is no longer in the Aberto state. Callers run it first so
        /// their later read of OrdemServicoEstado never touches a null reference.
        /// </summary>
        private static void VerificarAlteracaoOrdemServicoEstado(AtendimentoVO atendimento)
        {
            if (atendimento == null)
            {
                throw new Exception("É necessário selecionar um atendimento.");
            }

            if (atendimento.Tipo != AtendimentoTipoEnum.OrdemServico)
            {
                throw new Exception("O atendimento selecionado não é uma ordem de serviço.");
            }

            // This checks the atendimento's own Estado, which is separate from OrdemServicoEstado,
            // so a closed atendimento blocks every service-order transition.
            if (atendimento.Estado != AtendimentoEstadoEnum.Aberto)
            {
                throw new Exception("Não é possível alterar o estado da ordem de serviço de um atendimento que não está aberto.");
            }
        }

        /// <summary>
        /// Moves a service order from Aberto to Liberado. Any other current state, for example
        /// Liberado or Concluido, throws and nothing is saved.
        /// </summary>
        public static void LiberarOrdemServico(AtendimentoVO atendimento, UsuarioVO usuario)
        {
            VerificarAlteracaoOrdemServicoEstado(atendimento);

            if (atendimento.OrdemServicoEstado != OrdemServicoEstadoEnum.Aberto)
            {
                throw new Exception("Só é possível liberar uma ordem de serviço aberta.");
            }

            AlterarEstadoOrdemServico(atendimento, usuario, OrdemServicoEstadoEnum.Liberado);
        }

        /// <summary>
        /// Moves a service order from Liberado to Concluido, so an order must be released before it
        /// can be concluded. Calling this on an Aberto order throws.
        /// </summary>
        public static void ConcluirOrdemServico(AtendimentoVO atendimento, UsuarioVO usuario)
        {
            VerificarAlteracaoOrdemServicoEstado(atendimento);

            if (atendimento.OrdemServicoEstado != OrdemServicoEstadoEnum.Liberado)
            {
                throw new Exception("Só é possível concluir uma ordem de serviço liberada.");
            }

            AlterarEstadoOrdemServico(atendimento, usuario, OrdemServicoEstadoEnum.Concluido);
        }

        /// <summary>
        /// The new state is assigned on the passed object first because the save that follows reads
        /// it from there, and the log copies it afterwards.
        /// </summary>
        private static void AlterarEstadoOrdemServico(AtendimentoVO atendimento, UsuarioVO usuario, OrdemServicoEstadoEnum ordemServicoEstado)
        {
            atendimento.OrdemServicoEstado = ordemServicoEstado;
            // Persists only the OrdemServicoEstado property selected by the expression, not the
            // whole atendimento.
            EntityUtils.SaveSingleOperation(atendimento, () => atendimento.OrdemServicoEstado);

            AlterarEstadoOrdemServicoLog(atendimento, usuario);
        }

        /// <summary>
        /// Records who changed the state, to which value and when. Any exception while building or
        /// saving the entry is caught and discarded, so the state saved just before stands even
        /// when no log entry is written.
        /// </summary>
        private static void AlterarEstadoOrdemServicoLog(AtendimentoVO atendimento, UsuarioVO usuario)
        {
            try
            {
                var ordemServicoAlteracaoEstadoLog = new OrdemServicoAlteracaoEstadoLogVO();
                ordemServicoAlteracaoEstadoLog.Atendimento = atendimento;
                ordemServicoAlteracaoEstadoLog.Estado = atendimento.OrdemServicoEstado;
                ordemServicoAlteracaoEstadoLog.Usuario = usuario;
                // DateTime.Now gives the machine's local time, not UTC.
                ordemServicoAlteracaoEstadoLog.DataAlteracao = DateTime.Now;
                EntityUtils.SaveSingleOperation(ordemServicoAlteracaoEstadoLog);
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Loads the OrdemServicoCampo that belongs to the given company and selects 75 properties.
        /// For each of the 15 numbered fields these are its active flag, description, type,
        /// required flag and search flag.
        /// </summary>
        public static OrdemServicoCampoVO GetOrdemServicoCampo(EmpresaVO empresa)
        {
            // This empty instance only serves as the target that the property and filter
            // expressions point at. The value returned is whatever EntityUtils.GetEntityByCriteria
            // yields.
            var ordemServicoCampo = new OrdemServicoCampoVO();

            return EntityUtils.GetEntityByCriteria(ordemServicoCampo,

                ExpressionList.New(
                () => ordemServicoCampo.AtivoCampo1,
                () => ordemServicoCampo.AtivoCampo2,
                () => ordemServicoCampo.AtivoCampo3,
                () => ordemServicoCampo.AtivoCampo4,
                () => ordemServicoCampo.AtivoCampo5,
                () => ordemServicoCampo.AtivoCampo6,
                () => ordemServicoCampo.AtivoCampo7,
                () => ordemServicoCampo.AtivoCampo8,
                () => ordemServicoCampo.AtivoCampo9,
                () => ordemServicoCampo.AtivoCampo10,
                () => ordemServicoCampo.AtivoCampo11,
                () => ordemServicoCampo.AtivoCampo12,
                () => ordemServicoCampo.AtivoCampo13,
                () => ordemServicoCampo.AtivoCampo14,
                () => ordemServicoCampo.AtivoCampo15,
                () => ordemServicoCampo.DescricaoCampo1,
                () => ordemServicoCampo.DescricaoCampo2,
                () => ordemServicoCampo.DescricaoCampo3,
                () => ordemServicoCampo.DescricaoCampo4,
                () => ordemServicoCampo.DescricaoCampo5,
                () => ordemServicoCampo.DescricaoCampo6,
                () => ordemServicoCampo.DescricaoCampo7,
                () => ordemServicoCampo.DescricaoCampo8,
                () => ordemServicoCampo.DescricaoCampo9,
                () => ordemServicoCampo.DescricaoCampo10,
                () => ordemServicoCampo.DescricaoCampo11,
                () => ordemServicoCampo.DescricaoCampo12,
                () => ordemServicoCampo.DescricaoCampo13,
                () => ordemServicoCampo.DescricaoCampo14,
                () => ordemServicoCampo.DescricaoCampo15,
                () => ordemServicoCampo.TipoCampo1,
                () => ordemServicoCampo.TipoCampo2,
                () => ordemServicoCampo.TipoCampo3,
                () => ordemServicoCampo.TipoCampo4,
                () => ordemServicoCampo.TipoCampo5,
                () => ordemServicoCampo.TipoCampo6,
                () => ordemServicoCampo.TipoCampo7,
                () => ordemServicoCampo.TipoCampo8,
                () => ordemServicoCampo.TipoCampo9,
                () => ordemServicoCampo.TipoCampo10,
                () => ordemServicoCampo.TipoCampo11,
                () => ordemServicoCampo.TipoCampo12,
                () => ordemServicoCampo.TipoCampo13,
                () => ordemServicoCampo.TipoCampo14,
                () => ordemServicoCampo.TipoCampo15,
                () => ordemServicoCampo.IsObrigatorioCampo1,
                () => ordemServicoCampo.IsObrigatorioCampo2,
                () => ordemServicoCampo.IsObrigatorioCampo3,
                () => ordemServicoCampo.IsObrigatorioCampo4,
                () => ordemServicoCampo.IsObrigatorioCampo5,
                () => ordemServicoCampo.IsObrigatorioCampo6,
                () => ordemServicoCampo.IsObrigatorioCampo7,
                () => ordemServicoCampo.IsObrigatorioCampo8,
                () => ordemServicoCampo.IsObrigatorioCampo9,
                () => ordemServicoCampo.IsObrigatorioCampo10,
                () => ordemServicoCampo.IsObrigatorioCampo11,
                () => ordemServicoCampo.IsObrigatorioCampo12,
                () => ordemServicoCampo.IsObrigatorioCampo13,
                () => ordemServicoCampo.IsObrigatorioCampo14,
                () => ordemServicoCampo.IsObrigatorioCampo15,
                () => ordemServicoCampo.IsSearchCampo1,
                () => ordemServicoCampo.IsSearchCampo2,
                () => ordemServicoCampo.IsSearchCampo3,
                () => ordemServicoCampo.IsSearchCampo4,
                () => ordemServicoCampo.IsSearchCampo5,
                () => ordemServicoCampo.IsSearchCampo6,
                () => ordemServicoCampo.IsSearchCampo7,
                () => ordemServicoCampo.IsSearchCampo8,
                () => ordemServicoCampo.IsSearchCampo9,
                () => ordemServicoCampo.IsSearchCampo10,
                () => ordemServicoCampo.IsSearchCampo11,
                () => ordemServicoCampo.IsSearchCampo12,
                () => ordemServicoCampo.IsSearchCampo13,
                () => ordemServicoCampo.IsSearchCampo14,
                () => ordemServicoCampo.IsSearchCampo15),

                DetachedCriteria.New(
                    () => ordemServicoCampo.Empresa.Id == empresa.Id));
        }
    }
}
