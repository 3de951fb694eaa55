/*
 * Checks licensing and module access against the management system and the locally stored release
 * record, and provides small system queries. ChecarLiberacao first asks the management system and
 * falls back to the local record when that check does not release the system. The module checks
 * throw InvalidOperationException with the stored message when access is refused. The per-module
 * wrappers record success in AppConfig flags so the check runs at most once.
 */
using System;

#region Helpers

using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Business.Operacoes.Sistema;
using PelnoDex.PDV.Shared.Helpers;
using PelnoDex.PDV.Domain.Enums;
using System.Reflection;

#endregion

namespace PelnoDex.PDV.Helpers
{
    public static class SistemaHelper
    {
        public static bool GetIsFrmFundoVisible()
        {
            try
            {
                // True only when the main form exists and reports IsFrmFundoVisible as false; a
                // null main form or any exception gives false.
                return Global.FrmMain?.IsFrmFundoVisible is false;
            }
            catch
            {
                return false;
            }
        }
        
        public static (bool IsLiberado, bool IsBloqueado, string Mensagem) ChecarLiberacaoSistemaGestor()
        {
            // Any non-empty message from the remote check is logged, in both branches, and the
            // tuple is returned unchanged.
            var receiveData = new ReceiveData(100000);
            (bool IsLiberado, bool IsBloqueado, string Mensagem) checaLiberacao = receiveData.ChecarLiberacaoSistema();
            if (!checaLiberacao.IsLiberado)
            {
                if (!string.IsNullOrEmpty(checaLiberacao.Mensagem))
                {
                    LogHelper.GravarLogTask(MethodBase.GetCurrentMethod(), checaLiberacao.Mensagem, SistemaLogTipoEnum.FalhaDesconhecida);
                }
                return checaLiberacao;
            }
            else
            {
                if (!string.IsNullOrEmpty(checaLiberacao.Mensagem))
                {
                    LogHelper.GravarLogTask(MethodBase.GetCurrentMethod(), checaLiberacao.Mensagem, SistemaLogTipoEnum.FalhaDesconhecida);
                }

                return checaLiberacao;
            }
        }

        public static (bool IsLiberado, bool IsBloqueado, string Mensagem, string Detalhamento) ChecarLiberacao()
        {
            // When the management system does not release, the result uses the local record's
            // block flag and message, and the remote message becomes Detalhamento; when it does
            // release, Detalhamento is null.
            var (isLiberado, isBloqueado, mensagem) = ChecarLiberacaoSistemaGestor();
            if (isLiberado is false)
            {
                var sistemaLiberacao = LibercaoSistemaBusiness.GetSistemaLiberacao();
                return (false, sistemaLiberacao.IsBloqueado, sistemaLiberacao.Mensagem, mensagem);
            }
            return (true, isBloqueado, mensagem, null);
        }

        public static void ChecarModulo(string modulo)
        {
            // A block in the local record stops the check before the contract is examined.
            var sistemaLiberacao = LibercaoSistemaBusiness.GetSistemaLiberacao();
            if (sistemaLiberacao.IsBloqueado)
            {
                throw new InvalidOperationException(sistemaLiberacao.Mensagem);
            }
            
            (bool IsLiberado, string Mensagem) contratoLiberado = ContratoHelper.IsModuloLiberado(AppConfig.Empresa.Cnpj, sistemaLiberacao.Contrato, modulo);
            // The module name is checked against the contract in the local record for the company
            // CNPJ from configuration.
            if (contratoLiberado.IsLiberado is false)
            {
                throw new InvalidOperationException(contratoLiberado.Mensagem);
            }
        }

        public static void ChecarModeloTef()
        {
            // If ChecarModulo throws, the flag below is not set, so the next call checks again.
            if (AppConfig.Tef.IsModuloChecado is false)
            {
                ChecarModulo("TEF");
                AppConfig.Tef.IsModuloChecado = true;
            }
        }

        public static void ChecarModeloZeDelivery()
        {
            if (AppConfig.ZeDelivery.IsModuloChecado is false)
            {
                ChecarModulo("ZeDelivery");
                AppConfig.ZeDelivery.IsModuloChecado = true;
            }
        }

        public static void ChecarModeloVipCommerce()
        {
            if (AppConfig.VipCommerce.IsModuloChecado is false)
            {
                // Sets the flag without calling ChecarModulo.
                AppConfig.VipCommerce.IsModuloChecado = true;
            }
        }

        public static DateTime GetUltimaData()
        {
            DateTime? ultimaData = null;
            try
            {
                ultimaData = SistemaBusiness.GetUltimaData();
            }
            catch { }

            // Any failure of the lookup or a null result falls back to the current moment; .Date
            // drops the time of day either way.
            return (ultimaData ?? DateTime.Now).Date;
        }
    }
}
