/*
 * Supplies the MySQL-specific SQL used to build and version a database. It reads table, view,
 * procedure and helper-procedure scripts that are embedded as resources in the executing assembly,
 * and returns them as lists of strings through the DBResourceScript overrides. Each group of
 * scripts is named in one private list or dictionary. For views and procedures, that same list
 * drives both the create scripts and the matching DROP IF EXISTS statements. The CALL returned by
 * GetDatabaseRebuildIndexesScript relies on the helper procedures loaded by GetPreScripts. The
 * remaining methods build short queries over TbSys_DbInfo and INFORMATION_SCHEMA that read, check
 * and store the schema version.
 */
using Veltatec.Base.Utils;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace PelnoDex.PDV.Resources.DB.MySql
{
    public class MySqlDBResourceScript : DBResourceScript
    {
        /// <summary>
        /// Each prefix is joined directly to a .sql file name to form the full manifest resource
        /// name. The resource name, not the view or procedure name, is what ResourceUtils looks up
        /// in the assembly.
        /// </summary>
        private const string RESOURCE_TABLE_NAME = "PelnoDex.PDV.Resources.DB.MySql.Script.Tables.";
        private const string RESOURCE_VIEW_NAME = "PelnoDex.PDV.Resources.DB.MySql.Script.Views.";
        private const string RESOURCE_PROCEDURE_NAME = "PelnoDex.PDV.Resources.DB.MySql.Script.Procedures.";
        private const string RESOURCE_DEPRECATE_NAME = "PelnoDex.PDV.Resources.DB.MySql.Script.Deprecateds.";

        public override string ToString()
        {
            return "MySQL ResourceScript";
        }


        /// <summary>
        /// SgbdVersion is read back by GetSgbdVersionScript, which strips the "x" so that the value
        /// works as a partial match against the server's version string.
        /// </summary>
        public MySqlDBResourceScript() : base()
        {
            SgbdName = "MySQL";
            SgbdVersion = "5.7.x";
        }

        /// <summary>
        /// The keys come from ++i starting at -1, so the entries are numbered 0 to 8 in the order
        /// they are written. Inserting an entry anywhere renumbers the ones after it, with no
        /// manual key edits.
        /// </summary>
        private Dictionary<int, BDResource> GetPreScriptNames()
        {
            var i = -1;
            return new Dictionary<int, BDResource>
            {
                //Apaga e cria as funções para gerênciar as scripts
                {++i, new BDResource {Resource = RESOURCE_PROCEDURE_NAME + "SpAddColumnIfNotExists.sql"} },
                {++i, new BDResource {Resource = RESOURCE_PROCEDURE_NAME + "SpAlterColumnIfExists.sql"}},
                {++i, new BDResource {Resource = RESOURCE_PROCEDURE_NAME + "SpRenameColumnIfExists.sql"}},
                {++i, new BDResource {Resource = RESOURCE_PROCEDURE_NAME + "SpDropColumnIfExists.sql"}},
                {++i, new BDResource {Resource = RESOURCE_PROCEDURE_NAME + "SpAddIndexIfNotExists.sql"}},
                {++i, new BDResource {Resource = RESOURCE_PROCEDURE_NAME + "SpDropIndexIfExists.sql"}},
                {++i, new BDResource {Resource = RESOURCE_PROCEDURE_NAME + "SpDropTableIfTypeExists.sql"}},
                {++i, new BDResource {Resource = RESOURCE_PROCEDURE_NAME + "SpDropTableIfColumnNotExists.sql"}},
                {++i, new BDResource { Resource = RESOURCE_PROCEDURE_NAME + "SpRebuildIndexes.sql" } }
            };
        }


        /// <summary>
        /// Each helper-procedure resource can yield several strings, and they are appended to one
        /// flat list in turn. The caller gets the concatenated statements, not a list of file
        /// contents.
        /// </summary>
        public override IList<string> GetPreScripts()
        {
            var retorno = new List<string>();

            var assembly = Assembly.GetExecutingAssembly();
            var scripts = GetPreScriptNames();
            // Select is lazy, so each resource is read only when the loop reaches it. A missing or
            // failing resource surfaces at that point in the iteration.
            foreach (var resources in scripts.Select(item => ResourceUtils.GetSqlScriptFromResource(assembly, item.Value.Resource)))
                retorno.AddRange(resources);

            return retorno;
        }
        #region Tabelas

        /// <summary>
        /// The names are collected in a HashSet. If a file name is written twice, it appears only
        /// once in the set and its script is loaded a single time.
        /// </summary>
        public override IList<string> GetCreateTablesScripts()
        {
            #region Nomes das tabelas
            var arquivosOrdenados = new HashSet<string>(new[] {

            #region Tabelas do Sistema Operacional na ordem certa de criação
                //Primeiramente as tabelas do sistema
                RESOURCE_TABLE_NAME + "TbSys_DbInfo.sql", //Informações da base (versão)
                RESOURCE_TABLE_NAME + "TbSys_EmpresaParametro.sql",//Informações da empresa local
                RESOURCE_TABLE_NAME + "TbSys_GlobalOperPreferences.sql",
                RESOURCE_TABLE_NAME + "TbSys_SingleOperPreferences.sql",
                RESOURCE_TABLE_NAME + "TbSys_Log.sql",
                RESOURCE_TABLE_NAME + "TbSys_LogUsuario.sql",
                RESOURCE_TABLE_NAME + "TbSys_RecebimentoDadosAgendamento.sql",
                RESOURCE_TABLE_NAME + "TbSys_Liberacao.sql",

                //Todas as tabelas de Cadastro
                RESOURCE_TABLE_NAME + "TbCad_FinanceiroBanco.sql",
                RESOURCE_TABLE_NAME + "TbCad_FinanceiroRedeCartao.sql",
                RESOURCE_TABLE_NAME + "TbCad_FinanceiroBandeiraCartao.sql",
                RESOURCE_TABLE_NAME + "TbCad_FinanceiroMeioPagamento.sql",
                RESOURCE_TABLE_NAME + "TbCad_FinanceiroFormaPagamento.sql",

                RESOURCE_TABLE_NAME + "TbCad_FinanceiroRegistradora.sql",
                RESOURCE_TABLE_NAME + "TbCad_FinanceiroTesouraria.sql",
                RESOURCE_TABLE_NAME + "TbCad_FinanceiroCentroCusto.sql",
                RESOURCE_TABLE_NAME + "TbCad_FinanceiroCentroCustoGestor.sql",

                RESOURCE_TABLE_NAME + "TbCad_FinanceiroFinanciadoraTabelaPropria.sql",
                RESOURCE_TABLE_NAME + "TbCad_FinanceiroContaBancaria.sql",
                RESOURCE_TABLE_NAME + "TbCad_FinanceiroPortador.sql",

                RESOURCE_TABLE_NAME + "TbCad_Municipio.sql",

                ///Tabelas de Produto        
                RESOURCE_TABLE_NAME + "TbCad_ProdutoGrupo.sql",
                RESOURCE_TABLE_NAME + "TbCad_ProdutoGrupoImagem.sql",
                RESOURCE_TABLE_NAME + "TbCad_ProdutoMarca.sql",
                RESOURCE_TABLE_NAME + "TbCad_ProdutoSecao.sql",
                RESOURCE_TABLE_NAME + "TbCad_Produto.sql",
                RESOURCE_TABLE_NAME + "TbCad_ProdutoImagem.sql",
                RESOURCE_TABLE_NAME + "TbCad_ProdutoTabelaPreco.sql",
                RESOURCE_TABLE_NAME + "TbCad_TabelaPreco.sql",
                RESOURCE_TABLE_NAME + "TbCad_ProdutoKit.sql",                
                RESOURCE_TABLE_NAME + "TbCad_ProdutoAdicionalCategoria.sql",
                RESOURCE_TABLE_NAME + "TbCad_ProdutoReferencia.sql",


                ///Tabelas de Cliente e Funcionários
                RESOURCE_TABLE_NAME + "TbCad_Operador.sql",
                RESOURCE_TABLE_NAME + "TbCad_Supervisor.sql",
                RESOURCE_TABLE_NAME + "TbCad_Vendedor.sql",
                RESOURCE_TABLE_NAME + "TbCad_Entregador.sql",
                RESOURCE_TABLE_NAME + "TbCad_Cliente.sql",
                RESOURCE_TABLE_NAME + "TbCad_ClienteImagem.sql",

                ///Postos de combustíveis
                RESOURCE_TABLE_NAME + "TbCad_AbastecimentoBico.sql",

                ///Promoções
                RESOURCE_TABLE_NAME + "TbCad_Promocao.sql",
                RESOURCE_TABLE_NAME + "TbCad_PromocaoProduto.sql",
                RESOURCE_TABLE_NAME + "TbCad_PromocaoPlano.sql",
                
                RESOURCE_TABLE_NAME + "TbCad_PromocaoScanntech.sql",
                RESOURCE_TABLE_NAME + "TbCad_PromocaoScanntechItem.sql",
                RESOURCE_TABLE_NAME + "TbCad_PromocaoScanntechProduto.sql",

                ///Biometria de clientes
                RESOURCE_TABLE_NAME + "TbCad_Biometria.sql",
                RESOURCE_TABLE_NAME + "TbCad_CanalVenda.sql",

                ///Tabelas da Venda (Operações)
                RESOURCE_TABLE_NAME + "TbOpr_Venda.sql",
                RESOURCE_TABLE_NAME + "TbOpr_VendaItem.sql",
                RESOURCE_TABLE_NAME + "TbOpr_VendaItemAbastecimento.sql",
                RESOURCE_TABLE_NAME + "TbOpr_VendaItemIngresso.sql",
                RESOURCE_TABLE_NAME + "TbOpr_VendaItemAdicional.sql",
                RESOURCE_TABLE_NAME + "TbOpr_VendaPagamento.sql",
                RESOURCE_TABLE_NAME + "TbOpr_VendaPagamentoParcela.sql",
                RESOURCE_TABLE_NAME + "TbOpr_VendaPagamentoCartao.sql",
                RESOURCE_TABLE_NAME + "TbOpr_VendaPagamentoChequeParcela.sql",
                RESOURCE_TABLE_NAME + "TbOpr_VendaControleEntrega.sql",
                RESOURCE_TABLE_NAME + "TbOpr_VendaIdentificaConsumidor.sql",
                RESOURCE_TABLE_NAME + "TbOpr_VendaIdentificaVeiculo.sql",
                RESOURCE_TABLE_NAME + "TbOpr_VendaReimpressao.sql",

                ///Atendimento
                RESOURCE_TABLE_NAME + "TbOpr_AtendimentoTemp.sql",
                RESOURCE_TABLE_NAME + "TbOpr_AtendimentoItemTemp.sql",
                RESOURCE_TABLE_NAME + "TbOpr_AtendimentoMescladoTemp.sql",
                RESOURCE_TABLE_NAME + "TbOpr_AtendimentoFaturamentoTemp.sql",
                RESOURCE_TABLE_NAME + "TbOpr_AtendimentoFaturamentoParcelaTemp.sql",
                RESOURCE_TABLE_NAME + "TbOpr_AtendimentoMesclado.sql",

                RESOURCE_TABLE_NAME + "TbOpr_AtendimentoPagamento.sql",

                RESOURCE_TABLE_NAME + "TbOpr_AtendimentoMesaPedidoTemp.sql",

                RESOURCE_TABLE_NAME + "TbOpr_AtendimentoItemAdicionalTemp.sql",

                ///Nota Fiscal
                RESOURCE_TABLE_NAME + "TbOpr_Nfe.sql",

                ///Abastecimento
                RESOURCE_TABLE_NAME + "TbOpr_AbastecimentoTemp.sql",
                RESOURCE_TABLE_NAME + "TbOpr_Abastecimento.sql",
                RESOURCE_TABLE_NAME + "TbOpr_AbastecimentoAfericao.sql",
                RESOURCE_TABLE_NAME + "TbOpr_AbastecimentoEncerranteLeituraInicial.sql",
                RESOURCE_TABLE_NAME + "TbOpr_AbastecimentoEncerranteLeituraFinal.sql",
                RESOURCE_TABLE_NAME + "TbOpr_AbastecimentoLeitura.sql",

                ///Financeiro
                RESOURCE_TABLE_NAME + "TbOpr_FinanceiroRegistradoraAbertura.sql",
                RESOURCE_TABLE_NAME + "TbOpr_FinanceiroRegistradoraMovimentacao.sql",
                RESOURCE_TABLE_NAME + "TbOpr_FinanceiroRegistradoraEncerranento.sql",
                RESOURCE_TABLE_NAME + "TbOpr_FinanceiroContasReceber.sql",
                RESOURCE_TABLE_NAME + "TbOpr_FinanceiroContasReceberBaixa.sql",

                ///Operações Financeiro
                RESOURCE_TABLE_NAME + "TbOpr_Opercao.sql",
                RESOURCE_TABLE_NAME + "TbOpr_Pagamento.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PagamentoDinheiro.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PagamentoCartao.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PagamentoCheque.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PagamentoPrazo.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PagamentoVale.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PagamentoCredito.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PagamentoPix.sql",
                
                RESOURCE_TABLE_NAME + "TbOpr_EcfLancamentoNaoFiscal.sql",

                RESOURCE_TABLE_NAME + "TbCad_Comanda.sql",
                RESOURCE_TABLE_NAME + "TbCad_LocalizacaoComanda.sql",
                RESOURCE_TABLE_NAME + "TbCad_PontoVenda.sql",

                ///TransacaoEpharma
                RESOURCE_TABLE_NAME + "TbOpr_EpharmaTransacao.sql",
                RESOURCE_TABLE_NAME + "TbOpr_EpharmaCopiaReceita.sql",

                //PromocaoScanntech
                RESOURCE_TABLE_NAME + "TbOpr_PromocaoScanVendaTmp.sql",

                //ZéDelívery
                RESOURCE_TABLE_NAME + "TbOpr_ZeDeliveryPedidoAceito.sql",
                RESOURCE_TABLE_NAME + "TbOpr_ZeDeliveryPedidoAceitoItem.sql",

            #endregion
            });
            #endregion

            var result = new List<string>();

            // Every table resource goes through the same helper as the other groups, and its
            // strings are appended to the result one resource after another.
            var assembly = Assembly.GetExecutingAssembly();
            foreach (var resources in arquivosOrdenados.Select(item => ResourceUtils.GetSqlScriptFromResource(assembly, item)))
                result.AddRange(resources);

            return result;
        }
        #endregion

        #region Views
        /// <summary>
        /// Name is set only where the view name used when dropping differs from the file name, for
        /// example VwOpr_FinanceiroRegistradoraLancamento.sql with Name
        /// VwOpr_FinanceiroRegistraLanc. GetCreateViewsScripts reads only Resource, so Name affects
        /// nothing but GetDropViewsScripts.
        /// </summary>
        private Dictionary<int, BDResource> GetViewNames()
        {
            var i = -1;
            return new Dictionary<int, BDResource>
            {
                {++i, new BDResource {Resource = RESOURCE_VIEW_NAME + "VwCad_Cliente.sql"} },
                {++i, new BDResource {Resource = RESOURCE_VIEW_NAME + "VwCad_ProdutoQuantidadePendente.sql"} },
                {++i, new BDResource {Resource = RESOURCE_VIEW_NAME + "VwCad_Produto.sql"} },
                {++i, new BDResource {Resource = RESOURCE_VIEW_NAME + "VwCad_ProdutoTabelaPreco.sql"} },
                {++i, new BDResource {Resource = RESOURCE_VIEW_NAME + "VwCad_PromocaoProdutoPlano.sql"} },
                
                {++i, new BDResource {Resource = RESOURCE_VIEW_NAME + "VwCad_FinanceiroContaBancariaPix.sql", }},
                {++i, new BDResource {Resource = RESOURCE_VIEW_NAME + "VwCad_FinanceiroCentroCustoSangria.sql", Name = "VwCad_FinanceiroCentroCSangria"}},
                
                {++i, new BDResource {Resource = RESOURCE_VIEW_NAME + "VwOpr_FinanceiroRegistradoraAbertura.sql", Name = "VwOpr_FinanceiroRegistraAbert"}},
                {++i, new BDResource {Resource = RESOURCE_VIEW_NAME + "VwOpr_FinanceiroRegistradoraLancamento.sql", Name = "VwOpr_FinanceiroRegistraLanc"}},
                {++i, new BDResource {Resource = RESOURCE_VIEW_NAME + "VwOpr_FinanceiroRegistradoraVendasTotais.sql", Name = "VwOpr_FinanceiroRegistVendaTtl"}},
                {++i, new BDResource {Resource = RESOURCE_VIEW_NAME + "VwOpr_FinanceiroRegistradoraMovimentacao.sql", Name = "VwOpr_FinanceiroRegistraMov"} },
                
                
                {++i, new BDResource {Resource = RESOURCE_VIEW_NAME + "VwOpr_VendaItem.sql"} },
                {++i, new BDResource {Resource = RESOURCE_VIEW_NAME + "VwOpr_VendaItemGeral.sql"} },
                {++i, new BDResource {Resource = RESOURCE_VIEW_NAME + "VwOpr_VendaItemCancelado.sql" }},
                {++i, new BDResource {Resource = RESOURCE_VIEW_NAME + "VwOpr_VendaItemIngresso.sql" }},
                {++i, new BDResource {Resource = RESOURCE_VIEW_NAME + "VwOpr_VendaItemAbastecimento.sql" }},
                {++i, new BDResource {Resource = RESOURCE_VIEW_NAME + "VwOpr_VendaItemAbastecimentoPagamentoTotal.sql" }},
                
                {++i, new BDResource {Resource = RESOURCE_VIEW_NAME + "VwOpr_AtendimentoTemp.sql" }},
                {++i, new BDResource {Resource = RESOURCE_VIEW_NAME + "VwOpr_AtendimentoItemTemp.sql" }},
                
                {++i, new BDResource {Resource = RESOURCE_VIEW_NAME + "VwOpr_AbastecimentoBicoMovimentacao.sql" , Name = "VwOpr_AbastecimentoBicoMov"} },
                {++i, new BDResource {Resource = RESOURCE_VIEW_NAME + "VwOpr_AbastecimentoLeitura.sql" }},
                {++i, new BDResource {Resource = RESOURCE_VIEW_NAME + "VwOpr_AbastecimentoAfericaoTotal.sql" }},

                {++i, new BDResource { Resource = RESOURCE_VIEW_NAME + "VwOpr_FinanceiroContasReceber.sql", }},
                {++i, new BDResource { Resource = RESOURCE_VIEW_NAME + "VwOpr_FinanceiroContasReceberBaixa.sql", Name = "VwOpr_FinanceiroContasRecBaixa"}},

                {++i, new BDResource { Resource = RESOURCE_VIEW_NAME + "VwCad_Comanda.sql", }},

                {++i, new BDResource { Resource = RESOURCE_VIEW_NAME + "VwOpr_VendaItemComanda.sql", }},
                
                {++i, new BDResource { Resource = RESOURCE_VIEW_NAME + "VwOpr_VendaItemTotal.sql", }},
                {++i, new BDResource {Resource = RESOURCE_VIEW_NAME + "VwOpr_AtendimentoMesaPedidoTemp.sql" }},
                
                {++i, new BDResource { Resource = RESOURCE_VIEW_NAME + "VwOpr_VendaItemPromocaoScanntech.sql", Name = "VwOpr_VendaItemPromScan"} },
                {++i, new BDResource { Resource = RESOURCE_VIEW_NAME + "VwOpr_VendaDescontoAcrescimo.sql", Name = "VwOpr_VendaDesctoAcrescimo"} },
                
                {++i, new BDResource { Resource = RESOURCE_VIEW_NAME + "VwOpr_VendaItemComDesconto.sql" } },
                {++i, new BDResource { Resource = RESOURCE_VIEW_NAME + "VwOpr_VendaPagamentoPix.sql" } }
            };
        }

        public override IList<string> GetDropViewsScripts()
        {
            var result = new List<string>();
            // Entries are visited by descending key, so the last view listed is dropped first and
            // VwCad_Cliente (key 0) last. This keeps a view listed later, which may select from an
            // earlier one, from outliving it during the drop.
            foreach (var resourceName in from x in GetViewNames().OrderByDescending(x => x.Key) select x.Value)
            {
                var name = resourceName.Name;
                if (string.IsNullOrEmpty(name))
                {
                    // Without an explicit Name, the object name is the resource name minus the
                    // prefix and extension. For example,
                    // "PelnoDex.PDV.Resources.DB.MySql.Script.Views.VwOpr_VendaItem.sql" gives
                    // "VwOpr_VendaItem".
                    name = resourceName.Resource.Replace(RESOURCE_VIEW_NAME, "");
                    name = Path.GetFileNameWithoutExtension(name);
                }
                // With an explicit Name, the statement uses it as is. For example, the entry for
                // VwCad_FinanceiroCentroCustoSangria.sql produces "DROP VIEW IF EXISTS
                // VwCad_FinanceiroCentroCSangria;". IF EXISTS lets this run against a database
                // where the view was never created.
                result.Add("DROP VIEW IF EXISTS " + name + ";");
            }
            return result;
        }

        public override IList<string> GetCreateViewsScripts()
        {
            var result = new List<string>();

            var assembly = Assembly.GetExecutingAssembly();
            var scripts = GetViewNames();
            // Views are created from the same dictionary that the drop method reverses, so adding
            // a view to GetViewNames is enough for it to be both created and dropped.
            foreach (var resources in scripts.Select(item => ResourceUtils.GetSqlScriptFromResource(assembly, item.Value.Resource)))
                result.AddRange(resources);

            return result;
        }

        /// <summary>
        /// This script is returned as a single text string and is not part of GetViewNames. It is
        /// therefore neither created by GetCreateViewsScripts nor dropped by GetDropViewsScripts.
        /// Note that it is a different file from VwCad_ProdutoQuantidadePendente.sql.
        /// </summary>
        public override string GetCreateViewProdutoComQuantidadePendenteScript()
        {
            var assembly = Assembly.GetExecutingAssembly();
            return ResourceUtils.GetTextFromResource(assembly, RESOURCE_VIEW_NAME + "VwCad_ProdutoComQuantidadePendente.sql");
        }
        #endregion

        #region Procedures
        /// <summary>
        /// None of these entries sets Name, so every drop statement uses the file name. The helper
        /// procedures from GetPreScriptNames are not listed here and are not dropped by
        /// GetDropProceduresScripts.
        /// </summary>
        private Dictionary<int, BDResource> GetProcedureNames()
        {
            var i = -1;
            return new Dictionary<int, BDResource>
            {
                {++i, new BDResource { Resource = RESOURCE_PROCEDURE_NAME + "SpOpr_HasDadosExportar.sql" } },
                {++i, new BDResource { Resource = RESOURCE_PROCEDURE_NAME + "SpCad_PromocaoProdutosNaoPermitidos.sql" } },
                {++i, new BDResource { Resource = RESOURCE_PROCEDURE_NAME + "SpOpr_PromocaoScanntechCalculaDesconto.sql" } },
                {++i, new BDResource { Resource = RESOURCE_PROCEDURE_NAME + "SpOpr_HasVendaItemPrecoAtacado.sql" } },
                {++i, new BDResource { Resource = RESOURCE_PROCEDURE_NAME + "SpOpr_VendaItemPrecoAtacado.sql" } },
                
                {++i, new BDResource { Resource = RESOURCE_PROCEDURE_NAME + "SpOpr_FinanceiroRegistradoraAberturaOuEncerramentoExportar.sql" } },
                {++i, new BDResource { Resource = RESOURCE_PROCEDURE_NAME + "SpOpr_UltimaData.sql" } },
                
                {++i, new BDResource { Resource = RESOURCE_PROCEDURE_NAME + "SpOpr_VendaItemComTabelaPrecoFormaPagamento.sql" } }
            };
        }

        public override IList<string> GetDropProceduresScripts()
        {
            var result = new List<string>();
            // Unlike the view drops, this loop applies no ordering by key and visits the
            // dictionary as it enumerates.
            foreach (var resourceName in from x in GetProcedureNames() select x.Value)
            {
                var name = resourceName.Name;
                if (string.IsNullOrEmpty(name))
                {
                    // The rule is the same as for views, applied to the procedure prefix. For
                    // example,
                    // "PelnoDex.PDV.Resources.DB.MySql.Script.Procedures.SpOpr_UltimaData.sql"
                    // becomes "SpOpr_UltimaData".
                    name = resourceName.Resource.Replace(RESOURCE_PROCEDURE_NAME, "");
                    name = Path.GetFileNameWithoutExtension(name);
                }
                result.Add("DROP PROCEDURE IF EXISTS " + name + ";");
            }
            return result;
        }

        public override IList<string> GetCreateProceduresScripts()
        {
            var result = new List<string>();

            var assembly = Assembly.GetExecutingAssembly();
            var scripts = GetProcedureNames();
            // Each procedure resource may return several strings, for instance a definition split
            // into more than one statement. All of them are added in sequence.
            foreach (var resources in scripts.Select(item => ResourceUtils.GetSqlScriptFromResource(assembly, item.Value.Resource)))
                result.AddRange(resources);

            return result;
        }

        #endregion

        #region Deprecateds

        public override IList<string> GetDeprecatedsScripts()
        {
            var assembly = Assembly.GetExecutingAssembly();
            // The whole deprecated set lives in one resource, and the helper's list is returned
            // directly without copying.
            return ResourceUtils.GetSqlScriptFromResource(assembly, RESOURCE_DEPRECATE_NAME + "Script.sql");
        }
        #endregion

        //Metódos de controle de versão do banco de dados
        public override string GetSgbdVersionScript()
        {
            // "5.7.x" becomes "5.7.", which gives LIKE '%5.7.%'. A server reporting "5.7.33-log"
            // returns one row, while "8.0.30" returns none, so an empty result means the version
            // is unsupported.
            return $"SELECT * FROM (SELECT Version() AS v) AS tmp WHERE v LIKE '%{SgbdVersion.Replace("x", "")}%'";
        }

        public override string GetResourceNameDatabaseInfo()
        {
            // This is the same resource that heads the table list in GetCreateTablesScripts, so
            // the version table can be created on its own before the full schema.
            return RESOURCE_TABLE_NAME + "TbSys_DbInfo.sql";
        }

        /// <summary>
        /// The DELETE has to run before the INSERT. Otherwise older rows would remain next to the
        /// new one and GetDatabaseVersionScript would return several versions. For example, version
        /// 42 yields "INSERT INTO TbSys_DbInfo (Versao) VALUES ('42')".
        /// </summary>
        public override IList<string> GetUpdateDatabaseInfoScripts(int databaseVersion)
        {
            return new List<string>
            {
                "DELETE FROM TbSys_DbInfo",
                string.Format("INSERT INTO TbSys_DbInfo (Versao) VALUES ('{0}')", databaseVersion)
            };
        }

        public override string GetCheckDatabaseInfoScript(int databaseVersion)
        {
            // The int is written as a quoted literal, matching how GetUpdateDatabaseInfoScripts
            // stores it. A returned row means the stored version equals databaseVersion, and an
            // empty result means it does not.
            return string.Format("SELECT * FROM TbSys_DbInfo WHERE Versao = '{0}'", databaseVersion);
        }

        public override string GetDatabaseVersionScript()
        {
            // This returns every Versao row. After GetUpdateDatabaseInfoScripts has run, the table
            // holds exactly one row.
            return "SELECT Versao FROM TbSys_DbInfo ";
        }

        public override string GetDatabaseRebuildIndexesScript()
        {
            // The CALL works only once SpRebuildIndexes exists, and its script is among the
            // resources loaded by GetPreScripts.
            return "CALL SpRebuildIndexes";
        }

        public override string GetCheckIfTableExistsScript(string tableName)
        {
            // The name goes into a quoted literal, so MySQL's backslash escape character is
            // doubled and each single quote is doubled. For example, O'Tab\1 becomes O''Tab\\1. A
            // null tableName stays null and interpolates as an empty literal.
            var nomeTabela = tableName?.Replace("\\", "\\\\").Replace("'", "''");
            // DATABASE() limits the lookup to the current schema, so a table with the same name in
            // another schema does not count. LIMIT 1 returns at most one row, and any row means
            // the table exists.
            return $"SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = '{nomeTabela}' LIMIT 1;";
        }
    }
}
