/*
 * Base class for the SAFE repositories. It holds the names of the database objects their queries
 * read and loads SQL text for models from resources embedded in this assembly. Subclasses
 * interpolate these constants into query text, through extension methods or inline, and run it
 * through members of Repository. The connection and company id go straight to the Repository
 * constructor, and this class adds no instance state.
 */
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Model.Models.Cadastros.Administrativo;
using System;
using System.Data.Common;
using System.Reflection;


namespace PelnoDex.PDV.Web.Repository.Safe
{
    public class SafeRepository : Repository
    {
        // Consultas padrões e comuns.
        protected const string VW_REDE_CARTAO_PDV = "VwRedeCartaoPDV";
        protected const string VW_BANDEIRA_CARTAO_PDV = "VwBandeiraCartaoPDV";
        protected const string VW_REGISTRADORA_PDV = "VwRegistradoraPDV";
        protected const string VW_TESOURARIA_PDV = "VwTesourariaPDV";
        protected const string VW_CONTA_BANCARIA_PDV = "VwContaBancariaPDV";
        protected const string VW_PORTADOR_PDV = "VwPortadorPDV";
        protected const string VW_PRODUTO_GRUPO_PDV = "VwProdutoGrupoPDV";
        protected const string VW_PRODUTO_MARCA_PDV = "VwProdutoMarcaPDV";
        protected const string VW_PRODUTO_SECAO_PDV = "VwProdutoSecaoPDV";
        protected const string VW_ENTREGADOR_PDV = "VwEntregadorPDV";
        protected const string VW_CARGA_PDV = "VwCargaPDV";
        protected const string VW_PARAMETRO_PDV = "VwPdvParametros";
        protected const string VW_BIOMETRIA_PDV = "VwBiometriaPDV";
        protected const string VW_BICO_PDV = "VwBicoPDV";
        /// <summary>
        /// VENDAS and CR_CREDITO are the only names here without the Vw prefix.
        /// ValeSafeRepository.Saldo reads CR_CREDITO directly.
        /// </summary>
        protected const string VENDAS = "Vendas";
        protected const string CR_CREDITO = "CRcredito";
        protected const string VW_EMPRESA_PDV = "VwEmpresaPDV";
        protected const string VW_VENDEDOR_PDV = "VwVendedorPDV";
        protected const string VW_OPERADOR_PDV = "VwOperadorPDV";
        protected const string VW_SUPERVISOR_PDV = "VwSupervisorPDV";
        protected const string VW_MEIOS_PAGAMENTO_PDV = "VwMeiosPagamentoPDV";
        protected const string VW_PLANOS_PDV = "VwPlanosPDV";
        protected const string VW_CENTRO_CUSTO_PDV = "VwCentroCustoPDV";
        protected const string VW_TABELA_PRECO_PDV = "VwTabelaPrecoPDV";
        protected const string VW_PRODUTOS_ECF = "vwProdutosECF";
        protected const string VW_PRODUTO_PDV = "VwProdutosPDV";
        protected const string VW_PRODUTO_FOTO_PDV = "VwProdutoFotoPDV";
        protected const string VW_PRODUTO_REFERENCIA_PDV = "VwProdutoReferenciaPDV";
        protected const string VW_PRODUTO_KIT_PDV = "VwProdutoKitPDV";
        protected const string VW_PRODUTO_TABELA_PRECO_PDV = "VwProdutoTabelaPrecoPDV";
        protected const string VW_CLIENTE_PDV = "VwClientesPDV";
        protected const string VW_CLIENTE_FOTO_PDV = "VwClienteFotoPDV";
        protected const string VW_MESA_PDV = "VwMesaPDV";
        protected const string VW_PROMOCAO_PDV = "VwPromocaoPDV";
        protected const string VW_PROMOCAO_PRODUTO_PDV = "VwPromocaoProdutoPDV";
        protected const string VW_PROMOCAO_PLANO_PDV = "VwPromocaoPlanoPDV";
        protected const string VW_PROMOCAO_SCANNTECH_PDV = "VwPromocaoScanntechPDV";
        protected const string VW_PROMOCAO_SCANNTECH_ITEM_PDV = "VwPromocaoScanntechItemPDV";
        protected const string VW_PROMOCAO_SCANNTECH_PRODUTO_PDV = "VwPromocaoScanntechProdutoPDV";
        protected const string VW_PRE_VENDA_PDV = "VwPreVendaPDV";
        protected const string VW_PRE_VENDA_ITEM_PDV = "VwPreVendaItemPDV";
        protected const string VW_PRE_VENDA_FATURAMENTO_PDV = "VwPreVendaFaturamentoPDV";
        protected const string VW_PRE_VENDA_FATURAMENTO_PARCELA_PDV = "VwPreVendaFaturamentoParcelaPDV";
        protected const string VW_CONTAS_RECEBER_PDV = "VwContasReceberPDV";
        protected const string VW_LEITURA_BICO_PDV = "VwLeituraBicoPDV";
        protected const string VW_CR_VALE_CREDITO = "VwCrValeCredito";

        public SafeRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
            // Empty.
        }

        /// <summary>
        /// Builds the resource name from the model name plus ".sql". For example, if GetModelName
        /// returns "ProdutoEstoque", the lookup is for "ProdutoEstoque.sql". The IEntity constraint
        /// limits this to entity models.
        /// </summary>
        protected string GetSelectTextFromResource<T>(T model)
            where T : PelnoDex.PDV.Model.Contracts.IEntity
        {
            return GetSelectTextFromResource($"{GetModelName(model)}.sql");
        }

        protected string GetSelectTextFromResource(string name)
        {
            // The lookup uses the full key, so the prefix must match the embedded resources'
            // manifest names exactly, including the Resouces segment. For "ProdutoEstoque.sql" the
            // key becomes PelnoDex.PDV.Web.Repository.Safe.Resouces.Selects.ProdutoEstoque.sql.
            string key = $"PelnoDex.PDV.Web.Repository.Safe.Resouces.Selects.{name}";
            // GetExecutingAssembly returns the assembly that contains this method, not the
            // subclass's assembly. The SQL resources must therefore be embedded here.
            Assembly assembly = Assembly.GetExecutingAssembly();
            string matches = Veltatec.Base.Utils.ResourceUtils.GetTextFromResource(assembly, key);
            // Null or empty text is treated as a missing resource and raises
            // InvalidOperationException naming the key. As a result, callers never receive an
            // empty query.
            if (string.IsNullOrEmpty(matches))
            {
                throw new InvalidOperationException($"Recurso '{key}' inválido.");
            }
            return matches;
        }

        /// <summary>
        /// Returns the fixed label "SAFE" for this class and any subclass that does not override
        /// it.
        /// </summary>
        public override string ToString()
        {
            return "SAFE";
        }
    }
}
