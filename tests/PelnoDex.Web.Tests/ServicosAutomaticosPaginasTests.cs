using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The automatic services' pages (Operacoes/Servicos) as their menu entries open them, behind the
    /// login: the promotion-ending page switches on the service that the site registered when it
    /// started (VeltatecServiceManager), whose round, at the configured minute, ends the promotions
    /// whose period has passed (the price table gets the original price back) and starts the scheduled
    /// ones; its failures are listed in the services' central page. The due-today receivables page
    /// switches on its service, whose round queues the notice e-mail of each customer (read through the
    /// customers' view) whose open instalments fall due today.
    /// </summary>
    [Collection("Operacoes")]
    public class ServicosAutomaticosPaginasTests
    {
        private const string PROMOCAO = "~/Operacoes/Servicos/Promocao/FrmEncerrarPromocaoServicoAutomatico.aspx";
        private const string CENTRAL = "~/Operacoes/Servicos/FrmCentralServico.aspx";
        private const string VENCE_HOJE = "~/Operacoes/Servicos/ContasReceber/FrmContasReceberVenceHojeServicoAutomatico.aspx";

        private readonly SiteFixture site;

        public ServicosAutomaticosPaginasTests(SiteFixture site)
        {
            this.site = site;
            // The system's user (0), who the services record as the one ending and starting promotions;
            // a packaging on a price table at its promotional price; the company's operation that the
            // promotions were made in.
            OperacoesPaginasTests.Executar("SET SESSION sql_mode = 'NO_AUTO_VALUE_ON_ZERO'", "SET SESSION foreign_key_checks = 0",
                "INSERT IGNORE INTO TbCad_Usuario (cUsuario, Nome, Login, Ativo) VALUES (0, 'SISTEMA', 'sistema', 1)",
                "INSERT IGNORE INTO TbCad_TabelaPreco (cTabelaPreco, Descricao) VALUES (98, 'PROMOCIONAL')",
                "INSERT IGNORE INTO TbCad_Produto (cProduto, Descricao) VALUES (9801, 'CAFE TORRADO')",
                "INSERT IGNORE INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, cProduto, Descricao, Ean, QtdeEmbalagem, Fator) VALUES (9801, 9801, 'CAFE TORRADO 500G', '7890000098010', 1, 100)",
                "DELETE FROM TbCad_FormacaoPreco WHERE cProdutoEmbalagem = 9801",
                "INSERT INTO TbCad_FormacaoPreco (cTabelaPreco, cProdutoEmbalagem, PrecoVenda) VALUES (98, 9801, 12.90)",
                "INSERT IGNORE INTO TbOpr_Operacao (cOperacao, cEmpresa, cUsuario, Descricao, Data, Hora) VALUES (9801, 1, 1, 'PROMOCAO', NOW(), CURTIME())",
                "DELETE FROM TbThr_EncerrarPromocaoServicoAutomatico");
        }

        private static string Abrir(Navegador navegador, string url)
        {
            string pagina = OperacoesPaginasTests.Endereco(url, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + url + "'")[0][0]);
            navegador.Abrir(pagina);
            Assert.Null(PaginaCadastro.Falha(navegador));
            return pagina;
        }

        /// <summary>
        /// The service switched on (or off) with its hour of checking through the page's "Confirmar"; the
        /// hour is the current minute (the stored one too, as the service may read it before the page
        /// saves it), away from the minute's end.
        /// </summary>
        private static void Ligar(Navegador navegador, bool ligar)
        {
            if (DateTime.Now.Second > 45)
                Thread.Sleep((61 - DateTime.Now.Second) * 1000);
            string hora = DateTime.Now.ToString("HH:mm");
            OperacoesPaginasTests.Executar("DELETE FROM TbThr_EncerrarPromocaoServicoAutomatico",
                "INSERT INTO TbThr_EncerrarPromocaoServicoAutomatico (IsAtivo, HoraVerificacao) VALUES (0, '" + hora + "')");
            string pagina = Abrir(navegador, PROMOCAO);
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtHoraVerificacao")] = hora;
            if (ligar)
                campos[PaginaCadastro.Controle(navegador, "chkAtivarEncerramentoPromocao")] = "on";
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "btnConfirmar"), campos);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            Assert.Null(PaginaCadastro.Falha(navegador));
        }

        /// <summary>
        /// The due-today service switched on (or off) for the company with its e-mail through the page's
        /// "Confirmar", at the current minute as in Ligar (the stored row too, read before the page saves it).
        /// </summary>
        private static void LigarVenceHoje(Navegador navegador, bool ligar)
        {
            if (DateTime.Now.Second > 45)
                Thread.Sleep((61 - DateTime.Now.Second) * 1000);
            string hora = DateTime.Now.ToString("HH:mm");
            OperacoesPaginasTests.Executar("DELETE FROM TbThr_ContasReceberVenceHojeServicoAutomatico",
                "INSERT INTO TbThr_ContasReceberVenceHojeServicoAutomatico (IsAtivo, IsAtivoEmail, IsAtivoRalbeto, HoraVerificacao, Assunto, Corpo, cEmpresa) " +
                "VALUES (0, " + (ligar ? 1 : 0) + ", 0, '" + hora + "', '{3}, sua parcela vence hoje', 'Total de {4} em {5}', 1)");
            string pagina = Abrir(navegador, VENCE_HOJE);
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtEmpresa")] = "1";
            campos[PaginaCadastro.Controle(navegador, "txtHoraVerificacao")] = hora;
            campos[PaginaCadastro.Controle(navegador, "txtAssunto")] = "{3}, sua parcela vence hoje";
            campos[PaginaCadastro.Controle(navegador, "htmlCorpo")] = "Total de {4} em {5}";
            if (ligar)
            {
                campos[PaginaCadastro.Controle(navegador, "chkAtivarContasReceberVenceHoje")] = "on";
                campos[PaginaCadastro.Controle(navegador, "chkAtivarContasReceberVenceHojeEmail")] = "on";
            }
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "btnConfirmar"), campos);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            Assert.Null(PaginaCadastro.Falha(navegador));
        }

        /// <summary>The first row of the query once the service's round has written it (or null).</summary>
        private static object[] Esperar(string sql)
        {
            for (int i = 0; i < 30; i++)
            {
                var linhas = OperacoesPaginasTests.Consultar(sql);
                if (linhas.Count > 0)
                    return linhas[0];
                Thread.Sleep(500);
            }
            return null;
        }

        [Fact]
        public void EncerramentoLigadoPelaPaginaEncerraAPromocaoVencidaEOPrecoVolta()
        {
            // Valid since last week, its period ended yesterday: the item sells at 12,90 instead of 15,50.
            OperacoesPaginasTests.Executar("SET SESSION foreign_key_checks = 0",
                "INSERT INTO TbCad_Promocao (cPromocao, cTabelaPreco, cOperacao, cEmpresa, Descricao, DataAgendamento, DataEncerramento, DataInicio, Estado) " +
                "VALUES (9801, 98, 9801, 1, 'SEMANA DO CAFE', CURDATE() - INTERVAL 7 DAY, CURDATE() - INTERVAL 1 DAY, NOW() - INTERVAL 7 DAY, 2)",
                "INSERT INTO TbCad_PromocaoItem (cPromocaoItem, cPromocao, cProdutoEmbalagem, ValorOriginal, ValorPromocao, Estado) VALUES (9801, 9801, 9801, 15.50, 12.90, 2)");
            var navegador = OperacoesPaginasTests.Entrar(site);
            try
            {
                Ligar(navegador, true);

                Assert.NotNull(Esperar("SELECT Estado FROM TbCad_Promocao WHERE cPromocao = 9801 AND Estado = 3 AND cUsuarioEncerrada = 0"));
                Assert.Equal(15.50m, Convert.ToDecimal(OperacoesPaginasTests.Consultar("SELECT PrecoVenda FROM TbCad_FormacaoPreco WHERE cTabelaPreco = 98 AND cProdutoEmbalagem = 9801")[0][0]));
                Assert.Equal(3, Convert.ToInt32(OperacoesPaginasTests.Consultar("SELECT Estado FROM TbCad_PromocaoItem WHERE cPromocaoItem = 9801")[0][0]));
                var log = Esperar("SELECT Observacao FROM TbOpr_ServicoLog WHERE NomeServico = 'EncerrarPromocaoServicoAutomatico' ORDER BY cServicoLog DESC");
                Assert.Matches(@"^1 Encerrada\(s\) - 0 Ativada\(s\) - Hora Configurada: ", (string)log[0]);
                Assert.Equal(1, Convert.ToInt32(OperacoesPaginasTests.Consultar("SELECT IsAtivo FROM TbThr_EncerrarPromocaoServicoAutomatico")[0][0]));
            }
            finally
            {
                Ligar(navegador, false);
            }
            Assert.Equal(0, Convert.ToInt32(OperacoesPaginasTests.Consultar("SELECT IsAtivo FROM TbThr_EncerrarPromocaoServicoAutomatico")[0][0]));
        }

        [Fact]
        public void PromocaoAgendadaSemProdutosAguardandoNaoIniciaEOErroApareceNaCentral()
        {
            // Scheduled for today, but its only item was removed: nothing to start.
            OperacoesPaginasTests.Executar("SET SESSION foreign_key_checks = 0",
                "INSERT INTO TbCad_Promocao (cPromocao, cTabelaPreco, cOperacao, cEmpresa, Descricao, DataAgendamento, DataEncerramento, Estado) " +
                "VALUES (9802, 98, 9801, 1, 'QUEIMA DE ESTOQUE', CURDATE(), CURDATE() + INTERVAL 7 DAY, 5)",
                "INSERT INTO TbCad_PromocaoItem (cPromocaoItem, cPromocao, cProdutoEmbalagem, ValorOriginal, ValorPromocao, Estado) VALUES (9802, 9802, 9801, 15.50, 9.90, 5)");
            var navegador = OperacoesPaginasTests.Entrar(site);
            try
            {
                Ligar(navegador, true);

                const string ERRO = "Não é possível Confirmar uma promoção sem produtos com estado 'Aguardando'.";
                Assert.NotNull(Esperar("SELECT CodigoServico FROM TbOpr_ServicoErrorLog WHERE Observacao = \"" + ERRO + "\" AND CodigoServico = 7"));
                Assert.Equal(5, Convert.ToInt32(OperacoesPaginasTests.Consultar("SELECT Estado FROM TbCad_Promocao WHERE cPromocao = 9802")[0][0]));
            }
            finally
            {
                Ligar(navegador, false);
                OperacoesPaginasTests.Executar("DELETE FROM TbCad_PromocaoItem WHERE cPromocao = 9802", "DELETE FROM TbCad_Promocao WHERE cPromocao = 9802");
            }
            Assert.Equal(12.90m, Convert.ToDecimal(OperacoesPaginasTests.Consultar("SELECT PrecoVenda FROM TbCad_FormacaoPreco WHERE cTabelaPreco = 98 AND cProdutoEmbalagem = 9801")[0][0]));

            // Today's errors of the services, as the central page lists them.
            Abrir(navegador, CENTRAL);
            string linhas = Regex.Match(navegador.Html, @"addBulkGrid\([^;]*;").Value;
            Assert.Contains("Encerrar Promoção Serviço Automático", WebUtility.HtmlDecode(Regex.Unescape(linhas)));
            Assert.Contains("sem produtos com estado", linhas);
        }

        [Fact]
        public void VenceHojeLigadoPelaPaginaEnfileiraOEmailDoClienteComParcelaVencendoHoje()
        {
            // A customer with an e-mail, an open instalment of 80,00 due today and one of 20,00 due tomorrow.
            OperacoesPaginasTests.Executar("SET SESSION sql_mode = ''", "SET SESSION foreign_key_checks = 0",
                "INSERT IGNORE INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa) VALUES (9803, 'MARIA DEVEDORA', '98039803942', 'F')",
                "INSERT IGNORE INTO TbCad_PessoaEmail (cEmail, cPessoa, Email) VALUES (9803, 9803, 'maria.devedora@example.com')",
                "INSERT IGNORE INTO TbCad_Cliente (cCliente, cPessoa) VALUES (9803, 9803)",
                "INSERT IGNORE INTO TbCad_FinanceiroDocumentoSituacao (cDocumentoSituacao, Descricao) VALUES (1, 'ABERTO')",
                "INSERT IGNORE INTO TbFin_DocumentoContratoReceber (cDocumentoContratoReceber, cEmpresa, cCliente) VALUES (9803, 1, 9803)",
                "DELETE FROM TbFin_DocumentoParcelaReceber WHERE cDocumentoContratoReceber = 9803",
                "INSERT INTO TbFin_DocumentoParcelaReceber (cDocumentoParcelaReceber, cEmpresa, Tipo, cDocumentoSituacao, ValorRestante, DataVencimento, cDocumentoContratoReceber, ValorCapitalTotal, Persisted) VALUES " +
                "(9803, 1, 1, 1, 80, CURDATE(), 9803, 80, 1), (9804, 1, 1, 1, 20, CURDATE() + INTERVAL 1 DAY, 9803, 20, 1)",
                "DELETE FROM TbOpr_Email WHERE Funcao = 371 AND EmailTo = 'maria.devedora@example.com'");
            AniversarioServicoAutomaticoPaginaTests.EmailDaEmpresa(site, true);
            var navegador = OperacoesPaginasTests.Entrar(site);
            try
            {
                LigarVenceHoje(navegador, true);

                var email = Esperar("SELECT EmailSubject, EmailBody, isAutomatico, isEnviado, cUsuarioEnvio FROM TbOpr_Email WHERE Funcao = 371 AND EmailTo = 'maria.devedora@example.com'");
                Assert.NotNull(email);
                Assert.Equal("MARIA DEVEDORA, sua parcela vence hoje", email[0]);
                Assert.Matches(@"^Total de 80[.,]00 em " + Regex.Escape(DateTime.Now.ToString("dd/MM/yyyy")) + "$", (string)email[1]);
                Assert.Equal("1|0|0", Convert.ToInt32(email[2]) + "|" + Convert.ToInt32(email[3]) + "|" + Convert.ToInt32(email[4]));
            }
            finally
            {
                LigarVenceHoje(navegador, false);
            }
            Assert.Equal(0, Convert.ToInt32(OperacoesPaginasTests.Consultar("SELECT IsAtivo FROM TbThr_ContasReceberVenceHojeServicoAutomatico")[0][0]));
        }
    }
}
