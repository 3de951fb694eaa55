using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Base.Logger;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Sistema;

namespace PelnoDex.Update.Database.Updaters
{
    /// <summary>
    /// The rows of the ERP's catalogue (PelnoDex.Core.Repository: pages, menus, reports, settings,
    /// tax regimes) and the version of the update.
    /// </summary>
    public partial class DatabaseUpdater
    {
        /// <summary>
        /// The version RegistrarExecucaoDaAtualizacao writes.
        /// </summary>
        public string CurrentVersion => VeltatecVersion.VERSION;

        /// <summary>
        /// Pages first: the menus name them.
        /// </summary>
        public void ExecutePaginasMenus()
        {
            SaveRows("PAGINAS", () => Repository.Paginas.Values);
            SaveRows("MENUS", () => Repository.Menus.Values);
        }

        public void ExecuteRelatorios()
        {
            SaveRows("RELATORIOS", () => Repository.Relatorios.Values);
        }

        /// <summary>
        /// The settings of companies and users, built here when nothing has built them yet.
        /// </summary>
        public void ExecuteParametros()
        {
            SaveRows("PARAMETROS DE EMPRESA", () =>
            {
                if (Repository.EmpresaParametros == null)
                {
                    Repository.InitEmpresaParametros();
                }
                return Repository.EmpresaParametros.Values;
            });
            SaveRows("PARAMETROS DE USUARIO", () =>
            {
                if (Repository.UsuarioParametros == null)
                {
                    Repository.InitUsuarioParametros();
                }
                return Repository.UsuarioParametros.Values;
            });
        }

        public void ExecuteRegimesFiscais()
        {
            SaveRows("REGIMES FISCAIS", () => Repository.RegimesFiscais.Values);
        }

        /// <summary>
        /// TbSys_DbInfo holds the version of the last update in its one row.
        /// </summary>
        public void RegistrarExecucaoDaAtualizacao()
        {
            SaveRows("VERSAO " + CurrentVersion, () => new[] { new DbInfoVO { Id = 1, Version = CurrentVersion } });
        }

        /// <summary>
        /// Updates each row by its key, or inserts it when the table doesn't have it, in one
        /// transaction. A failure (such as a catalogue that can't be built) goes to UpdateLogger.
        /// </summary>
        private void SaveRows(string name, Func<IEnumerable<IManagedEntity>> getRows)
        {
            try
            {
                UpdateLogger.Log("ATUALIZANDO " + name);
                var rows = getRows().ToList();
                using (var em = EntityManagerHelper.CreateEntityManager(configuration))
                {
                    em.BeginTransaction();
                    try
                    {
                        foreach (var row in rows)
                        {
                            if (em.Update(row) == 0)
                            {
                                em.Insert(row);
                            }
                        }
                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                UpdateLogger.LogError(new LogItem { LogMessage = name + ": " + ex.Message, Error = ex.ToString() });
            }
        }
    }
}
