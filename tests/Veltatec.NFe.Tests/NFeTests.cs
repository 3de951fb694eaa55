/*
 * Exercises the NF-e service client in the homologation environment configured for PR, with
 * SefazFixture supplying the certificate that signs every request and the issuer CNPJ. Each test
 * builds its arguments with CriarArgs, which takes a fresh note number from a counter shared by
 * all instances. The client then generates, signs and validates the XML, and some tests go on to
 * authorize, query, cancel or void numbering in a fixed order. AssinaturaConfere checks signatures
 * with the standard XML-DSig classes, independently of the client. ConsultaDenegada wraps the
 * service in a remoting proxy, so one answer can be replaced while every other call still reaches
 * the real service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Security.Cryptography.Xml;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Veltatec.NFe.Business.BusinessArgs;
using Veltatec.NFe.Business.BusinessArgs.InfNFeTotalIcms;
using Veltatec.NFe.Client.Helpers;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Model;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Model.InfProt;
using Veltatec.NFe.Model.Servicos.Consulta;
using Veltatec.NFe.Model.InfNFe.Pagamento;
using Xunit;

namespace Veltatec.NFe.Tests
{
    public class NFeTests : IClassFixture<SefazFixture>
    {
        private readonly SefazFixture fixture;
        private readonly ISefazServico service;

        public NFeTests(SefazFixture fixture)
        {
            this.fixture = fixture;
            // A new service is built for each test instance, targeting layout PL_009o in the
            // homologation environment for PR; the last argument is passed as null.
            service = SefazServicoFactory.CreateService(PacoteLiberacao.PL_009o, TipoAmbiente.Homologacao, "PR", null);
        }

        /// <summary>
        /// Static so it survives xUnit creating a new class instance per test: each CriarArgs call
        /// pre-increments it, so the first note gets 101, the next 102, and no two notes in one run
        /// share a number.
        /// </summary>
        private static int numero = 100;

        private InfNFeArgs CriarArgs(string modelo)
        {
            // Builds a single-item sale whose totals agree: 2 units at 5 give vProd 10, matching
            // vNF 10 and the one cash payment of 10. The model argument picks the document type;
            // the tests pass 65 and 55.
            var args = new InfNFeArgs
            {
                Ide = new InfNFeIdeArgs
                {
                    Uf = 41, Modelo = modelo, Serie = "1", NumeroNF = Convert.ToString(++numero), NaturezaOperacao = "VENDA",
                    DataHoraEmissao = DateTime.Now, TipoEmissao = "1", Municipio = "4106902", IndicaOperacaoConsumidorFinal = "1"
                },
                Emit = new InfNFeEmitArgs { CnpjCpf = SefazFixture.Cnpj, Nome = "EMPRESA TESTE LTDA", Ie = "9012345678", Crt = "1" },
                Dest = new InfNFeDestArgs { CpfCnpj = "15877516663", Nome = "CONSUMIDOR" },
                Det = new List<InfNFeDetArgs>(),
                Total = new InfNFeTotalArgs { Icms = new Business.BusinessArgs.InfNFeTotalIcms.InfNFeTotalIcmsArgs { vProd = 10, vNF = 10 } },
                Transp = new InfNFeTranspArgs("9"),
                Pag = new InfNFePagArgs { pag = new pag { detPag = new List<detPag> { new detPag { tPag = FormaPagamento.Dinheiro, vPag = 10 } } } },
                InfAdic = new InfNFeInfAdicArgs(),
                IsValidarXml = true,
                cIdToken = "000001",
                Csc = "0123456789ABCDEF"
            };
            // Emit.Endereco and Dest.Endereco are filled in place, so both address objects must
            // already exist once InfNFeArgs is created; issuer and recipient get the same address.
            foreach (var ender in new[] { args.Emit.Endereco, args.Dest.Endereco })
            {
                ender.Logradouro = "RUA XV DE NOVEMBRO"; ender.Numero = "100"; ender.Bairro = "CENTRO"; ender.Municipio = "4106902";
                ender.MunicipioNome = "CURITIBA"; ender.Uf = "PR"; ender.Cep = "80020310"; ender.Pais = "1058"; ender.PaisNome = "BRASIL";
            }

            // Produto and Impostos are read from the new detail rather than assigned, so
            // InfNFeDetArgs must create them itself.
            var det = new InfNFeDetArgs { NumeroItem = "1" };
            var produto = det.Produto;
            produto.Produto = "1"; produto.Descricao = "REFRIGERANTE 2L"; produto.Ncm = "22021000"; produto.Cfop = "5102";
            produto.UnidadeComercial = "UN"; produto.QuantidadeComercial = 2; produto.ValorUnitarioComercial = 5; produto.ValorProduto = 10;
            produto.UnidadeTributavel = "UN"; produto.QuantidadeTributavel = 2; produto.ValorUnitarioTributavel = 5;
            det.Impostos.AddIcms(new IcmsArgs { orig = "0", cst = "102" });
            det.Impostos.AddPis("07", 0, 0, 0);
            det.Impostos.AddCofins("07", 0, 0, 0);
            args.Det.Add(det);
            return args;
        }

        /// <summary>
        /// The document is reloaded from its text with whitespace preserved so the canonical bytes
        /// match what was signed. Only the first Signature element is loaded, and CheckSignature
        /// validates against the key carried in that element's KeyInfo.
        /// </summary>
        private static bool AssinaturaConfere(XmlDocument xml)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(xml.OuterXml);
            var signedXml = new SignedXml(doc);
            signedXml.LoadXml((XmlElement)doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            return signedXml.CheckSignature();
        }

        [Fact]
        public void NFCe_GeradaAssinadaEValidadaComQrCode()
        {
            var result = service.GerarAssinarValidarNFeXml(CriarArgs("65"), fixture.Certificado);

            Assert.Equal(44, result.chNFe.Length);
            Assert.True(AssinaturaConfere(result.NFeXmlAssinado));
            // The QR code text must carry the 44-digit access key right after ?p=, followed by the
            // pipe-separated fields the assertion fixes.
            Assert.Contains("?p=" + result.chNFe + "|2|2|1|", result.NFeXmlAssinado.GetElementsByTagName("qrCode")[0].InnerText);
        }

        [Fact]
        public void NFe_GeradaAssinadaEValidada()
        {
            var result = service.GerarAssinarValidarNFeXml(CriarArgs("55"), fixture.Certificado);

            Assert.True(AssinaturaConfere(result.NFeXmlAssinado));
            // For model 55 the consumer-final flag set in CriarArgs is kept, and no infNFeSupl
            // block, the one that carries the NFC-e QR code, is produced.
            Assert.Equal("1", result.NFeXmlAssinado.GetElementsByTagName("indFinal")[0].InnerText);
            Assert.Empty(result.NFeXmlAssinado.GetElementsByTagName("infNFeSupl"));
        }

        private (string chNFe, string xml) GerarNFe()
        {
            var result = service.GerarAssinarValidarNFeXml(CriarArgs("55"), fixture.Certificado);
            return (result.chNFe, result.NFeXmlAssinado.OuterXml);
        }

        private Client.Results.NFeAutorizacaoResult Autorizar(string chNFe, string xml)
        {
            // Positions 25 to 33 of the 44-digit access key hold the nine-digit note number, which
            // is sent alongside the full key and the signed XML.
            return service.AutorizarNFe(new EnviarNFeArgs { Modelo = "55", Serie = "1", Numero = chNFe.Substring(25, 9), Chave = chNFe, XmlNFe = xml }, fixture.Certificado);
        }

        [Fact]
        public void ItemMonofasico620_TotalLevaOIbsECbsRetidosSobreAQuantidadeDoIcms61()
        {
            var det = new InfNFeDetArgs { NumeroItem = "1" };
            // With a retained quantity of 100, the expected totals fit quantity times rate over
            // 100: 100 × 0.1 / 100 = 0.10 for IBS and 100 × 0.9 / 100 = 0.90 for CBS. The expected
            // values do not involve adRemICMSRet.
            det.Impostos.AddIcms(new IcmsArgs { orig = "0", cst = "61", qBCMonoRet = 100, adRemICMSRet = 1.2m });
            det.Impostos.AddIbsCbs(new IbsCbsArgs { cst = "620", cClassTrib = "620004", pIBSUF = 0.1m, pCBS = 0.9m });

            var total = new List<InfNFeDetArgs> { det }.CreateTotalIbsCbsArgsFromDetArgsList();

            Assert.Equal(0.10m, total.gMono.vIBSMonoRet);
            Assert.Equal(0.90m, total.gMono.vCBSMonoRet);
        }

        [Fact]
        public void StatusDoServico_EmOperacao()
        {
            Assert.Equal(107, service.NFeStatusServico("55", fixture.Certificado).RetornoServico.cStat);
        }

        [Fact]
        public void Autorizacao_ConsultaECancelamento()
        {
            // The steps run in order: authorize, query, cancel with the protocol returned by
            // authorization, then query again. The second query reports the cancellation, so it
            // has to follow CancelarNFe.
            var (chNFe, xml) = GerarNFe();

            var autorizacao = Autorizar(chNFe, xml);
            Assert.Equal(NFeEstado.Autorizada, autorizacao.Estado);
            Assert.Equal(100, autorizacao.cStat);
            // Protocol numbers are expected to be 15 digits starting with 141.
            Assert.Matches("^141[0-9]{12}$", autorizacao.nProt);
            Assert.NotNull(autorizacao.NFeProcXml.GetElementsByTagName("protNFe")[0]);

            Assert.Equal(100, service.NFeConsultaProtocolo(chNFe, fixture.Certificado).RetornoServico.cStat);

            var cancelamento = service.CancelarNFe(autorizacao.nProt, chNFe, "Cancelamento por erro de digitacao", SefazFixture.Cnpj, fixture.Certificado);
            Assert.Equal(101, cancelamento.cStat);
            Assert.NotNull(cancelamento.ProcEventoNFeCancelamentoXml);
            Assert.Equal(101, service.NFeConsultaProtocolo(chNFe, fixture.Certificado).RetornoServico.cStat);
        }

        [Fact]
        public void Inutilizacao_DeFaixaHomologadaEDepoisRecusada()
        {
            // First the range 500 to 510 is voided. Then the range holding only 505, which lies
            // inside it, is expected to be refused with 256.
            var ret = service.NFeInutilizacao(SefazFixture.Cnpj, "55", "1", 500, 510, "Numeracao pulada por falha no sistema", fixture.Certificado).RetornoServico;
            Assert.Equal(102, ret.cStat);
            Assert.Matches("^141[0-9]{12}$", ret.infInut.nProt);

            var repetida = service.NFeInutilizacao(SefazFixture.Cnpj, "55", "1", 505, 505, "Numeracao pulada por falha no sistema", fixture.Certificado).RetornoServico;
            Assert.Equal(256, repetida.cStat);
        }

        [Fact]
        public void Autorizacao_RecusadaComAssinaturaAlterada()
        {
            var (chNFe, xml) = GerarNFe();

            // Changing the product description after signing makes the signed content differ from
            // its digest, so authorization is expected to fail with 297 and the ErroAutorizacao
            // state. Replace leaves the text unchanged when a phrase is absent.
            var resultado = Autorizar(chNFe, xml.Replace("REFRIGERANTE 2L", "REFRIGERANTE 3L").Replace("NOTA FISCAL EMITIDA EM AMBIENTE DE HOMOLOGACAO", "NOTA FISCAL ALTERADA DEPOIS DA ASSINATURA"));

            Assert.Equal(297, resultado.cStat);
            Assert.Equal(NFeEstado.ErroAutorizacao, resultado.Estado);
        }

        [Fact]
        public async Task StatusDoServicoAsync_CanceladoChegaComoCancelamento()
        {
            // The token is already cancelled when passed, so the call must fail with
            // OperationCanceledException or a subclass such as TaskCanceledException, both of
            // which ThrowsAnyAsync accepts.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => service.NFeStatusServicoAsync("55", fixture.Certificado, null, new CancellationToken(true)));
        }

        /// <summary>The service whose status query answers 302 (uso denegado) with its protocol.</summary>
        private class ConsultaDenegada : RealProxy
        {
            private readonly ISefazServico service;

            public ConsultaDenegada(ISefazServico service) : base(typeof(ISefazServico)) => this.service = service;

            /// <summary>
            /// Every call except NFeConsultaProtocolo is forwarded by reflection to the wrapped
            /// service with its original arguments. NFeConsultaProtocolo instead returns a result
            /// built here, with cStat 302, a fixed protocol number and the key from its first
            /// argument.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var ret = call.MethodName != nameof(ISefazServico.NFeConsultaProtocolo) ? call.MethodBase.Invoke(service, call.Args)
                    : new WsRetConsSitNFe(null, null, new RetConsSitNFe { cStat = 302, protNFe = new ProtNFe { versao = "4.00", infProt = new infProt { tpAmb = TipoAmbiente.Homologacao, chNFe = (string)call.Args[0], cStat = 302, nProt = "141000000000001", xMotivo = "Uso Denegado" } } });
                // ReturnMessage carries the return value, with no out arguments, back through the
                // transparent proxy.
                return new ReturnMessage(ret, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void NFeProcXml_GeradoParaNFeDenegada()
        {
            var (chNFe, xml) = GerarNFe();

            // GerarNFeProcXml is called on the transparent proxy rather than on service, and the
            // test expects the first cStat in the generated document to be 302.
            var proc = ((ISefazServico)new ConsultaDenegada(service).GetTransparentProxy()).GerarNFeProcXml(chNFe, xml, fixture.Certificado);

            Assert.Equal("302", proc.GetElementsByTagName("cStat")[0].InnerText);
        }
    }
}
