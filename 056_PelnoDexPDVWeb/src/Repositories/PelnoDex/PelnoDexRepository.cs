/*
 * Base class for this repository family. It holds the table and view names that subclasses query,
 * loads SQL text embedded in this assembly, and runs the company release check. Subclasses pass
 * these constants to extension query builders and to the execution methods inherited from
 * Contracts.Repository; EmpresaId, also inherited, scopes most of their queries. An SQL resource
 * is found by a fixed namespace prefix plus a file name, either given directly or derived from a
 * model's name.
 */
using System;
using System.Reflection;
using System.Web.Http;
using PelnoDex.PDV.Model.Contracts;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Helpers;
using PelnoDex.Business.Enums;
using PelnoDex.PDV.Web.IntegratorBusiness;
using Veltatec.Base.Utils;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    /// <summary>
    /// Subclasses inherit the constants, the resource loader and ValidarLiberacao, and add the
    /// methods of their own repository interface.
    /// </summary>
    public class PelnoDexRepository : Contracts.Repository
    {
        #region Const 

        #region Tabelas endereços
        /// <summary>
        /// ClientePelnoDexRepository.EnderecosTipos interpolates this name directly into SQL text,
        /// so it must stay a plain table identifier.
        /// </summary>
        protected const string TB_CAD_PESSOA_ENDERECO_TIPO = "TbCad_PessoaEnderecoTipo";
        #endregion

        #region Views Financeiro

        /// <summary>
        /// Names of database views passed to the query helpers. Renaming a view in the database
        /// requires the same change to its constant here.
        /// </summary>
        protected const string VW_CAD_FINANCEIRO_MEIO_PAGAMENTO_PDV = "VwCad_FinanceiroMeioPagamentoPDV";
        protected const string VW_CAD_FINANCEIRO_FORMA_PAGAMENTO_PDV = "VwCad_FinanceiroFormaPagamentoPDV";
        protected const string VW_CAD_FINANCEIRO_REDE_CARTAO_PDV = "VwCad_FinanceiroRedeCartaoPDV";
        protected const string VW_CAD_FINANCEIRO_BANDEIRA_CARTAO_PDV = "VwCad_FinanceiroBandeiraCartaoPDV";
        protected const string VW_CAD_FINANCEIRO_REGISTRADORA_PDV = "VwCad_FinanceiroRegistradoraPDV";
        protected const string VW_CAD_FINANCEIRO_TESOURARIA_PDV = "VwCad_FinanceiroTesourariaPDV";

        protected const string VW_CAD_FINANCEIRO_CONTA_BANCARIA_PDV = "VwCad_FinanceiroContaBancariaPDV";

        protected const string VW_CAD_FINANCEIRO_PORTADOR_PDV = "VwCad_FinanceiroPortadorPDV";

        #endregion

        #region Views Produto

        protected const String TB_CAD_PRODUTO = "TbCad_Produto";
        protected const String TB_CAD_PRODUTO_EMBALAGEM = "TbCad_ProdutoEmbalagem";
        protected const String TB_CAD_PRODUTO_ESTOQUE = "TbCad_ProdutoEstoque";
        protected const String VW_CAD_PRODUTO_ADICIONAL_CATEGORIA_PDV = "VwCad_ProdutoAdicionalCategoriaPDV";

        protected const String TB_CAD_CANAL_VENDA_PDV = "TbCad_CanalVenda";
        protected const String TB_OPR_ATENDIMENTO = "TbOpr_Atendimento";
        protected const String VW_OPR_OPERADOR_CARGA_PDV = "VwOpr_OperadorCargaPDV";

        /// <summary>
        /// This table is read by ParametroPelnoDexRepository.PdvParametrosJson for per-terminal
        /// parameters.
        /// </summary>
        protected const String TB_PARAMETRO_PDV = "TbPdv_PDV";
        protected const String VW_SYS_EMPRESA_PARAMETRO_PDV = "VwSys_EmpresaParametroPDV";
        protected const String VW_CAD_VENDEDOR_PDV = "VwCad_VendedorPDV";
        protected const string VW_CAD_OPERADOR_PDV = "VwCad_OperadorPDV";
        protected const string VW_CAD_SUPERVISOR_PDV = "VwCad_SupervisorPDV";
        protected const string VW_CAD_ENTREGADOR_PDV = "VwCad_EntregadorPDV";
        protected const String VW_CAD_PONTO_VENDA_PDV = "VwCad_PontoVendaPDV";
        protected const String VW_CAD_COMANDA_PDV = "VwCad_ComandaPDV";
        protected const String VW_CAD_LOCALIZACAO_COMANDA_PDV = "VwCad_LocalizacaoComandaPDV";
        protected const String VW_CAD_TABELA_PRECO_PDV = "VwCad_TabelaPrecoPDV";
        protected const String VW_CAD_PRODUTO_PDV = "VwCad_ProdutoPDV";
        protected const String VW_CAD_PRODUTO_FOTO_PDV = "VwCad_ProdutoFotoPDV";
        protected const String VW_CAD_PRODUTO_GRUPO_PDV = "VwCad_ProdutoGrupoPDV";
        protected const String VW_CAD_PRODUTO_MARCA_PDV = "VwCad_ProdutoMarcaPDV";
        protected const String VW_CAD_PRODUTO_SECAO_PDV = "VwCad_ProdutoSecaoPDV";
        protected const String VW_CAD_PRODUTO_GRUPO_FOTO_PDV = "VwCad_ProdutoGrupoFotoPDV";
        protected const String VW_CAD_PRODUTO_REFERENCIA_PDV = "VwCad_ProdutoReferenciaPDV";
        protected const String VW_CAD_PRODUTO_KIT_PDV = "VwCad_ProdutoKitPDV";
        protected const String VW_CAD_PRODUTO_TABELA_PRECO_PDV = "VwCad_ProdutoTabelaPrecoPDV";
        protected const String VW_CAD_PRODUTO_ADICIONAL_CATEGORIA_ITEM_PDV = "VwCad_ProdutoAdicionalCategoriaItemPDV";

        protected const String VW_CAD_PRODUTO_ADICIONAL_CATEGORIA_ITEM_MODIFICADOR_PDV = "VwCad_ProdutoAdicionalCategoriaItemModificadorPDV";


        protected const String VW_CAD_PROMOCAO_PDV = "VwCad_PromocaoPDV";
        protected const String VW_CAD_PROMOCAO_PRODUTO_PDV = "VwCad_PromocaoProdutoPDV";
        protected const String VW_CAD_PROMOCAO_PLANO_PDV = "VwCad_PromocaoPlanoPDV";
        protected const String VW_CAD_PROMOCAO_SCANNTECH_PDV = "VwCad_PromocaoScanntechPDV";
        protected const String VW_CAD_PROMOCAO_SCANNTECH_ITEM_PDV = "VwCad_PromocaoScanntechItemPDV";
        protected const String VW_CAD_PROMOCAO_SCANNTECH_PRODUTO_PDV = "VwCad_PromocaoScanntechProdutoEmbalagemPDV";

        /// <summary>
        /// This nozzle view is read by AbastecimentoPelnoDexRepository.BicosCsv.
        /// </summary>
        protected const String VW_CAD_POSTO_COMBUSTIVEL_BOMBA_BICO_PDV = "VwCad_PostoCombustivelBombaBicoPDV";

        #endregion

        #region Cliente 

        protected const String VW_CAD_CLIENTE_PDV = "VwCad_ClientePDV";
        protected const String VW_CAD_CLIENTE_FOTO_PDV = "VwCad_ClienteFotoPDV";

        #endregion

        #region Abastecimento

        /// <summary>
        /// All three refueling methods read this view, including the pending-refueling check.
        /// </summary>
        protected const String VW_OPR_ABASTECIMENTO_PDV = "VwOpr_AbastecimentoPDV";

        #endregion


        #region PreVenda
        protected const String VW_OPR_PRE_VENDA_PDV = "VwOpr_PreVendaPDV";
        protected const String VW_OPR_PRE_VENDA_ITEM_PDV = "VwOpr_PreVendaItemPDV";
        protected const String VW_OPR_PRE_VENDA_FATURAMENTO_PDV = "VwOpr_PreVendaFaturamentoPDV";
        protected const String VW_OPR_PRE_VENDA_FATURAMENTO_PARCELA_PDV = "VwOpr_PreVendaFaturamentoParcelaPDV";

        #endregion

        #region Financeiro

        /// <summary>
        /// This installment view backs ContasReceberPelnoDexRepository.ContasReceber.
        /// </summary>
        protected const String VW_OPR_FINANCEIRO_PARCELA_RECEBER_PDV = "VwOpr_FinanceiroParcelaReceberPDV";

        protected const String VW_OPR_FINANCEIRO_CREDITO_MOVIMENTACAO = "VwOpr_FinanceiroCreditoMovimentacao";
        protected const String VW_OPR_FINANCEIRO_VALE_CREDITO = "VwOpr_FinanceiroValeCredito";

        #endregion

        #endregion

        #region GetSelectText
        #region GetSelectTextFromResource

        /// <summary>
        /// Derives the resource file name from the model: whatever GetModelName returns, plus
        /// ".sql". If it returns "X", the file looked up is X.sql.
        /// </summary>
        protected static String GetSelectTextFromResource<T>(T model) where T : IEntity
        {
            var resourceName = Contracts.Repository.GetModelName(model) + ".sql";
            return GetSelectTextFromResource(resourceName);
        }

        protected static String GetSelectTextFromResource(String name)
        {
            // Embedded resource names are the project's default namespace plus the folder path
            // joined with dots. A new query must be placed under the matching folder and marked as
            // an embedded resource, so that its name matches this prefix exactly.
            var nameSpace = $"PelnoDex.PDV.Web.Repositories.PelnoDex.Resouces.Selects.{name}";

            // GetExecutingAssembly returns the assembly that contains this code, so the .sql files
            // must be embedded in this same assembly.
            var thisExecutingAssembly = Assembly.GetExecutingAssembly();
            var result = ResourceUtils.GetTextFromResource(thisExecutingAssembly, nameSpace);
            // Null or empty text from the resource utility stops the call here, with the resource
            // name in the message, instead of running an empty query.
            if (String.IsNullOrEmpty(result))
            {
                throw new InvalidOperationException($"Recurso '{nameSpace}' inválido.");
            }
            return result;
        }

        #endregion

        #endregion

        #region Liberação

        /// <summary>
        /// Passes an empty module name to the integrator check;
        /// ContasReceberPelnoDexRepository.ContasReceber uses this form.
        /// </summary>
        protected void ValidarLiberacao(Boolean isChecarCadastro = false)
        {
            ValidarLiberacao(String.Empty, isChecarCadastro);
        }

        /// <summary>
        /// Fetches the company's release state for the module from the integrator business layer
        /// and hands it to LiberacaoPdvHelper, which acts on it. Callers such as AbastecimentosCsv
        /// invoke this before building any query, so whatever the helper does with a refused
        /// release happens before any data is read.
        /// </summary>
        protected void ValidarLiberacao(String modulo, Boolean isChecarCadastro = false)
        {
            var liberacao = PelnoDexIntegratorBusiness.ChecarLiberacao(EmpresaId, modulo, isChecarCadastro);
            LiberacaoPdvHelper.ValidarLiberacao(liberacao);
        }

        #endregion

        /// <summary>
        /// Returns a fixed label instead of the type name wherever the repository is converted to a
        /// string.
        /// </summary>
        public override String ToString() => "Veltatec ERP";
    }
}
