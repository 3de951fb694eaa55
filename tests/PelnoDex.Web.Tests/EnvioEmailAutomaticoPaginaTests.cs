/*
 * Runs the automatic e-mail service through its page against a local SMTP receiver. Once per site,
 * the constructor points the company's SMTP preferences at that receiver and restarts the site so
 * they are read. Each test queues one row in TbOpr_Email, switches the service on through the page
 * and waits for the row to be marked sent or failed. For a sent row it then looks up the session
 * text the receiver kept. The finally blocks switch the service off again so it does not keep
 * running into other tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The automatic e-mail sending page (Operacoes/Servicos/Email/FrmEnvioEmailAutomatico) as its
    /// menu entry opens it, behind the login: "Confirmar" with the box checked starts the service the
    /// site registered when it started, which sends the queued automatic e-mails one by one through the
    /// company's SMTP server (its preferences SmtpHostNFe/SmtpPortNFe point at a receiver on localhost, SmtpEnableSsl off).
    /// </summary>
    [Collection("Operacoes")]
    public class EnvioEmailAutomaticoPaginaTests
    {
        private const string URL = "~/Operacoes/Servicos/Email/FrmEnvioEmailAutomatico.aspx";

        /// <summary>
        /// One receiver serves the whole test class and is shared by every instance, so its port
        /// stays the one written into the preferences.
        /// </summary>
        private static readonly Smtp smtp = new Smtp();

        /// <summary>
        /// Holds the site already configured. xUnit builds a new instance per test, and this field
        /// keeps the preferences rewrite and restart to once per site.
        /// </summary>
        private static SiteFixture configurado;

        private readonly SiteFixture site;

        public EnvioEmailAutomaticoPaginaTests(SiteFixture site)
        {
            this.site = site;
            if (configurado == site)
                return;
            // The company's SMTP server (plain, without TLS), read from the preferences the site loads when it starts.
            OperacoesPaginasTests.Executar("DELETE C FROM TbCad_EmpresaParametroConfig C INNER JOIN TbSys_EmpresaParametro P ON P.cEmpresaParametro = C.cEmpresaParametro " +
                "WHERE C.cEmpresa = 1 AND P.`Key` IN ('SmtpHostNFe', 'SmtpPortNFe', 'SmtpEnableSsl')",
                "INSERT INTO TbCad_EmpresaParametroConfig (cEmpresaParametro, cEmpresa, Value) SELECT cEmpresaParametro, 1, " +
                "CASE `Key` WHEN 'SmtpHostNFe' THEN '127.0.0.1' WHEN 'SmtpEnableSsl' THEN 'false' ELSE '" + smtp.Porta + "' END FROM TbSys_EmpresaParametro WHERE `Key` IN ('SmtpHostNFe', 'SmtpPortNFe', 'SmtpEnableSsl')",
                "DELETE FROM TbThr_EmailServicoAutomatico");
            // The preferences are loaded when the site starts, so the rewritten rows take effect
            // only after the restart.
            site.Reiniciar();
            configurado = site;
        }

        /// <summary>The service switched on (delay of a second) or off through the page's "Confirmar".</summary>
        private static void Ligar(Navegador navegador, bool ligar)
        {
            // The page is reached through its cPage, looked up by URL.
            string pagina = OperacoesPaginasTests.Endereco(URL, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + URL + "'")[0][0]);
            navegador.Abrir(pagina);
            Assert.Null(PaginaCadastro.Falha(navegador));
            var campos = PaginaCadastro.Campos(navegador);
            campos[PaginaCadastro.Controle(navegador, "txtDelay")] = "1";
            // The checkbox field is posted only when switching on. Leaving it out of the form
            // data, as a browser does for an unchecked box, posts the box as unchecked.
            if (ligar)
                campos[PaginaCadastro.Controle(navegador, "chkAtivarEnvioEmail")] = "on";
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "btnConfirmar"), campos);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
            Assert.Null(PaginaCadastro.Falha(navegador));
        }

        /// <summary>The e-mail's row once the service has handled it (sent or failed).</summary>
        private static object[] Tratado(int email)
        {
            // Polls up to 40 times, half a second apart (about 20 seconds), and returns null if
            // the service has not marked the row sent or failed by then.
            for (int i = 0; i < 40; i++)
            {
                var linhas = OperacoesPaginasTests.Consultar("SELECT isEnviado, isErroEnvio, Erro FROM TbOpr_Email WHERE cEmailEnviado = " + email + " AND (isEnviado = 1 OR isErroEnvio = 1)");
                if (linhas.Count > 0)
                    return linhas[0];
                Thread.Sleep(500);
            }
            return null;
        }

        private static void Enfileirar(int email, string para, string assunto)
        {
            // Foreign key checks are off for this session so the row goes in without its
            // referenced rows. isEnviado 0 with isAutomatico 1 queues the row, and a null
            // recipient is written as SQL NULL.
            OperacoesPaginasTests.Executar("SET SESSION foreign_key_checks = 0",
                "INSERT INTO TbOpr_Email (cEmailEnviado, cEmpresa, EmailFrom, EmailTo, EmailSubject, EmailBody, cUsuarioEnvio, DataEnvio, isEnviado, isAutomatico, isErroEnvio, Funcao) VALUES " +
                "(" + email + ", 1, 'loja@example.com', " + (para == null ? "NULL" : "'" + para + "'") + ", '" + assunto + "', '<p>Parabéns!</p>', 1, NOW(), 0, 1, 0, 370)");
        }

        [Fact]
        public void EnvioLigadoPelaPaginaEntregaOEmailDaFilaAoServidorSmtp()
        {
            Enfileirar(9301, "cliente@example.com", "Feliz aniversario, JOANA");
            var navegador = OperacoesPaginasTests.Entrar(site);
            try
            {
                Ligar(navegador, true);

                var email = Tratado(9301);
                Assert.NotNull(email);
                Assert.Equal("1|0", Convert.ToInt32(email[0]) + "|" + Convert.ToInt32(email[1]));
                string mensagem = smtp.Recebida("Feliz aniversario, JOANA");
                Assert.Contains("RCPT TO:<cliente@example.com>", mensagem);
                Assert.Contains("MAIL FROM:<loja@example.com>", mensagem);
                // The page also leaves the service marked active in its own table.
                Assert.Equal(1, Convert.ToInt32(OperacoesPaginasTests.Consultar("SELECT IsAtivo FROM TbThr_EmailServicoAutomatico")[0][0]));
            }
            finally
            {
                Ligar(navegador, false);
            }
        }

        [Fact]
        public void EmailDaFilaSemDestinatarioFicaComErroESaiDaFila()
        {
            Enfileirar(9302, null, "Sem destinatario");
            var navegador = OperacoesPaginasTests.Entrar(site);
            try
            {
                Ligar(navegador, true);

                var email = Tratado(9302);
                Assert.NotNull(email);
                Assert.Equal("0|1|Email gerado automaticamente sem destinatário.", Convert.ToInt32(email[0]) + "|" + Convert.ToInt32(email[1]) + "|" + email[2]);
                // With zero seconds, Recebida checks the sessions once, and no session holds this
                // subject.
                Assert.Null(smtp.Recebida("Sem destinatario", 0));
            }
            finally
            {
                Ligar(navegador, false);
            }
        }

        /// <summary>
        /// Stands in for the company's SMTP server: a receiver on localhost that answers the commands
        /// of a plain (no TLS, no AUTH) session and keeps each session's text.
        /// </summary>
        private class Smtp
        {
            /// <summary>
            /// Port 0 lets the system pick a free port, which Porta reads back once the listener
            /// has started.
            /// </summary>
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly List<string> sessoes = new List<string>();

            public Smtp()
            {
                listener.Start();
                // A background thread accepts connections one after another and serves each fully
                // before the next; being a background thread, it never keeps the test process
                // alive.
                new Thread(() => { while (true) Atender(listener.AcceptTcpClient()); }) { IsBackground = true }.Start();
            }

            public int Porta => ((IPEndPoint)listener.LocalEndpoint).Port;

            /// <summary>The session whose text holds the given one, waiting for it up to the given seconds.</summary>
            public string Recebida(string texto, int segundos = 10)
            {
                // Checks segundos * 2 + 1 times, half a second apart: 10 seconds gives 21 checks,
                // and 0 gives a single check.
                for (int i = 0; i <= segundos * 2; i++)
                {
                    lock (sessoes)
                        foreach (string sessao in sessoes)
                            if (sessao.Contains(texto))
                                return sessao;
                    Thread.Sleep(500);
                }
                return null;
            }

            private void Atender(TcpClient cliente)
            {
                var texto = new StringBuilder();
                using (cliente)
                using (var leitor = new StreamReader(cliente.GetStream(), Encoding.ASCII))
                using (var escritor = new StreamWriter(cliente.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
                {
                    escritor.WriteLine("220 localhost");
                    bool dados = false;
                    string linha;
                    // Every line the client sends, commands and message data alike, goes into the
                    // session text.
                    while ((linha = leitor.ReadLine()) != null)
                    {
                        texto.AppendLine(linha);
                        if (dados)
                        {
                            // In data mode only a lone dot ends the message; every other line is
                            // content and gets no reply.
                            if (linha == ".")
                            {
                                dados = false;
                                escritor.WriteLine("250 OK");
                            }
                            continue;
                        }
                        // The command is the first four characters upper-cased, so EHLO, HELO,
                        // DATA and QUIT match in any case. Shorter lines are compared whole and
                        // fall to the generic reply.
                        string comando = linha.Length >= 4 ? linha.Substring(0, 4).ToUpperInvariant() : linha;
                        if (comando == "DATA")
                        {
                            dados = true;
                            escritor.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        }
                        else if (comando == "QUIT")
                        {
                            escritor.WriteLine("221 Bye");
                            break;
                        }
                        else
                            escritor.WriteLine(comando == "EHLO" || comando == "HELO" ? "250 localhost" : "250 OK");
                    }
                }
                // A session is recorded only after the client quits or disconnects, so Recebida
                // never sees a half-finished one. The lock guards the list against Recebida
                // reading it from the test thread.
                lock (sessoes)
                    sessoes.Add(texto.ToString());
            }
        }
    }
}
