using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using MySql.Data.MySqlClient;
using PelnoDex.Business.Preferencias;
using PelnoDex.Domain.Contracts;
using PelnoDex.Update.Database.Forms.Config;
using PelnoDex.Update.Database.Updaters;
using Sefaz;
using Tests.Shared;
using Veltatec.Base.Logger;
using Veltatec.Data;
using Veltatec.Data.Framework.Enum;
using Xunit;

namespace PelnoDex.Web.Tests
{
    [CollectionDefinition("NotaFiscal")]
    public class NotaFiscalCollection : ICollectionFixture<NotaFiscalFixture>
    {
    }

    /// <summary>
    /// The ERP schema on the local MariaDB as the database updater (007) makes it, with the ERP
    /// entities registered as the site registers them; then the company, its user, a supplier, a
    /// customer and a product packaging the invoice pages work with. The SEFAZ stand-in runs on
    /// localhost, the NF-e services are pointed at it, and the company's certificate (made with
    /// openssl) is in the user's certificate store, as the site finds it by its serial number.
    /// </summary>
    public class NotaFiscalFixture : IDisposable
    {
        /// <summary>One database a test run: the worktrees' runs of these tests share the server.</summary>
        public static readonly string Database = "test_web_notafiscal_" + Process.GetCurrentProcess().Id;
        public const int SefazPorta = 18551;

        public SefazServer Sefaz { get; } = new SefazServer(SefazPorta);
        public X509Certificate2 Certificado { get; }

        /// <summary>The site's folder: the invoices' XML are written under it.</summary>
        public string Pasta { get; } = Path.Combine(Path.GetTempPath(), "web-nf-" + Guid.NewGuid().ToString("N"));

