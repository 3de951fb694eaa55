using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The registers of each area through their pages as the site serves them, behind the login:
    /// a record included through the edit form that the list page opens, then shown by the list and
    /// found by its search; a required field left empty refused as the page says.
    /// </summary>
    public class CadastroAreasTests : IClassFixture<CadastroSiteFixture>
    {
        private readonly Navegador navegador;

        public CadastroAreasTests(CadastroSiteFixture site)
        {
            navegador = PaginaCadastro.Entrar(site.Url);
        }

        [Fact]
        public void ProdutoGrupoIncluidoApareceNaListaESuaPesquisaAlteradoEExcluido()
        {
            const string lista = "/Cadastros/Produto/Tabelas/FrmCad_ProdutoGrupo.aspx";
            PaginaCadastro.IncluirEListar(navegador, lista, new Dictionary<string, string> { ["txtDescricao"] = "BEBIDAS QUENTES", ["txtDataAlteracao"] = "2026-12-13" });
            string linhas = PaginaCadastro.IncluirEListar(navegador, lista, new Dictionary<string, string> { ["txtDescricao"] = "BEBIDAS FRIAS", ["txtDataAlteracao"] = "2026-12-13" });
            Assert.Contains("1:'BEBIDAS QUENTES'", linhas);
            Assert.Contains("1:'BEBIDAS FRIAS'", linhas);

            // The search box keeps the groups its text finds.
            linhas = PaginaCadastro.Pesquisar(navegador, PaginaCadastro.Lista(lista), "ProdutoGrupoVO", "BEBIDAS Q");
            Assert.Contains("<td>BEBIDAS QUENTES</td>", linhas);
            Assert.DoesNotContain("BEBIDAS FRIAS", linhas);

            // The group changed through its edit form shows its new description.
            PaginaCadastro.Editar(navegador, lista, "BEBIDAS QUENTES", new Dictionary<string, string> { ["txtDescricao"] = "CAFES E CHAS", ["txtDataAlteracao"] = "2026-12-14" });
            Assert.Null(PaginaCadastro.Falha(navegador));

            // The group deleted from the list leaves it; the other stays.
            linhas = PaginaCadastro.ExcluirEListar(navegador, lista, "BEBIDAS FRIAS");
            Assert.DoesNotContain("BEBIDAS FRIAS", linhas);
            Assert.Contains("1:'CAFES E CHAS'", linhas);
            Assert.DoesNotContain("BEBIDAS QUENTES", linhas);
        }

        [Fact]
        public void FinanceiroPortadorIncluidoApareceNaListaEExcluidoSai()
        {
            string linhas = PaginaCadastro.IncluirEListar(navegador, "/Cadastros/Financeiro/FrmCad_FinanceiroPortador.aspx", new Dictionary<string, string> { ["txtDescricao"] = "CARTEIRA PROPRIA" });
            Assert.Contains("'CARTEIRA PROPRIA'", linhas);

            linhas = PaginaCadastro.ExcluirEListar(navegador, "/Cadastros/Financeiro/FrmCad_FinanceiroPortador.aspx", "CARTEIRA PROPRIA");
            Assert.DoesNotContain("'CARTEIRA PROPRIA'", linhas);
        }

        [Fact]
        public void CanalVendaIncluidoApareceNaListaEExcluidoSai()
        {
            string linhas = PaginaCadastro.IncluirEListar(navegador, "/Cadastros/CRM/FrmCad_CanalVenda.aspx", new Dictionary<string, string> { ["txtDescricao"] = "LOJA VIRTUAL" });
            Assert.Contains("'LOJA VIRTUAL'", linhas);

            linhas = PaginaCadastro.ExcluirEListar(navegador, "/Cadastros/CRM/FrmCad_CanalVenda.aspx", "LOJA VIRTUAL");
            Assert.DoesNotContain("'LOJA VIRTUAL'", linhas);
        }

        [Fact]
        public void ServicoGrupoIncluidoApareceNaListaEExcluidoSai()
        {
            string linhas = PaginaCadastro.IncluirEListar(navegador, "/Cadastros/OrdemServico/FrmCad_ServicoGrupo.aspx", new Dictionary<string, string> { ["txtDescricao"] = "MANUTENCAO" });
            Assert.Contains("'MANUTENCAO'", linhas);

            linhas = PaginaCadastro.ExcluirEListar(navegador, "/Cadastros/OrdemServico/FrmCad_ServicoGrupo.aspx", "MANUTENCAO");
            Assert.DoesNotContain("'MANUTENCAO'", linhas);
        }

        [Fact]
        public void PessoaFoneTipoIncluidoApareceNaListaESuaPesquisaEExcluidoSai()
        {
            // A page whose grid the catalogue configures by its entity; its search box keeps the types its text finds.
            const string lista = "/Cadastros/Tabelas/FrmCad_PessoaFoneTipo.aspx";
            PaginaCadastro.IncluirEListar(navegador, lista, new Dictionary<string, string> { ["txtDescricao"] = "COMERCIAL" });
            string linhas = PaginaCadastro.IncluirEListar(navegador, lista, new Dictionary<string, string> { ["txtDescricao"] = "RECADO" });
            Assert.Contains("'RECADO'", linhas);
            linhas = PaginaCadastro.Pesquisar(navegador, PaginaCadastro.Lista(lista), "PessoaFoneTipoVO", "REC");
            Assert.Contains("<td>RECADO</td>", linhas);
            Assert.DoesNotContain("COMERCIAL", linhas);

            PaginaCadastro.ExcluirEListar(navegador, lista, "COMERCIAL");
            linhas = PaginaCadastro.ExcluirEListar(navegador, lista, "RECADO");
            Assert.DoesNotContain("'RECADO'", linhas);
        }

        [Fact]
        public void TipoDeTelefoneSemDescricaoERecusadoPelaVerificacaoDosCamposObrigatorios()
        {
            // The type is confirmed with its description, marked required in the form, left empty.
            PaginaCadastro.Incluir(navegador, PaginaCadastro.Lista("/Cadastros/Tabelas/FrmCad_PessoaFoneTipo.aspx"), new Dictionary<string, string> { ["txtDescricao"] = "" });

            Assert.Contains("O campo Descrição requer o preenchimento.", navegador.Html);
            Assert.DoesNotContain("destroy();", navegador.Html);
        }

        [Fact]
        public void ClienteSegmentoIncluidoApareceNaListaEExcluidoSai()
        {
            string linhas = PaginaCadastro.IncluirEListar(navegador, "/Cadastros/Cliente/Tabelas/FrmCad_ClienteSegmento.aspx", new Dictionary<string, string> { ["txtDescricao"] = "VAREJO" });
            Assert.Contains("'VAREJO'", linhas);

            linhas = PaginaCadastro.ExcluirEListar(navegador, "/Cadastros/Cliente/Tabelas/FrmCad_ClienteSegmento.aspx", "VAREJO");
            Assert.DoesNotContain("'VAREJO'", linhas);
        }

        [Fact]
        public void ComissaoDeVendedorSemEmpresaERecusada()
        {
            // The commission is launched with its description and no company.
            PaginaCadastro.Incluir(navegador, PaginaCadastro.Lista("/Cadastros/Atendimento/FrmCad_VendedorComissao.aspx"), new Dictionary<string, string> { ["txtDescricao"] = "COMISSAO BALCAO" }, "menuIncluir", "btnLancarComissao");

            Assert.Contains("window.alert('Selecione uma empresa para a Comissão.');", navegador.Scripts);
        }

        [Fact]
        public void RelatorioSemArquivoERecusado()
        {
            // A report is included with its title and no report file.
            PaginaCadastro.Incluir(navegador, PaginaCadastro.Lista("/Cadastros/Sistema/Relatorio/FrmCad_Relatorio.aspx"), new Dictionary<string, string> { ["txtTitulo"] = "VENDAS DO DIA", ["txtDescricao"] = "VENDAS POR HORA" });

            Assert.Contains("window.alert('É necessário selecionar um relatório.');", navegador.Scripts);
        }

        [Fact]
        public void ComissaoDeVendedorLancadaApareceNaListaEExcluidaSai()
        {
            // Launching the commission (company and description) stores it; the list loads it.
            const string lista = "/Cadastros/Atendimento/FrmCad_VendedorComissao.aspx";
            PaginaCadastro.Incluir(navegador, PaginaCadastro.Lista(lista), new Dictionary<string, string> { ["txtEmpresa"] = "1", ["txtDescricao"] = "COMISSAO BALCAO" }, "menuIncluir", "btnLancarComissao");
            Assert.Null(PaginaCadastro.Falha(navegador));

            navegador.Abrir(PaginaCadastro.Lista(lista));
            Assert.Matches(@"addBulkGrid\('[^']*', \[.*'COMISSAO BALCAO'", navegador.Html);

            // Its deletion, confirmed in the page's message box, removes it from the list.
            var campos = PaginaCadastro.Selecionar(navegador, "COMISSAO BALCAO");
            campos["result"] = "true";
            navegador.Chamar(PaginaCadastro.Lista(lista), Regex.Match(navegador.Html, @"ctl00[\w$]*\$contentResourceManager\$").Value + "resourceManagerGenericoBase", "btnConfirmarExcluir_Click", campos);
            Assert.Null(PaginaCadastro.Falha(navegador));
            navegador.Abrir(PaginaCadastro.Lista(lista));
            Assert.DoesNotContain("'COMISSAO BALCAO'", navegador.Html);
        }

        [Fact]
        public void UnidadeComSiglaJaCadastradaERecusada()
        {
            // A unit is included with the abbreviation of the one stored.
            PaginaCadastro.Executar("INSERT IGNORE INTO TbCad_ProdutoUnidade (cProdutoUnidade, Descricao, Sigla) VALUES (9301, 'CAIXA', 'CX')");
            PaginaCadastro.Incluir(navegador, PaginaCadastro.Lista("/Cadastros/Produto/Tabelas/FrmCad_ProdutoUnidade.aspx"), new Dictionary<string, string> { ["txtSigla"] = "CX", ["txtDescricao"] = "CAIXA COM 12" });

            Assert.Contains("Há um cadastro com a mesma sigla!", navegador.Scripts);
            Assert.DoesNotContain("destroy();", navegador.Html);
        }

        [Fact]
        public void BairroAlteradoComOMesmoNomeESalvo()
        {
            // A neighbourhood included, then confirmed again through its edit form keeping its name.
            const string lista = "/Cadastros/Tabelas/FrmCad_Bairro.aspx";
            Assert.Contains("'JARDIM BOTANICO'", PaginaCadastro.IncluirEListar(navegador, lista, new Dictionary<string, string> { ["txtNome"] = "JARDIM BOTANICO" }));
            PaginaCadastro.Editar(navegador, lista, "JARDIM BOTANICO", new Dictionary<string, string> { ["txtNome"] = "JARDIM BOTANICO" });

            Assert.Null(PaginaCadastro.Falha(navegador));
            Assert.Contains("destroy();", navegador.Html);
        }

        [Fact]
        public void MotivoDeDesistenciaSemDescricaoERecusado()
        {
            // The reason is confirmed with its description left empty.
            PaginaCadastro.Incluir(navegador, PaginaCadastro.Lista("/Cadastros/CRM/Desistencia/FrmCad_AtendimentoDesistenciaMotivo.aspx"), new Dictionary<string, string> { ["txtDescricao"] = "" }, "menuIncluir");

            Assert.Contains("window.alert('Campo Descrição Vazio.');", navegador.Scripts);
        }
    }
}
