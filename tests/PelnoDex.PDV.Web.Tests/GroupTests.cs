/*
 * Runs the remaining REST routes and ASMX web methods against the started site shared through the
 * "Site" collection. Each test seeds its own rows with site.Execute, under ids the other tests
 * don't use. It then calls a route with site.Get or site.Send, or a SOAP method with Call. It
 * checks either the reply or the rows the call left behind. Call is internal and static, so other
 * test classes can reach the service the same way, and Field reads named values out of the
 * WsResult it returns.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Tests.Shared;
using Veltatec.Base.Utils;
using Veltatec.Business.Cadastros.Seguranca;
using Xunit;

namespace PelnoDex.PDV.Web.Tests
{
    /// <summary>
    /// The route and web-method groups not run elsewhere: add-on items, receivables, operator
    /// loads, the pre-sales behind the licence, fuel, the till parameters, gourmet attendances and the
    /// pre-sale cancellation, through the started site.
    /// </summary>
    [Collection("Site")]
    public class GroupTests
    {
        /// <summary>
        /// Namespace of the service's elements, used in the credentials header, in the body and
        /// when reading the result.
        /// </summary>
        private const string Ns = "http://www.vendorsoft.example/";

        private readonly SiteFixture site;

        public GroupTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// Opens straight onto the site's database, so a repository can be called without going
        /// through HTTP.
        /// </summary>
        private static MySqlConnection Connection() =>
            new MySqlConnection($"Server={MariaDb.Server};Database={SiteFixture.Database};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None");

        /// <summary>Calls a web method of the ASMX PDVService with the PDV's credential: its WsResult.</summary>
        internal static XElement Call(SiteFixture site, string method, params (string Name, string Value)[] parameters)
        {
            // The version sent is the web assembly's own, so the header matches the site being
            // called.
            var versao = AssemblyUtils.GetVersion(typeof(Global).Assembly, false);
            // Each parameter becomes a child element named as given, in the order passed, with its
            // value inserted as written.
            var envelope =
                "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Header>" +
                $"<UserCredentials xmlns=\"{Ns}\"><Usuario>veltatec</Usuario><Senha>{UsuarioBusiness.GetVeltatecPassword()}</Senha>" +
                $"<Versao>{versao}</Versao><Cnpj>11222333000181</Cnpj><Empresa>{SiteFixture.EmpresaId}</Empresa></UserCredentials>" +
                $"</soap:Header><soap:Body><{method} xmlns=\"{Ns}\">" +
                string.Concat(parameters.Select(p => $"<{p.Name}>{p.Value}</{p.Name}>")) +
                $"</{method}></soap:Body></soap:Envelope>";

            using (var client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) })
            using (var request = new HttpRequestMessage(HttpMethod.Post, $"http://127.0.0.1:{site.Port}/Services/PDVService.asmx"))
            {
                request.Content = new StringContent(envelope, Encoding.UTF8, "text/xml");
                // The SOAPAction is the namespace followed by the method name, in quotes.
                request.Headers.TryAddWithoutValidation("SOAPAction", $"\"{Ns}{method}\"");
                using (var response = client.SendAsync(request).Result)
                {
                    var body = response.Content.ReadAsStringAsync().Result;
                    // A status other than 200 fails the test with the body as its message; errors
                    // the service reports with a 200 are read from the result's Erro field
                    // instead.
                    Assert.True(response.StatusCode == HttpStatusCode.OK, body);
                    // Walks Envelope, Body, the method's Response element and then its Result
                    // element; if any of them is missing, the chain throws a
                    // NullReferenceException.
                    return XDocument.Parse(body).Root.Element(XName.Get("Body", "http://schemas.xmlsoap.org/soap/envelope/"))
                        .Element(XName.Get(method + "Response", Ns)).Element(XName.Get(method + "Result", Ns));
                }
            }
        }

        /// <summary>
        /// The explicit string conversion of a missing element gives null, so IsNullOrEmpty on Erro
        /// passes both when the element is absent and when it is empty.
        /// </summary>
        private static string Field(XElement result, string name) => (string)result.Element(XName.Get(name, Ns));

        [Fact]
        public void AddOns_TheItemsOfTheCategoryAsked()
        {
            // Category 1 holds only item 100 (product 10) and category 2 only item 101, so asking
            // for category 1 must leave Catupiry out.
            site.Execute("INSERT INTO TbCad_ProdutoAdicionalCategoria (cProdutoAdicionalCategoria, Descricao, IsInativo) VALUES (1, 'Molhos', 0), (2, 'Bordas', 0)",
                "INSERT INTO TbCad_ProdutoAdicional (cProdutoAdicional, Descricao, QtdeEmbalagem, IsAdicional, PrecoAdicional, IsAceitaMultiplosAdicionais, IsRemovedor, " +
                "DescontoRemovedor, IsAceitaMultiplosRemovedores, IsModificador, PrecoModificador, IsInativo) VALUES (10, 'Ketchup', 1, 1, 2.5, 1, 0, 0, 0, 0, 0, 0), " +
                "(11, 'Catupiry', 1, 1, 6, 0, 0, 0, 0, 0, 0, 0)",
                "INSERT INTO TbCad_ProdutoAdicionalCategoriaItem (cProdutoAdicionalCategoriaItem, cProdutoAdicionalCategoria, cProdutoAdicional, IsInativo) VALUES (100, 1, 10, 0), (101, 2, 11, 0)");

            var (status, data, _) = site.Get("api/produtoAdicional/itens/1");

            Assert.Equal(HttpStatusCode.OK, status);
            var item = Assert.Single(JArray.Parse(data));
            // Id is the category item's 100, not the product's 10; it arrives as a JSON number and
            // is compared as a double.
            Assert.Equal(100, (double)item["Id"]);
            Assert.Equal("Ketchup", (string)item["ProdutoAdicionalDescricao"]);
            Assert.Equal(2.5m, (decimal)item["PrecoAdicional"]);
        }

        [Fact]
        public void Receivables_SendTheBearersAsCsv()
        {
            site.Execute("INSERT INTO TbCad_FinanceiroPortador (cFinanceiroPortador, Descricao) VALUES (1, 'Carteira'), (2, 'Banco')");

            var (status, data, _) = site.Get("api/contasReceber/portadores");

            Assert.Equal(HttpStatusCode.OK, status);
            // The route answers a JSON object whose Csv string holds a header line followed by one
            // line per bearer.
            var csv = (string)JObject.Parse(data)["Csv"];
            // The leading line break anchors each row to the start of a line, so "1;Carteira" must
            // be a whole row rather than the tail of another.
            Assert.Contains("\r\n1;Carteira\r\n", csv);
            Assert.Contains("\r\n2;Banco\r\n", csv);
        }

        [Fact]
        public void OperatorLoad_GeneratedCheckedAndConfirmed()
        {
            site.Execute("INSERT INTO TbCad_Usuario (cUsuario, Nome, Login, Senha) VALUES (5, 'Caixa 5', 'caixa5', '')");
            // These headers identify operator 5 for the check and the confirmation; the generation
            // call is sent without them.
            var operador = new System.Collections.Generic.Dictionary<string, string>
            {
                { "Authorization", site.Authorization }, { "Empresa", SiteFixture.EmpresaId.ToString() }, { "Operador", "5" }
            };

            // Generation takes a JSON array of loads, one per operator, with a flag for each kind
            // of data.
            var gerada = site.Send(HttpMethod.Post, "api/operador/gerarCarga",
                "[{\"OperadorId\":5,\"IsReceberProdutos\":true,\"IsReceberClientes\":false,\"IsReceberConfiguracoes\":true,\"IsRecebimentoParcial\":true}]");
            var checada = site.Send(HttpMethod.Get, "api/operador/checarCarga", headers: operador);
            var confirmada = site.Send(HttpMethod.Post, "api/operador/confirmarCarga", "", operador);

            Assert.Equal(HttpStatusCode.OK, gerada.Status);
            Assert.Equal(HttpStatusCode.OK, checada.Status);
            // Data is itself a JSON string, so it is parsed a second time to read the load's
            // flags.
            var carga = JObject.Parse((string)JObject.Parse(checada.Body)["Data"]);
            Assert.True((bool)carga["IsReceberProdutos"]);
            Assert.False((bool)carga["IsReceberClientes"]);
            Assert.Equal(HttpStatusCode.OK, confirmada.Status);
            // After confirmation, no load row is left for operator 5.
            Assert.Equal(0L, Convert.ToInt64(site.Value("SELECT COUNT(*) FROM TbOpr_OperadorCargaPDV WHERE cUsuario = 5")));
        }

        [Fact]
        public void PreSales_BehindTheLicence_TheItemsOfTheCompanysPreSale()
        {
            // The route refuses without a contract (RouteTests); its business after the check is
            // the pre-sale repository's items of the pre-sales found.
            site.Execute("INSERT INTO TbOpr_Atendimento (cAtendimento, cEmpresa, cOperacao, cVendedor, cCliente, DataHora, Estado, OrdemServicoEstado, Tipo) " +
                $"VALUES (160, {SiteFixture.EmpresaId}, 1, 1, 1, '2026-12-01 09:00', 0, 0, 0), (161, 2, 1, 1, 1, '2026-12-01 09:00', 0, 0, 0)",
                $"INSERT INTO TbOpr_PreVenda (cPreVenda, cEmpresa, cOperacao, cAtendimento, Estado) VALUES (160, {SiteFixture.EmpresaId}, 1, 160, 0), (161, 2, 1, 161, 0)",
                "INSERT INTO TbOpr_AtendimentoItem (cAtendimentoItem, cAtendimento, cEmpresa, cProdutoEmbalagem, Descricao, Quantidade, PrecoVenda) VALUES " +
                $"(901, 160, {SiteFixture.EmpresaId}, 7, 'Arroz 5kg', 2, 25), (902, 161, 2, 8, 'Feijão', 1, 9)");

            using (var connection = Connection())
            using (var repository = new Repositories.PelnoDex.PreVendaPelnoDexRepository())
            {
                repository.Configure(connection, SiteFixture.EmpresaId);

                var item = Assert.Single(repository.PreVendasItensDto(new[] { 160d, 161d }));

                Assert.Equal("Arroz 5kg", item.Descricao);
                Assert.Equal(2m, item.Quantidade);
            }
        }

        [Fact]
        public void Fuel_APendingDispenseIsAnOpenOneOfTheCompany()
        {
            // The dispense lists refuse without the fuel module (RouteTests); the pending check
            // the licence leaves open reads the same ERP view.
            site.Execute("INSERT INTO TbOpr_Abastecimento (cAbastecimento, cEmpresa, cPostoBombaBico, DataHora, PrecoTotal, VolumeTotal, Encerrante, PrecoUnitario, Estado, IsLancamentoManual) VALUES " +
                $"(90, {SiteFixture.EmpresaId}, 1, '2026-12-01 08:00', 60, 10, 1000, 6, 2, 0), (91, 2, 1, '2026-12-01 08:05', 30, 5, 1010, 6, 1, 0)");

            var semPendente = site.Get("api/abastecimento/checarSeContemAbastecimentoPendente");
            // Dispense 92 is the company's own with Estado 1, which turns the answer to true.
            site.Execute("INSERT INTO TbOpr_Abastecimento (cAbastecimento, cEmpresa, cPostoBombaBico, DataHora, PrecoTotal, VolumeTotal, Encerrante, PrecoUnitario, Estado, IsLancamentoManual) VALUES " +
                $"(92, {SiteFixture.EmpresaId}, 1, '2026-12-01 08:10', 12, 2, 1012, 6, 1, 0)");
            var comPendente = site.Get("api/abastecimento/checarSeContemAbastecimentoPendente");

            Assert.Equal(HttpStatusCode.OK, semPendente.Status);
            // The body is the bare boolean; lowering the case accepts it however it is
            // capitalised.
            Assert.Equal("false", semPendente.Data.ToLower());
            Assert.Equal("true", comPendente.Data.ToLower());
        }

        [Fact]
        public void TillParameters_ANfceSeriesInUseByAnotherTillIsRefused()
        {
            // The parameters travel as JSON, zipped with the Zip extension and then Base64
            // encoded.
            var parametros = Convert.ToBase64String("{\"NfceSerie\":\"3\"}".Zip());

            var primeiro = Call(site, "ImportarPdvParametros", ("descricao", "Caixa 1"), ("ip", "10.0.0.5"), ("zippedParametrosJson", parametros));
            var segundo = Call(site, "ImportarPdvParametros", ("descricao", "Caixa 2"), ("ip", "10.0.0.6"), ("zippedParametrosJson", parametros));

            Assert.True(string.IsNullOrEmpty(Field(primeiro, "Erro")), Field(primeiro, "Erro"));
            // Result carries the new till's cPdv, which is used to find the IP stored for it.
            Assert.Equal("10.0.0.5", site.Value($"SELECT Ip FROM TbPdv_PDV WHERE cPdv = {Field(primeiro, "Result")}"));
            // The second till asks for the same NFC-e series 3 and is refused, with the first
            // till's id and description in the message.
            Assert.Contains($"Configuração '{Field(primeiro, "Result")}' (Caixa 1) está usando a Série '3' da NFC-e", Field(segundo, "Erro"));
        }

        [Fact]
        public void Gourmet_TheObservationIsSavedOnTheAttendance()
        {
            // Customer 171, comanda 3, and attendance 170 linking the two to the company.
            site.Execute("INSERT INTO TbCad_Cliente (cCliente, cPessoa) VALUES (171, 1)",
                $"INSERT INTO TbCad_Comanda (cComanda, cEmpresa, Descricao) VALUES (3, {SiteFixture.EmpresaId}, 'Mesa 3')",
                "INSERT INTO TbOpr_Atendimento (cAtendimento, cEmpresa, cOperacao, cVendedor, cCliente, cComanda, DataHora, Estado, OrdemServicoEstado, Tipo) " +
                $"VALUES (170, {SiteFixture.EmpresaId}, 1, 1, 171, 3, '2026-12-01 12:00', 0, 0, 0)");

            // Observations go in as plain text and are written to the attendance's Observacoes.
            var result = Call(site, "InformarObservacaoAtendimentoGourmet", ("atendimentoId", "170"), ("observacao", "Sem cebola"));

            Assert.True(string.IsNullOrEmpty(Field(result, "Erro")), Field(result, "Erro"));
            Assert.Equal("Sem cebola", site.Value("SELECT Observacoes FROM TbOpr_Atendimento WHERE cAtendimento = 170"));
        }

        [Fact]
        public void Gourmet_AnOrderTheErpLacksIsNotCancelled()
        {
            // Attendance 176 exists but order 999 does not, so the service refuses and names both
            // ids in its message.
            site.Execute("INSERT INTO TbOpr_Atendimento (cAtendimento, cEmpresa, cOperacao, cVendedor, cCliente, DataHora, Estado, OrdemServicoEstado, Tipo) " +
                $"VALUES (176, {SiteFixture.EmpresaId}, 1, 1, 1, '2026-12-01 12:00', 1, 0, 0)");

            var result = Call(site, "CancelarAtendimentoGourmetPedido", ("atendimentoId", "176"), ("atendimentoMesaPedidoId", "999"), ("operadorId", "6"));

            Assert.Contains("Pedido '999' (Atendimento: 176) inválido no Sistema Gestor.", Field(result, "Erro"));
        }

        [Fact]
        public void Gourmet_ACustomersOpenAttendanceWithoutComandaIsFound()
        {
            // A person, customer 175 for that person, and an open attendance (Estado 1) with no
            // comanda; the lookup goes by the person's document number.
            site.Execute("INSERT INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa, DataInclusao) VALUES (175, 'Ana Lima', '52998224725', 'F', '2026-01-01')",
                "INSERT INTO TbCad_Cliente (cCliente, cPessoa) VALUES (175, 175)",
                "INSERT INTO TbOpr_Atendimento (cAtendimento, cEmpresa, cOperacao, cVendedor, cCliente, DataHora, Estado, OrdemServicoEstado, Tipo) " +
                $"VALUES (175, {SiteFixture.EmpresaId}, 1, 1, 175, '2026-12-01 12:00', 1, 0, 0)");

            var result = Call(site, "ChecarSeExisteAtendimentoGourmetPorCpfCnp", ("cpfCnpj", "52998224725"));

            Assert.True(string.IsNullOrEmpty(Field(result, "Erro")), Field(result, "Erro"));
            // Result is Base64 of a compressed payload, unpacked with IntegratorUtils.Decompress
            // into the check result type.
            var checagem = PelnoDex.PDV.Web.Utils.IntegratorUtils.Decompress<PelnoDex.PDV.Model.Models.Operacoes.Atendimento.AtendimentoMesaChecagemCpfCnpjResult>(
                Convert.FromBase64String(Field(result, "Result")));
            Assert.True(checagem.IsExiste);
            Assert.Contains("atendimento '175'", checagem.Mensagem);
        }

        [Fact]
        public void PreSaleCancellation_CancelsThePreSaleAndItsAttendance()
        {
            site.Execute("INSERT INTO TbOpr_Atendimento (cAtendimento, cEmpresa, cOperacao, cVendedor, cCliente, DataHora, Estado, OrdemServicoEstado, Tipo) " +
                $"VALUES (180, {SiteFixture.EmpresaId}, 1, 1, 1, '2026-12-01 12:00', 0, 0, 0)",
                $"INSERT INTO TbOpr_PreVenda (cPreVenda, cEmpresa, cOperacao, cAtendimento, Estado) VALUES (180, {SiteFixture.EmpresaId}, 1, 180, 0)",
                "INSERT INTO TbCad_Usuario (cUsuario, Nome, Login, Senha) VALUES (6, 'Caixa 6', 'caixa6', '')");

            // Pre-sale 180 is cancelled for operator 6 with a reason.
            var result = Call(site, "CancelarPreVenda", ("preVendaId", "180"), ("operadorId", "6"), ("motivo", "Desistência"));

            Assert.True(string.IsNullOrEmpty(Field(result, "Erro")), Field(result, "Erro"));
            // The pre-sale's Estado becomes the Cancelado value, the reason goes to the
            // attendance's Observacoes, and operator 6 becomes its cancellation user.
            Assert.Equal((int)PelnoDex.Domain.Enums.Atendimento.PreVendaEstadoEnum.Cancelado, Convert.ToInt32(site.Value("SELECT Estado FROM TbOpr_PreVenda WHERE cPreVenda = 180")));
            Assert.Equal("Desistência", site.Value("SELECT Observacoes FROM TbOpr_Atendimento WHERE cAtendimento = 180"));
            // The expected value is 6m, so the boxed value the query returns must be a decimal for
            // Assert.Equal to pass.
            Assert.Equal(6m, site.Value("SELECT cUsuarioCancelamento FROM TbOpr_Atendimento WHERE cAtendimento = 180"));
        }
    }
}