        public NotaFiscalFixture()
        {
            Directory.CreateDirectory(Pasta);
            Environment.SetEnvironmentVariable("Veltatec.NFe.SefazUrl", $"http://127.0.0.1:{SefazPorta}/");
            Certificado = CriarCertificado(Pasta);

            MariaDb.Recreate(Database);
            var assembly = typeof(PelnoDexEntity).Assembly;
            UpdaterConfig.Assembly = assembly;
            EntityManagerHelper.AddConfiguration(assembly.GetName().Name, assembly, MariaDb.Server, Database, DatabaseTypeEnum.MySql,
                MySqlClientFactory.Instance, MariaDb.User, MariaDb.Password);
            var log = new ErrosDoUpdater();
            new DatabaseUpdater(log).Update().Wait();
            if (log.Erros.Any())
                throw new InvalidOperationException("The updater failed: " + string.Join("\n", log.Erros));

            Executar(
                // The company, its user and the supplier, each with a default address in Curitiba
                "INSERT INTO TbCad_Pessoa (cPessoa, NomeRazao, ApelidoFantasia, CpfCnpj, RgIe, TipoPessoa, DataInclusao) VALUES " +
                "(1, 'EMPRESA TESTE LTDA', 'EMPRESA TESTE', '00000000000191', '9012345678', 'J', '2026-01-01'), (2, 'DISTRIBUIDORA SUL LTDA', 'DISTRIBUIDORA SUL', '11222333000181', '1234567890', 'J', '2026-01-01')",
                "INSERT INTO TbCad_PessoaJuridica (cPessoa) VALUES (1), (2)",
                "INSERT INTO TbCad_Empresa (cEmpresa, cPessoa) VALUES (1, 1)",
                "INSERT INTO TbCad_Usuario (cUsuario, Nome, Login, Senha, cEmpresaPadrao, Ativo) VALUES (1, 'ADMINISTRADOR', 'admin', '', 1, 1)",
                "INSERT INTO TbCad_UF (cUF, Nome, UF, Sistema) VALUES (41, 'PARANA', 'PR', 1)",
                "INSERT INTO TbCad_Municipio (cMunicipio, Nome, UF, cUF, Sistema) VALUES (4106902, 'CURITIBA', 'PR', 41, 1)",
                "INSERT INTO TbCad_Bairro (cBairro, Nome) VALUES (1, 'CENTRO')",
                "INSERT INTO TbCad_PessoaEndereco (cEndereco, cPessoa, CEP, Descricao, Numero, cMunicipio, cBairro, Padrao) VALUES " +
                "(1, 1, '80020310', 'RUA XV DE NOVEMBRO', '100', 4106902, 1, 1), (2, 2, '80010000', 'RUA DAS FLORES', '200', 4106902, 1, 1)",
                // The models and the purchase CFOP, and a box of 12 units of a product
                "INSERT INTO TbCad_NotaFiscalModelo (cNotaFiscalModelo, Descricao) VALUES ('55', 'NOTA FISCAL ELETRONICA'), ('01', 'NOTA FISCAL')",
                "INSERT INTO TbCad_EFD_CFOP (cCfop, Descricao, IsEntrada) VALUES (1102, 'COMPRA PARA COMERCIALIZACAO', 1)",
                "INSERT INTO TbCad_EFD_CST_ICMS (cCstIcms, Data, IsSimplesNacional) VALUES ('00', '2026-01-01', 0), ('102', '2026-01-01', 1)",
                "INSERT INTO TbCad_EFD_CST_IPI (cCstIpi, Data) VALUES ('50', '2026-01-01')",
                "INSERT INTO TbCad_EFD_CST_PIS (cCstPis, Data) VALUES ('50', '2026-01-01')",
                "INSERT INTO TbCad_EFD_CST_COFINS (cCstCofins, Data) VALUES ('50', '2026-01-01')",
                "INSERT INTO TbCad_ProdutoEmbalagem (cProdutoEmbalagem, QtdeEmbalagem, Fator) VALUES (50, 12, 100)",
                "INSERT INTO TbCad_ProdutoEstoque (cProdutoEmbalagem, cEmpresa) VALUES (50, 1)");

            Executar(
                // Brazil; the company's phone, and a customer (a person and a client) with her address
                "INSERT IGNORE INTO TbCad_Pais (cPais, Nome) VALUES (1058, 'BRASIL')",
                "UPDATE TbCad_Municipio SET cPais = 1058",
                "INSERT INTO TbCad_PessoaFone (cFone, cPessoa, Fone, Padrao) VALUES (1, 1, '4133334444', 1)",
                "INSERT INTO TbCad_Pessoa (cPessoa, NomeRazao, CpfCnpj, TipoPessoa, DataInclusao) VALUES (3, 'MARIA CLIENTE', '15877516663', 'F', '2026-01-01'), (4, 'CONSUMIDOR', '', 'F', '2026-01-01')",
                "INSERT INTO TbCad_PessoaFisica (cPessoa) VALUES (3), (4)",
                "INSERT INTO TbCad_PessoaEndereco (cEndereco, cPessoa, CEP, Descricao, Numero, cMunicipio, cBairro, Padrao) VALUES (3, 3, '80030000', 'RUA DO CLIENTE', '300', 4106902, 1, 1)",
                "INSERT INTO TbCad_Cliente (cCliente, cPessoa) VALUES (9, 4)",
                // The sale CFOP, the Simples Nacional regime, and a product with its NCM in the box of 12
                "INSERT INTO TbCad_EFD_CFOP (cCfop, Descricao, IsEntrada) VALUES (5102, 'VENDA DE MERCADORIA', 0)",
                "INSERT IGNORE INTO TbCad_EFD_RegimeFiscal (cRegimeFiscal, Descricao) VALUES (1, 'SIMPLES NACIONAL')",
                "INSERT IGNORE INTO TbCad_EFD_NCM (cNcm, Descricao) VALUES ('22021000', 'AGUAS')",
                "INSERT IGNORE INTO TbCad_ProdutoUnidade (cProdutoUnidade, Sigla, Descricao) VALUES (1, 'CX', 'CAIXA')",
                "INSERT INTO TbCad_Produto (cProduto, Descricao, cNcm) VALUES (1, 'REFRIGERANTE 2L', '22021000')",
                "UPDATE TbCad_ProdutoEmbalagem SET cProduto = 1, Ean = '7891000100103', cProdutoUnidade = 1 WHERE cProdutoEmbalagem = 50",
                // The company's NF-e preferences: version 4.00 layout (PL_009o), test environment,
                // normal issue, portrait DANFE, its regime, its consumer client and its certificate
                "INSERT INTO TbCad_CertificadoDigital (cCertificadoDigital, Serial, Cadeia) VALUES (1, '" + Certificado.SerialNumber + "', '')",
                "INSERT INTO TbCad_EmpresaParametroConfig (cEmpresaParametro, cEmpresa, Value) SELECT cEmpresaParametro, 1, CASE `Key` " +
                "WHEN 'PacoteLiberacaoNFe' THEN '8' WHEN 'AmbienteNFe' THEN '2' WHEN 'TipoEmissaoNFe' THEN '1' WHEN 'TipoImpressaoDANFE' THEN '1' " +
                "WHEN 'RegimeFiscal' THEN '1' WHEN 'ClienteConsumidorGeral' THEN '9' WHEN 'CertificadoDigitalNFe' THEN '1' END FROM TbSys_EmpresaParametro " +
                "WHERE `Key` IN ('PacoteLiberacaoNFe', 'AmbienteNFe', 'TipoEmissaoNFe', 'TipoImpressaoDANFE', 'RegimeFiscal', 'ClienteConsumidorGeral', 'CertificadoDigitalNFe')");

            // The site loads the companies' preferences on start
            PreferenciaBusiness.InitParametros();

            // Last, so that nothing is left in the user's stores when the database part fails
            InstalarCertificado();
        }

