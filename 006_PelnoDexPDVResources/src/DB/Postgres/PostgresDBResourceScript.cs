/*
 * Supplies the PostgreSQL SQL for creating and versioning a database. Table, view and procedure
 * scripts and a deprecated-objects script come from resources embedded in this assembly. One extra
 * view script is returned as raw text. Inline queries test the server version and read or replace
 * the stored schema version. Each loader pairs the executing assembly with a full resource name
 * built from the Postgres prefixes and flattens the per-resource lists into one list. SgbdVersion,
 * set in the constructor, shapes the LIKE pattern of the server check, and the version queries all
 * target TbSys_DbInfo. Drop scripts, GetCheckIfTableExistsScript and
 * GetDatabaseRebuildIndexesScript keep the base class's empty results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Resources.Utils;

namespace PelnoDex.PDV.Resources.DB.Postgres
{
    public class PostgresDBResourceScript : DBResourceScript
    {
        /// <summary>
        /// The prefixes point at the Postgres folder, so scripts with the same file names as the
        /// Firebird ones are separate resources. For example, TbCad_Mesa.sql is read from
        /// PelnoDex.PDV.Resources.DB.Postgres.Script.Tables.TbCad_Mesa.sql.
        /// </summary>
        private const string RESOURCE_TABLE_NAME = ASSEMBLE_NAMESPACE + "Postgres.Script.Tables.";
        private const string RESOURCE_VIEW_NAME = ASSEMBLE_NAMESPACE + "Postgres.Script.Views.";
        private const string RESOURCE_PROCEDURE_NAME = ASSEMBLE_NAMESPACE + "Postgres.Script.Procedures.";
        private const string RESOURCE_DEPRECATE_NAME = ASSEMBLE_NAMESPACE + "Postgres.Script.Deprecateds.";

        #region Constructors

        public override string ToString() => "PostgreSQL ResourceScript";

        /// <summary>
        /// GetSgbdVersionScript removes the "x" from SgbdVersion, leaving "9.4." as the text
        /// matched against the server's version string.
        /// </summary>
        public PostgresDBResourceScript()
        {
            SgbdName = "PostgreSQL";
            SgbdVersion = "9.4.x";
        }

        #endregion

        #region Methods

        /// <summary>
        /// Lists the same table resources as the Firebird provider but reads them from the Postgres
        /// folder. The HashSet means a name listed twice is loaded once, and each file's result is
        /// appended in turn to one flat list.
        /// </summary>
        public override IList<string> GetCreateTablesScripts()
        {
            var names = new HashSet<string>
            {
                RESOURCE_TABLE_NAME + "TbSys_DbInfo.sql",
                RESOURCE_TABLE_NAME + "TbSys_EmpresaParametro.sql",
                RESOURCE_TABLE_NAME + "TbSys_GlobalOperPreferences.sql",
                RESOURCE_TABLE_NAME + "TbSys_SingleOperPreferences.sql",
                RESOURCE_TABLE_NAME + "TbSys_Log.sql",
                RESOURCE_TABLE_NAME + "TbSys_RecebimentoDadosAgendamento.sql",

                RESOURCE_TABLE_NAME + "TbCad_FinanceiroBanco.sql",
                RESOURCE_TABLE_NAME + "TbCad_FinanceiroRedeCartao.sql",
                RESOURCE_TABLE_NAME + "TbCad_FinanceiroBandeiraCartao.sql",
                RESOURCE_TABLE_NAME + "TbCad_FinanceiroMeioPagamento.sql",
                RESOURCE_TABLE_NAME + "TbCad_FinanceiroFormaPagamento.sql",
                RESOURCE_TABLE_NAME + "TbCad_FinanceiroRegistradora.sql",
                RESOURCE_TABLE_NAME + "TbCad_FinanceiroTesouraria.sql",
                RESOURCE_TABLE_NAME + "TbCad_FinanceiroCentroCusto.sql",
                RESOURCE_TABLE_NAME + "TbCad_FinanceiroFinanciadoraTabelaPropria.sql",
                RESOURCE_TABLE_NAME + "TbCad_Municipio.sql",
                RESOURCE_TABLE_NAME + "TbCad_ProdutoGrupo.sql",
                RESOURCE_TABLE_NAME + "TbCad_ProdutoMarca.sql",
                RESOURCE_TABLE_NAME + "TbCad_ProdutoSecao.sql",
                RESOURCE_TABLE_NAME + "TbCad_Produto.sql",
                RESOURCE_TABLE_NAME + "TbCad_ProdutoImagem.sql",
                RESOURCE_TABLE_NAME + "TbCad_ProdutoTabelaPreco.sql",
                RESOURCE_TABLE_NAME + "TbCad_ProdutoKit.sql",
                RESOURCE_TABLE_NAME + "TbOpr_ProdutoBaixaTemp.sql",
                RESOURCE_TABLE_NAME + "TbCad_ProdutoAdicionalCategoria.sql",
                RESOURCE_TABLE_NAME + "TbCad_Operador.sql",
                RESOURCE_TABLE_NAME + "TbCad_Supervisor.sql",
                RESOURCE_TABLE_NAME + "TbCad_Vendedor.sql",
                RESOURCE_TABLE_NAME + "TbCad_Cliente.sql",
                RESOURCE_TABLE_NAME + "TbCad_ClienteImagem.sql",
                RESOURCE_TABLE_NAME + "TbCad_AbastecimentoBico.sql",
                RESOURCE_TABLE_NAME + "TbCad_EcfIdentificacao.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PafReducaoZDetalhe.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PafReducaoZRelacao.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PafDocumentoEmitido.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PafDocumentoEmitidoPagamento.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PafDavEmitidoTemp.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PafDavEmitidoTempItem.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PafTotalDiarioMeioPagamento.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PafEstoqueMovimento.sql",
                RESOURCE_TABLE_NAME + "TbOpr_Venda.sql",
                RESOURCE_TABLE_NAME + "TbOpr_VendaItem.sql",
                RESOURCE_TABLE_NAME + "TbOpr_VendaItemAbastecimento.sql",
                RESOURCE_TABLE_NAME + "TbOpr_VendaItemIngresso.sql",
                RESOURCE_TABLE_NAME + "TbOpr_VendaPagamento.sql",
                RESOURCE_TABLE_NAME + "TbOpr_VendaPagamentoParcela.sql",
                RESOURCE_TABLE_NAME + "TbOpr_VendaPagamentoCartao.sql",
                RESOURCE_TABLE_NAME + "TbOpr_VendaPagamentoChequeParcela.sql",
                RESOURCE_TABLE_NAME + "TbOpr_VendaControleEntrega.sql",
                RESOURCE_TABLE_NAME + "TbOpr_VendaIdentificaConsumidor.sql",
                RESOURCE_TABLE_NAME + "TbOpr_VendaIdentificaVeiculo.sql",
                RESOURCE_TABLE_NAME + "TbOpr_VendaReimpressao.sql",
                RESOURCE_TABLE_NAME + "TbOpr_AtendimentoTemp.sql",
                RESOURCE_TABLE_NAME + "TbOpr_AtendimentoItemTemp.sql",
                RESOURCE_TABLE_NAME + "TbOpr_AtendimentoMescladoTemp.sql",
                RESOURCE_TABLE_NAME + "TbOpr_AtendimentoFaturamentoTemp.sql",
                RESOURCE_TABLE_NAME + "TbOpr_AtendimentoFaturamentoParcelaTemp.sql",
                RESOURCE_TABLE_NAME + "TbOpr_AtendimentoMesclado.sql",
                RESOURCE_TABLE_NAME + "TbOpr_AtendimentoPagamento.sql",
                RESOURCE_TABLE_NAME + "TbOpr_AtendimentoMesaPedidoTemp.sql",
                RESOURCE_TABLE_NAME + "TbOpr_AtendimentoItemAdicTemp.sql",
                RESOURCE_TABLE_NAME + "TbOpr_Nfe.sql",
                RESOURCE_TABLE_NAME + "TbOpr_AbastecimentoTemp.sql",
                RESOURCE_TABLE_NAME + "TbOpr_Abastecimento.sql",
                RESOURCE_TABLE_NAME + "TbOpr_AbastecimentoAfericao.sql",
                RESOURCE_TABLE_NAME + "TbOpr_AbastecimentoEncerranteLeituraInicial.sql",
                RESOURCE_TABLE_NAME + "TbOpr_AbastecimentoEncerranteLeituraFinal.sql",
                RESOURCE_TABLE_NAME + "TbOpr_FinanceiroRegistradoraAbertura.sql",
                RESOURCE_TABLE_NAME + "TbOpr_FinanceiroRegistradoraMovimentacao.sql",
                RESOURCE_TABLE_NAME + "TbOpr_FinanceiroRegistradoraEncerranento.sql",
                RESOURCE_TABLE_NAME + "TbOpr_FinanceiroContasReceber.sql",
                RESOURCE_TABLE_NAME + "TbOpr_FinanceiroContasReceberBaixa.sql",
                RESOURCE_TABLE_NAME + "TbOpr_Opercao.sql",
                RESOURCE_TABLE_NAME + "TbOpr_Pagamento.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PagamentoDinheiro.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PagamentoCartao.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PagamentoCheque.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PagamentoPrazo.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PagamentoVale.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PafNfConsumidorTemp.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PafNfConsumidorTempItem.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PafNfConsumidorTempPagamento.sql",
                RESOURCE_TABLE_NAME + "TbOpr_PafTrocoPagamentoCartao.sql",
                RESOURCE_TABLE_NAME + "TbOpr_EcfLancamentoNaoFiscal.sql",
                RESOURCE_TABLE_NAME + "TbCad_Mesa.sql",
                RESOURCE_TABLE_NAME + "TbCad_PontoVenda.sql"
            };

            // Collects the results of every table resource; it stays a single list of strings
            // however many files contribute.
            var result = new List<string>();
            var assembly = Assembly.GetExecutingAssembly();
            // The LINQ Select is lazy, so each file is loaded only as the loop reaches it. If one
            // load throws, the results gathered so far are discarded with the method.
            foreach (var list in names.Select(item => ResourceUtils.GetSqlScriptFromResource(assembly, item)))
                result.AddRange(list);

            return result;
        }

        #region Views

        /// <summary>
        /// Builds the view list, with 23 entries keyed 0 to 22. VwCad_Cliente is 0,
        /// VwOpr_FinanceiroRegistradoraVendasTotais is 7 and VwOpr_VendaItemMesa is 22. Compared
        /// with the Firebird list, it has no Troco or TratamentDados view, and the VendasTotais
        /// entry has a different Name.
        /// </summary>
        private Dictionary<int, BDResource> GetViewNames()
        {
            // Starting at -1 makes the first ++count yield key 0. Each later entry gets the next
            // integer, so keys stay unique and follow listing order.
            var count = -1;
            var result = new Dictionary<int, BDResource>
            {
                { ++count, new BDResource
                    {
                        Resource = RESOURCE_VIEW_NAME + "VwCad_Cliente.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Resource = RESOURCE_VIEW_NAME + "VwCad_Produto.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Resource = RESOURCE_VIEW_NAME + "VwCad_TabelaPreco.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Name = "VwCad_FinanceiroCentroCSangria",
                        Resource = RESOURCE_VIEW_NAME + "VwCad_FinanceiroCentroCustoSangria.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Name = "VwOpr_FinanceiroRegistraAbert",
                        Resource = RESOURCE_VIEW_NAME + "VwOpr_FinanceiroRegistradoraAbertura.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Name = "VwOpr_FinanceiroRegistraMovConf",
                        Resource = RESOURCE_VIEW_NAME + "VwOpr_FinanceiroRegistradoraMovimentacaoConferencia.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Name = "VwOpr_FinanceiroRegistraLanc",
                        Resource = RESOURCE_VIEW_NAME + "VwOpr_FinanceiroRegistradoraLancamento.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Name = "VwOpr_FinanceiroRegistVendaTtl",
                        Resource = RESOURCE_VIEW_NAME + "VwOpr_FinanceiroRegistradoraVendasTotais.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Name = "VwOpr_FinanceiroRegistraMov",
                        Resource = RESOURCE_VIEW_NAME + "VwOpr_FinanceiroRegistradoraMovimentacao.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Resource = RESOURCE_VIEW_NAME + "VwOpr_VendaItem.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Resource = RESOURCE_VIEW_NAME + "VwOpr_VendaItemCancelado.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Resource = RESOURCE_VIEW_NAME + "VwOpr_VendaItemPrecoAtacado.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Resource = RESOURCE_VIEW_NAME + "VwOpr_VendaItemIngresso.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Name = "VwOpr_VendaItemTotParcial",
                        Resource = RESOURCE_VIEW_NAME + "VwOpr_VendaItemTotalizadorParcial.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Resource = RESOURCE_VIEW_NAME + "VwOpr_VendaItemAbastecimento.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Resource = RESOURCE_VIEW_NAME + "VwOpr_AtendimentoTemp.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Resource = RESOURCE_VIEW_NAME + "VwOpr_AtendimentoItemTemp.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Name = "VwOpr_PafTotalDiarioMeioPag",
                        Resource = RESOURCE_VIEW_NAME + "VwOpr_PafTotalDiarioMeioPagamento.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Name = "VwOpr_PafTotalVendasCpfCnpj",
                        Resource = RESOURCE_VIEW_NAME + "VwOpr_PafTotalVendasPorCpfCnpj.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Name = "VwOpr_AbastecimentoBicoMov",
                        Resource = RESOURCE_VIEW_NAME + "VwOpr_AbastecimentoBicoMovimentacao.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Resource = RESOURCE_VIEW_NAME + "VwOpr_FinanceiroContasReceber.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Resource = RESOURCE_VIEW_NAME + "VwCad_Mesa.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Resource = RESOURCE_VIEW_NAME + "VwOpr_VendaItemMesa.sql"
                    }
                }
            };

            return result;
        }

        /// <summary>
        /// Empty, like the base, so no view drop statements are produced.
        /// </summary>
        public override IList<string> GetDropViewsScripts() => new string[0];

        /// <summary>
        /// Concatenates the scripts of every view in GetViewNames. VwCad_ProdutoQuantidadePendente
        /// is not in that list; GetCreateViewProdutoComQuantidadePendenteScript serves it
        /// separately.
        /// </summary>
        public override IList<string> GetCreateViewsScripts()
        {
            var result = new List<string>();
            var assembly = Assembly.GetExecutingAssembly();
            var views = GetViewNames();
            // Only Value.Resource is used. Keys and Name are not read here.
            foreach (var list in from item in views
                                 select ResourceUtils.GetSqlScriptFromResource(assembly, item.Value.Resource))
                result.AddRange(list);

            return result;
        }

        /// <summary>
        /// Returns the whole file as one string through GetTextFromResource instead of a list. The
        /// Firebird provider does not override this member and returns string.Empty.
        /// </summary>
        public override string GetCreateViewProdutoComQuantidadePendenteScript()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var result = ResourceUtils.GetTextFromResource(assembly, RESOURCE_VIEW_NAME + "VwCad_ProdutoQuantidadePendente.sql");

            return result;
        }
        #endregion
        #region Procedures

        /// <summary>
        /// One procedure entry, key 0, using the same counter scheme as GetViewNames.
        /// </summary>
        private Dictionary<int, BDResource> GetProcedureNames()
        {
            var count = -1;
            var result = new Dictionary<int, BDResource>
            {
                { ++count, new BDResource
                    {
                        Resource = RESOURCE_PROCEDURE_NAME + "SpCad_ProdutoTabelaPrecoPadrao.sql"
                    }
                }
            };

            return result;
        }

        /// <summary>
        /// Empty, matching the view drops.
        /// </summary>
        public override IList<string> GetDropProceduresScripts() => new string[0];

        /// <summary>
        /// Loads the listed procedure scripts and flattens them into one list, as
        /// GetCreateViewsScripts does for views.
        /// </summary>
        public override IList<string> GetCreateProceduresScripts()
        {
            var result = new List<string>();
            var assembly = Assembly.GetExecutingAssembly();
            var procedures = GetProcedureNames();
            foreach (var list in from item in procedures
                                 select ResourceUtils.GetSqlScriptFromResource(assembly, item.Value.Resource))
                result.AddRange(list);

            return result;
        }

        #endregion

        /// <summary>
        /// Returns the list loaded from the Deprecateds Script.sql resource directly, without
        /// copying it.
        /// </summary>
        public override IList<string> GetDeprecatedsScripts()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var result = ResourceUtils.GetSqlScriptFromResource(assembly, RESOURCE_DEPRECATE_NAME + "Script.sql");

            return result;
        }

        /// <summary>
        /// Replace turns "9.4.x" into "9.4.", giving WHERE Version() Like '%9.4.%'. A server
        /// reporting PostgreSQL 9.4.26 returns one row and one reporting 9.6.2 returns none. The
        /// trailing dot also keeps a version such as 9.40 from matching. SELECT without FROM is
        /// valid in PostgreSQL, so the query yields at most one row.
        /// </summary>
        public override string GetSgbdVersionScript()
        {
            var result = string.Format(@"SELECT Version() WHERE Version() Like '%{0}%'", SgbdVersion.Replace("x", ""));

            return result;
        }

        /// <summary>
        /// Same resource name as the first GetCreateTablesScripts entry, held as a const so the
        /// version table script can be fetched alone.
        /// </summary>
        public override string GetResourceNameDatabaseInfo()
        {
            const string result = RESOURCE_TABLE_NAME + "TbSys_DbInfo.sql";

            return result;
        }

        /// <summary>
        /// The two statements must run in this order: the DELETE empties the table, then the INSERT
        /// adds the single new row. string.Format writes the number inside quotes, so 693 becomes
        /// VALUES ('693'). Swapping the statements would leave the table empty.
        /// </summary>
        public override IList<string> GetUpdateDatabaseInfoScripts(int databaseVersion)
        {
            var result = new List<string>
            {
                @"DELETE FROM TbSys_DbInfo",
                string.Format(@"INSERT INTO TbSys_DbInfo (Versao) VALUES ('{0}')", databaseVersion)
            };

            return result;
        }

        /// <summary>
        /// Returns a row only if the stored Versao equals the quoted number, for example Versao =
        /// '693'. No row means a different version is stored or none at all.
        /// </summary>
        public override string GetCheckDatabaseInfoScript(int databaseVersion)
        {
            var result = string.Format(@"SELECT * FROM TbSys_DbInfo WHERE Versao = '{0}'", databaseVersion);

            return result;
        }

        /// <summary>
        /// Returns every stored Versao, which is one row after GetUpdateDatabaseInfoScripts has
        /// run. The trailing space is harmless.
        /// </summary>
        public override string GetDatabaseVersionScript()
        {
            var result = "SELECT Versao FROM TbSys_DbInfo ";

            return result;
        }
        #endregion
    }
}
