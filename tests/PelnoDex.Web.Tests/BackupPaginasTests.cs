/*
 * Exercises the backups page through the running site in a logged-in browser session. The
 * constructor creates the temporary backup folder and replaces the automatic-backup service row,
 * so that folder is the service's only one. Backup writes a file into that folder and records a
 * finished backup for it. Abrir opens the page at the address its menu entry builds, and
 * EnviarParaODrive posts the page's upload action for a chosen row. The tests then check the
 * page's scripts and HTML, the backup and upload rows, and the files on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Veltatec.Base.Utils;
using Xunit;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// The backups page (Operacoes/Servicos/Backup/FrmBackupDetalhar) as its menu entry opens it,
    /// behind the login: its list of backups, "Gerar Backup" (the database dumped, zipped and copied
    /// to the service's folder) and the upload of a backup to the user's Google Drive (the Drive
    /// stand-in's local store, GoogleDriveStore).
    /// </summary>
    [Collection("Operacoes")]
    public class BackupPaginasTests
    {
        private const string URL = "~/Operacoes/Servicos/Backup/FrmBackupDetalhar.aspx";
        private const string CONTA = "operador@example.com";
        /// <summary>
        /// The trailing slash matters because file paths below are built by plain concatenation of
        /// the folder and a file name, and the same string goes into the service's JSON folder
        /// list.
        /// </summary>
        private static readonly string PASTA = Path.Combine(Path.GetTempPath(), "pelnodex-backups") + "/";

        /// <summary>
        /// This is the site fixture of the Operacoes collection; the helpers used with it are the
        /// static ones of OperacoesPaginasTests.
        /// </summary>
        private readonly SiteFixture site;

        public BackupPaginasTests(SiteFixture site)
        {
            this.site = site;
            Directory.CreateDirectory(PASTA);
            // Deleting and then inserting leaves exactly one service row. It is inactive (IsAtivo
            // 0), and its Pasta holds a JSON array with the temporary folder, which is where Gerar
            // Backup puts its file.
            OperacoesPaginasTests.Executar("DELETE FROM TbThr_BackupServicoAutomatico",
                "INSERT INTO TbThr_BackupServicoAutomatico (cBackupServicoAutomatico, IsAtivo, Pasta, DataAlteracao, cUsuarioAlteracao) VALUES (1, 0, '[\"" + PASTA + "\"]', NOW(), 1)");
        }

        /// <summary>The page as the menu opens it, logged in.</summary>
        private string Abrir(Navegador navegador)
        {
            // The page's address needs its cPage from TbSys_Page as well as its URL, and Endereco
            // combines the two.
            string pagina = OperacoesPaginasTests.Endereco(URL, OperacoesPaginasTests.Consultar("SELECT cPage FROM TbSys_Page WHERE Url = '" + URL + "'")[0][0]);
            navegador.Abrir(pagina);
            // Falha is expected to be null for a page that loaded without failure, so a login or
            // load error stops the test here.
            Assert.Null(PaginaCadastro.Falha(navegador));
            return pagina;
        }

        /// <summary>A finished backup of the service's folder, its file there.</summary>
        private static void Backup(int backup, string arquivo)
        {
            File.WriteAllText(PASTA + arquivo, "backup " + arquivo);
            // REPLACE keeps the helper repeatable for a fixed id. Estado 4 is the state a
            // generated backup also reaches, as the Gerar Backup test checks. IsUploadRealizado
            // starts at 0 so the upload tests can see whether it changes.
            OperacoesPaginasTests.Executar("REPLACE INTO TbThr_Backup (cBackup, Pastas, PastasArquivo, DataHora, cUsuario, Estado, NomeDoArquivo, IsUploadRealizado, IsBackupAutomatico) " +
                "VALUES (" + backup + ", '[\"" + PASTA + "\"]', '[\"" + PASTA + "\"]', NOW(), 1, 4, '" + arquivo + "', 0, 0)");
        }

        /// <summary>The backup's row selected in the list and its "Realizar Upload para o Google Drive" clicked.</summary>
        private void EnviarParaODrive(Navegador navegador, int backup)
        {
            string pagina = Abrir(navegador);
            var campos = PaginaCadastro.Campos(navegador);
            // The grid's selection field carries the chosen backup's key, which is what the menu
            // action posts as the selected row.
            campos[PaginaCadastro.Controle(navegador, "rowSelectionModelGridPanel_gridPanelConsultaControl")] = Convert.ToString(backup);
            navegador.Clicar(pagina, PaginaCadastro.Controle(navegador, "menuBackupUploadGoogle"), campos);
            Assert.Equal(HttpStatusCode.OK, navegador.Status);
        }

        [Fact]
        public void GerarBackupCopiaOBancoParaAPastaEOListaNaPagina()
        {
            var navegador = OperacoesPaginasTests.Entrar(site);
            string pagina = Abrir(navegador);
            var campos = PaginaCadastro.Campos(navegador);
            campos["result"] = "true";
            // Gerar Backup asks for confirmation, and result=true answers it. The direct method is
            // called on the resource manager, whose client id prefix is read from the page's HTML.
            navegador.Chamar(pagina, Regex.Match(navegador.Html, @"ctl00[\w$]*\$contentResourceManager\$").Value + "resourceManagerGenericoBase", "menuGerarBackup_Click", campos);

            // The newest backup whose file name starts with the database name is the one just
            // made; the query reads its key, state and file name.
            var backup = OperacoesPaginasTests.Consultar("SELECT cBackup, Estado, NomeDoArquivo FROM TbThr_Backup WHERE NomeDoArquivo LIKE '" + SiteFixture.DATABASE + "%' ORDER BY cBackup DESC")[0];
            Assert.Contains("Backup [" + backup[2] + "] realizado.", navegador.Scripts);
            Assert.Equal(4, Convert.ToInt32(backup[1]));
            Assert.True(File.Exists(PASTA + backup[2]));
            // Reopening the page renders the list again; the grid data passed to addBulkGrid must
            // contain the new backup's key.
            Abrir(navegador);
            Assert.Matches(@"addBulkGrid\('[^']*', \[.*'" + backup[0] + "'", navegador.Html);
        }

        [Fact]
        public void UploadParaOGoogleDriveGuardaOArquivoNaContaDoUsuario()
        {
            const int backup = 91;
            Backup(backup, "drive_teste.zip");
            // The OAuth token is JSON, issued now with an expires_in of 3600 seconds.
            string token = "{\"access_token\":\"ya29.local\",\"token_type\":\"Bearer\",\"expires_in\":3600,\"refresh_token\":\"1//local\",\"Issued\":\"" + DateTime.Now.ToString("o") + "\",\"IssuedUtc\":\"" + DateTime.UtcNow.ToString("o") + "\"}";
            // The user's Google account is set, any earlier token for it is removed, and the token
            // is stored encrypted with EncryptUtils under that account for user 1.
            OperacoesPaginasTests.Executar("UPDATE TbCad_Usuario SET ContaGoogle = '" + CONTA + "' WHERE cUsuario = 1",
                "DELETE FROM TbInt_OAuthToken WHERE UserKey = '" + CONTA + "'",
                "INSERT INTO TbInt_OAuthToken (cOAuthToken, UserKey, Token, cUsuario) VALUES (91, '" + CONTA + "', '" + EncryptUtils.Encrypt(token) + "', 1)");
            var navegador = OperacoesPaginasTests.Entrar(site);

            EnviarParaODrive(navegador, backup);

            Assert.Contains("Upload agendado com sucesso", navegador.Scripts);
            // The uploaded copy lands in the temp folder's google-drive directory, in a folder
            // named after the account, with the file's content unchanged.
            Assert.Equal("backup drive_teste.zip", File.ReadAllText(Path.Combine(Path.GetTempPath(), "google-drive", CONTA, "drive_teste.zip")));
            // There is one upload row for the backup with Estado 3 and Destino 1, and the backup
            // is now marked as uploaded.
            Assert.Equal("3|1", string.Join("|", OperacoesPaginasTests.Consultar("SELECT Estado, Destino FROM TbThr_Upload WHERE cBackup = " + backup)[0]));
            Assert.Equal(1, Convert.ToInt32(OperacoesPaginasTests.Consultar("SELECT IsUploadRealizado FROM TbThr_Backup WHERE cBackup = " + backup)[0][0]));
        }

        [Fact]
        public void UploadDeUsuarioSemAutorizacaoDoGoogleERecusado()
        {
            const int backup = 92;
            Backup(backup, "sem_autorizacao.zip");
            // the user's Google account with no token of its authorisation
            OperacoesPaginasTests.Executar("UPDATE TbCad_Usuario SET ContaGoogle = '" + CONTA + "' WHERE cUsuario = 1", "DELETE FROM TbInt_OAuthToken WHERE UserKey = '" + CONTA + "'");
            var navegador = OperacoesPaginasTests.Entrar(site);

            EnviarParaODrive(navegador, backup);

            // With no token, the page refuses with a message naming the user and opens Google's
            // authorisation page. Regex.Unescape undoes the escaping the message gets inside the
            // HTML.
            Assert.Contains("O usuário [1 - " + SiteFixture.USUARIO + "] não autorizou o acesso ao Google Drive.", Regex.Unescape(navegador.Html));
            Assert.Contains("window.open('https://accounts.google.com/", navegador.Scripts);
            // No upload row is created, and the backup keeps IsUploadRealizado at 0.
            Assert.Empty(OperacoesPaginasTests.Consultar("SELECT cUpload FROM TbThr_Upload WHERE cBackup = " + backup));
            Assert.Equal(0, Convert.ToInt32(OperacoesPaginasTests.Consultar("SELECT IsUploadRealizado FROM TbThr_Backup WHERE cBackup = " + backup)[0][0]));
        }
    }
}
