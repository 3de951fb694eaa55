/*
 * Holds three lazily loaded, process-wide caches of preference records: global, single and company
 * parameters. Each getter returns its cached value once loaded and otherwise opens an entity
 * manager to query it. The save extensions write a record in a transaction and then reload the
 * matching cache through the same manager, so later reads see what was saved.
 * ConfigurarVisibilidadeDasTabs turns the current operation mode, the sale state and the
 * per-feature switches into the tab-visibility flags on AppConfig.Main.
 * ConfigureTefCliSiTefPreferences copies TEF settings into the CliSiTef ini preferences.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using OpenAC.Net.TEF;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Sistema;
using System;
using System.Linq;

// ReSharper disable once CheckNamespace
namespace PelnoDex.PDV.Helpers
{
    public static class PreferencesHelper
    {
        /// <summary>
        /// A null value means not loaded yet. Because a missing row also leaves it null, the query
        /// is run again on the next call.
        /// </summary>
        private static SistemaGlobalOperPreferencesVO globlaPreferences;
        private static SistemaSingleOperPreferencesVO singlePreferences;
        private static SistemaEmpresaParametroVO empresaPreferences;

        public static void ConfigurarVisibilidadeDasTabs()
        {
            // The gourmet order, express gourmet service and price-consult modes override the
            // sale-state rules. All sales tabs are hidden, the admin menu is forced on, and the
            // gourmet tab stays visible except under ConsultaPreco.
            if (Global.ModoOperacaoTipo.HasValue && Global.ModoOperacaoTipo.In(SistemaModoOperacaoTipoEnum.GourmetPedido, SistemaModoOperacaoTipoEnum.GourmetAtendimentoExpress, SistemaModoOperacaoTipoEnum.ConsultaPreco))
            {
                AppConfig.Main.IsMostrarTabAbastecimento = false;
                AppConfig.Main.IsMostrarTabRecebimento = false;
                AppConfig.Main.IsMostrarTabPreVenda = false;
                AppConfig.Main.IsMostrarTabPagamento = false;
                AppConfig.Main.IsMostrarTabAtendimentoGourmet = Global.ModoOperacaoTipo != SistemaModoOperacaoTipoEnum.ConsultaPreco;
                AppConfig.Main.IsMostrarTabZeDelivery = false;
                AppConfig.Main.IsMostrarTabVipCommerce = false;
                AppConfig.Main.IsMostrarTabMenuAdm = true;
            }
            else
            {
                var estadoVenda = Global.EstadoVenda;

                var isEstadoLivre = estadoVenda.IsEstadoLivre();
                var isEstadoLivreOuVenda = estadoVenda.IsEstadoLivreOuVenda();
                var isEstadoVendaOuPagamento = estadoVenda.IsEstadoVendaOuPagamento();
                var isEstadoLivreOuVendaOuPagamento = estadoVenda.IsEstadoLivreOuVendaOuPagamento();
                var isEstadoNaoInicializada = estadoVenda.IsEstadoNaoInicializada();

                // Verificando antes os modos de operação
                if (AppConfig.Ambiente.IsModoIntervencao || AppConfig.Ambiente.IsModoInoperante)
                {
                    AppConfig.Main.IsMostrarTabAbastecimento = false;
                    AppConfig.Main.IsMostrarTabRecebimento = false;
                    AppConfig.Main.IsMostrarTabPreVenda = false;
                    AppConfig.Main.IsMostrarTabPagamento = false;
                    AppConfig.Main.IsMostrarTabAtendimentoGourmet = false;
                    AppConfig.Main.IsMostrarTabZeDelivery = false;
                    AppConfig.Main.IsMostrarTabVipCommerce = false;
                }
                else
                {
                    // Most tabs need their feature switch, a matching sale state and an opening in
                    // the environment. For example, Abastecimento enabled while a sale is in
                    // progress but with no opening leaves that tab hidden. The payment tab depends
                    // only on the state, and the gourmet tab does not need an opening.
                    var containsAbertura = AppConfig.Ambiente.ContemAbertura;
                    AppConfig.Main.IsMostrarTabAbastecimento = AppConfig.Abastecimento.IsHabilita && isEstadoLivreOuVenda & containsAbertura;
                    AppConfig.Main.IsMostrarTabRecebimento = AppConfig.Recebimento.IsHabilita && isEstadoLivre & containsAbertura;
                    AppConfig.Main.IsMostrarTabPreVenda = AppConfig.PreVenda.IsHabilita && isEstadoLivre & containsAbertura;
                    AppConfig.Main.IsMostrarTabPagamento = isEstadoVendaOuPagamento;
                    AppConfig.Main.IsMostrarTabAtendimentoGourmet = AppConfig.Restaurante.IsHabilita && isEstadoLivre;
                    AppConfig.Main.IsMostrarTabZeDelivery = AppConfig.ZeDelivery.IsHabilita && isEstadoLivre & containsAbertura;
                    AppConfig.Main.IsMostrarTabVipCommerce = AppConfig.VipCommerce.IsHabilita && isEstadoLivre & containsAbertura;
                }

                // Shown in the free, sale or payment states, or before the sale state is
                // initialized.
                AppConfig.Main.IsMostrarTabMenuAdm = isEstadoLivreOuVendaOuPagamento | isEstadoNaoInicializada;
            }
        }

        /// <summary>
        /// Warms the global cache and discards the result.
        /// </summary>
        public static void LoadGlobalPreferences()
        {
            GetGlobalPreferences();
        }

        /// <summary>
        /// Forces a fresh query even when a value is cached. It is called after a commit so the
        /// cache matches the database.
        /// </summary>
        private static void ReloadGlobalPreferences(IEntityManager em)
        {
            GetGlobalPreferences(em, true);
        }

        private static SistemaGlobalOperPreferencesVO GetGlobalPreferences(IEntityManager em, bool reload = false)
        {
            // Loads when nothing is cached or a reload is asked for.
            if (globlaPreferences is null | reload)
            {
                // The new instance serves as the query argument and is then replaced by the first
                // row returned. It ends up null if there are no rows.
                globlaPreferences = new SistemaGlobalOperPreferencesVO();

                globlaPreferences = em.Query(globlaPreferences, 0, 1).ToArray<SistemaGlobalOperPreferencesVO>()
                    .FirstOrDefault();
            }

            return globlaPreferences;
        }

        public static SistemaGlobalOperPreferencesVO GetGlobalPreferences()
        {
            // A cached value is returned without opening a manager. The manager is created only
            // for the first load.
            if (globlaPreferences != null)
                return globlaPreferences;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                return GetGlobalPreferences(em);
            }
        }

        /// <summary>
        /// Any failure, including in the post-commit reload, rolls back and rethrows, leaving the
        /// cache as it was before the reload.
        /// </summary>
        public static void SavePreferences(this SistemaGlobalOperPreferencesVO preferences)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();
                    em.Save(preferences);
                    em.CommitTransaction();
                    ReloadGlobalPreferences(em);
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        public static void SaveConfigGestorId(this SistemaGlobalOperPreferencesVO preferences, int? configGestorId)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();
                    // Set on the caller's object before saving, so the object keeps the new id
                    // even if the save rolls back.
                    preferences.SistemaConfigGestorId = configGestorId;
                    // Saves only the SistemaConfigGestorId column, not the whole record.
                    em.Save(preferences, () => preferences.SistemaConfigGestorId);
                    em.CommitTransaction();
                    ReloadGlobalPreferences(em);
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        public static SistemaSingleOperPreferencesVO GetSinglePreferences()
        {
            if (singlePreferences != null)
                return singlePreferences;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                return GetSinglePreferences(em);
            }
        }

        /// <summary>
        /// Unlike the global record, a missing row here throws InvalidOperationException instead of
        /// caching null.
        /// </summary>
        private static SistemaSingleOperPreferencesVO GetSinglePreferences(IEntityManager em, bool reload = false)
        {
            if (singlePreferences is null | reload)
            {
                singlePreferences = new SistemaSingleOperPreferencesVO();

                singlePreferences = em.Query(singlePreferences, 0, 1).ToArray<SistemaSingleOperPreferencesVO>()
                                                  .FirstOrDefault();
                if (singlePreferences == null)
                    throw new InvalidOperationException("Preferencias da empresa não econtrada.");
            }

            return singlePreferences;
        }

        public static void Save(this SistemaSingleOperPreferencesVO preferences)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();
                    em.Save(preferences);
                    em.CommitTransaction();
                    // Reload with the same manager so GetSinglePreferences returns the saved
                    // values.
                    GetSinglePreferences(em, true);
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Always requeries, replacing the cache. It is set to null when no row exists, and
        /// GetEmpresaPreferences then queries again on every call.
        /// </summary>
        public static void AtualizarEmpresaPreferences()
        {
            empresaPreferences = new SistemaEmpresaParametroVO();
            empresaPreferences = EntityUtils.GetAll(empresaPreferences).FirstOrDefault();
        }

        public static SistemaEmpresaParametroVO GetEmpresaPreferences()
        {
            if (empresaPreferences == null)
                AtualizarEmpresaPreferences();

            return empresaPreferences;
        }

        #region TEF

        /// <summary>
        /// Does nothing unless the configured TEF type is CliSiTef. Any exception is logged and
        /// swallowed, so callers never see a failure from here.
        /// </summary>
        public static void ConfigureTefCliSiTefPreferences()
        {
            try
            {
                if ((TEFTipo)AppConfig.Tef.Tipo != TEFTipo.CliSiTef)
                    return;

                CliSiTefIniFilePreferences.PinPadPorta = AppConfig.Tef.CliSiTefPortaPinPad;
                CliSiTefIniFilePreferences.PinPadMensagemPadrao = "Calsalio|Solucoes";
            }
            catch (Exception ex)
            {
                LogHelper.GravarLogTask(ex, SistemaLogTipoEnum.Exception);
            }
        }

        #endregion TEF
    }
}
