/*
 * Exposes company-level service settings, each read by key through
 * PreferenciaEmpresaBusiness.GetParametroConfig: automatic e-mail sending, the SMS COM port, the
 * Ralbeto timeout, API choice, login, password and notification phone, and database backup
 * compression. Every setting has two static overloads. One opens an entity manager for
 * PelnoDexEntity, delegates to the other and disposes the manager on return. The other uses a
 * manager the caller supplies, so several reads can share one. The raw string is returned as is or
 * converted to a bool, an int or an enum value.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Preferencias.Empresa;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.Servico.Ralbeto;

namespace PelnoDex.Business.Preferencias.Sistema.Servico
{
    public class PreferenciaEmpresaServicoBusiness
    {
        /// <summary>
        /// Each call to an overload without a manager creates and disposes a new entity manager, so
        /// callers reading several settings in a row can pass one manager to the em overloads
        /// instead.
        /// </summary>
        public static bool IsEnvioAutomaticoEmail(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return PreferenciaEmpresaServicoBusiness.IsEnvioAutomaticoEmail(em, empresa);
            }
        }

        public static bool IsEnvioAutomaticoEmail(IEntityManager em, EmpresaVO empresa)
        {
            // The constant is the parameter key handed to GetParametroConfig, so it must match the
            // Key under which the setting is stored.
            const String EnvioAutomaticoEmail = "EnvioAutomaticoEmail";

            // Every GetParametroConfig call in this class passes false as the final argument.
            String parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, EnvioAutomaticoEmail, false);

            return parametro.ToBoolean();
        }

        public static string GetPortaCOMSMS(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return PreferenciaEmpresaServicoBusiness.GetPortaCOMSMS(em, empresa);
            }
        }

        public static string GetPortaCOMSMS(IEntityManager em, EmpresaVO empresa)
        {
            const String PortaCOMSMS = "PortaCOMSMS";

            // Returned without conversion, so the caller receives the stored text of the port
            // setting.
            String parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, PortaCOMSMS, false);

            return parametro;
        }

        public static int GetTimeOutRalbeto(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return PreferenciaEmpresaServicoBusiness.GetTimeOutRalbeto(em, empresa);
            }
        }

        public static int GetTimeOutRalbeto(IEntityManager em, EmpresaVO empresa)
        {
            const String TimeOutRalbeto = "TimeOutRalbeto";

            String parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, TimeOutRalbeto, false);

            // The stored text becomes an int with no unit conversion, so how the timeout is
            // interpreted is left to the caller.
            return parametro.ToInteger();
        }

        public static RalbetoApiEnum GetServicoApiRALBETO(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return PreferenciaEmpresaServicoBusiness.GetServicoApiRALBETO(em, empresa);
            }
        }

        public static RalbetoApiEnum GetServicoApiRALBETO(IEntityManager em, EmpresaVO empresa)
        {
            const String ServicoApiRALBETO = "ServicoApiRALBETO";

            String parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, ServicoApiRALBETO, false);

            // The stored integer is mapped onto a RalbetoApiEnum member.
            return parametro.ToInteger().GetEnumByValue<RalbetoApiEnum>();
        }

        public static string GetLoginRALBETO(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return PreferenciaEmpresaServicoBusiness.GetLoginRALBETO(em, empresa);
            }
        }

        public static string GetLoginRALBETO(IEntityManager em, EmpresaVO empresa)
        {
            const String LoginRALBETO = "LoginRALBETO";

            // The login and the password below are returned as the stored strings, with no
            // transformation in this class.
            String parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, LoginRALBETO, false);

            return parametro;
        }

        public static string GetSenhaRALBETO(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return PreferenciaEmpresaServicoBusiness.GetSenhaRALBETO(em, empresa);
            }
        }

        public static string GetSenhaRALBETO(IEntityManager em, EmpresaVO empresa)
        {
            const String SenhaRALBETO = "SenhaRALBETO";

            String parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, SenhaRALBETO, false);

            return parametro;
        }

        public static string GetFonePadraoRalbetoNotificacao(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return PreferenciaEmpresaServicoBusiness.GetFonePadraoRalbetoNotificacao(em, empresa);
            }
        }

        public static string GetFonePadraoRalbetoNotificacao(IEntityManager em, EmpresaVO empresa)
        {
            const String FonePadraoRalbetoNotificacao = "FonePadraoRalbetoNotificacao";

            // The notification phone is likewise returned exactly as stored.
            String parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, FonePadraoRalbetoNotificacao, false);

            return parametro;
        }

        public static Domain.Enums.Sistema.DbBackupCompressionEnum GetDbBackupCompression(EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return PreferenciaEmpresaServicoBusiness.GetDbBackupCompression(em, empresa);
            }
        }

        public static Domain.Enums.Sistema.DbBackupCompressionEnum GetDbBackupCompression(IEntityManager em, EmpresaVO empresa)
        {
            const String DbBackupCompression = "DbBackupCompression";

            String parametro = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, DbBackupCompression, false);

            // As with the Ralbeto API setting, the stored integer is matched to a
            // DbBackupCompressionEnum member through GetEnumByValue.
            return parametro.ToInteger().GetEnumByValue<Domain.Enums.Sistema.DbBackupCompressionEnum>();
        }
    }
}
