/*
 * Produces the Firebird SQL that a database setup or upgrade routine runs. DDL is read from
 * embedded resources of the executing assembly in groups: helper procedures run as pre-scripts,
 * then tables, views, stored procedures and a single deprecated script. Drop statements, version
 * checks and small queries are built here as strings. Views and procedures are listed in
 * dictionaries keyed by an increasing position. The create methods read those lists, and the drop
 * methods walk them by descending key, so an object listed later is dropped before one listed
 * earlier. Each resource can yield several statements, and these are flattened into one list per
 * group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Veltatec.Base.Utils;

namespace PelnoDex.PDV.Resources.DB.Firebird
{
  /// <summary>
  /// Firebird implementation of DBResourceScript, pairing each script group with the SQL dialect
  /// and system tables (rdb$relations, RDB$PROCEDURES) of that engine.
  /// </summary>
  public class FirebirdDBResourceScript : DBResourceScript
  {
    /// <summary>
    /// Prefixes of the manifest names of the embedded .sql resources, which are
    /// namespace-qualified. A script file name is appended to form the full resource name. The view
    /// and procedure prefixes are also stripped again when object names are derived for dropping.
    /// </summary>
    private const string RESOURCE_TABLE_NAME = @"PelnoDex.PDV.Resources.DB.Firebird.Script.Tables.";
    private const string RESOURCE_VIEW_NAME = @"PelnoDex.PDV.Resources.DB.Firebird.Script.Views.";
    private const string RESOURCE_PROCEDURE_NAME = @"PelnoDex.PDV.Resources.DB.Firebird.Script.Procedures.";
    private const string RESOURCE_DEPRECATE_NAME = @"PelnoDex.PDV.Resources.DB.Firebird.Script.Deprecateds.";

    /// <summary>
    /// Fixed label for this script provider, independent of the configured version.
    /// </summary>
    public override string ToString()
    {
      return @"FirebirdSQL ResourceScript";
    }

    /// <summary>
    /// SgbdVersion keeps a trailing "x" wildcard that GetSgbdVersionScript removes to build a LIKE
    /// prefix.
    /// </summary>
    public FirebirdDBResourceScript()
    {
      SgbdName = @"FirebirdSQL";
      SgbdVersion = @"2.5.x";
    }

    #region Pré Scripts

    /// <summary>
    /// Helper procedures whose names suggest conditional column and index changes; they are created
    /// before anything else. pos starts at -1 so the pre-increment gives keys 0 through 4.
    /// </summary>
    private Dictionary<int, BDResource> GetPreScriptNames()
    {
      int pos = -1;
      return new Dictionary<int, BDResource>
        {
          { ++pos, new BDResource { Resource = RESOURCE_PROCEDURE_NAME + @"SpAddColumnIfNotExists.sql" }},
          { ++pos, new BDResource { Resource = RESOURCE_PROCEDURE_NAME + @"SpAlterColumnIfExists.sql" }},
          { ++pos, new BDResource { Resource = RESOURCE_PROCEDURE_NAME + @"SpDropColumnIfExists.sql" }},
          { ++pos, new BDResource { Resource = RESOURCE_PROCEDURE_NAME + @"SpAddIndexIfNotExists.sql" }},
          { ++pos, new BDResource { Resource = RESOURCE_PROCEDURE_NAME + @"SpDropIndexIfExists.sql" }}
        };
    }

    /// <summary>
    /// Loads each pre-script resource and concatenates every statement it yields into one flat
    /// list, one entry per statement rather than one per file.
    /// </summary>
    public override IList<string> GetPreScripts()
    {
      var allScripts = new List<string>();
      Assembly assembly = Assembly.GetExecutingAssembly();
      Dictionary<int, BDResource> preScriptNames = this.GetPreScriptNames();
      // Materialised with ToList so every resource is read before the statements are merged.
      var entityScriptsToCreate = preScriptNames
        .Select(item => ResourceUtils.GetSqlScriptFromResource(assembly, item.Value.Resource)).ToList();
      foreach (var item in entityScriptsToCreate)
      {
        allScripts.AddRange(item);
      }
      return allScripts;
    }

    #endregion

    #region Tabelas

    /// <summary>
    /// Full resource names of every table script. Being a HashSet, a name listed twice is kept
    /// once, so each table script is read at most once.
    /// </summary>
    public override IList<string> GetCreateTablesScripts()
    {
      // The //// lines only group the entries by area; they do not affect the result.
      var tables = new HashSet<string>
        {
          //// Sistema
          RESOURCE_TABLE_NAME + @"TbSys_DbInfo.sql", 
          RESOURCE_TABLE_NAME + @"TbSys_EmpresaParametro.sql", 
          RESOURCE_TABLE_NAME + @"TbSys_GlobalOperPreferences.sql", 
          RESOURCE_TABLE_NAME + @"TbSys_SingleOperPreferences.sql", 
          RESOURCE_TABLE_NAME + @"TbSys_Log.sql", 
          RESOURCE_TABLE_NAME + @"TbSys_LogUsuario.sql", 
          RESOURCE_TABLE_NAME + @"TbSys_RecebimentoDadosAgendamento.sql",
          //// Financeiro
          RESOURCE_TABLE_NAME + @"TbCad_FinanceiroBanco.sql",
          RESOURCE_TABLE_NAME + @"TbCad_FinanceiroRedeCartao.sql",
          RESOURCE_TABLE_NAME + @"TbCad_FinanceiroBandeiraCartao.sql",
          RESOURCE_TABLE_NAME + @"TbCad_FinanceiroMeioPagamento.sql",
          RESOURCE_TABLE_NAME + @"TbCad_FinanceiroFormaPagamento.sql",
          RESOURCE_TABLE_NAME + @"TbCad_FinanceiroRegistradora.sql",
          RESOURCE_TABLE_NAME + @"TbCad_FinanceiroTesouraria.sql",
          RESOURCE_TABLE_NAME + @"TbCad_FinanceiroCentroCusto.sql",
          RESOURCE_TABLE_NAME + @"TbCad_FinanceiroCentroCustoGestor.sql",
          RESOURCE_TABLE_NAME + @"TbCad_FinanceiroFinanciadoraTabelaPropria.sql",
          RESOURCE_TABLE_NAME + @"TbCad_FinanceiroContaBancaria.sql",
          RESOURCE_TABLE_NAME + @"TbCad_Municipio.sql",
          //// Produto
          RESOURCE_TABLE_NAME + @"TbCad_ProdutoGrupo.sql", 
          RESOURCE_TABLE_NAME + @"TbCad_ProdutoMarca.sql",
          RESOURCE_TABLE_NAME + @"TbCad_ProdutoSecao.sql", 
          RESOURCE_TABLE_NAME + @"TbCad_Produto.sql", 
          RESOURCE_TABLE_NAME + @"TbCad_ProdutoImagem.sql", 
          RESOURCE_TABLE_NAME + @"TbCad_ProdutoTabelaPreco.sql", 
          RESOURCE_TABLE_NAME + @"TbCad_ProdutoKit.sql", 
          RESOURCE_TABLE_NAME + @"TbCad_ProdutoAdicionalCategoria.sql",
          RESOURCE_TABLE_NAME + @"TbCad_ProdutoReferencia.sql",
          //// Operador, Supervisor, Vendedor, Entregador, Cliente
          RESOURCE_TABLE_NAME + @"TbCad_Operador.sql", 
          RESOURCE_TABLE_NAME + @"TbCad_Supervisor.sql", 
          RESOURCE_TABLE_NAME + @"TbCad_Vendedor.sql", 
          RESOURCE_TABLE_NAME + @"TbCad_Entregador.sql", 
          RESOURCE_TABLE_NAME + @"TbCad_Cliente.sql",
          RESOURCE_TABLE_NAME + @"TbCad_ClienteImagem.sql",
          //// Combustíveis
          RESOURCE_TABLE_NAME + @"TbCad_AbastecimentoBico.sql", 
          //// Promoção
          RESOURCE_TABLE_NAME + @"TbCad_Promocao.sql",
          RESOURCE_TABLE_NAME + @"TbCad_PromocaoProduto.sql",
          RESOURCE_TABLE_NAME + @"TbCad_PromocaoPlano.sql",
          //// Promoção Scanntech
          RESOURCE_TABLE_NAME + @"TbCad_PromocaoScanntech.sql",
          RESOURCE_TABLE_NAME + @"TbCad_PromocaoScanntechItem.sql",
          RESOURCE_TABLE_NAME + @"TbCad_PromocaoScanntechProduto.sql",
          //// Venda
          RESOURCE_TABLE_NAME + @"TbOpr_Venda.sql", 
          RESOURCE_TABLE_NAME + @"TbOpr_VendaItem.sql", 
          RESOURCE_TABLE_NAME + @"TbOpr_VendaItemAbastecimento.sql", 
          RESOURCE_TABLE_NAME + @"TbOpr_VendaItemIngresso.sql", 
          RESOURCE_TABLE_NAME + @"TbOpr_VendaItemAdicional.sql", 
          RESOURCE_TABLE_NAME + @"TbOpr_VendaPagamento.sql", 
          RESOURCE_TABLE_NAME + @"TbOpr_VendaPagamentoParcela.sql",
          RESOURCE_TABLE_NAME + @"TbOpr_VendaPagamentoCartao.sql", 
          RESOURCE_TABLE_NAME + @"TbOpr_VendaPagamentoChequeParcela.sql", 
          RESOURCE_TABLE_NAME + @"TbOpr_VendaControleEntrega.sql", 
          RESOURCE_TABLE_NAME + @"TbOpr_VendaIdentificaConsumidor.sql", 
          RESOURCE_TABLE_NAME + @"TbOpr_VendaIdentificaVeiculo.sql",
          RESOURCE_TABLE_NAME + @"TbOpr_VendaReimpressao.sql",
          //// Atendimento
          RESOURCE_TABLE_NAME + @"TbOpr_AtendimentoTemp.sql",
          RESOURCE_TABLE_NAME + @"TbOpr_AtendimentoItemTemp.sql",
          RESOURCE_TABLE_NAME + @"TbOpr_AtendimentoMescladoTemp.sql",
          RESOURCE_TABLE_NAME + @"TbOpr_AtendimentoFaturamentoTemp.sql",
          RESOURCE_TABLE_NAME + @"TbOpr_AtendimentoFaturamentoParcelaTemp.sql",
          RESOURCE_TABLE_NAME + @"TbOpr_AtendimentoMesclado.sql",
          RESOURCE_TABLE_NAME + @"TbOpr_AtendimentoPagamento.sql", 
          RESOURCE_TABLE_NAME + @"TbOpr_AtendimentoMesaPedidoTemp.sql",
          RESOURCE_TABLE_NAME + @"TbOpr_AtendimentoItemAdicionalTemp.sql",
          //// Nfe
          RESOURCE_TABLE_NAME + @"TbOpr_Nfe.sql", 
          //// Abastecimento
          RESOURCE_TABLE_NAME + @"TbOpr_AbastecimentoTemp.sql", 
          RESOURCE_TABLE_NAME + @"TbOpr_Abastecimento.sql", 
          RESOURCE_TABLE_NAME + @"TbOpr_AbastecimentoAfericao.sql", 
          RESOURCE_TABLE_NAME + @"TbOpr_AbastecimentoEncerranteLeituraInicial.sql",
          RESOURCE_TABLE_NAME + @"TbOpr_AbastecimentoEncerranteLeituraFinal.sql", 
          RESOURCE_TABLE_NAME + @"TbOpr_AbastecimentoLeitura.sql", 
          //// Financeiro
          RESOURCE_TABLE_NAME + @"TbOpr_FinanceiroRegistradoraAbertura.sql",
          RESOURCE_TABLE_NAME + @"TbOpr_FinanceiroRegistradoraMovimentacao.sql",
          RESOURCE_TABLE_NAME + @"TbOpr_FinanceiroRegistradoraEncerranento.sql",
          RESOURCE_TABLE_NAME + @"TbOpr_FinanceiroContasReceber.sql",
          RESOURCE_TABLE_NAME + @"TbOpr_FinanceiroContasReceberBaixa.sql",
          //// Operação do sistema
          RESOURCE_TABLE_NAME + @"TbOpr_Opercao.sql",
          //// Pagamentos PDVs
          RESOURCE_TABLE_NAME + @"TbOpr_Pagamento.sql",
          RESOURCE_TABLE_NAME + @"TbOpr_PagamentoDinheiro.sql",
          RESOURCE_TABLE_NAME + @"TbOpr_PagamentoCartao.sql",
          RESOURCE_TABLE_NAME + @"TbOpr_PagamentoCheque.sql",
          RESOURCE_TABLE_NAME + @"TbOpr_PagamentoPrazo.sql",
          RESOURCE_TABLE_NAME + @"TbOpr_PagamentoVale.sql",
          //// Lançamento não fiscal
          RESOURCE_TABLE_NAME + @"TbOpr_EcfLancamentoNaoFiscal.sql",
          //// Comanda
          RESOURCE_TABLE_NAME + @"TbCad_Comanda.sql", 
          RESOURCE_TABLE_NAME + @"TbCad_LocalizacaoComanda.sql",
          //// PDV
          RESOURCE_TABLE_NAME + @"TbCad_PontoVenda.sql",
          //// Venda farmácia
          RESOURCE_TABLE_NAME + @"TbOpr_EpharmaTransacao.sql",
          RESOURCE_TABLE_NAME + @"TbOpr_EpharmaCopiaReceita.sql",
          RESOURCE_TABLE_NAME + @"TbOpr_PromocaoScanVendaTmp.sql"
        };

      // Same read-and-flatten pattern as GetPreScripts, applied to the table set.
      var allScripts = new List<string>();
      Assembly assembly = Assembly.GetExecutingAssembly();
      var entityScriptsToCreate = tables.Select(item => ResourceUtils.GetSqlScriptFromResource(assembly, item)).ToList();

      foreach (var item in entityScriptsToCreate)
      {
        allScripts.AddRange(item);
      }
      return allScripts;
    }

    #endregion

    #region Views

    /// <summary>
    /// View scripts keyed 0, 1, 2… in the order they are listed. Name is set only where the
    /// database object name differs from the file name. Firebird 2.5 identifiers are limited to 31
    /// characters, so long file names map to shortened view names.
    /// </summary>
    private Dictionary<int, BDResource> GetViewNames()
    {
      int pos = -1;
      var views = new Dictionary<int, BDResource>();

      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwCad_Cliente.sql" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwCad_ProdutoQuantidadePendente.sql" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwCad_Produto.sql" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwCad_TabelaPreco.sql" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwCad_ProdutoTabelaPreco.sql" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwCad_PromocaoProdutoPlano.sql" });
      // The file name VwCad_FinanceiroCentroCustoSangria has 34 characters. The view is therefore
      // addressed as VwCad_FinanceiroCentroCSangria (30 characters) when it is dropped.
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwCad_FinanceiroCentroCustoSangria.sql", Name = @"VwCad_FinanceiroCentroCSangria" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwOpr_FinanceiroRegistradoraAbertura.sql", Name = @"VwOpr_FinanceiroRegistraAbert" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwOpr_FinanceiroRegistradoraLancamento.sql", Name = @"VwOpr_FinanceiroRegistraLanc" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwOpr_FinanceiroRegistradoraVendasTotais.sql", Name = @"VwOpr_FinanceiroRegistVendaTtl" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwOpr_FinanceiroRegistradoraMovimentacao.sql", Name = @"VwOpr_FinanceiroRegistraMov" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwOpr_VendaItem.sql" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwOpr_VendaItemGeral.sql" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwOpr_VendaItemCancelado.sql" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwOpr_VendaItemPrecoAtacado.sql" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwOpr_VendaItemIngresso.sql" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwOpr_VendaItemAbastecimento.sql" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwOpr_VendaItemAbastecimentosTotais.sql", Name = @"VwOpr_VendaItemAbastTtl"});
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwOpr_AtendimentoTemp.sql" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwOpr_AtendimentoItemTemp.sql" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwOpr_AbastecimentoBicoMovimentacao.sql", Name = @"VwOpr_AbastecimentoBicoMov"});
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwOpr_AbastecimentoLeitura.sql" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwOpr_FinanceiroContasReceber.sql" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwOpr_FinanceiroContasReceberBaixa.sql", Name = @"VwOpr_FinanceiroContasRecBaixa"});
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwCad_Comanda.sql" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwOpr_VendaItemComanda.sql"});
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwOpr_VendaItemTotal.sql" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwOpr_AtendimentoMesaPedidoTemp.sql" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwOpr_VendaItemPromocaoScanntech.sql", Name = @"VwOpr_VendaItemPromScan" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwOpr_VendaDescontoAcrescimo.sql", Name = @"VwOpr_VendaDesctoAcrescimo" });
      views.Add(++pos, new BDResource { Resource = RESOURCE_VIEW_NAME + @"VwOpr_VendaItemComDesconto.sql" });

      return views;
    }

    /// <summary>
    /// Builds one guarded DROP VIEW statement per listed view, in descending key order (key 30 down
    /// to 0), so views are dropped in the reverse of the order GetCreateViewsScripts reads them.
    /// </summary>
    public override IList<string> GetDropViewsScripts()
    {
      var dropViewScripts = new List<string>();
      var viewNames = this.GetViewNames().OrderByDescending(x => x.Key);
      foreach(var item in viewNames)
      {
        var view = item.Value;
        var viewName = view.Name;
        // Without an explicit Name, the view name comes from the resource name. The prefix has to
        // be removed first, because GetFileNameWithoutExtension on the full dotted name would
        // strip only ".sql" and keep the namespace. Example: "…Script.Views.VwOpr_VendaItem.sql"
        // becomes "VwOpr_VendaItem.sql", then "VwOpr_VendaItem".
        if(string.IsNullOrEmpty(view.Name))
        {
          viewName = view.Resource.Replace(RESOURCE_VIEW_NAME, "");
          viewName = System.IO.Path.GetFileNameWithoutExtension(viewName);
        }

        var s = new StringBuilder();
        // An EXECUTE BLOCK is used so the existence check and the drop run together. When the view
        // is absent the block does nothing instead of failing. DDL inside PSQL has to go through
        // EXECUTE STATEMENT.
        s.Append(@"EXECUTE BLOCK AS BEGIN" + "\n ");
        // Unquoted identifiers are stored uppercase in rdb$relation_name, so the derived name is
        // uppercased before the comparison.
        s.Append(@"IF (EXISTS(SELECT 1 FROM rdb$relations WHERE rdb$relation_name = UPPER('" + viewName + @"'))) THEN BEGIN" + "\n ");
        s.Append(@"EXECUTE STATEMENT 'DROP VIEW " + viewName + @"';" + "\n ");
        s.Append(@"END" + "\n "); 
        s.Append(@"END");
        dropViewScripts.Add(s.ToString());
      }
      return dropViewScripts;
    }

    /// <summary>
    /// Reads every view resource in the order GetViewNames enumerates and flattens the statements.
    /// Explicit Name values play no part here; only the resource is used.
    /// </summary>
    public override IList<string> GetCreateViewsScripts()
    {
      var allScripts = new List<string>();
      var assembly = Assembly.GetExecutingAssembly();
      var viewNames = GetViewNames();
      var viewsScripts = viewNames.Select(item => ResourceUtils.GetSqlScriptFromResource(assembly, item.Value.Resource)).ToList();

      foreach (var item in viewsScripts)
      {
        allScripts.AddRange(item);
      }
      return allScripts;
    }

    /// <summary>
    /// Returns a single view script as raw text through GetTextFromResource rather than a statement
    /// list. This view is not among GetViewNames, so GetDropViewsScripts never drops it.
    /// </summary>
    public override string GetCreateViewProdutoComQuantidadePendenteScript()
    {
      var assembly = Assembly.GetExecutingAssembly();
      var sqlScript = ResourceUtils.GetTextFromResource(assembly, RESOURCE_VIEW_NAME + @"VwCad_ProdutoComQuantidadePendente.sql");
      return sqlScript;
    }

    #endregion

    #region Procedures

    /// <summary>
    /// Stored procedure scripts keyed 0 through 7. As with views, Name holds the shorter database
    /// identifier when the file name is too long to serve as one.
    /// </summary>
    private Dictionary<int, BDResource> GetProcedureNames()
    {
      int pos = -1;
      var procedures = new Dictionary<int, BDResource>();

      // SpRebuildIndexes is the procedure GetDatabaseRebuildIndexesScript executes, so it must be
      // created before that call works.
      procedures.Add(++pos, new BDResource { Resource = RESOURCE_PROCEDURE_NAME + @"SpRebuildIndexes.sql"});
      procedures.Add(++pos, new BDResource { Resource = RESOURCE_PROCEDURE_NAME + @"SpCad_ProdutoTabelaPrecoPadrao.sql" });
      procedures.Add(++pos, new BDResource { Resource = RESOURCE_PROCEDURE_NAME + @"SpOpr_HasDadosExportar.sql"});
      procedures.Add(++pos, new BDResource { Resource = RESOURCE_PROCEDURE_NAME + @"SpOpr_HasDadosReceberAgendado.sql", Name = @"SpOpr_HasDadosReceberAgend"});
      procedures.Add(++pos, new BDResource { Resource = RESOURCE_PROCEDURE_NAME + @"SpCad_PromocaoProdutosNaoPermitidos.sql", Name = @"SpCad_PromProdNaoPermitidos"});
      procedures.Add(++pos, new BDResource { Resource = RESOURCE_PROCEDURE_NAME + @"SpCad_PromocaoScanntechProdutoPrincipal.sql", Name = @"SpCad_PromScanProdPrincipal" });
      procedures.Add(++pos, new BDResource { Resource = RESOURCE_PROCEDURE_NAME + @"SpOpr_PromocalScanntechCalculaDesconto.sql", Name = @"SpOpr_PromScanCalculaDescto" });
      procedures.Add(++pos, new BDResource { Resource = RESOURCE_PROCEDURE_NAME + @"SpOpr_HasVendaItemPrecoAtacado.sql" });
      return procedures;
    }

    /// <summary>
    /// Mirrors GetDropViewsScripts for procedures: descending key order, names derived from the
    /// resource when Name is empty, and each drop wrapped in an existence check.
    /// </summary>
    public override IList<string> GetDropProceduresScripts()
    {
      var dropProcedureScripts = new List<string>();
      var procedureNames = GetProcedureNames().OrderByDescending(x => x.Key);
      foreach(var item in procedureNames)
      {
        var procedure = item.Value;
        var procedureName = procedure.Name;
        // Example: "…Script.Procedures.SpRebuildIndexes.sql" yields "SpRebuildIndexes" after the
        // prefix is removed and the extension is stripped.
        if(string.IsNullOrEmpty(procedure.Name))
        {
          procedureName = procedure.Resource.Replace(RESOURCE_PROCEDURE_NAME, "");
          procedureName = System.IO.Path.GetFileNameWithoutExtension(procedureName);
        }

        var s = new StringBuilder();
        s.Append(@"EXECUTE BLOCK AS BEGIN" + "\n ");
        // Unlike the view check, both sides are uppercased here, so the match ignores case in both
        // the stored and the given name.
        s.Append(@"IF (EXISTS(SELECT * from RDB$PROCEDURES SP WHERE UPPER(SP.RDB$PROCEDURE_NAME) = UPPER('" + procedureName + @"'))) THEN BEGIN" + "\n ");
        s.Append(@"EXECUTE STATEMENT 'DROP PROCEDURE " + procedureName + @"';" + "\n ");
        s.Append(@"END" + "\n ");
        s.Append(@"END");
        dropProcedureScripts.Add(s.ToString());
      }
      return dropProcedureScripts;
    }

    /// <summary>
    /// Reads and flattens the procedure resources in key order. GetDropProceduresScripts uses the
    /// same list, so a procedure added here is dropped automatically.
    /// </summary>
    public override IList<string> GetCreateProceduresScripts()
    {
      var allScripts = new List<string>();
      Assembly assembly = Assembly.GetExecutingAssembly();
      Dictionary<int, BDResource> procedureNames = this.GetProcedureNames();
      var entityScriptsToCreate = procedureNames
        .Select(item => ResourceUtils.GetSqlScriptFromResource(assembly, item.Value.Resource)).ToList();
      foreach (var item in entityScriptsToCreate)
      {
        allScripts.AddRange(item);
      }
      return allScripts;
    }

    #endregion

    #region Deprecateds

    /// <summary>
    /// The deprecated group comes from one resource. Its statement list is returned directly, with
    /// no merging.
    /// </summary>
    public override IList<string> GetDeprecatedsScripts()
    {
      Assembly assembly = Assembly.GetExecutingAssembly();
      var scripts = ResourceUtils.GetSqlScriptFromResource(assembly, RESOURCE_DEPRECATE_NAME + @"Script.sql");
      return scripts;
    }

    #endregion

    #region _| Controle de Versionamento do Banco de Dados |______________________

    /// <summary>
    /// Builds a query that returns the engine version only when it starts with the configured
    /// version. "2.5.x" becomes the prefix "2.5.", so LIKE '2.5.%' matches an engine version such
    /// as 2.5.9. An empty result means the server version does not match.
    /// </summary>
    public override String GetSgbdVersionScript()
    {
      var script = String.Format("SELECT rdb$get_context('SYSTEM', 'ENGINE_VERSION') FROM rdb$database " +
        @"WHERE rdb$get_context('SYSTEM', 'ENGINE_VERSION') LIKE '{0}%'", this.SgbdVersion.Replace("x", ""));
      return script;
    }

    /// <summary>
    /// Names the resource that creates TbSys_DbInfo, the same entry used in the table list, so the
    /// caller can create the version table on its own.
    /// </summary>
    public override string GetResourceNameDatabaseInfo()
    {
      var resourceName = RESOURCE_TABLE_NAME + @"TbSys_DbInfo.sql";
      return resourceName;
    }

    /// <summary>
    /// Two statements that must run in this order: the delete empties TbSys_DbInfo, then the insert
    /// leaves exactly one row with the new version. Running the insert alone would add a second
    /// row.
    /// </summary>
    public override IList<string> GetUpdateDatabaseInfoScripts(int databaseVersion)
    {
      var scripts = new List<string>();

      scripts.Add("DELETE FROM TbSys_DbInfo");
      // The integer is written as a quoted literal, so version 12 is stored as '12'. The check
      // query compares it the same way.
      scripts.Add(String.Format("INSERT INTO TbSys_DbInfo (Versao) VALUES ('{0}')", databaseVersion));

      return scripts;
    }

    /// <summary>
    /// Returns at least one row only when the stored version equals databaseVersion. Any other
    /// value, or an empty table, gives no rows.
    /// </summary>
    public override string GetCheckDatabaseInfoScript(int databaseVersion)
    {
      return String.Format("SELECT * FROM TbSys_DbInfo WHERE Versao = '{0}'", databaseVersion);
    }

    /// <summary>
    /// Reads the stored version. After GetUpdateDatabaseInfoScripts this is a single row.
    /// </summary>
    public override String GetDatabaseVersionScript()
    {
      return "SELECT Versao FROM TbSys_DbInfo ";
    }

    #endregion

    #region Outros

    /// <summary>
    /// Runs the SpRebuildIndexes procedure, which exists only after GetCreateProceduresScripts has
    /// been applied.
    /// </summary>
    public override string GetDatabaseRebuildIndexesScript()
    {
      return @"EXECUTE PROCEDURE SpRebuildIndexes";
    }
    /// <summary>
    /// Returns a query that yields one row holding 1 when the table exists, and no rows otherwise.
    /// The name is uppercased to match how unquoted identifiers are stored, and single quotes are
    /// doubled so they stay inside the literal. Example: "tbsys_log" becomes 'TBSYS_LOG'.
    /// </summary>
    public override String GetCheckIfTableExistsScript(string tableName)
    {
      var script = @"SELECT FIRST 1 1 FROM rdb$relations WHERE rdb$relation_name = '{0}'";
      script = String.Format(script, tableName.ToUpper().Replace("'", "''"));
      return script;
    }
    #endregion
  }
}
