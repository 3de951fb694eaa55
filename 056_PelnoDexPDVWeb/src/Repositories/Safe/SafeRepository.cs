/*
 * Base class for the Safe repositories. It holds the view and table names their queries read,
 * loads SQL text from .sql files embedded in this assembly, and checks whether the company is
 * released for a module. Subclasses interpolate the constants into SQL or pass them to query
 * builders. They call GetSelectTextFromResource when their SQL lives in a resource file.
 */
using PelnoDex.PDV.Model;
using PelnoDex.PDV.Model.Contracts;
using PelnoDex.PDV.Web.Helpers;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Repositories.Contracts;
using System;
using Veltatec.Base.Utils;
using System.Reflection;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class SafeRepository : Contracts.Repository
    {
        /// <summary>
        /// These names are interpolated straight into SQL text, so each must match an object in the
        /// Safe database exactly. CR_CREDITO holds the same name that ValeSafeRepository.Saldo
        /// writes literally.
        /// </summary>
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

        /// <summary>
        /// The resource name is the model name plus .sql. If GetModelName gave ProdutoEstoque, the
        /// lookup would be for the Selects prefix followed by ProdutoEstoque.sql.
        /// </summary>
        protected static string GetSelectTextFromResource<T>(T model)
            where T : IEntity
        {
            return GetSelectTextFromResource(GetModelName(model) + ".sql");
        }

        protected static string GetSelectTextFromResource(string name)
        {
            // This prefix, spelling included, must match the manifest name the build gives the
            // embedded file, which follows the default namespace and folder path. Renaming the
            // folder or the file makes the lookup miss.
            var @namespace = "PelnoDex.PDV.Web.Repositories.Safe.Resouces.Selects." + name;
            var assembly = Assembly.GetExecutingAssembly();
            var text = ResourceUtils.GetTextFromResource(assembly, @namespace);
            // A missing or empty resource throws InvalidOperationException naming the resource, so
            // a bad name fails here instead of sending empty SQL.
            if (string.IsNullOrEmpty(text))
            {
                throw new InvalidOperationException($"Recurso '{@namespace}' inválido.");
            }
            return text;
        }

        protected void ValidarLiberacao(bool isChecarCadastro = false)
        {
            // Forwards to the module overload with string.Empty as the module and the same
            // isChecarCadastro flag.
            ValidarLiberacao(string.Empty, isChecarCadastro);
        }

        protected void ValidarLiberacao(string modulo, bool isChecarCadastro = false)
        {
            // Asks SafeIntegratorBusiness.ChecarLiberacao for this EmpresaId, module and flag,
            // then lets LiberacaoPdvHelper.ValidarLiberacao act on the answer. Nothing is cached,
            // so each call checks again.
            LiberacaoPdvHelper.ValidarLiberacao(SafeIntegratorBusiness.ChecarLiberacao(EmpresaId, modulo, isChecarCadastro));
        }

        public override string ToString()
        {
            // Returns the fixed label SAFE for every instance, whatever its state.
            return "SAFE";
        }
    }
}
