/*
 * Drives the transport invoice business layer directly against the fixture's database rather than
 * through a page. Seed rows supply the model, the CFOP, the ICMS CST and the freight product that
 * the item refers to. The note is then started, its freight item saved, its totals filled from the
 * business layer's sums, and the note saved as generated. Order matters: the item is saved before
 * the totals are asked for, and the second start comes last, so the duplicate that is refused is
 * the note concluded above.
 */
using System;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Transporte;
using PelnoDex.Domain.Enums.NotaFiscal;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The transport invoice pages (Operacoes/NotaFiscal/Transporte): a carrier's CT-e entered with
    /// its freight item and concluded with the totals the operation page computes.
    /// </summary>
    [Collection("NotaFiscal")]
    public class NotaFiscalTransporteTests
    {
        /// <summary>
        /// Handed in by xUnit for the collection; its Executar writes seed rows and its Valor reads
        /// back one value of a query.
        /// </summary>
        private readonly NotaFiscalFixture fixture;

        public NotaFiscalTransporteTests(NotaFiscalFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Builds an entity that holds only its key, so a saved record refers to an existing row by
        /// id. Numeric keys are passed as doubles (1d, 2d, 1353d) and coded keys as strings ("57",
        /// "000").
        /// </summary>
        private static T Entidade<T>(object id) where T : Entity, new()
        {
            var entidade = new T();
            entidade.SetEntityId(id);
            return entidade;
        }

        /// <summary>The header of the page's start: the carrier's (person 2) CT-e 777 of model 57.</summary>
        private static NotaFiscalTransporteArgs Inicio()
        {
            // This CPF/CNPJ is what the final query expects as the note's EmitenteCpfCnpj, so the
            // two values must stay equal.
            var transportadora = Entidade<PessoaVO>(2d);
            transportadora.NomeRazao = "DISTRIBUIDORA SUL LTDA";
            transportadora.CpfCnpj = "11222333000181";
            return new NotaFiscalTransporteArgs
            {
                Empresa = Entidade<EmpresaVO>(1d),
                Usuario = Entidade<UsuarioVO>(1d),
                Pessoa = transportadora,
                Modelo = Entidade<NotaFiscalModeloVO>("57"),
                Serie = "1",
                Numero = 777,
                Cfop = Entidade<EfdCfopVO>(1353d),
                DataEmissao = new DateTime(2026, 11, 6),
                DataLancamento = new DateTime(2026, 11, 7)
            };
        }

        [Fact]
        public void CarrierCteEnteredAndConcludedWithItsFreightTotals()
        {
            // INSERT IGNORE leaves rows that are already present untouched, so those seeds can run
            // again on the same database.
            fixture.Executar(
                "INSERT IGNORE INTO TbCad_NotaFiscalModelo (cNotaFiscalModelo, Descricao) VALUES ('57', 'CONHECIMENTO DE TRANSPORTE ELETRONICO')",
                "INSERT IGNORE INTO TbCad_EFD_CFOP (cCfop, Descricao, IsEntrada) VALUES (1353, 'AQUISICAO DE SERVICO DE TRANSPORTE', 1)",
                "INSERT IGNORE INTO TbCad_EFD_CST_ICMS (cCstIcms, Data, IsSimplesNacional) VALUES ('000', '2026-01-01', 0)",
                "INSERT INTO TbOpr_TransporteProduto (cTransporteProduto, Descricao, cProdutoUnidade, ValorUnitario, cCfop) VALUES (1, 'FRETE', 1, 0, 1353)");

            var nota = NotaFiscalTransporteBusiness.IniciarNotaTransporte(Inicio());
            // Stored as a kept record, though it names no redispatch party
            Assert.Equal(1L, Convert.ToInt64(fixture.Valor("SELECT Persisted FROM TbOpr_NotaFiscalTransporte WHERE Numero = 777 AND cNotaFiscalModelo = '57'")));

            // The freight item as the page's product window saves it: 1 x 250.00, ICMS 12%
            EntityUtils.SaveSingleOperation(new NotaFiscalTransporteProdutoItemVO
            {
                NotaFiscalTransporte = nota,
                TransporteProduto = Entidade<TransporteProdutoVO>(1d),
                Cfop = Entidade<EfdCfopVO>(1353d),
                ProdutoUnidade = Entidade<ProdutoUnidadeVO>(1d),
                Descricao = "FRETE",
                Quantidade = 1,
                ValorUnitarioBruto = 250,
                ValorTotalBruto = 250,
                ValorTotalLiquido = 250,
                CstIcms = Entidade<EfdCstIcmsVO>("000"),
                BaseCalculoIcms = 250,
                IcmsPercentual = 12,
                IcmsValor = 30,
                CstPis = Entidade<EfdCstPisVO>("50"),
                CstCofins = Entidade<EfdCstCofinsVO>("50"),
                Persisted = true
            });

            // Concluded as the page does it: the totals from the items, then the state
            nota.BaseCalculoIcmsValor = NotaFiscalTransporteBusiness.GetTotalBaseIcms(nota);
            nota.IcmsValor = NotaFiscalTransporteBusiness.GetTotalIcms(nota);
            nota.TotalProdutosValor = NotaFiscalTransporteBusiness.GetTotalProdutos(nota);
            nota.DescontoValor = NotaFiscalTransporteBusiness.GetTotalDesconto(nota);
            // With one item of 1 x 250 at 12%, the base is 250, the ICMS 30, the products 250 and
            // the discount 0, so the total is 250 - 0 = 250, the figures the query below looks
            // for.
            nota.TotalNotaValor = nota.TotalProdutosValor - nota.DescontoValor;
            // A count of one shows the freight line is attached to this note before the note is
            // marked generated.
            Assert.Equal(1, NotaFiscalTransporteBusiness.GetProdutosCount(nota));
            nota.Estado = NotaFiscalTransporteEstado.Gerada;
            EntityUtils.SaveSingleOperation(nota);

            // Every condition sits in one WHERE, so one assertion checks the total, the generated
            // state as Estado = 1, the ICMS and the emitter taken from the carrier; any mismatch
            // leaves no row and the assertion fails.
            Assert.Equal(250m, Convert.ToDecimal(fixture.Valor("SELECT TotalNotaValor FROM TbOpr_NotaFiscalTransporte WHERE Numero = 777 " +
                "AND cNotaFiscalModelo = '57' AND Estado = 1 AND IcmsValor = 30 AND EmitenteCpfCnpj = '11222333000181'")));

            // The carrier's CT-e of the same model, series and number is refused
            var erro = Assert.Throws<Exception>(() => NotaFiscalTransporteBusiness.IniciarNotaTransporte(Inicio()));
            // The message is compared word for word, so rewording it in the business layer breaks
            // this test.
            Assert.Equal("Já existe uma Nota Fiscal de Transporte com o mesmo Emitente, Modelo, Série e Número.", erro.Message);
        }
    }
}
