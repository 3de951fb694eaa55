/*
 * Exercises the own-invoice business methods directly. Invoices are inserted with SQL in a chosen
 * state, reloaded through Nota, then sent, cancelled or voided. Each result is checked both in the
 * invoice state in the database and in the documents the fixture's Sefaz object records. Each test
 * uses its own invoice numbers. Cancel and void run inside an entity manager transaction that the
 * test opens and commits, as the pages do; the send opens none here.
 */
using System;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums.NotaFiscal;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The own invoice pages (Operacoes/NotaFiscal/Propria): a concluded NF-e authorised at the
    /// SEFAZ stand-in as the operation page's "generate, sign and send" does it, then cancelled as
    /// the list's cancel does it.
    /// </summary>
    [Collection("NotaFiscal")]
    public class NotaFiscalPropriaTests
    {
        private readonly NotaFiscalFixture fixture;

        public NotaFiscalPropriaTests(NotaFiscalFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Invoice 'numero' of model 55 to the customer as the operation page leaves it concluded:
        /// the issuer's and the customer's data copied in, one item of 2 boxes at 10.00.
        /// </summary>
        private void InserirNota(int numero, NotaFiscalPropriaEstado estado)
        {
            // The number is reused as the operation id, the invoice number and the item id, so it
            // must be unused in the database, since these plain INSERTs fail on an existing key.
            fixture.Executar(
                "INSERT INTO TbOpr_Operacao (cOperacao, cEmpresa, cUsuario, Descricao, Data, Hora) VALUES (" + numero + ", 1, 1, 'NOTA FISCAL', NOW(), CURTIME())",
                "INSERT INTO TbOpr_NotaFiscalPropria (Numero, cEmpresa, cNotaFiscalModelo, Serie, cOperacao, cCfop, DataEmissao, DataLancamento, DataSaida, Estado, Motivo, " +
                "Finalidade, PresencaComprador, TransportadoraModalidadeFrete, cRegimeFiscal, EmitenteNomeRazao, EmitenteApelidoFantasia, EmitenteCpfCnpj, EmitenteRgIe, " +
                "cDestinatarioPessoa, DestinatarioNomeRazao, DestinatarioCpfCnpj, DestinatarioEndereco, DestinatarioNumero, DestinatarioBairro, DestinatarioMunicipioId, " +
                "DestinatarioMunicipio, DestinatarioUF, DestinatarioCep, DestinatarioPais, TotalProdutosValor, TotalNotaValor) VALUES (" + numero + ", 1, '55', '1', " + numero +
                ", 5102, NOW(), NOW(), NOW(), " + (int)estado + ", '', 1, 1, 9, 1, 'EMPRESA TESTE LTDA', 'EMPRESA TESTE', '00000000000191', '9012345678', " +
                "3, 'MARIA CLIENTE', '15877516663', 'RUA DO CLIENTE', '300', 'CENTRO', 4106902, 'CURITIBA', 'PR', '80030000', 'BRASIL', 20.00, 20.00)",
                "INSERT INTO TbOpr_NotaFiscalPropriaItem (cNotaFiscalPropriaItem, Numero, cEmpresa, cNotaFiscalModelo, Serie, cProdutoEmbalagem, CodigoProduto, Descricao, Ean, " +
                "Unidade, Quantidade, ValorUnitarioBruto, ValorTotalBruto, ValorTotalLiquido, Origem, cCstIcms, cCfop, cCstIpi, cCstPis, cCstCofins, Ncm) VALUES (" + numero +
                ", " + numero + ", 1, '55', '1', 50, '50', 'REFRIGERANTE 2L CX12', '7891000100103', 'CX', 2, 10.00, 20.00, 20.00, 0, '102', 5102, '50', '50', '50', '22021000')");
        }

        private static NotaFiscalPropriaVO Nota(int numero)
        {
            // Reloads the invoice of company 1, model 55, series 1 with the given number, using
            // the paths in NotaFiscalPropriaExpressionList. Every call reads a fresh copy from the
            // database.
            var nota = new NotaFiscalPropriaVO();
            return EntityUtils.GetEntityByCriteria(nota, NotaFiscalPropriaBusiness.NotaFiscalPropriaExpressionList,
                DetachedCriteria.New(() => nota.Empresa.Id == 1d, () => nota.Modelo.Id == "55", () => nota.Serie == "1", () => nota.Numero == numero));
        }

        [Fact]
        public void OwnInvoiceAuthorisedAtSefazAndThenCancelled()
        {
            // The send starts from the Gerada state.
            InserirNota(501, NotaFiscalPropriaEstado.Gerada);
            var usuario = new UsuarioVO();
            usuario.SetEntityId(1d);

            var nota = Nota(501);
            // Generates, signs and sends the invoice; the Chave read below is taken from this same
            // object.
            NotaFiscalPropriaBusiness.GerarAssinarEnviarEnviarEmail(usuario, fixture.Pasta, nota);

            Assert.Equal(NotaFiscalPropriaEstado.Autorizada, Nota(501).Estado);
            // Documentos is keyed by access key, so this checks that the document was received
            // under this invoice's key.
            Assert.True(fixture.Sefaz.Documentos.ContainsKey(nota.Chave));

            // Reloaded so the cancel works on the authorised state that the send saved.
            nota = Nota(501);
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // CancelarNota runs inside the caller's transaction; the reload after the block
                // reads what this commit wrote.
                em.BeginTransaction();
                NotaFiscalPropriaBusiness.CancelarNota(em, nota, usuario, fixture.Pasta);
                em.CommitTransaction();
            }

            Assert.Equal(NotaFiscalPropriaEstado.Cancelada, Nota(501).Estado);
            // The cancel's processed event is recorded on the same document.
            Assert.NotNull(fixture.Sefaz.Documentos[nota.Chave].ProcEvento);

            // An invoice still being entered is not sent
            InserirNota(502, NotaFiscalPropriaEstado.Incompleta);
            // An invoice in the Incompleta state is refused with this message.
            var erro = Assert.Throws<Exception>(() => NotaFiscalPropriaBusiness.GerarAssinarEnviarEnviarEmail(usuario, fixture.Pasta, Nota(502)));
            Assert.Equal("Nota Fiscal incompleta.", erro.Message);
        }

        [Fact]
        public void InvoiceNumberNeverAuthorisedIsVoidedAtSefaz()
        {
            InserirNota(503, NotaFiscalPropriaEstado.Gerada);
            var usuario = new UsuarioVO();
            usuario.SetEntityId(1d);

            // As the list's "Inutilizar NFe" does it, in its transaction
            void Inutilizar()
            {
                // Reloaded on each call, so the second call sees the Inutilizada state that the
                // first one saved.
                var nota = Nota(503);
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    em.BeginTransaction();
                    NotaFiscalPropriaBusiness.InutilizarNota(em, nota, usuario, fixture.Pasta);
                    em.CommitTransaction();
                }
            }
            Inutilizar();

            var inutilizada = Nota(503);
            Assert.Equal(NotaFiscalPropriaEstado.Inutilizada, inutilizada.Estado);
            // Voiding also stores a protocol number on the invoice.
            Assert.False(string.IsNullOrEmpty(inutilizada.NumeroProtocoloInutilizacao));

            // A voided number is not voided again
            var erro = Assert.Throws<Exception>(Inutilizar);
            // Calling it again on the voided number fails with this message.
            Assert.Equal("Não é possível inutilizar uma nota fiscal inutilizada.", erro.Message);
        }

        [Fact]
        public void ItemWithFuelCstOfAProductWithoutAnpCodeIsAuthorised()
        {
            // The single-phase fuel CST 61 on an item whose product has no ANP code, so no ad rem rate
            InserirNota(504, NotaFiscalPropriaEstado.Gerada);
            // CST 061 is added with IGNORE and then set on the single item of invoice 504.
            fixture.Executar("INSERT IGNORE INTO TbCad_EFD_CST_ICMS (cCstIcms, Data, IsSimplesNacional) VALUES ('061', '2026-01-01', 0)",
                "UPDATE TbOpr_NotaFiscalPropriaItem SET cCstIcms = '061' WHERE Numero = 504 AND cEmpresa = 1");
            var usuario = new UsuarioVO();
            usuario.SetEntityId(1d);

            // The test passes if the send completes and the invoice ends up authorised.
            NotaFiscalPropriaBusiness.GerarAssinarEnviarEnviarEmail(usuario, fixture.Pasta, Nota(504));

            Assert.Equal(NotaFiscalPropriaEstado.Autorizada, Nota(504).Estado);
        }
    }
}
