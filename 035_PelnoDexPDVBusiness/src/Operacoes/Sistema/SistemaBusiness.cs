/*
 * Reads a single date from the database by running the stored procedure SpOpr_UltimaData with an
 * empty parameter list through a PdvEntity entity manager. Only the Data column of the first
 * result row is used.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.PDV.Business.Operacoes.Sistema
{
    public static class SistemaBusiness
    {
        #region Get

        public static DateTime? GetUltimaData()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                var sqlParams = new List<System.Data.Common.DbParameter>();

                using (var reader = DataUtils.ExecuteProcedureReader(em, "SpOpr_UltimaData", sqlParams))
                {
                    // Returns null when the procedure yields no row or a DBNull Data value;
                    // otherwise Convert.ToDateTime turns the column into a DateTime.
                    if (reader.Read())
                    {
                        if (reader["Data"] != DBNull.Value)
                        {
                            return Convert.ToDateTime(reader["Data"]);
                        }
                    }
                }
            }

            return null;
        }

        #endregion
    }
}
