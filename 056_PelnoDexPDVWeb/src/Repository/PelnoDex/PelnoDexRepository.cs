/*
 * Acts as the base for the repositories in this namespace. It holds the table and view names that
 * subclasses pass to their query builders, and passes the connection and company id to Repository.
 * It also loads SQL text from resources embedded in this assembly. A lookup runs from the model,
 * to the model name plus ".sql", to the full resource name under a fixed prefix, to the text.
 * Missing or empty text raises InvalidOperationException, so a wrongly named resource fails at the
 * call instead of sending empty SQL to the database.
 */
namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    using System;
    using System.Data.Common;
    using System.Reflection;
    using Veltatec.Base.Utils;

    public class PelnoDexRepository : Repository
    {
        #region Constants

        /// <summary>
        /// These names are inserted into SQL by the query builders, so each value must match a
        /// database object name exactly. Because they are const, their values are copied into the
        /// calling code at compile time.
        /// </summary>
        protected const string TB_CAD_PESSOA_ENDERECO_TIPO = "TbCad_PessoaEnderecoTipo";
        protected const string VW_CAD_FINANCEIRO_MEIO_PAGAMENTO_PDV = "VwCad_FinanceiroMeioPagamentoPDV";
        protected const string VW_CAD_FINANCEIRO_FORMA_PAGAMENTO_PDV = "VwCad_FinanceiroFormaPagamentoPDV";
        protected const string VW_CAD_FINANCEIRO_REDE_CARTAO_PDV = "VwCad_FinanceiroRedeCartaoPDV";
        protected const string VW_CAD_FINANCEIRO_BANDEIRA_CARTAO_PDV = "VwCad_FinanceiroBandeiraCartaoPDV";
        protected const string VW_CAD_FINANCEIRO_REGISTRADORA_PDV = "VwCad_FinanceiroRegistradoraPDV";
        protected const string VW_CAD_FINANCEIRO_TESOURARIA_PDV = "VwCad_FinanceiroTesourariaPDV";
        protected const string VW_CAD_FINANCEIRO_CONTA_BANCARIA_PDV = "VwCad_FinanceiroContaBancariaPDV";
        protected const string VW_CAD_FINANCEIRO_PORTADOR_PDV = "VwCad_FinanceiroPortadorPDV";
        protected const string TB_CAD_PRODUTO = "TbCad_Produto";
        protected const string TB_CAD_PRODUTO_EMBALAGEM = "TbCad_ProdutoEmbalagem";
        protected const string TB_CAD_PRODUTO_ESTOQUE = "TbCad_ProdutoEstoque";
        protected const string VW_CAD_PRODUTO_ADICIONAL_CATEGORIA_PDV = "VwCad_ProdutoAdicionalCategoriaPDV";
        protected const string TB_CAD_CANAL_VENDA_PDV = "TbCad_CanalVenda";
        protected const string TB_OPR_ATENDIMENTO = "TbOpr_Atendimento";
        protected const string VW_OPR_OPERADOR_CARGA_PDV = "VwOpr_OperadorCargaPDV";
        /// <summary>
        /// ParametroPelnoDexRepository uses this table for point-of-sale parameter rows.
        /// </summary>
        protected const string TB_PARAMETRO_PDV = "TbPdv_PDV";
        protected const string VW_SYS_EMPRESA_PARAMETRO_PDV = "VwSys_EmpresaParametroPDV";
        protected const string VW_CAD_VENDEDOR_PDV = "VwCad_VendedorPDV";
        protected const string VW_CAD_OPERADOR_PDV = "VwCad_OperadorPDV";
        protected const string VW_CAD_SUPERVISOR_PDV = "VwCad_SupervisorPDV";
        protected const string VW_CAD_ENTREGADOR_PDV = "VwCad_EntregadorPDV";
        protected const string VW_CAD_PONTO_VENDA_PDV = "VwCad_PontoVendaPDV";
        protected const string VW_CAD_COMANDA_PDV = "VwCad_ComandaPDV";
        protected const string VW_CAD_LOCALIZACAO_COMANDA_PDV = "VwCad_LocalizacaoComandaPDV";
        protected const string VW_CAD_TABELA_PRECO_PDV = "VwCad_TabelaPrecoPDV";
        protected const string VW_CAD_PRODUTO_PDV = "VwCad_ProdutoPDV";
        protected const string VW_CAD_PRODUTO_FOTO_PDV = "VwCad_ProdutoFotoPDV";
        protected const string VW_CAD_PRODUTO_GRUPO_PDV = "VwCad_ProdutoGrupoPDV";
        protected const string VW_CAD_PRODUTO_MARCA_PDV = "VwCad_ProdutoMarcaPDV";
        protected const string VW_CAD_PRODUTO_SECAO_PDV = "VwCad_ProdutoSecaoPDV";
        protected const string VW_CAD_PRODUTO_GRUPO_FOTO_PDV = "VwCad_ProdutoGrupoFotoPDV";
        protected const string VW_CAD_PRODUTO_REFERENCIA_PDV = "VwCad_ProdutoReferenciaPDV";
        protected const string VW_CAD_PRODUTO_KIT_PDV = "VwCad_ProdutoKitPDV";
        protected const string VW_CAD_PRODUTO_TABELA_PRECO_PDV = "VwCad_ProdutoTabelaPrecoPDV";
        protected const string VW_CAD_PRODUTO_ADICIONAL_CATEGORIA_ITEM_PDV = "VwCad_ProdutoAdicionalCategoriaItemPDV";
        protected const string VW_CAD_PRODUTO_ADICIONAL_CATEGORIA_ITEM_MODIFICADOR_PDV = "VwCad_ProdutoAdicionalCategoriaItemModificadorPDV";
        protected const string VW_CAD_PROMOCAO_PDV = "VwCad_PromocaoPDV";
        protected const string VW_CAD_PROMOCAO_PRODUTO_PDV = "VwCad_PromocaoProdutoPDV";
        protected const string VW_CAD_PROMOCAO_PLANO_PDV = "VwCad_PromocaoPlanoPDV";
        protected const string VW_CAD_PROMOCAO_SCANNTECH_PDV = "VwCad_PromocaoScanntechPDV";
        protected const string VW_CAD_PROMOCAO_SCANNTECH_ITEM_PDV = "VwCad_PromocaoScanntechItemPDV";
        protected const string VW_CAD_PROMOCAO_SCANNTECH_PRODUTO_PDV = "VwCad_PromocaoScanntechProdutoEmbalagemPDV";
        protected const string VW_CAD_POSTO_COMBUSTIVEL_BOMBA_BICO_PDV = "VwCad_PostoCombustivelBombaBicoPDV";
        protected const string VW_CAD_CLIENTE_PDV = "VwCad_ClientePDV";
        protected const string VW_CAD_CLIENTE_FOTO_PDV = "VwCad_ClienteFotoPDV";
        protected const string VW_OPR_ABASTECIMENTO_PDV = "VwOpr_AbastecimentoPDV";
        protected const string VW_OPR_PRE_VENDA_PDV = "VwOpr_PreVendaPDV";
        protected const string VW_OPR_PRE_VENDA_ITEM_PDV = "VwOpr_PreVendaItemPDV";
        protected const string VW_OPR_PRE_VENDA_FATURAMENTO_PDV = "VwOpr_PreVendaFaturamentoPDV";
        protected const string VW_OPR_PRE_VENDA_FATURAMENTO_PARCELA_PDV = "VwOpr_PreVendaFaturamentoParcelaPDV";
        protected const string VW_OPR_FINANCEIRO_PARCELA_RECEBER_PDV = "VwOpr_FinanceiroParcelaReceberPDV";
        protected const string VW_OPR_FINANCEIRO_CREDITO_MOVIMENTACAO = "VwOpr_FinanceiroCreditoMovimentacao";
        protected const string VW_OPR_FINANCEIRO_VALE_CREDITO = "VwOpr_FinanceiroValeCredito";

        #endregion Constants

        /// <summary>
        /// The constructor only passes its arguments on. Subclasses read the company id back
        /// through EmpresaId and scope their queries with it.
        /// </summary>
        public PelnoDexRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
        }

        /// <summary>
        /// The resource file must be named with whatever GetModelName returns for the model,
        /// followed by ".sql". For example, if it returns "ClienteFinanceiro", the file must be
        /// "ClienteFinanceiro.sql".
        /// </summary>
        protected string GetSelectTextFromResource<T>(T model) where T : IEntity
        {
            return GetSelectTextFromResource(GetModelName(model) + ".sql");
        }

        protected string GetSelectTextFromResource(string name)
        {
            // The prefix must match the embedded resource's manifest name character for character.
            // "NFesPendentes.sql" is looked up as
            // "PelnoDex.PDV.Web.Repository.PelnoDex.Resouces.Selects.NFesPendentes.sql". Renaming
            // the folder or the namespace changes every manifest name and breaks every lookup.
            var method = $"PelnoDex.PDV.Web.Repository.PelnoDex.Resouces.Selects.{name}";
            // GetExecutingAssembly returns the assembly that contains this method. The .sql files
            // must therefore be embedded in this project, even when the calling subclass lives
            // elsewhere.
            var assembly = Assembly.GetExecutingAssembly();
            var s = assembly.GetTextFromResource(method);

            // IsNullOrEmpty rejects a null result and an empty file alike, so callers always
            // receive non-empty SQL text.
            if (string.IsNullOrEmpty(s))
            {
                throw new InvalidOperationException($"Recurso '{method}' inválido.");
            }

            return s;
        }

        /// <summary>
        /// This returns a fixed label, not any instance state, and every subclass inherits it
        /// unless it overrides ToString.
        /// </summary>
        public override string ToString()
        {
            return "Veltatec ERP";
        }
    }
}
