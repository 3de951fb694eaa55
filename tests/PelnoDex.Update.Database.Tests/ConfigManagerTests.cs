using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Tests.Shared;
using Veltatec.Data.Framework.Enum;
using PelnoDex.Update.Database.Forms.Config;
using Xunit;

namespace PelnoDex.Update.Database.Tests
{
    public class ConfigManagerTests
    {
        /// <summary>
        /// The first start's configuration form, confirmed with a wrong password: the server's refusal
        /// is shown, the form stays open and nothing is written into the ERP folder; the password typed
        /// again is taken and the folder configured.
        /// </summary>
        [Fact]
        public void WrongPasswordIsRefusedAndNothingIsWrittenUntilTypedAgain()
        {
            var pasta = Path.Combine(Path.GetTempPath(), "updater-config-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            // The base assembly (one mapped class), which no other test registers: the form registers it.
            Environment.SetEnvironmentVariable("APPLICATIONHOST_CONFIG", Path.Combine(pasta, "..", Path.GetFileName(pasta) + ".config"));
            UpdaterConfig.ERPPath = pasta;
            UpdaterConfig.Assembly = typeof(Veltatec.Data.EntityManagerHelper).Assembly;
            UpdaterConfig.ServerName = MariaDb.Server;
            UpdaterConfig.DataBaseName = "test_updater_config";
            MariaDb.Recreate(UpdaterConfig.DataBaseName);
            UpdaterConfig.DataBaseDialect = DatabaseTypeEnum.MySql;
            UpdaterConfig.ServerUser = MariaDb.User;
            UpdaterConfig.ApplicationName = "zentebex";
            var mensagens = new List<string>();
            using (var form = new FrmConfigManager())
            using (var avisos = new Timer { Interval = 200 })
            {
                avisos.Tick += (s, e) =>
                {
                    foreach (var mensagem in Application.OpenForms.Cast<Form>().Where(f => f != form && f.Visible).ToList())
                    {
                        mensagens.Add(mensagem.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(mensagem) as string ?? mensagem.Text);
                        mensagem.Close();
                    }
                };
                form.Show();
                form.Controls.Find("txtSenha", true)[0].Text = "senha-errada";
                avisos.Start();
                ((Button)form.Controls.Find("btnConfirmar", true)[0]).PerformClick();

                Assert.NotEqual(DialogResult.OK, form.DialogResult);
                Assert.Contains(mensagens, m => m.Contains("Access denied"));
                Assert.Empty(Directory.GetFiles(pasta));

                form.Controls.Find("txtSenha", true)[0].Text = MariaDb.Password;
                ((Button)form.Controls.Find("btnConfirmar", true)[0]).PerformClick();
                Assert.True(form.DialogResult == DialogResult.OK, string.Join(" / ", mensagens));
            }
            Assert.True(File.Exists(Path.Combine(pasta, "config.json")));
        }
    }
}
