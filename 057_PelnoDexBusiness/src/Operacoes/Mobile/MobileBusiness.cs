/*
 * Finds the highest mobile-origin order number stored for one company and seller. The query is
 * built with the SqlBuilder API, rendered for the entity manager's database, and run as a scalar.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Estoque;
using System;
using System.Linq;
using static PelnoDex.Business.Operacoes.NotaFiscal.NotaFiscalBusiness;

namespace PelnoDex.Business.Operacoes.Mobile
{
    public static class MobileBusiness
    {
        /// <summary>
        /// Retorna o último número do pedido referente a este vendedor no mobile
        /// </summary>
        public static decimal GetCodigoUltimoPedidoMobile(IEntityManager em, double empresaId, double vendedorId)
        {
            // This instance is never loaded. It only supplies the table and the field expressions
            // for the query builder.
            var entity = new AtendimentoVO();

            // COALESCE(MAX(IdOrigemMobile), 0) returns 0 when no row matches instead of null. For
            // example, stored values 17 and 42 give 42.
            var consulta = DBQuery.Select()
                                  .Field(DBFunction.Function(Function.Coalesce, DBAggregate.Aggregate(AggregateFunction.Max, DBField.Field(() => entity.IdOrigemMobile)), DBConst.Decimal(0)))
                                  .From(entity)
                                  .Where(DBField.Field(() => entity.Empresa.Id, entity), Compare.Equal, DBConst.Int32(empresaId))
                                  .AndWhere(DBField.Field(() => entity.Vendedor.Id, entity), Compare.Equal, DBConst.Int32(vendedorId));

            // Rendering with the manager's own builder produces SQL in the dialect of the database
            // that em runs against.
            var sql = consulta.ToSQLString(em.DatabaseSqlBuilder());

            return DataUtils.ExecuteScalar<decimal>(em, sql);
        }
    }
}
