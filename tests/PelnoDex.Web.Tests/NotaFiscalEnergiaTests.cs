/*
 * Checks the electricity bill's business flow end to end against the database. A header is
 * started, two items are saved, and then the totals and the average ICMS rate are queried from
 * those items and written on the bill. The bill is then marked generated and saved. The shared
 * NotaFiscal fixture seeds the reference rows and reads the result back with SQL, and a second
 * start with the same header checks the duplicate refusal. The items must be saved before the
 * totals are queried, and the state is set only after the totals.
 */
using System;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Energia;
using PelnoDex.Domain.Enums.NotaFiscal;
using Veltatec.Data;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The utility invoice pages (Operacoes/NotaFiscal/Energia, as Agua, Gas and Telecomunicacao
    /// do it): an electricity bill entered with its items and concluded with the totals and the
    /// average rates the operation page computes.
    /// </summary>
    [Collection("NotaFiscal")]
    public class NotaFiscalEnergiaTests
    {
        private readonly NotaFiscalFixture fixture;

        /// <summary>
        /// xUnit hands in the NotaFiscal collection's shared fixture, which these tests use to run
        /// SQL and read single values back.
        /// </summary>
        public NotaFiscalEnergiaTests(NotaFiscalFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Builds an empty entity of type T that carries only its key, so the business code can
        /// reference an existing row by id. The id is a double or a string, as each key column
        /// expects here.
        /// </summary>
        private static T Entidade<T>(object id) where T : Entity, new()
        {
            var entidade = new T();
            entidade.SetEntityId(id);
            return entidade;
        }

        /// <summary>The header of the page's start: the utility's (person 2) bill 3030 of model 06.</summary>
        private static NotaFiscalEnergiaArgs Inicio()
        {
            // Only the name and CNPJ are filled on the issuer; everything else about the person is
            // referenced through key 2.
            var distribuidora = Entidade<PessoaVO>(2d);
            distribuidora.NomeRazao = "DISTRIBUIDORA SUL LTDA";
            distribuidora.CpfCnpj = "11222333000181";
            // The issuer, model, series and number together are what the duplicate check at the
            // end compares, so a second call to Inicio() collides with the first.
            return new NotaFiscalEnergiaArgs
            {
                Empresa = Entidade<EmpresaVO>(1d),
                Usuario = Entidade<UsuarioVO>(1d),
                Pessoa = distribuidora,
                Modelo = Entidade<NotaFiscalModeloVO>("06"),
                Serie = "1",
                Numero = 3030,
                Cfop = Entidade<EfdCfopVO>(1253d),
                UnidadeConsumidora = "000123456",
                DataEmissao = new DateTime(2026, 11, 8),
                DataLancamento = new DateTime(2026, 11, 9)
            };
        }

        /// <summary>An item as the page's product window saves it.</summary>
        private static NotaFiscalEnergiaProdutoItemVO Item(NotaFiscalEnergiaVO nota, decimal valor, decimal icmsPercentual) => new NotaFiscalEnergiaProdutoItemVO
        {
            NotaFiscalEnergia = nota,
            EnergiaProduto = Entidade<EnergiaProdutoVO>(1d),
            Cfop = Entidade<EfdCfopVO>(1253d),
            ProdutoUnidade = Entidade<ProdutoUnidadeVO>(1d),
            Descricao = "CONSUMO",
            Quantidade = 1,
            ValorUnitarioBruto = valor,
            ValorTotalBruto = valor,
            ValorTotalLiquido = valor,
            CstIcms = Entidade<EfdCstIcmsVO>("000"),
            BaseCalculoIcms = valor,
            IcmsPercentual = icmsPercentual,
            IcmsValor = valor * icmsPercentual / 100,
            CstPis = Entidade<EfdCstPisVO>("50"),
            CstCofins = Entidade<EfdCstCofinsVO>("50"),
            Persisted = true
        };

        [Fact]
        public void ElectricityBillConcludedWithItsTotalsAndAverageIcmsRate()
        {
            // INSERT IGNORE leaves in place any reference rows already seeded by other tests of
            // the collection. Energy product 1 with CFOP 1253 is the product every Item refers to.
            fixture.Executar(
                "INSERT IGNORE INTO TbCad_NotaFiscalModelo (cNotaFiscalModelo, Descricao) VALUES ('06', 'NOTA FISCAL DE ENERGIA ELETRICA')",
                "INSERT IGNORE INTO TbCad_EFD_CFOP (cCfop, Descricao, IsEntrada) VALUES (1253, 'COMPRA DE ENERGIA ELETRICA', 1)",
                "INSERT IGNORE INTO TbCad_EFD_CST_ICMS (cCstIcms, Data, IsSimplesNacional) VALUES ('000', '2026-01-01', 0)",
                "INSERT INTO TbOpr_EnergiaProduto (cEnergiaProduto, Descricao, cProdutoUnidade, ValorUnitario, cCfop) VALUES (1, 'CONSUMO', 1, 0, 1253)");

            // Starting the bill saves its header and returns the entity that the items then point
            // to; the later duplicate refusal depends on this row existing.
            var nota = NotaFiscalEnergiaBusiness.IniciarNotaEnergia(Inicio());
            // Item ICMS is value × rate / 100, so 100 at 18% gives 18.00, and the next item, 50 at
            // 12%, gives 6.00.
            EntityUtils.SaveSingleOperation(Item(nota, 100, 18));
            EntityUtils.SaveSingleOperation(Item(nota, 50, 12));

            // Concluded as the page does it: the totals and average rates from the items, then the state
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // Each total is queried from the saved items through the same entity manager; the
                // products sum to 100 + 50 = 150.
                nota.TotalProdutosValor = NotaFiscalEnergiaBusiness.GetTotalProdutos(em, nota);
                nota.DescontoValor = NotaFiscalEnergiaBusiness.GetTotalDesconto(em, nota);
                // The bill total is also taken from the products' total, 150, which the final
                // query checks.
                nota.TotalNotaValor = NotaFiscalEnergiaBusiness.GetTotalProdutos(em, nota);
                nota.BaseCalculoIcmsValor = NotaFiscalEnergiaBusiness.GetTotalBaseIcms(em, nota);
                // The final query expects 15, the plain mean of 18 and 12; weighting by value, 24
                // / 150 × 100, would give 16 instead.
                nota.IcmsPercentual = NotaFiscalEnergiaBusiness.GetMediaIcmsPercentual(em, nota);
                // ICMS total is 18 + 6 = 24.
                nota.IcmsValor = NotaFiscalEnergiaBusiness.GetTotalIcms(em, nota);
            }
            Assert.Equal(2, NotaFiscalEnergiaBusiness.GetProdutosCount(nota));
            // The state is set only after the totals are filled; the saved bill is then matched
            // with Estado 1 in the query.
            nota.Estado = NotaFiscalEnergiaEstado.Gerada;
            EntityUtils.SaveSingleOperation(nota);

            // One query checks the total, state, ICMS value and rate, and the consumer unit
            // together, so if any of them differs no row matches and the assertion fails.
            Assert.Equal(150m, Convert.ToDecimal(fixture.Valor("SELECT TotalNotaValor FROM TbOpr_NotaFiscalEnergia WHERE Numero = 3030 " +
                "AND cNotaFiscalModelo = '06' AND Estado = 1 AND IcmsValor = 24 AND IcmsPercentual = 15 AND UnidadeConsumidora = '000123456'")));

            // The utility's bill of the same model, series and number is refused
            var erro = Assert.Throws<Exception>(() => NotaFiscalEnergiaBusiness.IniciarNotaEnergia(Inicio()));
            // Inicio() builds the same issuer, model, series and number again, so starting the
            // bill a second time throws with exactly this message.
            Assert.Equal("Já existe uma Nota Fiscal de Energia com o mesmo Emitente, Modelo, Série e Número.", erro.Message);
        }
    }
}