        /// <summary>
        /// Runs statements in the test database: columns left out take their type's empty value and
        /// rows are not checked against their parents.
        /// </summary>
        public void Executar(params string[] statements)
        {
            using (var connection = Conectar())
                foreach (var sql in new[] { "SET SESSION sql_mode = ''", "SET SESSION foreign_key_checks = 0" }.Concat(statements))
                    using (var command = new MySqlCommand(sql, connection))
                        command.ExecuteNonQuery();
        }

        public object Valor(string sql)
        {
            using (var connection = Conectar())
            using (var command = new MySqlCommand(sql, connection))
                return command.ExecuteScalar();
        }

        private static MySqlConnection Conectar()
        {
            var connection = new MySqlConnection($"Server={MariaDb.Server};Database={Database};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None");
            connection.Open();
            return connection;
        }

        private static X509Certificate2 CriarCertificado(string dir)
        {
            File.WriteAllText(Path.Combine(dir, "cert.cnf"),
                "[req]\ndistinguished_name=dn\nx509_extensions=ext\nprompt=no\n[dn]\nCN=EMPRESA TESTE LTDA:00000000000191" +
                "\n[ext]\nsubjectAltName=otherName:2.16.76.1.3.3;OCTETSTRING:00000000000191\n");
            Executar(dir, "openssl", "req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 30 -config cert.cnf");
            Executar(dir, "openssl", "pkcs12 -export -out cert.pfx -inkey key.pem -in cert.pem -passout pass:teste -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
            return new X509Certificate2(Path.Combine(dir, "cert.pfx"), "teste");
        }

        /// <summary>Mono's per-user stores: certificates (with the key pairs beside them) and the trusted roots.</summary>
        private static readonly string MonoConfig = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono");

        private string confiavel;

        /// <summary>The files certmgr wrote: the certificate in the store and its key pair.</summary>
        private string[] chaves;

        /// <summary>
        /// The certificate with its private key in the user's "My" store (Mono's certmgr keeps the
        /// key pair), and trusted as its own root, so the site finds it by serial number as valid.
        /// </summary>
        private void InstalarCertificado()
        {
            Executar(Pasta, "certmgr", "-add -c -p teste My cert.pfx");
            // This certificate's files: the one holding its DER form and the key pair holding its modulus
            var modulo = "<Modulus>" + Convert.ToBase64String(Certificado.GetRSAPublicKey().ExportParameters(false).Modulus) + "</Modulus>";
            chaves = Directory.GetFiles(Path.Combine(MonoConfig, "certs", "My")).Where(x => File.ReadAllBytes(x).SequenceEqual(Certificado.RawData))
                .Concat(Directory.GetFiles(Path.Combine(MonoConfig, "keypairs")).Where(x => File.ReadAllText(x).Contains(modulo))).ToArray();

            var trust = Path.Combine(MonoConfig, "new-certs", "Trust");
            Directory.CreateDirectory(trust);
            confiavel = Path.Combine(trust, Executar(Pasta, "openssl", "x509 -hash -noout -in cert.pem").Trim() + ".0");
            File.Copy(Path.Combine(Pasta, "cert.pem"), confiavel, true);
        }

        private static string Executar(string dir, string programa, string args)
        {
            var info = new ProcessStartInfo(programa, args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var process = Process.Start(info))
            {
                var saida = process.StandardOutput.ReadToEnd();
                var erro = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new Exception(programa + " " + args + ": " + erro);
                return saida;
            }
        }

        public void Dispose()
        {
            Sefaz.Dispose();
            foreach (var arquivo in chaves.Concat(new[] { confiavel }))
                File.Delete(arquivo);
            Directory.Delete(Pasta, true);
            using (var connection = new MySqlConnection($"Server={MariaDb.Server};Uid={MariaDb.User};Pwd={MariaDb.Password};SslMode=None"))
            using (var command = new MySqlCommand($"DROP DATABASE IF EXISTS `{Database}`", connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        private sealed class ErrosDoUpdater : ILogWriter
        {
            public List<string> Erros { get; } = new List<string>();
            public void WriteLog(ILogItem log) { }
            public void WriteWarning(ILogItem log) { }
            public void WriteError(ILogItem log) => Erros.Add(log.LogMessage + " " + log.Command);
            public void WriteError(string log) => Erros.Add(log);
            public void Clear() => Erros.Clear();
        }
    }
}
