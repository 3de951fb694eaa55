/*
 * Calls the ASMX PDVService the way a point of sale does, and checks both the replies and the rows
 * written to the ERP database. The constructor registers the PDV's entity mapping, which the
 * serializer needs for the uploads. Venda builds a concluded sale, which is serialized, compressed
 * with IntegratorUtils and posted by Call inside a SOAP envelope that carries the credentials
 * header. Field reads the WsResult's Erro, Result and Mensagem. The last tests reach the
 * operator-load handler and the landing page through site.Send.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Web.Utils;
using Veltatec.Business.Cadastros.Seguranca;
using Veltatec.Data;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Enum;
using Veltatec.Serialization.Serializers;
using Xunit;

namespace PelnoDex.PDV.Web.Tests
{
    /// <summary>
    /// The ASMX PDVService the points of sale sync through, called as the PDV's SOAP client calls
    /// it (the UserCredentials header, the payload serialized and zipped), on the started site.
    /// </summary>
    [Collection("Site")]
    public class PdvServiceTests
    {
        private const string Ns = "http://www.vendorsoft.example/";

        private readonly SiteFixture site;

        /// <summary>
        /// xUnit constructs this class once per test, so the mapping is added only the first time
        /// its assembly is missing from the configurations.
        /// </summary>
        public PdvServiceTests(SiteFixture site)
        {
            this.site = site;
            // The PDV's entity mapping, as the PDV has it, to serialize its uploads.
            if (!ConfigurationEnvironment.ConfigurationsByAssembly.ContainsKey(typeof(PdvEntity).Assembly.GetName().Name))
                EntityManagerHelper.AddConfiguration("pdv", typeof(PdvEntity).Assembly, DatabaseTypeEnum.MySql);
        }

        /// <summary>
        /// Builds a concluded sale with the given entity id and a fixed timestamp; idGestor is the
        /// ERP attendance it names, or null when it has none.
        /// </summary>
        private static VendaVO Venda(double id, double? idGestor)
        {
            var venda = new VendaVO { Tipo = VendaTipoEnum.Venda, Estado = VendaEstadoEnum.Concluida, EstadoCancelamento = 0, IdGestor = idGestor, DataHora = new DateTime(2026, 12, 1, 10, 30, 0) };
            // SetEntityId sets the id the serializer writes out for the sale.
            venda.SetEntityId(id);
            return venda;
        }

        /// <summary>Calls a web method with the PDV's credential (or the given password): its WsResult.</summary>
        private XElement Call(string method, byte[] payload, string parameter, string senha = null)
        {
            // Builds the same header as GroupTests.Call, but the body carries a single parameter
            // holding the Base64 payload, and senha, when given, replaces the real password.
            var versao = Veltatec.Base.Utils.AssemblyUtils.GetVersion(typeof(Global).Assembly, false);
            var envelope =
                "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Header>" +
                $"<UserCredentials xmlns=\"{Ns}\"><Usuario>veltatec</Usuario><Senha>{senha ?? UsuarioBusiness.GetVeltatecPassword()}</Senha>" +
                $"<Versao>{versao}</Versao><Cnpj>11222333000181</Cnpj><Empresa>{SiteFixture.EmpresaId}</Empresa></UserCredentials>" +
                $"</soap:Header><soap:Body><{method} xmlns=\"{Ns}\"><{parameter}>{Convert.ToBase64String(payload)}</{parameter}></{method}>" +
                "</soap:Body></soap:Envelope>";

            using (var client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) })
            using (var request = new HttpRequestMessage(HttpMethod.Post, $"http://127.0.0.1:{site.Port}/Services/PDVService.asmx"))
            {
                request.Content = new StringContent(envelope, Encoding.UTF8, "text/xml");
                // The SOAPAction is the namespace followed by the method name, in quotes.
                request.Headers.TryAddWithoutValidation("SOAPAction", $"\"{Ns}{method}\"");
                using (var response = client.SendAsync(request).Result)
                {
                    var body = response.Content.ReadAsStringAsync().Result;
                    // Refusals the service makes itself come back with a 200 and an Erro field, as
                    // the wrong-password test shows; only other failures stop the test here.
                    Assert.True(response.StatusCode == HttpStatusCode.OK, body);
                    // Walks down to the method's Result element, and throws a
                    // NullReferenceException if the reply lacks any element on the way.
                    return XDocument.Parse(body).Root.Element(XName.Get("Body", "http://schemas.xmlsoap.org/soap/envelope/"))
                        .Element(XName.Get(method + "Response", Ns)).Element(XName.Get(method + "Result", Ns));
                }
            }
        }

        /// <summary>
        /// A missing element gives null, which IsNullOrEmpty treats as having no error.
        /// </summary>
        private static string Field(XElement result, string name) => (string)result.Element(XName.Get(name, Ns));

        [Fact]
        public void ExportarVenda_TheSaleIsLookedUpOnTheErpAttendanceItNames()
        {
            // The PDV sends a sale of an attendance the ERP does not have: the server unpacks the
            // sale, looks the attendance up and refuses it with the importer's message.
            var payload = IntegratorUtils.Compress(EntitySerializer.EntityCollectionSerialize(new PdvEntity[] { Venda(41, 999) }));

            var result = Call("ExportarVenda", payload, "zippedEntitySerializableObjectCollection");

            Assert.Contains("Atendimento '999' inválido no Sistema Gestor.", Field(result, "Erro"));
        }

        [Fact]
        public void ExportarVenda_TheSaleIsWrittenIntoTheErpDatabase()
        {
            // The ERP attendance the PDV's sale belongs to (its IdGestor), with its operation, user,
            // the company's consumer client and its open sale; the company's address; the CFOP, the
            // tax situation codes, the NFC-e model and the packaging sold with its NCM and tax rule.
            site.Execute(
                "INSERT INTO TbCad_Usuario (cUsuario, Nome, Login, Senha, cEmpresaPadrao, Ativo) VALUES (1, 'OPERADOR', 'operador', '', 1, 1)",
                "INSERT INTO TbOpr_Operacao (cOperacao, cEmpresa, cUsuario, Descricao, Data, Hora) VALUES (60, 1, 1, 'ATENDIMENTO', '2026-12-01', '10:00')",
                "INSERT INTO TbOpr_Atendimento (cAtendimento, cEmpresa, cOperacao, cCliente, DataHora, Estado) VALUES (60, 1, 60, 60, '2026-12-01 10:00', 1)",
                "INSERT INTO TbOpr_Venda (cVenda, cEmpresa, cOperacao, cAtendimento, Estado) VALUES (60, 1, 60, 60, 0)",
                // The company's default address and phone, which its view joins (the view's SQL is not in the tree)
                "INSERT INTO TbCad_UF (cUF, Nome, UF, Sistema) VALUES (41, 'PARANA', 'PR', 1)",
                "INSERT INTO TbCad_Municipio (cMunicipio, Nome, UF, cUF, Sistema) VALUES (4106902, 'CURITIBA', 'PR', 41, 1)",
                "INSERT INTO TbCad_Bairro (cBairro, Nome) VALUES (1, 'CENTRO')",
                "INSERT INTO TbCad_PessoaEndereco (cEndereco, cPessoa, CEP, Descricao, Numero, cMunicipio, cBairro, Padrao) VALUES (1, 1, '80020310', 'RUA XV DE NOVEMBRO', '100', 4106902, 1, 1)",
                "INSERT INTO TbCad_PessoaFone (cFone, cPessoa, Fone, Padrao) VALUES (1, 1, '4133334444', 1)",
                "CREATE OR REPLACE VIEW VwCad_Empresa AS SELECT e.*, (SELECT MIN(en.cEndereco) FROM TbCad_PessoaEndereco en WHERE en.cPessoa = e.cPessoa AND en.Padrao = 1) AS cEndereco, " +
                "(SELECT MIN(f.cFone) FROM TbCad_PessoaFone f WHERE f.cPessoa = e.cPessoa) AS cFone FROM TbCad_Empresa e",
                "INSERT INTO TbCad_EFD_CFOP (cCfop, Descricao, IsEntrada) VALUES (5102, 'VENDA DE MERCADORIA', 0)",
                "INSERT INTO TbCad_NotaFiscalModelo (cNotaFiscalModelo, Descricao) VALUES ('65', 'NFC-E')",
                "INSERT INTO TbCad_EFD_CST_ICMS (cCstIcms, Data, IsSimplesNacional) VALUES ('102', '2026-01-01', 1)",
                "INSERT INTO TbCad_EFD_CST_IPI (cCstIpi, Data) VALUES ('99', '2026-01-01')",
                "INSERT INTO TbCad_EFD_CST_PIS (cCstPis, Data) VALUES ('49', '2026-01-01')",
                "INSERT INTO TbCad_EFD_CST_COFINS (cCstCofins, Data) VALUES ('49', '2026-01-01')",
                "INSERT INTO TbCad_EFD_NCM (cNCM, Descricao) VALUES ('22021000', 'AGUAS')",
                "INSERT INTO TbCad_RegraTributaria (cRegraTributaria, Descricao, cEmpresa) VALUES (60, 'TRIBUTADO', 1)",
                "INSERT INTO TbCad_Produto (cProduto, Descricao, cNCM) VALUES (60, 'REFRIGERANTE 2L', '22021000')",
                "INSERT INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, QtdeEmbalagem, Fator, Ean, cRegraTributaria) VALUES (60, 60, 1, 100, '7891000100103', 60)");

            // What the PDV's sync sends for a sale (VendaBusiness.GetEntidadesDeVendaParaExportacao):
            // the sale, its NF-e and its items.
            var venda = Venda(60, 60);
            // Serial number and movement date are set on top of what the helper fills in, for a
            // sale that will really be written.
            venda.NumeroSerie = "PDV01";
            venda.DataMovimento = venda.DataHora;
            // An NF-e of model 65, series 1 and number 123, tied to the sale; the model and the
            // number are what the issued note is later found by.
            var nfe = new NfeVO { Venda = venda, Modelo = "65", Serie = "1", NumeroNf = "123", Chave = "41261211222333000181650010000001231000001230" };
            // Two units at 10 each make 20 in total, the amount the issued note's total must show.
            var item = new VendaItemGeralVW
            {
                Venda = venda, ProdutoId = 60, Descricao = "REFRIGERANTE 2L", Ean = "7891000100103", Unidade = "UN", Cfop = "5102",
                IcmsCst = "102", PisCst = "49", CofinsCst = "49", Quantidade = 2, PrecoTotal = 20, ValorUnitarioComercialNF = 10, ValorBrutoProdutoNF = 20
            };
            // The item needs its own entity id to be serialized alongside the sale.
            item.SetEntityId(60);
            // Sale, note and item travel together in one collection, in that order.
            var payload = IntegratorUtils.Compress(EntitySerializer.EntityCollectionSerialize(new PdvEntity[] { venda, nfe, item }));

            var result = Call("ExportarVenda", payload, "zippedEntitySerializableObjectCollection");

            Assert.True(string.IsNullOrEmpty(Field(result, "Erro")), Field(result, "Erro"));
            // ERP sale 60 ends with Estado 2 and note number 123.
            Assert.Equal("2 123", Convert.ToString(site.Value("SELECT CONCAT(Estado, ' ', NumeroNF) FROM TbOpr_Venda WHERE cVenda = 60")));
            // The attendance the sale belongs to ends with Estado 13.
            Assert.Equal(13, Convert.ToInt32(site.Value("SELECT Estado FROM TbOpr_Atendimento WHERE cAtendimento = 60")));
            // The note's total is the item's 2 × 10 = 20.
            Assert.Equal(20m, Convert.ToDecimal(site.Value("SELECT TotalNotaValor FROM TbOpr_NotaFiscalPropria WHERE cNotaFiscalModelo = '65' AND Numero = 123")));
        }

        [Fact]
        public void ChecarSePodeReenviarVenda_RefusesASaleAlreadyImported()
        {
            // Only the sale is sent, serialized on its own, under zippedVenda; its IdGestor of 7
            // is what the reply's message cites.
            var payload = IntegratorUtils.Compress(EntitySerializer.EntitySerialize(Venda(42, 7)));

            var result = Call("ChecarSePodeReenviarVenda", payload, "zippedVenda");

            Assert.True(string.IsNullOrEmpty(Field(result, "Erro")), Field(result, "Erro"));
            // This is not an error: Result is false, and Mensagem names sale 42 and its Id Gestor
            // 7.
            Assert.Equal("false", Field(result, "Result"));
            Assert.Equal("Venda '42' já importada no Sistema Gestor. (Id Gestor: 7)", Field(result, "Mensagem"));
        }

        [Fact]
        public void CredentialsHeader_AWrongPasswordIsRefused()
        {
            var payload = IntegratorUtils.Compress(EntitySerializer.EntitySerialize(Venda(43, null)));

            // The real password with a "0" appended, so the header carries a wrong one.
            var result = Call("ChecarSePodeReenviarVenda", payload, "zippedVenda", UsuarioBusiness.GetVeltatecPassword() + "0");

            // The refusal comes back in Erro, prefixed with the method's name, while the HTTP
            // status stays 200.
            Assert.StartsWith("WS (ChecarSePodeReenviarVenda).", Field(result, "Erro"));
            Assert.Contains("Houve falha na autenticação", Field(result, "Erro"));
        }

        [Fact]
        public void OperatorLoadHandler_RefusesACallWithoutThePdvCredential()
        {
            // Only Empresa and Operador are sent, with no Authorization header, so the handler
            // answers 401.
            var (status, _) = site.Send(HttpMethod.Get, "Services/ChecaCargaOperador.ashx", headers: new System.Collections.Generic.Dictionary<string, string> { { "Empresa", "1" }, { "Operador", "1" } });

            Assert.Equal(HttpStatusCode.Unauthorized, status);
        }

        [Fact]
        public void HomeView_TheLandingPageIsRendered()
        {
            // The landing page's MVC route renders its view with a 200.
            var (status, body) = site.Send(HttpMethod.Get, "Home/Index");

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Contains("<h1>PDV Web - API</h1>", body);
        }
    }
}
