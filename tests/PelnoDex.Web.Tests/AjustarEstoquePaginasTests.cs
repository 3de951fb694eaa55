using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The stock adjustment as its menu entry opens it: the list of packagings (FrmAjustarEstoque),
    /// whose "Ajustar Estoque" (offered to users with the AjustarEstoque preference) opens the
    /// adjustment of the selected packaging in a tab; a correct stock below the current one goes out
    /// as a stock exit.
    /// </summary>
    [Collection("Operacoes")]
    public class AjustarEstoquePaginasTests
    {
        private const string LISTA = "~/Operacoes/Estoque/FrmAjustarEstoque.aspx";

        private readonly SiteFixture site;

        public AjustarEstoquePaginasTests(SiteFixture site)
        {
            this.site = site;
            // packaging 85 with 10 in stock; the user adjusts stock (a preference, read when the site starts)
            OperacoesPaginasTests.Executar(
                "SET FOREIGN_KEY_CHECKS = 0",
                "INSERT IGNORE INTO TbCad_ProdutoUnidade (cProdutoUnidade, Descricao, Sigla) VALUES (85, 'UNIDADE', 'UN')",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao, DescricaoVenda, cNCM, Ativo, cProdutoEmbalagemTributavel) VALUES (85, 'CAFE TORRADO', 'CAFE TORRADO', '09012100', 1, 85)",
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, Descricao, Ean, cProdutoUnidade, QtdeEmbalagem, Fator, IsEstoqueFracionado) VALUES (85, 85, 'CAFE TORRADO', '7890000000857', 85, 1, 100, 0)",
                "DELETE FROM TbOpr_SaidaEstoque WHERE cProdutoEmbalagem = 85",
                "DELETE FROM TbCad_ProdutoEstoque WHERE cProdutoEmbalagem = 85",
                "INSERT INTO TbCad_ProdutoEstoque (cProdutoEmbalagem, cEmpresa, EstoqueInicial, EstoqueAtual) VALUES (85, 1, 10, 10)",
                "SET FOREIGN_KEY_CHECKS = 1",
                "DELETE C FROM TbCad_UsuarioParametroConfig C INNER JOIN TbSys_UsuarioParametro P ON P.cUsuarioParametro = C.cUsuarioParametro WHERE C.cUsuario = 1 AND P.`Key` = 'AjustarEstoque'",
                "INSERT INTO TbCad_UsuarioParametroConfig (cUsuarioParametro, cUsuario, cEmpresa, Value) SELECT cUsuarioParametro, 1, 1, 'true' FROM TbSys_UsuarioParametro WHERE `Key` = 'AjustarEstoque'");
            if (!reiniciado)
                site.Reiniciar();
            reiniciado = true;
        }

        private static bool reiniciado;

        /// <summary>The list as the menu opens it, logged in.</summary>
        private Navegador AbrirLista(out string lista)
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            lista = OperacoesPaginasTests.Endereco(LISTA, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + LISTA + "'")[0][0]);
            navegador.Abrir(lista);
            Assert.Null(PaginaCadastro.Falha(navegador));
            return navegador;
        }

        [Fact]
        public void EstoqueCorretoAbaixoDoAtualSaiADiferenca()
        {
            var navegador = AbrirLista(out string lista);

            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "menuAjustarEstoque"), PaginaCadastro.Selecionar(navegador, "CAFE TORRADO"));
            var aba = Regex.Match(Regex.Unescape(navegador.Html), @"'(FrmAjustarEstoqueOperacao\.aspx)', true, false, \{ TabId : '([^']*)', GridId : '([^']*)', PrimaryKey : '([^']*)' \}");
            Assert.True(aba.Success, "the list opens the adjustment of the packaging");
            string pagina = "/Operacoes/Estoque/" + aba.Groups[1].Value + "?TabId=" + WebUtility.UrlEncode(aba.Groups[2].Value) +
                "&GridId=" + WebUtility.UrlEncode(aba.Groups[3].Value) + "&PrimaryKey=" + WebUtility.UrlEncode(aba.Groups[4].Value);
            navegador.Abrir(pagina);
            Assert.Null(PaginaCadastro.Falha(navegador));
            Assert.Contains("85 - CAFE TORRADO", navegador.Html);

            OperacoesPaginasTests.Clicar(navegador, pagina, "btnConfirmar", new Dictionary<string, string> { ["txtEstoqueCorreto"] = "6" });

            Assert.Contains("Estoque ajustado com sucesso.", Regex.Unescape(navegador.Html));
            Assert.Equal(4m, (decimal)OperacoesPaginasTests.Consultar("SELECT Quantidade FROM TbOpr_SaidaEstoque WHERE cProdutoEmbalagem = 85")[0][0]);
            Assert.Equal(6m, (decimal)OperacoesPaginasTests.Consultar("SELECT EstoqueAtual FROM TbCad_ProdutoEstoque WHERE cProdutoEmbalagem = 85 AND cEmpresa = 1")[0][0]);
        }

        [Fact]
        public void AjusteSemEmbalagemSelecionadaERecusado()
        {
            var navegador = AbrirLista(out string lista);

            navegador.Clicar(lista, PaginaCadastro.Controle(navegador, "menuAjustarEstoque"), PaginaCadastro.Campos(navegador));

            Assert.Contains("É necessário selecionar um produto.", Regex.Unescape(navegador.Html));
            Assert.DoesNotContain("FrmAjustarEstoqueOperacao.aspx", navegador.Html);
        }
    }
}
