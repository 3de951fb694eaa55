using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using MySql.Data.MySqlClient;
using Tests.Shared;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The own invoices' list page (Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropria) as the site
    /// serves it: an invoice ready to be sent, selected in the grid, authorised at the SEFAZ stand-in
    /// by "Autorizar NFe" and cancelled by "Cancelar NFe". The collection's fixture put the company's
    /// certificate in the user's store, where the site's process finds it by its serial number; the
    /// stand-in listens where the site's web.config points the NF-e services.
    /// </summary>
    [Collection("NotaFiscal")]
    public class NotaFiscalPaginasTests : IClassFixture<SiteFixture>, IClassFixture<NotaFiscalPaginasTests.SefazDoSite>
    {
        /// <summary>The SEFAZ stand-in at the address of the site's setting Veltatec.NFe.SefazUrl.</summary>
        public sealed class SefazDoSite : IDisposable
        {
            public Sefaz.SefazServer Servidor { get; } = new Sefaz.SefazServer(18543);

            public void Dispose()
            {
                Servidor.Dispose();
            }
        }

        private const string LISTA = "/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropria.aspx?Q=1&TabId=tabPanelPrincipal";

        /// <summary>The page's resource manager, which runs the answer of a confirmation box.</summary>
        private const string GERENCIADOR = "ctl00$ctl00$ctl00$contentResourceManager$resourceManagerGenericoBase";

        private readonly SiteFixture site;
        private readonly Sefaz.SefazServer sefaz;

        public NotaFiscalPaginasTests(NotaFiscalFixture notaFiscal, SiteFixture site, SefazDoSite sefaz)
        {
            this.site = site;
            this.sefaz = sefaz.Servidor;
            if (reiniciado)
                return;
            Executar(
                // The company's address in Curitiba and its phone, its CNPJ the certificate's; a customer with her address
                "UPDATE TbCad_Pessoa SET CpfCnpj = '00000000000191' WHERE cPessoa = 1",
                "INSERT IGNORE INTO TbCad_Pais (cPais, Nome) VALUES (1058, 'BRASIL')",
                "INSERT IGNORE INTO TbCad_UF (cUF, Nome, UF, Sistema) VALUES (41, 'PARANA', 'PR', 1)",
                "INSERT IGNORE INTO TbCad_Municipio (cMunicipio, Nome, UF, cUF, cPais, Sistema) VALUES (4106902, 'CURITIBA', 'PR', 41, 1058, 1)",
                "INSERT IGNORE INTO TbCad_Bairro (cBairro, Nome) VALUES (1, 'CENTRO')",
                "INSERT IGNORE INTO TbCad_PessoaEndereco (cEndereco, cPessoa, CEP, Descricao, Numero, cMunicipio, cBairro, Padrao) VALUES " +
                "(1, 1, '80020310', 'RUA XV DE NOVEMBRO', '100', 4106902, 1, 1), (3, 3, '80030000', 'RUA DO CLIENTE', '300', 4106902, 1, 1)",
                "INSERT IGNORE INTO TbCad_PessoaFone (cFone, cPessoa, Fone, Padrao) VALUES (1, 1, '4133334444', 1)",
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (3, 'MARIA CLIENTE', '15877516663', 'F'), (4, 'CONSUMIDOR', '', 'F')",
                "INSERT IGNORE INTO TbCad_PessoaFisica (cPessoa) VALUES (3), (4)",
                "INSERT IGNORE INTO TbCad_Cliente (cCliente, cPessoa) VALUES (9, 4)",
                // The model, the sale CFOP and the item's tax codes; a product with its NCM in a box of 12
                "INSERT IGNORE INTO TbCad_NotaFiscalModelo (cNotaFiscalModelo, Descricao) VALUES ('55', 'NOTA FISCAL ELETRONICA')",
                "INSERT IGNORE INTO TbCad_EFD_CFOP (cCfop, Descricao, IsEntrada) VALUES (5102, 'VENDA DE MERCADORIA', 0), (1102, 'COMPRA PARA COMERCIALIZACAO', 1)",
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, RgIe, TipoPessoa) VALUES (20, 'DISTRIBUIDORA SUL LTDA', '11222333000181', '1234567890', 'J')",
                "INSERT IGNORE INTO TbCad_PessoaJuridica (cPessoa) VALUES (20)",
                "INSERT IGNORE INTO TbCad_EFD_CST_ICMS (cCstIcms, Data, IsSimplesNacional) VALUES ('102', '2026-01-01', 1)",
                "INSERT IGNORE INTO TbCad_EFD_CST_IPI (cCstIpi, Data) VALUES ('50', '2026-01-01')",
                "INSERT IGNORE INTO TbCad_EFD_CST_PIS (cCstPis, Data) VALUES ('50', '2026-01-01')",
                "INSERT IGNORE INTO TbCad_EFD_CST_COFINS (cCstCofins, Data) VALUES ('50', '2026-01-01')",
                "INSERT IGNORE INTO TbCad_EFD_RegimeFiscal (cRegimeFiscal, Descricao) VALUES (1, 'SIMPLES NACIONAL')",
                "INSERT IGNORE INTO TbCad_EFD_NCM (cNcm, Descricao) VALUES ('22021000', 'AGUAS')",
                "INSERT IGNORE INTO TbCad_ProdutoUnidade (cProdutoUnidade, Sigla, Descricao) VALUES (1, 'CX', 'CAIXA')",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao, cNcm) VALUES (1, 'REFRIGERANTE 2L', '22021000')",
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, QtdeEmbalagem, Fator, Ean, cProdutoUnidade) VALUES (50, 1, 12, 100, '7891000100103', 1)",
                "INSERT IGNORE INTO TbCad_ProdutoEstoque (cProdutoEmbalagem, cEmpresa) VALUES (50, 1)",
                // The company's NF-e preferences (version 4.00 layout, test environment, normal issue, its
                // regime, its consumer client, its certificate) and the user's right to cancel an NF-e
                "INSERT INTO TbCad_CertificadoDigital (cCertificadoDigital, Serial, Cadeia) VALUES (1, '" + notaFiscal.Certificado.SerialNumber + "', '')",
                "INSERT INTO TbCad_EmpresaParametroConfig (cEmpresaParametro, cEmpresa, Value) SELECT cEmpresaParametro, 1, CASE `Key` " +
                "WHEN 'PacoteLiberacaoNFe' THEN '8' WHEN 'AmbienteNFe' THEN '2' WHEN 'TipoEmissaoNFe' THEN '1' WHEN 'TipoImpressaoDANFE' THEN '1' " +
                "WHEN 'RegimeFiscal' THEN '1' WHEN 'ClienteConsumidorGeral' THEN '9' WHEN 'CertificadoDigitalNFe' THEN '1' END FROM TbSys_EmpresaParametro " +
                "WHERE `Key` IN ('PacoteLiberacaoNFe', 'AmbienteNFe', 'TipoEmissaoNFe', 'TipoImpressaoDANFE', 'RegimeFiscal', 'ClienteConsumidorGeral', 'CertificadoDigitalNFe')",
                "INSERT INTO TbCad_UsuarioParametroConfig (cUsuarioParametro, cUsuario, cEmpresa, Value) SELECT cUsuarioParametro, 1, 1, 'true' FROM TbSys_UsuarioParametro WHERE `Key` = 'CancelarNfe'");
            // The preferences are read when the site starts
            site.Reiniciar();
            reiniciado = true;
        }

        private static bool reiniciado;

        private static void Executar(params string[] statements)
        {
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Database={SiteFixture.DATABASE};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            {
                connection.Open();
                foreach (var sql in new[] { "SET SESSION sql_mode = ''", "SET SESSION foreign_key_checks = 0" }.Concat(statements))
                    using (var command = new MySqlCommand(sql, connection))
                        command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Invoice 'numero' of model 55 to the customer as the operation page leaves it ready to be
        /// sent: the issuer's and the customer's data copied in, one item of 2 boxes at 10.00.
        /// </summary>
        private static void InserirNota(int numero, int estado)
        {
            Executar(
                "INSERT INTO TbOpr_Operacao (cOperacao, cEmpresa, cUsuario, Descricao, Data, Hora) VALUES (" + numero + ", 1, 1, 'NOTA FISCAL', NOW(), CURTIME())",
                "INSERT INTO TbOpr_NotaFiscalPropria (Numero, cEmpresa, cNotaFiscalModelo, Serie, cOperacao, cCfop, DataEmissao, DataLancamento, DataSaida, Estado, Motivo, " +
                "Finalidade, PresencaComprador, TransportadoraModalidadeFrete, cRegimeFiscal, EmitenteNomeRazao, EmitenteApelidoFantasia, EmitenteCpfCnpj, EmitenteRgIe, " +
                "cDestinatarioPessoa, DestinatarioNomeRazao, DestinatarioCpfCnpj, DestinatarioEndereco, DestinatarioNumero, DestinatarioBairro, DestinatarioMunicipioId, " +
                "DestinatarioMunicipio, DestinatarioUF, DestinatarioCep, DestinatarioPais, TotalProdutosValor, TotalNotaValor) VALUES (" + numero + ", 1, '55', '1', " + numero +
                ", 5102, NOW(), NOW(), NOW(), " + estado + ", '', 1, 1, 9, 1, 'Comercio Exemplo Ltda', 'Loja Exemplo', '00000000000191', '9012345678', " +
                "3, 'MARIA CLIENTE', '15877516663', 'RUA DO CLIENTE', '300', 'CENTRO', 4106902, 'CURITIBA', 'PR', '80030000', 'BRASIL', 20.00, 20.00)",
                "INSERT INTO TbOpr_NotaFiscalPropriaItem (cNotaFiscalPropriaItem, Numero, cEmpresa, cNotaFiscalModelo, Serie, cProdutoEmbalagem, CodigoProduto, Descricao, Ean, " +
                "Unidade, Quantidade, ValorUnitarioBruto, ValorTotalBruto, ValorTotalLiquido, Origem, cCstIcms, cCfop, cCstIpi, cCstPis, cCstCofins, Ncm) VALUES (" + numero +
                ", " + numero + ", 1, '55', '1', 50, '50', 'REFRIGERANTE 2L CX12', '7891000100103', 'CX', 2, 10.00, 20.00, 20.00, 0, '102', 5102, '50', '50', '50', '22021000')");
        }

        /// <summary>
        /// Logs in, opens the list page as its menu entry does, selects the invoice's row and answers
        /// yes to the confirmation of the given action (the page's direct method).
        /// </summary>
        private Navegador Confirmar(string acao, int numero)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            navegador.Abrir(LISTA);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "consulta$rowSelectionModelGridPanel_gridPanelConsultaControl")] = numero + "|1|55|1|";
            campos["value"] = "true";
            navegador.Chamar(LISTA, GERENCIADOR, acao, campos);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            return navegador;
        }

        private static object[] Nota(int numero)
        {
            return OperacoesPaginasTests.Consultar("SELECT Estado, Chave, NumeroProtocolo, NumeroProtocoloCancelamento FROM TbOpr_NotaFiscalPropria WHERE Numero = " + numero).Single();
        }

        [Fact]
        public void NotaPropriaAutorizadaNaSefazECancelada()
        {
            InserirNota(601, 7);

            var navegador = Confirmar("menuEnviarNFe_DirectClick", 601);
            Assert.Contains("Autorizado o uso da NF-e", navegador.Scripts);
            var nota = Nota(601);
            Assert.Equal(3, Convert.ToInt32(nota[0]));
            Assert.False(string.IsNullOrEmpty(nota[2] as string));
            Assert.True(sefaz.Documentos.ContainsKey((string)nota[1]));

            navegador = Confirmar("menuCancelar_Click", 601);
            Assert.Contains("Cancelamento de NF-e homologado", navegador.Scripts);
            nota = Nota(601);
            Assert.Equal(5, Convert.ToInt32(nota[0]));
            Assert.False(string.IsNullOrEmpty(nota[3] as string));
            Assert.NotNull(sefaz.Documentos[(string)nota[1]].ProcEvento);
        }

        [Fact]
        public void NotaNaoAutorizadaNaoECancelada()
        {
            InserirNota(602, 7);

            var navegador = Confirmar("menuCancelar_Click", 602);

            Assert.Contains("Não é possível cancelar uma nota fiscal não protocolada.", navegador.Scripts);
            Assert.Equal(7, Convert.ToInt32(Nota(602)[0]));
        }

        private const string FORNECEDOR = "/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedor.aspx?Q=1&TabId=tabPanelPrincipal";

        /// <summary>
        /// Supplier 20's invoice 'numero' as the operation page leaves it concluded (Gerada): its
        /// operation and one item of 5 boxes of 12 at 60.00.
        /// </summary>
        private static void InserirNotaFornecedor(int numero)
        {
            Executar(
                "INSERT INTO TbOpr_Operacao (cOperacao, cEmpresa, cUsuario, Descricao, Data, Hora) VALUES (" + numero + ", 1, 1, 'NOTA FISCAL FORNECEDOR', NOW(), CURTIME())",
                "INSERT INTO TbOpr_NotaFiscalFornecedor (Numero, cPessoa, cNotaFiscalModelo, Serie, cEmpresa, cOperacao, cCfop, DataEmissao, DataLancamento, DataSaida, Estado, " +
                "TotalProdutosValor, TotalNotaValor) VALUES (" + numero + ", 20, '55', '1', 1, " + numero + ", 1102, NOW(), NOW(), NOW(), 1, 300.00, 300.00)",
                "INSERT INTO TbOpr_NotaFiscalFornecedorItem (Numero, cPessoa, cNotaFiscalModelo, Serie, cEmpresa, cProdutoEmbalagem, cCfop, cCstIcms, cCstIpi, cCstPis, cCstCofins, " +
                "CodigoProduto, Descricao, Ean, Unidade, Ncm, Quantidade, ValorUnitarioBruto, ValorTotalBruto, ValorTotalLiquido) VALUES (" + numero +
                ", 20, '55', '1', 1, 50, 1102, '102', '50', '50', '50', '50', 'CAIXA 12', '7891000100103', 'CX', '22021000', 5, 60.00, 300.00, 300.00)");
        }

        /// <summary>
        /// Logs in, opens the supplier invoices' list, selects the invoice's row and clicks "Confirmar
        /// Estoque", its confirmation answered yes.
        /// </summary>
        private Navegador ConfirmarEstoque(int numero)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            navegador.Abrir(FORNECEDOR);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "consulta$rowSelectionModelGridPanel_gridPanelConsultaControl")] = numero + "|20|55|1|1|";
            campos["Confirmacao"] = "true";
            navegador.Clicar(FORNECEDOR, PaginaCadastro.Controle(navegador, "menuConfirmarEstoque"), campos);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            return navegador;
        }

        [Fact]
        public void NotaDeFornecedorComSeuEstoqueConfirmado()
        {
            InserirNotaFornecedor(1234);

            var navegador = ConfirmarEstoque(1234);

            Assert.Contains("Estoque confirmado com sucesso.", navegador.Scripts);
            Assert.Equal(new object[] { 1, "Operador Teste" }, OperacoesPaginasTests.Consultar("SELECT N.IsEstoqueConfirmado, U.Nome FROM TbOpr_NotaFiscalFornecedor N " +
                "INNER JOIN TbCad_Usuario U ON U.cUsuario = N.cUsuarioEstoqueConfirmado WHERE N.Numero = 1234").Single().Select(x => x is string ? x : (object)Convert.ToInt32(x)));
            // 5 boxes of 12 came in
            Assert.Equal(new object[] { 60m, 60m }, OperacoesPaginasTests.Consultar("SELECT EntradasNFe, EstoqueAtual FROM TbCad_ProdutoEstoque WHERE cEmpresa = 1 AND cProdutoEmbalagem = 50").Single());

            // Its stock is not confirmed twice
            navegador = ConfirmarEstoque(1234);
            Assert.Contains("O estoque desta nota ja foi confirmado por [Operador Teste]", navegador.Scripts);
            Assert.Equal(60m, OperacoesPaginasTests.Consultar("SELECT EstoqueAtual FROM TbCad_ProdutoEstoque WHERE cEmpresa = 1 AND cProdutoEmbalagem = 50").Single()[0]);
        }
    }
}