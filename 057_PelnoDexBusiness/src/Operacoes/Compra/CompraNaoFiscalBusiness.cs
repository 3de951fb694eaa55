/*
 * Records stock-entry purchases. It opens a purchase together with its operation record, fills
 * each item's entry taxes from the tax rule of the item's packaging, and sums item columns in SQL
 * to get totals. It also confirms the entry into stock, checks for confirmed payables, and finds
 * or cancels the purchase tied to an inter-company stock transfer. Most actions come in pairs: one
 * overload opens its own entity manager (and, for writes, a transaction it commits, or rolls back
 * and rethrows), and the other takes the caller's IEntityManager so several steps can share one
 * transaction. Queries are written as lambdas over a throwaway template instance that is handed to
 * the entity manager along with them, and every item query matches both the purchase Id and its
 * company Id.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Enums.Compra;
using PelnoDex.Domain.Enums.Estoque;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.Business.Operacoes.Compra
{
   /// <summary>
   /// Holds no fields, so all state lives in the database and in the VOs passed in. Callers decide
   /// the order of steps such as starting a purchase, filling item taxes and confirming stock.
   /// </summary>
   public static class CompraNaoFiscalBusiness
   {
      #region >>> Iniciar Compra
      /// <summary>
      /// Runs the shared-manager overload inside a fresh transaction. On any exception it rolls
      /// back, so neither the operation nor the purchase row is kept, and `throw;` rethrows the
      /// original exception with its stack trace.
      /// </summary>
      public static CompraNaoFiscalVO IniciarCompraNaoFiscal(CompraNaoFiscalArgs args)
      {
         // Declared outside the using block so it can still be returned after the manager is
         // disposed.
         CompraNaoFiscalVO compraNaoFiscal;
         using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
         {
            try
            {
               em.BeginTransaction();

               compraNaoFiscal = IniciarCompraNaoFiscal(em, args);

               em.CommitTransaction();
            }
            catch
            {
               em.RollbackTransaction();
               throw;
            }
         }

         return compraNaoFiscal;
      }

      /// <summary>
      /// Builds the purchase from args and saves it through the caller's manager without
      /// committing, leaving the transaction to the caller. The returned VO is the saved instance,
      /// with its operation attached.
      /// </summary>
      public static CompraNaoFiscalVO IniciarCompraNaoFiscal(IEntityManager em, CompraNaoFiscalArgs args)
      {
         try
         {
            CompraNaoFiscalVO compraNaoFiscal = new CompraNaoFiscalVO();

            compraNaoFiscal.Empresa = args.Empresa;
            compraNaoFiscal.Fornecedor = args.Fornecedor;
            compraNaoFiscal.TipoEntrada = args.TipoEntrada;
            compraNaoFiscal.NumeroPedido = args.NumeroPedido;

            // The operation is generated from the company and user in args and gets a fixed
            // description; it is saved below, ahead of the purchase that refers to it.
            compraNaoFiscal.Operacao = OperacaoBusiness.GerarOperacao(args.Empresa, args.Usuario, true);
            compraNaoFiscal.Operacao.Descricao = "Entrada de Estoque";

            compraNaoFiscal.Observacoes = args.Observacoes;

            // Datas e Horas
            compraNaoFiscal.DataHora = args.Data;
            compraNaoFiscal.Data = compraNaoFiscal.DataHora;
            // Hora comes from the clock at call time, while DataHora and Data keep args.Data
            // exactly as given. A call made at 14:30 with args.Data at midnight stores midnight in
            // DataHora and Data, and 14:30 in Hora.
            compraNaoFiscal.Hora = DateTime.Now.TimeOfDay;

            compraNaoFiscal.Persisted = true;

            // The operation row is written first, then the purchase row that references it.
            em.Save(compraNaoFiscal.Operacao);

            em.Save(compraNaoFiscal);

            return compraNaoFiscal;
         }
         catch
         {
            throw;
         }
      }
      #endregion

      #region >>> Método CalcularDespesasLucroImpostos
      /// <summary>
      /// Same wrapper pattern as IniciarCompraNaoFiscal: its own manager and transaction, rolled
      /// back and rethrown on failure.
      /// </summary>
      public static void CalcularDespesasLucroImpostos(CompraNaoFiscalVO compraNaoFiscal)
      {
         using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
         {
            try
            {
               em.BeginTransaction();

               CalcularDespesasLucroImpostos(em, compraNaoFiscal);

               em.CommitTransaction();
            }
            catch
            {
               em.RollbackTransaction();

               throw;
            }
         }
      }

      /// <summary>
      /// Fills entry taxes for every item of the purchase through the caller's manager. The
      /// company's default price table is looked up once and passed to each item.
      /// </summary>
      public static void CalcularDespesasLucroImpostos(IEntityManager em, CompraNaoFiscalVO compraNaoFiscal)
      {
         try
         {
            #region > Busca a tabela do preço padrão da empresa da compra não fiscal atual
            TabelaPrecoVO tabelaPrecoPadrao = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(compraNaoFiscal.Empresa);
            #endregion

            #region > Busca de todos os items de compra da compra não fiscal atual
            CompraNaoFiscalItemVO compraNaoFiscalItemVO = new CompraNaoFiscalItemVO();
            // The expression list loads each item together with its packaging's tax rule, which
            // the per-item step reads from ProdutoEmbalagem.RegraTributaria. Items are matched on
            // both purchase Id and company Id.
            IList<CompraNaoFiscalItemVO> compraNaoFiscalItems = em.GetAllList(
               compraNaoFiscalItemVO,
               ExpressionList.New(
                  () => compraNaoFiscalItemVO,
                  () => compraNaoFiscalItemVO.ProdutoEmbalagem.RegraTributaria
               ),
               DetachedCriteria.New(
                  () => compraNaoFiscalItemVO.CompraNaoFiscal.Id == compraNaoFiscal.Id,
                  () => compraNaoFiscalItemVO.CompraNaoFiscal.Empresa.Id == compraNaoFiscal.Empresa.Id
               )
            );

            // Each item is saved separately through the shared manager. A purchase with no items
            // writes nothing.
            foreach (CompraNaoFiscalItemVO compraNaoFiscalItem in compraNaoFiscalItems)
            {
               CalcularDespesasLucroImpostosCompraNaoFiscalItem(em, compraNaoFiscal, compraNaoFiscalItem, tabelaPrecoPadrao);
            }
            #endregion
         }
         catch
         {
         }
      }

      /// <summary>
      /// Computes and stores one item's ICMS, ICMS-ST, IPI, PIS and COFINS from the entry rates of
      /// its packaging's tax rule. The item must arrive with ProdutoEmbalagem.RegraTributaria
      /// loaded, as the list query in CalcularDespesasLucroImpostos provides.
      /// </summary>
      public static void CalcularDespesasLucroImpostosCompraNaoFiscalItem(IEntityManager em, CompraNaoFiscalVO compraNaoFiscal, CompraNaoFiscalItemVO compraNaoFiscalItem, TabelaPrecoVO tabelaPrecoPadrao)
      {
         try
         {
            #region > Busca a formação de preço da embalagem por tabela de preço
            FormacaoPrecoVO formacaoPreco = new FormacaoPrecoVO();
            formacaoPreco = (FormacaoPrecoVO)EntityUtils.GetEntityByCriteria(
               em, formacaoPreco,
               ExpressionList.New(() => formacaoPreco),
               DetachedCriteria.New(
                  () => formacaoPreco.ProdutoEmbalagem.Id == compraNaoFiscalItem.ProdutoEmbalagem.Id,
                  () => formacaoPreco.TabelaPreco.Id == tabelaPrecoPadrao.Id
                  )
               );
            #endregion

            #region > Cálculo de impostos
            // Read from the item rather than fetched again, which is why the caller's query must
            // include the tax rule.
            RegraTributariaVO regraTributaria = compraNaoFiscalItem.ProdutoEmbalagem.RegraTributaria;

            TributacaoArgs tributacaoArgs = new TributacaoArgs();

            // The company's fiscal regime comes from its EFD preferences, and only its Id is
            // passed to the calculation.
            tributacaoArgs.RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(compraNaoFiscal.Empresa).Id;

            // The item's whole net value goes in as the price of a single unit, so every base and
            // value returned is a total for the item, not a per-unit amount. For example, an item
            // of 4 units with ValorTotalLiquido 200.00 is taxed as one unit at 200.00.
            tributacaoArgs.PrecoInicial = compraNaoFiscalItem.ValorTotalLiquido;
            tributacaoArgs.Quantidade = 1;

            // Freight, other expenses and discounts are all passed as zero, which leaves
            // ValorTotalLiquido as the only amount given to the calculation.
            tributacaoArgs.ImpostoFreteValor = 0;
            tributacaoArgs.ImpostoFretePercentual = 0;
            tributacaoArgs.ImpostoOutrasDespesasValor = 0;
            tributacaoArgs.ImpostoOutrasDespesasPercentual = 0;
            tributacaoArgs.ImpostoDescontosValor = 0;
            tributacaoArgs.ImpostoDescontosPercentual = 0;

            // Only the entry-side fields of the rule (the *Entrada ones) feed the calculation;
            // exit rates play no part in a purchase.
            tributacaoArgs.ImpostoIcmsPercentual = regraTributaria.AliquotaIcmsEntrada;
            tributacaoArgs.ImpostoReducaoIcmsStPercentual = regraTributaria.AliquotaReducaoIcmsEntrada;
            tributacaoArgs.ImpostoIcmsCreditoStPercentual = regraTributaria.AliquotaIcmsStCreditoEntrada;
            tributacaoArgs.ImpostoIcmsStPercentual = regraTributaria.AliquotaIcmsStEntrada;
            tributacaoArgs.ImpostoMvaStPercentual = regraTributaria.MvaEntrada;
            tributacaoArgs.ImpostoPautaValor = regraTributaria.PautaEntrada;

            tributacaoArgs.ImpostoIpiPercentual = regraTributaria.AliquotaIpiEntrada;
            tributacaoArgs.ImpostoPisPercentual = regraTributaria.AliquotaPisEntrada;
            tributacaoArgs.ImpostoCofinsPercentual = regraTributaria.AliquotaCofinsEntrada;

            // The result supplies only the calculated bases and values stored below.
            TributacaoResult tributacaoResult = TributacaoBusiness.CalcularValores(tributacaoArgs);

            // Rates, CSTs, ST modality, MVA and pauta are copied straight from the rule, so the
            // item records the parameters its values were calculated with.
            compraNaoFiscalItem.CstIcms = regraTributaria.CstIcmsEntrada;
            compraNaoFiscalItem.IcmsPercentual = regraTributaria.AliquotaIcmsEntrada;
            compraNaoFiscalItem.ReducaoIcmsPercentual = regraTributaria.AliquotaReducaoIcmsEntrada;
            compraNaoFiscalItem.BaseCalculoIcms = tributacaoResult.ImpostoBaseCalculoIcms;
            compraNaoFiscalItem.IcmsValor = tributacaoResult.ImpostoIcmsValor;
            compraNaoFiscalItem.ModalidadeSt = regraTributaria.ModalidadeStEntrada;
            compraNaoFiscalItem.MvaPercentual = regraTributaria.MvaEntrada;
            compraNaoFiscalItem.PautaValor = regraTributaria.PautaEntrada;
            compraNaoFiscalItem.IcmsStPercentual = regraTributaria.AliquotaIcmsStEntrada;
            compraNaoFiscalItem.ReducaoIcmsStPercentual = regraTributaria.AliquotaReducaoIcmsEntrada;
            compraNaoFiscalItem.BaseCalculoIcmsSt = tributacaoResult.ImpostoBaseCalculoIcmsSt;
            compraNaoFiscalItem.IcmsStValor = tributacaoResult.ImpostoIcmsStValor;

            compraNaoFiscalItem.CstIpi = regraTributaria.CstIpiEntrada;
            compraNaoFiscalItem.BaseCalculoIpi = tributacaoResult.ImpostoBaseCalculoIpi;
            compraNaoFiscalItem.IpiPercentual = regraTributaria.AliquotaIpiEntrada;
            compraNaoFiscalItem.IpiValor = tributacaoResult.ImpostoIpiValor;

            compraNaoFiscalItem.CstPis = regraTributaria.CstPisEntrada;
            compraNaoFiscalItem.BaseCalculoPis = tributacaoResult.ImpostoBaseCalculoPis;
            compraNaoFiscalItem.PisPercentual = regraTributaria.AliquotaPisEntrada;
            compraNaoFiscalItem.PisValor = tributacaoResult.ImpostoPisValor;

            compraNaoFiscalItem.CstCofins = regraTributaria.CstCofinsEntrada;
            compraNaoFiscalItem.BaseCalculoCofins = tributacaoResult.ImpostoBaseCalculoCofins;
            compraNaoFiscalItem.CofinsPercentual = regraTributaria.AliquotaCofinsEntrada;
            compraNaoFiscalItem.CofinsValor = tributacaoResult.ImpostoCofinsValor;

            // Writes only the listed tax columns, so the item's quantity, prices and other fields
            // are left as they are in the database. A new tax field must be added both to the
            // assignments above and to this list, or it will not be stored.
            em.Save(
                compraNaoFiscalItem,
                () => compraNaoFiscalItem.CstIcms,
                () => compraNaoFiscalItem.IcmsPercentual,
                () => compraNaoFiscalItem.ReducaoIcmsPercentual,
                () => compraNaoFiscalItem.BaseCalculoIcms,
                () => compraNaoFiscalItem.IcmsValor,
                () => compraNaoFiscalItem.ModalidadeSt,
                () => compraNaoFiscalItem.MvaPercentual,
                () => compraNaoFiscalItem.PautaValor,
                () => compraNaoFiscalItem.IcmsStPercentual,
                () => compraNaoFiscalItem.ReducaoIcmsStPercentual,
                () => compraNaoFiscalItem.BaseCalculoIcmsSt,
                () => compraNaoFiscalItem.IcmsStValor,
                () => compraNaoFiscalItem.CstIpi,
                () => compraNaoFiscalItem.BaseCalculoIpi,
                () => compraNaoFiscalItem.IpiPercentual,
                () => compraNaoFiscalItem.IpiValor,
                () => compraNaoFiscalItem.CstPis,
                () => compraNaoFiscalItem.BaseCalculoPis,
                () => compraNaoFiscalItem.PisPercentual,
                () => compraNaoFiscalItem.PisValor,
                () => compraNaoFiscalItem.CstCofins,
                () => compraNaoFiscalItem.BaseCalculoCofins,
                () => compraNaoFiscalItem.CofinsPercentual,
                () => compraNaoFiscalItem.CofinsValor
                );
            #endregion
         }
         catch
         {
            throw;
         }
      }
      #endregion

      #region >>> GetCount
      /// <summary>
      /// Counts the purchase's item rows (COUNT of item Id), so a product that appears on two items
      /// counts twice. SQL COUNT gives 0 when there are no items.
      /// </summary>
      public static int GetCountProdutos(CompraNaoFiscalVO compraNaoFiscal)
      {
         IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));

         CompraNaoFiscalItemVO compraNaoFiscalItem = new CompraNaoFiscalItemVO();
         DBSelectQuery query = DBQuery
            .Select()
            .Field(
                DBAggregate.Aggregate(
                AggregateFunction.Count,
                DBField.Field<CompraNaoFiscalItemVO>(() => compraNaoFiscalItem.Id)))
            .From(compraNaoFiscalItem)
            .WhereField(compraNaoFiscalItem.TableAttribute.Name, () => compraNaoFiscalItem.CompraNaoFiscal.Id, Compare.Equal, DBConst.Int32(compraNaoFiscal.Id))
            .AndWhere(compraNaoFiscalItem.TableAttribute.Name, () => compraNaoFiscalItem.CompraNaoFiscal.Empresa.Id, Compare.Equal, DBConst.Int32(compraNaoFiscal.Empresa.Id));

         // The query is rendered to SQL text by the manager's database-specific builder and then
         // run as a single scalar.
         string sql = query.ToSQLString(em.DatabaseSqlBuilder());

         return DataUtils.ExecuteScalar<int>(em, sql);
      }

      /// <summary>
      /// Sums Quantidade over the purchase's items, passing the sum and the constant 0 to the
      /// builder's RoundEx function.
      /// </summary>
      public static decimal GetCountQuantidadeItems(CompraNaoFiscalVO compraNaoFiscal, IEntityManager em = null)
      {
         // Uses the caller's manager when one is given, so the sum can run inside that caller's
         // transaction; otherwise it creates a new one.
         em = em ?? EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));

         CompraNaoFiscalItemVO compraNaoFiscalItem = new CompraNaoFiscalItemVO();
         DBSelectQuery query = DBQuery
            .Select()
            .Field(
                DBFunction.Function(
                   Function.RoundEx,
                   DBAggregate.Aggregate(
                   AggregateFunction.Sum,
                      DBField.Field<CompraNaoFiscalItemVO>(() => compraNaoFiscalItem.Quantidade)),
                   DBConst.Decimal(0)))
            .From(compraNaoFiscalItem)
            .WhereField(compraNaoFiscalItem.TableAttribute.Name, () => compraNaoFiscalItem.CompraNaoFiscal.Id, Compare.Equal, DBConst.Int32(compraNaoFiscal.Id))
            .AndWhere(compraNaoFiscalItem.TableAttribute.Name, () => compraNaoFiscalItem.CompraNaoFiscal.Empresa.Id, Compare.Equal, DBConst.Int32(compraNaoFiscal.Empresa.Id));

         string sql = query.ToSQLString(em.DatabaseSqlBuilder());

         // Retorna o resultado
         return DataUtils.ExecuteScalar<decimal>(em, sql);
      }

      /// <summary>
      /// Opens a manager only for this query and disposes it through the using block.
      /// </summary>
      public static decimal GetValorTotalBruto(CompraNaoFiscalVO compraNaoFiscal)
      {
         using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
         {
            return GetValorTotalBruto(entityManager, compraNaoFiscal);
         }
      }

      /// <summary>
      /// Sums ValorTotalBruto over the purchase's items in the same RoundEx form as
      /// GetCountQuantidadeItems. Items are matched on both purchase Id and company Id.
      /// </summary>
      public static decimal GetValorTotalBruto(IEntityManager entityManager, CompraNaoFiscalVO compraNaoFiscal)
      {
         CompraNaoFiscalItemVO compraNaoFiscalItem = new CompraNaoFiscalItemVO();
         DBSelectQuery query = DBQuery
            .Select()
            .Field(
                DBFunction.Function(
                   Function.RoundEx,
                   DBAggregate.Aggregate(
                   AggregateFunction.Sum,
                      DBField.Field<CompraNaoFiscalItemVO>(() => compraNaoFiscalItem.ValorTotalBruto)),
                   DBConst.Decimal(0)))
            .From(compraNaoFiscalItem)
            .WhereField(compraNaoFiscalItem.TableAttribute.Name, () => compraNaoFiscalItem.CompraNaoFiscal.Id, Compare.Equal, DBConst.Int32(compraNaoFiscal.Id))
            .AndWhere(compraNaoFiscalItem.TableAttribute.Name, () => compraNaoFiscalItem.CompraNaoFiscal.Empresa.Id, Compare.Equal, DBConst.Int32(compraNaoFiscal.Empresa.Id));

         string sql = query.ToSQLString(entityManager.DatabaseSqlBuilder());

         return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
      }

      /// <summary>
      /// Opens a manager only for this query and disposes it through the using block.
      /// </summary>
      public static decimal GetValorTotalLiquido(CompraNaoFiscalVO compraNaoFiscal)
      {
         using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
         {
            return GetValorTotalLiquido(entityManager, compraNaoFiscal);
         }
      }

      /// <summary>
      /// Sums ValorTotalLiquido over the purchase's items. COALESCE turns the NULL that SUM yields
      /// over zero rows into 0, so a purchase with no items returns 0.
      /// </summary>
      public static decimal GetValorTotalLiquido(IEntityManager entityManager, CompraNaoFiscalVO compraNaoFiscal)
      {
         CompraNaoFiscalItemVO compraNaoFiscalItem = new CompraNaoFiscalItemVO();
         DBSelectQuery query = DBQuery
            .Select()
            .Field(
                DBFunction.Coalesce(
                    DBAggregate.Sum(
                       DBField.Field<CompraNaoFiscalItemVO>(() => compraNaoFiscalItem.ValorTotalLiquido)),
                    DBConst.Decimal(0)))
            .From(compraNaoFiscalItem)
            .WhereField(compraNaoFiscalItem.TableAttribute.Name, () => compraNaoFiscalItem.CompraNaoFiscal.Id, Compare.Equal, DBConst.Int32(compraNaoFiscal.Id))
            .AndWhere(compraNaoFiscalItem.TableAttribute.Name, () => compraNaoFiscalItem.CompraNaoFiscal.Empresa.Id, Compare.Equal, DBConst.Int32(compraNaoFiscal.Empresa.Id));

         string sql = query.ToSQLString(entityManager.DatabaseSqlBuilder());

         return DataUtils.ExecuteScalar<decimal>(entityManager, sql);
      }

      /// <summary>
      /// Sums FreteValor over the purchase's items, in the same RoundEx form as the gross total.
      /// </summary>
      public static decimal GetTotalFrete(CompraNaoFiscalVO compraNaoFiscal)
      {
         IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));

         CompraNaoFiscalItemVO compraNaoFiscalItem = new CompraNaoFiscalItemVO();
         DBSelectQuery query = DBQuery
            .Select()
            .Field(
                   DBFunction.Function(
                      Function.RoundEx,
                      DBAggregate.Aggregate(
                      AggregateFunction.Sum,
                         DBField.Field<CompraNaoFiscalItemVO>(() => compraNaoFiscalItem.FreteValor)),
                   DBConst.Decimal(0)))
             .From(compraNaoFiscalItem)
             .WhereField(compraNaoFiscalItem.TableAttribute.Name, () => compraNaoFiscalItem.CompraNaoFiscal.Id, Compare.Equal, DBConst.Int32(compraNaoFiscal.Id))
             .AndWhere(compraNaoFiscalItem.TableAttribute.Name, () => compraNaoFiscalItem.CompraNaoFiscal.Empresa.Id, Compare.Equal, DBConst.Int32(compraNaoFiscal.Empresa.Id));

         string sql = query.ToSQLString(em.DatabaseSqlBuilder());
         return DataUtils.ExecuteScalar<decimal>(em, sql);
      }

      /// <summary>
      /// Adds each item's DescontoProdutoValor and DescontoValor, then sums across items, with
      /// COALESCE giving 0 when there are no items. Two items with (2.00, 1.00) and (0.50, 0.00)
      /// give 3.50.
      /// </summary>
      public static decimal GetTotalDesconto(CompraNaoFiscalVO compraNaoFiscal)
      {
         IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));

         CompraNaoFiscalItemVO compraNaoFiscalItem = new CompraNaoFiscalItemVO();
         DBSelectQuery query = DBQuery
            .Select()
            .Field(
                DBFunction.Coalesce(
                DBAggregate.Sum(
                DBCalc.Plus(
                   DBField.Field<CompraNaoFiscalItemVO>(() => compraNaoFiscalItem.DescontoProdutoValor),
                   DBField.Field<CompraNaoFiscalItemVO>(() => compraNaoFiscalItem.DescontoValor))),
                DBConst.Decimal(0)))
             .From(compraNaoFiscalItem)
             .WhereField(compraNaoFiscalItem.TableAttribute.Name, () => compraNaoFiscalItem.CompraNaoFiscal.Id, Compare.Equal, DBConst.Int32(compraNaoFiscal.Id))
             .AndWhere(compraNaoFiscalItem.TableAttribute.Name, () => compraNaoFiscalItem.CompraNaoFiscal.Empresa.Id, Compare.Equal, DBConst.Int32(compraNaoFiscal.Empresa.Id));

         string sql = query.ToSQLString(em.DatabaseSqlBuilder());
         return DataUtils.ExecuteScalar<decimal>(em, sql);
      }

      /// <summary>
      /// Sums only DescontoValor. With the two items in the GetTotalDesconto example it returns
      /// 1.00, so that total minus this one leaves the 2.50 of product discounts.
      /// </summary>
      public static decimal GetTotalDescontoFinal(CompraNaoFiscalVO compraNaoFiscal)
      {
         IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));

         CompraNaoFiscalItemVO compraNaoFiscalItem = new CompraNaoFiscalItemVO();
         DBSelectQuery query = DBQuery
            .Select()
            .Field(
                DBFunction.Coalesce(
                DBAggregate.Sum(
                DBField.Field<CompraNaoFiscalItemVO>(() => compraNaoFiscalItem.DescontoValor)),
                DBConst.Decimal(0))
             )
             .From(compraNaoFiscalItem)
             .WhereField(compraNaoFiscalItem.TableAttribute.Name, () => compraNaoFiscalItem.CompraNaoFiscal.Id, Compare.Equal, DBConst.Int32(compraNaoFiscal.Id))
             .AndWhere(compraNaoFiscalItem.TableAttribute.Name, () => compraNaoFiscalItem.CompraNaoFiscal.Empresa.Id, Compare.Equal, DBConst.Int32(compraNaoFiscal.Empresa.Id));

         string sql = query.ToSQLString(em.DatabaseSqlBuilder());
         return DataUtils.ExecuteScalar<decimal>(em, sql);
      }

      /// <summary>
      /// Subtracts DescontoProdutoValor from ValorTotalBruto on each item and sums the results;
      /// DescontoValor and FreteValor play no part. Items (100.00, 10.00) and (50.00, 0.00) give
      /// 140.00, and no items give 0.
      /// </summary>
      public static decimal GetValorTotalLiquidoProduto(CompraNaoFiscalVO compraNaoFiscal)
      {
         IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));

         CompraNaoFiscalItemVO compraNaoFiscalItem = new CompraNaoFiscalItemVO();
         DBSelectQuery query = DBQuery
            .Select()
            .Field(
                DBFunction.Coalesce(
                DBAggregate.Sum(
                DBCalc.Minus(
                   DBField.Field<CompraNaoFiscalItemVO>(() => compraNaoFiscalItem.ValorTotalBruto),
                   DBField.Field<CompraNaoFiscalItemVO>(() => compraNaoFiscalItem.DescontoProdutoValor))),
                DBConst.Decimal(0))
             )
          .From(compraNaoFiscalItem)
          .WhereField(compraNaoFiscalItem.TableAttribute.Name, () => compraNaoFiscalItem.CompraNaoFiscal.Id, Compare.Equal, DBConst.Int32(compraNaoFiscal.Id))
          .AndWhere(compraNaoFiscalItem.TableAttribute.Name, () => compraNaoFiscalItem.CompraNaoFiscal.Empresa.Id, Compare.Equal, DBConst.Int32(compraNaoFiscal.Empresa.Id));

         string sql = query.ToSQLString(em.DatabaseSqlBuilder());
         return DataUtils.ExecuteScalar<decimal>(em, sql);
      }
      #endregion

      #region >>> Confirmar Estoque
      /// <summary>
      /// The flag save and the stock recalculation commit together, or are both rolled back if
      /// either one throws.
      /// </summary>
      public static void ConfirmarEstoque(UsuarioVO usuario, CompraNaoFiscalVO compraNaoFiscal)
      {
         using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
         {
            try
            {
               em.BeginTransaction();

               ConfirmarEstoque(em, usuario, compraNaoFiscal);

               em.CommitTransaction();
            }
            catch
            {
               em.RollbackTransaction();
               throw;
            }
         }
      }

      /// <summary>
      /// Marks the purchase as stock-confirmed by the given user, saving only the three
      /// confirmation fields, then recalculates stock for the purchase's packagings, all in the
      /// caller's transaction. A repeated call rewrites the user and time and runs the
      /// recalculation again.
      /// </summary>
      public static void ConfirmarEstoque(IEntityManager em, UsuarioVO usuario, CompraNaoFiscalVO compraNaoFiscal)
      {
         // Altera os campos do confirmar estoque
         compraNaoFiscal.IsEstoqueConfirmado = true;
         compraNaoFiscal.UsuarioEstoqueConfirmado = usuario;
         // Stamped with local clock time when the call runs, not with the purchase date.
         compraNaoFiscal.DataHoraEstoqueConfirmado = DateTime.Now;
         em.Save(
            compraNaoFiscal,
            () => compraNaoFiscal.IsEstoqueConfirmado,
            () => compraNaoFiscal.UsuarioEstoqueConfirmado,
            () => compraNaoFiscal.DataHoraEstoqueConfirmado);

         // Altera o estoque
         CompraNaoFiscalItemVO compraNaoFiscalItemVO = new CompraNaoFiscalItemVO();
         // Loads only ProdutoEmbalagem.Id, since the packaging Ids are all the recalculation below
         // needs.
         IList<CompraNaoFiscalItemVO> compraNaoFiscalItems = em.GetAllList(
            compraNaoFiscalItemVO,
            ExpressionList.New(() => compraNaoFiscalItemVO.ProdutoEmbalagem.Id),
            DetachedCriteria.New(() => compraNaoFiscalItemVO.CompraNaoFiscal.Id == compraNaoFiscal.Id,
               () => compraNaoFiscalItemVO.CompraNaoFiscal.Empresa.Id == compraNaoFiscal.Empresa.Id)
         );

         // Stock is recalculated only for the distinct packagings in this purchase and only for
         // non-fiscal purchase movements (the kind its items count under), dated on the purchase date. A packaging that appears on several
         // items is recalculated once.
         EstoqueBusiness.ExecuteProcedureCalcularEstoque(
             em,
             compraNaoFiscal.Empresa,
             compraNaoFiscal.Id,
             compraNaoFiscalItems.Select(x => x.ProdutoEmbalagem.Id).Distinct(),
             new TipoOperacaoEstoqueEnum[] { TipoOperacaoEstoqueEnum.CompraNaoFiscal },
             null,
             compraNaoFiscal.Data,
             null
         );
      }
      #endregion

      #region >>> Métodos para verificar dependências
      /// <summary>
      /// Returns true when at least one confirmed payable record exists for the purchase's
      /// operation in the purchase's company; unconfirmed records are filtered out by the query
      /// itself. The purchase must carry its Operacao, whose Id the criteria read.
      /// </summary>
      public static bool IsFaturada(CompraNaoFiscalVO compraNaoFiscal)
      {
         OperacaoFaturamentoPagarVO operacaoFaturamentoPagar = new OperacaoFaturamentoPagarVO();
         IList<OperacaoFaturamentoPagarVO> operacoesFaturamentoPagar = EntityUtils.GetAll(
            operacaoFaturamentoPagar,
            ExpressionList.New(() => operacaoFaturamentoPagar.IsConfirmado),
            DetachedCriteria.New(
               () => operacaoFaturamentoPagar.Operacao.Id == compraNaoFiscal.Operacao.Id,
               () => operacaoFaturamentoPagar.Operacao.Empresa.Id == compraNaoFiscal.Empresa.Id,
               () => operacaoFaturamentoPagar.IsConfirmado == true
               )
            );
         // Any number of confirmed matches gives true; only the IsConfirmado column is loaded,
         // just enough to count rows.
         return operacoesFaturamentoPagar.Count > 0;
      }
      #endregion

      #region >>> Corrige Compra Não Fiscal

      /// <summary>
      /// Busca compra não fiscal gerada pela transferência de estoque entre empresas
      /// </summary>
      /// 
      /// <param name="saidaDiversaEstoque">Saida diversa de estoque (Pedido saida de estoque entre empresas)</param>
      /// 
      /// <returns>
      /// A compra não fiscal
      /// </returns>
      public static CompraNaoFiscalVO GetCompraNaoFiscalBySaidaDiversaEstoque(SaidaDiversaEstoqueVO saidaDiversaEstoque, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
      {
         // Read-only lookup, so no transaction is opened; the manager is disposed once the result
         // is returned.
         using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
         {
            return GetCompraNaoFiscalBySaidaDiversaEstoque(em, saidaDiversaEstoque, expressions);
         }
      }

      /// <summary>
      /// Busca compra não fiscal gerada pela transferência de estoque entre empresas
      /// </summary>
      /// 
      /// <param name="em">IEntityManager</param>
      /// <param name="saidaDiversaEstoque">Saida diversa de estoque (Pedido saida de estoque entre empresas)</param>
      /// 
      /// <returns>
      /// A compra não fiscal
      /// </returns>
      public static CompraNaoFiscalVO GetCompraNaoFiscalBySaidaDiversaEstoque(IEntityManager em, SaidaDiversaEstoqueVO saidaDiversaEstoque, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
      {
         // Template instance whose lambdas define both the loaded fields and the filter.
         CompraNaoFiscalVO compraNaoFiscal = new CompraNaoFiscalVO();

         // When no expressions are given, a fixed set is loaded: Id, Estado, Data, the
         // stock-confirmed flag, entry type Id and description, company Id, and operation and
         // operation-company Ids. Fields outside the list stay unloaded on the returned VO.
         // CancelarCompraNaoFiscalBySaidaDiversaEstoque relies on this default, since it later
         // reads Data.
         expressions = expressions ?? ExpressionList.New(
            () => compraNaoFiscal.Id,
            () => compraNaoFiscal.Estado,
            () => compraNaoFiscal.Data,
            () => compraNaoFiscal.IsEstoqueConfirmado,
            () => compraNaoFiscal.TipoEntrada.Id,
            () => compraNaoFiscal.TipoEntrada.Descricao,
            () => compraNaoFiscal.Empresa.Id,
            () => compraNaoFiscal.Operacao.Id,
            () => compraNaoFiscal.Operacao.Empresa.Id);

         // Matches on the transfer's Id and the transfer's company Id, which are stored on the
         // purchase as SaidaDiversaEstoqueId and SaidaDiversaEstoqueEmpresaId.
         CompraNaoFiscalVO[] compraNaoFiscais = em.GetAllArray<CompraNaoFiscalVO>(
             compraNaoFiscal,
             expressions,
             DetachedCriteria.New(
                 () => compraNaoFiscal.SaidaDiversaEstoqueId == saidaDiversaEstoque.Id,
                 () => compraNaoFiscal.SaidaDiversaEstoqueEmpresaId == saidaDiversaEstoque.Empresa.Id)
             );

         // A transfer may be linked to at most one purchase. Two or more matches throw, no match
         // returns null through FirstOrDefault, and exactly one match is returned.
         if (compraNaoFiscais.Length > 1)
         {
            throw new InvalidOperationException("Transferencia de estoque entre empresas com duplicidade.");
         }

         return compraNaoFiscais.FirstOrDefault();
      }

      /// <summary>
      /// Cancels the purchase linked to the transfer and recalculates its stock in the caller's
      /// transaction. With no linked purchase it does nothing; with more than one, the lookup's
      /// InvalidOperationException propagates before anything is written.
      /// </summary>
      public static void CancelarCompraNaoFiscalBySaidaDiversaEstoque(IEntityManager em, SaidaDiversaEstoqueVO saidaDiversaEstoque)
      {
         CompraNaoFiscalVO compraNaoFiscal = GetCompraNaoFiscalBySaidaDiversaEstoque(em, saidaDiversaEstoque);

         if (compraNaoFiscal == null)
            return;

         // The cancellation date, time, combined timestamp and user are copied from the transfer,
         // so both records show the same cancellation.
         compraNaoFiscal.Estado = CompraNaoFiscalEstadoEnum.Cancelada;

         compraNaoFiscal.DataCancelamento = saidaDiversaEstoque.DataCancelamento;
         compraNaoFiscal.HoraCancelamento = saidaDiversaEstoque.HoraCancelamento;
         compraNaoFiscal.DataHoraCancelamento = saidaDiversaEstoque.DataHoraCancelamento;
         compraNaoFiscal.UsuarioCancelamento = saidaDiversaEstoque.UsuarioCancelamento;

         // Writes only the state and the four cancellation fields; all other purchase columns are
         // left as they are.
         em.Save(
            compraNaoFiscal,
            () => compraNaoFiscal.Estado,
            () => compraNaoFiscal.DataCancelamento,
            () => compraNaoFiscal.HoraCancelamento,
            () => compraNaoFiscal.DataHoraCancelamento,
            () => compraNaoFiscal.UsuarioCancelamento);

         // Runs after the cancellation is saved through the same manager. It passes the purchase's
         // Data, which the default lookup fields include, and null for the last two arguments.
         EstoqueBusiness.EntradaEstoqueCalcularEstoque(em, compraNaoFiscal, compraNaoFiscal.Data, null, null);
      }
     #endregion
  }
}
