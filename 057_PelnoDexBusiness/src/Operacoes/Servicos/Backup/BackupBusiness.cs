/*
 * Supplies the backup-service field list and the set of folders recorded on a backup. The field
 * list is rebuilt on each read, and the folder set is parsed from the backup's stored JSON text.
 */
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Operacao.Backup;
using Ext.Net;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Business.Operacoes.Servicos.Backup
{
    public class BackupBusiness
    {
        #region Expression List

        public static ICollection<Expression<System.Func<object>>> BackupServicoAutomaticoExpressionList
        {
            get
            {
                // This throwaway instance exists only so the lambdas below can name its
                // properties; a new one is made on every property read.
                BackupServicoAutomaticoVO backupServicoAutomatico = new BackupServicoAutomaticoVO();
                return ExpressionList.New(
                    () => backupServicoAutomatico.Id,
                    () => backupServicoAutomatico.Horario,
                    () => backupServicoAutomatico.Pasta,
                    () => backupServicoAutomatico.PastaPadrao,
                    () => backupServicoAutomatico.IsAtivo);
            }
        }

        #endregion

        #region Pastas e Arquivos

        public static HashSet<string> GetPastasExistentes(BackupVO backup)
        {
            // A null PastasArquivo is swapped out before deserializing, and a null result becomes
            // an empty set, so callers always get a set and never null.
            return JSON.Deserialize<HashSet<string>>(backup.PastasArquivo??"") ?? new HashSet<string>();
        }

        #endregion

    }
}
