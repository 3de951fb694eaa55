using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using PelnoDex.PDV.Domain.Contracts;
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

        public PdvServiceTests(SiteFixture site)
        {
            this.site = site;
            // The PDV's entity mapping, as the PDV has it, to serialize its uploads.
            if (!ConfigurationEnvironment.ConfigurationsByAssembly.ContainsKey(typeof(PdvEntity).Assembly.GetName().Name))
                EntityManagerHelper.AddConfiguration("pdv", typeof(PdvEntity).Assembly, DatabaseTypeEnum.MySql);
        }

        private static VendaVO Venda(double id, double? idGestor)
        {
            var venda = new VendaVO { Tipo = VendaTipoEnum.Venda, Estado = VendaEstadoEnum.Concluida, EstadoCancelamento = 0, IdGestor = idGestor, DataHora = new DateTime(2026, 12, 1, 10, 30, 0) };
            venda.SetEntityId(id);
            return venda;
        }

        /// <summary>Calls a web method with the PDV's credential (or the given password): its WsResult.</summary>
        private XElement Call(string method, byte[] payload, string parameter, string senha = null)
        {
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
                request.Headers.TryAddWithoutValidation("SOAPAction", $"\"{Ns}{method}\"");
                using (var response = client.SendAsync(request).Result)
                {
                    var body = response.Content.ReadAsStringAsync().Result;
                    Assert.True(response.StatusCode == HttpStatusCode.OK, body);
                    return XDocument.Parse(body).Root.Element(XName.Get("Body", "http://schemas.xmlsoap.org/soap/envelope/"))
                        .Element(XName.Get(method + "Response", Ns)).Element(XName.Get(method + "Result", Ns));
                }
            }
        }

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
        public void ChecarSePodeReenviarVenda_RefusesASaleAlreadyImported()
        {
            var payload = IntegratorUtils.Compress(EntitySerializer.EntitySerialize(Venda(42, 7)));

            var result = Call("ChecarSePodeReenviarVenda", payload, "zippedVenda");

            Assert.True(string.IsNullOrEmpty(Field(result, "Erro")), Field(result, "Erro"));
            Assert.Equal("false", Field(result, "Result"));
            Assert.Equal("Venda '42' já importada no Sistema Gestor. (Id Gestor: 7)", Field(result, "Mensagem"));
        }

        [Fact]
        public void CredentialsHeader_AWrongPasswordIsRefused()
        {
            var payload = IntegratorUtils.Compress(EntitySerializer.EntitySerialize(Venda(43, null)));

            var result = Call("ChecarSePodeReenviarVenda", payload, "zippedVenda", UsuarioBusiness.GetVeltatecPassword() + "0");

            Assert.StartsWith("WS (ChecarSePodeReenviarVenda).", Field(result, "Erro"));
            Assert.Contains("Houve falha na autenticação", Field(result, "Erro"));
        }

        [Fact]
        public void OperatorLoadHandler_RefusesACallWithoutThePdvCredential()
        {
            var (status, _) = site.Send(HttpMethod.Get, "Services/ChecaCargaOperador.ashx", headers: new System.Collections.Generic.Dictionary<string, string> { { "Empresa", "1" }, { "Operador", "1" } });

            Assert.Equal(HttpStatusCode.Unauthorized, status);
        }

        [Fact]
        public void HomeView_TheLandingPageIsRendered()
        {
            var (status, body) = site.Send(HttpMethod.Get, "Home/Index");

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Contains("<h1>PDV Web - API</h1>", body);
        }
    }
}
