using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Veltatec.Serialization.Serializers;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model.Models.Cadastros.Empresa;

namespace PelnoDex.PDV.Forms.Config
{
    /// <summary>
    /// The PDV configurations the back office keeps, read from the address typed on the settings
    /// screen (not yet saved).
    /// </summary>
    internal static class SistemaGlobalService
    {
        public static IList<PdvParametro> PdvParametros(int empresaId, int? configGestorId, string ip, string porta, string diretorioVirtual)
        {
            var receive = new ReceiveData(empresaId, ip, porta, diretorioVirtual);
            receive.SyncDataError += (sender, e) => throw e.Error;
            return receive.ReceberPdvParametros(configGestorId);
        }
    }

    /// <summary>
    /// A back-office configuration as this terminal's settings.
    /// </summary>
    internal static class TransactionSistemaGlobalService
    {
        public static SistemaGlobalOperPreferencesVO GetConfigOperPreferencesVOByPdvParametro(PdvParametro pdvParametro)
        {
            if (string.IsNullOrEmpty(pdvParametro?.ParametrosJson))
                return null;

            var preferencias = pdvParametro.ParametrosJson.ToObject<SistemaGlobalOperPreferencesVO>();
            preferencias.SistemaConfigGestorId = Convert.ToInt32(pdvParametro.Id);
            preferencias.SistemaConfigGestorDescricao = pdvParametro.Descricao;
            preferencias.SistemaConfigGestorIp = pdvParametro.Ip;
            return preferencias;
        }
    }

    /// <summary>
    /// Saves this terminal's settings as a configuration of the back office.
    /// </summary>
    internal static class PdvClientUtil
    {
        public static (int? value, Exception ex) SaveConfigPreferenciasSistemaGlobal(int? configId, SistemaGlobalOperPreferencesVO preferencias)
        {
            return DataSyncHelper.SalvarConfigNoSistemaGestor(Form.ActiveForm, configId, preferencias);
        }
    }
}
