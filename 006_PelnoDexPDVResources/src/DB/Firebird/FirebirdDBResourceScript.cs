/*
 * Supplies the Firebird SQL for building and versioning a database. Table, view and procedure
 * creation scripts and a deprecated-objects script are loaded from resources embedded in this
 * assembly. Inline queries check the engine version and read or replace the stored schema version.
 * Every loader pairs the executing assembly with a full resource name built from the prefixes
 * below, and flattens the loaded lists into one result list. The version text set in the
 * constructor feeds the engine check, and TbSys_DbInfo is both the first table resource listed and
 * the table all version queries use. Drop scripts and every member not overridden here return the
 * base class's empty values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Resources.Utils;

namespace PelnoDex.PDV.Resources.DB.Firebird
{
    public class FirebirdDBResourceScript : DBResourceScript
    {
        /// <summary>
        /// These are the four script folder prefixes. A file listed as TbCad_Mesa.sql is looked up
        /// as PelnoDex.PDV.Resources.DB.Firebird.Script.Tables.TbCad_Mesa.sql, so renaming or
        /// moving an embedded script means changing its entry here to match.
        /// </summary>
        private const string RESOURCE_TABLE_NAME = ASSEMBLE_NAMESPACE + "Firebird.Script.Tables.";
        private const string RESOURCE_VIEW_NAME = ASSEMBLE_NAMESPACE + "Firebird.Script.Views.";
        private const string RESOURCE_PROCEDURE_NAME = ASSEMBLE_NAMESPACE + "Firebird.Script.Procedures.";
        private const string RESOURCE_DEPRECATE_NAME = ASSEMBLE_NAMESPACE + "Firebird.Script.Deprecateds.";

        #region Constructors

        public override string ToString() => "Firebird ResourceScript";

        /// <summary>
        /// GetSgbdVersionScript reads SgbdVersion, so changing "2.5" changes which engine versions
        /// the check accepts.
        /// </summary>
        public FirebirdDBResourceScript()
        {
            SgbdName = "Firebird";
            SgbdVersion = "2.5";
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads each listed table script and appends what it returns to one flat list, in the
        /// order the set yields the names.
        /// </summary>
        public override IList<string> GetCreateTablesScripts()
        {
            // A HashSet collapses duplicates, so a resource name entered twice is loaded only once
            // rather than running its script twice.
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

            var result = new List<string>();
            // GetExecutingAssembly returns the assembly that holds this class, so the embedded
            // .sql files must be compiled into this same assembly.
            var assembly = Assembly.GetExecutingAssembly();
            // The Select is lazy: each resource is loaded only when the loop reaches it. AddRange
            // then merges that resource's list into the single result.
            foreach (var list in names.Select(item => ResourceUtils.GetSqlScriptFromResource(assembly, item)))
                result.AddRange(list);

            // Returned as List<string> through the IList<string> signature, so callers get a list
            // they can enumerate in order.
            return result;
        }

        #region Views

        /// <summary>
        /// Maps an integer key to each view script in listing order. Where Name is set it gives a
        /// shorter identifier beside the resource. Adding a view means adding an entry here, with
        /// no change to GetCreateViewsScripts.
        /// </summary>
        private Dictionary<int, BDResource> GetViewNames()
        {
            // The counter starts at -1 and every ++count runs before its entry is added, so keys
            // run 0, 1, 2 and so on. VwCad_Cliente gets 0 and the last of the 25 entries,
            // VwOpr_VendaItemMesa, gets 24. Inserting an entry in the middle renumbers the ones
            // after it, and no two entries can share a key.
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
                        Name = "VwOpr_FinanceiroRegistraTroco",
                        Resource = RESOURCE_VIEW_NAME + "VwOpr_FinanceiroRegistradoraTroco.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Name = "VwOpr_FinanceiroRegistradoraTD",
                        Resource = RESOURCE_VIEW_NAME + "VwOpr_FinanceiroRegistradoraTratamentDados.sql"
                    }
                },
                { ++count, new BDResource
                    {
                        Name = "VwOpr_FinanceiroRegistraVendasTot",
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
        /// Returns a fresh empty array, the same as the base default, so this provider produces no
        /// view drop statements.
        /// </summary>
        public override IList<string> GetDropViewsScripts() => new string[0];

        /// <summary>
        /// Loads every view resource named by GetViewNames and concatenates the results into one
        /// list.
        /// </summary>
        public override IList<string> GetCreateViewsScripts()
        {
            var result = new List<string>();
            var assembly = Assembly.GetExecutingAssembly();
            var views = GetViewNames();
            // Only Value.Resource is read here. The integer key and Name play no part in loading.
            foreach (var list in from item in views select ResourceUtils.GetSqlScriptFromResource(assembly, item.Value.Resource))
                result.AddRange(list);

            return result;
        }

        #endregion

        #region Procedures

        /// <summary>
        /// Uses the same counter scheme as GetViewNames. With one entry, its only key is 0.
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
        /// Empty, like the view drops.
        /// </summary>
        public override IList<string> GetDropProceduresScripts() => new string[0];

        /// <summary>
        /// Loads the procedure resources from GetProcedureNames and flattens them into one list,
        /// the same way views are handled.
        /// </summary>
        public override IList<string> GetCreateProceduresScripts()
        {
            var result = new List<string>();
            var assembly = Assembly.GetExecutingAssembly();
            var procedures = GetProcedureNames();
            foreach (var list in from item in procedures select ResourceUtils.GetSqlScriptFromResource(assembly, item.Value.Resource))
                result.AddRange(list);

            return result;
        }

        #endregion

        /// <summary>
        /// Loads the single Script.sql resource from the deprecated folder and returns the helper's
        /// list as is, without copying or merging it.
        /// </summary>
        public override IList<string> GetDeprecatedsScripts()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var result = ResourceUtils.GetSqlScriptFromResource(assembly, RESOURCE_DEPRECATE_NAME + "Script.sql");

            return result;
        }

        /// <summary>
        /// Queries RDB$DATABASE, which holds one row, for ENGINE_VERSION. A row comes back only
        /// when that value starts with SgbdVersion. With "2.5", an engine reporting 2.5.9 returns
        /// one row and one reporting 3.0.10 returns none, so an empty result means the engine is
        /// not the expected version.
        /// </summary>
        public override string GetSgbdVersionScript()
        {
            var result = @"SELECT RDB$GET_CONTEXT('SYSTEM', 'ENGINE_VERSION') AS DB_VERSION FROM RDB$DATABASE 
WHERE RDB$GET_CONTEXT('SYSTEM', 'ENGINE_VERSION') Starting With '" + SgbdVersion + "'";

            return result;
        }

        /// <summary>
        /// Gives the same resource name as the first entry of GetCreateTablesScripts, held as a
        /// const, so the version table script can be fetched on its own.
        /// </summary>
        public override string GetResourceNameDatabaseInfo()
        {
            const string result = RESOURCE_TABLE_NAME + "TbSys_DbInfo.sql";

            return result;
        }

        /// <summary>
        /// The DELETE must run before the INSERT. In this order the table ends holding just the new
        /// row; reversed, the new row would be deleted too. The number is written as a quoted
        /// literal, so 693 becomes VALUES ('693').
        /// </summary>
        public override IList<string> GetUpdateDatabaseInfoScripts(int databaseVersion)
        {
            var result = new List<string>
            {
                @"DELETE FROM TbSys_DbInfo",
                @"INSERT INTO TbSys_DbInfo (Versao) VALUES ('" + databaseVersion + "')"
            };

            return result;
        }

        /// <summary>
        /// Returns rows only when the stored Versao equals the number in the same quoted form the
        /// INSERT writes, for example Versao = '693'. An empty result means another version is
        /// stored or the table is empty.
        /// </summary>
        public override string GetCheckDatabaseInfoScript(int databaseVersion)
        {
            var result = @"SELECT * FROM TbSys_DbInfo WHERE Versao = '" + databaseVersion + "'";

            return result;
        }

        /// <summary>
        /// Reads every stored Versao. After GetUpdateDatabaseInfoScripts has run there is one row.
        /// The trailing space has no effect on the query.
        /// </summary>
        public override string GetDatabaseVersionScript()
        {
            var result = "SELECT Versao FROM TbSys_DbInfo ";

            return result;
        }
        #endregion
    }
}
