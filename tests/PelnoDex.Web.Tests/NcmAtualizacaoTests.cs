using System.IO;
using ApiServers;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The NCM list page (Cadastros/EFD/Tabelas/FrmCad_EFD_NCM) as the site serves it, behind the login:
    /// its "Atualizar NCM" action, answered yes, fills the CEST and NCM tables from the vendor's table
    /// services, here the stand-in in stubs/ApiServers where the site's settings AtualizarCestServiceURL
    /// and AtualizarNcmServiceURL are pointed; with the site's web.config as it is (no service) it refuses.
    /// </summary>
    public class NcmAtualizacaoTests : IClassFixture<SiteFixture>
    {
        private const string PAGINA = "/Cadastros/EFD/Tabelas/FrmCad_EFD_NCM.aspx";

        /// <summary>The page's resource manager, which runs the answer of a confirmation box.</summary>
        private const string GERENCIADOR = "ctl00$ctl00$ctl00$ctl00$contentResourceManager$resourceManagerGenericoBase";

        private const int PORTA = 18086;

        private readonly SiteFixture site;

        public NcmAtualizacaoTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// Logs in, opens the list as its menu entry does and answers yes to the update's confirmation.
        /// </summary>
        private Navegador Atualizar()
        {
            var navegador = PaginaCadastro.Entrar(site.Url);
            string lista = PaginaCadastro.Lista(PAGINA);
            navegador.Abrir(lista);
            Assert.Null(PaginaCadastro.Falha(navegador));
            var campos = PaginaCadastro.Campos(navegador);
            campos["value"] = "true";
            navegador.Chamar(lista, GERENCIADOR, "AtualizarNcmClick", campos);
            return navegador;
        }

        [Fact]
        public void AtualizarNcmTrazCestENcmDoServicoQueAListaMostraEPesquisa()
        {
            PaginaCadastro.Executar("INSERT INTO TbCad_EFD_NCM (cNCM, Descricao, AliquotaNacional, AliquotaImportado) VALUES ('22021000', 'DESCRICAO ANTIGA', 1, 1)");
            string config = Path.Combine(Path.GetTempPath(), "pelnodex-web-tests", "web.config");
            string original = File.ReadAllText(config);
            using (var servicos = new ApiServer(PORTA))
            {
                servicos.TabelasFiscais.Cests.Add(new { cCest = "0300700", Descricao = "AGUAS MINERAIS E GASOSAS", NCMs = "2201" });
                servicos.TabelasFiscais.Ncms.Add(new { cNCM = "22021000", Descricao = "AGUAS ADICIONADAS DE ACUCAR", AliquotaNacional = 20.5m, AliquotaImportado = 25m, cCest = "0300700" });
                servicos.TabelasFiscais.Ncms.Add(new { cNCM = "09011110", Descricao = "CAFE NAO TORRADO EM GRAO", AliquotaNacional = 10m, AliquotaImportado = 12m });
                servicos.Start();
                // The site's copy of web.config (a link to the repository's) pointed at the stand-in.
                File.Delete(config);
                File.WriteAllText(config, original
                    .Replace("key=\"AtualizarCestServiceURL\" value=\"\"", $"key=\"AtualizarCestServiceURL\" value=\"http://127.0.0.1:{PORTA}/api/TabelaCest\"")
                    .Replace("key=\"AtualizarNcmServiceURL\" value=\"\"", $"key=\"AtualizarNcmServiceURL\" value=\"http://127.0.0.1:{PORTA}/api/TabelaNcm\""));
                site.Reiniciar();
                try
                {
                    var navegador = Atualizar();
                    Assert.Contains("Tabela de NCMs atualizada com sucesso.", navegador.Html);
                    Assert.DoesNotContain("alert(", navegador.Scripts);

                    // The code already there is updated, the new one inserted; the CEST code stored as 2.3.2 digits.
                    Assert.Equal(new object[] { "03.007.00", "AGUAS MINERAIS E GASOSAS" }, OperacoesPaginasTests.Consultar("SELECT cCest, Descricao FROM TbCad_EFD_CEST")[0]);
                    Assert.Equal(new object[] { "AGUAS ADICIONADAS DE ACUCAR", 20.5m, "03.007.00" },
                        OperacoesPaginasTests.Consultar("SELECT Descricao, AliquotaNacional, cCest FROM TbCad_EFD_NCM WHERE cNCM = '22021000'")[0]);

                    string lista = PaginaCadastro.Lista(PAGINA);
                    navegador.Abrir(lista);
                    Assert.Contains("'CAFE NAO TORRADO EM GRAO'", navegador.Html);
                    Assert.Contains("'AGUAS ADICIONADAS DE ACUCAR'", navegador.Html);
                    string linhas = PaginaCadastro.Pesquisar(navegador, lista, "EfdNcmVO", "CAFE");
                    Assert.Contains("CAFE NAO TORRADO EM GRAO", linhas);
                    Assert.DoesNotContain("AGUAS", linhas);
                }
                finally
                {
                    File.Delete(config);
                    File.WriteAllText(config, original);
                    site.Reiniciar();
                }
            }
        }

        [Fact]
        public void SemServicoConfiguradoAtualizarNcmRecusa()
        {
            var navegador = Atualizar();
            Assert.Contains("Url do Serviço de Atualização de CEST não configurado.", navegador.Scripts);
        }
    }
}
