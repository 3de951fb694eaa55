/*
 * Calls the supplier invoice business methods directly on the fixture's database, as the
 * operation, list, import and blind check pages call them, and checks the rows they leave with raw
 * SQL through the fixture. Entities are referenced by id through Entidade, and Inicio builds the
 * header of supplier 2's invoice 1234. Tests that start their own invoice change its number,
 * because the first test shows that a repeated supplier, model, series and number is refused. All
 * tests share the collection's database, so assertions filter by invoice number and allow for
 * stock that other tests in the collection moved.
 */
using System;
using PelnoDex.Business.Exceptions;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Enums.NotaFiscal;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.NFe.Client.Results;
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
        /// <summary>
        /// Shared by every test of the NotaFiscal collection: its database, folder and SQL helpers
        /// persist from one test to the next.
        /// </summary>
        private readonly NotaFiscalFixture fixture;

        public NotaFiscalFornecedorTests(NotaFiscalFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Makes an entity that carries only its id, enough to reference an existing row in a save
        /// or a business call. Numeric keys are passed as double and code keys as strings, as the
        /// calls below show.
        /// </summary>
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
            // Starts invoice 1234 of supplier 2 from the header alone and returns the saved
            // invoice, which the item then points to.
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
            // Saved on its own, as the page's item window saves it: 5 boxes at 60 give 300 both
            // gross and net.
            EntityUtils.SaveSingleOperation(item);

            // Concluded by the operation page, its stock confirmed from the list
            nota.Estado = NotaFiscalFornecedorEstado.Gerada;
            // The state is set to Gerada and saved before ConfirmarEstoque, following the page's
            // order: the operation page concludes the invoice, then the list confirms its stock.
            EntityUtils.SaveSingleOperation(nota);
            NotaFiscalFornecedorBusiness.ConfirmarEstoque(Entidade<UsuarioVO>(1d), nota);

            // Gerada is stored as 1, and confirming the stock also sets IsEstoqueConfirmado on the
            // invoice.
            Assert.Equal(1L, Convert.ToInt64(fixture.Valor("SELECT COUNT(*) FROM TbOpr_NotaFiscalFornecedor WHERE Numero = 1234 AND Estado = 1 AND IsEstoqueConfirmado = 1")));
            // The packaging holds 12 units, so 5 boxes put 5 × 12 = 60 into EntradasNFe.
            Assert.Equal(60m, Convert.ToDecimal(fixture.Valor("SELECT EntradasNFe FROM TbCad_ProdutoEstoque WHERE cEmpresa = 1 AND cProdutoEmbalagem = 50")));
            // less what the collection's own NF-e authorised of the same packaging took out
            Assert.Equal(60m - Convert.ToDecimal(fixture.Valor("SELECT COALESCE(SaidasNFe, 0) FROM TbCad_ProdutoEstoque WHERE cEmpresa = 1 AND cProdutoEmbalagem = 50")),
                Convert.ToDecimal(fixture.Valor("SELECT EstoqueAtual FROM TbCad_ProdutoEstoque WHERE cEmpresa = 1 AND cProdutoEmbalagem = 50")));

            // The same supplier's invoice of the same model, series and number is refused
            var erro = Assert.Throws<Exception>(() => NotaFiscalFornecedorBusiness.IniciarNotaFornecedor(Inicio()));
            // Assert.Throws<Exception> passes only for that exact type, not a subclass. The
            // duplicate is caught from the header alone, with no item involved.
            Assert.Equal("Já existe uma Nota Fiscal de Fornecedor com o mesmo Emitente, Modelo, Série e Número.", erro.Message);
        }

        [Fact]
        public void SupplierInvoicePageConcludesOnlyWithItemsAndTotalsThem()
        {
            var inicio = Inicio();
            // Number 1240 keeps this invoice apart from 1234, which the first test starts and
            // which would be refused here as a duplicate.
            inicio.Numero = 1240;
            var nota = NotaFiscalFornecedorBusiness.IniciarNotaFornecedor(inicio);

            // The page's "Concluir" refuses an invoice with no items
            Assert.Equal(0, NotaFiscalFornecedorBusiness.GetProdutosCount(nota));

            // Two items as the page's item window saves them, with their freight, discount and IPI
            foreach (var (quantidade, frete, desconto, ipi) in new[] { (5m, 10m, 5m, 15m), (2m, 4m, 0m, 6m) })
                EntityUtils.SaveSingleOperation(new NotaFiscalFornecedorItemVO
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
                    Quantidade = quantidade,
                    ValorUnitarioBruto = 60,
                    ValorTotalBruto = quantidade * 60,
                    ValorTotalLiquido = quantidade * 60 - desconto,
                    FreteValor = frete,
                    DescontoValor = desconto,
                    IpiValor = ipi,
                    Persisted = true
                });

            // The totals the page recalculates before it concludes, summed over this invoice's items only
            Assert.Equal(2, NotaFiscalFornecedorBusiness.GetProdutosCount(nota));
            // Products sum the gross totals, 5 × 60 + 2 × 60 = 300 + 120 = 420, not the net 295 +
            // 120. Invoice 1234's 300 of the same packaging is left out even when that test has
            // run.
            Assert.Equal(420m, NotaFiscalFornecedorBusiness.GetTotalProdutos(nota));
            // Freight is 10 + 4 = 14.
            Assert.Equal(14m, NotaFiscalFornecedorBusiness.GetTotalFrete(nota));
            // Discount is 5 + 0 = 5.
            Assert.Equal(5m, NotaFiscalFornecedorBusiness.GetTotalDesconto(nota));
            // IPI is 15 + 6 = 21.
            Assert.Equal(21m, NotaFiscalFornecedorBusiness.GetTotalIpi(nota));
        }

        /// <summary>
        /// Supplier 2's NF-e 4321 to the company as the import page reads it from the uploaded XML:
        /// one item of 10 units at 7.50 whose code the company doesn't know, ICMS 18% on 75.00.
        /// </summary>
        private static string NfeProc(string destinatario) =>
            "<nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\"><NFe><infNFe Id=\"NFe41261111222333000181550010000043211000043215\" versao=\"4.00\">" +
            "<ide><cUF>41</cUF><cNF>00004321</cNF><natOp>VENDA</natOp><mod>55</mod><serie>1</serie><nNF>4321</nNF><dhEmi>2026-11-05T10:00:00-03:00</dhEmi>" +
            "<dhSaiEnt>2026-11-05T11:00:00-03:00</dhSaiEnt><tpNF>1</tpNF><idDest>1</idDest><cMunFG>4106902</cMunFG><tpImp>1</tpImp><tpEmis>1</tpEmis><cDV>5</cDV>" +
            "<tpAmb>2</tpAmb><finNFe>1</finNFe><indFinal>0</indFinal><indPres>9</indPres><procEmi>0</procEmi><verProc>1.0</verProc></ide>" +
            "<emit><CNPJ>11222333000181</CNPJ><xNome>DISTRIBUIDORA SUL LTDA</xNome><enderEmit><xLgr>RUA DAS FLORES</xLgr><nro>200</nro><xBairro>CENTRO</xBairro>" +
            "<cMun>4106902</cMun><xMun>CURITIBA</xMun><UF>PR</UF><CEP>80010000</CEP><fone>4132221100</fone></enderEmit><IE>1234567890</IE><CRT>3</CRT></emit>" +
            "<dest><CNPJ>" + destinatario + "</CNPJ><xNome>EMPRESA TESTE LTDA</xNome><indIEDest>1</indIEDest><IE>9012345678</IE></dest>" +
            "<det nItem=\"1\"><prod><cProd>A-77</cProd><cEAN>SEM GTIN</cEAN><xProd>AGUA MINERAL 500ML</xProd><NCM>22021000</NCM><CFOP>5102</CFOP><uCom>UN</uCom><qCom>10.0000</qCom>" +
            "<vUnCom>7.50</vUnCom><vProd>75.00</vProd><cEANTrib>SEM GTIN</cEANTrib><uTrib>UN</uTrib><qTrib>10.0000</qTrib><vUnTrib>7.50</vUnTrib><indTot>1</indTot></prod>" +
            "<imposto><ICMS><ICMS00><orig>0</orig><CST>00</CST><modBC>3</modBC><vBC>75.00</vBC><pICMS>18.00</pICMS><vICMS>13.50</vICMS></ICMS00></ICMS>" +
            "<PIS><PISNT><CST>07</CST></PISNT></PIS><COFINS><COFINSNT><CST>07</CST></COFINSNT></COFINS></imposto></det>" +
            "<total><ICMSTot><vBC>75.00</vBC><vICMS>13.50</vICMS><vProd>75.00</vProd><vNF>75.00</vNF></ICMSTot></total><transp><modFrete>9</modFrete></transp>" +
            "<pag><detPag><tPag>90</tPag><vPag>0.00</vPag></detPag></pag>" +
            "</infNFe></NFe><protNFe versao=\"4.00\"><infProt><chNFe>41261111222333000181550010000043211000043215</chNFe><nProt>141260000004321</nProt><cStat>100</cStat></infProt></protNFe></nfeProc>";

        /// <summary>
        /// Imports an NF-e for a product the company hasn't registered, checks that a second import
        /// of it is refused, cancels it, and imports it again.
        /// </summary>
        [Fact]
        public void SupplierXmlImportedLeavesTheInvoiceWithItsUnknownItemPendingAndImportsAgainOnceCancelled()
        {
            // The company's CNPJ is set on the entity by hand, because the import compares the
            // XML's recipient CNPJ with it, and an entity from Entidade carries only its id.
            var empresa = Entidade<EmpresaVO>(1d);
            empresa.PessoaJuridica = new PessoaJuridicaVO { Pessoa = Entidade<PessoaVO>(1d) };
            empresa.PessoaJuridica.Pessoa.CpfCnpj = "00000000000191";
            var usuario = Entidade<UsuarioVO>(1d);
            // The phone types (the supplier's phone in the XML is kept as its default one) and the
            // XML's tax codes: ICMS with the goods' origin, PIS/COFINS not taxed, IPI by default
            fixture.Executar("INSERT IGNORE INTO TbCad_PessoaFoneTipo (cFoneTipo, Descricao) VALUES (1, 'RESIDENCIAL'), (2, 'COMERCIAL')",
                "INSERT IGNORE INTO TbCad_EFD_CST_ICMS (cCstIcms, Data, IsSimplesNacional) VALUES ('000', '2026-01-01', 0)",
                "INSERT IGNORE INTO TbCad_EFD_CST_PIS (cCstPis, Data) VALUES ('07', '2026-01-01')",
                "INSERT IGNORE INTO TbCad_EFD_CST_COFINS (cCstCofins, Data) VALUES ('07', '2026-01-01')",
                "INSERT IGNORE INTO TbCad_EFD_CST_IPI (cCstIpi, Data) VALUES ('03', '2026-01-01')");

            // As the import page does it: the invoice, then its mirror
            var xml = new NFeDistDFeDownloadResult(NfeProc("00000000000191"));
            // Writes the invoice and its unregistered item, given the fixture's folder. The mirror
            // is imported afterwards from the same download result.
            NotaFiscalFornecedorBusiness.ImportarNotaFiscal(empresa, usuario, xml, fixture.Pasta, new NotaFiscalFornecedorImportarArgs(), false, false);
            NotaFiscalFornecedorBusiness.ImportarNotaFiscalEspelho(empresa, usuario, xml);

            // The invoice waits being entered with its XML; its item, unknown to the company, waits
            // among the pending products with the XML's values (the totals count registered items only)
            Assert.Equal(1L, Convert.ToInt64(fixture.Valor("SELECT COUNT(*) FROM TbOpr_NotaFiscalFornecedor WHERE Numero = 4321 AND Estado = 0 AND IsXmlImportado = 1 " +
                "AND Chave = '41261111222333000181550010000043211000043215' AND XmlProcesso LIKE '%141260000004321%' AND TotalNotaValor = 0")));
            // ICMS 13.50 is 18% of the 75.00 base, and 10 × 7.50 gives the net total of 75. The
            // XML's origin 0 and CST 00 are stored together as '000', which is why that code is
            // seeded above.
            Assert.Equal(13.50m, Convert.ToDecimal(fixture.Valor("SELECT IcmsValor FROM TbOpr_NotaFiscalFornecedorItemNaoCadastrado WHERE Numero = 4321 " +
                "AND CodigoProduto = 'A-77' AND Quantidade = 10 AND ValorTotalLiquido = 75 AND cCstIcms = '000'")));
            // The mirror gets one row for the invoice.
            Assert.Equal(1L, Convert.ToInt64(fixture.Valor("SELECT COUNT(*) FROM TbOpr_NotaFiscalFornecedorEspelho WHERE Numero = 4321")));

            // The same invoice again is refused as already imported
            Assert.Throws<NotaFiscalFornecedorJaImportadaException>(() => NotaFiscalFornecedorBusiness.ImportarNotaFiscal(empresa, usuario, xml, fixture.Pasta,
                new NotaFiscalFornecedorImportarArgs(), false, false));

            // The list's "Cancelar" cancels it and drops its items; then one addressed to another
            // company is refused, and the same XML imports again into the cancelled invoice
            var nota = new NotaFiscalFornecedorVO();
            // Loads invoice 4321 with the properties listed: its number, its operation with that
            // operation's company, and its entry date.
            nota = EntityUtils.GetEntityByCriteria(nota, ExpressionList.New(() => nota.Numero, () => nota.Operacao.Id, () => nota.Operacao.Empresa.Id,
                () => nota.DataLancamento), DetachedCriteria.New(() => nota.Numero == 4321d));
            // Cancelling deletes the unregistered items and puts the invoice in state 5.
            NotaFiscalFornecedorBusiness.CancelarNotaFiscal(nota);
            Assert.Equal(0L, Convert.ToInt64(fixture.Valor("SELECT COUNT(*) FROM TbOpr_NotaFiscalFornecedorItemNaoCadastrado WHERE Numero = 4321")));
            Assert.Equal(5, Convert.ToInt32(fixture.Valor("SELECT Estado FROM TbOpr_NotaFiscalFornecedor WHERE Numero = 4321")));

            // The same invoice addressed to another CNPJ is refused with this exact message, so
            // after the cancellation the recipient is still checked against the company.
            var erro = Assert.Throws<Exception>(() => NotaFiscalFornecedorBusiness.ImportarNotaFiscal(empresa, usuario,
                new NFeDistDFeDownloadResult(NfeProc("99888777000166")), fixture.Pasta, new NotaFiscalFornecedorImportarArgs(), false, false));
            Assert.Equal("O CNPJ do destinatário da nota fiscal é diferente do CNPJ da empresa.", erro.Message);

            // The original XML imports again. The join counts exactly one unregistered item on an
            // invoice of number 4321 in state 0.
            NotaFiscalFornecedorBusiness.ImportarNotaFiscal(empresa, usuario, xml, fixture.Pasta, new NotaFiscalFornecedorImportarArgs(), false, false);
            Assert.Equal(1L, Convert.ToInt64(fixture.Valor("SELECT COUNT(*) FROM TbOpr_NotaFiscalFornecedorItemNaoCadastrado i JOIN TbOpr_NotaFiscalFornecedor n " +
                "ON n.Numero = i.Numero AND n.cPessoa = i.cPessoa AND n.Serie = i.Serie WHERE n.Numero = 4321 AND n.Estado = 0")));
        }

        [Fact]
        public void CancellingDropsTheItemsOfCancelledReturnsOnlyAndKeepsTheConfirmedOnes()
        {
            // Invoice 1260 of supplier 2 returned twice, one return confirmed and one cancelled, an item each
            fixture.Executar(
                "INSERT INTO TbOpr_NotaFiscalFornecedorDevolucao (cOperacao, cEmpresa, cPessoa, cNotaFiscalModelo, Serie, Numero, Estado) VALUES " +
                "(12601, 1, 2, '01', '1', 1260, 1), (12602, 1, 2, '01', '1', 1260, 10)",
                "INSERT INTO TbOpr_NotaFiscalFornecedorDevolucaoItem (cDevolucaoItem, cOperacao, cEmpresa, Quantidade) VALUES (12601, 12601, 1, 1), (12602, 12602, 1, 1)");
            // Built in memory and never saved. It carries only the company, supplier, model,
            // series and number that the two returns were written with.
            var nota = new NotaFiscalFornecedorVO { Empresa = Entidade<EmpresaVO>(1d), Pessoa = Entidade<PessoaVO>(2d), Modelo = Entidade<NotaFiscalModeloVO>("01"), Serie = "1", Numero = 1260 };

            // The delete runs inside a transaction that the caller opens and commits; the commit
            // is what lets the fixture's own connection see the result.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                em.BeginTransaction();
                // Returns 1, for the single item of return 12602, whose state 10 is the cancelled
                // one in this setup.
                Assert.Equal(1, NotaFiscalFornecedorBusiness.DeletarItensDeTodasDevolucoesCanceladas(em, nota));
                em.CommitTransaction();
            }
            // GROUP_CONCAT over the remaining items gives only 12601, so the confirmed return
            // (state 1) keeps its item.
            Assert.Equal("12601", Convert.ToString(fixture.Valor("SELECT GROUP_CONCAT(cOperacao) FROM TbOpr_NotaFiscalFornecedorDevolucaoItem WHERE cOperacao IN (12601, 12602)")));
        }

        [Fact]
        public void BlindCheckByQuantityExpectsEachLineAsTheInvoiceItemHasIt()
        {
            var inicio = Inicio();
            // Number 1241 keeps this invoice apart from the others this collection starts.
            inicio.Numero = 1241;
            var nota = NotaFiscalFornecedorBusiness.IniciarNotaFornecedor(inicio);
            EntityUtils.SaveSingleOperation(new NotaFiscalFornecedorItemVO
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
            });

            // The blind check page's "Iniciar" for a user who checks by quantity: one line per
            // item, nothing counted yet, against the 5 boxes the invoice lists
            var conferencia = NotaFiscalFornecedorConferenciaCegaBusiness.InciarNotaFiscalFornecedorConferenciaCega(
                Entidade<EmpresaVW>(1d), Entidade<UsuarioVO>(1d), nota, true);

            // The check line expects the invoice item's 5 boxes, not the 60 units they hold, and
            // nothing is registered yet. Valor reads only the first row, and Convert.ToDecimal
            // turns the null of a missing row into 0, so the assertion fails when no line was
            // made.
            Assert.Equal(5m, Convert.ToDecimal(fixture.Valor("SELECT QuantidadeEsperada FROM TbOpr_NotaFiscalFornecedorConferenciaCegaItem " +
                "WHERE QuantidadeRegistrada = 0 AND cOperacao = " + conferencia.Operacao.Id)));
        }
    }
}
