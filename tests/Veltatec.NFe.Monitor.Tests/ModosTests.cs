using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using Veltatec.Util.Lib.Data;
using Veltatec.NFe.Monitor.Config;
using Veltatec.NFe.Monitor.Forms;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace Veltatec.NFe.Monitor.Tests
{
    /// <summary>
    /// The desktop modes the monitor opens from its switches, on the X display of the tests.
    /// </summary>
    [Collection(MonitorCollection.Nome)]
    public class ModosTests
    {
        private readonly MonitorFixture fixture;

        public ModosTests(MonitorFixture fixture)
        {
            this.fixture = fixture;
        }

        private static bool Janela(string titulo) => MonitorFixture.Aguardar(() => Janelas.Titulos().Any(t => t.StartsWith(titulo)), 60);

        [Fact]
        public void MonitorRodaOServicoNaJanela()
        {
            var (chave, numero, xml) = fixture.GerarNFe();
            fixture.InserirNota(numero, Estados.Contingencia, chave, xml);

            using (var monitor = fixture.Iniciar("-m"))
            {
                Assert.True(Janela("Veltatec NF-e Monitor"), monitor.Saida);
                Assert.True(MonitorFixture.Aguardar(() => fixture.Estado(numero) == Estados.Autorizada, 120), monitor.Saida);
                Assert.Contains("Rodando", monitor.Saida);

                // An invoice released after the first was processed is taken by a later round
                var (chave2, numero2, xml2) = fixture.GerarNFe();
                fixture.InserirNota(numero2, Estados.Contingencia, chave2, xml2);
                Assert.True(MonitorFixture.Aguardar(() => fixture.Estado(numero2) == Estados.Autorizada, 120), monitor.Saida);
            }
        }

        [Fact]
        public void ConfiguracaoAbreAJanela()
        {
            using (var monitor = fixture.Iniciar("-c"))
            {
                Assert.True(Janela("Configurações"), monitor.Saida);
                Assert.False(monitor.HasExited, monitor.Saida);
            }
        }

        /// <summary>
        /// The configuration form confirmed with another server name: config.json holds it, and the
        /// service commands go to the command shell's stand-in (stubs/Cmd, on PATH) with no error box.
        /// </summary>
        [Fact]
        public void ConfiguracaoGravaAAlteracao()
        {
            var cmd = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../..", "stubs/Cmd"));
            Environment.SetEnvironmentVariable("PATH", cmd + ":" + Environment.GetEnvironmentVariable("PATH"));
            var mensagens = new List<string>();
            try
            {
                using (var form = new FrmConfig())
                using (var avisos = Avisos(form, mensagens))
                {
                    // As FrmConfig.Configurar does, without its Environment.Exit
                    typeof(FrmConfig).GetProperty("Empresas", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, Preferences.Empresas);
                    form.Show();
                    form.Controls.Find("txtServidorBancoDados", true)[0].Text = "localhost";
                    avisos.Start();
                    form.BtnConfirmar.PerformClick();
                }
                Assert.Contains("Configurações gravadas com sucesso.", mensagens);
                Assert.DoesNotContain(mensagens, m => m.Contains("Cannot find"));
                Assert.Equal("localhost", (string)JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.json")))["ServidorBancoDados"]);
            }
            finally
            {
                fixture.Configurar("PelnoDex", MonitorFixture.Database);
            }
        }

        /// <summary>
        /// Closes each message box the form opens, keeping its text.
        /// </summary>
        private static Timer Avisos(Form form, List<string> mensagens)
        {
            var avisos = new Timer { Interval = 200 };
            avisos.Tick += (s, e) =>
            {
                foreach (var mensagem in Application.OpenForms.Cast<Form>().Where(f => f != form && f.Visible).ToList())
                {
                    mensagens.Add(mensagem.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(mensagem) as string ?? mensagem.Text);
                    mensagem.Close();
                }
            };
            return avisos;
        }

        [Fact]
        public void ContingenciaExigeOBancoDeDados()
        {
            using (var monitor = fixture.Iniciar("-d", "Server=127.0.0.1", "-n", "\"Serie=1;Numero=5\""))
            {
                Assert.True(monitor.Aguardar(60), monitor.Saida);
                Assert.Equal(0, monitor.ExitCode);
                Assert.Contains("Parâmetro 'Database' não configurado.", monitor.Saida);
            }
        }

        [Fact]
        public void EmissaoAbreAJanela()
        {
            using (var monitor = fixture.Iniciar("-v", "1", "-h", "127.0.0.1", "-d", MonitorFixture.Database, "-m", "65", "-s", "1", "-n", "7"))
            {
                Assert.True(Janela("Veltatec NFe"), monitor.Saida);
            }
        }

        [Fact]
        public void EmissaoNoSafeGravaANotaDaVenda()
        {
            var banco = fixture.BancoSafe();
            MonitorFixture.Executar(new[]
            {
                "INSERT INTO Vendas (Codigo, Vendedor, CaixaOrigem, Cliente, CondicoesPagamento, Data, TotalVenda, Fechada) VALUES (1, 1, 1, 1, 1, CURDATE(), 10, 1)",
                "INSERT INTO ItemsVenda (Cod, Codigo, Produto, Numero, Descricao, Qtd, PrecoTabela, PrecoVenda, `Desconto$`, `DescontoGeral$`, `FreteGeral$Item`, Cancelada) " +
                "VALUES (1, 1, 1, '1', 'REFRIGERANTE 2L', 2, 5, 5, 0, 0, 0, 0)"
            }, banco);
            fixture.Configurar("Safe", banco);
            try
            {
                using (var monitor = fixture.Iniciar("-v", "1", "-h", "127.0.0.1", "-d", banco, "-m", "65", "-s", "1", "-n", "5"))
                {
                    Assert.True(Janela("Veltatec NFe"), monitor.Saida);
                    // The sale's own invoice, not issued yet (the service issues it), with its item
                    Assert.True(MonitorFixture.Aguardar(() => fixture.Contar("SELECT COUNT(*) FROM NotasFiscaisPropriaItens WHERE Modelo = '65' AND Serie = 1 AND NumeroNF = 5 AND Produto = 1", banco) == 1, 60), monitor.Saida);
                    Assert.Equal(1, fixture.Contar("SELECT COUNT(*) FROM NotasFiscaisPropria WHERE Modelo = '65' AND Serie = 1 AND NumeroNF = 5 AND Venda = 1 AND TotalVenda = 10 AND Estado = 0", banco));
                }
            }
            finally
            {
                fixture.Configurar("PelnoDex", MonitorFixture.Database);
            }
        }

        [Fact]
        public void ContingenciaNoSafeAssinaANotaEOServicoAEnvia()
        {
            // The NFC-e the Safe holds, not issued yet, with its item's tax data
            var banco = fixture.BancoSafe();
            MonitorFixture.Executar(new[]
            {
                "INSERT INTO NotasFiscaisPropria (Cod, Modelo, Serie, NumeroNF, EntradaSaida, Cliente, Vendedor, Emissao, Saida, HoraSaida, DataLanc, NaturezaOper, Venda, OS, NFeTPag, " +
                "TotalVenda, DescontoP, OutrasDespesas, Frete, RegimeTributario, Estado, NFeContingencia, NFeInutilizada, NFeCancelada, NFeDenegada, IsNaoInformarCPFNFCe) " +
                "VALUES (100, '65', 1, 6, 'S', 1, 1, CURDATE(), CURDATE(), NOW(), CURDATE(), 5102, 0, 0, '01', 10, 0, 0, 0, 'SIMPLES NACIONAL', 0, 0, 0, 0, 0, 0)",
                "INSERT INTO NotasFiscaisPropriaItens (Cod, Modelo, Serie, NumeroNF, EntradaSaida, Cliente, Produto, Numero, Descricao, Unidade, Ncm, Cfop, Quantidade, PrecoBruto, " +
                "DescontoGeral, Frete, OutrasDespesas, ValorTotalBruto, ValorTotalLiquido, IcmsCst, IcmsAliquota, IcmsValorBaseCalculo, IcmsReducaoBaseCalculo, IcmsValor, " +
                "PisCst, PisAliquota, PisValorBaseCalculo, PisValor, CofinsCst, CofinsAliquota, CofinsValorBaseCalculo, CofinsValor) " +
                "VALUES (100, '65', 1, 6, 'S', 1, 1, '1', 'REFRIGERANTE 2L', 'UN', '22021000', '5102', 2, 5, 0, 0, 0, 10, 10, '102', 0, 0, 0, 0, '49', 0, 0, 0, '49', 0, 0, 0)"
            }, banco);
            fixture.Configurar("Safe", banco);
            try
            {
                var servidor = "\"Server=127.0.0.1;Database=" + banco + "\"";
                using (var monitor = fixture.Iniciar("-d", servidor, "-n", "\"Serie=1;Numero=60\""))
                {
                    Assert.True(monitor.Aguardar(60), monitor.Saida);
                    Assert.Contains("NF-e modelo 65 série 1 número 60 não encontrada no Sistema Gestor.", monitor.Saida);
                }
                using (var monitor = fixture.Iniciar("-d", servidor, "-n", "\"Serie=1;Numero=6\""))
                {
                    Assert.True(monitor.Aguardar(60), monitor.Saida);
                    Assert.Contains("NF-e modelo 65 série 001 número 000000006 gerada com sucesso.", monitor.Saida);
                }
                Assert.Equal(1, fixture.Contar("SELECT COUNT(*) FROM NotasFiscaisPropria WHERE Cod = 100 AND Estado = 1 AND NFeContingencia = 1 AND NFeXMLAssinada LIKE '%<tpEmis>9</tpEmis>%'", banco));

                // The service sends it to the SEFAZ stand-in and records the authorisation
                using (var monitor = fixture.Iniciar())
                {
                    Assert.True(MonitorFixture.Aguardar(() => fixture.Contar("SELECT COUNT(*) FROM NotasFiscaisPropria WHERE Cod = 100 AND Estado = 3 AND cStatus = '100' AND NFeProtocolo LIKE '141%'", banco) == 1, 120), monitor.Saida);
                    Assert.True(monitor.Parar(), monitor.Saida);
                }
            }
            finally
            {
                fixture.Configurar("PelnoDex", MonitorFixture.Database);
            }
        }

        [Fact]
        public void CorrecaoAbreAJanela()
        {
            using (var monitor = fixture.Iniciar("-p"))
            {
                Assert.True(Janela("Veltatec NFC-e Comparador"), monitor.Saida);
                Assert.False(monitor.HasExited, monitor.Saida);
            }
        }

        /// <summary>
        /// The correction (-p) with the Jet provider's stand-in named by its setting, as the README starts it:
        /// the SEFAZ spreadsheet of one month beside the system's NFC-e. Filtrar reads the authorised rows and
        /// the period, Mostrar lists the system's invoices, Comparar logs the differences and marks the
        /// invoice the period lacks; a sheet the file lacks shows the code's error.
        /// </summary>
        [Fact]
        public void CorrecaoComparaAPlanilhaComOSistema()
        {
            string Chave(int n) => "412611" + MonitorFixture.Cnpj + "65002000000" + n + "1000003010";
            MonitorFixture.Executar(new[] { "DELETE FROM TbOpr_NotaFiscalPropria WHERE cNotaFiscalModelo = '65' AND Serie = '2'" }.Concat(
                new[] { (301, "2026-11-03 10:00:00", 10m), (302, "2026-11-05 11:00:00", 30m), (303, "2026-10-15 09:00:00", 12m), (305, "2026-11-25 08:00:00", 7m) }.Select(n =>
                    "INSERT INTO TbOpr_NotaFiscalPropria (Numero, cEmpresa, cNotaFiscalModelo, Serie, cOperacao, cCfop, Chave, DataEmissao, DataLancamento, Estado, Motivo, EmitenteCpfCnpj, TotalNotaValor) " +
                    $"VALUES ({n.Item1}, 1, '65', '2', 1, 5102, '{Chave(n.Item1)}', '{n.Item2}', '{n.Item2}', {Estados.Autorizada}, '', '{MonitorFixture.Cnpj}', {n.Item3.ToString(CultureInfo.InvariantCulture)})")));

            var arquivo = Path.Combine(fixture.Pasta, "ConsultaNfe.xls");
            using (var workbook = new HSSFWorkbook())
            {
                var sheet = workbook.CreateSheet("ConsultaNfe");
                var cabecalho = new[] { "DATA EMISSÃO", "SÉRIE", "NUMERO NOTA FISCAL", "CHAVE DE ACESSO", "TIPO DE EMISSÃO", "NUMR DE PROTOCOLO", "DATA AUTORIZAÇÃO", "SITUAÇÃO", "VALR TOTAL NOTA FISCAL" };
                var linha = sheet.CreateRow(0);
                for (var i = 0; i < cabecalho.Length; i++)
                    linha.CreateCell(i).SetCellValue(cabecalho[i]);
                foreach (var (n, emissao, situacao, total) in new[] { (302, "05/11/2026 11:00:00", "Autorizada", 25.5), (301, "03/11/2026 10:00:00", "Autorizada", 10),
                    (303, "20/11/2026 09:00:00", "Autorizada Fora Prazo", 12), (304, "21/11/2026 09:00:00", "Cancelada", 8) })
                {
                    linha = sheet.CreateRow(sheet.LastRowNum + 1);
                    linha.CreateCell(0).SetCellValue(emissao);
                    linha.CreateCell(1).SetCellValue(2);
                    linha.CreateCell(2).SetCellValue(n);
                    linha.CreateCell(3).SetCellValue(Chave(n));
                    linha.CreateCell(4).SetCellValue("Normal");
                    linha.CreateCell(5).SetCellValue("14126000000" + n);
                    linha.CreateCell(6).SetCellValue(emissao);
                    linha.CreateCell(7).SetCellValue(situacao);
                    linha.CreateCell(8).SetCellValue(total);
                }
                using (var stream = File.Create(arquivo))
                    workbook.Write(stream);
            }

            foreach (var log in Directory.GetFiles(Environment.CurrentDirectory, "Log*.log"))
                File.Delete(log);
            var cultura = CultureInfo.DefaultThreadCurrentCulture;
            var contexto = SynchronizationContext.Current;
            Environment.SetEnvironmentVariable(ExcelJetModule.ProviderSetting, "JetOleDb");
            var mensagens = new List<string>();
            try
            {
                // The pt-BR Windows the monitor runs on (the README starts it with LANG=pt_BR.UTF-8)
                CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                using (var form = new FrmCorrecao())
                using (var avisos = Avisos(form, mensagens))
                {
                    T Controle<T>(string nome) => (T)(object)form.Controls.Find(nome, true)[0];
                    bool Esperar(Func<bool> condicao)
                    {
                        for (var fim = DateTime.Now.AddSeconds(120); !condicao() && DateTime.Now < fim; Thread.Sleep(50))
                            Application.DoEvents();
                        return condicao();
                    }
                    int Linhas(string grade) => ((System.Data.DataTable)Controle<DataGridView>(grade).DataSource)?.Rows.Count ?? -1;

                    form.Show();
                    avisos.Start();
                    Application.DoEvents();
                    // As the file dialog's OK does
                    Controle<Control>("txtNomePlanilha").Text = arquivo;
                    Controle<CheckBox>("chkSomenteAutorizada").Checked = true;
                    Controle<Button>("btnFiltrar").Enabled = true;
                    Controle<Button>("btnFiltrar").PerformClick();

                    Assert.True(Esperar(() => Linhas("dataGridNotaFiscalPropria") >= 0), string.Join("\n", mensagens));
                    Assert.Equal(3, Linhas("dataGridPlanilha"));
                    Assert.Equal("Total (R$): 47,50", Controle<Label>("lblTotalValorPlanilha").Text);
                    Assert.Equal("03/11/2026", Controle<Control>("txtDataInicial").Text);
                    Assert.Equal("30/11/2026", Controle<Control>("txtDataFinal").Text);
                    Assert.Equal(3, Linhas("dataGridNotaFiscalPropria"));
                    Assert.Equal("Total (R$): 47,00", Controle<Label>("lblTotalValorNotaFiscalPropria").Text);

                    Controle<Button>("btnComparar").PerformClick();
                    // Its end opens the log (Process.Start), which Mono refuses ("Access denied"), see the README
                    Assert.True(Esperar(() => mensagens.Count > 0), "Comparar");
                    var texto = File.ReadAllText(Directory.GetFiles(Environment.CurrentDirectory, "Log*.log").Single());
                    Assert.Contains("Modelo: 65 - Série: 2 - Número: 302 [Valor Total Nota diferente: Planilha 25,50 - Sistema Gestor: 30,00]", texto);
                    Assert.Contains("*** Notas Fiscais não encontradas na Planilha ***" + Environment.NewLine + Environment.NewLine + "Modelo: 65 - Série: 2 - Número: 305", texto);
                    Assert.DoesNotContain("Número: 301", texto);
                    Assert.Equal(1, fixture.Contar("SELECT COUNT(*) FROM TbOpr_NotaFiscalPropria WHERE cNotaFiscalModelo = '65' AND Serie = '2' AND Numero = 303 AND Estado = 999 " +
                        "AND DataEmissao = '2026-11-20 09:00:00' AND Motivo LIKE '% - Autorizada Fora Prazo - Correção Planilha NFC-e SEFAZ'"));

                    mensagens.Clear();
                    Controle<Control>("txtPlanilha").Text = "Outra";
                    Controle<Button>("btnFiltrar").PerformClick();
                    Assert.True(Esperar(() => mensagens.Count > 0));
                    Assert.StartsWith("Falha ao abrir planilha:", mensagens[0]);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable(ExcelJetModule.ProviderSetting, null);
                CultureInfo.DefaultThreadCurrentCulture = cultura;
                Thread.CurrentThread.CurrentCulture = cultura ?? CultureInfo.InvariantCulture;
                SynchronizationContext.SetSynchronizationContext(contexto);
            }
        }
    }
}
