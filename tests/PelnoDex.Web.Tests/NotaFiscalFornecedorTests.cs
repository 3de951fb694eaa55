using System;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Enums.NotaFiscal;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The supplier invoice pages (Operacoes/NotaFiscal/Fornecedor): an invoice started, its item
    /// entered, concluded and its stock confirmed, as the operation and list pages do it.
    /// </summary>
    [Collection("NotaFiscal")]
    public class NotaFiscalFornecedorTests
    {
        private readonly NotaFiscalFixture fixture;

        public NotaFiscalFornecedorTests(NotaFiscalFixture fixture)
        {
            this.fixture = fixture;
        }

        private static T Entidade<T>(object id) where T : Entity, new()
        {
            var entidade = new T();
            entidade.SetEntityId(id);
            return entidade;
        }

        /// <summary>The header of the invoice page's start: supplier 2's invoice 1234 of model 01.</summary>
        private static NotaFiscalFornecedorArgs Inicio() => new NotaFiscalFornecedorArgs
        {
            Empresa = Entidade<EmpresaVO>(1d),
            Usuario = Entidade<UsuarioVO>(1d),
            Pessoa = Entidade<PessoaVO>(2d),
            Modelo = Entidade<NotaFiscalModeloVO>("01"),
            Serie = "1",
            Numero = 1234,
            Cfop = Entidade<EfdCfopVO>(1102d),
            DataEmissao = new DateTime(2026, 11, 3),
            DataLancamento = new DateTime(2026, 11, 4),
            DataSaida = new DateTime(2026, 11, 3),
            HoraSaida = new TimeSpan(8, 0, 0)
        };

        [Fact]
        public void SupplierInvoiceEnteredPutsItsBoxesInStock()
        {
            var nota = NotaFiscalFornecedorBusiness.IniciarNotaFornecedor(Inicio());

            // The item as the operation page saves it: 5 boxes of 12 at 60.00
            var item = new NotaFiscalFornecedorItemVO
            {
                NotaFiscalFornecedor = nota,
                ProdutoEmbalagem = Entidade<ProdutoEmbalagemVO>(50d),
                Cfop = Entidade<EfdCfopVO>(1102d),
                CstIcms = Entidade<EfdCstIcmsVO>("00"),
                CstIpi = Entidade<EfdCstIpiVO>("50"),
                CstPis = Entidade<EfdCstPisVO>("50"),
                CstCofins = Entidade<EfdCstCofinsVO>("50"),
                CodigoProduto = "50",
                Descricao = "CAIXA 12",
                Ean = "7891000100103",
                Unidade = "CX",
                Ncm = "22021000",
                Quantidade = 5,
                ValorUnitarioBruto = 60,
                ValorTotalBruto = 300,
                ValorTotalLiquido = 300,
                Persisted = true
            };
            EntityUtils.SaveSingleOperation(item);

            // Concluded by the operation page, its stock confirmed from the list
            nota.Estado = NotaFiscalFornecedorEstado.Gerada;
            EntityUtils.SaveSingleOperation(nota);
            NotaFiscalFornecedorBusiness.ConfirmarEstoque(Entidade<UsuarioVO>(1d), nota);

            Assert.Equal(1L, Convert.ToInt64(fixture.Valor("SELECT COUNT(*) FROM TbOpr_NotaFiscalFornecedor WHERE Numero = 1234 AND Estado = 1 AND IsEstoqueConfirmado = 1")));
            Assert.Equal(60m, Convert.ToDecimal(fixture.Valor("SELECT EntradasNFe FROM TbCad_ProdutoEstoque WHERE cEmpresa = 1 AND cProdutoEmbalagem = 50")));
            Assert.Equal(60m, Convert.ToDecimal(fixture.Valor("SELECT EstoqueAtual FROM TbCad_ProdutoEstoque WHERE cEmpresa = 1 AND cProdutoEmbalagem = 50")));

            // The same supplier's invoice of the same model, series and number is refused
            var erro = Assert.Throws<Exception>(() => NotaFiscalFornecedorBusiness.IniciarNotaFornecedor(Inicio()));
            Assert.Equal("Já existe uma Nota Fiscal de Fornecedor com o mesmo Emitente, Modelo, Série e Número.", erro.Message);
        }
    }
}
